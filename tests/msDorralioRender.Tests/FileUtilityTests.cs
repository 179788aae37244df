/*
 * Checks three FileUtility calls, either on files in a fresh temporary folder or on names alone:
 * putting .working job files back, deleting temporary outputs, and choosing the application for a
 * file from the App.config settings.
 */
using System;
using System.IO;
using Xunit;

namespace msDorralioRender.Tests
{
    public class FileUtilityTests
    {
        [Fact]
        public void WorkingTicketsGoBackUnlessThePlainNameIsTaken()
        {
            string folder = Helpers.NewFolder();
            File.WriteAllText(Path.Combine(folder, "a.xml.working"), "a");
            File.WriteAllText(Path.Combine(folder, "b.xml.working"), "b working");
            File.WriteAllText(Path.Combine(folder, "b.xml"), "b");

            // a.xml.working becomes a.xml; b.xml already exists, so b.xml.working stays and b.xml
            // keeps its own text.
            FileUtility.renameworkingfilesbacktooriginal(folder);

            Assert.Equal("a", File.ReadAllText(Path.Combine(folder, "a.xml")));
            Assert.False(File.Exists(Path.Combine(folder, "a.xml.working")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(folder, "b.xml")));
            Assert.True(File.Exists(Path.Combine(folder, "b.xml.working")));
        }

        [Fact]
        public void TempFileCleanupDeletesOnlyTheTempTypes()
        {
            string folder = Helpers.NewFolder();
            foreach (string name in new[] { "a.tif", "b.tiff", "c.pdf", "d.xml", "e.doc", "keep.txt" })
            {
                File.WriteAllText(Path.Combine(folder, name), name);
            }

            // The tif, tiff, pdf, xml and doc files are deleted; keep.txt is the only file left.
            FileUtility.cleanuptempfiles(folder);

            Assert.Equal(new[] { Path.Combine(folder, "keep.txt") }, Directory.GetFiles(folder));
        }

        [Fact]
        public void AppTypeFollowsTheSettings()
        {
            // The extension is matched ignoring its case and the folder, so Letter.DOCX maps as
            // .docx does; an extension with no supportedapp entry, here .rtf, throws.
            Assert.Equal(SupportedApp.Wordx, FileUtility.apptype(@"C:\in\Letter.DOCX", Helpers.SupportedApps()));
            Assert.Equal(SupportedApp.MailMerge, FileUtility.apptype("cover.dot", Helpers.SupportedApps()));
            Assert.Throws<ArgumentException>(() => FileUtility.apptype("notes.rtf", Helpers.SupportedApps()));
        }
    }
}
