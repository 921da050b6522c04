/*
 * Runs the KSI mode of the form through the hosted site, one Browser and so one session per form.
 * Filled opens KSIGenerator.aspx and posts project, beneficiary and budget data as txtAdd
 * commands. KsiCommand then sends further commands with hfActiveDiv set to the KSI tab. Each post
 * sends the hidden fields of the browser's last Page, so the calls must run in order on the same
 * Browser. Assertions read the returned page, hidden fields, and the XML or zip fetched from the
 * page's download link.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static GWA.Tests.Browser;

namespace GWA.Tests
{
    // KSI mode (KSIGenerator.aspx) through the pages served by the host's server; a Browser is one cookie jar.
    public class KsiTests : IClassFixture<WebSite>
    {
        /// <summary>
        /// The keys are built by string concatenation, e.g. D is "#Wniosek/DaneProjektu/", and
        /// Command posts them unchanged as field names.
        /// </summary>
        private const string W = "#Wniosek/", D = W + "DaneProjektu/", B = W + "Beneficjent/", K = W + "KSIInfo/Wniosek/";
        /// <summary>
        /// The KSI tab's div id: sent as hfActiveDiv by KsiCommand, and expected back in
        /// hfActiveDiv after a KSI check.
        /// </summary>
        private const string Ksi = "divTableKSIFormat";
        private readonly WebSite site;

        public KsiTests(WebSite site) => this.site = site;

        [Fact]
        public void KsiGeneratorOpensTheEditorWithTheKsiTabAndItsHelpPdf()
        {
            // Starting from KSIGenerator.aspx rather than the default Generator.aspx is what puts
            // this session in KSI mode.
            Browser b = new Browser(site, "KSIGenerator.aspx");
            Assert.Contains("value=\"Część KSI\"", b.Page);
            Assert.Contains("class=\"wersja\">4.3<", b.Page);
            // An empty mod with the KSI tab active only renders the tab.
            Assert.Contains("<h3>Część KSI wniosku</h3>", KsiCommand(b, ""));

            byte[] pdf = b.Get("Pages/KSIPomoc.aspx").Body;
            // The help page must serve the PDF byte for byte as it sits under Wnioski/4.3 in the
            // built application folder.
            Assert.Equal(File.ReadAllBytes(Path.Combine(site.App, "Wnioski", "4.3", "KSIPomoc.pdf")), pdf);
            Assert.StartsWith("%PDF-", Encoding.ASCII.GetString(pdf, 0, 5));
            Assert.Equal("application/pdf", b.Last.Headers["Content-Type"]);

            // A new Browser is a new session on Generator.aspx, where the KSI button must not
            // appear.
            Assert.DoesNotContain("Część KSI", new Browser(site).Page);
        }

        [Fact]
        public void KsiTabShowsTheFormConvertedWithTheDictionaries()
        {
            string page = KsiCommand(Filled(), "");
            // Label/value pairs, read two at a time by the loop below.
            string[] v = { "Numer wniosku: priorytet", "POKL.06.01.01", "Lokalny identyfikator wniosku", "POKL.06.01.01--/",
                "OsPriorytetowa", "POKL.06.00.00", "Dzialanie", "POKL.06.01.00", "TytulProjektu", "Aktywni w Łodzi",
                "DataRozpRealizacji", "01.02.2027", "WartoscOgolem", "1500.00", "ProcentDofinansowania", "100.00", "NIP", "725-18-01-126",
                "KodKraju", "PL", "Nazwa", "Fundacja", "Miejscowosc", "Łódź", "KodPocztowy", "90-001" };
            // For example, i = 2 requires the header cell "Lokalny identyfikator wniosku" followed
            // by an input whose value is "POKL.06.01.01--/". Regex.Escape keeps the dots literal.
            for (int i = 0; i < v.Length; i += 2)
                Assert.Matches("<th>" + Regex.Escape(v[i]) + "</th><td><input [^>]*value=\"" + Regex.Escape(v[i + 1]) + "\"", page);
            // Dictionary fields show the code in the input and the dictionary name as text after
            // it.
            Assert.Matches("<th>Instytucja</th><td><input [^>]*value=\"10.01\"[^>]*/> Wojewódzki Urząd Pracy w Łodzi</td>", page);
            Assert.Matches("value=\"10\" size=\"4\"[^>]*/> łódzkie</td>", page);
        }

        [Fact]
        public void KsiCheckListsTheMissingKsiFieldsOnceAndTheMainCheckDoesNot()
        {
            // A conversion in another session runs first. The count of exactly one below must hold
            // despite it.
            KsiCommand(Filled(), "");
            Browser b = Filled();
            KsiCommand(b, "");
            // The tab is rendered, then validated, in the same session, and each missing field
            // must still be reported only once.
            string page = KsiCommand(b, "", "@KSI_Validate", "");
            Assert.Equal(1, Regex.Matches(page, "Data przyjęcia wniosku musi mieć postać dd.mm.rrrr").Count);
            Assert.Contains("Wybierz województwo numeru wniosku", page);
            Assert.DoesNotContain("Instytucji podanej na stronie tytułowej nie ma w słowniku", page);
            Assert.Equal(Ksi, b.Hidden("hfActiveDiv"));
            // hfBladObjekt names the field of the first error, here the region select. HelpLink
            // lets that label carry its help link.
            Assert.Matches("Numer wniosku: województwo" + HelpLink + "</th><td><select name=\"" + Regex.Escape(b.Hidden("hfBladObjekt")) + "\"", page);

            // btnSprawdz is the main check: it adds no "KSI:" messages and sets hfBladObjekt to
            // "OK".
            page = b.Post("btnSprawdz");
            Assert.DoesNotContain("KSI:", page);
            Assert.Equal("OK", b.Hidden("hfBladObjekt"));
        }

        [Fact]
        public void KsiXmlDownloadsWithTheLocalSystemIdAndTheConvertedData()
        {
            Browser b = Filled();
            KsiCommand(b, "");
            // The fields missing in the check test are supplied with the save command. Their
            // values reappear in the XML, e.g. LokalnyIdWniosku POKL.06.01.01-10-001/27.
            string page = KsiCommand(b, "", "@KSI_ZapiszXML", "", b.Field("Numer wniosku: województwo"), "10",
                b.Field("Data przyjęcia wniosku"), "15.01.2027", K + "Naglowek/NumerWniosku/Kod", "001", K + "Naglowek/NumerWniosku/Rok", "27");
            Assert.DoesNotContain("class=\"bledy\"", page);
            string link = DownloadLink(page);
            // The file name is the title with spaces replaced by underscores, followed by digits
            // and "_ksi.xml".
            Assert.Matches(@"^Aktywni_w_Lodzi_[\d_]+_ksi\.xml$", link);
            string xml = b.Get(link).Text;
            Assert.Matches("^<\\?xml version=\"1.0\" encoding=\"utf-8\" \\?><Dokumenty xmlns:xsi=\"[^\"]+\" idSystemuLokalnego=\"GWA\" dataUtworzenia=\"\\d{4}-\\d\\d-\\d\\dT00:00:00\"><Wniosek><Naglowek>", xml);
            foreach (string e in new[] { "<Region>10</Region><Kod>001</Kod><Rok>27</Rok><Priorytet>POKL.06.01.01</Priorytet>",
                "<LokalnyIdWniosku>POKL.06.01.01-10-001/27</LokalnyIdWniosku><IdInstytucji>10.01</IdInstytucji><DataPrzyjecia>2027-01-15</DataPrzyjecia>",
                "<Poddzialanie>POKL.06.01.01</Poddzialanie>", "<DataZakonRealizacji>2027-11-30</DataZakonRealizacji>",
                "<Miejsce><Wojewodztwo>10</Wojewodztwo></Miejsce>", "<NrDomu>1</NrDomu><Miejscowosc>Łódź</Miejscowosc><KodPocztowy>90-001</KodPocztowy></Adres>" })
                Assert.Contains(e, xml);
            // The saved XML must contain no val= attributes and no TypProjektu element.
            Assert.DoesNotContain("val=", xml);
            Assert.DoesNotContain("TypProjektu", xml);

            // the whole form with the KSI part keeps KSIInfo; the ordinary save leaves it out
            Assert.Contains("<KSIInfo visible=\"N\" only=\"N\">", Unzip(b.Get(DownloadLink(KsiCommand(b, "", "@KSI_ZapiszWszystko", ""))).Body));
            Assert.DoesNotContain("<KSIInfo", Unzip(b.Get(DownloadLink(b.Post("btnZapiszXml"))).Body));
        }

        [Fact]
        public void ConversionFollowsTheFormsChoices()
        {
            // whole country, no sub-action, NIP given abroad, an institution missing from the KSI dictionary
            Browser b = Filled(D + "CalyKraj", "T", D + "Poddzialanie", "", B + "PolskiNip", "N", D + "Instytucja", "Urząd Gminy");
            string page = KsiCommand(b, "");
            // The missing institution is flagged on the tab itself. With CalyKraj T, no places
            // section is shown.
            Assert.Contains("brak instytucji „Urząd Gminy” w słowniku KSI", page);
            Assert.DoesNotContain("<h4>Miejsca realizacji projektu</h4>", page);
            // The country code is posted with the validate command, so only the institution
            // message remains.
            page = KsiCommand(b, "", "@KSI_Validate", "", b.Field("KodKraju (kraj nadania NIP)"), "DE");
            Assert.Contains("Instytucji podanej na stronie tytułowej nie ma w słowniku instytucji KSI", page);
            Assert.DoesNotContain("Wpisz kod kraju", page);

            // The XML is still produced: its IdInstytucji is empty, and without a sub-action the
            // conversion writes Dzialanie.
            string xml = b.Get(DownloadLink(KsiCommand(b, "", "@KSI_ZapiszXML", ""))).Text;
            Assert.Contains("<Dzialanie>POKL.06.01.00</Dzialanie><TytulProjektu>", xml);
            Assert.Contains("<MiejscaRealProjektu><CalyKraj>T</CalyKraj></MiejscaRealProjektu>", xml);
            Assert.Contains("<KodKraju>DE</KodKraju>", xml);
            Assert.Contains("<IdInstytucji></IdInstytucji>", xml);
        }

        // A KSI-mode form with the project and beneficiary data and one cost; extra XPath/value pairs override.
        private Browser Filled(params string[] extra)
        {
            Browser b = new Browser(site, "KSIGenerator.aspx");
            // Each pair posts one form field under an XPath-like name, with a title, institution,
            // priority, action, region, dates and beneficiary data.
            b.Command("Date", new[] { D + "TytulProjektu", "Aktywni w Łodzi", D + "Instytucja", "Wojewódzki Urząd Pracy w Łodzi",
                D + "NumerINazwaPriorytetu", "VI Rynek pracy otwarty dla wszystkich",
                D + "NumerINazwaDzialania", "6.1 Poprawa dostępu do zatrudnienia oraz wspieranie aktywności zawodowej w regionie",
                D + "Poddzialanie", "6.1.1 Wsparcie osób pozostających bez zatrudnienia na regionalnym rynku pracy",
                D + "Miejsce[@break='0']/Wojewodztwo", "łódzkie", D + "OkresRealizacjiProjektu/DataOd", "01.02.2027",
                D + "OkresRealizacjiProjektu/DataDo", "30.11.2027", B + "NazwaProjektodawcy", "Fundacja", B + "Nip", "725-18-01-126",
                B + "Adres/Miejscowosc", "Łódź", B + "Adres/NrDomu", "1", B + "KodPocztowy", "90-001",
                W + "KlasyfikacjaProjektu/CelProjektu", "Aktywizacja" }.Concat(extra).ToArray());
            b.Command("AllRows");
            // The shared prefix of the cost row's fields: unit, quantity and unit price.
            const string Cost = "##Wniosek/SzczegolowyBudzetProjektu/Kategoria[@break='0' and @csvType='2']/";
            b.Command("WyliczanieBudzetu", W + "SzczegolowyBudzetProjektu/Kategoria[@break='0' and Kategoria/@desc='Zadanie']/Kategoria", "Szkolenia",
                Cost + "Kategoria", "Trener", Cost + "JednostkaMiary", "godz.", Cost + "Rok/Ilosc", "10", Cost + "Rok/CenaJednostkowa", "150");
            // The returned Browser's Page is the page answered to the budget command, whose hidden
            // fields the caller's next post sends.
            return b;
        }

        // What the "Część KSI" button and the KSI tab's buttons send: a command with the KSI tab active.
        private static string KsiCommand(Browser b, string mod, params string[] fields) => b.Command(mod, new[] { "hfActiveDiv", Ksi }.Concat(fields).ToArray());

        // the field's label may carry the context help link
        private const string HelpLink = "(?: <a class=\"pomoc\"[^>]*>\\?</a>)?";
    }
}
