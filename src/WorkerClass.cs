/*
 * Runs one rendering job on a thread-pool thread and records its outcome as result XML. Start
 * queues DoWork, which renames the job ticket to a working file, loads it as a RenderInfoItem and
 * turns each input into a temporary PDF. It then joins these into one PDF and either moves that
 * PDF to OutputFileName or converts it to TIFF. SaveResultXml writes the success or failure next
 * to the output, and the finally block deletes the heartbeat and temporary files and raises
 * OnWorkComplete on the pool thread. JobFileName, TempfolderforAdjustment, OutputDirectory and
 * SupportedApps must be set before Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace msDorralioRender
{
    public class WorkerClass
    {
        public static long threadcounter;

        public delegate void WorkCompleteHandler(WorkerClass worker);
        /// <summary>
        /// Raised from DoWork's finally block on the thread-pool thread, after success or failure;
        /// handlers must marshal to any UI thread themselves.
        /// </summary>
        public event WorkCompleteHandler OnWorkComplete;

        public string JobFileName { get; set; }
        public string TempfolderforAdjustment { get; set; }
        public string OutputDirectory { get; set; }
        /// <summary>
        /// Passed to FileUtility.apptype to choose the application type for each input file; the
        /// constructor starts it empty.
        /// </summary>
        public Dictionary<string, string> SupportedApps { get; set; }

        public WorkerClass()
        {
            SupportedApps = new Dictionary<string, string>();
        }

        public void Start()
        {
            // Returns at once, and the work runs later on a pool thread; completion is signalled
            // only through OnWorkComplete.
            ThreadPool.QueueUserWorkItem(new WaitCallback(DoWork));
        }

        /// <summary>
        /// Save the render result beside the output file and remove the working file
        /// </summary>
        public static void SaveResultXml(string incomingxmlfile, string workingfile, RenderInfoItem renderinfo)
        {
            try
            {
                // Nothing is written when the ticket name is empty or OutputFileName has no
                // directory part, as with doc.pdf.
                if (!string.IsNullOrEmpty(incomingxmlfile))
                {
                    string xmlfilename = Path.GetFileName(incomingxmlfile);
                    string outputfolder = Path.GetDirectoryName(renderinfo.OutputFileName);
                    if (outputfolder.Length > 0)
                    {
                        outputfolder = outputfolder.TrimEnd('\\');
                        // The result takes the ticket's file name inside the output's folder.
                        // Ticket C:\in\job1.xml with output D:\out\doc.pdf gives D:\out\job1.xml,
                        // first written as D:\out\job1.xml.tmp and then renamed.
                        string resultfile = outputfolder + "\\" + xmlfilename;
                        string tempresultfile = resultfile;
                        tempresultfile += ".tmp";
                        renderinfo.Save(tempresultfile);
                        // The working file is deleted only after the .tmp result has been written.
                        FileUtility.DeleteFile(workingfile);
                        // A result from an earlier run of the same ticket gives way, since
                        // renamefile will not overwrite.
                        FileUtility.DeleteFile(resultfile);
                        FileUtility.renamefile(tempresultfile, resultfile);
                    }
                }
            }
            catch (Exception eX)
            {
                // Logged here and rethrown; DoWork's catch swallows the rethrow from its own
                // second call.
                Logger.Info(incomingxmlfile, "Could not SaveResultXml");
                throw eX;
            }
        }

        private List<string> converting2pdf(RenderInfoItem renderinfo, string tempfolder, string heartbeatfilename)
        {
            List<string> tempfilenames = new List<string>();
            if (renderinfo != null)
            {
                try
                {
                    string target = renderinfo.Target;
                    if (!string.IsNullOrEmpty(target))
                    {
                        // A TIFF target is also rendered through PDF first. Only the local copy of
                        // target changes, and renderinfo.Target keeps its text. A target that is
                        // neither gives an empty list.
                        if (MyExtensions.isTargetTif(target))
                        {
                            target = "Pdf";
                        }
                        if (MyExtensions.isTargetPdf(target))
                        {
                            foreach (string inputfile in renderinfo.InputFiles)
                            {
                                SupportedApp app = FileUtility.apptype(inputfile, SupportedApps);
                                // GUID names keep workers that share tempfolder from colliding.
                                string tempfilename = tempfolder + "\\" + Guid.NewGuid().ToString("N");
                                tempfilename += ".pdf";
                                Heartbeat.pulse(heartbeatfilename);
                                AsposeUtility.ConvertDocumentToPdf(inputfile, app, tempfilename, renderinfo);
                                tempfilenames.Add(tempfilename);
                            }
                        }
                    }
                }
                catch (Exception eX)
                {
                    // On failure the PDFs made so far are deleted and the list is cleared before
                    // the rethrow, so DoWork keeps its own initial empty list.
                    foreach (string tempfilename in tempfilenames)
                    {
                        FileUtility.DeleteFile(tempfilename);
                    }
                    tempfilenames.Clear();
                    throw eX;
                }
            }
            return tempfilenames;
        }

        private string concatenatepdfs(List<string> tempfilenames, RenderInfoItem renderinfo, string tempfolder)
        {
            string pdfname = "";
            // Returns OutputFileName unchanged when there are no temporary PDFs or no temp folder.
            // Otherwise it returns a new GUID-named PDF in tempfolder, even for a single input.
            if (renderinfo != null && !string.IsNullOrEmpty(renderinfo.OutputFileName))
            {
                pdfname = renderinfo.OutputFileName;
                if (tempfilenames != null && tempfilenames.Count > 0)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(tempfolder))
                        {
                            pdfname = tempfolder + "\\" + Guid.NewGuid().ToString("N") + ".pdf";
                            AsposeUtility.ConcatenatePdfs(tempfilenames, pdfname);
                        }
                    }
                    catch (Exception eX)
                    {
                        // A partly written concatenation is deleted before the rethrow.
                        FileUtility.DeleteFile(pdfname);
                        throw eX;
                    }
                }
            }
            return pdfname;
        }

        private void removetempfiles(List<string> tempfilenames)
        {
            if (tempfilenames != null && tempfilenames.Count > 0)
            {
                // The try wraps the whole loop, so the first delete that fails is logged and later
                // files in the list are not attempted.
                try
                {
                    foreach (string tempfilename in tempfilenames)
                    {
                        FileUtility.DeleteFile(tempfilename);
                    }
                    tempfilenames.Clear();
                }
                catch (Exception eX)
                {
                    Logger.Info("Could not delete the file: " + eX.Message, "DoWork");
                }
            }
        }

        private static void convertpdf2tif(RenderInfoItem renderinfo, string tempfolder, string pdfname, string heartbeatfilename)
        {
            // Runs only for a TIFF target with a PDF name and a temp folder. If the PDF does not
            // exist, no TIFF is made and no exception is raised.
            if (renderinfo != null && MyExtensions.isTargetTif(renderinfo.Target) && !string.IsNullOrEmpty(pdfname) && !string.IsNullOrEmpty(tempfolder))
            {
                string tempfilename = "";
                try
                {
                    tempfilename = tempfolder + "\\" + Guid.NewGuid().ToString("N") + ".tif";
                    if (fileexist(pdfname))
                    {
                        Heartbeat.pulse(heartbeatfilename);
                        AsposeUtility.ConvertDocument2Tiff(pdfname, SupportedApp.Adobe, tempfilename, renderinfo);
                        // AdjustTiff receives the temporary TIFF, OutputFileName and the Page
                        // settings; a false return becomes an IOException.
                        if (!FileUtility.AdjustTiff(tempfilename, renderinfo.OutputFileName, renderinfo.Page, heartbeatfilename))
                        {
                            throw new IOException("Could not write the TIFF " + renderinfo.OutputFileName);
                        }
                    }
                }
                catch (Exception eX)
                {
                    throw eX;
                }
                finally
                {
                    // The temporary TIFF and the intermediate PDF are deleted on both success and
                    // failure.
                    FileUtility.DeleteFile(tempfilename);
                    FileUtility.DeleteFile(pdfname);
                }
            }
        }

        private static bool fileexist(string filename)
        {
            bool ret = false;
            if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
            {
                ret = true;
            }
            return ret;
        }

        private void DoWork(object stateInfo)
        {
            string jobfilename = JobFileName;
            RenderInfoItem renderinfo = null;
            string workingfile = "";
            List<string> tempfilenames = new List<string>();
            // TempfolderforAdjustment is read outside the try, so it must be non-null. A trailing
            // backslash is dropped because the paths below add their own.
            string tempfolder = TempfolderforAdjustment.TrimEnd('\\');
            string pdfname = "";
            string heartbeatfilename = "";
            try
            {
                // If the renamed working file is missing, the ticket loads as null or tempfolder
                // is empty, nothing is converted and no result XML is written.
                workingfile = generateworkingfile(jobfilename);
                if (fileexist(workingfile))
                {
                    // The heartbeat file name is the working file name plus .hb; it is pulsed
                    // between stages and deleted in finally.
                    heartbeatfilename = workingfile + ".hb";
                    Heartbeat.pulse(heartbeatfilename);
                    renderinfo = FileUtility.determinerenderinfo(workingfile);
                    if (renderinfo != null && !string.IsNullOrEmpty(tempfolder))
                    {
                        tempfilenames = converting2pdf(renderinfo, tempfolder, heartbeatfilename);
                        Heartbeat.pulse(heartbeatfilename);
                        pdfname = concatenatepdfs(tempfilenames, renderinfo, tempfolder);
                        // For a PDF target, FileUtility.cleanupfiles runs on OutputFileName before
                        // the joined PDF is renamed onto it; a rename that returns false becomes
                        // an IOException.
                        if (MyExtensions.isTargetPdf(renderinfo.Target))
                        {
                            FileUtility.cleanupfiles(renderinfo.OutputFileName);
                            if (!FileUtility.renamefile(pdfname, renderinfo.OutputFileName))
                            {
                                throw new IOException("Could not write the PDF " + renderinfo.OutputFileName);
                            }
                        }
                        else if (MyExtensions.isTargetTif(renderinfo.Target))
                        {
                            convertpdf2tif(renderinfo, tempfolder, pdfname, heartbeatfilename);
                        }
                        // Overwrites whatever result the ticket brought in, since the run
                        // succeeded.
                        renderinfo.ResultCde = "0";
                        renderinfo.ResultDesc = "Completed";
                        SaveResultXml(jobfilename, workingfile, renderinfo);
                    }
                }
            }
            catch (Exception eX)
            {
                // A null renderinfo means the failure came before the ticket was loaded, so a new
                // item with default values is built. With OutputDirectory D:\out and ticket
                // C:\in\job1.xml, OutputFileName becomes D:\out\job1.xml, and SaveResultXml writes
                // the result to D:\out\job1.xml with code -100 and the default page values.
                if (renderinfo == null)
                {
                    // OutputDirectory must be non-null here, because this line is outside the
                    // inner try.
                    string outputfolder = OutputDirectory.TrimEnd('\\');
                    renderinfo = new RenderInfoItem { OutputFileName = outputfolder + "\\" + Path.GetFileName(jobfilename), ResultCde = "-100", ResultDesc = "Critical Error:" + eX.Message };
                    Logger.Info(renderinfo.ResultDesc, "DoWork");
                }
                else
                {
                    // -1 marks a failure after loading. Its description carries the full exception
                    // text with stack trace, while -100 carries only the message.
                    renderinfo.ResultCde = "-1";
                    renderinfo.ResultDesc = "Could not convert:" + eX.ToString();
                    Logger.Info(renderinfo.ResultDesc, "DoWork");
                }
                // This can throw again, for example when the output folder is missing; SaveResultXml
                // has logged it, and it must not leave the thread-pool thread.
                try
                {
                    SaveResultXml(jobfilename, workingfile, renderinfo);
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                if (!string.IsNullOrEmpty(heartbeatfilename))
                {
                    FileUtility.DeleteFile(heartbeatfilename);
                }
                // Removes the temporary PDFs still listed; after a successful concatenation these
                // are the per-input files.
                removetempfiles(tempfilenames);
                if (OnWorkComplete != null)
                {
                    OnWorkComplete(this);
                }
            }
        }

        private string generateworkingfile(string xmlfilename)
        {
            string workingfile = "";
            try
            {
                workingfile = FileUtility.renametoworking(xmlfilename);
            }
            catch (Exception eX)
            {
                throw eX;
            }
            return workingfile;
        }
    }
}
