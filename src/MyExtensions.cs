/*
 * String extension tests that sort a path or name by how it ends, ignoring case, plus a
 * regular-expression email check. Each returns a plain bool and none of them touch the file
 * system.
 */
using System;
using System.Text.RegularExpressions;

namespace msDorralioRender
{
    public static class MyExtensions
    {
        public static bool IsValidEmail(this string s)
         {
            // The pattern is anchored with ^ and $, so the whole string must fit. The last label
            // is limited to two to four characters, so an address ending .info passes but one
            // ending .museum does not.
            Regex regex = new Regex(@"^[\w-\.]+@([\w-]+\.)+[\w-]{2,4}$");
            return regex.IsMatch(s);
         }
        public static bool isBmp(this string s)
        {
            if (!s.EndsWith(".bmp", StringComparison.OrdinalIgnoreCase))
                return false;
            return true;

         }
        public static bool isGif(this string s)
        {
            if (!s.EndsWith(".gif", StringComparison.OrdinalIgnoreCase))
                return false;
            return true;

        }
        public static bool isPng(this string s)
        {
            if (!s.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                return false;
            return true;

        }
        public static bool isTif(this string s)
        {
            // ".tiff" is checked separately, so "scan.TIFF" and "scan.tif" both give true.
            if (s.EndsWith(".tif", StringComparison.OrdinalIgnoreCase) ||
                s.EndsWith(".tiff", StringComparison.OrdinalIgnoreCase))
                return true;
            return false;

        }
        public static bool isJpg(this string s)
        {
            if (s.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) ||
                     s.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase))
                return true;
            return false;

        }
        public static bool isTargetTif(this string s)
        {
            // There is no leading dot, so bare format names match as well as file names: "Tif",
            // "ExportTIF" and "a.tif" all give true.
            if (s.EndsWith("Tif", StringComparison.OrdinalIgnoreCase) ) 
                return true;
            return false;

        }
        public static bool isTargetPdf(this string s)
        {
            if (s.EndsWith("Pdf", StringComparison.OrdinalIgnoreCase))
                return true;
            return false;

        }
    }
}
