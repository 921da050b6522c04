using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;
using static GWA.Tests.Browser;

namespace GWA.Tests
{
    /// <summary>
    /// The error, privacy, session info, logout and session end pages and the script and deny handlers,
    /// served by the host's web server from the built application folder (003_GWACassiniHost/bin/app).
    /// </summary>
    public class PagesTests : IClassFixture<WebSite>
    {
        private readonly WebSite site;

        public PagesTests(WebSite site) => this.site = site;

        // a new cookie jar; replies come as they are (redirects not followed)
        private Browser NewBrowser() => new Browser(site, null, false);

        [Fact]
        public void UnknownPageShowsTheErrorPage()
        {
            foreach (string path in new[] { "/brak.aspx", "/Admin/Brak/strona.aspx" })
            {
                Reply reply = NewBrowser().Send(path);
                Assert.Equal(HttpStatusCode.OK, reply.Status);
                Assert.Contains("Nie można wyświetlić strony", reply.Text);
            }
        }

        [Fact]
        public void DataFilesAreRefusedWithDenyHandlerText()
        {
            foreach (string path in new[] { "/Wnioski/generatory.xml", "/Wnioski/4.3/PustyWniosek.xml", "/Wnioski/4.3/SzablonEdycji.precompiled.xsl", "/Wnioski/4.3/Schemat.xsd", "/Wnioski/app.config", "/Log/gwalog.txt" })
            {
                Reply reply = NewBrowser().Send(path);
                Assert.Equal("<H3> This type of file is not served. </H3>", reply.Text);
            }
        }

        [Fact]
        public void TheFormLinksThePrivacyPageAndServesItsScriptBundle()
        {
            Browser b = NewBrowser();
            string page = b.Send("/Generator.aspx").Text;

            string privacy = Regex.Match(page, "<a href=\"([^\"]*)\"[^>]*>Polityka prywatności</a>").Groups[1].Value;
            Assert.Contains("<h2>Polityka prywatności</h2>", b.Send("/" + privacy).Text);

            string script = Regex.Match(page, "<script type=\"text/javascript\" src=\"([^\"]*superscript[^\"]*)\"").Groups[1].Value;
            Assert.Contains("window.document.SuperScriptFullyLoaded = true;", b.Send(script).Text);
        }

        [Fact]
        public void SessionInfoShowsTheSessionWithoutStartingOne()
        {
            // opened before the form, the read-only page must not leave a session without a document behind
            Browser b = NewBrowser();
            Assert.Contains("Informacje o sesji", b.Send("/Admin/SessionInfo.aspx").Text);
            Assert.Contains("Utworzono nowy wniosek", b.Send("/Generator.aspx").Text);

            string info = b.Send("/Admin/SessionInfo.aspx").Text;
            string id = b.Cookies.GetCookies(new Uri(site.Url))["ASP.NET_SessionId"].Value;
            Assert.Contains("<td>" + id + "</td>", info);
            Assert.Contains("<td>GWA.XmlDocClass</td>", info);
        }

        [Fact]
        public void LogoutEndsTheSessionAndTheNextPostbackLeadsToSessionEnd()
        {
            Browser b = NewBrowser();
            string url = "/Generator.aspx";
            Dictionary<string, string> form = HiddenFields(b.Send(url).Text);

            form["__EVENTTARGET"] = "logout";
            Reply logout = b.Send(url, form);
            Assert.Contains("<h2>Wylogowano</h2>", logout.Text);

            // the form's next request (an asynchronous postback of the save button) finds no document
            form["__EVENTTARGET"] = "btnZapiszXml";
            form["ScriptManager1"] = "UpdatePanel1|btnZapiszXml";
            form["__ASYNCPOST"] = "true";
            Assert.Contains("|pageRedirect||/SessionEnd.aspx|", b.Send(url, form, "X-MicrosoftAjax", "Delta=true").Text);
            // and so does a full postback
            form.Remove("ScriptManager1");
            form.Remove("__ASYNCPOST");
            Reply full = b.Send(url, form);
            Assert.Equal(HttpStatusCode.Found, full.Status);
            Assert.Equal("/SessionEnd.aspx", full.Headers["Location"]);
            Assert.Contains("<h2>Sesja wygasła</h2>", b.Send(full.Headers["Location"]).Text);

            // the session end page ends that session too, so the next visit gets a new form
            Assert.Contains("Utworzono nowy wniosek", b.Send("/Default.aspx").Text);
        }
    }
}
