/*
 * Hosts the ASP.NET application and session lifecycle handlers. Application_Start attaches a file
 * debug listener, sets the culture and runs the one-time application initialization through the
 * nested FirstRequestInitialization class. Each request sets the culture again. Each new session
 * gets a temp directory name. Unhandled errors are written to the log file.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using GWA.GWADebug;
using GWA.Debug;
using GWA.Engine;
using GWA.Utils;

namespace GWA
{
	public class Global : System.Web.HttpApplication
	{

        protected void Application_Start(Object sender, EventArgs e)
        {
            DebugHelper.AddFileListener();
            LogFile.Append("Application_Start");

            GWACultureManager.InitCulture();

            FirstRequestInitialization.Initialize(HttpContext.Current);

            LogFile.Append("end Application_Start");
        }

        protected void Session_Start(Object sender, EventArgs e)
        {
            // The name joins version, build, a day stamp and, after a backslash, a minute stamp
            // plus session ID. Every dot then becomes an underscore, so version "3.1" is written
            // as "3_1".
            GWASession.DirName = ("GWATemp_" + GWAApp.Instance.versionNo + "." + GWAApp.Instance.buildNo+"__"+DateTime.Now.ToString("yyyy.MM.dd")+"\\"+DateTime.Now.ToString("yyyyMMdd_HHmm__")+ this.Session.SessionID).Replace(".","_");
            
           this.Session["StartTime"] = DateTime.Now;
        }

        protected void Application_BeginRequest(Object source, EventArgs e)
        {
            try
            {

                    // Culture is set on every request because the thread that ran
                    // Application_Start is not the thread that serves later requests.
                    GWACultureManager.InitCulture();
  
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }        

        private void Session_End(object sender, EventArgs e)
        {
        }

        protected void Application_Error(Object sender, EventArgs e)
        {
            try
            {
                // GetBaseException returns the innermost exception, so the log shows the root
                // cause rather than an outer wrapper.
                var ex = this.Server.GetLastError().GetBaseException();
                string s = ex.ToString();

                LogFile.Append(s);
            }
            catch (Exception ex)
            {

            }
        }

        protected void Application_End(Object sender, EventArgs e)
        {
        }
        
        class FirstRequestInitialization
        {
            /// <summary>
            /// The flag is checked before taking the lock, so calls after a successful
            /// initialization return without locking.
            /// </summary>
            private static bool s_InitializedAlready = false;
            private static Object s_lock = new Object();

            // Initialize only on the first request
            public static void Initialize(HttpContext context)
            {
                if (s_InitializedAlready)
                    return;

                lock (s_lock)
                {
                    // Checked again inside the lock because another thread may have completed
                    // initialization while this one was waiting.
                    if (s_InitializedAlready)
                        return;
                    LogFile.Append("Initialize()");

                    try
                    {
                       // If InitializeApp throws, the flag stays false, so the next call to
                       // Initialize tries again.
                       GWAApp.InitializeApp();    
                    }
                    catch (Exception e)
                    {
                        LogFile.Append("Initializetion error throwing ex");
                        throw e; 
                    }


                    s_InitializedAlready = true;
                    LogFile.Append("Inicjalizacja zakończona pomyślnie");
                    LogFile.Append("END Initialize()");
                }
            }
        }
	}
}
