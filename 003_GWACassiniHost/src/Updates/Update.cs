/*
 * Keeps a local installation in step with an update web service in two parts: host files in the
 * startup folder and app files in its app subfolder. Init must run first. IsNewUpdateHost or
 * IsNewUpdateApp then fetches the server's file hashes, hashes the local files and stores a diff,
 * which the matching UpdateHost or UpdateApp consumes. Those methods download added and changed
 * files, plus empty markers for removed ones, into a fresh temp folder and hand it to an Updating
 * job. When a host file is locked, Updater.exe takes over instead.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using UpdatesCommon;
using Updater;
using GWA.CassiniHost.Debug;

namespace GWA.CassiniHost.Updates
{
    public class Update
    {
        UpdatesProxy upd = null;
        public string serverurl { get { return upd.Url; } }

        /// <summary>
        /// Set after a network-level WebException. From then on both checks return false without
        /// contacting the server again for the life of this object.
        /// </summary>
        bool cannotConnect = false;
        /// <summary>
        /// Must run before any other member, since it creates the proxy and fixes the paths.
        /// tempPath starts as a bare folder name and becomes a folder under the user temp
        /// directory.
        /// </summary>
        public void Init()
        {
            upd = new UpdatesProxy();

            path = Application.StartupPath;
            tempPath = Path.Combine(Path.GetTempPath(), tempPath);
            restartPath = Assembly.GetEntryAssembly().Location;
        }

        string path;
        string tempPath = "GWAUpdate-080e35e0-ebfd-4a00-a208-b1500f0fb158";
        string restartPath;

        FilesDiffs diffHost = null;
        FilesDiffs diffApp = null;

        public static bool PendingRestart = false;

        #region PrepareTemp
        /// <summary>
        /// Deletes any leftover temp folder with its contents and recreates it empty, so files from
        /// an earlier run never mix into this one.
        /// </summary>
        void PrepareTemp()
        {
            if (Directory.Exists(tempPath))
                Directory.Delete(tempPath, true);

            if (!Directory.Exists(tempPath))
                Directory.CreateDirectory(tempPath);
        }
        #endregion

        #region IsNewUpdateHost
        /// <summary>
        /// Returns true when the server's host list differs from the local startup folder. diffHost
        /// is cleared first, so it stays null after a failed check.
        /// </summary>
        public bool IsNewUpdateHost()
        {
            if (cannotConnect)
                return false;

            diffHost = null;

            FilesHashes filesHashesServer;
            try
            {
                filesHashesServer = upd.GetFilesHashes("host");
                LogFile.Append(String.Format("UPDATE: host: {0} files on server.", filesHashesServer == null ? "null" : filesHashesServer.Count.ToString()));
            }
            catch (System.Net.WebException e)
            {
                LogException(String.Format("UPDATE: host: WebException: {0}", e));

                // Status Success means a response did arrive, so the exception goes to the caller
                // instead of being treated as a lost connection.
                if (e.Status == System.Net.WebExceptionStatus.Success)
                    throw;

                cannotConnect = true;
                return false;
            }
            catch (Exception e)
            {
                // Other errors return false but leave cannotConnect unset, so a later call tries
                // the server again.
                LogException(String.Format("UPDATE: host: Exception: {0}", e));
                return false; 
            }

            FilesHashes filesHashesHost = new FilesHashes(path, false);
            LogFile.Append(String.Format("UPDATE: host: {0} files locally.", filesHashesHost == null ? "null" : filesHashesHost.Count.ToString()));

            diffHost = new FilesDiffs(filesHashesHost, filesHashesServer);
            LogFile.Append(String.Format("UPDATE: host: toAdd={0}, toRemove={1}, toUpdate={2}.", diffHost.ToAdd.Count, diffHost.ToRemove.Count, diffHost.ToUpdate.Count));

            return diffHost.IsToDo;
        }
        public void LogException(String s)
        {
            LogFile.Append(s);
            if (Program.TestMode)
                MessageBox.Show(s, "GWA TESTMODE: Wyjątek");
        }
        #endregion
        #region IsNewUpdateApp
        /// <summary>
        /// Same as IsNewUpdateHost, but compares the server's app set with the local app subfolder
        /// and stores the result in diffApp.
        /// </summary>
        public bool IsNewUpdateApp()
        {
            if (cannotConnect)
                return false;

            diffApp = null;

            FilesHashes filesHashesServer;
            try
            {
                filesHashesServer = upd.GetFilesHashes("app");
                LogFile.Append(String.Format("UPDATE: app: {0} files on server.", filesHashesServer == null ? "null" : filesHashesServer.Count.ToString()));
            }
            catch (System.Net.WebException e)
            {
                LogException(String.Format("UPDATE: app: WebException: {0}", e));

                if (e.Status == System.Net.WebExceptionStatus.Success)
                    throw;

                cannotConnect = true;
                return false;
            }
            catch (Exception e) 
            { 
                LogException(String.Format("UPDATE: app: Exception: {0}", e));
                return false; 
            }

            String apath = Path.Combine(path, "app");
            FilesHashes filesHashesApp = new FilesHashes(apath, true);
            LogFile.Append(String.Format("UPDATE: app: {0} files locally.", filesHashesApp == null ? "null" : filesHashesApp.Count.ToString()));

            diffApp = new FilesDiffs(filesHashesApp, filesHashesServer);
            LogFile.Append(String.Format("UPDATE: app: toAdd={0}, toRemove={1}, toUpdate={2}.", diffApp.ToAdd.Count, diffApp.ToRemove.Count, diffApp.ToUpdate.Count));

            return diffApp.IsToDo;
        }
        #endregion
        #region UpdateApp
        /// <summary>
        /// Needs diffHost from an earlier IsNewUpdateHost; if it is null, the first access throws
        /// and ends in the catch. Fills temp/add, temp/update and temp/remove, then chooses between
        /// the in-process update and the external updater. Returns false on every path.
        /// </summary>
        public bool UpdateHost()
        {
            ProgressForm progress = new ProgressForm();
            try
            {
                PrepareTemp();

                progress.SetTitle("Pobieranie...");
                progress.SetTotalItems(diffHost.TotalItems);
                progress.Show();
                int filesGot = -1;

                filesGot = GetFilesToTemp("host", "add", diffHost.ToAdd, progress);
                LogFile.Append(String.Format("UPDATE: host: prepared files to add: {0}", filesGot));
                filesGot = GetFilesToTemp("host", "update", diffHost.ToUpdate, progress);
                LogFile.Append(String.Format("UPDATE: host: prepared files to update: {0}", filesGot));
                filesGot = CreateEmptyFiles("remove", diffHost.ToRemove, progress);
                LogFile.Append(String.Format("UPDATE: host: prepared files to remove: {0}", filesGot));

                // Files to remove are checked first, and the update list only if none of them is
                // locked. One locked file is enough to choose the external updater.
                bool swapRequired = CheckSwapRequired(path, diffHost.ToRemove);
                if(swapRequired) LogFile.Append(String.Format("UPDATE: host: swap required by file to remove"));
                if (!swapRequired)
                {
                    swapRequired = CheckSwapRequired(path, diffHost.ToUpdate);
                    if(swapRequired) LogFile.Append(String.Format("UPDATE: host: swap required by file to update"));
                }

                // One further progress step after all per-file steps, marking the end of
                // preparation.
                progress.AddProgress();

                if (swapRequired)
                {
                    UpdateFromTemp();
                }
                else
                {
                    // The download form is modeless, so it is closed. A new form then runs the
                    // Updating job modally, with restartPath passed in.
                    if (progress != null && progress.Visible)
                        progress.Close();
                    progress = new ProgressForm();
                    Updating proc = new Updating(tempPath, path, restartPath, null, progress);
                    progress.StartAction = proc.Start;
                    progress.ShowDialog();
                }
            }
            catch (Exception e) 
            { 
                LogException(String.Format("UPDATE: host: Exception: "+e.ToString())); 
                if(progress != null && progress.Visible)
                    progress.Close();
            }

            return false;
        }
        /// <summary>
        /// Works like UpdateHost on diffApp, targeting the app subfolder. It never uses the
        /// external updater and passes no restart path.
        /// </summary>
        public bool UpdateApp()
        {
            String apath = Path.Combine(path, "app");
            ProgressForm progress = new ProgressForm();
            try
            {
                PrepareTemp();

                progress.SetTitle("Pobieranie...");
                progress.SetTotalItems(diffApp.TotalItems);
                progress.Show();
                int filesGot = -1;

                filesGot = GetFilesToTemp("app", "add", diffApp.ToAdd, progress);
                LogFile.Append(String.Format("UPDATE: app: prepared files to add: {0}", filesGot));
                filesGot = GetFilesToTemp("app", "update", diffApp.ToUpdate, progress);
                LogFile.Append(String.Format("UPDATE: app: prepared files to update: {0}", filesGot));
                filesGot = CreateEmptyFiles("remove", diffApp.ToRemove, progress);
                LogFile.Append(String.Format("UPDATE: app: prepared files to remove: {0}", filesGot));

                progress.AddProgress();

                if (progress != null && progress.Visible)
                    progress.Close();
                progress = new ProgressForm();
                Updating proc = new Updating(tempPath, apath, null, null, progress);
                progress.StartAction = proc.Start;
                progress.ShowDialog();
            }
            catch (Exception e)
            {
                LogException(String.Format("UPDATE: app: Exception: " + e.ToString()));
                if (progress != null && progress.Visible)
                    progress.Close();
            }
            return false; // Nie potrzebujemy ponownego uruchomienia aplikacji
        }
        #endregion

        #region Swaps
        /// <summary>
        /// Tries to open each listed file in place. The first file that cannot be opened, for
        /// example because it is in use, makes the method return true. Because of OpenOrCreate, a
        /// file that does not exist yet is created empty instead of counting as locked.
        /// </summary>
        bool CheckSwapRequired(String rootPath, FilesHashes files)
        {
            foreach (FileHash file in files)
            {
                String path = CombineInside(rootPath, file.Name);
                try
                {
                    using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate)) // Throws exception
                        fs.Close();
                }
                catch (Exception)
                {
                    LogException(String.Format("UPDATE: swap required by '{0}'", file.Name));
                    return true;
                }
            }
            return false;
        }
        #endregion
        #region GetFiles
        /// <summary>
        /// Throws if name resolves outside root, ignoring case. The appended separator matters:
        /// with root C:\t\add, the name ..\addx\f.dll resolves to C:\t\addx\f.dll. That path would
        /// pass a bare prefix test but fails against C:\t\add\.
        /// </summary>
        static String CombineInside(String root, String name)
        {
            String full = Path.GetFullPath(Path.Combine(root, name));
            String baseFull = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException(String.Format("File name '{0}' points outside '{1}'.", name, root));
            return full;
        }
        /// <summary>
        /// Downloads each listed file of the given server project into temp/mode, keeping its
        /// relative path and creating subfolders as needed. Adds one progress step per file. An
        /// empty list returns 0 without creating the folder.
        /// </summary>
        int GetFilesToTemp(String project, String mode, FilesHashes files, IProgressView view)
        {
            if (files.Count == 0)
                return 0;

            String tpath = Path.Combine(tempPath, mode);
            Directory.CreateDirectory(tpath);

            int filesGot = 0;
            foreach (FileHash file in files)
            {
                Trace.WriteLine(file.Name);
                String to = CombineInside(tpath, file.Name);
                byte[] buffer = upd.GetFileBuffered(project, file.Name);
                String dir = Path.GetDirectoryName(to);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                File.WriteAllBytes(to, buffer);
                if (view != null)
                    view.AddProgress();
                ++filesGot;
            }
            return filesGot;
        }
        /// <summary>
        /// Writes a zero-length file under temp/mode for each name, mirroring its relative path, so
        /// the removal list travels inside the temp folder.
        /// </summary>
        int CreateEmptyFiles(String mode, FilesHashes files, IProgressView view)
        {
            if (files.Count == 0)
                return 0;

            String tpath = Path.Combine(tempPath, mode);
            Directory.CreateDirectory(tpath);

            int filesGot = 0;
            foreach (FileHash file in files)
            {
                String to = CombineInside(tpath, file.Name);
                String dir = Path.GetDirectoryName(to);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                File.WriteAllText(to, String.Empty);
                if (view != null)
                    view.AddProgress();
                ++filesGot;
            }
            return filesGot;
        }
        #endregion
        /// <summary>
        /// Copies Updater.exe into the temp folder so it runs outside the folder it changes,
        /// launches it, and then ends this process with code 1.
        /// </summary>
        void UpdateFromTemp()
        {
            const String exename = "Updater.exe";
            String from = Path.Combine(path, exename);
            String to = Path.Combine(tempPath, exename);
            File.Copy(from, to, true);

            MessageBox.Show("Aktualizacja wymaga ponownego uruchomienia aplikacji.", "Aktualizacja", MessageBoxButtons.OK, MessageBoxIcon.Information);

            // Each path is encoded as UTF-16 bytes in Base64, which contains no spaces, so the two
            // arguments stay separate even when the paths have spaces.
            String spath = Convert.ToBase64String(Encoding.Unicode.GetBytes(path));
            spath += " " + Convert.ToBase64String(Encoding.Unicode.GetBytes(restartPath));

            LogFile.Append(String.Format("UPDATE: launching updater from temp"));
            if (Program.mainForm != null)
            {
                // The tray icon belongs to the form's UI thread, so it is closed through Invoke.
                // The pauses and DoEvents let pending messages run before the process exits.
                Program.mainForm.Invoke((MethodInvoker)delegate
                {
                    Program.mainForm.CloseNotifyIcon();
                    System.Threading.Thread.Sleep(300);
                });
                Application.DoEvents();
                System.Threading.Thread.Sleep(300);
                Program.mainForm = null;
            }
            Application.DoEvents();
            System.Threading.Thread.Sleep(800);
            Process.Start(to, spath);
            Environment.Exit(1);
        }
    }
}
