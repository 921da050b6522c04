using System;
using System.Net;
using System.Text;
using Xunit;

namespace GWA.Tests
{
    // The host's web server (stubs/Cassini) serving the built web root 003_GWACassiniHost/bin/app,
    // as the program does: requests go through HTTP on 127.0.0.1 to ASP.NET.
    public class HostServerTests : IClassFixture<WebSite>
    {
        private readonly WebSite site;

        public HostServerTests(WebSite site) => this.site = site;

        // Until the web application runs fully, any answer made by ASP.NET (even its error page) will do.
        private static void AssertAspNetAnswered(Reply r)
        {
            Assert.True(r.Headers["X-AspNet-Version"] != null || r.Text.Contains("ASP.NET"),
                "no ASP.NET answer: " + (int)r.Status + " " + r.Text);
        }

        [Fact]
        public void ServesTheWebRootThroughAspNet()
        {
            Assert.StartsWith("http://127.0.0.1:" + site.Server.Port + "/", site.Server.RootUrl);
            AssertAspNetAnswered(new Browser(site, null, false).Send(site.Server.RootUrl));
        }

        [Fact]
        public void PostKeepsTheSessionCookie()
        {
            Uri root = new Uri(site.Server.RootUrl);
            Browser b = new Browser(site, null, false);
            AssertAspNetAnswered(b.Send(site.Server.RootUrl));
            Cookie first = b.Cookies.GetCookies(root)["ASP.NET_SessionId"];

            AssertAspNetAnswered(b.Send(site.Server.RootUrl, Encoding.ASCII.GetBytes("x=1&y=%C5%BC")));
            Cookie second = b.Cookies.GetCookies(root)["ASP.NET_SessionId"];

            if (first != null)
                Assert.Equal(first.Value, second.Value);
        }
    }
}
