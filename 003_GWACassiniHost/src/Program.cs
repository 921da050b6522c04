/*
 * Starts the server host: installs the global exception handler, checks the XSLT runtime, finds
 * any other running copy of this executable and offers up to two times to kill it, then runs the
 * main form with a splash screen. Its static fields are shared state that the update code reads.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using GWA.CassiniHost.Debug;
using System.Xml.Xsl;

namespace GWA.CassiniHost
{
    internal static class Program
    {
        public static MainForm mainForm = null;
        public static String exeDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        /// <summary>
        /// Test mode is on only when a file of this name sits next to the executable; the file's
        /// content is never read.
        /// </summary>
        public static bool TestMode = File.Exists(Path.Combine(exeDir, "debug.deleted"));
        public static bool SP2Installed = true;

        /// <summary>
        /// Kept as a separate method so that a MissingMethodException is caught by the try in
        /// CheckSP2. That exception is raised when the runtime compiles this body and lacks the
        /// Load(Type) overload.
        /// </summary>
        private static void CheckSP2_inner()
        {
            XslCompiledTransform transf = new XslCompiledTransform();
            transf.Load(transf.GetType());
        }

        private static bool CheckSP2()
        {
            try
            {
                CheckSP2_inner();
            }
            catch(MissingMethodException)
            {
                return false;
            }
            catch (Exception ex)
            {
                LogFile.Append("SP2 CHECK: " + ex.ToString());
                // Załóżmy że nie wystąpił
                return true;
            }
            return true;
        }

        /// <summary>
        /// Asks the earlier instance to close its main window and waits up to timeout milliseconds.
        /// If that instance is still running, this process exits with code 0 instead of returning.
        /// </summary>
        public static bool SendKillAndWaitExit(int timeout)
        {
            Process p = PriorProcess();
            p.CloseMainWindow();
            if(!p.WaitForExit(timeout))
                Environment.Exit(0);
            return true;
        }
        /// <summary>
        /// Returns the first other process with the same process name whose main module is the same
        /// file, counting a .vshost.exe host as the plain exe. Returns null when none matches.
        /// </summary>
        public static Process PriorProcess()
        {
            Process curr = Process.GetCurrentProcess();
            List<Process> procs = new List<Process>(Process.GetProcessesByName(curr.ProcessName));
            foreach (Process p in procs)
                if ((p.Id != curr.Id)
                    && (p.MainModule.FileName.Replace(".vshost.exe", ".exe") == curr.MainModule.FileName))
                    return p;
            return null;
        }

        public static string TestUpdateUrl = "http://updates.example/UpdateWebService_test/Updates.asmx";
        [STAThread]
        private static void Main(string[] args)
        {
            GlobalExceptionHandler.InstallExceptionHandler();
            SP2Installed = CheckSP2();
            if (TestMode)
                MessageBox.Show("Aplikacja uruchomiona w trybie testowym.\nSerwer aktualizacyjny: "+TestUpdateUrl);
            Process prior = PriorProcess();
            if (prior != null) // trzeba poczekać aby updater nam się nie zawiesił w running jak już nie działamy
                System.Threading.Thread.Sleep(4000);
            prior = PriorProcess();
            int r = 2; // ostrzeżenia mogą trwać jak wyjdzie updater.exe i serwer wystartuje z poprzedniej wersji
            // With r starting at 2, the post-decrement test passes twice, so the user is asked at
            // most twice. If a copy is still running after that, startup continues anyway.
            while (prior != null && r-- > 0)
            {
                if (MessageBox.Show("Jest już uruchomiony serwer GWA na tym komputerze.\n"
                                   + "Kliknij ikonkę w systemowym zasobniku aby przywołać okno serwera.\n"
                                   + "\n\n"
                                   + "Czy chcesz aby aplikacja podjęła próbę zakończenia procesu?",
                                   "",
                                   MessageBoxButtons.YesNoCancel) == DialogResult.Yes)
                {
                    try
                    {
                        prior.Kill();
                    }
                    catch
                    {
                        MessageBox.Show("Nie można zakończyć procesu - odmowa dostępużyj managera zadań aby zakończyć procesy lub zrestartuj komputer");
                        System.Environment.Exit(255);
                    }
                    if (prior.HasExited)
                        MessageBox.Show("Pomyślnie zakończono proces");
                    prior = PriorProcess();
                }
                else
                    System.Environment.Exit(255);
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Relative paths used later resolve against the executable's folder, not the folder
            // the program was launched from.
            Directory.SetCurrentDirectory(exeDir);
            Application.Run(new MainForm(new SplashScreen()));
        }
    }
}
