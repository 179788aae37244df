/*
 * Checks that AsposeUtility turns HTML, PDF, TIFF and Office Open XML inputs into PDFs or TIFFs,
 * reading each result back through Helpers.PdfText as the words of each PDF page. Every test works
 * in its own temporary folder and writes out.pdf there, so the file it reads back is the one it
 * just made. TwoPagePdf builds its PDF through the same conversion, and the PDF and TIFF tests
 * take that PDF as their input.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace msDorralioRender.Tests
{
    public class ConversionTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a folder of its own.
        /// </summary>
        private readonly string folder = Helpers.NewFolder();
        /// <summary>
        /// The ticket names out.pdf, targets Pdf and lists no inputs; its page is 850 by 1100.
        /// </summary>
        private readonly RenderInfoItem ticket = Helpers.Ticket("out.pdf", "Pdf");

        private string[] Convert(string input, SupportedApp app)
        {
            string pdf = Path.Combine(folder, "out.pdf");
            AsposeUtility.ConvertDocumentToPdf(input, app, pdf, ticket);
            return Helpers.PdfText(pdf);
        }

        /// <summary>
        /// A text of 60 lines, which takes two pages.
        /// </summary>
        private string TwoPagePdf()
        {
            string text = Path.Combine(folder, "long.txt");
            File.WriteAllLines(text, Enumerable.Range(1, 60).Select(n => "Line " + n));
            string pdf = Path.Combine(folder, "long.pdf");
            AsposeUtility.ConvertDocumentToPdf(text, SupportedApp.Text, pdf, ticket);
            return pdf;
        }

        [Fact]
        public void HtmlKeepsTheTextWithoutTags()
        {
            string html = Path.Combine(folder, "page.html");
            File.WriteAllText(html, "<html><body><h1>Title</h1><p>Fish &amp; <b>chips</b></p></body></html>");

            // The h1 and p tags break lines, but PdfText joins all the words of a page with
            // spaces, so the one page reads "Title Fish & chips", with &amp; decoded.
            string text = Convert(html, SupportedApp.Html).Single();

            Assert.Equal("Title Fish & chips", text);
        }

        [Fact]
        public void PdfIsCopiedAsItIs()
        {
            string input = TwoPagePdf();

            Convert(input, SupportedApp.Adobe);

            Assert.Equal(File.ReadAllBytes(input), File.ReadAllBytes(Path.Combine(folder, "out.pdf")));
        }

        [Fact]
        public void PdfBecomesATiffFramePerPage()
        {
            string pdf = TwoPagePdf();
            string tiff = Path.Combine(folder, "out.tif");

            AsposeUtility.ConvertDocument2Tiff(pdf, SupportedApp.Adobe, tiff, ticket);

            // Loading from a copy in memory leaves the TIFF file itself closed while the image is
            // open.
            using (Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(tiff))))
            {
                Assert.Equal(2, image.GetFrameCount(FrameDimension.Page));
                // Each frame has the ticket's page size, 850 by 1100 pixels.
                Assert.Equal(new Size(850, 1100), image.Size);
            }
            // Only an Adobe input may become a TIFF; the same PDF given as Text is refused.
            Assert.Throws<ArgumentException>(() => AsposeUtility.ConvertDocument2Tiff(pdf, SupportedApp.Text, tiff, ticket));
        }

        [Fact]
        public void EveryTiffFrameGetsAPage()
        {
            string tiff = Path.Combine(folder, "in.tif");
            AsposeUtility.ConvertDocument2Tiff(TwoPagePdf(), SupportedApp.Adobe, tiff, ticket);

            Assert.Equal(2, Convert(tiff, SupportedApp.Imaging).Length);
        }

        [Theory]
        [InlineData("a.docx", SupportedApp.Wordx, "word/document.xml", "Dear reader Regards",
            "<w:document xmlns:w='urn:w'><w:body><w:p><w:r><w:t>Dear</w:t></w:r><w:r><w:t> reader</w:t></w:r></w:p><w:p><w:r><w:t>Regards</w:t></w:r></w:p></w:body></w:document>")]
        [InlineData("a.xlsx", SupportedApp.Excelx, "xl/sharedStrings.xml", "Revenue Q1total",
            "<sst xmlns='urn:x'><si><t>Revenue</t></si><si><r><t>Q1</t></r><r><t>total</t></r></si></sst>")]
        [InlineData("a.pptx", SupportedApp.Powerpoint, "ppt/slides/slide1.xml", "Quarterly plan",
            "<p:sld xmlns:p='urn:p' xmlns:a='urn:a'><a:p><a:r><a:t>Quarterly plan</a:t></a:r></a:p></p:sld>")]
        [InlineData("a.vsdx", SupportedApp.Visio, "visio/pages/page1.xml", "Start Stop",
            "<PageContents xmlns='urn:v'><Shapes><Shape><Text>Start</Text></Shape><Shape><Text>Stop</Text></Shape></Shapes></PageContents>")]
        public void OfficeDocumentGivesItsText(string name, SupportedApp app, string part, string text, string xml)
        {
            string input = Helpers.Zip(Path.Combine(folder, name), part, xml);

            // Runs within one paragraph or shared string are joined without a space, as Q1 and
            // total become Q1total, while each paragraph ends its own line, which PdfText turns
            // into a space between words.
            Assert.Equal(text, Convert(input, app).Single());
        }
    }
}
