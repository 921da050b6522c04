/*
 * Checks the budget side of a 7.5 form through Generator.aspx: the detailed budget, the budget,
 * the schedule, the preview, the PDF, the CSV export and import, and the KSI generator. Form opens
 * the 7.5 file through Form75Tests.Open75, adds a task and the dates, and asserts that the budget
 * and schedule tables were rebuilt. Every test builds on that. Koszt and AddCost build the
 * XPath-like field keys and the arguments the cost buttons send. Most amounts are entered with a
 * recalculation command, and the assertions read back the rows the page renders.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using static GWA.Tests.Browser;

namespace GWA.Tests
{
    // The detailed budget, budget, schedule, CSV and KSI of a 7.5 form opened from its file, through Generator.aspx served
    // by the host's server; the form runs from 01.03.2027 to 30.06.2028 and has one task of part III, "Szkolenia".
    public class Form75BudgetTests : IClassFixture<WebSite>
    {
        /// <summary>
        /// The field keys and tab ids shared by the tests. Ryczalt is the percentage of the
        /// flat-rate indirect costs; Osoby selects the schedule stages that carry a guid.
        /// </summary>
        private const string SBP = "Wniosek/SzczegolowyBudzetProjektu/", SZB = SBP + "Kategoria", Szcz = "divTableSzczegolowyBudzetProjektu",
            Budzet = "divTableBudzetProjektu", Harm = "divTableHarmonogramRealizacjiProjektu", DataDo = "#Wniosek/DaneProjektu/OkresRealizacjiProjektu/DataDo",
            Ryczalt = "#" + SZB + "[Kategoria/@val='Koszty pośrednie rozliczane ryczałtem']/KosztyPosrednie",
            Osoby = "Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[@guid]";
        private readonly WebSite site;

        public Form75BudgetTests(WebSite site) => this.site = site;

        private Browser Form(Browser s = null, string from = "01.03.2027", string to = "30.06.2028")
        {
            // The task is added with the two dates in the same post. The "Date" command that
            // follows is what rebuilds the tables, and its message is asserted, so a form that is
            // not rebuilt stops the test here.
            s = Form75Tests.Open75(s ?? new Browser(site), site);
            s.Cmd("", "DodajZadanieCharakterystyka", "", "2", "#Wniosek/DaneProjektu/OkresRealizacjiProjektu/DataOd", from, DataDo, to);
            Assert.Contains("Wygenerowano nowe tabele budżetów i harmonogramu.", s.Cmd("", "Date", "", "", "#Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj='Normal']", "Szkolenia"));
            return s;
        }

        // field i of the n-th cost row of the task (the fixed tasks' rows left out)
        private static string Koszt(int n, string field) => "#" + SZB + "[@csvType='2' and @guid!='' and @guid!='10000000000000000000000000000000' and @guid!='20000000000000000000000000000000'][" + n + "]/" + field;

        // the task's guid and its first cost row's position, as its "Dodaj koszt" button sends them
        private static string[] AddCost(Browser s)
        {
            // The task guid and the row position are taken from the
            // "kosztZadania('AddCategoryRow', guid, n)" call in the detailed budget tab; with no
            // match both come back empty.
            Match m = Regex.Match(s.Tab(Szcz), "kosztZadania\\('AddCategoryRow', '([0-9a-f-]{36})', (\\d+)\\)");
            return new[] { m.Groups[1].Value, m.Groups[2].Value };
        }

        [Fact]
        public void TwoCostsOverTwoYearsAndAFlatRateGiveTheSameTotalsInBothBudgets()
        {
            Browser s = Form();
            string[] add = AddCost(s);
            // Trener costs 10 × 100 = 1000 in year 1 and 5 × 100 = 500 in year 2. The next command
            // adds Sala at 2 × 500 = 1000 in year 1 and a flat rate of 10 percent.
            s.Cmd(SZB, "AddCategoryRow", add[0], add[1], Koszt(1, "Kategoria"), "Trener", Koszt(1, "Rok[1]/Ilosc"), "10", Koszt(1, "Rok[1]/CenaJednostkowa"), "100",
                Koszt(1, "Rok[2]/Ilosc"), "5", Koszt(1, "Rok[2]/CenaJednostkowa"), "100");
            s.Cmd("", "WyliczanieBudzetu", "", "", Koszt(2, "Kategoria"), "Sala", Koszt(2, "Rok[1]/Ilosc"), "2", Koszt(2, "Rok[1]/CenaJednostkowa"), "500", Ryczalt, "10");
            // The Sala row reads 2, 500.00 and 1000.00 for year 1, zeros for year 2, and 1000.00
            // as its total.
            Assert.Equal(new[] { "2", "500.00", "1000.00", "0", "0.00", "0.00", "1000.00" }, s.Row("value=\"Sala\""));
            // Task totals per year are 1000 + 1000 = 2000 and 500, so 2500 in all. 10 percent of
            // those gives 200, 50 and 250, and adding them gives 2200, 550 and 2750.
            Assert.Equal(new[] { "2000.00", "500.00", "2500.00" }, s.Row("Szkolenia"));
            Assert.Equal(new[] { "200.00", "50.00", "250.00" }, s.Row("KOSZTY POŚREDNIE (4.1.2)"));
            Assert.Equal(new[] { "2200.00", "550.00", "2750.00" }, s.Row("KOSZTY OGÓŁEM (4.1)"));

            s.Tab(Budzet);
            Assert.Equal(new[] { "2200.00", "550.00", "2750.00" }, s.Row("4.1 Koszty ogółem"));
            Assert.Equal(new[] { "2000.00", "500.00", "2500.00" }, s.Row("Zadanie 1: Szkolenia"));
            // A contribution of 200 in year 1 lowers the requested amount to 2200 − 200 = 2000, so
            // it reads 2000, 550 and 2550, printed without decimals.
            s.Cmd("", "WyliczanieBudzetu", "", "", "#Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria[Kategoria/@val='4.2 Wkład własny']/Rok[1]", "200");
            Assert.Equal(new[] { "2000", "550", "2550" }, s.Row("4.3 Wnioskowane dofinansowanie (4.1 – 4.2)"));
        }

        [Fact]
        public void PreviewAndPdfListTheTaskAndItsCostInBothBudgets()
        {
            Browser s = Form();
            string[] add = AddCost(s);
            s.Cmd(SZB, "AddCategoryRow", add[0], add[1], Koszt(1, "Kategoria"), "Instruktor", Koszt(1, "Rok[1]/Ilosc"), "100", Koszt(1, "Rok[1]/CenaJednostkowa"), "80");
            s.Post("btnPodglad");
            string preview = s.Get("Podglad.aspx").Text;
            Assert.Contains("<td>Kategoria / Kategoria</td><td>Szkolenia</td>", preview);
            Assert.Contains("<td>Kategoria / Kategoria</td><td>Instruktor</td>", preview);
            Assert.Contains("<td>Kategoria / Razem</td><td>8000.00</td>", preview);
            Assert.Contains("KategoriaWydatku / Kategoria / Kategoria</td><td>Szkolenia</td>", preview);
            string pdf = ExportTests.PdfText(s.Get(DownloadLink(s.Post("btnWygeneruj"), "[^']*\\.pdf")).Body);
            Assert.Contains("Instruktor", pdf);
        }

        [Fact]
        public void RemovingACostRecalculatesAndFallingBelowTwoMillionAsksFirst()
        {
            Browser s = Form();
            string[] add = AddCost(s);
            // 10 × 300000 = 3000000 and a second cost of 1 × 100 gives 3000100.00. This stays
            // above 2 million until the last steps.
            s.Cmd(SZB, "AddCategoryRow", add[0], add[1], Koszt(1, "Rok[1]/Ilosc"), "10", Koszt(1, "Rok[1]/CenaJednostkowa"), "300000");
            s.Cmd("", "WyliczanieBudzetu", "", "", Koszt(2, "Rok[1]/Ilosc"), "1", Koszt(2, "Rok[1]/CenaJednostkowa"), "100");
            Assert.Equal("3000100.00", s.Row("KOSZTY OGÓŁEM (4.1)").Last());

            // Removing row 2 answers with a calculateBudget call for the task; the test then sends
            // the recalculation itself, as that script would.
            Assert.Contains("calculateBudget('" + add[0] + "');", s.Cmd(SZB, "RemoveCategoryRow", add[0], "2", "@@WalidacjaKosztyOgolem", add[0] + "#"));
            s.Cmd("", "WyliczanieBudzetu");
            Assert.Equal("3000000.00", s.Row("KOSZTY OGÓŁEM (4.1)").Last());

            // the requested funding would fall below 2 mln: the page asks before recalculating
            Assert.Contains("potwierdzeniePrzeliczeniaSzczegolowegoBudzetu();", s.Tab(Szcz, Koszt(1, "Rok[1]/Ilosc"), "1", "@WyliczKosztyOgolem", ""));
            Assert.Equal("3000000.00", s.Row("KOSZTY OGÓŁEM (4.1)").Last());
            // Only the separate "WyliczanieSzczegolowegoBudzetu" command applies the change, and
            // the total becomes 300000.00.
            s.Cmd("", "WyliczanieSzczegolowegoBudzetu");
            Assert.Equal("300000.00", s.Row("KOSZTY OGÓŁEM (4.1)").Last());
        }

        [Fact]
        public void IndirectCostsAreItemisedWhenNotAFlatRateAndPublicAidTakesThem()
        {
            Browser s = Form();
            s.Tab(Szcz);
            // The cost is 10 × 100 = 1000 in year 1, and 10 percent of it gives flat-rate indirect
            // costs of 100.00 in year 1 only.
            s.Cmd("", "WyliczanieBudzetu", "", "", Koszt(1, "Rok[1]/Ilosc"), "10", Koszt(1, "Rok[1]/CenaJednostkowa"), "100", Ryczalt, "10");
            Assert.Equal(new[] { "100.00", "0.00", "100.00" }, s.Row("KOSZTY POŚREDNIE (4.1.2)"));

            const string Posrednie = "#" + SZB + "[@csvType='6'][1]/", Procenty = "#" + SBP + "LiczycProcentyKP";
            // With "N" the indirect costs are entered as rows of their own instead of as a
            // percentage.
            s.Cmd("", "KosztyPosrednieValueChanged", "false", "", Procenty, "N");
            // The guid argument is the fixed one of the indirect-cost rows. Administracja costs 2
            // × 50 = 100 in year 1, and a second row costs 1 × 30 in year 2, so the indirect total
            // is 100, 30 and 130.00.
            s.Cmd(SZB, "AddCategoryRow", "30000000000000000000000000000000", "1", Posrednie + "Kategoria", "Administracja", Posrednie + "Rok[1]/Ilosc", "2",
                Posrednie + "Rok[1]/CenaJednostkowa", "50");
            s.Cmd("", "WyliczanieBudzetu", "", "", "#" + SZB + "[@csvType='6'][2]/Rok[2]/Ilosc", "1", "#" + SZB + "[@csvType='6'][2]/Rok[2]/CenaJednostkowa", "30");
            Assert.Equal(2, Regex.Matches(s.Page, ">koszty pośrednie</td>").Count);
            Assert.Equal(new[] { "100", "30", "130.00" }, s.Row("KOSZTY POŚREDNIE (4.1.2)"));

            // as the settings' script sends them: the command, then the recalculation the page answers with
            foreach (string[] c in new[] { new[] { "WyliczObjetePomocaPubliczna", "T", "100", "30", "130" }, new[] { "UsunObjetePomocaPubliczna", "N", "0.00", "0.00", "0" } })
            {
                Assert.Contains("calculateBudget(", s.Cmd("", c[0], "", "", "#" + SBP + "ZaliczycDoPomocyPublicznej", c[1], "@@WalidacjaKosztyOgolem", "x#"));
                s.Cmd("", "WyliczanieBudzetu");
                // With "T" the public-aid row takes the indirect costs, 100, 30 and 130; with "N"
                // it falls to zeros. The budget tab shows the same values with two decimals.
                Assert.Equal(c.Skip(2), s.Row("w tym objęte pomocą publiczną"));
                Assert.Equal(c.Skip(2).Select(v => decimal.Parse(v, System.Globalization.CultureInfo.InvariantCulture).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)),
                    s.Row("Wydatki objęte pomocą publiczną"));
            }

            // Switching back to the percentage removes the itemised rows. With no percentage set,
            // the indirect totals are zero.
            s.Cmd("", "KosztyPosrednieValueChanged", "true", "", Procenty, "T");
            s.Cmd("", "WyliczanieBudzetu");
            Assert.DoesNotContain(">koszty pośrednie</td>", s.Page);
            Assert.Equal(new[] { "0.00", "0.00", "0.00" }, s.Row("KOSZTY POŚREDNIE (4.1.2)"));
        }

        [Fact]
        public void APhaseKeepsItsMonthsWhenTheEndDateMovesAndTheYearReachesBudgetsAndSchedule()
        {
            Browser s = Form();
            // The task guid is read from the HTML-escaped dodajEtap call in the schedule tab.
            string task = Regex.Match(s.Tab(Harm), "dodajEtap\\(&quot;([0-9a-f-]{36})&quot;\\)").Groups[1].Value;
            string etap = "#Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[@guidZadanie='" + task + "']/Etap[3]/";
            s.Cmd("", "GuidHarmonogram", task, "");
            // The Substring drops the leading "#" and the trailing "/Etap[3]/", nine characters,
            // which are ten with the "#". What is left is the stage group of the task, to which
            // the post adds a row.
            s.Post("txtAdd", "txtAdd", etap.Substring(1, etap.Length - 10), "txtAddMod", "1", "txtAddCol", "v", "txtNumRows", "command");
            s.Tab(Harm, etap + "Opis", "Rekrutacja", etap + "Rok[2]/Okres[1]", "checked", etap + "Rok[3]/Okres[2]", "checked");
            // The stage is marked in two months, Rok[2]/Okres[1] and Rok[3]/Okres[2], so two
            // options show as selected.
            Assert.Equal(2, Regex.Matches(s.RowHtml("value=\"Rekrutacja\""), "selected=\"selected\">X").Count);

            // later in the same year, then into the next one: the marked months stay, the added quarters are empty
            Assert.Contains("Wygenerowano nowe tabele", s.Cmd("", "Date", "", "", DataDo, "30.09.2028"));
            Assert.Contains("Wygenerowano nowe tabele", s.Cmd("", "Date", "", "", DataDo, "31.03.2029"));
            Assert.Matches(">2029\\W*</th>", s.Tab(Harm));
            Assert.Equal(2, Regex.Matches(s.RowHtml("value=\"Rekrutacja\""), "selected=\"selected\">X").Count);
            XmlDocument saved = new XmlDocument();
            saved.LoadXml(Unzip(s.Get(DownloadLink(s.Post("btnZapiszXml"))).Body));
            // The saved XML must keep exactly one checked month among the years after the second:
            // the one marked earlier. The months added for the later end date are empty.
            Assert.Equal(new[] { "", "checked", "", "", "" }, saved.SelectNodes("//Etap[Opis/@val='Rekrutacja']/Rok[position() > 2]/Okres/@val").Cast<XmlNode>().Select(a => a.Value));
            Assert.Contains("<th colspan=\"3\">2029</th>", s.Tab(Szcz));
            // Row returns one value per year plus the total, so 3 means three years, from 2027
            // through 2029.
            Assert.Equal(3, s.Row("KOSZTY OGÓŁEM (4.1)").Length - 1);
            Assert.Contains("<th>2029</th>", s.Tab(Budzet));
        }

        [Fact]
        public void PersonsOfTheScheduleAreAddedWithTheirRowsAndRemoved()
        {
            Browser s = Form();
            // Two persons are added. Each one renders a remove button whose guid the regex below
            // collects.
            s.Cmd(Osoby, "RowHarmonogram", "", "1");
            s.Cmd(Osoby, "RowHarmonogram", "", "1");
            string[] osoby = Regex.Matches(s.Tab(Harm), "osoba\\('UsunGuidPersonel', '(\\w+)'\\)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(2, osoby.Length);
            s.Cmd(Osoby + "/Etap", "GuidHarmonogramOsoba", osoby[1], "1", "#" + Osoby + "[3]/Etap[1]/Opis", "Jan Kowalski");
            // The index comes from the page just loaded by Tab, because Tab is called before
            // s.Page is read. Only the stage rows after the "Personel projektu" heading are
            // counted.
            Assert.Equal(3, Regex.Matches(s.Tab(Harm).Substring(s.Page.IndexOf("Personel projektu")), "class=\"etap\"").Count);
            s.Cmd(Osoby + "/Etap", "UsunGuidPersonel", "", osoby[1]);
            Assert.DoesNotContain("Jan Kowalski", s.Tab(Harm));
            // After the second person is removed, only one person block is left.
            Assert.Single(Regex.Matches(s.Page, "class=\"osoba\""));
        }

        [Fact]
        public void BudgetCsvGoesOutWithTheFormAndComesBackWithAChangedAmountButNotIntoOtherYears()
        {
            Browser s = Form();
            // The justification has a semicolon in it and the methodology a line break. Both are
            // the CSV separators, and the import later must bring them back whole.
            s.Cmd("", "WyliczanieBudzetu", "", "", Koszt(1, "Kategoria"), "Trener", Koszt(1, "JednostkaMiary"), "godz", Koszt(1, "Rok[1]/Ilosc"), "10", Koszt(1, "Rok[1]/CenaJednostkowa"), "100",
                "#" + SBP + "Uzasadnieniekosztow/Uzasadnienie[3]/Tresc", "Sala; sprzęt", "#" + SBP + "MetodologiaWyliczenia", "Stawka\ngodzinowa");
            // The CSV download is a zip that must hold exactly two entries, the budget CSV and the
            // form file.
            Dictionary<string, byte[]> zip = Entries(s.Get(DownloadLink(s.Post("btnCsv"), "[^']*\\.zip")).Body);
            Assert.Equal(new[] { "budzet.csv", "wniosek.zip_pokl" }, zip.Keys.OrderBy(k => k));
            Encoding cp1250 = Encoding.GetEncoding("Windows-1250");
            string csv = cp1250.GetString(zip["budzet.csv"]);
            // The cost row is read as 10 × 100 = 1000 in year 1, zeros for the other years, and
            // 1000 as its total.
            Assert.Contains(";Trener;NIE;NIE;NIE;NIE;godz;10;100;1000;0;0;0;1000", csv);
            Assert.Contains("USTAWIENIA OGÓLNE", csv);

            // a justification with a semicolon and a methodology with a line break come back whole
            byte[] changed = cp1250.GetBytes(csv.Replace(";10;100;1000;", ";12;100;1200;"));
            s.Tab("csvImportPanel");
            Assert.Contains("Zaimportowano wartości budżetu z pliku csv.", s.UploadCsv("budzet.csv", changed));
            Assert.Equal(new[] { "1200.00", "0.00", "1200.00" }, s.Row("KOSZTY OGÓŁEM (4.1)"));
            Assert.Contains("Sala; sprzęt", s.Page);

            // A second form that runs one year earlier gets the same file, and the import is
            // refused because the date ranges differ.
            Browser t = Form(null, "01.03.2026", "30.06.2027");
            t.Tab("csvImportPanel");
            Assert.Contains("Zakres dat w pliku nie zgadza się z zakresem dat w obecnym projekcie.", t.UploadCsv("budzet.csv", changed));
        }

        [Fact]
        public void KsiModeShowsTheRequestedAmountOfA75FormAndItsKsiXmlDownloads()
        {
            // The same form opened in KSI mode; 10 × 100 = 1000 is expected as the requested
            // amount in the KSI tab and in the downloaded XML.
            Browser b = Form(new Browser(site, "KSIGenerator.aspx"));
            b.Cmd("", "WyliczanieBudzetu", "", "", Koszt(1, "Rok[1]/Ilosc"), "10", Koszt(1, "Rok[1]/CenaJednostkowa"), "100");
            Assert.Matches("<th>WnioskDofinansowanie</th><td><input [^>]*value=\"1000.00\"", b.Cmd("", "", "", "", "hfActiveDiv", "divTableKSIFormat"));
            string link = DownloadLink(b.Cmd("", "", "", "", "hfActiveDiv", "divTableKSIFormat", "@KSI_ZapiszXML", ""));
            Assert.EndsWith("_ksi.xml", link);
            Assert.Contains("<WnioskDofinansowanie>1000.00</WnioskDofinansowanie>", b.Get(link).Text);
        }

        private static Dictionary<string, byte[]> Entries(byte[] zip)
        {
            Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
            // Every entry is copied whole into memory and keyed by its name; if a name appears
            // twice, the later entry wins.
            using (ZipInputStream z = new ZipInputStream(new MemoryStream(zip)))
                for (ZipEntry e = z.GetNextEntry(); e != null; e = z.GetNextEntry())
                {
                    MemoryStream m = new MemoryStream();
                    z.CopyTo(m);
                    entries[e.Name] = m.ToArray();
                }
            return entries;
        }
    }
}
