/*
 * Holds one conversion job ticket in memory and moves it to and from XML. Load reads the ticket by
 * element name, taking the first match of each name and reading the children of Page and CoverPage
 * by position. It fills the file lists, the cover-page attribute map and the PageInfo in Page.
 * Save writes the same fields back under an msDorralioConversionJob root, in the order Load
 * expects and with the current result code and description, so a ticket can be read, updated by
 * the renderer and written out as its result. Fields keep their declared defaults when Load is
 * never called.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace msDorralioRender
{
    public class RenderInfoItem
    {
        private List<string> inputFiles = new List<string>();
        public List<string> InputFiles
        {
            get
            {
                return inputFiles;
            }
        }
        /// <summary>
        /// Filled only by Load from OrigFileNames and written back by Save; no public member
        /// exposes it.
        /// </summary>
        private List<string> originalFiles = new List<string>();

        /// <summary>
        /// Holds the attribute name/value pairs of the first CoverPage child; Save writes them back
        /// as attributes of the Detail element.
        /// </summary>
        private Dictionary<string, string> attributes = new Dictionary<string, string>();

        public Dictionary<string, string> MailMergeAttributes
        {
            get
            {
                return attributes;
            }
        }
        /// <summary>
        /// Defaults are 72 for ResolutionPdf, 300 by 300 resolution, Format4bpp and CCITT4. Load
        /// overwrites them from the ticket. An item that never loads, such as the error result
        /// built in WorkerClass.DoWork, is saved with these values.
        /// </summary>
        private PageInfo page = new PageInfo { ResolutionPdf = 72, ResolutionHorizontal = 300, ResolutionVertical = 300, ColorDepth = ColourDepthType.Format4bpp, Compression = CompressionType.CCITT4 };
        public PageInfo Page
        {
            get { return page; }
            set { page = value; }
        }
        public string CoverPageDetail { get; set; }
        public string SQLEventId { get; set; }

        public string CoverPagemsDorralioBody { get; set; }

        private string softwareversion;
        public string Softwareversion
        {
            get { return softwareversion; }
            set { softwareversion = value; }
        }
        private string outputFileName;
        public string OutputFileName
        {
            get { return outputFileName; }
            set { outputFileName = value; }
        }
        /// <summary>
        /// ResultCde and ResultDesc start as 0 and Completed. Load replaces them with the ticket's
        /// values, and WorkerClass sets them after a run.
        /// </summary>
        private string resultCde = "0";
        public string ResultCde
        {
            get { return resultCde; }
            set { resultCde = value; }
        }
        private string resultDesc = "Completed";
        public string ResultDesc
        {
            get { return resultDesc; }
            set { resultDesc = value; }
        }

        private string colour = "No";
        public string Colour
        {
            get { return colour; }
            set { colour = value; }
        }
        private string target = "Tif";
        public string Target
        {
            get { return target; }
            set { target = value; }
        }

        /// <summary>
        /// Returns true on success; every failure reaches the caller as an exception. A missing
        /// element is one case: the list indexer gives null, so reading InnerText throws
        /// NullReferenceException. A non-numeric page value is another.
        /// </summary>
        public bool Load(string fullxmlpath)
        {
            bool ret = true;
            try
            {
                XmlDocument inputXml = new XmlDocument();
                // Whitespace is not preserved by default, so indentation between elements creates
                // no child nodes and the positional reads below stay aligned. An XML comment
                // inside Page or CoverPage would still count as a child and shift those positions.
                inputXml.Load(fullxmlpath);
                
                this.Softwareversion = inputXml.GetElementsByTagName("SoftwareVersion")[0].InnerText;
                this.SQLEventId = inputXml.GetElementsByTagName("SQLEventId")[0].InnerText;

                XmlNodeList childNodeList;
                string compression, clrDepth;
                // Each child's text is appended to what the lists already hold. A second Load on
                // the same instance would also make attributes.Add throw on a repeated key.
                foreach (XmlNode nodeDetail in inputXml.GetElementsByTagName("OrigFileNames")[0].ChildNodes)
                {
                    this.originalFiles.Add(nodeDetail.InnerText);
                }

                foreach (XmlNode nodeDetail in inputXml.GetElementsByTagName("InputFileNames")[0].ChildNodes)
                {
                    this.inputFiles.Add(nodeDetail.InnerText);
                }
                childNodeList = inputXml.GetElementsByTagName("CoverPage")[0].ChildNodes;

                // Only the first CoverPage child's attributes are kept. childNodeList[0] supplies
                // CoverPageDetail and childNodeList[1] the body, so CoverPage needs at least two
                // children.
                foreach (XmlAttribute xmlAttribute in childNodeList[0].Attributes)
                {
                    string key = xmlAttribute.Name;
                    string value = xmlAttribute.Value;
                    attributes.Add(key, value);
                }
                this.CoverPageDetail = childNodeList[0].InnerText;
                this.CoverPagemsDorralioBody = childNodeList[1].InnerText;

                this.OutputFileName = inputXml.GetElementsByTagName("OutputFileName")[0].InnerText;
                // Page children are read by position, not by name: 0 Width, 1 Height, 2 to 5 the
                // top, bottom, left and right margins, 6 and 7 the horizontal and vertical
                // resolution, 8 compression and 9 colour depth. This matches the order Save
                // writes.
                childNodeList = inputXml.GetElementsByTagName("Page")[0].ChildNodes;
                this.Page.Width = str2int(childNodeList[0].InnerText);
                this.Page.Height = str2int(childNodeList[1].InnerText);
                this.Page.MarginTop = str2int(childNodeList[2].InnerText);
                this.Page.MarginBottom = str2int(childNodeList[3].InnerText);
                this.Page.MarginLeft = str2int(childNodeList[4].InnerText);
                this.Page.MarginRight = str2int(childNodeList[5].InnerText);
                this.Page.ResolutionHorizontal = str2int(childNodeList[6].InnerText);
                this.Page.ResolutionVertical = str2int(childNodeList[7].InnerText);
                // The 72 default is replaced, so the PDF resolution follows the ticket's
                // horizontal resolution. For example, 200 gives ResolutionPdf 200, which
                // resizeImage and resizeImageTif use for their dot sizes.
                this.Page.ResolutionPdf = this.Page.ResolutionHorizontal;
                compression = childNodeList[8].InnerText;
                this.Page.setCompression(compression);
                clrDepth = childNodeList[9].InnerText;
                this.Page.setColorDepth(clrDepth);

                // The text is uppercased only for this test. TiffTarget becomes 1 only for the
                // exact text TIFF in any case, so Tif or TIF leave it 0. Target below keeps the
                // raw text for the MyExtensions checks.
                string strTargetFormat = inputXml.GetElementsByTagName("Target")[0].InnerText.ToUpper();

                this.Page.TiffTarget = 0;

                if (strTargetFormat.Equals("TIFF"))
                {
                    this.Page.TiffTarget = 1;
                }
                Colour = inputXml.GetElementsByTagName("Colour")[0].InnerText;
                Target = inputXml.GetElementsByTagName("Target")[0].InnerText;
                // The ticket's own result fields are loaded as well; WorkerClass overwrites them
                // with 0 and Completed after a successful run.
                this.ResultCde = inputXml.GetElementsByTagName("ResultCde")[0].InnerText;
                this.ResultDesc = inputXml.GetElementsByTagName("ResultDesc")[0].InnerText;
            }
            catch (Exception eX)
            {
                ret = false;
                throw eX;
            }
            return ret;
        }

        /// <summary>
        /// Wraps int.Parse, so text such as 2480 gives 2480, and empty or non-numeric text throws
        /// FormatException.
        /// </summary>
        private int str2int(string text)
        {
            int ret = 300;
            try
            {
                ret = int.Parse(text);
            }
            catch (Exception eX)
            {
                throw eX;
            }
            return ret;
        }

        /// <summary>
        /// Save the changed xml info into the resultant xml file
        /// </summary>
        /// <param name="targetxmlfullpath"></param>
        public void Save(string targetxmlfullpath)
        {
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = "\t";
                // XmlWriter.Create replaces any existing file at the path; WorkerClass passes a
                // .tmp name here and renames it afterwards.
                using (XmlWriter writer = XmlWriter.Create(targetxmlfullpath, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("msDorralioConversionJob");
                    writer.WriteElementString("SoftwareVersion", Softwareversion);
                    writer.WriteElementString("SQLEventId", this.SQLEventId);
                    writer.WriteStartElement("OrigFileNames");
                    // Each entry becomes a File element, the shape Load reads back through
                    // ChildNodes.
                    foreach (string fn in originalFiles)
                    {
                        writer.WriteElementString("File", fn);
                    }                  
                    writer.WriteEndElement();

                    writer.WriteStartElement("InputFileNames");
                    foreach(string fn in inputFiles)
                    {
                        writer.WriteElementString("File", fn);
                    }
                    writer.WriteEndElement();
                    writer.WriteStartElement("CoverPage");
                    writer.WriteStartElement("Detail");
                    // Attributes must be written before WriteValue adds the Detail text, because
                    // XmlWriter accepts attributes only while the start tag is still open.
                    foreach (var attribute in attributes)
                    {
                        string key = attribute.Key;
                        string value = attribute.Value;
                        writer.WriteAttributeString(key, value);
                    }
                    writer.WriteValue(this.CoverPageDetail);
                    writer.WriteEndElement();
                    writer.WriteElementString("msDorralioBody", this.CoverPagemsDorralioBody);
                    writer.WriteEndElement();
                   
                    writer.WriteElementString("OutputFileName", this.OutputFileName);
                    writer.WriteStartElement("Page");
                    writer.WriteElementString("Width", this.Page.Width.ToString());
                    writer.WriteElementString("Height", this.Page.Height.ToString());
                    writer.WriteElementString("MarginTop", this.Page.MarginTop.ToString());
                    writer.WriteElementString("MarginBottom", this.Page.MarginBottom.ToString());
                    writer.WriteElementString("MarginLeft", this.Page.MarginLeft.ToString());
                    writer.WriteElementString("MarginRight", this.Page.MarginRight.ToString());
                    writer.WriteElementString("ResolutionHorizontal", this.Page.ResolutionHorizontal.ToString());
                    writer.WriteElementString("ResolutionVertical", this.Page.ResolutionVertical.ToString());
                    // string.Format gives the enum member name, such as CCITT4 or Format4bpp,
                    // which a later Load passes to setCompression and setColorDepth.
                    writer.WriteElementString("CompressionCategory", string.Format("{0}",this.Page.Compression));
                    writer.WriteElementString("ColourDepth", string.Format("{0}",this.Page.ColorDepth));
                    writer.WriteEndElement();
                    writer.WriteElementString("Colour", this.Colour);
                    writer.WriteElementString("Target", this.Target);
                    writer.WriteElementString("ResultCde", this.ResultCde);
                    writer.WriteElementString("ResultDesc", this.ResultDesc);
                    // Closes the msDorralioConversionJob root; leaving the using block flushes and
                    // closes the file.
                    writer.WriteEndElement();

                    writer.WriteEndDocument();
                }
            }
            catch (Exception eX)
            {
                throw eX;
            }
        }
    }
}
