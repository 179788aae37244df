/*
 * Round-trips render tickets through XML files. The first test fills the optional fields, saves,
 * loads into a fresh ticket and saves again. Identical files then show that Load and Save handle
 * the same elements, and the field asserts check specific values. The second test strips the
 * Target element from a saved ticket and expects loading to throw.
 */
using System;
using System.IO;
using Xunit;

namespace msDorralioRender.Tests
{
    public class TicketTests
    {
        [Fact]
        public void SavedTicketLoadsWithEveryField()
        {
            string folder = Helpers.NewFolder();
            // The output path and target come first, then the input files in the order they must
            // be kept.
            RenderInfoItem ticket = Helpers.Ticket(@"C:\out\job.tif", "Tif", @"C:\in\a.docx", @"C:\in\b.png");
            ticket.MailMergeAttributes.Add("To", "Alice");
            ticket.CoverPageDetail = "Detail";
            ticket.CoverPagemsDorralioBody = @"C:\in\body.html";
            ticket.Colour = "Yes";
            ticket.Page.Compression = CompressionType.LZW;
            ticket.Page.ColorDepth = ColourDepthType.Format8bpp;
            string first = Path.Combine(folder, "first.xml");
            ticket.Save(first);

            RenderInfoItem loaded = new RenderInfoItem();
            loaded.Load(first);
            string second = Path.Combine(folder, "second.xml");
            // Saving the loaded copy gives a second file to compare text-for-text with the first.
            loaded.Save(second);

            Assert.Equal(File.ReadAllText(first), File.ReadAllText(second));
            Assert.Equal(new[] { @"C:\in\a.docx", @"C:\in\b.png" }, loaded.InputFiles);
            Assert.Equal("Alice", loaded.MailMergeAttributes["To"]);
            Assert.Equal(CompressionType.LZW, loaded.Page.Compression);
            Assert.Equal(ColourDepthType.Format8bpp, loaded.Page.ColorDepth);
            // The right margin is never set in this test, so this checks that a value the ticket
            // carried from creation survives the load.
            Assert.Equal(50, loaded.Page.MarginRight);
            Assert.Equal("Tif", loaded.Target);
        }

        [Fact]
        public void TicketWithoutAnElementDoesNotLoad()
        {
            string path = Path.Combine(Helpers.NewFolder(), "job.xml");
            Helpers.Ticket("out.pdf", "Pdf").Save(path);
            // Replacing the element with nothing leaves otherwise valid XML that lacks only
            // Target.
            File.WriteAllText(path, File.ReadAllText(path).Replace("<Target>Pdf</Target>", ""));

            // ThrowsAny accepts any exception type, so the test does not depend on which error
            // Load raises.
            Assert.ThrowsAny<Exception>(() => new RenderInfoItem().Load(path));
        }
    }
}
