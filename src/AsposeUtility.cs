/*
 * Converts input documents of several kinds into PDF, renders PDF into TIFF, and joins PDFs, all
 * through the Aspose libraries. ConvertDocumentToPdf picks a private converter from the
 * SupportedApp value, and ConvertDocument2Tiff does the same for PDF-to-TIFF; each converter opens
 * the input path and writes the output path itself. The mail-merge path chains several steps
 * through temporary files placed beside the output: an XML data source built from the
 * RenderInfoItem, a plain merge into a .doc, and an HTML body merge into that .doc, before the
 * result is rendered to PDF. The bool-returning methods return true on success and rethrow any
 * exception rather than returning false. The license helpers each set a license for one Aspose
 * product from a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;
using Aspose.Pdf;
using Aspose.Pdf.Devices;
using Aspose.Pdf.Facades;
using Aspose.Words;
using Aspose.Words.Saving;
using Aspose.Words.MailMerging;
using Aspose.Cells;
using Aspose.Slides;
using Aspose.Diagram;
using Aspose.Imaging;

namespace msDorralioRender
{
    /// <summary>
    /// All members are static and the class holds no fields, so each call works only on the paths
    /// and settings passed to it.
    /// </summary>
    public class AsposeUtility
    {
        /// <summary>
        /// Opens the first file as the target document, appends the pages of each later file in
        /// list order, then saves once to targetfullpath. An empty list writes nothing and returns
        /// without error. A single-item list is re-saved as it is to the target.
        /// </summary>
        public static void ConcatenatePdfs( List<String> filenames , String targetfullpath )
        {
            if ( filenames.Count > 0 )
            {
                try
                {
                    Aspose.Pdf.Document targetDoc = new Aspose.Pdf.Document ( filenames[0] );
                    if ( filenames.Count > 1 )
                    {
                        for ( int docNum = 1; docNum < filenames.Count; docNum++ )
                        {
                            Aspose.Pdf.Document newDoc = new Aspose.Pdf.Document ( filenames[docNum] );
                            // Appends all pages of newDoc after those already in targetDoc, so the
                            // order of filenames becomes the page order of the result.
                            targetDoc.Pages.Add ( newDoc.Pages );
                        }
                    }
                    targetDoc.Save ( targetfullpath );
                }
                catch ( Exception ex )
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Only Adobe (PDF) inputs are handled; any other apptype throws ArgumentException, which
        /// the catch rethrows. The colour from renderinfo is set on pgInfo before pgInfo is passed
        /// on, so Pdf2Tiff sees page size, resolution and colour together.
        /// </summary>
        public static bool ConvertDocument2Tiff( String incomingfullpath , SupportedApp apptype , String outgoingfullpath , RenderInfoItem renderinfo )
        {
            bool success = true;
            try
            {
                PageInfo pgInfo = renderinfo.Page;
                pgInfo.Colour = renderinfo.Colour;
                if ( apptype == SupportedApp.Adobe )
                {
                    success = AsposeUtility.Pdf2Tiff ( incomingfullpath , outgoingfullpath , pgInfo );
                }
                else
                {
                    throw new ArgumentException ( "Not supported conversion request." );
                }
            }
            catch ( Exception ex )
            {
                // success is set to false, but the exception is rethrown, so callers get the
                // exception and not a false return.
                success = false;
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// Both Word formats go to Word2Pdf, and both Excel formats go to Excel2Pdf. Images split
        /// by extension into tiff2pdf or Image2Pdf. Adobe inputs are copied, and MailMerge runs the
        /// template pipeline with renderinfo. Only the Word, Excel, PowerPoint, Visio and non-TIFF
        /// image branches assign success from a converter's result; the other branches leave it at
        /// true.
        /// </summary>
        public static bool ConvertDocumentToPdf( String incomingfullpath , SupportedApp apptype , String outgoingfullpath , RenderInfoItem renderinfo )
        {
            bool success = true;
            try
            {
                // pgInfo is read only by the Imaging branch, which needs page size, margins and
                // resolutions.
                PageInfo pgInfo = renderinfo.Page;
                if ( apptype == SupportedApp.Wordx )
                {
                    success = AsposeUtility.Word2Pdf ( incomingfullpath , outgoingfullpath );
                }
                else if ( apptype == SupportedApp.Word97To2003 )
                {
                    success = AsposeUtility.Word2Pdf ( incomingfullpath , outgoingfullpath );
                }
                else if ( apptype == SupportedApp.Excelx )
                {
                    success = AsposeUtility.Excel2Pdf ( incomingfullpath , outgoingfullpath );
                }
                else if ( apptype == SupportedApp.Excel97To2003 )
                {
                    success = AsposeUtility.Excel2Pdf ( incomingfullpath , outgoingfullpath );
                }
                else if ( apptype == SupportedApp.Powerpoint )
                {
                    success = AsposeUtility.Powerpoint2Pdf ( incomingfullpath , outgoingfullpath );
                }
                else if ( apptype == SupportedApp.Visio )
                {
                    success = AsposeUtility.Visio2Pdf ( incomingfullpath , outgoingfullpath );
                }
                else if ( apptype == SupportedApp.Imaging )
                {
                    // isTif is an extension method on string. TIFF files skip Image2Pdf and go to
                    // tiff2pdf, which embeds the whole file stream as one Tiff image.
                    if ( incomingfullpath.isTif () )
                    {
                        AsposeUtility.tiff2pdf ( incomingfullpath , outgoingfullpath , pgInfo );
                    }
                    else
                    {
                        success = AsposeUtility.Image2Pdf ( incomingfullpath , outgoingfullpath , pgInfo );
                    }
                }
                else if ( apptype == SupportedApp.Adobe )
                {
                    // A PDF needs no conversion; Pdf2Pdf copies it to the output path unless both
                    // paths name the same file.
                    AsposeUtility.Pdf2Pdf ( incomingfullpath , outgoingfullpath );
                }
                else if ( apptype == SupportedApp.Text )
                {
                    AsposeUtility.Text2Pdf ( incomingfullpath , outgoingfullpath );
                }
                else if ( apptype == SupportedApp.Html )
                {
                    AsposeUtility.Html2Pdf ( incomingfullpath , outgoingfullpath );
                }
                else if ( apptype == SupportedApp.MailMerge )
                {
                    AsposeUtility.MailMerge2Pdf ( incomingfullpath , outgoingfullpath , renderinfo );
                }
            }
            catch ( Exception ex )
            {
                success = false;
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// Loads the XML written by MailMergeCreateDataSource into a DataSet. Schema inference
        /// turns the Detail element into the Detail table, with its attributes as columns. It then
        /// runs a plain mail merge of that table into the template and saves the result to
        /// fullpathTarget. No field callback is set here, so this merge inserts field values as
        /// plain text.
        /// </summary>
        public static void MailMerge2doc( string fullpathDataset , string fullpathDocTemplate , string fullpathTarget )
        {
            try
            {
                // MailMerge the template using the dataset to the target full path
                DataSet ds = new DataSet ();
                ds.ReadXml ( fullpathDataset );
                Aspose.Words.Document doc = new Aspose.Words.Document ( fullpathDocTemplate );
                // Executing with a DataTable merges its rows. The data source holds a single
                // Detail element, so the template is filled once.
                doc.MailMerge.Execute ( ds.Tables["Detail"] );
                doc.Save ( fullpathTarget );
            }
            catch ( Exception ex )
            {
                throw ex;
            }
        }

        /// <summary>
        /// Merges the HTML body file into the "msDorralioBody" field and replaces the document in
        /// place. The result goes to a temp file first so the input is never overwritten until the
        /// merge has worked.
        /// </summary>
        private static void MailMergeInsertMht( String incomingdocument , String tempfolder , String fullpathCoverPagemsDorralioBody )
        {
            // The GUID in "N" form is 32 hex digits with no dashes, so separate calls writing into
            // one folder get distinct names. tempfolder must already end with a separator because
            // the name is joined by plain concatenation.
            string fullpathtemp = tempfolder + "MM" + Guid.NewGuid ().ToString ( "N" ) + ".doc";
            try
            {
                Aspose.Words.Document doc = new Aspose.Words.Document ( incomingdocument );
                // With this callback, fields whose names start with msDorralio receive the value
                // as HTML through a DocumentBuilder instead of as plain text.
                doc.MailMerge.FieldMergingCallback = new HandleMergeFieldInsertHtml ();
                string body;
                StreamReader reader = File.OpenText ( fullpathCoverPagemsDorralioBody );
                body = reader.ReadToEnd ();
                reader.Close ();
                // Only the msDorralioBody field is merged in this pass, and its value is the
                // entire content of the body file.
                doc.MailMerge.Execute ( new String[] { "msDorralioBody" } , new String[] { body } );
                doc.Save ( fullpathtemp );
                // The input is deleted before the rename because renamefile will not move onto an
                // existing file; it returns false instead.
                FileUtility.DeleteFile ( incomingdocument );
                FileUtility.renamefile ( fullpathtemp , incomingdocument );
            }
            catch ( Exception ex )
            {
                throw ex;
            }
            finally
            {
                // After a successful rename the temp path no longer exists, so this delete does
                // nothing. After a failure it removes any partial output. DeleteFile catches its
                // own errors, so it cannot replace the exception already being thrown.
                FileUtility.DeleteFile ( fullpathtemp );
            }
        }

        /// <summary>
        /// Writes a tab-indented XML file whose CoverPage root holds one Detail element. Each
        /// MailMergeAttributes entry becomes an attribute of Detail, and CoverPageDetail becomes
        /// its text. Keys must be valid XML attribute names. An empty dictionary yields a Detail
        /// element with text only.
        /// </summary>
        private static void MailMergeCreateDataSource( RenderInfoItem renderinfo , String fullpathxml )
        {
            try
            {
                string coverpagedetail = renderinfo.CoverPageDetail;
                Dictionary<string , string> attributes = renderinfo.MailMergeAttributes;
                XmlWriterSettings settings = new XmlWriterSettings ();
                settings.Indent = true;
                settings.IndentChars = ( "\t" );
                using ( XmlWriter writer = XmlWriter.Create ( fullpathxml , settings ) )
                {
                    writer.WriteStartDocument ();
                    writer.WriteStartElement ( "CoverPage" );
                    {
                        writer.WriteStartElement ( "Detail" );
                        // Attributes optional
                        foreach ( KeyValuePair<string , string> attribute in attributes )
                        {
                            string key = attribute.Key;
                            string value = attribute.Value;
                            // Attributes must all be written before the WriteValue below, because
                            // once element content has started XmlWriter no longer accepts
                            // attributes for that element.
                            writer.WriteAttributeString ( key , value );
                        }
                        writer.WriteValue ( coverpagedetail );
                        writer.WriteEndElement ();
                    }
                    // WriteEndDocument closes any elements still open, which here is the CoverPage
                    // root, so that element needs no separate WriteEndElement.
                    writer.WriteEndDocument ();
                }
            }
            catch ( Exception ex )
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs the mail-merge pipeline in order: build the XML data source, merge it into the
        /// template at incomingfullpath to produce a temp .doc, insert the HTML body from
        /// renderinfo.CoverPagemsDorralioBody into that .doc, then render it to outgoingfullpath.
        /// Both temp files live in the output folder, and the finally block removes them whether or
        /// not a step fails. If a step leaves no file, the later steps are skipped and no PDF is
        /// written, without an exception.
        /// </summary>
        private static void MailMerge2Pdf( String incomingfullpath , String outgoingfullpath , RenderInfoItem renderinfo )
        {
            string outputdirectory = Path.GetDirectoryName ( outgoingfullpath );
            // Trimming and then adding one backslash gives exactly one trailing separator. For
            // example, C:\out becomes C:\out\, which the temp names and MailMergeInsertMht
            // concatenate onto.
            outputdirectory = outputdirectory.TrimEnd ( '\\' );
            outputdirectory += @"\";
            string fullpathtempdataset = outputdirectory + "MM" + Guid.NewGuid ().ToString ( "N" ) + ".xml";
            string fullpathtempdocument = outputdirectory + "MM" + Guid.NewGuid ().ToString ( "N" ) + ".doc";
            try
            {
                AsposeUtility.MailMergeCreateDataSource ( renderinfo , fullpathtempdataset );
                if ( File.Exists ( fullpathtempdataset ) )
                {
                    AsposeUtility.MailMerge2doc ( fullpathtempdataset , incomingfullpath , fullpathtempdocument );
                    if ( File.Exists ( fullpathtempdocument ) )
                    {
                        AsposeUtility.MailMergeInsertMht ( fullpathtempdocument , outputdirectory , renderinfo.CoverPagemsDorralioBody );
                        // MailMergeInsertMht replaced the temp document in place, so the same path
                        // now holds the document with the HTML body merged in.
                        AsposeUtility.Word2Pdf ( fullpathtempdocument , outgoingfullpath );
                    }
                }
            }
            catch ( Exception ex )
            {
                throw ex;
            }
            finally
            {
                FileUtility.DeleteFile ( fullpathtempdataset );
                FileUtility.DeleteFile ( fullpathtempdocument );
            }
        }

        /// <summary>
        /// Reads the HTML file as text, lets the Aspose.Pdf.Generator API interpret its tags, and
        /// points image lookups at the input file's folder so relative image references resolve
        /// there. If the input path has no directory part, GetDirectoryName returns an empty string
        /// and nothing is written, with no error.
        /// </summary>
        private static void Html2Pdf( String incomingfullpath , String outgoingfullpath )
        {
            try
            {
                string outputdirectory = Path.GetDirectoryName ( incomingfullpath );
                if ( outputdirectory.Length > 0 )
                {
                    outputdirectory = outputdirectory.TrimEnd ( '\\' );
                    outputdirectory += @"\";
                    Aspose.Pdf.Generator.Pdf pdf = new Aspose.Pdf.Generator.Pdf ();
                    Aspose.Pdf.Generator.Section section = pdf.Sections.Add ();
                    StreamReader reader = File.OpenText ( incomingfullpath );
                    Aspose.Pdf.Generator.Text text = new Aspose.Pdf.Generator.Text ( section , reader.ReadToEnd () );
                    reader.Close ();
                    // Without this flag the Text paragraph would hold the markup as literal
                    // characters instead of formatted content.
                    text.IsHtmlTagSupported = true;
                    section.Paragraphs.Add ( text );
                    // ImgUrl gets the folder with its trailing backslash, as built above, so it
                    // can be joined with relative image names.
                    pdf.HtmlInfo.ImgUrl = outputdirectory;
                    pdf.Save ( outgoingfullpath );
                }
            }
            catch ( Exception ex )
            {
                throw ex;
            }
        }

        /// <summary>
        /// Puts the whole text file into one Text paragraph of a single section and saves it. Page
        /// size, margins and font are left at the Generator defaults.
        /// </summary>
        private static void Text2Pdf( String incomingfullpath , String outgoingfullpath )
        {
            try
            {
                TextReader reader = new StreamReader ( incomingfullpath );
                Aspose.Pdf.Generator.Pdf pdf = new Aspose.Pdf.Generator.Pdf ();
                Aspose.Pdf.Generator.Section section = pdf.Sections.Add ();
                Aspose.Pdf.Generator.Text text = new Aspose.Pdf.Generator.Text ( reader.ReadToEnd () );
                reader.Close ();
                section.Paragraphs.Add ( text );
                pdf.Save ( outgoingfullpath );
            }
            catch ( Exception ex )
            {
                throw ex;
            }
        }

        /// <summary>
        /// Paths that differ only in letter case count as the same file, as Windows file names do,
        /// and in that case nothing is copied. Otherwise copyfile overwrites any existing target.
        /// </summary>
        private static void Pdf2Pdf( String incomingfullpath , String outgoingfullpath )
        {
            try
            {
                // If they're are the same do nothing!
                if ( !incomingfullpath.Equals ( outgoingfullpath , StringComparison.OrdinalIgnoreCase ) )
                {
                    FileUtility.copyfile ( incomingfullpath , outgoingfullpath );
                }
            }
            catch ( Exception ex )
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads the whole TIFF into a byte array and wraps it in a MemoryStream, so the file
        /// handle is closed before the PDF is built. The memory stream stays open because the image
        /// is read from it when the PDF is saved.
        /// </summary>
        public static void tiff2pdf( string filenametif , string filenamepdf , PageInfo pgInfo )
        {
            try
            {
                Aspose.Pdf.Generator.Pdf pdf = new Aspose.Pdf.Generator.Pdf ();
                Aspose.Pdf.Generator.Section section = pdf.Sections.Add ();
                FileStream fstr = File.OpenRead ( filenametif );
                byte[] b = new byte[fstr.Length];
                fstr.Read ( b , 0 , b.Length );
                fstr.Close ();
                MemoryStream stream = new MemoryStream ( b );
                Aspose.Pdf.Generator.Image image = new Aspose.Pdf.Generator.Image ( section );
                image.ImageInfo.ImageFileType = Aspose.Pdf.Generator.ImageFileType.Tiff;
                image.ImageInfo.TiffFrame = -1;
                image.ImageInfo.ImageStream = stream;
                section.Paragraphs.Add ( image );
                pdf.Save ( filenamepdf );
            }
            catch ( Exception ex )
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds a one-page PDF whose page size and margins come from pgInfo. Each pixel value
        /// goes through pixels2inches and then inches2dots at ResolutionPdf. Width and the left and
        /// right margins use the horizontal resolution; height and the top and bottom margins use
        /// the vertical one.
        /// </summary>
        private static bool Image2Pdf( String incomingfullpath , String outgoingfullpath , PageInfo pgInfo )
        {
            bool success = true;
            try
            {
                float w = PageInfo.pixels2inches ( pgInfo.Width , pgInfo.ResolutionHorizontal );
                float h = PageInfo.pixels2inches ( pgInfo.Height , pgInfo.ResolutionVertical );
                float width = PageInfo.inches2dots ( w , pgInfo.ResolutionPdf );
                float height = PageInfo.inches2dots ( h , pgInfo.ResolutionPdf );
                Aspose.Pdf.Generator.Pdf pdf = new Aspose.Pdf.Generator.Pdf ()
                {
                    PageSetup =
                    {
                        Margin =
                        {
                            Left = PageInfo.inches2dots ( PageInfo.pixels2inches ( pgInfo.MarginLeft , pgInfo.ResolutionHorizontal ) , pgInfo.ResolutionPdf ) ,
                            Top = PageInfo.inches2dots ( PageInfo.pixels2inches ( pgInfo.MarginTop , pgInfo.ResolutionVertical ) , pgInfo.ResolutionPdf ) ,
                            Bottom = PageInfo.inches2dots ( PageInfo.pixels2inches ( pgInfo.MarginBottom , pgInfo.ResolutionVertical ) , pgInfo.ResolutionPdf ) ,
                            Right = PageInfo.inches2dots ( PageInfo.pixels2inches ( pgInfo.MarginRight , pgInfo.ResolutionHorizontal ) , pgInfo.ResolutionPdf )
                        } ,
                        PageWidth = width ,
                        PageHeight = height
                    }
                };
                Aspose.Pdf.Generator.Section section = pdf.Sections.Add ();
                Aspose.Pdf.Generator.Image image = new Aspose.Pdf.Generator.Image ( section );
                // The image type is chosen by extension. Anything other than jpg, bmp, gif, png or
                // tif throws ArgumentException before any image stream is built or any file is
                // written.
                if ( incomingfullpath.isJpg () )
                {
                    image.ImageInfo.ImageFileType = Aspose.Pdf.Generator.ImageFileType.Jpeg;
                }
                else if ( incomingfullpath.isBmp () )
                {
                    image.ImageInfo.ImageFileType = Aspose.Pdf.Generator.ImageFileType.Bmp;
                }
                else if ( incomingfullpath.isGif () )
                {
                    image.ImageInfo.ImageFileType = Aspose.Pdf.Generator.ImageFileType.Gif;
                }
                else if ( incomingfullpath.isPng () )
                {
                    image.ImageInfo.ImageFileType = Aspose.Pdf.Generator.ImageFileType.Png;
                }
                else if ( incomingfullpath.isTif () )
                {
                    image.ImageInfo.TiffFrame = -1;
                    image.ImageInfo.ImageFileType = Aspose.Pdf.Generator.ImageFileType.Tiff;
                }
                else
                {
                    image.ImageInfo.ImageFileType = Aspose.Pdf.Generator.ImageFileType.Unknown;
                    image.ImageInfo.Title = "Unknown image";
                    throw new ArgumentException ( "Not supported document type " + incomingfullpath );
                }
                // Based on the enforced resolution make the image stream
                TiffManager tiffmanager = new TiffManager ();
                // The stream comes from TiffManager, given both the path and pgInfo. The
                // ImageFileType set above tells the Generator how to decode that stream.
                image.ImageInfo.ImageStream = tiffmanager.getImageStreamFromBitmap ( incomingfullpath , pgInfo );
                section.Paragraphs.Add ( image );
                pdf.Save ( outgoingfullpath );
            }
            catch ( Exception ex )
            {
                success = false;
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// Loads the diagram from the input path and saves it directly as PDF. It returns true, or
        /// rethrows any load or save error.
        /// </summary>
        private static bool Visio2Pdf( String incomingfullpath , String outgoingfullpath )
        {
            bool success = true;
            try
            {
                Diagram diagram = new Diagram ( incomingfullpath );
                diagram.Save ( outgoingfullpath , SaveFileFormat.PDF );
            }
            catch ( Exception ex )
            {
                success = false;
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// Loads the presentation and saves it directly as PDF through Aspose.Slides. It returns
        /// true, or rethrows any error.
        /// </summary>
        private static bool Powerpoint2Pdf( String incomingfullpath , String outgoingfullpath )
        {
            bool success = true;
            try
            {
                Presentation sl = new Presentation ( incomingfullpath );
                sl.Save ( outgoingfullpath , Aspose.Slides.Export.SaveFormat.Pdf );
            }
            catch ( Exception ex )
            {
                success = false;
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// Saves the workbook into memory in Excel97To2003 format and reloads it before the PDF
        /// save, so both .xlsx and .xls inputs reach the PDF step in the same format. It returns
        /// true, or rethrows.
        /// </summary>
        private static bool Excel2Pdf( String incomingfullpath , String outgoingfullpath )
        {
            bool success = true;
            try
            {
                Workbook wb = new Workbook ( incomingfullpath );
                MemoryStream memoryStream = new MemoryStream ();
                wb.Save ( memoryStream , Aspose.Cells.SaveFormat.Excel97To2003 );
                Workbook wb2 = new Workbook ( memoryStream );
                wb2.Save ( outgoingfullpath , Aspose.Cells.SaveFormat.Pdf );
            }
            catch ( Exception ex )
            {
                success = false;
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// Makes the same kind of round trip, through an in-memory .doc save and reload. It then
        /// saves as PDF with metafile pictures rendered as bitmaps rather than as vector drawings.
        /// </summary>
        private static bool Word2Pdf( String incomingfullpath , String outgoingfullpath )
        {
            bool success = true;
            try
            {
                Aspose.Words.Document doc1 = new Aspose.Words.Document ( incomingfullpath );
                var memoryStream = new MemoryStream ();
                doc1.Save ( memoryStream , Aspose.Words.SaveFormat.Doc );
                Aspose.Words.Document doc2 = new Aspose.Words.Document ( memoryStream );
                var options = new Aspose.Words.Saving.PdfSaveOptions ();
                options.SaveFormat = Aspose.Words.SaveFormat.Pdf;
                options.MetafileRenderingOptions.RenderingMode = Aspose.Words.Saving.MetafileRenderingMode.Bitmap;
                doc2.Save ( outgoingfullpath , options );
            }
            catch ( Exception ex )
            {
                success = false;
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// Rasterises inputPdf at the horizontal and vertical resolutions from pgInfo into a TIFF
        /// file, mapping the program's own compression and colour-depth enums onto the
        /// Aspose.Pdf.Devices ones. A missing input file writes nothing and still returns true. An
        /// unlisted compression value falls back to None, and an unlisted depth falls back to
        /// Format1bpp.
        /// </summary>
        public static bool Pdf2Tiff( string inputPdf , string outgoingTIFFfullpath , PageInfo pgInfo )
        {
            bool success = true;
            PdfConverter converter = null;
            try
            {
                if ( File.Exists ( inputPdf ) )
                {
                    converter = new PdfConverter ();
                    Resolution resolution = new Resolution ( pgInfo.ResolutionHorizontal , pgInfo.ResolutionVertical );
                    converter.Resolution = resolution;
                    converter.BindPdf ( inputPdf );
                    // DoConvert must come after BindPdf and before SaveAsTIFF, since the save
                    // writes the conversion it prepares.
                    converter.DoConvert ();
                    TiffSettings tiffSettings = new TiffSettings ();
                    switch ( pgInfo.Compression )
                    {
                        case CompressionType.CCITT3:
                            tiffSettings.Compression = Aspose.Pdf.Devices.CompressionType.CCITT3;
                            break;
                        case CompressionType.CCITT4:
                            tiffSettings.Compression = Aspose.Pdf.Devices.CompressionType.CCITT4;
                            break;
                        case CompressionType.LZW:
                            tiffSettings.Compression = Aspose.Pdf.Devices.CompressionType.LZW;
                            break;
                        case CompressionType.None:
                            tiffSettings.Compression = Aspose.Pdf.Devices.CompressionType.None;
                            break;
                        case CompressionType.RLE:
                            tiffSettings.Compression = Aspose.Pdf.Devices.CompressionType.RLE;
                            break;
                        default:
                            tiffSettings.Compression = Aspose.Pdf.Devices.CompressionType.None;
                            break;
                    }
                    tiffSettings.Shape = Aspose.Pdf.Devices.ShapeType.None; // Default situation
                    // Blank pages are kept, so they are not dropped from the TIFF output.
                    tiffSettings.SkipBlankPages = false;
                    switch ( pgInfo.ColorDepth )
                    {
                        case ColourDepthType.Default:
                            tiffSettings.Depth = Aspose.Pdf.Devices.ColorDepth.Default;
                            break;
                        case ColourDepthType.Format1bpp:
                            tiffSettings.Depth = Aspose.Pdf.Devices.ColorDepth.Format1bpp;
                            break;
                        case ColourDepthType.Format4bpp:
                            tiffSettings.Depth = Aspose.Pdf.Devices.ColorDepth.Format4bpp;
                            break;
                        case ColourDepthType.Format8bpp:
                            tiffSettings.Depth = Aspose.Pdf.Devices.ColorDepth.Format8bpp;
                            break;
                        default:
                            tiffSettings.Depth = Aspose.Pdf.Devices.ColorDepth.Format1bpp;
                            break;
                    }
                    converter.SaveAsTIFF ( outgoingTIFFfullpath , pgInfo.Width , pgInfo.Height , tiffSettings );
                    // Close releases the bound PDF. The catch also closes the converter when one
                    // was created, so a failed conversion releases it as well.
                    converter.Close ();
                }
            }
            catch ( Exception ex )
            {
                success = false;
                if ( converter != null )
                {
                    converter.Close ();
                }
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// Applies an Aspose.Cells license from licenseFile. It returns true, or rethrows the
        /// SetLicense error.
        /// </summary>
        private static bool LicenseAsposeExcel( String licenseFile )
        {
            bool success = true;
            try
            {
                Aspose.Cells.License license = new Aspose.Cells.License ();
                license.SetLicense ( licenseFile );
            }
            catch ( Exception ex )
            {
                success = false;
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// Applies an Aspose.Slides license from licenseFile. It returns true, or rethrows.
        /// </summary>
        private static bool LicenseAsposePowerpoint( String licenseFile )
        {
            bool success = true;
            try
            {
                Aspose.Slides.License license = new Aspose.Slides.License ();
                license.SetLicense ( licenseFile );
            }
            catch ( Exception ex )
            {
                success = false;
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// Applies an Aspose.Words license from licenseFile. It returns true, or rethrows.
        /// </summary>
        private static bool LicenseAsposeWord( String licenseFile )
        {
            bool success = true;
            try
            {
                Aspose.Words.License license = new Aspose.Words.License ();
                license.SetLicense ( licenseFile );
            }
            catch ( Exception ex )
            {
                success = false;
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// Applies an Aspose.Diagram license from licenseFile. It returns true, or rethrows.
        /// </summary>
        private static bool LicenseAsposeVisio( String licenseFile )
        {
            bool success = true;
            try
            {
                Aspose.Diagram.License license = new Aspose.Diagram.License ();
                license.SetLicense ( licenseFile );
            }
            catch ( Exception ex )
            {
                success = false;
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// Applies an Aspose.Imaging license from licenseFile. It returns true, or rethrows.
        /// </summary>
        private static bool LicenseAsposeImaging( String licenseFile )
        {
            bool success = true;
            try
            {
                Aspose.Imaging.License license = new Aspose.Imaging.License ();
                license.SetLicense ( licenseFile );
            }
            catch ( Exception ex )
            {
                success = false;
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// Applies an Aspose.Pdf license from licenseFile. It returns true, or rethrows.
        /// </summary>
        private static bool LicenseAsposePdf( String licenseFile )
        {
            bool success = true;
            try
            {
                Aspose.Pdf.License license = new Aspose.Pdf.License ();
                license.SetLicense ( licenseFile );
            }
            catch ( Exception ex )
            {
                success = false;
                throw ex;
            }
            return success;
        }
    }
}
