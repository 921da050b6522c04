using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace GWA.Tests
{
    // The host's web server (stubs/Cassini) serving the built web root 003_GWACassiniHost/bin/app as the program does,
    // on a free port of 127.0.0.1; a test class takes it as its fixture (IClassFixture<WebSite>).
    public class WebSite : IDisposable
    {
        public readonly string App = Path.Combine(RepoPaths.Root, "003_GWACassiniHost", "bin", "app"), Url;
        public readonly Cassini.Server Server;

        public WebSite()
        {
            Assert.True(File.Exists(Path.Combine(App, "bin", "Cassini.dll")), "build 003_GWACassiniHost first: " + App);
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            (Server = new Cassini.Server(port, "/", App)).Start();
            Url = "http://127.0.0.1:" + port + "/";
        }

        public void Dispose() => Server.Stop();
    }

    // One answer: its status, headers and body (Text: the body read as UTF-8).
    public class Reply
    {
        public HttpStatusCode Status;
        public WebHeaderCollection Headers;
        public byte[] Body;
        public string Text => Encoding.UTF8.GetString(Body);
    }

    // A user's browser: one cookie jar and the last Generator page (Page), whose form it posts back to Generator.aspx:
    // the page's hidden fields (__VIEWSTATE, __EVENTVALIDATION, hfSequenceID, hfActiveDiv…), __EVENTTARGET and the given
    // name/value pairs, url-encoded in UTF-8, in that order.
    public class Browser
    {
        public const string FormType = "application/x-www-form-urlencoded";
        public readonly CookieContainer Cookies = new CookieContainer();
        public string Page;
        public Reply Last;
        private readonly string url;
        // followRedirects: as a browser does, else a 302 comes back as it is; sendsCommandBoxes: every post also sends
        // the page's hidden text boxes txtAdd, txtAddMod, txtAddCol and txtNumRows, empty unless given; scripted: tabs
        // change as the page's scripts change them, by a partial update of UpdatePanel1 that keeps the <form> tag
        private readonly bool followRedirects, sendsCommandBoxes, scripted;

        public Browser(WebSite site, string start = "Generator.aspx", bool followRedirects = true, bool sendsCommandBoxes = false, bool scripted = false)
        {
            url = site.Url;
            this.followRedirects = followRedirects;
            this.sendsCommandBoxes = sendsCommandBoxes;
            this.scripted = scripted;
            if (start != null)
                Open(start);
        }

        // Gets a page as the one whose form the next post sends.
        public string Open(string path) => Page = Get(path).Text;

        // A GET answered with 200 (or 302 where redirects are not followed).
        public Reply Get(string path) => Checked(path, Send(path));

        // Posts the page's form with __EVENTTARGET = target and the given name/value pairs.
        public string Post(string target, params string[] fields) => Page = Checked("Generator.aspx", Send("Generator.aspx", Form(target, fields))).Text;

        public string Tab(string div, params string[] fields) => scripted ? PartialTab(div) : Post("hfActiveDiv", fields.Concat(new[] { "hfActiveDiv", div }).ToArray());

        // An async postback (ASP.NET AJAX): the answer's parts are "length|type|id|content|"; the page keeps its <form>
        // tag and takes the new hidden fields and content of UpdatePanel1.
        private string PartialTab(string div)
        {
            string delta = Checked("Generator.aspx", Send("Generator.aspx", Form("hfActiveDiv", "hfActiveDiv", div,
                "ScriptManager1", "UpdatePanel1|hfActiveDiv", "__ASYNCPOST", "true"), "X-MicrosoftAjax", "Delta=true")).Text;
            string page = Regex.Match(Page, "<form [^>]*>").Value;
            for (int i = 0; i < delta.Length;)
            {
                string[] part = delta.Substring(i).Split(new[] { '|' }, 4);
                string content = part[3].Substring(0, int.Parse(part[0]));
                i += part[0].Length + part[1].Length + part[2].Length + content.Length + 4;
                if (part[1] == "hiddenField")
                    page += "<input type=\"hidden\" name=\"" + part[2] + "\" value=\"" + HttpUtility.HtmlAttributeEncode(content) + "\" />";
                else if (part[1] == "updatePanel")
                    page += content;
            }
            return Page = page;
        }

        // opens a tab and posts its fields by label (keys starting with # @ or h are posted as they are)
        public string Set(string tab, params string[] pairs)
        {
            Tab(tab);
            return Tab(tab, pairs.Select((v, i) => i % 2 == 1 || "#@h".Contains(v[0]) ? v : Field(v)).ToArray());
        }

        // A txtAdd command as the scripts send it (sendCommand): the given fields, then the command boxes.
        public string Command(string mod, params string[] fields) =>
            Post("txtAdd", fields.Concat(new[] { "txtAdd", "", "txtAddMod", mod, "txtAddCol", "", "txtNumRows", "" }).ToArray());

        // A txtAdd command as the scripts send it (sendCommand): the command boxes, then extra fields.
        public string Cmd(string add, string mod, string col = "", string rows = "", params string[] more) =>
            Post("txtAdd", new[] { "txtAdd", add, "txtAddMod", mod, "txtAddCol", col, "txtNumRows", rows }.Concat(more).ToArray());

        // "Wczytaj wniosek": the uploadPanel tab, then its file field fuPlikXml and its button btnWyslij.
        public string Upload(string fileName, byte[] data)
        {
            Tab("uploadPanel");
            return Upload("btnWyslij", "Wczytaj", "fuPlikXml", fileName, data, null);
        }

        // The CSV import of csvImportPanel: csvFileUpload and btnCsvImport; the file goes as application/octet-stream.
        public string UploadCsv(string fileName, byte[] data) => Upload("btnCsvImport", "Importuj", "csvFileUpload", fileName, data, "application/octet-stream");

        // The page's form as multipart/form-data with the button pressed and the file in its field; where neither the
        // button nor the <form> asks for multipart/form-data, url-encoded with the file's name alone, as a browser posts it.
        private string Upload(string button, string text, string field, string fileName, byte[] data, string fileType)
        {
            if (!Regex.IsMatch(Page, "<form [^>]*enctype=\"multipart/form-data\"|name=\"" + button + "\"[^>]*formenctype=\"multipart/form-data\""))
                return Page = Checked("Generator.aspx", Send("Generator.aspx", Form("", button, text, field, fileName))).Text;
            string boundary = "----gwa" + Guid.NewGuid().ToString("N"), head = "";
            foreach (KeyValuePair<string, string> f in Form("", button, text))
                head += "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n";
            head += "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field + "\"; filename=\"" + fileName + "\"\r\n"
                + (fileType == null ? "" : "Content-Type: " + fileType + "\r\n") + "\r\n";
            byte[] body = Encoding.UTF8.GetBytes(head).Concat(data).Concat(Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n")).ToArray();
            return Page = Checked("Generator.aspx", Send("Generator.aspx", body, "multipart/form-data; boundary=" + boundary)).Text;
        }

        private Dictionary<string, string> Form(string target, params string[] fields)
        {
            Dictionary<string, string> form = HiddenFields(Page);
            if (sendsCommandBoxes)
                foreach (string box in new[] { "txtAdd", "txtAddMod", "txtAddCol", "txtNumRows" })
                    form[box] = "";
            form["__EVENTTARGET"] = target;
            for (int i = 0; i < fields.Length; i += 2)
                form[fields[i]] = fields[i + 1];
            return form;
        }

        // The hidden fields of a page in page order, their values HTML-decoded.
        public static Dictionary<string, string> HiddenFields(string page)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(page, "<input type=\"hidden\"[^>]*? name=\"([^\"]*)\"(?:[^>]*? value=\"([^\"]*)\")?"))
                fields[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
            return fields;
        }

        public string Hidden(string name) => HiddenFields(Page)[name];

        // The field ($N) of the first text box, list or text area whose label (with its context help link) starts so.
        public string Field(string label)
        {
            Match m = Regex.Match(Page, "<th>" + Regex.Escape(label) + "[^<]*(?:<a [^>]*>\\?</a>)?</th><td><(?:input type=\"text\"|select|textarea) name=\"(\\$\\d+)\"");
            Assert.True(m.Success, "no field labelled " + label);
            return m.Groups[1].Value;
        }

        // numbers shown in, and the first field of, the first table row holding text
        public string[] Row(string text) => All(RowHtml(text), "<input[^>]*value=\"([0-9.,]+)\"");
        public string RowField(string text) => Fields(RowHtml(text))[0];
        // the first table row holding text
        public string RowHtml(string text) => Rows("[^>]*").First(r => r.Contains(text));

        // field names of each row of a class (koszt, zadanie) of the detailed budget
        public string[][] Names(string cls) => Rows(" class=\"" + cls + "\"").Select(Fields).ToArray();
        private static string[] Fields(string html) => All(html, " name=\"(\\$\\d+)\"");
        private static string[] All(string s, string re) => Regex.Matches(s, re, RegexOptions.Singleline).Cast<Match>().Select(m => m.Groups[m.Groups.Count - 1].Value).ToArray();
        private string[] Rows(string attrs) => All(Page, "(<tr" + attrs + ">(?:(?!</tr>).)*</tr>)");

        // The link of a download the page offers (class='linkDownload').
        public static string DownloadLink(string page, string pattern = "[^']+")
        {
            Match m = Regex.Match(page, "class='linkDownload' href='(" + pattern + ")'");
            Assert.True(m.Success, "no download link " + pattern);
            return m.Groups[1].Value;
        }

        // The text of the first entry of a downloaded zip (whose name, if given, it checks).
        public static string Unzip(byte[] zip, string entryName = null)
        {
            using (ZipInputStream z = new ZipInputStream(new MemoryStream(zip)))
            {
                string name = z.GetNextEntry().Name;
                Assert.Equal(entryName ?? name, name);
                return new StreamReader(z, Encoding.UTF8).ReadToEnd();
            }
        }

        // Any request as it is, with the given header name/value pairs; the reply whatever its status.
        public Reply Send(string path, byte[] body = null, string type = FormType, params string[] headers)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(new Uri(url), path));
            request.CookieContainer = Cookies;
            request.Proxy = null;
            request.Timeout = 180000;
            request.AllowAutoRedirect = followRedirects;
            for (int i = 0; i + 1 < headers.Length; i += 2)
                request.Headers[headers[i]] = headers[i + 1];
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = type;
                using (Stream s = request.GetRequestStream())
                    s.Write(body, 0, body.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (MemoryStream content = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(content);
                return Last = new Reply { Status = response.StatusCode, Headers = response.Headers, Body = content.ToArray() };
            }
        }

        // A form, its name/value pairs in their order, posted url-encoded in UTF-8.
        public Reply Send(string path, Dictionary<string, string> form, params string[] headers) =>
            Send(path, Encoding.UTF8.GetBytes(string.Join("&", form.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value)))), FormType, headers);

        private static Reply Checked(string path, Reply r)
        {
            Assert.True(r.Status == HttpStatusCode.OK || r.Status == HttpStatusCode.Found, path + ": HTTP " + (int)r.Status + "\n" + r.Text);
            return r;
        }
    }
}
