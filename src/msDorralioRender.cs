/*
 * Runs as a Windows service that polls an input folder on a timer for XML job files and hands each
 * one to a WorkerClass, keeping the number of running workers at or below a configured maximum.
 * Each tick scans the folder outside any lock and then dispatches under dispatchlock. A slot is
 * claimed by incrementing the shared WorkerClass.threadcounter; the worker's completion event
 * releases it and removes the job from SingletonList, which also keeps two workers off the same
 * file. Folders, timeout, thread limits and the extension-to-application map come from appSettings
 * with fallbacks. Start, stop and continue move working files back and clear the temp folder.
 */
using Aspose.Diagram;
using System.Configuration;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.ServiceProcess;
using System.Timers;
using System.Threading;
using Aspose.Words;

namespace msDorralioRender
{
    public class msDorralioRenderService : ServiceBase
    {
        #region Instance Attributes

        private string inputdirectory = "";
        private string outputdirectory = "";
        /// <summary>
        /// Maps the extension part of each supportedappN setting to its application part, as split
        /// by FileUtility. The same map is passed to every worker.
        /// </summary>
        private Dictionary<string, string> supportedapps = new Dictionary<string, string>();
        /// <summary>
        /// Fires OnTimerElapsed every Timeout milliseconds while enabled. Elapsed is raised on
        /// thread-pool threads, so ticks can overlap.
        /// </summary>
        private System.Timers.Timer myTimer;
        // Overlapping ticks take turns dispatching, so the free-slot check and the count agree.
        private readonly object dispatchlock = new object();
        // False while the service is stopped or paused, so a scan in progress leaves the timer off.
        private volatile bool running;
        private string fileExtensionFilter = "";
        /// <summary>
        /// Poll interval in milliseconds, used when timeoutinmilisec is missing, unparseable or not
        /// positive.
        /// </summary>
        private const int timeoutdefault = 5000;
        private const int INPUT_COUNT = 10;
        private const int MINIMUM_THREAD_COUNT = 1;
        /// <summary>
        /// Both thread defaults are 1, so without settings only one job runs at a time.
        /// </summary>
        private const int MAXIMUM_THREAD_COUNT = 1;
        /// <summary>
        /// These are static, so the values read in the constructor apply to the whole process.
        /// Dispatch reads maxThreadCount on every tick.
        /// </summary>
        public static int minThreadCount = MINIMUM_THREAD_COUNT;
        public static int maxThreadCount = MAXIMUM_THREAD_COUNT;
        string tempFolderforAdjustment;
        /// <summary>
        /// Zero means the value has not been read yet. determinetimeout never returns zero, so the
        /// Timeout getter reads configuration at most once.
        /// </summary>
        int timeout;
        #endregion

        /// <summary>
        /// The Conditional attribute removes every call to this method unless DEBUG_SERVICE is
        /// defined when the caller is compiled.
        /// </summary>
        [Conditional("DEBUG_SERVICE")]
        static void DebugMode()
        {
            Debugger.Break();
        }

        #region Property Accessors
       
        public int Timeout
        {
            get
            {
                if ( timeout == 0 )
                {
                    timeout = determinetimeout();
                }
                return timeout;
            }
        }
        public string InputDirectory
        {
            get 
            {
                // The constructor already fills this field. Determineinputdirectory always returns
                // a non-empty path, so this reload only happens if the field is emptied.
                if (inputdirectory.Length == 0)
                {
                    inputdirectory = Determineinputdirectory();
                }
                return inputdirectory;
            }
        }

        public string TempFolderforAdjustment
        {
            get
            {
                // This field is not set in the constructor, so the first access reads
                // TempFolderForAdjustment from configuration.
                if (String.IsNullOrEmpty(tempFolderforAdjustment))
                {
                    tempFolderforAdjustment = Determinetempfolderdir();
                }
                    
                return tempFolderforAdjustment;
            }
        }

        public string OutputDirectory
        {
            get 
            {
                if (outputdirectory.Length == 0)
                {
                    outputdirectory = Determineoutputdirectory();
                }
                return outputdirectory;
            }
        }

        public string RegularExpressionFilter
        {
            get
            {
                // An empty result is not cached, so with no usable supportedappN entries every
                // access reads configuration again.
                if (fileExtensionFilter.Length == 0)
                {
                    fileExtensionFilter = DetermineFilter();
                }
                return fileExtensionFilter;
            }
        }


        #endregion

        #region Logic

