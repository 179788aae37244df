/*
 * Writes log lines through System.Diagnostics.Trace as comma-separated fields: round-trip ("O")
 * timestamp, level, module and message. The TRACE define keeps this file's Trace calls compiled
 * in. The Exception overload logs only ex.Message.
 */
#define TRACE
using System;
using System.Diagnostics;

namespace msDorralioRender
{
    public static class Logger
    {
        public static void Error( string message , String module )
        {
            WriteEntry ( message , "error" , module );
        }

        public static void Error( Exception ex , String module )
        {
            WriteEntry ( ex.Message , "error" , module );
        }

        public static void Warning( string message , String module )
        {
            WriteEntry ( message , "warning" , module );
        }

        public static void Info( string message , String module )
        {
            WriteEntry ( message , "info" , module );
        }

        private static void WriteEntry( string message , string type , string module )
        {
            Trace.WriteLine ( String.Format ( "{0},{1},{2},{3}" , DateTime.Now.ToString ( "O" ) , type , module , message ) );
        }
    }
}
