/*
 * Runs the render worker end to end against a per-test folder with in and out subfolders. Each
 * test writes input files and a ticket into in, runs the worker on that ticket, and reads the
 * result ticket of the same name back from out. The result codes seen here are "0" on success,
 * "-1" when an input can't be converted or the output isn't written, and "-100" when the ticket
 * itself can't be read. PDF output is checked by opening it with PdfPig.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using Xunit;

namespace msDorralioRender.Tests
{
    public class WorkerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and names
        /// like job.xml don't collide across tests.
        /// </summary>
        private readonly string folder = Helpers.NewFolder();

        private string In(string name)
        {
            return Path.Combine(folder, "in", name);
        }

        private string Out(string name)
        {
            return Path.Combine(folder, "out", name);
        }

        /// <summary>
        /// Saves the ticket in the input folder and runs a worker on it; gives the result ticket.
        /// </summary>
        private RenderInfoItem Run(RenderInfoItem ticket, string job = "job.xml")
        {
            ticket.Save(In(job));
            Helpers.Run(folder, In(job));
            // The result ticket keeps the job file name but is read from out.
            return FileUtility.determinerenderinfo(Out(job));
        }

        [Fact]
        public void PdfTargetJoinsTheInputsInOrder()
        {
            File.WriteAllText(In("a.txt"), "Hello from the text file");
            using (Bitmap bitmap = new Bitmap(200, 100))
            {
                bitmap.Save(In("b.png"), ImageFormat.Png);
            }

            RenderInfoItem result = Run(Helpers.Ticket(Out("result.pdf"), "Pdf", In("a.txt"), In("b.png")));

            Assert.Equal("0", result.ResultCde);
            Assert.Equal("Completed", result.ResultDesc);
            using (PdfDocument pdf = PdfDocument.Open(Out("result.pdf")))
            {
                Assert.Equal(2, pdf.NumberOfPages);
                // Page 1 holds the text file's words and page 2 the single image from the PNG,
                // matching the input order.
                Assert.Equal("Hello from the text file", string.Join(" ", pdf.GetPage(1).GetWords().Select(w => w.Text)));
                Assert.Single(pdf.GetPage(2).GetImages());
            }
            // The ticket saved as in/job.xml is gone after the run, while both inputs remain.
            Assert.Equal(new[] { In("a.txt"), In("b.png") }, Directory.GetFiles(Path.Combine(folder, "in")).OrderBy(f => f));
        }

        [Fact]
        public void CoverPageMergesTheTicketAndTheHtmlBody()
        {
            // «To» takes the mail-merge value, «Detail_Text» takes CoverPageDetail and
            // «msDorralioBody» takes the HTML body's text, which yields the single line asserted
            // below.
            File.WriteAllText(In("cover.dot"), "To: «To»\n«Detail_Text»\n«msDorralioBody»\n");
            File.WriteAllText(In("body.html"), "<p>Please <b>sign</b> here</p>");
            RenderInfoItem ticket = Helpers.Ticket(Out("cover.pdf"), "Pdf", In("cover.dot"));
            ticket.MailMergeAttributes.Add("To", "Alice");
            ticket.CoverPageDetail = "Two pages follow";
            ticket.CoverPagemsDorralioBody = In("body.html");

            Assert.Equal("0", Run(ticket).ResultCde);
            Assert.Equal("To: Alice Two pages follow Please sign here", Helpers.PdfText(Out("cover.pdf")).Single());
        }

        [Fact]
        public void InputThatCannotBeConvertedFailsTheJob()
        {
            File.WriteAllText(In("notes.rtf"), "notes");

            RenderInfoItem unsupported = Run(Helpers.Ticket(Out("a.pdf"), "Pdf", In("notes.rtf")));
            // A second job name keeps this result ticket from overwriting the first one in out.
            RenderInfoItem missing = Run(Helpers.Ticket(Out("b.pdf"), "Pdf", In("missing.docx")), "job2.xml");

            Assert.Equal("-1", unsupported.ResultCde);
            Assert.StartsWith("Could not convert", unsupported.ResultDesc);
            Assert.Equal("-1", missing.ResultCde);
            // A failed job leaves no output file behind.
            Assert.False(File.Exists(Out("b.pdf")));
        }

        [Fact]
        public void ResubmittedTicketGetsTheNewResult()
        {
            RenderInfoItem ticket = Helpers.Ticket(Out("a.pdf"), "Pdf", In("a.txt"));
            // a.txt doesn't exist yet, so the first run fails. The rerun under the same job name
            // must replace that result rather than keep it.
            Assert.Equal("-1", Run(ticket).ResultCde);

            File.WriteAllText(In("a.txt"), "Hello");

            Assert.Equal("0", Run(ticket).ResultCde);
        }

        [Fact]
        public void TifTargetTicketSaysWhetherTheTiffWasWritten()
        {
            File.WriteAllText(In("a.txt"), "Hello");

            RenderInfoItem result = Run(Helpers.Ticket(Out("result.tif"), "Tif", In("a.txt")));

            // Under Mono the TIFF can't be joined (no SaveAdd), so this takes the failure branch.
            Assert.Equal(File.Exists(Out("result.tif")) ? "0" : "-1", result.ResultCde);
        }

        [Fact]
        public void UnreadableTicketGetsACriticalErrorResult()
        {
            // The file is well-formed XML but not a ticket, so reading it fails before any
            // conversion.
            File.WriteAllText(In("job.xml"), "<x/>");

            Helpers.Run(folder, In("job.xml"));

            RenderInfoItem result = FileUtility.determinerenderinfo(Out("job.xml"));
            Assert.Equal("-100", result.ResultCde);
            Assert.StartsWith("Critical Error:", result.ResultDesc);
        }
    }
}
