/*
 * Signals liveness by deleting and recreating an empty file at a given path, so the file's
 * timestamps show the most recent pulse.
 */
using System;
using System.IO;

namespace msDorralioRender
{
    public class Heartbeat
    {
        public static void pulse( String fullpath )
        {
            try
            {
                if ( File.Exists ( fullpath ) )
                {
                    File.Delete ( fullpath );
                }
                using ( File.Create ( fullpath , 1024 ) )
                {
                    // create an empty file, which is a heartbeat
                }
            }
            catch ( Exception ex )
            {
                throw ex;
            }
        }
    }
}
