using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace GWA.Tests
{
    // one host server (stubs/Cassini on the built app folder) for the editing tests
    public class EditingHost : IDisposable
    {
        public readonly string Url;
        private readonly Cassini.Server server;

        public EditingHost()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            // the test assembly is built into tests/GWA.Tests/bin
            server = new Cassini.Server(port, "/", Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(EditingHost).Assembly.Location), "../../../003_GWACassiniHost/bin/app")));
            server.Start();
            Url = "http://127.0.0.1:" + port + "/Generator.aspx";
        }

        public void Dispose() => server.Stop();
    }

    // a user's browser session on Generator.aspx: every post sends the page's hidden fields back
    public class EditingClient : WebClient
    {
        public string Page;
        private readonly string url;
        private readonly CookieContainer jar = new CookieContainer();

        public EditingClient(string url) { this.url = url; Encoding = System.Text.Encoding.UTF8; Page = DownloadString(url); }

        protected override WebRequest GetWebRequest(Uri address)
        {
            HttpWebRequest r = (HttpWebRequest)base.GetWebRequest(address);
            r.CookieContainer = jar;
            return r;
        }

        public string Post(string target, params string[] pairs)
        {
            Dictionary<string, string> f = All(Page, "(<input type=\"hidden\"[^>]*>)").ToDictionary(h => All(h, "name=\"([^\"]*)\"")[0], h => HttpUtility.HtmlDecode(All(h + "value=\"\"", "value=\"([^\"]*)\"")[0]));
            pairs = new[] { "__EVENTTARGET", target }.Concat(pairs).ToArray();
            for (int i = 0; i < pairs.Length; i += 2)
                f[pairs[i]] = pairs[i + 1];
            Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            return Page = UploadString(url, string.Join("&", f.Select(p => HttpUtility.UrlEncode(p.Key) + "=" + HttpUtility.UrlEncode(p.Value))));
        }

        public string Tab(string tab, params string[] pairs) => Post("hfActiveDiv", pairs.Concat(new[] { "hfActiveDiv", tab }).ToArray());

        // opens a tab and posts its fields by label (keys starting with # @ or h are posted as they are)
        public string Set(string tab, params string[] pairs)
        {
            Tab(tab);
            return Tab(tab, pairs.Select((v, i) => i % 2 == 1 || "#@h".Contains(v[0]) ? v : Field(v)).ToArray());
        }

        // a txtAdd command as the scripts send it (sendCommand), with extra fields
        public string Cmd(string add, string mod, string col = "", string rows = "", params string[] more) =>
            Post("txtAdd", new[] { "txtAdd", add, "txtAddMod", mod, "txtAddCol", col, "txtNumRows", rows }.Concat(more).ToArray());

        public string Field(string label) => All(Page, "<th>" + Regex.Escape(label) + "[^<]*(?:<a [^>]*>\\?</a>)?</th><td><(?:input type=\"text\"|select|textarea) name=\"(\\$\\d+)\"")[0];

        // numbers shown in, and the first field of, the first table row holding text
        public string[] Row(string text) => All(Rows("[^>]*").First(r => r.Contains(text)), "<input[^>]*value=\"([0-9.,]+)\"");
        public string RowField(string text) => Fields(Rows("[^>]*").First(r => r.Contains(text)))[0];

        // field names of each row of a class (koszt, zadanie) of the detailed budget
        public string[][] Names(string cls) => Rows(" class=\"" + cls + "\"").Select(Fields).ToArray();
        private static string[] Fields(string html) => All(html, " name=\"(\\$\\d+)\"");
        private static string[] All(string s, string re) => Regex.Matches(s, re, RegexOptions.Singleline).Cast<Match>().Select(m => m.Groups[m.Groups.Count - 1].Value).ToArray();
        private string[] Rows(string attrs) => All(Page, "(<tr" + attrs + ">(?:(?!</tr>).)*</tr>)");
    }

    public class EditingTests : IClassFixture<EditingHost>
    {
        private const string Info = "divTableInformacjeOProjekcie", Szcz = "divTableSzczegolowyBudzetProjektu", Budzet = "divTableBudzetProjektu",
            Harm = "divTableHarmonogramRealizacjiProjektu", Benef = "divTableBeneficjent", SZB = "Wniosek/SzczegolowyBudzetProjektu/Kategoria";
        private readonly string url;
        public EditingTests(EditingHost host) { url = host.Url; }

        private EditingClient FormWithTables(string from, string to)
        {
            EditingClient c = new EditingClient(url);
            c.Set(Info, "1.6 Okres realizacji projektu: od", from, "do", to);
            Assert.Contains("Wygenerowano nowe tabele budżetów i harmonogramu.", c.Cmd("", "Date"));
            c.Cmd("", "AllRows");
            return c;
        }

        // task name, Ilosc and Cena per year; sent with the recalculation asked for after a change
        private static void Fill(EditingClient c, params string[][] tasks)
        {
            c.Tab(Szcz);
            string[][] z = c.Names("zadanie"), k = c.Names("koszt");
            c.Tab(Szcz, tasks.SelectMany((t, n) => new[] { z[n][0], t[0], k[n][0], "Koszt " + n }.Concat(t.Skip(1).SelectMany((v, i) => new[] { k[n][4 + i], v })))
                .Concat(new[] { "@WyliczKosztyOgolem", "" }).ToArray());
        }

        [Fact]
        public void TitleDatesTasksAndRemovalGiveBudgetSums()
        {
            EditingClient c = FormWithTables("01.03.2011", "30.06.2012");
            Assert.Contains("value=\"Szkolenia dla Łodzi\"", c.Set("divTableTitle", "Tytuł projektu", "Szkolenia dla Łodzi"));
            c.Cmd("", "AllRows");
            Fill(c, new[] { "Szkolenia", "10", "100.50", "20", "100" }, new[] { "Doradztwo", "5", "200", "0", "0" });
            Assert.Equal(new[] { "10", "100.50", "1005.00", "20", "100.00", "2000.00", "3005" }, c.Row("Koszt 0"));
            c.Tab(Budzet);
            Assert.Equal(new[] { "2005", "2000", "4005" }, c.Row("4.1 Koszty ogółem"));
            Assert.Equal(new[] { "1000", "0", "1000" }, c.Row("Zadanie 2: Doradztwo"));

            // removing a task asks the page to recalculate (calculateBudget), which the script does
            c.Tab(Szcz);
            string guid = Regex.Matches(c.Page, "usunZadanie\\(&quot;(\\w+)&quot;\\)").Cast<Match>().Last().Groups[1].Value;
            Assert.Contains("calculateBudget('" + guid + "');", c.Cmd(SZB, "UsunGuid", "", guid, "@@WalidacjaKosztyOgolem", guid + "#"));
            c.Cmd("", "WyliczanieBudzetu");
            c.Tab(Budzet);
            Assert.Equal(new[] { "1005", "2000", "3005" }, c.Row("4.1 Koszty ogółem"));
            Assert.DoesNotContain("Doradztwo", c.Tab(Harm));
        }

        [Fact]
        public void BudgetRulesIndirectCrossFinancingOwnShareAndPerParticipant()
        {
            EditingClient c = FormWithTables("01.01.2012", "31.12.2012");
            Fill(c, new[] { "Szkolenia", "3", "333.335" });
            // the unit price keeps two decimals
            Assert.Equal(new[] { "3", "333.33", "999.99", "999.99" }, c.Row("Koszt 0"));
            c.Cmd("", "WyliczanieBudzetu", "", "", c.RowField("KOSZTY POŚREDNIE (4.1.2)"), "100.00");
            Assert.Equal(new[] { "1099.99", "1099.99" }, c.Row("KOSZTY OGÓŁEM (4.1)"));
            // indirect costs as a percentage of the direct costs less cross-financing
            Assert.Equal(new[] { "10", "10" }, c.Row("Koszty pośrednie rozliczane ryczałtem"));
            c.Cmd("", "WyliczanieBudzetu", "", "", c.Names("koszt")[0][2], "T");
            Assert.Equal(new[] { "90.91", "90.91" }, c.Row("jako % (Cross-financing"));
            Assert.Equal(new[] { "0", "0" }, c.Row("Koszty pośrednie rozliczane ryczałtem"));

            c.Set("divTableCharakterystykaProjektu", "Osoby bezrobotne", "7", "Osoby zatrudnione", "3");
            c.Tab(Budzet);
            c.Cmd("", "WyliczanieBudzetu", "", "", c.RowField("4.3 Wkład własny"), "100,5", c.RowField("4.2 Przychód projektu"), "0.01");
            Assert.Equal(new[] { "999.48", "999.48" }, c.Row("4.4 Wnioskowane dofinansowanie"));
            Assert.Equal(new[] { "109.99" }, c.Row("Koszt przypadający na jednego uczestnika"));
        }

        [Fact]
        public void PostedFieldFormsLandAndStaleSequenceIsIgnored()
        {
            EditingClient c = new EditingClient(url);
            c.Set(Benef, "2.8 Projekt realizowany w partnerstwie", "T", "#Wniosek/DaneProjektu/TytulProjektu", "Tytuł A",
                "##Wniosek/Beneficjent/Partnerzy/Nazwa", "Partner X", "@Row", "Wniosek/Beneficjent/Partnerzy#1#", "@@ClearQuestion", "",
                "hfPostBackData", "%23Wniosek%2FDaneProjektu%2FInstytucja=WUP+%C5%81%C3%B3d%C5%BA");
            Assert.Contains("value=\"Partner X\"", c.Page);
            Assert.Contains("value=\"Tytuł A\"", c.Tab("divTableTitle"));
            Assert.Contains("value=\"WUP Łódź\"", c.Page);
            c.Tab("divTableTitle", "hfSequenceID", "stale", c.Field("Tytuł projektu"), "Tytuł B");
            Assert.Contains("value=\"Tytuł A\"", c.Tab("divTableTitle"));
        }

        [Fact]
        public void RowCostPhaseFoldAndNewDocumentCommands()
        {
            EditingClient c = FormWithTables("01.03.2011", "30.06.2012");
            Assert.Equal(2, Regex.Matches(c.Cmd("Wniosek/DaneProjektu/Miejsce", "Row", "", "1"), "usunWiersz").Count);
            c.Tab(Szcz);
            string guid = Regex.Match(c.Page, "dodajKoszt\\(&quot;(\\w+)&quot;\\)").Groups[1].Value, task = SZB + "[@guid='" + guid + "' and Kategoria/@desc='Zadanie']";
            c.Cmd(SZB, "Guid", guid, "2");
            c.Cmd(task, "0", "v", "command");
            Assert.Empty(c.Names("koszt"));
            c.Cmd(task, "1", "v", "command");
            Assert.Equal(2, c.Names("koszt").Length);

            c.Tab(Harm);
            Assert.Equal(2, Regex.Matches(c.Cmd("", "GuidHarmonogram", guid), "value=\"Usuń etap\"").Count);
            Assert.Single(Regex.Matches(c.Cmd("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[3]/Etap", "Usun", "", "3"), "value=\"Usuń etap\""));

            c.Cmd("", "NowyDokument");
            Assert.DoesNotContain("class=\"zadanie\"", c.Tab(Szcz));
        }

        [Fact]
        public void DateCommandsResizeYearsAndScheduleKeepingMarks()
        {
            EditingClient c = FormWithTables("01.03.2011", "30.06.2012");
            Assert.Contains("<th colspan=\"12\">2011/2012", c.Tab(Harm));
            c.Tab(Info, Regex.Match(c.Page, "<select name=\"(\\$\\d+)\"[^>]*><option value=\"unchecked\">").Groups[1].Value, "checked");
            c.Set(Info, "do", "31.12.2013");
            c.Cmd("", "DateZapiszXml");
            Assert.Contains("<th colspan=\"4\">2013", c.Tab(Harm));
            Assert.Single(Regex.Matches(c.Page, "value=\"checked\" selected"));
            Assert.Contains("<th>2011</th><th>2012</th><th>2013</th>", c.Tab(Budzet));

            c.Set(Info, "do", "30.09.2012");
            c.Cmd("", "DateEksport");
            Assert.Contains("<th>2011</th><th>2012</th><th>Ogółem</th>", c.Tab(Budzet));
            Assert.Contains("<th colspan=\"3\">2012", c.Tab(Harm));
        }

        [Fact]
        public void ContextHelpAnswersOrNotFound()
        {
            EditingClient c = new EditingClient(url);
            Assert.Contains("onclick=\"return pokazPomoc('TytulProjektu');\"", c.Page);
            Assert.StartsWith("0|pomoc#<b>Tytuł projektu</b>", c.Post("", "__CALLBACKID", "__Page", "__CALLBACKPARAM", "HelpTytulProjektu"));
            Assert.Equal("0|not found", new EditingClient(url).Post("", "__CALLBACKID", "__Page", "__CALLBACKPARAM", "HelpStatusPrawny"));
        }

        [Fact]
        public void PartnerQuestionButtons()
        {
            EditingClient c = new EditingClient(url);
            c.Set(Benef, "2.8 Projekt realizowany w partnerstwie", "T");
            string panel = "id=\"PanelPartnerzyBrakDanych\"";
            Assert.Contains(panel, c.Post("btnSprawdz"));
            Assert.DoesNotContain(panel, c.Post("", "btnPartnerzyRezygnujAnuluj", "Anuluj"));
            Assert.Contains(panel, c.Post("btnSprawdz"));
            Assert.DoesNotContain(panel, c.Post("", "btnPartnerzyNieRezygnuj", "Nie"));
            Assert.DoesNotContain(panel, c.Post("btnSprawdz"));
        }

        [Fact]
        public void FixQuestionForDecimalCommas()
        {
            foreach (string answer in new[] { "Fix", "RemoveFixing" })
            {
                EditingClient c = new EditingClient(url);
                c.Tab(Szcz);
                c.Tab(Szcz, c.RowField("Wkład prywatny"), "12,50", "@EnableFixing", "");
                Assert.Contains("w polach liczbowych znajdują się wartości w nieprawidłowym formacie", c.Page);
                Assert.Contains("InvokeMethod(&#39;ClearQuestion&#39;); InvokeMethod(&#39;" + answer + "&#39;)", c.Page);
                c.Tab(Szcz, "@ClearQuestion", "", "@" + answer, "");
                Assert.DoesNotContain("Wykonać poprawki?", c.Page);
                Assert.Contains(answer == "Fix" ? "value=\"12.50\"" : "value=\"12,50\"", c.Page);
            }
        }

        [Fact]
        public void LowVisionLinksSwitchResourceFolder()
        {
            EditingClient c = new EditingClient(url);
            Assert.Contains("href=\"/Common/styles.css\"", c.Page);
            Assert.Contains("href=\"/Common_NDW/styles.css\"", c.Post("NDW_LinkButton"));
            Assert.Contains("id=\"NDWBack_LinkButton\"", c.Page);
            Assert.Contains("href=\"/Common/styles.css\"", c.Post("NDWBack_LinkButton"));
            Assert.Contains("id=\"NDW_LinkButton\"", c.Page);
        }
    }
}
