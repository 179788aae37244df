/*
 * Holds the layout and output settings for a rendered page: TIFF target, resolutions, colour flag,
 * margins, size, colour depth and compression. It also offers static conversions between pixels,
 * inches and dots. Two setters map configuration strings onto enum values, and the usable area is
 * derived from the size minus the margins.
 */
using System;

namespace msDorralioRender
{
    
    public class PageInfo
    {
        public int TiffTarget { get; set; }
        public int ResolutionHorizontal { get; set; }
        public int ResolutionVertical { get; set; }
        public string Colour { get; set; }
        public int ResolutionPdf { get; set; }
        public int MarginLeft { get; set; }
        public int MarginRight { get; set; }
        public int MarginTop { get; set; }
        public int MarginBottom { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public void setColorDepth(string value)
        {
            // Format1bpp is the fallback, so an unknown, misspelt or null value leaves 1 bpp. For
            // example, "format8BPP" gives Format8bpp and "24bpp" gives Format1bpp.
            ColourDepthType type = ColourDepthType.Format1bpp;
            if (String.Equals(value, "Format1bpp", StringComparison.OrdinalIgnoreCase))
            {
                type = ColourDepthType.Format1bpp;
            }
            else if (String.Equals(value, "Format4bpp", StringComparison.OrdinalIgnoreCase))
            {
                type = ColourDepthType.Format4bpp;
            }
            else if (String.Equals(value, "Format8bpp", StringComparison.OrdinalIgnoreCase))
            {
                type = ColourDepthType.Format8bpp;
            }
            else if (String.Equals(value, "Default", StringComparison.OrdinalIgnoreCase))
            {
                type = ColourDepthType.Default;
            }
            ColorDepth = type;
        }
        public ColourDepthType ColorDepth { get; set; }
        public void setCompression(string value)
        {
            // CCITT4 is the fallback for any value not listed, including null. For example, "lzw"
            // gives LZW and "ZIP" gives CCITT4.
            CompressionType type = CompressionType.CCITT4;
            if (String.Equals(value, "LZW", StringComparison.OrdinalIgnoreCase))
            {
                type = CompressionType.LZW;
            }
            else if (String.Equals(value, "CCITT4", StringComparison.OrdinalIgnoreCase))
            {
                type = CompressionType.CCITT4;
            }
            else if (String.Equals(value, "CCITT3", StringComparison.OrdinalIgnoreCase))
            {
                type = CompressionType.CCITT3;
            }
            else if (String.Equals(value, "RLE", StringComparison.OrdinalIgnoreCase))
            {
                type = CompressionType.RLE;
            }
            else if (String.Equals(value, "None", StringComparison.OrdinalIgnoreCase))
            {
                type = CompressionType.None;
            }
            Compression = type;
        }
        public CompressionType Compression { get; set; } 
        /// <summary>
        /// Example: Width 2480, MarginLeft 100 and MarginRight 150 give 2230. Margins that add up
        /// to more than the size give a negative result.
        /// </summary>
        public int AvailableWidth => Width - (MarginLeft + MarginRight);

        public int AvailableHeight => Height - (MarginTop + MarginBottom);

        /// <summary>
        /// The mixed int and float overloads only widen their arguments and forward to the
        /// float,float version, so the rule lives in one place.
        /// </summary>
        public static float pixels2inches(int pixels, int dpi)
        {
            return pixels2inches((float)pixels, (float)dpi);
        }
        public static float pixels2inches(float pixels, int dpi)
        {
            return pixels2inches(pixels, (float)dpi);
        }
        public static float pixels2inches(int pixels, float dpi)
        {
            return pixels2inches((float)pixels, dpi);
        }
        public static float pixels2inches(float pixels, float dpi)
        {
            // A zero dpi returns 0 instead of dividing. For example, 600 pixels at 300 dpi gives
            // 2.0, and at 0 dpi gives 0.
            if (dpi == 0)
                return 0;
            return pixels / dpi;
        }
        public static float inches2dots(int pixels, int dpi)
        {
            return inches2dots((float)pixels, (float)dpi);
        }
        public static float inches2dots(float pixels, int dpi)
        {
            return inches2dots(pixels, (float)dpi);
        }
        public static float inches2dots(int pixels, float dpi)
        {
            return inches2dots((float)pixels, dpi);
        }
        /// <summary>
        /// Despite the parameter name, the first value is treated as inches and multiplied: 2.5 at
        /// 300 dpi gives 750 dots.
        /// </summary>
        public static float inches2dots(float pixels, float dpi)
        {
            return pixels * dpi;
        }
        public static bool IsColour(string colour)
        {
            // The text is upper-cased before comparing, so "yes" and "Yes" give true, while "Y" or
            // "true" give false.
            if (colour.ToUpper() == "YES")
                return true;
            return false;
        }

    }
}
