/*
 * Works on one multi-frame image, mainly TIFF, which the constructor loads from disk and keeps
 * open until Dispose. SplitTiffImage writes each frame to its own file in a directory.
 * JoinTiffImages reads a list of files, stretches each one to the page's available area and writes
 * them as frames of one compressed TIFF. ConvertTiffFormat and RemoveAPage chain these two through
 * TempWorkingDir, which must be set first. The static resizeImage and getImageStreamFromBitmap fit
 * an image into the page and return it as a stream in its own format. Selecting a frame changes
 * the active frame of the shared image, so calls on one instance should not overlap.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing.Imaging;
using SysImage = System.Drawing.Image;
using System.Drawing;
using System.Collections;
using System.IO;
using System.Drawing.Drawing2D;

namespace msDorralioRender
{
    class TiffManager : IDisposable
    {
        #region Fields
        /// <summary>
        /// Path of the loaded image; its base name also names the split files.
        /// </summary>
        private string _ImageFileName;
        /// <summary>
        /// Holds the frame count of the loaded image, not a page index; it stays 0 with the
        /// parameterless constructor.
        /// </summary>
        private int _PageNumber;
        /// <summary>
        /// Opened by Image.FromFile, which keeps the file locked until Dispose releases this image.
        /// </summary>
        private SysImage image;
        /// <summary>
        /// Directory for the split frame files, read by ConvertTiffFormat and RemoveAPage, so it
        /// has to be set through TempWorkingDir beforehand. A null value turns the split paths into
        /// \name0.TIF at the root of the current drive.
        /// </summary>
        private string _TempWorkingDir;

        #endregion Fields

        #region Constructor and Destructor

        public TiffManager(string imageFileName)
        {
            this._ImageFileName = imageFileName;
            // The frame count is read at once so PageNumber and SplitTiffImage can use it.
            this.image = SysImage.FromFile(this._ImageFileName);
            this.GetPageNumber();
        }

        /// <summary>
        /// Leaves image null. Dispose copes with that, but instance methods that use this.image
        /// throw until the object is built with a file name.
        /// </summary>
        public TiffManager()
        { }

        #endregion Constructor and Destructor

        #region Methods
        #region Private method

        /// <summary>
        /// Get numbers of Tiff page
        /// </summary>

        private void GetPageNumber()
        {
            // For a TIFF the first frame dimension is the page dimension, so the count is the
            // number of pages; a single-frame image gives 1.
            FrameDimension objDim = new FrameDimension(image.FrameDimensionsList[0]);
            this._PageNumber = image.GetFrameCount(objDim);
        }

        /// <summary>
        /// Works on _ImageFileName and returns the text between its last backslash and its last
        /// dot. For example, C:\in\scan.tif gives scan, and scan.tif also gives scan because the
        /// slash index is -1 and the start is 0. A name with no dot after its last backslash gives
        /// a negative length, and Substring throws.
        /// </summary>
        private string GetFileNameStartString(string strFullName)
        {
            int lastIndexOfDot = this._ImageFileName.LastIndexOf(".");
            int lastIndexOfSlash = this._ImageFileName.LastIndexOf(@"\");
            return this._ImageFileName.Substring(lastIndexOfSlash + 1, lastIndexOfDot - lastIndexOfSlash - 1);
        }

        #endregion Private method

        #region Public method 
        /// <summary>
        /// Split the tiff Image into the disigned dir
        /// user should make sure the dir is exsit
        /// </summary>
        /// <param name="outPutDirectory"></param>
        /// <param name="format"></param>
        public ArrayList SplitTiffImage(string outPutDirectory, EncoderValue format, string heartbeatfilename)
        {
           // Output names are the directory, a backslash, the base name, the frame index and .TIF,
           // for example C:\tmp\scan0.TIF and C:\tmp\scan1.TIF. RemoveAPage rebuilds the same
           // pattern to find a page.
           string fileNameStartWith = outPutDirectory + "\\" + GetFileNameStartString(this._ImageFileName);

            ArrayList imageFiles = new ArrayList();
            try
            {
                FrameDimension m_objDim = new FrameDimension(this.image.FrameDimensionsList[0]);
                System.Drawing.Imaging.Encoder enc = System.Drawing.Imaging.Encoder.Compression;
                // Frames are saved in order from 0 to _PageNumber - 1, so each position in the
                // returned list equals the frame index.
                for (int loop = 0; loop < this._PageNumber; loop++)
                {
                    Heartbeat.pulse(heartbeatfilename);
                    // Frame N is saved to the file with suffix N.
                    this.image.SelectActiveFrame(m_objDim, loop);
                    EncoderParameters myEncodeParms = new EncoderParameters(1);
                    // format is passed as the TIFF Compression encoder value, for example
                    // EncoderValue.CompressionCCITT4.
                    myEncodeParms.Param[0] = new EncoderParameter(enc, (long)format);
                    ImageCodecInfo codeInfo = GetEncoderInfo("image/tiff");
                    string fileNameAfterSplit = string.Format("{0}{1}.TIF", fileNameStartWith, loop.ToString());
                    // Saving while one frame is active writes only that frame, as a single-page
                    // file.
                    image.Save(fileNameAfterSplit, codeInfo, myEncodeParms);
                    imageFiles.Add(fileNameAfterSplit);
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged; files already written stay on disk.
                throw;
            }
      
            return imageFiles;
        }

        /// <summary>
        /// Copies the image into a Bitmap and clones the area in the same pixel format; a rectangle
        /// outside the bitmap makes Clone throw.
        /// </summary>
        private static Image cropImage(Image img, Rectangle cropArea)
        {
            Bitmap bmpImage = new Bitmap(img);
            return bmpImage.Clone(cropArea, bmpImage.PixelFormat);
        }
        #region image and byteArray converting
        /// <summary>
        /// source from http://www.c-sharpcorner.com/Code/2004/June/ConvertingImagesToBytesAndViceVersa.asp
        /// </summary>
        public static System.Drawing.Image byteArray2Image(byte[] byteArrayIn)
        {
            // The stream is not disposed here, because GDI+ needs it open for the whole life of
            // the returned image.
            System.IO.MemoryStream ms = new System.IO.MemoryStream(byteArrayIn);
            System.Drawing.Image returnImage = System.Drawing.Image.FromStream(ms);
            return returnImage;
        }
        
        public byte[] image2ByteArray(System.Drawing.Image imageIn)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            // Always encodes as GIF, whatever the source format, so the bytes are GIF data limited
            // to 256 colours.
            imageIn.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
            return ms.ToArray();
        }
        #endregion

        #region resize images
        /// <summary>
        /// resize an picture file to certain resolution by some size
        /// resize the width and height 
        /// source from:http://www.codeproject.com/csharp/imageresize.asp
        /// </summary>
        /// <param name="imgToResize"></param>
        /// <param name="pgInfo"></param>
        /// <returns></returns>
        public static Bitmap resizeImage(Image imgToResize, PageInfo pgInfo)
        {
            /**
             * Get scale ratio based on the page size of Pdf.
             */
            Bitmap bm = null;
            try
            {
                int intImgPixelWidth = imgToResize.Width;//71
                int intImgPixelHeight = imgToResize.Height;//93
                float flImgPixelResolutionHor = imgToResize.HorizontalResolution;//96.0 float
                float flImgPixelResolutionVer = imgToResize.VerticalResolution;//96.0float
                // The source size is turned into inches using its own dpi and then into dots at
                // ResolutionPdf. The target area comes from AvailableWidth and AvailableHeight at
                // the page resolutions, also in ResolutionPdf dots, so both sides are compared in
                // one unit.
                float flSourceWidthInch = PageInfo.pixels2inches(intImgPixelWidth, flImgPixelResolutionHor);
                float flSourceHeightInch = PageInfo.pixels2inches(intImgPixelHeight, flImgPixelResolutionVer);
                float flSourceWidth_dot = PageInfo.inches2dots(flSourceWidthInch, pgInfo.ResolutionPdf);
                float flSourceHeight_dot = PageInfo.inches2dots(flSourceHeightInch, pgInfo.ResolutionPdf);

                float flTargetWidthInch = PageInfo.pixels2inches(pgInfo.AvailableWidth, pgInfo.ResolutionHorizontal);
                float flTargetHeightInch = PageInfo.pixels2inches(pgInfo.AvailableHeight, pgInfo.ResolutionVertical);
                float flTargetWidth_dot = PageInfo.inches2dots(flTargetWidthInch, pgInfo.ResolutionPdf);
                float flTargetHeight_dot = PageInfo.inches2dots(flTargetHeightInch, pgInfo.ResolutionPdf);

                //define render scale ratio;
                float flScale = 0f;
                // Never enlarges to fit: the scale is 1 when the image already fits, and otherwise
                // the smaller of the two ratios, which keeps the aspect ratio. For a 1000x500-dot
                // source in an 800x800 target the ratios are 0.8 and 1.6, so the scale is 0.8.
                if ((flSourceWidth_dot <= flTargetWidth_dot) && (flSourceHeight_dot <= flTargetHeight_dot))
                {
                    flScale = 1.0f;
                }
                else
                {
                    float flScaleHor = flTargetWidth_dot / flSourceWidth_dot;
                    float flScaleVer = flTargetHeight_dot / flSourceHeight_dot;
                    if (flScaleVer < flScaleHor)
                    {
                        flScale = flScaleVer;
                    }
                    else
                    {
                        flScale = flScaleHor;
                    }
                }
                //MultiPage Tiff would have a initial problem the wrong rendering of the second page Height
                //increase  the rendering size avoid the problem to some extend.
                float flRenderWidth = flSourceWidth_dot * flScale * (float)1.3;
                float flRenderHeight = flSourceHeight_dot * flScale * (float)1.3;
                // With the 1.3 factor the example becomes 1040x520 (1000*0.8*1.3 and 500*0.8*1.3),
                // larger than the target. An image that already fits, such as 400x300, still grows
                // to 520x390. The int cast drops any fraction.
                int intRenderWidth = (int)flRenderWidth;
                int intRenderHeight = (int)flRenderHeight;

                // Very small results are raised to 1 pixel, since Bitmap rejects a zero size.
                if (intRenderHeight < 1)
                {
                    intRenderHeight = 1;
                }
                if (intRenderWidth < 1)
                {
                    intRenderWidth = 1;
                }
                // The new Bitmap uses the default 32bpp ARGB format. The draw uses the float
                // sizes, so the image covers the truncated bitmap.
                bm = new Bitmap(intRenderWidth, intRenderHeight);
                Graphics gr = Graphics.FromImage(bm);
                gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
                gr.DrawImage(imgToResize, 0, 0, flRenderWidth, flRenderHeight);
                gr.Dispose();
            }
            catch (Exception eX)
            {
                throw eX;
            }
            return bm;
        }

        /// <summary>
        /// TIF case: resize an picture file to certain resolution by some size
        /// resize the width and height 
        /// source from:http://www.codeproject.com/csharp/imageresize.asp
        /// </summary>
        /// <param name="imgToResize"></param>
        /// <param name="pgInfo"></param>
        /// <returns></returns>
        private static Bitmap resizeImageTif(Image imgToResize, PageInfo pgInfo)
        {
            /**
             * Get scale ratio based on the page size of targeted Tif.
             */
            Bitmap bm = null;
            try
            {
                int intImgPixelWidth = imgToResize.Width;//71
                int intImgPixelHeight = imgToResize.Height;//93
                float flImgPixelResolutionHor = imgToResize.HorizontalResolution;//96.0 float
                float flImgPixelResolutionVer = imgToResize.VerticalResolution;//96.0float
                float flSourceWidthInch = PageInfo.pixels2inches(intImgPixelWidth, flImgPixelResolutionHor);
                float flSourceHeightInch = PageInfo.pixels2inches(intImgPixelHeight, flImgPixelResolutionVer);
                // Both intermediate axes use ResolutionPdf. Each ratio is target over source and
                // is multiplied back by the source, so the render size equals the target dots on
                // each axis. The image is stretched to fill the available area and its aspect
                // ratio is not kept: 1000x500 into 800x800 gives 800x800.
                int intIntermediateHorRes = pgInfo.ResolutionPdf;
                int intIntermediateVerRes = pgInfo.ResolutionPdf;
                float flSourceWidth_dot = PageInfo.inches2dots(flSourceWidthInch, intIntermediateHorRes);
                float flSourceHeight_dot = PageInfo.inches2dots(flSourceHeightInch, intIntermediateVerRes);

                float flTargetWidthInch = PageInfo.pixels2inches(pgInfo.AvailableWidth, pgInfo.ResolutionHorizontal);
                float flTargetHeightInch = PageInfo.pixels2inches(pgInfo.AvailableHeight, pgInfo.ResolutionVertical);
                float flTargetWidth_dot = PageInfo.inches2dots(flTargetWidthInch, intIntermediateHorRes);
                float flTargetHeight_dot = PageInfo.inches2dots(flTargetHeightInch, intIntermediateVerRes);

                float flXRatio = flTargetWidth_dot / flSourceWidth_dot;
                float flYRatio = flTargetHeight_dot / flSourceHeight_dot;
                float flRenderWidth = flSourceWidth_dot * flXRatio;
                float flRenderHeight = flSourceHeight_dot * flYRatio;
                // No clamp here: a target under one dot casts to 0, and the Bitmap constructor
                // throws ArgumentException.
                int intRenderWidth = (int)flRenderWidth;
                int intRenderHeight = (int)flRenderHeight;
                bm = new Bitmap(intRenderWidth, intRenderHeight);
                Graphics gr = Graphics.FromImage(bm);
                gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
                gr.DrawImage(imgToResize, 0, 0, flRenderWidth, flRenderHeight);
                gr.Dispose();
            }
            catch (Exception eX)
            {
                throw eX;
            }
            return bm;
        }
        /// <summary>
        /// resize image and get stream of it 
        /// </summary>
        /// <param name="strImageFile"></param>
        /// <param name="pgInfo"></param>
        /// <returns></returns>
        public Stream getImageStreamFromBitmap(string strImageFile, PageInfo pgInfo)
        {
            MemoryStream ms = null;
            try
            {
                // The format is picked from the file name by the MyExtensions checks, in the order
                // BMP, GIF, JPEG, PNG, TIFF. Anything else throws ArgumentException before the
                // file is read.
                ImageFormat imgFormat = ImageFormat.Bmp;
                if (MyExtensions.isBmp(strImageFile))
                {
                    imgFormat = ImageFormat.Bmp;
                }
                else if (MyExtensions.isGif(strImageFile))
                {
                    imgFormat = ImageFormat.Gif;
                }
                else if (MyExtensions.isJpg(strImageFile))
                {
                    imgFormat = ImageFormat.Jpeg;
                }
                else if (MyExtensions.isPng(strImageFile))
                {
                    imgFormat = ImageFormat.Png;
                }
                else if (MyExtensions.isTif(strImageFile))
                {
                    imgFormat = ImageFormat.Tiff;
                }
                else
                {
                    throw (new ArgumentException("Image Format not supported " + strImageFile));
                }
                // Reading the bytes into memory first avoids the file lock that Image.FromFile
                // holds, so the source file can be moved or deleted afterwards. resizeImage
                // applies the fit and the 1.3 scaling.
                using (SysImage source = SysImage.FromStream(new MemoryStream(File.ReadAllBytes(strImageFile))))
                using (Bitmap bm = resizeImage(source, pgInfo))
                {
                    ms = new MemoryStream();
                    // After Save the stream's position is at its end, so a reader must seek to 0
                    // first; the caller owns the returned stream and disposes it.
                    bm.Save(ms, imgFormat);
                }
            }
            catch (Exception eX)
            {
                throw eX;
            }
            return ms;
        }

        /// <summary>
        /// gather Tiff Images together to be on tiff Image with Multi-page
        /// </summary>
        /// <param name="imageFiles"></param>
        /// <param name="outFile"></param>
        /// <param name="compressEncoder"></param>
        public void JoinTiffImages(ArrayList imageFiles, string outFile, EncoderValue compressEncoder, PageInfo pgInfo, string heartbeatfilename)
        {
            //register safe-guard to get the previous resolution setting 
            int resHorRef = pgInfo.ResolutionHorizontal;
            int resVerRef = pgInfo.ResolutionVertical;
            // pages holds the first frame's bitmap, which keeps the output file open for SaveAdd
            // until the Flush; it is disposed in finally, on success or failure.
            Bitmap pages = null;
            try
            {
                System.Drawing.Imaging.Encoder enc = System.Drawing.Imaging.Encoder.SaveFlag;

                // Param[0] is the save flag and changes at each step: MultiFrame, then
                // FrameDimensionPage, then Flush. Param[1] keeps the same compression for every
                // frame.
                EncoderParameters ep = new EncoderParameters(2);
                ep.Param[0] = new EncoderParameter(enc, (long)EncoderValue.MultiFrame);
                ep.Param[1] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)compressEncoder);

                int frame = 0;
                ImageCodecInfo info = GetEncoderInfo("image/tiff");

                // An empty list writes no file and returns with pages still null. With one file,
                // the first frame is saved and flushed in the same pass.
                foreach (string imageFile in imageFiles)
                {
                    Heartbeat.pulse(heartbeatfilename);
                    if (frame == 0)
                    {
                        Bitmap bm;
                        using (SysImage source = SysImage.FromStream(new MemoryStream(File.ReadAllBytes(imageFile))))
                        {
                            // Each frame is stretched to the page's available area by
                            // resizeImageTif.
                            bm = resizeImageTif(source, pgInfo);
                        }
                        //resume the resoltion settings for the saveAdd page(as each image job will have the same output job ticket
                        bm.SetResolution(resHorRef, resVerRef);
                        pages = bm;

                        // Save the first frame.
                        pages.Save(outFile, info, ep);
                    }
                    else
                    {
                        // Save the other frames.
                        ep.Param[0] = new EncoderParameter(enc, (long)EncoderValue.FrameDimensionPage);
                        Bitmap bm;
                        using (SysImage source = SysImage.FromStream(new MemoryStream(File.ReadAllBytes(imageFile))))
                        {
                            bm = resizeImageTif(source, pgInfo);
                        }
                        //resume the resoltion settings for the saveAdd page(as each image job will have the same output job ticket
                        bm.SetResolution(resHorRef, resVerRef);

                        // Save the other frames.
                        pages.SaveAdd(bm, ep);
                        bm.Dispose();
                    }

                    // Flush closes the multi-frame output after the last frame, whether that frame
                    // came through the first branch or the second.
                    if (frame == imageFiles.Count - 1)
                    {
                        ep.Param[0] = new EncoderParameter(enc, (long)EncoderValue.Flush);
                        pages.SaveAdd(ep);
                    }

                    frame++;
                }
            }
            catch (Exception eX)
            {
                throw eX;
            }
            finally
            {
                if (pages != null)
                {
                    pages.Dispose();
                }
            }
        }
        /// <summary>
        /// Deletes each listed file that exists and ignores any failure for a single file, so one
        /// locked file does not stop the rest.
        /// </summary>
        private void removetempfiles(ArrayList imageFiles)
        {
            foreach (string filename in imageFiles)
            {
                try
                {
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// remove one page from Multi-page Tiff
        /// </summary>
        /// <param name="pageNumber"></param>
        /// <param name="compressEncoder"></param>
        /// <param name="strFileName"></param>
        /// <param name="pgInfo"></param>
        /// <param name="heartbeatfilename"></param>
        public void RemoveAPage(int pageNumber, EncoderValue compressEncoder, string strFileName, PageInfo pgInfo, string heartbeatfilename)
        {
            try
            {
                //Split the Tiff Image into many Branch
                ArrayList imageFiles = SplitTiffImage(this._TempWorkingDir, compressEncoder, heartbeatfilename);
                // pageNumber is zero-based, because split names use the loop index: page 2 of
                // C:\in\scan.tif is C:\tmp\scan2.TIF. ArrayList.Remove compares strings exactly,
                // so an out-of-range number matches nothing and all pages are joined again.
                string removingFile = string.Format("{0}\\{1}{2}.TIF", _TempWorkingDir, GetFileNameStartString(_ImageFileName), pageNumber.ToString());
                imageFiles.Remove(removingFile);
                // strFileName must not be the open ImageFileName, which this.image still locks.
                JoinTiffImages(imageFiles, strFileName, compressEncoder, pgInfo, heartbeatfilename);
            }
            catch (Exception)
            {
                throw;
            }

        }

        private ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            // Scans the installed GDI+ encoders for an exact, case-sensitive MIME match;
            // image/tiff is the type of the TIFF encoder. If none matches, a plain Exception is
            // thrown.
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();

            for (int i = 0; i < encoders.Length; i++)
            {
                if (encoders[i].MimeType == mimeType)
                    return encoders[i];
            }

            throw new Exception(mimeType + " mime type not found in ImageCodecInfo");
        }
        #endregion
        #endregion Public method 

        /// <summary>
        /// Get the data stream of the spefic page
        /// </summary>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        public SysImage GetSpecificPage(int pageNumber)
        {
            MemoryStream ms = null;
            SysImage img = null;
            try
            {
                ms = new MemoryStream();
                // pageNumber is zero-based and changes the active frame of the shared image; an
                // out-of-range value makes SelectActiveFrame throw.
                FrameDimension m_objDim = new FrameDimension(this.image.FrameDimensionsList[0]);
                this.image.SelectActiveFrame(m_objDim, pageNumber);
                this.image.Save(ms, ImageFormat.Bmp);
                // The frame is re-encoded as BMP into memory and loaded from there. The stream
                // stays open because GDI+ needs it for the image's life, and the caller owns the
                // returned image.
                img = SysImage.FromStream(ms);
                return img;
            }
            catch (Exception)
            {
                ms.Close();
                if (img != null)
                {
                    img.Dispose();
                }
                throw;
            }
        }
        /// <summary>
        /// split One tiff file to different files with the defined format and Combine them back on new Multi-page Tiff
        /// </summary>
        /// <param name="strNewImageFileName"></param>
        /// <param name="compressEncoder"></param>
        /// <param name="pgInfo"></param>
        /// <param name="heartbeatfilename"></param>
        public void ConvertTiffFormat(string strNewImageFileName, EncoderValue compressEncoder, PageInfo pgInfo, string heartbeatfilename)
        {
            // Split, join and delete run in that order; if the join throws, removetempfiles is not
            // reached and the split files remain. strNewImageFileName must differ from
            // ImageFileName, which this.image keeps locked.
            ArrayList imageFiles = SplitTiffImage(this._TempWorkingDir, compressEncoder, heartbeatfilename);
            JoinTiffImages(imageFiles, strNewImageFileName, compressEncoder, pgInfo, heartbeatfilename);
            removetempfiles(imageFiles);
        }


        #endregion Method
        #region Properties
        public string ImageFileName
        {
            set
            {
                // Only the stored name changes. this.image and PageNumber still reflect the file
                // the constructor opened, while the split names use the new name.
                if (this._ImageFileName != value)
                {
                    this._ImageFileName = value;
                }
            }
            get
            {
                return this._ImageFileName;
            }
        }
        public string TempWorkingDir
        {
            set
            {
                if (this._TempWorkingDir != value)
                {
                    this._TempWorkingDir = value;
                }
            }
            get
            {
                return this._TempWorkingDir;
            }
        }
        /// <summary>
        /// Returns the number of frames counted when the image was opened.
        /// </summary>
        public int PageNumber
        {
            get
            {
                return this._PageNumber;
            }
        }
        #endregion Properties

        /// <summary>
        /// Dispose this object.
        /// </summary>
        public void Dispose()
        {
            // Releases the image and its file lock; when the parameterless constructor left image
            // null, this step is skipped.
            if (image != null)
            {
                image.Dispose();
            }
            GC.SuppressFinalize(this);
        }
    }
}
