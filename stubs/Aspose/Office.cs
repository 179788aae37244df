// Stand-in for Aspose.Cells, Aspose.Slides and Aspose.Diagram (a paid product that is not used
// here), and the text model that these and the Aspose.Words stand-in share: a document is its
// text, one line per paragraph.
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Aspose
{
    internal static class OfficeText
    {
        internal static string Read(string path, string part, string paragraph, string run)
        {
            return Read(File.ReadAllBytes(path), part, paragraph, run);
        }

        /// <summary>
        /// The stream is read from its start.
        /// </summary>
        internal static string Read(Stream stream, string part, string paragraph, string run)
        {
            MemoryStream copy = new MemoryStream();
            stream.Position = 0;
            stream.CopyTo(copy);
            return Read(copy.ToArray(), part, paragraph, run);
        }

        /// <summary>
        /// An Office Open XML file (a zip) gives the paragraph elements of the parts whose names
        /// start with part, each with its run elements joined; any other file is read as text.
        /// </summary>
        private static string Read(byte[] file, string part, string paragraph, string run)
        {
            if (file.Length < 2 || file[0] != 'P' || file[1] != 'K')
            {
                return new StreamReader(new MemoryStream(file)).ReadToEnd().Replace("\r\n", "\n");
            }
            using (ZipArchive zip = new ZipArchive(new MemoryStream(file)))
            {
                var parts = zip.Entries.Where(e => e.FullName.StartsWith(part) && e.FullName.EndsWith(".xml"))
                    .OrderBy(e => e.FullName.Length).ThenBy(e => e.FullName);
                var lines = parts.SelectMany(e => XDocument.Load(e.Open()).Descendants().Where(p => p.Name.LocalName == paragraph))
                    .Select(p => string.Concat(p.DescendantsAndSelf().Where(r => r.Name.LocalName == run).Select(r => r.Value)));
                return string.Join("\n", lines);
            }
        }

        internal static void Write(string path, string text, bool pdf)
        {
            using (FileStream file = File.Create(path))
            {
                Write(file, text, pdf);
            }
        }

        /// <summary>
        /// As a PDF, or else as plain text, which Read takes back.
        /// </summary>
        internal static void Write(Stream stream, string text, bool pdf)
        {
            if (pdf)
            {
                Pdf.Generator.Pdf document = new Pdf.Generator.Pdf();
                document.Sections.Add().Paragraphs.Add(new Pdf.Generator.Text(text));
                document.Save(stream);
            }
            else
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}

namespace Aspose.Cells
{
    public enum SaveFormat { Excel97To2003, Pdf }

    /// <summary>
    /// The text of the shared strings, one a line.
    /// </summary>
    public class Workbook
    {
        private readonly string text;

        public Workbook(string path)
        {
            text = OfficeText.Read(path, "xl/sharedStrings.xml", "si", "t");
        }

        public Workbook(Stream stream)
        {
            text = OfficeText.Read(stream, "xl/sharedStrings.xml", "si", "t");
        }

        public void Save(Stream stream, SaveFormat format)
        {
            OfficeText.Write(stream, text, format == SaveFormat.Pdf);
        }

        public void Save(string path, SaveFormat format)
        {
            OfficeText.Write(path, text, format == SaveFormat.Pdf);
        }
    }
}

namespace Aspose.Slides
{
    /// <summary>
    /// The text of the slides, one paragraph a line.
    /// </summary>
    public class Presentation
    {
        private readonly string text;

        public Presentation(string path)
        {
            text = OfficeText.Read(path, "ppt/slides/slide", "p", "t");
        }

        public void Save(string path, Export.SaveFormat format)
        {
            OfficeText.Write(path, text, true);
        }
    }
}

namespace Aspose.Slides.Export
{
    public enum SaveFormat { Pdf }
}

namespace Aspose.Diagram
{
    public enum SaveFileFormat { PDF }

    /// <summary>
    /// The Text elements of the pages, one a line.
    /// </summary>
    public class Diagram
    {
        private readonly string text;

        public Diagram(string path)
        {
            text = OfficeText.Read(path, "visio/pages/page", "Text", "Text");
        }

        public void Save(string path, SaveFileFormat format)
        {
            OfficeText.Write(path, text, true);
        }
    }
}
