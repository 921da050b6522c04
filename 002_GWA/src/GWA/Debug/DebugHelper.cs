/*
 * Registers a file listener on the shared Trace listeners, so Trace output from anywhere in the
 * application also goes to trace.txt, and AutoFlush writes each message out at once.
 */
using System.Diagnostics;
using System.IO;
using System.Web;

namespace GWA.Debug
{
    public static class DebugHelper
    {
        /// <summary>
        /// Kieruje komunikaty Trace do pliku Log/trace.txt aplikacji.
        /// </summary>
        public static void AddFileListener()
        {
            string path = Path.Combine(Path.Combine(HttpRuntime.AppDomainAppPath, "Log"), "trace.txt");
            Trace.Listeners.Add(new TextWriterTraceListener(path));
            Trace.AutoFlush = true;
        }
    }
}
