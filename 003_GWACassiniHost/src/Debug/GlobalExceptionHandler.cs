/*
 * Catches exceptions that nothing else handled in the server process. Exceptions on the Windows
 * Forms UI thread are logged and shown in a message box, and the program keeps running. Exceptions
 * from other threads are only logged.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace GWA.CassiniHost.Debug
{
    public static class GlobalExceptionHandler
    {
        public static void InstallExceptionHandler()
        {
            // CatchException must be set before any window is created, or Windows Forms throws; it
            // routes UI-thread exceptions to ThreadException instead of ending the program.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += OnThreadException;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        }

        private static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            LogFile.Append("ThreadException: " + e.Exception);
            MessageBox.Show("Wystąpił błąd: " + e.Exception.Message, "Serwer GWA", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Only logging happens here; when IsTerminating is true, the runtime still ends the
            // process.
            LogFile.Append("UnhandledException" + (e.IsTerminating ? " (terminating)" : "") + ": " + e.ExceptionObject);
        }
    }
}
