/*
 * Appends timestamped text lines to a log file in the application's Log folder. Append resolves
 * the full path once per process through InitLogFileName, which needs a current HttpContext. It
 * prefixes each line with the short time and the calling method's name and ignores write failures.
 * TryLog writes a test line to logFileName as it stands and reports whether that worked.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Web;

namespace GWA.GWADebug
{
    public static class LogFile
    {
        public static bool LogInited = false;
        public static string logFolderName = "Log";
        public static string logFileName = "gwalog.txt";
        
        public static bool TryLog()
        {
            string s;
            bool ret;
            try
            {
                s = string.Format("{0} GWA: MSG: {1} \r\n", DateTime.Now.ToShortTimeString(), "try_log");
                // Before InitLogFileName runs, logFileName is a bare name, which resolves against
                // the process working directory.
                System.IO.File.AppendAllText(logFileName, s);
                ret = true;
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// inicjalizuje logFileName dodajac roznne znaki
        /// </summary>
        public static void InitLogFileName()
        {
            if (!LogInited)
            {
                var appPath = HttpContext.Current.Request.ApplicationPath;
                var appDir = HttpContext.Current.Request.MapPath(appPath);
                var logDir = Path.Combine(appDir, logFolderName);
                var path = Path.Combine(logDir, logFileName);
                // logFileName is replaced by the full path, so it must not be combined again;
                // LogInited guards against that.
                logFileName = path;
                LogInited = true;
            }
        }

        public static void Append(string s)
        {
            if (!LogInited)
            {
                InitLogFileName();
            }

            string CallerName = "Unknown";

            try
            {
                StackTrace t = new StackTrace();
                // Frame 0 is Append itself; frame 1 is the method that called it.
                StackFrame sf = t.GetFrame(1);
                System.Reflection.MethodBase m = sf.GetMethod();
                CallerName = m.Name;
            }
            catch (Exception)
            {
                CallerName = "ErrorWhileRetriving";
            }

            
            // The placeholders are reordered as time, caller name, then message, for example
            // "14:05 MSG: Save saved ok".
            string txt = string.Format("{0} MSG: {2} {1} \r\n", DateTime.Now.ToShortTimeString() , s, CallerName);
            try
            {
                System.IO.File.AppendAllText(logFileName, txt);
            }
            catch
            {
                //eat it
            }
        }
    }
}
