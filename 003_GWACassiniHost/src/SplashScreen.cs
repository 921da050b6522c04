/*
 * Builds a borderless, top-most window without a taskbar button, centered on the screen, with the
 * banner across the top and a centered status text below it.
 */
using System.Drawing;
using System.Windows.Forms;
using GWA.CassiniHost.Properties;

namespace GWA.CassiniHost
{
    // Okno powitalne pokazywane w czasie uruchamiania serwera.
    public class SplashScreen : Form
    {
        public SplashScreen()
        {
            Text = "Serwer GWA";
            Icon = Resources.GWP;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.White;
            ClientSize = new Size(360, 120);

            Label label = new Label();
            label.Text = "Uruchamianie serwera GWA...";
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Dock = DockStyle.Fill;

            PictureBox banner = new PictureBox();
            banner.Image = Resources.Banner_POKLtext;
            banner.SizeMode = PictureBoxSizeMode.Zoom;
            banner.Dock = DockStyle.Top;
            banner.Height = 60;

            // Docking is applied in reverse order of adding: the banner, added last, takes the top
            // 60 pixels first, and the label fills the rest.
            Controls.Add(label);
            Controls.Add(banner);
        }
    }
}
