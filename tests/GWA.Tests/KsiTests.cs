using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using Dict = System.Collections.Generic.Dictionary<string, string>;

namespace GWA.Tests
{
    // KSI mode (KSIGenerator.aspx) through the pages served by the host's server; a Browser is one cookie jar.
    public class KsiTests : IClassFixture<KsiTests.Site>
    {
        private const string W = "#Wniosek/", D = W + "DaneProjektu/", B = W + "Beneficjent/", K = W + "KSIInfo/Wniosek/";
        private const string Ksi = "divTableKSIFormat";
        private readonly Site site;

        public KsiTests(Site site) => this.site = site;

        [Fact]
        public void KsiGeneratorOpensTheEditorWithTheKsiTabAndItsHelpPdf()
        {
            Browser b = new Browser(site, "KSIGenerator.aspx");
            Assert.Contains("value=\"Część KSI\"", b.Page);
            Assert.Contains("class=\"wersja\">4.3<", b.Page);
            Assert.Contains("<h3>Część KSI wniosku</h3>", b.KsiCommand(""));

            byte[] pdf = b.Get("Pages/KSIPomoc.aspx");
            Assert.Equal(File.ReadAllBytes(Path.Combine(site.App, "Wnioski", "4.3", "KSIPomoc.pdf")), pdf);
            Assert.StartsWith("%PDF-", Encoding.ASCII.GetString(pdf, 0, 5));
            Assert.Equal("application/pdf", b.LastType);

            Assert.DoesNotContain("Część KSI", new Browser(site, "Generator.aspx").Page);
        }

        [Fact]
        public void KsiTabShowsTheFormConvertedWithTheDictionaries()
        {
            string page = Filled().KsiCommand("");
            string[] v = { "Numer wniosku: priorytet", "POKL.06.01.01", "Lokalny identyfikator wniosku", "POKL.06.01.01--/",
                "OsPriorytetowa", "POKL.06.00.00", "Dzialanie", "POKL.06.01.00", "TytulProjektu", "Aktywni w Łodzi",
                "DataRozpRealizacji", "01.02.2027", "WartoscOgolem", "1500.00", "ProcentDofinansowania", "100.00", "NIP", "725-18-01-126",
                "KodKraju", "PL", "Nazwa", "Fundacja", "Miejscowosc", "Łódź", "KodPocztowy", "90-001" };
            for (int i = 0; i < v.Length; i += 2)
                Assert.Matches("<th>" + Regex.Escape(v[i]) + "</th><td><input [^>]*value=\"" + Regex.Escape(v[i + 1]) + "\"", page);
            Assert.Matches("<th>Instytucja</th><td><input [^>]*value=\"10.01\"[^>]*/> Wojewódzki Urząd Pracy w Łodzi</td>", page);
            Assert.Matches("value=\"10\" size=\"4\"[^>]*/> łódzkie</td>", page);
        }

        [Fact]
        public void KsiCheckListsTheMissingKsiFieldsOnceAndTheMainCheckDoesNot()
        {
            Filled().KsiCommand("");
            Browser b = Filled();
            b.KsiCommand("");
            string page = b.KsiCommand("", "@KSI_Validate", "");
            Assert.Equal(1, Regex.Matches(page, "Data przyjęcia wniosku musi mieć postać dd.mm.rrrr").Count);
            Assert.Contains("Wybierz województwo numeru wniosku", page);
            Assert.DoesNotContain("Instytucji podanej na stronie tytułowej nie ma w słowniku", page);
            Assert.Equal(Ksi, b.Hidden("hfActiveDiv"));
            Assert.Matches("Numer wniosku: województwo" + HelpLink + "</th><td><select name=\"" + Regex.Escape(b.Hidden("hfBladObjekt")) + "\"", page);

            page = b.Event("btnSprawdz");
            Assert.DoesNotContain("KSI:", page);
            Assert.Equal("OK", b.Hidden("hfBladObjekt"));
        }

