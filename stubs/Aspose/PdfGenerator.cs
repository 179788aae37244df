// Stand-in for Aspose.Pdf.Generator (a paid product that is not used here): lays out text and
// images on pages and writes them as a PDF through PdfPig, in Helvetica 12 pt.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace Aspose.Pdf.Generator
{
    public enum ImageFileType { Unknown, Bmp, Gif, Jpeg, Png, Tiff }

    /// <summary>
    /// Each section starts a new page; text goes on to new pages as needed.
    /// </summary>
    public class Pdf
    {
        private const double FontSize = 12;
        private const double LineHeight = 14;
        private PdfDocumentBuilder builder;
        private PdfDocumentBuilder.AddedFont font;
        private PdfPageBuilder page;
        // The top of the next line or image on the page.
        private double y;

        public Sections Sections { get; } = new Sections();
        public PageSetup PageSetup { get; } = new PageSetup();
        public HtmlInfo HtmlInfo { get; } = new HtmlInfo();

        public void Save(string path)
        {
            using (FileStream file = File.Create(path))
            {
                Save(file);
            }
        }

        internal void Save(Stream stream)
        {
            using (builder = new PdfDocumentBuilder())
            {
                font = builder.AddStandard14Font(Standard14Font.Helvetica);
                foreach (Section section in Sections)
                {
                    NewPage();
                    foreach (Paragraph paragraph in section.Paragraphs)
                    {
                        Text text = paragraph as Text;
                        if (text != null)
                        {
                            DrawText(text.IsHtmlTagSupported ? Text.HtmlToText(text.Content) : text.Content);
                        }
                        else
                        {
                            DrawImage(((Image)paragraph).ImageInfo);
                        }
                    }
                }
                byte[] pdf = builder.Build();
                stream.Write(pdf, 0, pdf.Length);
            }
        }

        private double Top
        {
            get { return PageSetup.PageHeight - PageSetup.Margin.Top; }
        }

        private double Width
        {
            get { return PageSetup.PageWidth - PageSetup.Margin.Left - PageSetup.Margin.Right; }
        }

        private void NewPage()
        {
            page = builder.AddPage(PageSetup.PageWidth, PageSetup.PageHeight);
            y = Top;
        }

        private void DrawText(string text)
        {
            foreach (string line in text.Replace("\r", "").Replace("\t", "    ").Split('\n'))
            {
                string rest = Writable(line);
                do
                {
                    int length = Fit(rest);
                    string part = rest.Substring(0, length).TrimEnd();
                    if (y - LineHeight < PageSetup.Margin.Bottom)
                    {
                        NewPage();
                    }
                    y -= LineHeight;
                    if (part.Length > 0)
                    {
                        page.AddText(part, FontSize, new PdfPoint(PageSetup.Margin.Left, y), font);
                    }
                    rest = rest.Substring(length).TrimStart();
                }
                while (rest.Length > 0);
            }
        }

        /// <summary>
        /// The text with '?' for each character that the font has not.
        /// </summary>
        private string Writable(string text)
        {
            return new string(text.Select(c =>
            {
                try
                {
                    page.MeasureText(c.ToString(), FontSize, new PdfPoint(0, 0), font);
                    return c;
                }
                catch (InvalidOperationException)
                {
                    return '?';
                }
            }).ToArray());
        }

        /// <summary>
        /// How many characters of the text fit between the margins, broken after a space where
        /// there is one; at least one.
        /// </summary>
        private int Fit(string text)
        {
            IReadOnlyList<UglyToad.PdfPig.Content.Letter> letters = page.MeasureText(text, FontSize, new PdfPoint(0, 0), font);
            int length = 0;
            while (length < letters.Count && letters[length].EndBaseLine.X <= Width)
            {
                length++;
            }
            if (length < text.Length)
            {
                int space = text.LastIndexOf(' ', length);
                length = Math.Max(1, space > 0 ? space + 1 : length);
            }
            return length;
        }

        /// <summary>
        /// Each frame starts on a page of its own, scaled down to fit between the margins.
        /// </summary>
        private void DrawImage(ImageInfo info)
        {
            info.ImageStream.Position = 0;
            using (System.Drawing.Image picture = System.Drawing.Image.FromStream(info.ImageStream))
            {
                FrameDimension dimension = new FrameDimension(picture.FrameDimensionsList[0]);
                int frames = info.TiffFrame == -1 ? picture.GetFrameCount(dimension) : 1;
                for (int frame = 0; frame < frames; frame++)
                {
                    picture.SelectActiveFrame(dimension, frame);
                    MemoryStream png = new MemoryStream();
                    using (Bitmap bitmap = new Bitmap(picture))
                    {
                        bitmap.Save(png, ImageFormat.Png);
                    }
                    if (y != Top)
                    {
                        NewPage();
                    }
                    double scale = Math.Min(1, Math.Min(Width / picture.Width, (y - PageSetup.Margin.Bottom) / picture.Height));
                    double left = PageSetup.Margin.Left;
                    page.AddPng(png.ToArray(), new PdfRectangle(left, y - picture.Height * scale, left + picture.Width * scale, y));
                    y -= picture.Height * scale;
                }
            }
        }
    }

    public class Sections : List<Section>
    {
        public Section Add()
        {
            Section section = new Section();
            Add(section);
            return section;
        }
    }

    public class Section
    {
        public List<Paragraph> Paragraphs { get; } = new List<Paragraph>();
    }

    public abstract class Paragraph
    {
    }

    public class Text : Paragraph
    {
        internal readonly string Content;

        public Text(string content)
        {
            Content = content;
        }

        public Text(Section section, string content) : this(content)
        {
        }

        public bool IsHtmlTagSupported { get; set; }

        /// <summary>
        /// The text of HTML: tags dropped, entities decoded, and p, br, div, li and h1 to h6
        /// breaking lines.
        /// </summary>
        internal static string HtmlToText(string html)
        {
            string text = Regex.Replace(html, @"\s+", " ");
            text = Regex.Replace(text, @"<\s*/?\s*(p|br|div|li|h[1-6])\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            return Regex.Replace(text, @" *\n[ \n]*", "\n").Trim();
        }
    }

    public class Image : Paragraph
    {
        public Image(Section section)
        {
        }

        public ImageInfo ImageInfo { get; } = new ImageInfo();
    }

    /// <summary>
    /// ImageStream is read from its start. A TiffFrame of -1 takes every frame, any other value
    /// the first.
    /// </summary>
    public class ImageInfo
    {
        public ImageFileType ImageFileType { get; set; }
        public int TiffFrame { get; set; }
        public Stream ImageStream { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// Sizes in points; A4 with margins of 72 points where not set.
    /// </summary>
    public class PageSetup
    {
        public MarginInfo Margin { get; } = new MarginInfo();
        public float PageWidth { get; set; } = 595;
        public float PageHeight { get; set; } = 842;
    }

    public class MarginInfo
    {
        public float Left { get; set; } = 72;
        public float Top { get; set; } = 72;
        public float Bottom { get; set; } = 72;
        public float Right { get; set; } = 72;
    }

    public class HtmlInfo
    {
        public string ImgUrl { get; set; }
    }
}
