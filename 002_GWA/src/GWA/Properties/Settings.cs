/*
 * Exposes web.config settings through one shared instance. Nothing is cached here: each property
 * looks up its key in the section on every read. A missing section or key gives null for the
 * string settings.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace GWA.Properties
{
    /// <summary>
    /// Ustawienia aplikacji z sekcji GWA.Properties.Settings pliku web.config
    /// (NameValueSectionHandler: &lt;add key="..." value="..."/&gt;; wartości logiczne True/False).
    /// </summary>
    internal sealed class Settings
    {
        private static readonly Settings defaultInstance = new Settings();

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        private static string Get(string name)
        {
            NameValueCollection section = (NameValueCollection)ConfigurationManager.GetSection("GWA.Properties.Settings");
            // With the section absent, every property returns null or false instead of throwing.
            return section == null ? null : section[name];
        }

        public string HtmlDocDir { get { return Get("HtmlDocDir"); } }
        public string DefaultVersion { get { return Get("DefaultVersion"); } }
        public string WorkUrl { get { return Get("WorkUrl"); } }
        public string GeneratorsConfig { get { return Get("GeneratorsConfig"); } }
        public string FooterLink { get { return Get("FooterLink"); } }
        public string LogoutLink { get { return Get("LogoutLink"); } }
        public string FirstLoadMessage { get { return Get("FirstLoadMessage"); } }
        /// <summary>
        /// The comparison is case-sensitive: 'true' or 'TRUE' read as false.
        /// </summary>
        public bool ClientScriptDebugMode { get { return Get("ClientScriptDebugMode") == "True"; } }
        public bool DevelopmentMode { get { return Get("DevelopmentMode") == "True"; } }
        public bool ShowVersionInfo { get { return Get("ShowVersionInfo") == "True"; } }
    }
}