        // Determine whether there are any file extensions that the service should watch for
        public string DetermineFilter()
        {
            string result = "";
            string filter = "";
            // Settings are numbered from 1, and the loop ends at the first missing or empty key. A
            // gap such as supportedapp1 followed by supportedapp3 hides everything after it.
            for (int appnumber = 1; ; appnumber++)
            {
                string key = string.Format("supportedapp{0}", appnumber);
                string value = System.Configuration.ConfigurationManager.AppSettings[key];
                if (String.IsNullOrEmpty(value))
                {
                    break;
                }
                string extension = FileUtility.determinesupportedextension(value);
                string application = FileUtility.determinesupportedapp(value);

                if (extension.Length > 0 && application.Length > 0)
                {
                    // Keeps the text after the last dot. With no dot, LastIndexOf gives -1, the +1
                    // turns that into 0, and the whole extension is kept.
                    int extPos = extension.LastIndexOf('.');
                    extPos = extPos + 1;
                    filter = extension.Substring(extPos);
                    if (!String.IsNullOrEmpty(filter))
                    {
                        if (result.Length > 0 )
                            result += "|";
                        result += filter;
                    }
                }
            }
            filter = @"";
            if (result.Length > 0)
                filter = @"\.(" + result + ")$";
            return filter;
        }
        public Dictionary<string, string> DetermineSupportedAppliactions()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            for (int appnumber = 1; ; appnumber++)
            {
                string key = string.Format("supportedapp{0}", appnumber);
                string value = System.Configuration.ConfigurationManager.AppSettings[key];
                if (String.IsNullOrEmpty(value))
                {
                    break;
                }
                string extension = FileUtility.determinesupportedextension(value);
                string application = FileUtility.determinesupportedapp(value);

                if (extension.Length > 0 && application.Length > 0)
                {
                    // Keys use the default case-sensitive comparer, so ".DOC" and ".doc" are
                    // separate entries. A repeated extension makes Add throw ArgumentException,
                    // which reaches the constructor.
                    result.Add(extension, application);
                }
            }
            return result;
        }

        // Determine the minimum thread count
        public static int determineMinThreadCount()
        {
            int minthreadcount = MINIMUM_THREAD_COUNT;
            string minthreadcountstr = System.Configuration.ConfigurationManager.AppSettings["MinThreadCount"];
            if (!String.IsNullOrEmpty(minthreadcountstr))
            {
                try
                {
                    // A non-numeric value throws here and is caught, leaving the default. Zero or
                    // negative also falls back. For example, "abc" or "0" give 1 and "4" gives 4.
                    minthreadcount = int.Parse(minthreadcountstr);
                    if (minthreadcount <= 0)
                        minthreadcount = MINIMUM_THREAD_COUNT;
                }
                catch (Exception)
                {
                }
            }
            return minthreadcount;
        }