        [Fact]
        public void KsiXmlDownloadsWithTheLocalSystemIdAndTheConvertedData()
        {
            Browser b = Filled();
            b.KsiCommand("");
            string page = b.KsiCommand("", "@KSI_ZapiszXML", "", Field(b.Page, "Numer wniosku: województwo"), "10",
                Field(b.Page, "Data przyjęcia wniosku"), "15.01.2027", K + "Naglowek/NumerWniosku/Kod", "001", K + "Naglowek/NumerWniosku/Rok", "27");
            Assert.DoesNotContain("class=\"bledy\"", page);
            string link = Link(page);
            Assert.Matches(@"^Aktywni_w_Lodzi_[\d_]+_ksi\.xml$", link);
            string xml = Encoding.UTF8.GetString(b.Get(link));
            Assert.Matches("^<\\?xml version=\"1.0\" encoding=\"utf-8\" \\?><Dokumenty xmlns:xsi=\"[^\"]+\" idSystemuLokalnego=\"GWA\" dataUtworzenia=\"\\d{4}-\\d\\d-\\d\\dT00:00:00\"><Wniosek><Naglowek>", xml);
            foreach (string e in new[] { "<Region>10</Region><Kod>001</Kod><Rok>27</Rok><Priorytet>POKL.06.01.01</Priorytet>",
                "<LokalnyIdWniosku>POKL.06.01.01-10-001/27</LokalnyIdWniosku><IdInstytucji>10.01</IdInstytucji><DataPrzyjecia>2027-01-15</DataPrzyjecia>",
                "<Poddzialanie>POKL.06.01.01</Poddzialanie>", "<DataZakonRealizacji>2027-11-30</DataZakonRealizacji>",
                "<Miejsce><Wojewodztwo>10</Wojewodztwo></Miejsce>", "<NrDomu>1</NrDomu><Miejscowosc>Łódź</Miejscowosc><KodPocztowy>90-001</KodPocztowy></Adres>" })
                Assert.Contains(e, xml);
            Assert.DoesNotContain("val=", xml);
            Assert.DoesNotContain("TypProjektu", xml);

            // the whole form with the KSI part keeps KSIInfo; the ordinary save leaves it out
            Assert.Contains("<KSIInfo visible=\"N\" only=\"N\">", Unzip(b.Get(Link(b.KsiCommand("", "@KSI_ZapiszWszystko", "")))));
            Assert.DoesNotContain("<KSIInfo", Unzip(b.Get(Link(b.Event("btnZapiszXml")))));
        }

        [Fact]
        public void ConversionFollowsTheFormsChoices()
        {
            // whole country, no sub-action, NIP given abroad, an institution missing from the KSI dictionary
            Browser b = Filled(D + "CalyKraj", "T", D + "Poddzialanie", "", B + "PolskiNip", "N", D + "Instytucja", "Urząd Gminy");
            string page = b.KsiCommand("");
            Assert.Contains("brak instytucji „Urząd Gminy” w słowniku KSI", page);
            Assert.DoesNotContain("<h4>Miejsca realizacji projektu</h4>", page);
            page = b.KsiCommand("", "@KSI_Validate", "", Field(page, "KodKraju (kraj nadania NIP)"), "DE");
            Assert.Contains("Instytucji podanej na stronie tytułowej nie ma w słowniku instytucji KSI", page);
            Assert.DoesNotContain("Wpisz kod kraju", page);

            string xml = Encoding.UTF8.GetString(b.Get(Link(b.KsiCommand("", "@KSI_ZapiszXML", ""))));
            Assert.Contains("<Dzialanie>POKL.06.01.00</Dzialanie><TytulProjektu>", xml);
            Assert.Contains("<MiejscaRealProjektu><CalyKraj>T</CalyKraj></MiejscaRealProjektu>", xml);
            Assert.Contains("<KodKraju>DE</KodKraju>", xml);
            Assert.Contains("<IdInstytucji></IdInstytucji>", xml);
        }

