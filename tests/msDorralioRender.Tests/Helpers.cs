using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using UglyToad.PdfPig;
using Xunit;

namespace msDorralioRender.Tests
{
    static class Helpers
    {
        /// <summary>
        /// A new folder for one test, with the in, out and temp folders that the service uses.
        /// </summary>
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "msDorralio" + Guid.NewGuid().ToString("N"));
            foreach (string sub in new[] { "in", "out", "temp" })
            {
                Directory.CreateDirectory(Path.Combine(folder, sub));
            }
            return folder;
        }

        /// <summary>
        /// The supportedapp entries of App.config, read as the service reads them.
        /// </summary>
        public static Dictionary<string, string> SupportedApps()
        {
            Dictionary<string, string> apps = new Dictionary<string, string>();
            for (int n = 1; ConfigurationManager.AppSettings["supportedapp" + n] != null; n++)
            {
                string value = ConfigurationManager.AppSettings["supportedapp" + n];
                apps.Add(FileUtility.determinesupportedextension(value), FileUtility.determinesupportedapp(value));
            }
            return apps;
        }

        public static RenderInfoItem Ticket(string output, string target, params string[] inputs)
        {
            RenderInfoItem ticket = new RenderInfoItem
            {
                Softwareversion = "1.0", SQLEventId = "42", CoverPageDetail = "", CoverPagemsDorralioBody = "",
                OutputFileName = output, Target = target, ResultCde = "", ResultDesc = "",
                Page = new PageInfo { Width = 850, Height = 1100, MarginTop = 50, MarginBottom = 50, MarginLeft = 50, MarginRight = 50, ResolutionHorizontal = 100, ResolutionVertical = 100, ResolutionPdf = 100, Compression = CompressionType.CCITT4, ColorDepth = ColourDepthType.Format1bpp }
            };
            ticket.InputFiles.AddRange(inputs);
            return ticket;
        }

        /// <summary>
        /// Runs a worker on the job file as the service sets it up, until OnWorkComplete.
        /// </summary>
        public static void Run(string folder, string jobfile)
        {
            ManualResetEvent done = new ManualResetEvent(false);
            WorkerClass worker = new WorkerClass
            {
                JobFileName = jobfile,
                TempfolderforAdjustment = Path.Combine(folder, "temp") + "\\",
                OutputDirectory = Path.Combine(folder, "out"),
                SupportedApps = SupportedApps()
            };
            worker.OnWorkComplete += w => done.Set();
            worker.Start();
            Assert.True(done.WaitOne(60000));
        }

        /// <summary>
        /// The words of each page of a PDF.
        /// </summary>
        public static string[] PdfText(string path)
        {
            using (PdfDocument pdf = PdfDocument.Open(path))
            {
                return pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))).ToArray();
            }
        }

        /// <summary>
        /// An Office Open XML file holding the one part that a loader reads.
        /// </summary>
        public static string Zip(string path, string part, string xml)
        {
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(part).Open()))
            {
                writer.Write(xml);
            }
            return path;
        }
    }
}
