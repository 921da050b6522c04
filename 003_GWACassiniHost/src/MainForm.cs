/*
 * The constructor builds the controls and shows the splash while the server starts. A start
 * failure goes into the status text instead of throwing, so the window still opens. When the form
 * is first shown, the browser opens on the server address. Closing the form stops the server and
 * removes the tray icon. Program.mainForm refers to the form from the start of the constructor on.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Cassini;
using GWA.CassiniHost.Debug;
using GWA.CassiniHost.Properties;

namespace GWA.CassiniHost
{
    // Okno serwera: uruchamia serwer WWW z aplikacją (folder app obok programu),
    // pokazuje jego adres, otwiera go w przeglądarce i ma ikonkę w zasobniku systemowym.
    public class MainForm : Form
    {
        private Server server;
        private string address;
        private NotifyIcon notifyIcon;
        private LinkLabel addressLink;
        private Label statusLabel;

        public MainForm(SplashScreen splash)
        {
            Program.mainForm = this;
            InitializeComponent();

            splash.Show();
            // Starting the server blocks this thread, so pending messages are handled first to let
            // the splash paint.
            Application.DoEvents();
            try
            {
                StartServer();
            }
            catch (Exception ex)
            {
                LogFile.Append("Nie udało się uruchomić serwera: " + ex);
                // After a failed start, address stays null, so OpenBrowser does nothing and the
                // link stays empty.
                statusLabel.Text = "Nie udało się uruchomić serwera: " + ex.Message;
            }
            finally
            {
                // The splash is closed and disposed on success and failure alike.
                splash.Close();
                splash.Dispose();
            }
        }

        private void InitializeComponent()
        {
            Text = "Serwer GWA";
            Icon = Resources.GWP;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.White;
            ClientSize = new Size(420, 170);

            PictureBox logo = new PictureBox();
            logo.Image = Resources.KAPITAL_LUDZKI;
            logo.SizeMode = PictureBoxSizeMode.Zoom;
            logo.SetBounds(10, 10, 130, 60);

            PictureBox banner = new PictureBox();
            banner.Image = Resources.Banner_POKLtext;
            banner.SizeMode = PictureBoxSizeMode.Zoom;
            banner.SetBounds(150, 10, 260, 60);

            statusLabel = new Label();
            statusLabel.Text = "Serwer GWA działa pod adresem:";
            statusLabel.SetBounds(10, 80, 400, 20);

            addressLink = new LinkLabel();
            addressLink.Text = "";
            addressLink.SetBounds(10, 102, 400, 20);
            addressLink.LinkClicked += delegate { OpenBrowser(); };

            Label hint = new Label();
            hint.Text = "Zamknięcie tego okna zatrzymuje serwer.";
            hint.SetBounds(10, 135, 400, 20);

            Controls.Add(logo);
            Controls.Add(banner);
            Controls.Add(statusLabel);
            Controls.Add(addressLink);
            Controls.Add(hint);

            notifyIcon = new NotifyIcon();
            notifyIcon.Icon = Resources.GWP;
            notifyIcon.Text = "Serwer GWA";
            notifyIcon.Click += delegate { ShowWindow(); };
            notifyIcon.Visible = true;
        }

        private void StartServer()
        {
            int port = FreePort();
            // The application is served at the root virtual path from the app folder beside the
            // executable.
            server = new Server(port, "/", Path.Combine(Program.exeDir, "app"));
            server.Start();
            address = server.RootUrl;
            addressLink.Text = address;
            notifyIcon.Text = "Serwer GWA: " + address;
            LogFile.Append("Serwer uruchomiony: " + address);
        }

        private static int FreePort()
        {
            // Port 0 makes the system choose an unused loopback port; the listener is stopped at
            // once so the server can bind that port.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private void OpenBrowser()
        {
            if (address == null)
                return;
            try
            {
                // Starting a URL as a process opens it in the default browser through the shell.
                Process.Start(address);
            }
            catch (Exception ex)
            {
                LogFile.Append("Nie można otworzyć przeglądarki: " + ex.Message);
            }
        }

        // Kliknięcie ikonki w zasobniku przywołuje okno serwera. Menedżer okien mógł je zminimalizować
        // bez wiedzy formy, więc okno jest chowane i pokazywane na nowo.
        private void ShowWindow()
        {
            Hide();
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
        }

        public void CloseNotifyIcon()
        {
            if (notifyIcon != null)
            {
                // Hiding the icon before Dispose removes it from the tray at once.
                notifyIcon.Visible = false;
                notifyIcon.Dispose();
                // Set to null so that a second call, such as the one in OnFormClosed, does
                // nothing.
                notifyIcon = null;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Opening the browser here, rather than in the constructor, makes it follow the server
            // start and the first display of the window.
            OpenBrowser();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // server is null after a failed start; a stop error is only logged, so closing still
            // completes and the icon is removed.
            if (server != null)
            {
                try
                {
                    server.Stop();
                }
                catch (Exception ex)
                {
                    LogFile.Append("Zatrzymanie serwera: " + ex.Message);
                }
                server = null;
                LogFile.Append("Serwer zatrzymany");
            }
            CloseNotifyIcon();
            base.OnFormClosed(e);
        }
    }
}
