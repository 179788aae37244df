// Stand-in for Aspose.Words (a paid product that is not used here): a document is its text, one
// line per paragraph, and a merge field is its name in chevrons, «Name», as Word shows it.
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Aspose.Words.MailMerging;
using Aspose.Words.Saving;

namespace Aspose.Words
{
    public enum SaveFormat { Doc, Pdf }

    public class Document
    {
        internal string Text;

        public Document(string path)
        {
            Text = OfficeText.Read(path, "word/document.xml", "p", "t");
            MailMerge = new MailMerge(this);
        }

        public Document(Stream stream)
        {
            Text = OfficeText.Read(stream, "word/document.xml", "p", "t");
            MailMerge = new MailMerge(this);
        }

        public MailMerge MailMerge { get; private set; }

        /// <summary>
        /// Writes the text, which is this stand-in's Doc form.
        /// </summary>
        public void Save(string path)
        {
            OfficeText.Write(path, Text, false);
        }

        public void Save(Stream stream, SaveFormat format)
        {
            OfficeText.Write(stream, Text, format == SaveFormat.Pdf);
        }

        public void Save(string path, PdfSaveOptions options)
        {
            OfficeText.Write(path, Text, true);
        }
    }

    public class DocumentBuilder
    {
        private readonly Document document;
        private int cursor;

        public DocumentBuilder(Document document)
        {
            this.document = document;
            cursor = document.Text.Length;
        }

        /// <summary>
        /// Removes the field and puts the cursor where it was; false if there is none.
        /// </summary>
        public bool MoveToMergeField(string fieldName)
        {
            Match field = MailMerge.Field(document.Text, fieldName);
            if (!field.Success)
            {
                return false;
            }
            document.Text = document.Text.Remove(field.Index, field.Length);
            cursor = field.Index;
            return true;
        }

        public void InsertHtml(string html)
        {
            string text = Pdf.Generator.Text.HtmlToText(html);
            document.Text = document.Text.Insert(cursor, text);
            cursor += text.Length;
        }
    }
}

namespace Aspose.Words.Saving
{
    public enum MetafileRenderingMode { Bitmap }

    /// <summary>
    /// Kept only: the text is written as it is.
    /// </summary>
    public class PdfSaveOptions
    {
        public SaveFormat SaveFormat { get; set; }
        public MetafileRenderingOptions MetafileRenderingOptions { get; } = new MetafileRenderingOptions();
    }

    public class MetafileRenderingOptions
    {
        public MetafileRenderingMode RenderingMode { get; set; }
    }
}

namespace Aspose.Words.MailMerging
{
    public interface IFieldMergingCallback
    {
        void FieldMerging(FieldMergingArgs args);
        void ImageFieldMerging(ImageFieldMergingArgs args);
    }

    public class FieldMergingArgs
    {
        public string DocumentFieldName { get; internal set; }
        public Document Document { get; internal set; }
        public object FieldValue { get; internal set; }
        public string Text { get; set; }
    }

    public class ImageFieldMergingArgs
    {
    }

    /// <summary>
    /// Field names are matched ignoring case.
    /// </summary>
    public class MailMerge
    {
        private readonly Document document;

        internal MailMerge(Document document)
        {
            this.document = document;
        }

        public IFieldMergingCallback FieldMergingCallback { get; set; }

        internal static Match Field(string text, string name)
        {
            return Regex.Match(text, "«(" + Regex.Escape(name) + ")»", RegexOptions.IgnoreCase);
        }

        private static string Merge(string text, string name, object value)
        {
            return Regex.Replace(text, "«" + Regex.Escape(name) + "»", m => Convert.ToString(value), RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// One copy of the document per row, each field of a column given the row's value;
        /// fields with no column stay.
        /// </summary>
        public void Execute(DataTable table)
        {
            string[] copies = new string[table.Rows.Count];
            for (int row = 0; row < copies.Length; row++)
            {
                copies[row] = document.Text;
                foreach (DataColumn column in table.Columns)
                {
                    copies[row] = Merge(copies[row], column.ColumnName, table.Rows[row][column]);
                }
            }
            document.Text = string.Join("\n", copies);
        }

        /// <summary>
        /// The callback, where set, gets each field that the document holds first; then the args'
        /// Text (the value's text unless the callback changes it) goes in the field's place.
        /// </summary>
        public void Execute(string[] fieldNames, object[] values)
        {
            for (int i = 0; i < fieldNames.Length; i++)
            {
                Match field = Field(document.Text, fieldNames[i]);
                if (!field.Success)
                {
                    continue;
                }
                FieldMergingArgs args = new FieldMergingArgs { DocumentFieldName = field.Groups[1].Value, Document = document, FieldValue = values[i], Text = Convert.ToString(values[i]) };
                if (FieldMergingCallback != null)
                {
                    FieldMergingCallback.FieldMerging(args);
                }
                document.Text = Field(document.Text, fieldNames[i]).Success ? Merge(document.Text, fieldNames[i], args.Text) : document.Text.Insert(field.Index, args.Text);
            }
        }
    }
}
