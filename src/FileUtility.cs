/*
 * Provides file helpers for the render flow: mapping an extension to a SupportedApp through a
 * caller's dictionary, parsing filter strings, and claiming, moving, renaming and deleting files.
 * Input files are claimed by renaming them with a .working suffix, and
 * renameworkingfilesbacktooriginal undoes that for a whole folder. renametoworking and movefile
 * wait 100 ms and retry, up to 100 tries, while the source file does not exist. AdjustTiff
 * rewrites a TIFF through TiffManager into a GUID-named file beside it, deletes the source, clears
 * files that share the target's name, and renames the new file into place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using Aspose.Pdf;
using Aspose.Pdf.Devices;
using Aspose.Pdf.Facades;

namespace msDorralioRender
{
    public class FileUtility
    {
        /// <summary>
        /// Returns the text from the last dot onward, dot included; for example, "a.b.TIF" gives
        /// ".TIF". Null, empty or dotless paths give "". A dot in a folder name also counts, so
        /// "c:\x.y\file" gives ".y\file".
        /// </summary>
        private static String getFileExt( string filePath )
        {
            if ( filePath == null )
            {
                return "";
            }
            if ( filePath.Length == 0 )
            {
                return "";
            }
            if ( filePath.LastIndexOf ( "." ) == -1 )
            {
                return "";
            }
            return filePath.Substring ( filePath.LastIndexOf ( "." ) );
        }

        /// <summary>
        /// filter is a regular expression tested against the extension with its dot, ignoring case.
        /// IsMatch succeeds on a match anywhere, so an unanchored "tif" also matches ".tiff".
        /// </summary>
        public static bool isSupported( string filePath , string filter )
        {
            bool found = false;
            string ext = getFileExt ( filePath );
            if ( !string.IsNullOrEmpty ( ext ) )
            {
                if ( Regex.IsMatch ( ext , filter , RegexOptions.IgnoreCase ) )
                {
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Looks up the lower-cased extension, dot included, in the caller's dictionary, then maps
        /// the type name to a SupportedApp using case-sensitive comparisons. Dictionary keys
        /// therefore need to be lower case, such as ".docx". An extension missing from the
        /// dictionary, or a type name not listed below, throws ArgumentException, so the method
        /// never returns Unknown.
        /// </summary>
        public static SupportedApp apptype( String fullpath , Dictionary<string , string> dictionary )
        {
            string ext = Path.GetExtension ( fullpath );
            ext = ext.ToLower ();
            string type = "Unknown";
            if ( dictionary.ContainsKey ( ext ) )
            {
                type = dictionary[ext];
            }
            SupportedApp app = SupportedApp.Unknown;
            if ( String.Compare ( type , "Wordx" ) == 0 )
            {
                app = SupportedApp.Wordx;
            }
            else if ( String.Compare ( type , "Word97To2003" ) == 0 )
            {
                app = SupportedApp.Word97To2003;
            }
            else if ( String.Compare ( type , "Excelx" ) == 0 )
            {
                app = SupportedApp.Excelx;
            }
            else if ( String.Compare ( type , "Excel97To2003" ) == 0 )
            {
                app = SupportedApp.Excel97To2003;
            }
            else if ( String.Compare ( type , "Powerpoint" ) == 0 )
            {
                app = SupportedApp.Powerpoint;
            }
            else if ( String.Compare ( type , "Adobe" ) == 0 )
            {
                app = SupportedApp.Adobe;
            }
            else if ( String.Compare ( type , "Visio" ) == 0 )
            {
                app = SupportedApp.Visio;
            }
            else if ( String.Compare ( type , "Imaging" ) == 0 )
            {
                app = SupportedApp.Imaging;
            }
            else if ( String.Compare ( type , "Text" ) == 0 )
            {
                app = SupportedApp.Text;
            }
            else if ( String.Compare ( type , "Html" ) == 0 )
            {
                app = SupportedApp.Html;
            }
            else if ( String.Compare ( type , "MailMerge" ) == 0 )
            {
                app = SupportedApp.MailMerge;
            }
            if ( app == SupportedApp.Unknown )
            {
                throw new ArgumentException ( "Not supported document type" );
            }
            return app;
        }

        /// <summary>
        /// For "*.TIF(Tiff File)|*.TIF", splitting on '(' gives two parts, and the first part,
        /// trimmed and lower-cased, gives "*.tif". A string with no '(' or with more than one
        /// returns "".
        /// </summary>
        public static string determinesupportedextension( string value )
        {
            // Sample string is "*.TIF(Tiff File)|*.TIF"
            string answer = value.Trim ();
            string extension = "";
            if ( answer.Length > 0 )
            {
                string[] tokens = answer.Split ( '(' );
                if ( tokens.Length == 2 )
                {
                    extension = tokens[0].Trim ();
                    extension = extension.ToLower ();
                }
            }
            return extension;
        }

        /// <summary>
        /// The true argument lets the copy overwrite an existing target file. Errors are rethrown.
        /// </summary>
        public static void copyfile( string source , string target )
        {
            try
            {
                File.Copy ( source , target , true );
            }
            catch ( Exception ex )
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the text after '(' with any trailing ')' characters removed. A string without
        /// exactly one '(' returns "".
        /// </summary>
        public static string determinesupportedapp( string value )
        {
            // Sample string is "*.TIF(Tiff File)|*.TIF"
            string answer = value.Trim ();
            string app = "";
            if ( answer.Length > 0 )
            {
                string[] tokens = answer.Split ( '(' );
                if ( tokens.Length == 2 )
                {
                    app = tokens[1].Trim ();
                    app = app.TrimEnd ( ')' );
                }
            }
            return app;
        }

        /// <summary>
        /// Moves the file only when the source exists and the target does not. Otherwise it returns
        /// false without raising an error. Errors from the move itself are rethrown unchanged.
        /// </summary>
        public static bool renamefile( string sourcefullpath , string outputfullpath )
        {
            string fullpath = outputfullpath;
            bool success = false;
            try
            {
                FileInfo fi = new FileInfo ( sourcefullpath );
                FileInfo fiTest = new FileInfo ( fullpath );
                if ( fi.Exists && !fiTest.Exists )
                {
                    fi.MoveTo ( fullpath );
                    success = true;
                }
            }
            catch ( Exception )
            {
                throw;
            }
            return success;
        }

        /// <summary>
        /// Moves every *.working file in the folder back to its name without the suffix. If that
        /// name already exists, the working file is left as it is. Returns true, or throws.
        /// </summary>
        public static bool renameworkingfilesbacktooriginal( string inputfolder )
        {
            bool success = true;
            try
            {
                DirectoryInfo dir = new DirectoryInfo ( inputfolder );
                if ( dir != null )
                {
                    foreach ( FileInfo file in dir.GetFiles ( "*.working" ) )
                    {
                        string fullpath = file.FullName;
                        // The suffix is found from the end, so "a.pdf.working" becomes "a.pdf".
                        int length = fullpath.LastIndexOf ( ".working" );
                        if ( length > 0 )
                        {
                            string fullpathWithOutWorking = fullpath.Substring ( 0 , length );
                            // Does the source working file exist?
                            try
                            {
                                FileInfo fi = new FileInfo ( fullpath );
                                if ( fi.Exists )
                                {
                                    FileInfo fiTest = new FileInfo ( fullpathWithOutWorking );
                                    if ( !fiTest.Exists )
                                    {
                                        file.MoveTo ( fullpathWithOutWorking );
                                    }
                                }
                            }
                            catch ( Exception )
                            {
                                throw;
                            }
                        }
                    }
                }
            }
            catch ( Exception ex )
            {
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// Deletes every file in the folder of tiffFullPath whose name is the target's base name
        /// followed by a dot and anything. For out\doc1.tif this removes doc1.tif, doc1.pdf and
        /// doc1.xml. Errors are caught and reported as false, and a path with no folder part
        /// deletes nothing.
        /// </summary>
        public static bool cleanupfiles( String tiffFullPath )
        {
            bool success = true;
            try
            {
                string outputfolder = Path.GetDirectoryName ( tiffFullPath );
                string outputfileext = Path.GetExtension ( tiffFullPath );
                string outputfilenamewithoutext = Path.GetFileNameWithoutExtension ( tiffFullPath );
                int length = outputfolder.Length;
                if ( length > 0 )
                {
                    if ( outputfolder[length - 1] != '\\' )
                    {
                        outputfolder += "\\";
                    }
                    String searchPattern = outputfilenamewithoutext + "." + "*";
                    String[] fileToCleanup = Directory.GetFiles ( outputfolder , searchPattern );
                    foreach ( String f in fileToCleanup )
                    {
                        File.Delete ( f );
                    }
                }
            }
            catch ( Exception )
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Claims a file by renaming it to name.working and returns that new path. While the file
        /// is absent it waits 100 ms and retries, up to 100 tries (about 10 seconds). If the
        /// .working name already exists, it stops at once. In both cases an unclaimed file ends in
        /// ArgumentException.
        /// </summary>
        public static string renametoworking( string fullpath )
        {
            string sourceWorking = fullpath + ".working";
            // Do an internal brief wait if can't rename
            bool foundit = false;
            int count = 100;
            do
            {
                try
                {
                    FileInfo fi = new FileInfo ( fullpath );
                    if ( fi.Exists )
                    {
                        FileInfo fiTest = new FileInfo ( sourceWorking );
                        if ( !fiTest.Exists )
                        {
                            fi.MoveTo ( sourceWorking );
                            foundit = true;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep ( 100 );
                    }
                }
                catch ( Exception ex )
                {
                    throw ex;
                }
                if ( foundit )
                {
                    break;
                }
            } while ( --count > 0 );
            if ( !foundit )
            {
                throw new ArgumentException ( "Culd not rename to working file!" );
            }
            return sourceWorking;
        }

        /// <summary>
        /// Deletes files with the listed extensions from tempfolder. DeleteFile catches failures,
        /// so a file that cannot be deleted is left in place. On Windows a three-letter pattern
        /// such as *.doc also matches longer extensions like .docx. A missing folder makes GetFiles
        /// throw.
        /// </summary>
        public static void cleanuptempfiles( string tempfolder )
        {
            DirectoryInfo dir = new DirectoryInfo ( tempfolder );
            if ( dir != null )
            {
                foreach ( FileInfo tiffFile in dir.GetFiles ( "*.tiff" ) )
                {
                    DeleteFile ( tiffFile.FullName );
                }
                foreach ( FileInfo tifFile in dir.GetFiles ( "*.tif" ) )
                {
                    DeleteFile ( tifFile.FullName );
                }
                foreach ( FileInfo pdfFile in dir.GetFiles ( "*.pdf" ) )
                {
                    DeleteFile ( pdfFile.FullName );
                }
                foreach ( FileInfo xmlFile in dir.GetFiles ( "*.xml" ) )
                {
                    DeleteFile ( xmlFile.FullName );
                }
                foreach ( FileInfo docFile in dir.GetFiles ( "*.doc" ) )
                {
                    DeleteFile ( docFile.FullName );
                }
            }
        }

        /// <summary>
        /// A null, empty or missing path is a no-op that returns true. Only a failed delete returns
        /// false, and no exception escapes.
        /// </summary>
        public static bool DeleteFile( string fileToDelete )
        {
            bool success = true;
            try
            {
                if ( !string.IsNullOrEmpty ( fileToDelete ) && File.Exists ( fileToDelete ) )
                {
                    File.Delete ( fileToDelete );
                }
            }
            catch ( Exception )
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// outputdirectory must end with a separator because it is joined by concatenation. When
        /// the target name is taken, the next try uses a GUID-prefixed name. A missing source is
        /// retried every 100 ms, up to 100 tries. Move errors are caught and retried without
        /// waiting, and when all tries fail the method returns false instead of throwing.
        /// </summary>
        public static bool movefile( string sourcefullpath , string outputdirectory )
        {
            string justfilename = Path.GetFileName ( sourcefullpath );
            // We need to facilate a rename possibility if it exists:
            string targetfullpath = outputdirectory + justfilename;
            bool success = false;
            // Do an internal brief wait if can't rename
            int count = 100;
            do
            {
                try
                {
                    FileInfo fi = new FileInfo ( sourcefullpath );
                    if ( fi.Exists )
                    {
                        FileInfo fiTest = new FileInfo ( targetfullpath );
                        if ( !fiTest.Exists )
                        {
                            fi.MoveTo ( targetfullpath );
                            success = true;
                        }
                        else
                        {
                            // Just make it up a new unique named target:
                            targetfullpath = outputdirectory + Guid.NewGuid ().ToString ( "N" ) + "-" + justfilename;
                        }
                    }
                    else
                    {
                        System.Threading.Thread.Sleep ( 100 );
                    }
                }
                catch ( Exception )
                {
                }
                if ( success )
                {
                    break;
                }
            } while ( --count > 0 );
            return success;
        }

        public static void writealongfile( string targetfullpath , string message )
        {
            try
            {
                FileInfo fi = new FileInfo ( targetfullpath );
                if ( fi.Exists == false )
                {
                    // Generate 1KB to 10KB file!
                    Random rand = new Random ();
                    // Next excludes its upper bound, so the line count is 1000 to 9999.
                    int number = rand.Next ( 1000 , 10000 );
                    var writer = new StreamWriter ( new FileStream ( targetfullpath , FileMode.OpenOrCreate , FileAccess.Write ) );
                    writer.BaseStream.Seek ( 0 , SeekOrigin.End );
                    for ( int i = 0; i < number; i++ )
                    {
                        writer.WriteLine ( "{0}. {1}\n" , i , message );
                    }
                    writer.Flush ();
                    writer.Close ();
                }
                else
                {
                    // The file is written only when it does not yet exist, so an existing target
                    // is never appended to.
                    throw new ArgumentException ( "Target already exist:" + targetfullpath );
                }
            }
            catch ( Exception ex )
            {
                throw ex;
            }
        }

        /// <summary>
        /// Creates a RenderInfoItem and fills it from the file at fullpath through Load. A null or
        /// empty path throws before any item is created.
        /// </summary>
        public static RenderInfoItem determinerenderinfo( string fullpath )
        {
            RenderInfoItem item = null;
            try
            {
                if ( String.IsNullOrEmpty ( fullpath ) )
                {
                    throw new ArgumentException ( "Could not determinerenderinfo: The path name is empty." );
                }
                item = new RenderInfoItem ();
                item.Load ( fullpath );
            }
            catch ( Exception ex )
            {
                throw ex;
            }
            return item;
        }

        /// <summary>
        /// Returns false for an empty target or for any failure, and never throws. The new page
        /// settings copy resolution, size and TiffTarget from pgInfo, with ResolutionPdf set to the
        /// horizontal resolution. Colour output uses no compression; anything else uses CCITT3.
        /// </summary>
        public static Boolean AdjustTiff( String sourcetif , String targettif , PageInfo pgInfo , String heartbeatfilename )
        {
            if ( String.IsNullOrEmpty ( targettif ) )
            {
                return false;
            }
            bool success = true;
            try
            {
                string filename = Path.GetFileName ( sourcetif );
                string outputfolder = Path.GetDirectoryName ( sourcetif );
                if ( outputfolder.Length > 0 )
                {
                    outputfolder = outputfolder.TrimEnd ( '\\' );
                    outputfolder += @"\";
                    string newsource = outputfolder + Guid.NewGuid ().ToString ( "N" ) + "-" + filename;
                    PageInfo pi = new PageInfo ();
                    pi.ResolutionHorizontal = pgInfo.ResolutionHorizontal;
                    pi.ResolutionVertical = pgInfo.ResolutionVertical;
                    pi.ResolutionPdf = pgInfo.ResolutionHorizontal;
                    pi.Width = pgInfo.Width;
                    pi.Height = pgInfo.Height;
                    pi.TiffTarget = pgInfo.TiffTarget;
                    EncoderValue newEV = EncoderValue.CompressionCCITT3;
                    if ( PageInfo.IsColour ( pgInfo.Colour ) )
                    {
                        newEV = EncoderValue.CompressionNone;
                    }
                    // The using block ends before File.Delete, so the TiffManager built on
                    // sourcetif is disposed before that file is removed.
                    using ( TiffManager tiffmanager = new TiffManager ( sourcetif ) )
                    {
                        tiffmanager.TempWorkingDir = outputfolder;
                        tiffmanager.ConvertTiffFormat ( newsource , newEV , pi , heartbeatfilename );
                    }
                    File.Delete ( sourcetif );
                    // cleanupfiles clears every file sharing the target's base name, so
                    // renamefile, which refuses an existing target, can move the new file in. The
                    // GUID prefix keeps newsource out of that pattern.
                    FileUtility.cleanupfiles ( targettif );
                    success = FileUtility.renamefile ( newsource , targettif );
                }
            }
            catch ( Exception )
            {
                success = false;
            }
            return success;
        }
    }
}
