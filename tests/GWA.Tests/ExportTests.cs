/*
 * Drives the ASP.NET pages of the application served by the WebSite fixture, one Browser session
 * per test, and checks the files a filled 4.3 form produces: the preview page, the PDF, the stored
 * copy behind DownloadManager.aspx and the Windows-1250 CSV. It also checks that a wrong CSV
 * upload is refused and that downloads without a session redirect. Most tests start from
 * FilledForm, which posts the title, the dates and one costed task in the order the pages need.
 * PdfText is shared with the 7.5 tests and turns PDF bytes into text through the external
 * pdftotext tool.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using Xunit;
using static GWA.Tests.Browser;

namespace GWA.Tests
{
    /// <summary>
    /// Preview, PDF, CSV export and import and the stored download, through the pages the host's web server
    /// serves from the built application folder, on a 4.3 form filled as a user fills it.
    /// </summary>
    public class ExportTests : IClassFixture<WebSite>
    {
        /// <summary>
        /// The title has Polish letters, so the PDF link test can check that the file name carries
        /// them as plain ASCII letters.
        /// </summary>
        private const string Title = "Szkolenia zawodowe dla mieszkańców Łodzi";
        private readonly WebSite site;

        public ExportTests(WebSite site) => this.site = site;

        // redirects are not followed; every post sends the command boxes txtAdd… as well
        private Browser NewBrowser(string start) => new Browser(site, start, followRedirects: false, sendsCommandBoxes: true);

        [Fact]
        public void PreviewWindowShowsTheFormValues()
        {
            Browser b = FilledForm();
            // The button's reply only opens the preview window by script; the preview itself comes
            // from a second request in the same session.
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
            // The applicant's name is posted with a CRLF inside it, so the PDF check further down
            // can look for the line break.
            b.Post("hfActiveDiv", "#Wniosek/Beneficjent/NazwaProjektodawcy", "Fundacja Rozwoju\r\nOddział w Łodzi", "hfActiveDiv", "divTableBeneficjent");
            // Expected file name: the title with spaces turned into underscores and Polish letters
            // into ASCII, then groups of four, two, two and four digits.
            string link = DownloadLink(b.Post("btnWygeneruj"), "Szkolenia_zawodowe_dla_mieszkancow_Lodzi_\\d{4}_\\d\\d_\\d\\d_\\d{4}\\.pdf");
            Reply pdf = b.Get(link);
            Assert.StartsWith("attachment; filename=" + link, pdf.Headers["Content-Disposition"]);
            string text = PdfText(pdf.Body);
            Assert.Contains(Title, text);
            // 1500.00 is the first period of the cost, 10 × 150.00, and 2500 is that plus 5 ×
            // 200.00.
            Assert.Contains("1500.00", text);
            Assert.Contains("2500", text);
            // a line break of a field stays a line break
            Assert.Contains("Fundacja Rozwoju\nOddział w Łodzi", text);
        }

        [Fact]
        public void StoredPdfDownloadsThroughDownloadManager()
        {
            Browser b = FilledForm();
            string link = DownloadLink(b.Post("btnWygeneruj"), "DownloadManager\\.aspx\\?[^']*\\.pdf");
            Reply stored = b.Get(link);
            // For a link "DownloadManager.aspx?x.pdf" the header must name "x.pdf" and give as
            // size the exact byte count of the body received.
            Assert.Equal("attachment; filename=" + link.Substring(link.IndexOf('?') + 1) + "; size=" + stored.Body.Length, stored.Headers["Content-Disposition"]);
            Assert.Contains(Title, PdfText(stored.Body));
        }

        [Fact]
        public void CsvExportHoldsTheBudgetRowsInWindows1250()
        {
            Browser b = FilledForm();
            Reply csv = b.Get(DownloadLink(b.Post("btnCsv"), "[^']*\\.csv"));
            Assert.EndsWith("; size=" + csv.Body.Length, csv.Headers["Content-Disposition"]);
            // The bytes are decoded as Windows-1250, so the Polish letters in the category row
            // only match if the server wrote that encoding.
            string text = Encoding.GetEncoding("Windows-1250").GetString(csv.Body);
            string[] rows = text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            // The same totals appear on the category row, the task row and the cost row: 10 ×
            // 150,00 = 1500,00, plus 5 × 200,00 = 1000,00, gives 2500.
            Assert.Contains("KOSZTY BEZPOŚREDNIE (4.1.1);;;;;;1500;;;1000;2500;", rows);
            Assert.Contains("Szkolenia zawodowe;;;;;;1500;;;1000;2500;", rows);
            Assert.Contains("Trener;NIE;NIE;godzina;10;150,00;1500,00;5;200,00;1000,00;2500;", rows);
        }

        [Fact]
        public void CsvImportRefusesAWrongFileWithTheCodesMessage()
        {
            Browser b = NewBrowser("Generator.aspx");
            // The import panel is made the active tab before any upload is posted.
            b.Post("hfActiveDiv", "hfActiveDiv", "csvImportPanel");
            // Three refusals, each with its own message: a file with a .pdf name, an empty .csv,
            // and a .csv of a single three-column line.
            Assert.Contains("Niepoprawny format pliku.", b.UploadCsv("wniosek.pdf", Encoding.ASCII.GetBytes("%PDF-1.3\n")));
            Assert.Contains("Plik jest pusty.", b.UploadCsv("budzet.csv", new byte[0]));
            Assert.Contains("Liczba właściwości budżetu w pliku *.csv w sekcji USTAWIENIA OGÓLNE różni się", b.UploadCsv("budzet.csv", Encoding.ASCII.GetBytes("a;b;c\r\n")));
        }

        [Fact]
        public void DownloadsWithoutASessionGoToTheSessionEndPage()
        {
            // With no start page no session is opened, so each download request in the loop
            // arrives without one.
            Browser b = NewBrowser(null);
            foreach (string page in new[] { "Podglad.aspx", "wniosek.pdf", "wniosek.csv", "DownloadManager.aspx?wniosek.pdf" })
            {
                Reply r = b.Get(page);
                Assert.Equal(HttpStatusCode.Found, r.Status);
                Assert.EndsWith("/SessionEnd.aspx", r.Headers["Location"]);
            }
        }

        // A new 4.3 form with a title, the project dates, the budget tables made from them and one task with one cost.
        private Browser FilledForm()
        {
            Browser b = NewBrowser("Generator.aspx");
            b.Post("hfActiveDiv", b.Field("Tytuł projektu"), Title, "hfActiveDiv", "divTableInformacjeOProjekcie");
            // The dates are sent with the "Date" command, which builds the budget tables from the
            // project period.
            b.Post("txtAdd", b.Field("1.6 Okres realizacji projektu: od"), "01.02.2025", b.Field("do"), "30.11.2026", "txtAddMod", "Date");
            b.Post("hfActiveDiv", "hfActiveDiv", "divTableSzczegolowyBudzetProjektu");
            // The "AllRows" command is sent after the detailed budget tab is made active.
            b.Post("txtAdd", "txtAddMod", "AllRows");
            // The first field names of the first task and the first cost row; the cost indexes
            // below pick its name, unit, and quantity and unit price for each of the two periods.
            string[] task = b.Names("zadanie")[0], cost = b.Names("koszt")[0];
            b.Post("txtAdd", task[0], "Szkolenia zawodowe", cost[0], "Trener", cost[1], "godzina", cost[4], "10", cost[5], "150.00",
                cost[6], "5", cost[7], "200.00", "txtAddMod", "WyliczanieBudzetu");
            return b;
        }

        internal static string PdfText(byte[] pdf)
        {
            // The "%PDF" header is checked first, so no temporary file is written for a body that
            // is not a PDF.
            Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, pdf);
            try
            {
                // The "-" argument makes pdftotext write the text to standard output instead of to
                // a file.
                ProcessStartInfo psi = new ProcessStartInfo("pdftotext", "\"" + file + "\" -") { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
                using (Process p = Process.Start(psi))
                {
                    // Standard output is read to its end before WaitForExit, so a long text cannot
                    // fill the pipe and leave both processes waiting.
                    string text = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    return text;
                }
            }
            finally
            {
                // The temporary file is deleted even when pdftotext cannot be started or fails.
                File.Delete(file);
            }
        }
    }
}
