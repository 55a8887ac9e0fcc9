/*
 * Writes the innermost exception's message and stack trace to the Trace listeners.
 */
using System;
using System.Diagnostics;

namespace ClassLibrary
{
    static public class LoggingHelper
    {
        static public void ErrorLog(Exception error)
        {
            Exception e = error;

            // Follows InnerException to the deepest link; the messages of the outer wrappers are
            // not written.
            while (e.InnerException != null)
                e = e.InnerException;

            Trace.WriteLine(e.Message + "\n" + e.StackTrace);
        }
    }
}
