using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace GWA.Tests
{
    /// <summary>
    /// Generator.aspx served by the host's web server from the built application folder (003_GWACassiniHost/bin/app).
    /// </summary>
    public class GeneratorPageTests
    {
        [Fact]
        public void NewFormKeepsAPostedFieldInTheSession()
        {
            int port = FreePort();
            Cassini.Server server = new Cassini.Server(port, "/", Path.Combine(RepoRoot(), "003_GWACassiniHost", "bin", "app"));
            server.Start();
            try
            {
                string url = "http://127.0.0.1:" + port + "/Generator.aspx";
                CookieContainer cookies = new CookieContainer();

                string page = Send(url, null, cookies);
                Assert.Contains("class=\"wersja\">4.3<", page);
                Assert.Contains("id=\"divTableTitle\"", page);
                string field = FieldAfterLabel(page, "Tytuł projektu");
                Assert.Contains("Instytucja, w której wniosek zostanie złożony", page);

                // the page posts its form back: view state, event validation, sequence id and the field $N
                Dictionary<string, string> form = HiddenFields(page);
                form["__EVENTTARGET"] = "hfActiveDiv";
                form[field] = "Szkolenia dla osób z Łodzi & okolic";
                string afterPost = Send(url, form, cookies);
                Assert.Contains("name=\"" + field + "\" id=\"" + field + "\" value=\"Szkolenia dla osób z Łodzi &amp; okolic\"", afterPost);

                string nextView = Send(url, null, cookies);
                Assert.Contains("Przywrócono wniosek", nextView);
                Assert.Equal(field, FieldAfterLabel(nextView, "Tytuł projektu"));
                Assert.Contains("value=\"Szkolenia dla osób z Łodzi &amp; okolic\"", nextView);
            }
            finally
            {
                server.Stop();
            }
        }

        private static string FieldAfterLabel(string page, string label)
        {
            Match m = Regex.Match(page, "<th>" + Regex.Escape(label) + "[^<]*(<a [^>]*>\\?</a>)?</th><td><input type=\"text\" name=\"(\\$\\d+)\"");
            Assert.True(m.Success, "no field labelled " + label);
            return m.Groups[2].Value;
        }

        private static Dictionary<string, string> HiddenFields(string page)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(page, "<input type=\"hidden\"[^>]*>"))
            {
                Match name = Regex.Match(input.Value, "name=\"([^\"]*)\"");
                Match value = Regex.Match(input.Value, "value=\"([^\"]*)\"");
                if (name.Success)
                    fields[name.Groups[1].Value] = value.Success ? HttpUtility.HtmlDecode(value.Groups[1].Value) : "";
            }
            return fields;
        }

        private static string Send(string url, Dictionary<string, string> form, CookieContainer cookies)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = cookies;
            request.Timeout = 180000;
            if (form != null)
            {
                StringBuilder body = new StringBuilder();
                foreach (KeyValuePair<string, string> f in form)
                    body.Append(body.Length > 0 ? "&" : "").Append(HttpUtility.UrlEncode(f.Key)).Append('=').Append(HttpUtility.UrlEncode(f.Value));
                byte[] bytes = Encoding.UTF8.GetBytes(body.ToString());
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream s = request.GetRequestStream())
                    s.Write(bytes, 0, bytes.Length);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                return reader.ReadToEnd();
            }
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string RepoRoot()
        {
            string dir = Path.GetDirectoryName(typeof(GeneratorPageTests).Assembly.Location);
            while (!Directory.Exists(Path.Combine(dir, "003_GWACassiniHost")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
