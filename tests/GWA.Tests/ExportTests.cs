using System;
using System.Collections.Generic;
using System.Diagnostics;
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
    /// Preview, PDF, CSV export and import and the stored download, through the pages the host's web server
    /// serves from the built application folder, on a 4.3 form filled as a user fills it.
    /// </summary>
    public class ExportTests : IClassFixture<ExportTests.Host>
    {
        private const string Title = "Szkolenia zawodowe dla mieszkańców Łodzi";
        private readonly Host host;

        public ExportTests(Host host)
        {
            this.host = host;
        }

        [Fact]
        public void PreviewWindowShowsTheFormValues()
        {
            Browser b = FilledForm();
            Assert.Contains("window.open('Podglad.aspx')", b.Post("btnPodglad"));
            Reply preview = b.Get("Podglad.aspx");
            Assert.Contains("<td>" + Title + "</td>", preview.Text);
            Assert.Contains("<td>Trener</td>", preview.Text);
            Assert.Contains("<td>2500</td>", preview.Text);
        }

        [Fact]
        public void PdfLinkDownloadsThePdfWithTheTitleAndAmounts()
        {
            Browser b = FilledForm();
            string link = Link(b.Post("btnWygeneruj"), "Szkolenia_zawodowe_dla_mieszkancow_Lodzi_\\d{4}_\\d\\d_\\d\\d_\\d{4}\\.pdf");
            Reply pdf = b.Get(link);
            Assert.StartsWith("attachment; filename=" + link, pdf.Headers["Content-Disposition"]);
            string text = PdfText(pdf.Body);
            Assert.Contains(Title, text);
            Assert.Contains("1500.00", text);
            Assert.Contains("2500", text);
        }

        [Fact]
        public void StoredPdfDownloadsThroughDownloadManager()
        {
            Browser b = FilledForm();
            string link = Link(b.Post("btnWygeneruj"), "DownloadManager\\.aspx\\?[^']*\\.pdf");
            Reply stored = b.Get(link);
            Assert.Equal("attachment; filename=" + link.Substring(link.IndexOf('?') + 1) + "; size=" + stored.Body.Length, stored.Headers["Content-Disposition"]);
            Assert.Contains(Title, PdfText(stored.Body));
        }

        [Fact]
        public void CsvExportHoldsTheBudgetRowsInWindows1250()
        {
            Browser b = FilledForm();
            Reply csv = b.Get(Link(b.Post("btnCsv"), "[^']*\\.csv"));
            Assert.EndsWith("; size=" + csv.Body.Length, csv.Headers["Content-Disposition"]);
            string text = Encoding.GetEncoding("Windows-1250").GetString(csv.Body);
            string[] rows = text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Contains("KOSZTY BEZPOŚREDNIE (4.1.1);;;;;;1500;;;1000;2500;", rows);
            Assert.Contains("Szkolenia zawodowe;;;;;;1500;;;1000;2500;", rows);
            Assert.Contains("Trener;NIE;NIE;godzina;10;150,00;1500,00;5;200,00;1000,00;2500;", rows);
        }

        [Fact]
        public void CsvImportRefusesAWrongFileWithTheCodesMessage()
        {
            Browser b = new Browser(host.Url);
            b.Get("Generator.aspx");
            b.Post("hfActiveDiv", "hfActiveDiv", "csvImportPanel");
            Assert.Contains("Niepoprawny format pliku.", b.Upload("wniosek.pdf", Encoding.ASCII.GetBytes("%PDF-1.3\n")));
            Assert.Contains("Plik jest pusty.", b.Upload("budzet.csv", new byte[0]));
            Assert.Contains("Liczba właściwości budżetu w pliku *.csv w sekcji USTAWIENIA OGÓLNE różni się", b.Upload("budzet.csv", Encoding.ASCII.GetBytes("a;b;c\r\n")));
        }

        [Fact]
        public void DownloadsWithoutASessionGoToTheSessionEndPage()
        {
            Browser b = new Browser(host.Url);
            foreach (string page in new[] { "Podglad.aspx", "wniosek.pdf", "wniosek.csv", "DownloadManager.aspx?wniosek.pdf" })
            {
                Reply r = b.Get(page);
                Assert.Equal(302, r.Status);
                Assert.EndsWith("/SessionEnd.aspx", r.Headers["Location"]);
            }
        }

        // A new 4.3 form with a title, the project dates, the budget tables made from them and one task with one cost.
        private Browser FilledForm()
        {
            Browser b = new Browser(host.Url);
            b.Get("Generator.aspx");
            b.Post("hfActiveDiv", b.Field("Tytuł projektu"), Title, "hfActiveDiv", "divTableInformacjeOProjekcie");
            b.Post("txtAdd", b.Field("1.6 Okres realizacji projektu: od"), "01.02.2025", b.Field("do"), "30.11.2026", "txtAddMod", "Date");
            b.Post("hfActiveDiv", "hfActiveDiv", "divTableSzczegolowyBudzetProjektu");
            b.Post("txtAdd", "txtAddMod", "AllRows");
            string[] task = b.RowFields("zadanie"), cost = b.RowFields("koszt");
            b.Post("txtAdd", task[0], "Szkolenia zawodowe", cost[0], "Trener", cost[1], "godzina", cost[4], "10", cost[5], "150.00",
                cost[6], "5", cost[7], "200.00", "txtAddMod", "WyliczanieBudzetu");
            return b;
        }

        private static string Link(string page, string pattern)
        {
            Match m = Regex.Match(page, "href='(" + pattern + ")'");
            Assert.True(m.Success, "no download link " + pattern);
            return m.Groups[1].Value;
        }

        private static string PdfText(byte[] pdf)
        {
            Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, pdf);
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo("pdftotext", "\"" + file + "\" -") { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
                using (Process p = Process.Start(psi))
                {
                    string text = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    return text;
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        public class Host : IDisposable
        {
            public readonly string Url;
            private readonly Cassini.Server server;

            public Host()
            {
                TcpListener l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                int port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                server = new Cassini.Server(port, "/", Path.Combine(RepoPaths.Root, "003_GWACassiniHost", "bin", "app"));
                server.Start();
                Url = "http://127.0.0.1:" + port + "/";
            }

            public void Dispose()
            {
                server.Stop();
            }
        }

        private class Reply
        {
            public int Status;
            public WebHeaderCollection Headers;
            public byte[] Body;
            public string Text { get { return Encoding.UTF8.GetString(Body); } }
        }

        // A user's browser: one cookie jar, the last Generator page, and its form posted back.
        private class Browser
        {
            private readonly string url;
            private readonly CookieContainer cookies = new CookieContainer();
            private string page;

            public Browser(string url)
            {
                this.url = url;
            }

            public Reply Get(string path)
            {
                Reply r = Send(path, null, null);
                if (path == "Generator.aspx")
                    page = r.Text;
                return r;
            }

            // Posts the page's form with __EVENTTARGET = target and the given name/value pairs.
            public string Post(string target, params string[] nameValues)
            {
                Dictionary<string, string> form = Form(target);
                for (int i = 0; i < nameValues.Length; i += 2)
                    form[nameValues[i]] = nameValues[i + 1];
                StringBuilder body = new StringBuilder();
                foreach (KeyValuePair<string, string> f in form)
                    body.Append(body.Length > 0 ? "&" : "").Append(HttpUtility.UrlEncode(f.Key)).Append('=').Append(HttpUtility.UrlEncode(f.Value));
                return page = Send("Generator.aspx", Encoding.UTF8.GetBytes(body.ToString()), "application/x-www-form-urlencoded").Text;
            }

            // Sends a file through csvFileUpload with the btnCsvImport button.
            public string Upload(string fileName, byte[] content)
            {
                Dictionary<string, string> form = Form("");
                form["btnCsvImport"] = "Importuj";
                string boundary = "----gwa" + Guid.NewGuid().ToString("N");
                MemoryStream body = new MemoryStream();
                Action<string> write = s => { byte[] bytes = Encoding.UTF8.GetBytes(s); body.Write(bytes, 0, bytes.Length); };
                foreach (KeyValuePair<string, string> f in form)
                    write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
                write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"csvFileUpload\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                body.Write(content, 0, content.Length);
                write("\r\n--" + boundary + "--\r\n");
                return page = Send("Generator.aspx", body.ToArray(), "multipart/form-data; boundary=" + boundary).Text;
            }

            public string Field(string label)
            {
                Match m = Regex.Match(page, "<th>" + Regex.Escape(label) + "[^<]*(<a [^>]*>\\?</a>)?</th><td><(input|select|textarea)[^>]*name=\"(\\$\\d+)\"");
                Assert.True(m.Success, "no field labelled " + label);
                return m.Groups[3].Value;
            }

            // The editable fields of the first budget row of the given class (zadanie, koszt), in page order.
            public string[] RowFields(string rowClass)
            {
                Match row = Regex.Match(page, "<tr class=\"" + rowClass + "\">(.*?)</tr>");
                Assert.True(row.Success, "no row " + rowClass);
                List<string> names = new List<string>();
                foreach (Match m in Regex.Matches(row.Groups[1].Value, "name=\"(\\$\\d+)\""))
                    names.Add(m.Groups[1].Value);
                return names.ToArray();
            }

            private Dictionary<string, string> Form(string target)
            {
                Dictionary<string, string> form = new Dictionary<string, string>();
                foreach (Match input in Regex.Matches(page, "<input type=\"hidden\"[^>]*>"))
                {
                    Match name = Regex.Match(input.Value, "name=\"([^\"]*)\"");
                    Match value = Regex.Match(input.Value, "value=\"([^\"]*)\"");
                    if (name.Success)
                        form[name.Groups[1].Value] = value.Success ? HttpUtility.HtmlDecode(value.Groups[1].Value) : "";
                }
                foreach (string box in new[] { "txtAdd", "txtAddMod", "txtAddCol", "txtNumRows" })
                    form[box] = "";
                form["__EVENTTARGET"] = target;
                return form;
            }

            private Reply Send(string path, byte[] body, string contentType)
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + path);
                request.CookieContainer = cookies;
                request.AllowAutoRedirect = false;
                request.Timeout = 180000;
                if (body != null)
                {
                    request.Method = "POST";
                    request.ContentType = contentType;
                    using (Stream s = request.GetRequestStream())
                        s.Write(body, 0, body.Length);
                }
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex)
                {
                    response = (HttpWebResponse)ex.Response;
                    if (response == null)
                        throw;
                }
                using (response)
                using (MemoryStream content = new MemoryStream())
                {
                    response.GetResponseStream().CopyTo(content);
                    Reply r = new Reply { Status = (int)response.StatusCode, Headers = response.Headers, Body = content.ToArray() };
                    Assert.True(r.Status == 200 || r.Status == 302, path + ": HTTP " + r.Status + "\n" + r.Text);
                    return r;
                }
            }
        }
    }
}
