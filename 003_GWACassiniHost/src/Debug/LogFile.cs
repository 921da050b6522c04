/*
 * Writes on different threads are serialized by one lock so lines do not interleave; any failure,
 * such as a locked file, is swallowed so logging never throws to the caller.
 */
using System;
using System.IO;

namespace GWA.CassiniHost.Debug
{
    // Dziennik serwera: plik obok programu, jedna linia z datą na wpis.
    public static class LogFile
    {
        private static readonly object sync = new object();

        public static string FileName
        {
            get { return Path.Combine(Program.exeDir, "GWACassiniHost.log"); }
        }

        public static void Append(string text)
        {
            try
            {
                lock (sync)
                {
                    File.AppendAllText(FileName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }
}
