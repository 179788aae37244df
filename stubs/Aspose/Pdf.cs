// Stand-in for Aspose.Pdf (a paid product that is not used here): opening and joining PDFs is
// handed to PdfPig, turning a PDF into a TIFF to Ghostscript (gs).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Writer;

namespace Aspose.Pdf
{
    public class Document
    {
        public Document(string path)
        {
            byte[] file = File.ReadAllBytes(path);
            // Opening it checks that it is a PDF.
            using (PdfDocument.Open(file))
            {
            }
            Pages = new PageCollection();
            Pages.Files.Add(file);
        }

        public PageCollection Pages { get; private set; }

        public void Save(string path)
        {
            File.WriteAllBytes(path, PdfMerger.Merge(Pages.Files));
        }
    }

    /// <summary>
    /// The pages of a document, kept as the PDF files that hold them, in order.
    /// </summary>
    public class PageCollection
    {
        internal readonly List<byte[]> Files = new List<byte[]>();

        public void Add(PageCollection pages)
        {
            Files.AddRange(pages.Files);
        }
    }
}

namespace Aspose.Pdf.Devices
{
    public enum CompressionType { CCITT3, CCITT4, LZW, None, RLE }

    public enum ShapeType { None }

    public enum ColorDepth { Default, Format1bpp, Format4bpp, Format8bpp }

    public class Resolution
    {
        public Resolution(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
    }

    /// <summary>
    /// Only Compression is applied; Depth, Shape and SkipBlankPages are kept.
    /// </summary>
    public class TiffSettings
    {
        public CompressionType Compression { get; set; }
        public ShapeType Shape { get; set; }
        public bool SkipBlankPages { get; set; }
        public ColorDepth Depth { get; set; }
    }
}

namespace Aspose.Pdf.Facades
{
    using Aspose.Pdf.Devices;

    public class PdfConverter
    {
        private static readonly Dictionary<CompressionType, string> compressions = new Dictionary<CompressionType, string>
        {
            { CompressionType.CCITT3, "g3" }, { CompressionType.CCITT4, "g4" }, { CompressionType.LZW, "lzw" },
            { CompressionType.RLE, "pack" }, { CompressionType.None, "none" }
        };
        private string pdf;

        public Resolution Resolution { get; set; }

        public void BindPdf(string path)
        {
            pdf = path;
        }

        public void DoConvert()
        {
            using (PdfDocument.Open(pdf))
            {
            }
        }

        /// <summary>
        /// Writes every page as one frame of width x height pixels, each page fitted to that size.
        /// </summary>
        public void SaveAsTIFF(string path, int width, int height, TiffSettings settings)
        {
            // gs is no .NET code, so it gets the paths with this system's separators.
            string arguments = string.Format(
                "-q -dNOPAUSE -dBATCH -dSAFER -sDEVICE=tiffscaled -sCompression={0} -r{1}x{2} -g{3}x{4} -dPDFFitPage \"-sOutputFile={5}\" \"{6}\"",
                compressions[settings.Compression], Resolution.X, Resolution.Y, width, height,
                path.Replace('\\', Path.DirectorySeparatorChar), pdf.Replace('\\', Path.DirectorySeparatorChar));
            ProcessStartInfo start = new ProcessStartInfo("gs", arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process gs = Process.Start(start))
            {
                var error = gs.StandardError.ReadToEndAsync();
                string output = gs.StandardOutput.ReadToEnd() + error.Result;
                gs.WaitForExit();
                if (gs.ExitCode != 0)
                {
                    throw new InvalidOperationException("gs could not write " + path + ": " + output);
                }
            }
        }

        public void Close()
        {
            pdf = null;
        }
    }
}