        // Determine the maximum thread count
        public static int determineMaxThreadCount()
        {
            int maxthreadcount = MAXIMUM_THREAD_COUNT;
            string maxthreadcountstr = System.Configuration.ConfigurationManager.AppSettings["MaxThreadCount"];
            if (!String.IsNullOrEmpty(maxthreadcountstr))
            {
                try
                {
                    // Same rules as the minimum: "8" gives 8, while "-2" or "x" give 1. Nothing
                    // ties this value to the minimum.
                    maxthreadcount = int.Parse(maxthreadcountstr);
                    if (maxthreadcount <= 0)
                        maxthreadcount = MAXIMUM_THREAD_COUNT;
                }
                catch (Exception)
                {
                }
            }
            return maxthreadcount;
        }
        public int determinetimeout()
        {
            int timeouttmp = timeoutdefault;
            // Example: "2000" gives a two-second poll, while "0" or a missing key gives the 5000
            // ms default.
            string timeouttmpstr = ConfigurationManager.AppSettings["timeoutinmilisec"];
            if (!String.IsNullOrEmpty(timeouttmpstr))
            {
                try
                {
                    timeouttmp = int.Parse(timeouttmpstr);
                    if (timeouttmp <= 0)
                        timeouttmp = timeoutdefault;
                }
                catch (Exception)
                {
                }
            }
            return timeouttmp;
        }
        public string Determineoutputdirectory()
        {
            string outputdirectory = System.Configuration.ConfigurationManager.AppSettings["outputdirectory"];
            if (String.IsNullOrEmpty(outputdirectory))
            {
                // The fallback is two levels above the assembly's folder. For an assembly in
                // <root>\bin\Release it resolves to <root>\Data\out\.
                outputdirectory = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"..\..\Data\out\"));
            }
            return outputdirectory;
        }
        public string Determineinputdirectory()
        {
            string inputDirectory = System.Configuration.ConfigurationManager.AppSettings["inputdirectory"];
            if (String.IsNullOrEmpty(inputDirectory))
            {
                inputDirectory = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"..\..\Data\"));
            }
            return inputDirectory;
        }
        private string Determinetempfolderdir()
        {
            string tempFolderforAdjustment = System.Configuration.ConfigurationManager.AppSettings["TempFolderForAdjustment"];
            if (String.IsNullOrEmpty(tempFolderforAdjustment))
            {
                // Uses the same fallback as the input directory, <root>\Data\ for an assembly in
                // <root>\bin\Release.
                tempFolderforAdjustment = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"..\..\Data\"));
                
            }
            if (tempFolderforAdjustment.Length > 0)
            {
                // Adds a backslash when the path does not end with one, so "work\tmp" becomes
                // "work\tmp\" and a file name can be joined by plain concatenation.
                if (tempFolderforAdjustment.LastIndexOf('\\') != tempFolderforAdjustment.Length - 1)
                {
                    tempFolderforAdjustment = tempFolderforAdjustment + "\\";
                }
            }
            else
            {
                tempFolderforAdjustment = @"C:\";
            }
            return tempFolderforAdjustment;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public msDorralioRenderService()
        {
            // With AutoLog off, ServiceBase does not write its own start, stop, pause and continue
            // entries to the event log; the Logger calls record them instead.
            AutoLog = false;

            // Must run before ObserveFolder, which configures the fileSystemWatcher1 created here.
            InitializeComponent();

            inputdirectory = Determineinputdirectory();
            outputdirectory = Determineoutputdirectory();
            // The map is loaded once here; OnStart and OnContinue reload it only if it is empty.
            supportedapps = DetermineSupportedAppliactions();

            maxThreadCount = determineMaxThreadCount();
            minThreadCount = determineMinThreadCount();
            // The same license file name is applied to each Aspose library in turn: Words, Cells,
            // Slides, Pdf, Diagram and Imaging.
            Aspose.Words.License licWrd = new Aspose.Words.License();
            licWrd.SetLicense("Aspose.Total.lic");
            Aspose.Cells.License licCells = new Aspose.Cells.License();
            licCells.SetLicense("Aspose.Total.lic");
            Aspose.Slides.License licSlides = new Aspose.Slides.License();
            licSlides.SetLicense("Aspose.Total.lic");
            Aspose.Pdf.License licPdf = new Aspose.Pdf.License();
            licPdf.SetLicense("Aspose.Total.lic");
            Aspose.Diagram.License licVisio = new Aspose.Diagram.License();
            licVisio.SetLicense("Aspose.Total.lic");

            Aspose.Imaging.License licImaging = new Aspose.Imaging.License();
            licImaging.SetLicense("Aspose.Total.lic");

            timeout = determinetimeout();
            // The timer is built disabled with the configured interval. OnStart and OnContinue
            // turn it on only after recovery and cleanup.
            myTimer = new System.Timers.Timer();
            myTimer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
            myTimer.Enabled = false;  // initially, make it false so that we dont run a second thread (in case the previoud one is busy)
            myTimer.Interval = timeout;

            
        }

        public void StartTimer()
        {
            // AutoReset is left at its default of true, so once enabled the timer keeps firing
            // until StopTimer is called.
            myTimer.Enabled = true;
        }
        public void StopTimer()
        {
            myTimer.Enabled = false;
        }
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {

            // rebuild the input jobs
            // but be careful we do not engeage two threads simulatenously 

            List<string> filesToProcess = rebuildjobs(InputDirectory);

            if (filesToProcess != null)
            {
                // Read from the static field on each tick, so a changed maxThreadCount takes
                // effect at the next tick.
                long maximumnumberofthreadsallowed = maxThreadCount;
                lock (dispatchlock)
                {
                    processjobs(filesToProcess, maximumnumberofthreadsallowed);
                }
            }
        }

        private bool isThereFreeThreadAvailable(long maximumnumberofthreadsallowed)
        {
            // threadcounter is a shared 64-bit counter, and Interlocked.Read reads it atomically.
            // For example, with a maximum of 2 and two workers running this returns false.
            if (Interlocked.Read(ref WorkerClass.threadcounter) < maximumnumberofthreadsallowed)
            {
                return true;
            }
            return false;

        }


        private void processonejob(string xmlfullpath, string outputfolder, string tempfolder, Dictionary<string, string> supportedapptypes, long maximumnumberofthreadsallowed)
        {
            // Checked again for each job, because an earlier job in the same batch may have taken
            // the last slot.
            if (isThereFreeThreadAvailable(maximumnumberofthreadsallowed))
            {
                // Any exception while building or starting the worker is caught below, so one
                // failing job does not stop the rest of the batch.
                try
                {
                    WorkerClass myWorker = new WorkerClass();
                    myWorker.JobFileName = xmlfullpath;
                    myWorker.TempfolderforAdjustment = tempfolder;
                    myWorker.OutputDirectory = outputfolder;
                    myWorker.SupportedApps = supportedapptypes;
                    // in case it is not in the singleton list, when we add we start the work
                    // this is because there might be more than one thread reading the same folder

                    if (SingletonList.Instance.AddWorker(myWorker))
                    {

                        // The slot is counted only after AddWorker succeeds, so a file already
                        // held by a worker costs no slot. The completion handler is attached
                        // before Start, so the completion cannot be missed.
                        Interlocked.Increment(ref WorkerClass.threadcounter);
                        myWorker.OnWorkComplete += new WorkerClass.WorkCompleteHandler(worker_OnWorkComplete);
                        myWorker.Start();

                    }
                }
                catch (Exception)
                {
                }
            }

        }
        private void processjobs(List<string> filesToProcess, long maximumnumberofthreadsallowed)
        {
            if (filesToProcess != null)
            {

                if (filesToProcess.Count > 0)
                {
                    if (isThereFreeThreadAvailable(maximumnumberofthreadsallowed))
                    {

                        // determine how many file should be processed
                        long availablethreads = maximumnumberofthreadsallowed - Interlocked.Read(ref WorkerClass.threadcounter);
                        // Example: with a maximum of 4, three workers running and ten files, there
                        // is one slot, so only the first file in the listing is tried. With two
                        // files and four free slots, both are tried.
                        if (filesToProcess.Count < availablethreads)
                            availablethreads = filesToProcess.Count;

                        // Only the first availablethreads entries are tried. A file already held
                        // by a running worker is turned away by AddWorker but still uses up one
                        // iteration, so later files wait for a later tick.
                        for (int j = 0; j < availablethreads; j++)
                        {
                            // find out the free running threads: less than maximum and
                            // send a job to it
                            string xmlfullpath = filesToProcess[j];
                            // The file may have been moved or deleted since the scan.
                            if (File.Exists(xmlfullpath))
                            {
                                processonejob(xmlfullpath, OutputDirectory, TempFolderforAdjustment, supportedapps, maximumnumberofthreadsallowed);
                            }
                        } //j

                    } //if
                }// if
            } // files to process
        }


        private void worker_OnWorkComplete(WorkerClass worker)
        {
            // The job is removed before the slot is released, so a tick that sees the freed slot
            // no longer finds this file listed.
            SingletonList.Instance.RemoveWorker(worker);
            Interlocked.Decrement(ref WorkerClass.threadcounter);
        }
        private List<string> rebuildjobs(string foldertoobserve)
        {
            List<string> filesToProcess = null;
            try
            {
                // The timer is paused while scanning so a slow directory listing does not overlap
                // the next tick; finally turns it back on unless the service stopped or paused.
                StopTimer();
                DirectoryInfo myRootFolder = new DirectoryInfo(foldertoobserve);
                if (inputdirectory != null)
                {
                    // "*.xml" follows Windows wildcard rules, under which a three-character
                    // extension pattern also matches longer extensions such as ".xmlx".
                    FileInfo[] files = myRootFolder.GetFiles(@"*.xml");
                    if (files.Length != 0)
                    {
                        // The list is created only when files exist, so an empty folder yields
                        // null rather than an empty list.
                        filesToProcess = new List<string>();

                        foreach (FileInfo myFile in files)
                        {
                            string xmlfullpath = myFile.FullName;

                            if (File.Exists(xmlfullpath))
                            {
                                filesToProcess.Add(xmlfullpath);
                            }
                        }
                    } //if 
                } //if


            }
            catch (System.Exception eX)
            {
                // A missing folder or listing failure is logged and null is returned; the finally
                // block still re-enables the timer.
                Logger.Error(eX, "rebuildjobs");
            }
            finally
            {
                // running is false after OnStop or OnPause, so a scan that was in progress at that
                // point does not turn the timer back on.
                if (running)
                {
                    StartTimer();
                }
            }
            return filesToProcess;
        }
        #endregion
        #region Service

        protected override void OnStart(string[] args)
        {
            try
            {
                Logger.Info("Service Starting.", ServiceName);

                string watchfolder = InputDirectory;

                if (supportedapps.Count == 0)
                {
                    supportedapps = DetermineSupportedAppliactions();
                }


                // if there was a crash , make sure files are moved back to where they were
                FileUtility.renameworkingfilesbacktooriginal(watchfolder);

                // Recovery and temp cleanup run before the watcher and timer start, so the first
                // scan sees the files moved back by the call above.
                FileUtility.cleanuptempfiles(TempFolderforAdjustment);

                ObserveFolder(watchfolder);

                // Set before StartTimer so that the first scan's finally block re-enables the
                // timer.
                running = true;
                StartTimer();
                Logger.Info("Service Started.", ServiceName);
            }
            catch (Exception ex)
            {
                // A failure skips every later step, including StartTimer, and is only logged;
                // OnStart still returns normally.
                Logger.Info("Service not started: " + ex.Message, "OnStart");
            }
        }

        protected override void OnStop()
        {
            // Cleared before stopping the timer, so a scan already running does not restart it in
            // its finally block.
            running = false;
            StopTimer();
            ObserveFolderStop();
            Logger.Info("Service Stopped.", ServiceName);

            string watchfolder = InputDirectory;

            // if there was a crash , make sure files are moved back to where they were
            FileUtility.renameworkingfilesbacktooriginal(watchfolder);
            // Runs after the watcher and timer are off, with the same recovery and cleanup as
            // OnStart.
            FileUtility.cleanuptempfiles(TempFolderforAdjustment);
        }

        protected override void OnPause()
        {
            base.OnPause();
            // The folder watcher stays subscribed while paused; only polling stops.
            running = false;
            StopTimer();
            Logger.Info("Service Paused.", ServiceName);
        }

        protected override void OnContinue()
        {
            Logger.Info("Service Continued.", ServiceName);

            string watchfolder = InputDirectory;
            string outputfolder = OutputDirectory;

            if (supportedapps.Count == 0)
            {
                supportedapps = DetermineSupportedAppliactions();
            }


            // if there was a crash , make sure files are moved back to where they were
            FileUtility.renameworkingfilesbacktooriginal(watchfolder);
            // Same recovery and cleanup as OnStart. ObserveFolder is not called again because
            // pausing left the watcher subscribed.
            FileUtility.cleanuptempfiles(TempFolderforAdjustment);

            // running is set before the timer starts, for the same reason as in OnStart.
            running = true;
            StartTimer();
        }

        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        public void ObserveFolder(string inputfolder)
        {
            fileSystemWatcher1.Path = inputfolder;
            fileSystemWatcher1.Filter = @"*.xml";
            // Handlers are added on each call. OnStop removes them, so a start after a stop does
            // not log each event twice.
            fileSystemWatcher1.Changed += new FileSystemEventHandler(OnFileSystemChanged);
            fileSystemWatcher1.Created += new FileSystemEventHandler(OnFileSystemCreated);
            fileSystemWatcher1.Deleted += new FileSystemEventHandler(OnFileSystemDeleted);
            fileSystemWatcher1.Renamed += new RenamedEventHandler(OnFileSystemRenamed);
            fileSystemWatcher1.Error += new ErrorEventHandler(OnFileSystemError);
            
            fileSystemWatcher1.EnableRaisingEvents = true;
        }

        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        public void ObserveFolderStop()
        {
            // Removing with a new delegate works because delegates compare equal by target and
            // method.
            fileSystemWatcher1.Changed -= new FileSystemEventHandler(OnFileSystemChanged);
            fileSystemWatcher1.Created -= new FileSystemEventHandler(OnFileSystemCreated);
            fileSystemWatcher1.Deleted -= new FileSystemEventHandler(OnFileSystemDeleted);
            fileSystemWatcher1.Renamed -= new RenamedEventHandler(OnFileSystemRenamed);
            fileSystemWatcher1.Error -= new ErrorEventHandler(OnFileSystemError);

            fileSystemWatcher1.EnableRaisingEvents = false;
        }
        private void OnFileSystemChanged(object source, FileSystemEventArgs e)
        {
        }
        private void OnFileSystemCreated(object source, FileSystemEventArgs e)
        {
            Logger.Info("File: " + e.FullPath + " " + e.ChangeType, ServiceName);
        }
        private void OnFileSystemDeleted(object source, FileSystemEventArgs e)
        {
            Logger.Info("File: " + e.FullPath + " " + e.ChangeType, ServiceName);
        }

        private void OnFileSystemError(object sender, ErrorEventArgs e)
        {
            Logger.Error("Error= " + e.ToString(), ServiceName);
        }

        private void OnFileSystemRenamed(object source, RenamedEventArgs e)
        {
            Logger.Info(string.Format("File: {0} renamed to {1}", e.OldFullPath, e.FullPath), ServiceName);
        }
        #endregion


        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The ServiceName set here matches the one ProjectInstaller registers. NotifyFilter is
        /// limited to size changes, so Changed fires only when a file's size changes.
        /// </summary>
        private void InitializeComponent()
        {
            this.eventLog1 = new System.Diagnostics.EventLog();
            this.fileSystemWatcher1 = new System.IO.FileSystemWatcher();
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).BeginInit();
            // 
            // fileSystemWatcher1
            // 
            this.fileSystemWatcher1.EnableRaisingEvents = true;
            this.fileSystemWatcher1.Filter = "*.xml";
            this.fileSystemWatcher1.NotifyFilter = System.IO.NotifyFilters.Size;
            // 
            // msDorralioRenderService
            // 
            this.CanPauseAndContinue = true;
            this.ServiceName = "msDorralioRenderSrvc";
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).EndInit();

        }

        #endregion


        private System.Diagnostics.EventLog eventLog1;
        private System.IO.FileSystemWatcher fileSystemWatcher1;
        private System.ComponentModel.IContainer components;
    }

    public sealed class SingletonList
    {
        /// <summary>
        /// volatile so that the double-checked read in Instance sees a fully constructed object.
        /// </summary>
        static volatile SingletonList instance;
        static object syncRoot = new Object();
        /// <summary>
        /// Guarded by a Monitor on the list itself; each call waits at most 1000 ms for it.
        /// </summary>
        List<WorkerClass> workers;

        SingletonList()
        {
            workers = new List<WorkerClass>();
        }
        public bool RemoveWorker(WorkerClass worker)
        {
            bool result = false;
            try
            {
                // If the lock is not obtained within 1000 ms, the method returns false and the
                // list is left unchanged.
                bool lockTaken = Monitor.TryEnter(workers, 1000);

                try
                {
                    if (lockTaken)
                    {
                        if (workers.Count > 0)
                        {
                            string filenametoprocess = worker.JobFileName;
                            int j = 0;
                            foreach (WorkerClass w in workers)
                            {
                                // Matching is by JobFileName, ignoring case, so a worker for the
                                // same path is removed even if it is a different instance. Only
                                // the first match is removed.
                                if (filenametoprocess.Equals(w.JobFileName, StringComparison.OrdinalIgnoreCase))
                                {
                                     // The removal inside the foreach is followed at once by
                                     // break, so the enumerator never advances over the modified
                                     // list, which would throw.
                                     workers.RemoveAt(j);
                                    result = true;
                                    break;
                                }

                                j++;
                            }
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(workers);
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;

        }
        public bool AddWorker(WorkerClass worker)
        {
            bool result = false;
            try
            {
                bool lockTaken = Monitor.TryEnter(workers, 1000);

                try
                {
                    if (lockTaken)
                    {

                        bool isItNew = true;
                        if (workers.Count > 0)
                        {

                            // check and see if there is any other thread working on this
                            // if it exists all ready return 
                            string filenametoprocess = worker.JobFileName;
                            foreach (WorkerClass w in workers)
                            {
                                // Duplicates are found by JobFileName, ignoring case. A duplicate
                                // or a 1000 ms lock timeout both return false, and processonejob
                                // then starts nothing.
                                if (filenametoprocess.Equals(w.JobFileName, StringComparison.OrdinalIgnoreCase))
                                {
                                    // already in there
                                    isItNew = false;
                                    break;
                                }

                            }

                        }
                        if (isItNew)
                        {
                            workers.Add(worker);
                            result = true;
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(workers);
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;

        }
        public static SingletonList Instance
        {
            get
            {
                if (instance == null)
                {

                    // Double-checked locking: the outer null test skips the lock once the instance
                    // exists, and the inner test stops two threads that both passed the outer one
                    // from each creating an instance.
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new SingletonList();
                    }
                }

                return instance;
            }
        }
    }

}