        // A KSI-mode form with the project and beneficiary data and one cost; extra XPath/value pairs override.
        private Browser Filled(params string[] extra)
        {
            Browser b = new Browser(site, "KSIGenerator.aspx");
            b.Command("Date", new[] { D + "TytulProjektu", "Aktywni w Łodzi", D + "Instytucja", "Wojewódzki Urząd Pracy w Łodzi",
                D + "NumerINazwaPriorytetu", "VI Rynek pracy otwarty dla wszystkich",
                D + "NumerINazwaDzialania", "6.1 Poprawa dostępu do zatrudnienia oraz wspieranie aktywności zawodowej w regionie",
                D + "Poddzialanie", "6.1.1 Wsparcie osób pozostających bez zatrudnienia na regionalnym rynku pracy",
                D + "Miejsce[@break='0']/Wojewodztwo", "łódzkie", D + "OkresRealizacjiProjektu/DataOd", "01.02.2027",
                D + "OkresRealizacjiProjektu/DataDo", "30.11.2027", B + "NazwaProjektodawcy", "Fundacja", B + "Nip", "725-18-01-126",
                B + "Adres/Miejscowosc", "Łódź", B + "Adres/NrDomu", "1", B + "KodPocztowy", "90-001",
                W + "KlasyfikacjaProjektu/CelProjektu", "Aktywizacja" }.Concat(extra).ToArray());
            b.Command("AllRows");
            const string Cost = "##Wniosek/SzczegolowyBudzetProjektu/Kategoria[@break='0' and @csvType='2']/";
            b.Command("WyliczanieBudzetu", W + "SzczegolowyBudzetProjektu/Kategoria[@break='0' and Kategoria/@desc='Zadanie']/Kategoria", "Szkolenia",
                Cost + "Kategoria", "Trener", Cost + "JednostkaMiary", "godz.", Cost + "Rok/Ilosc", "10", Cost + "Rok/CenaJednostkowa", "150");
            return b;
        }

        // the field's label may carry the context help link
        private const string HelpLink = "(?: <a class=\"pomoc\"[^>]*>\\?</a>)?";

        private static string Field(string page, string label) =>
            Regex.Match(page, Regex.Escape(label) + HelpLink + "</th><td><(?:input type=\"text\"|select) name=\"(\\$\\d+)\"").Groups[1].Value;

        private static string Link(string page) => Regex.Match(page, "class='linkDownload' href='([^']+)'").Groups[1].Value;

        private static string Unzip(byte[] zip)
        {
            using (ZipInputStream z = new ZipInputStream(new MemoryStream(zip)))
            {
                z.GetNextEntry();
                return new StreamReader(z, Encoding.UTF8).ReadToEnd();
            }
        }

        public class Site : IDisposable
        {
            public readonly string App, Url;
            private readonly Cassini.Server server;

            public Site()
            {
                App = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Site).Assembly.Location), "../../../003_GWACassiniHost/bin/app"));
                TcpListener l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                int port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                (server = new Cassini.Server(port, "/", App)).Start();
                Url = "http://127.0.0.1:" + port + "/";
            }

            public void Dispose() => server.Stop();
        }

        private class Browser
        {
            private readonly string url;
            private readonly CookieContainer cookies = new CookieContainer();
            public string Page, LastType;

            public Browser(Site site, string start)
            {
                url = site.Url;
                Page = Encoding.UTF8.GetString(Get(start));
            }

            // The page's hidden fields and the given name/value pairs, posted back to the generator.
            public string Event(string target, params string[] fields)
            {
                Dict form = Regex.Matches(Page, "<input type=\"hidden\"[^>]*? name=\"([^\"]*)\"(?:[^>]*? value=\"([^\"]*)\")?").Cast<Match>()
                    .ToDictionary(m => m.Groups[1].Value, m => HttpUtility.HtmlDecode(m.Groups[2].Value));
                form["__EVENTTARGET"] = target;
                for (int i = 0; i < fields.Length; i += 2)
                    form[fields[i]] = fields[i + 1];
                string body = string.Join("&", form.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value)));
                return Page = Encoding.UTF8.GetString(Get("Generator.aspx", Encoding.UTF8.GetBytes(body)));
            }

            public string Command(string mod, params string[] fields) =>
                Event("txtAdd", fields.Concat(new[] { "txtAdd", "", "txtAddMod", mod, "txtAddCol", "", "txtNumRows", "" }).ToArray());

            // What the "Część KSI" button and the KSI tab's buttons send: a command with the KSI tab active.
            public string KsiCommand(string mod, params string[] fields) => Command(mod, new[] { "hfActiveDiv", Ksi }.Concat(fields).ToArray());

            public string Hidden(string name) => Regex.Match(Page, "<input type=\"hidden\"[^>]*? name=\"" + name + "\"[^>]*? value=\"([^\"]*)\"").Groups[1].Value;

            public byte[] Get(string path, byte[] body = null)
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + path);
                request.CookieContainer = cookies;
                request.Proxy = null;
                if (body != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    using (Stream s = request.GetRequestStream())
                        s.Write(body, 0, body.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (MemoryStream m = new MemoryStream())
                {
                    LastType = response.ContentType;
                    response.GetResponseStream().CopyTo(m);
                    return m.ToArray();
                }
            }
        }
    }
}
