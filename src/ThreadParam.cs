/*
 * Carries a temp folder for adjustment, a current index, an application-type map and an output
 * directory as plain get/set properties, matching settings that WorkerClass also holds; nothing is
 * computed here.
 */
using System.Collections.Generic;

namespace msDorralioRender
{
    class ThreadParam
    {
        private string tempfolderforAdjustment;
        public string TempfolderforAdjustment
        {
            get { return tempfolderforAdjustment; }
            set { tempfolderforAdjustment = value; }
        }
        private int currentIndex;
        public int CurrentIndex
        {
            get { return currentIndex; }
            set { currentIndex = value; }
        }
        /// <summary>
        /// No map is created, so Supportedapps stays null until it is assigned.
        /// </summary>
        private Dictionary<string, string> supportedapps;
        public Dictionary<string, string> Supportedapps
        {
            get { return supportedapps; }
            set { supportedapps = value; }
        }
        private string outputDirectory;
        public string OutputDirectory
        {
            get { return outputDirectory; }
            set { outputDirectory = value; }
        }
        public ThreadParam()
        {

        }
    }
}
