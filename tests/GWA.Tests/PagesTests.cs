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
    /// The error, privacy, session info, logout and session end pages and the script and deny handlers,
    /// served by the host's web server from the built application folder (003_GWACassiniHost/bin/app).
    /// </summary>
    public class PagesTests : IClassFixture<PagesTests.AppServer>
    {
        private readonly string root;

        public PagesTests(AppServer server)
        {
            root = server.Root;
        }

        [Fact]
        public void UnknownPageShowsTheErrorPage()
        {
            foreach (string path in new[] { "/brak.aspx", "/Admin/Brak/strona.aspx" })
            {
                Reply reply = Send(root + path, null, new CookieContainer());
                Assert.Equal(HttpStatusCode.OK, reply.Status);
                Assert.Contains("Nie można wyświetlić strony", reply.Body);
            }
        }

        [Fact]
        public void DataFilesAreRefusedWithDenyHandlerText()
        {
            foreach (string path in new[] { "/Wnioski/generatory.xml", "/Wnioski/4.3/PustyWniosek.xml", "/Wnioski/4.3/SzablonEdycji.precompiled.xsl", "/Wnioski/4.3/Schemat.xsd", "/Wnioski/app.config", "/Log/gwalog.txt" })
            {
                Reply reply = Send(root + path, null, new CookieContainer());
                Assert.Equal("<H3> This type of file is not served. </H3>", reply.Body);
            }
        }

        [Fact]
        public void TheFormLinksThePrivacyPageAndServesItsScriptBundle()
        {
            CookieContainer cookies = new CookieContainer();
            string page = Send(root + "/Generator.aspx", null, cookies).Body;

            string privacy = Regex.Match(page, "<a href=\"([^\"]*)\"[^>]*>Polityka prywatności</a>").Groups[1].Value;
            Assert.Contains("<h2>Polityka prywatności</h2>", Send(root + "/" + privacy, null, cookies).Body);

            string script = Regex.Match(page, "<script type=\"text/javascript\" src=\"([^\"]*superscript[^\"]*)\"").Groups[1].Value;
            Assert.Contains("window.document.SuperScriptFullyLoaded = true;", Send(root + script, null, cookies).Body);
        }

        [Fact]
        public void SessionInfoShowsTheSessionWithoutStartingOne()
        {
            // opened before the form, the read-only page must not leave a session without a document behind
            CookieContainer cookies = new CookieContainer();
            Assert.Contains("Informacje o sesji", Send(root + "/Admin/SessionInfo.aspx", null, cookies).Body);
            Assert.Contains("Utworzono nowy wniosek", Send(root + "/Generator.aspx", null, cookies).Body);

            string info = Send(root + "/Admin/SessionInfo.aspx", null, cookies).Body;
            string id = cookies.GetCookies(new Uri(root))["ASP.NET_SessionId"].Value;
            Assert.Contains("<td>" + id + "</td>", info);
            Assert.Contains("<td>GWA.XmlDocClass</td>", info);
        }

        [Fact]
        public void LogoutEndsTheSessionAndTheNextPostbackLeadsToSessionEnd()
        {
            CookieContainer cookies = new CookieContainer();
            string url = root + "/Generator.aspx";
            Dictionary<string, string> form = HiddenFields(Send(url, null, cookies).Body);

            form["__EVENTTARGET"] = "logout";
            Reply logout = Send(url, form, cookies);
            Assert.Contains("<h2>Wylogowano</h2>", logout.Body);

            // the form's next request (an asynchronous postback of the save button) finds no document
            form["__EVENTTARGET"] = "btnZapiszXml";
            form["ScriptManager1"] = "UpdatePanel1|btnZapiszXml";
            form["__ASYNCPOST"] = "true";
            Assert.Contains("|pageRedirect||/SessionEnd.aspx|", Send(url, form, cookies, "X-MicrosoftAjax", "Delta=true").Body);
            // and so does a full postback
            form.Remove("ScriptManager1");
            form.Remove("__ASYNCPOST");
            Reply full = Send(url, form, cookies);
            Assert.Equal(HttpStatusCode.Found, full.Status);
            Assert.Equal("/SessionEnd.aspx", full.Location);
            Assert.Contains("<h2>Sesja wygasła</h2>", Send(root + full.Location, null, cookies).Body);

            // the session end page ends that session too, so the next visit gets a new form
            Assert.Contains("Utworzono nowy wniosek", Send(root + "/Default.aspx", null, cookies).Body);
        }

        public class AppServer : IDisposable
        {
            private readonly Cassini.Server server;
            public readonly string Root;

            public AppServer()
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                server = new Cassini.Server(port, "/", Path.Combine(RepoPaths.Root, "003_GWACassiniHost", "bin", "app"));
                server.Start();
                Root = "http://127.0.0.1:" + port;
            }

            public void Dispose()
            {
                server.Stop();
            }
        }

        private class Reply
        {
            public HttpStatusCode Status;
            public string Location;
            public string Body;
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

        private static Reply Send(string url, Dictionary<string, string> form, CookieContainer cookies, params string[] header)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Proxy = null;
            request.Timeout = 180000;
            request.AllowAutoRedirect = false;
            request.CookieContainer = cookies;
            for (int i = 0; i + 1 < header.Length; i += 2)
                request.Headers[header[i]] = header[i + 1];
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
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                if (ex.Response == null)
                    throw;
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return new Reply { Status = response.StatusCode, Location = response.Headers["Location"], Body = reader.ReadToEnd() };
        }
    }
}
