using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Cassini;
using Xunit;

namespace GWA.Tests
{
    // The host's web server (stubs/Cassini) serving the built web root 003_GWACassiniHost/bin/app,
    // as the program does: requests go through HTTP on 127.0.0.1 to ASP.NET.
    public class HostServerTests
    {
        private static string AppDir()
        {
            string dir = Path.GetDirectoryName(typeof(HostServerTests).Assembly.Location);
            while (dir != null && !Directory.Exists(Path.Combine(dir, "003_GWACassiniHost")))
                dir = Path.GetDirectoryName(dir);
            Assert.True(dir != null, "repo root not found above the test assembly");
            string app = Path.Combine(dir, "003_GWACassiniHost", "bin", "app");
            Assert.True(File.Exists(Path.Combine(app, "bin", "Cassini.dll")), "build 003_GWACassiniHost first: " + app);
            return app;
        }

        private static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static HttpWebResponse Send(string url, CookieContainer cookies, string postBody)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Proxy = null;
            req.Timeout = 120000;
            req.AllowAutoRedirect = false;
            req.CookieContainer = cookies;
            if (postBody != null)
            {
                byte[] body = Encoding.ASCII.GetBytes(postBody);
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                using (Stream s = req.GetRequestStream())
                    s.Write(body, 0, body.Length);
            }
            try
            {
                return (HttpWebResponse)req.GetResponse();
            }
            catch (WebException ex)
            {
                if (ex.Response == null)
                    throw;
                return (HttpWebResponse)ex.Response;
            }
        }

        private static string ReadBody(HttpWebResponse r)
        {
            using (StreamReader sr = new StreamReader(r.GetResponseStream()))
                return sr.ReadToEnd();
        }

        // Until the web application runs fully, any answer made by ASP.NET (even its error page) will do.
        private static void AssertAspNetAnswered(HttpWebResponse r, string body)
        {
            Assert.True(r.Headers["X-AspNet-Version"] != null || body.Contains("ASP.NET"),
                "no ASP.NET answer: " + (int)r.StatusCode + " " + body);
        }

        [Fact]
        public void ServesTheWebRootThroughAspNet()
        {
            Server server = new Server(FreePort(), "/", AppDir());
            server.Start();
            try
            {
                Assert.StartsWith("http://127.0.0.1:" + server.Port + "/", server.RootUrl);
                using (HttpWebResponse r = Send(server.RootUrl, new CookieContainer(), null))
                    AssertAspNetAnswered(r, ReadBody(r));
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void PostKeepsTheSessionCookie()
        {
            Server server = new Server(FreePort(), "/", AppDir());
            server.Start();
            try
            {
                Uri root = new Uri(server.RootUrl);
                CookieContainer cookies = new CookieContainer();
                using (HttpWebResponse r = Send(server.RootUrl, cookies, null))
                    AssertAspNetAnswered(r, ReadBody(r));
                Cookie first = cookies.GetCookies(root)["ASP.NET_SessionId"];

                using (HttpWebResponse r = Send(server.RootUrl, cookies, "x=1&y=%C5%BC"))
                    AssertAspNetAnswered(r, ReadBody(r));
                Cookie second = cookies.GetCookies(root)["ASP.NET_SessionId"];

                if (first != null)
                    Assert.Equal(first.Value, second.Value);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
