using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace GWA.Tests
{
    /// <summary>One host server (stubs/Cassini on the built app folder) for the editing tests.</summary>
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
            string dir = Path.GetDirectoryName(typeof(EditingHost).Assembly.Location);
            while (!Directory.Exists(Path.Combine(dir, "003_GWACassiniHost")))
                dir = Path.GetDirectoryName(dir);
            server = new Cassini.Server(port, "/", Path.Combine(dir, "003_GWACassiniHost", "bin", "app"));
            server.Start();
            Url = "http://127.0.0.1:" + port + "/Generator.aspx";
        }

        public void Dispose() { server.Stop(); }
    }

    /// <summary>A user's browser session on Generator.aspx: every post sends the page's hidden fields back.</summary>
    public class EditingClient
    {
        public string Page;
        private readonly string url;
        private readonly CookieContainer jar = new CookieContainer();

        public EditingClient(string url) { this.url = url; Page = Send(null, null); }

        public string Post(string target, params string[] pairs)
        {
            Dictionary<string, string> f = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\"(?: value=\"([^\"]*)\")?"))
                f[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
            foreach (Match m in Regex.Matches(Page, "<input type=\"hidden\" id=\"[^\"]*\" name=\"([^\"]*)\"(?: value=\"([^\"]*)\")?"))
                f[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
            f["__EVENTTARGET"] = target;
            for (int i = 0; i < pairs.Length; i += 2)
                f[pairs[i]] = pairs[i + 1];
            string body = string.Join("&", f.Select(p => HttpUtility.UrlEncode(p.Key) + "=" + HttpUtility.UrlEncode(p.Value)));
            return Page = Send(Encoding.UTF8.GetBytes(body), "application/x-www-form-urlencoded");
        }

        public string Tab(string tab, params string[] pairs) { return Post("hfActiveDiv", pairs.Concat(new[] { "hfActiveDiv", tab }).ToArray()); }

        /// <summary>A txtAdd command as the scripts send it (sendCommand), with extra fields.</summary>
        public string Cmd(string add, string mod, string col, string rows, params string[] more)
        {
            return Post("txtAdd", new[] { "txtAdd", add, "txtAddMod", mod, "txtAddCol", col, "txtNumRows", rows }.Concat(more).ToArray());
        }

        public string Field(string label)
        {
            Match m = Regex.Match(Page, "<th>" + Regex.Escape(label) + "[^<]*(?:<a [^>]*>\\?</a>)?</th><td><(?:input type=\"text\"|select|textarea) name=\"(\\$\\d+)\"");
            Assert.True(m.Success, "no field " + label);
            return m.Groups[1].Value;
        }

        /// <summary>Values of the inputs in the table rows holding text, in page order.</summary>
        public string[] Row(string text)
        {
            return Regex.Matches(RowHtml(text), "<input[^>]*value=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).Where(v => v != "" && !Regex.IsMatch(v, "[A-Za-zżń]")).ToArray();
        }

        /// <summary>The first field name in the table row holding text.</summary>
        public string RowField(string text)
        {
            return Regex.Match(RowHtml(text), " name=\"(\\$\\d+)\"").Groups[1].Value;
        }

        private string RowHtml(string text)
        {
            string row = Regex.Matches(Page, "<tr[^>]*>(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Cast<Match>().Select(m => m.Value).FirstOrDefault(r => r.Contains(text));
            Assert.True(row != null, "no row " + text);
            return row;
        }

        /// <summary>Field names of the rows of a class (koszt, zadanie) in the detailed budget.</summary>
        public string[][] Names(string cls)
        {
            return Regex.Matches(Page, "<tr class=\"" + cls + "\">(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Cast<Match>()
                .Select(r => Regex.Matches(r.Value, " name=\"(\\$\\d+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray()).ToArray();
        }

        public string Upload(string fileName, string xml)
        {
            string b = "----gwa" + Guid.NewGuid().ToString("N");
            StringBuilder s = new StringBuilder();
            foreach (Match m in Regex.Matches(Page, "<input type=\"hidden\" name=\"(__\\w+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                s.Append("--" + b + "\r\nContent-Disposition: form-data; name=\"" + m.Groups[1].Value + "\"\r\n\r\n" + HttpUtility.HtmlDecode(m.Groups[2].Value) + "\r\n");
            s.Append("--" + b + "\r\nContent-Disposition: form-data; name=\"hfSequenceID\"\r\n\r\n" + Regex.Match(Page, "name=\"hfSequenceID\" value=\"([^\"]*)\"").Groups[1].Value + "\r\n");
            s.Append("--" + b + "\r\nContent-Disposition: form-data; name=\"hfActiveDiv\"\r\n\r\nuploadPanel\r\n");
            s.Append("--" + b + "\r\nContent-Disposition: form-data; name=\"btnWyslij\"\r\n\r\nWczytaj\r\n");
            s.Append("--" + b + "\r\nContent-Disposition: form-data; name=\"fuPlikXml\"; filename=\"" + fileName + "\"\r\nContent-Type: text/xml\r\n\r\n" + xml + "\r\n--" + b + "--\r\n");
            return Page = Send(Encoding.UTF8.GetBytes(s.ToString()), "multipart/form-data; boundary=" + b);
        }

        public string Send(byte[] body, string type)
        {
            HttpWebRequest r = (HttpWebRequest)WebRequest.Create(url);
            r.CookieContainer = jar;
            r.Timeout = 180000;
            if (body != null)
            {
                r.Method = "POST";
                r.ContentType = type;
                using (Stream s = r.GetRequestStream())
                    s.Write(body, 0, body.Length);
            }
            using (HttpWebResponse resp = (HttpWebResponse)r.GetResponse())
            using (StreamReader rd = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                return rd.ReadToEnd();
        }
    }

    public class EditingTests : IClassFixture<EditingHost>
    {
        private readonly string url;
        public EditingTests(EditingHost host) { url = host.Url; }

        private EditingClient FormWithTables(string from, string to)
        {
            EditingClient c = new EditingClient(url);
            c.Tab("divTableInformacjeOProjekcie");
            c.Tab("divTableInformacjeOProjekcie", c.Field("1.6 Okres realizacji projektu: od"), from, c.Field("do"), to);
            c.Cmd("", "Date", "", "");
            Assert.Contains("Wygenerowano nowe tabele budżetów i harmonogramu.", c.Page);
            return c;
        }

        // costs: per task name, then Ilosc and Cena for each year; posted with the recalculation the
        // page asks for after a changed amount (@WyliczKosztyOgolem)
        private static void Fill(EditingClient c, params string[][] tasks)
        {
            c.Tab("divTableSzczegolowyBudzetProjektu");
            List<string> p = new List<string> { "@WyliczKosztyOgolem", "" };
            string[][] z = c.Names("zadanie"), k = c.Names("koszt");
            for (int t = 0; t < tasks.Length; t++)
            {
                p.AddRange(new[] { z[t][0], tasks[t][0], k[t][0], "Koszt " + t });
                for (int i = 1; i < tasks[t].Length; i++)
                    p.AddRange(new[] { k[t][3 + i], tasks[t][i] });
            }
            c.Tab("divTableSzczegolowyBudzetProjektu", p.ToArray());
        }

        [Fact]
        public void TitleDatesTwoTasksAndRemovalGiveTheBudgetSums()
        {
            EditingClient c = FormWithTables("01.03.2011", "30.06.2012");
            c.Tab("divTableTitle");
            c.Tab("divTableTitle", c.Field("Tytuł projektu"), "Szkolenia dla Łodzi");
            Assert.Contains("value=\"Szkolenia dla Łodzi\"", c.Page);
            c.Cmd("", "AllRows", "", "");
            c.Cmd("", "AllRows", "", "");
            Fill(c, new[] { "Szkolenia", "10", "100.50", "20", "100" }, new[] { "Doradztwo", "5", "200", "0", "0" });
            Assert.Equal(new[] { "10", "100.50", "1005.00", "20", "100.00", "2000.00", "3005" }, c.Row("Koszt 0"));

            c.Tab("divTableBudzetProjektu");
            Assert.Contains("<th>2011</th><th>2012</th>", c.Page);
            Assert.Equal(new[] { "2005", "2000", "4005" }, c.Row("4.1 Koszty ogółem"));
            Assert.Equal(new[] { "1005", "2000", "3005" }, c.Row("Zadanie 1: Szkolenia"));
            Assert.Equal(new[] { "1000", "0", "1000" }, c.Row("Zadanie 2: Doradztwo"));

            c.Tab("divTableHarmonogramRealizacjiProjektu");
            Assert.Contains("Zadanie 2: Doradztwo", c.Page);

            // removing a task asks the page to recalculate (calculateBudget), which the script does
            c.Tab("divTableSzczegolowyBudzetProjektu");
            string guid = Regex.Matches(c.Page, "usunZadanie\\(&quot;(\\w+)&quot;\\)").Cast<Match>().Last().Groups[1].Value;
            c.Cmd("Wniosek/SzczegolowyBudzetProjektu/Kategoria", "UsunGuid", "", guid, "@@WalidacjaKosztyOgolem", guid + "#");
            Assert.Contains("calculateBudget('" + guid + "');", c.Page);
            c.Cmd("", "WyliczanieBudzetu", "", "");
            c.Tab("divTableBudzetProjektu");
            Assert.Equal(new[] { "1005", "2000", "3005" }, c.Row("4.1 Koszty ogółem"));
            Assert.DoesNotContain("Doradztwo", c.Page);
            c.Tab("divTableHarmonogramRealizacjiProjektu");
            Assert.DoesNotContain("Doradztwo", c.Page);
        }

        [Fact]
        public void BudgetRulesIndirectCostsCrossFinancingOwnContributionAndCostPerParticipant()
        {
            EditingClient c = FormWithTables("01.01.2012", "31.12.2012");
            c.Cmd("", "AllRows", "", "");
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

            c.Tab("divTableCharakterystykaProjektu");
            c.Tab("divTableCharakterystykaProjektu", c.Field("Osoby bezrobotne"), "7", c.Field("Osoby zatrudnione"), "3");
            c.Tab("divTableBudzetProjektu");
            c.Cmd("", "WyliczanieBudzetu", "", "", c.RowField("4.3 Wkład własny"), "100,5", c.RowField("4.2 Przychód projektu"), "0.01");
            Assert.Equal(new[] { "999.48", "999.48" }, c.Row("4.4 Wnioskowane dofinansowanie"));
            Assert.Equal(new[] { "109.99" }, c.Row("Koszt przypadający na jednego uczestnika"));
        }

        [Fact]
        public void PostedFieldFormsLandAndAStaleSequenceIdIsIgnored()
        {
            EditingClient c = new EditingClient(url);
            c.Tab("divTableBeneficjent");
            string postBack = "%23Wniosek%2FDaneProjektu%2FInstytucja=WUP+%C5%81%C3%B3d%C5%BA";
            c.Tab("divTableBeneficjent", "#Wniosek/DaneProjektu/TytulProjektu", "Tytuł A", "##Wniosek/Beneficjent/Partnerzy/Nazwa", "Partner X",
                "hfPostBackData", postBack, "@Row", "Wniosek/Beneficjent/Partnerzy#1#", "@@ClearQuestion", "", c.Field("2.8 Projekt realizowany w partnerstwie"), "T");
            Assert.Contains("value=\"Partner X\"", c.Page);
            c.Tab("divTableTitle");
            Assert.Contains("value=\"Tytuł A\"", c.Page);
            Assert.Contains("value=\"WUP Łódź\"", c.Page);

            string field = c.Field("Tytuł projektu");
            c.Tab("divTableTitle", "hfSequenceID", "stale", field, "Tytuł B");
            c.Tab("divTableTitle");
            Assert.Contains("value=\"Tytuł A\"", c.Page);
        }

        [Fact]
        public void RowCostPhaseFoldAndNewDocumentCommands()
        {
            EditingClient c = FormWithTables("01.03.2011", "30.06.2012");
            c.Cmd("", "AllRows", "", "");
            c.Cmd("Wniosek/DaneProjektu/Miejsce", "Row", "", "1");
            c.Cmd("Wniosek/DaneProjektu/Miejsce", "Row", "", "1");
            Assert.Equal(3, Regex.Matches(c.Page, "usunWiersz\\(&quot;Wniosek/DaneProjektu/Miejsce").Count);
            c.Cmd("Wniosek/DaneProjektu/Miejsce", "Usun", "", "3");
            Assert.Equal(2, Regex.Matches(c.Page, "usunWiersz\\(&quot;Wniosek/DaneProjektu/Miejsce").Count);

            c.Tab("divTableSzczegolowyBudzetProjektu");
            string guid = Regex.Match(c.Page, "dodajKoszt\\(&quot;(\\w+)&quot;\\)").Groups[1].Value;
            c.Cmd("Wniosek/SzczegolowyBudzetProjektu/Kategoria", "Guid", guid, "2");
            Assert.Equal(2, c.Names("koszt").Length);
            string task = "Wniosek/SzczegolowyBudzetProjektu/Kategoria[@guid='" + guid + "' and Kategoria/@desc='Zadanie']";
            c.Cmd(task, "0", "v", "command");
            Assert.Empty(c.Names("koszt"));
            Assert.Contains("value=\"Rozwiń\"", c.Page);
            c.Cmd(task, "1", "v", "command");
            Assert.Equal(2, c.Names("koszt").Length);

            c.Tab("divTableHarmonogramRealizacjiProjektu");
            c.Cmd("", "GuidHarmonogram", guid, "");
            Assert.Equal(2, Regex.Matches(c.Page, "value=\"Usuń etap\"").Count);
            c.Cmd("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[3]/Etap", "Usun", "", "3");
            Assert.Equal(1, Regex.Matches(c.Page, "value=\"Usuń etap\"").Count);

            c.Cmd("", "NowyDokument", "", "");
            c.Tab("divTableSzczegolowyBudzetProjektu");
            Assert.Empty(c.Names("zadanie"));
        }

        [Fact]
        public void DateCommandsResizeBudgetYearsAndScheduleKeepingMarks()
        {
            EditingClient c = FormWithTables("01.03.2011", "30.06.2012");
            c.Cmd("", "AllRows", "", "");
            c.Tab("divTableHarmonogramRealizacjiProjektu");
            Assert.Contains("<th colspan=\"12\">2011/2012", c.Page);
            string month = Regex.Match(c.Page, "<select name=\"(\\$\\d+)\"[^>]*><option value=\"unchecked\">").Groups[1].Value;
            c.Tab("divTableInformacjeOProjekcie", month, "checked");
            c.Tab("divTableInformacjeOProjekcie", c.Field("do"), "31.12.2013");
            c.Cmd("", "DateZapiszXml", "", "");
            c.Tab("divTableHarmonogramRealizacjiProjektu");
            Assert.Contains("<th colspan=\"4\">2012", c.Page);
            Assert.Contains("<th colspan=\"4\">2013", c.Page);
            Assert.Single(Regex.Matches(c.Page, "value=\"checked\" selected"));
            c.Tab("divTableBudzetProjektu");
            Assert.Contains("<th>2011</th><th>2012</th><th>2013</th>", c.Page);
            c.Tab("divTableSzczegolowyBudzetProjektu");
            Assert.Contains(">2013</th>", c.Page);

            c.Tab("divTableInformacjeOProjekcie");
            c.Tab("divTableInformacjeOProjekcie", c.Field("do"), "30.09.2012");
            c.Cmd("", "DateEksport", "", "");
            c.Tab("divTableBudzetProjektu");
            Assert.Contains("<th>2011</th><th>2012</th><th>Ogółem</th>", c.Page);
            c.Tab("divTableHarmonogramRealizacjiProjektu");
            Assert.Contains("<th colspan=\"3\">2012", c.Page);
        }

        [Fact]
        public void ContextHelpAnswersFromPomocKontekstowaOrNotFound()
        {
            EditingClient c = new EditingClient(url);
            Assert.Contains("onclick=\"return pokazPomoc('TytulProjektu');\"", c.Page);
            string page = c.Page;
            Assert.StartsWith("0|pomoc#<b>Tytuł projektu</b>", c.Post("", "__CALLBACKID", "__Page", "__CALLBACKPARAM", "HelpTytulProjektu"));
            c.Page = page;
            Assert.Equal("0|not found", c.Post("", "__CALLBACKID", "__Page", "__CALLBACKPARAM", "HelpStatusPrawny"));
        }

        [Fact]
        public void PartnerQuestionButtons()
        {
            EditingClient c = new EditingClient(url);
            c.Tab("divTableBeneficjent");
            c.Tab("divTableBeneficjent", c.Field("2.8 Projekt realizowany w partnerstwie"), "T");
            c.Post("btnSprawdz");
            Assert.Contains("id=\"PanelPartnerzyBrakDanych\"", c.Page);
            c.Post("", "btnPartnerzyRezygnujAnuluj", "Anuluj");
            Assert.DoesNotContain("id=\"PanelPartnerzyBrakDanych\"", c.Page);
            c.Post("btnSprawdz");
            c.Post("", "btnPartnerzyNieRezygnuj", "Nie");
            Assert.DoesNotContain("id=\"PanelPartnerzyBrakDanych\"", c.Page);
            c.Post("btnSprawdz");
            Assert.DoesNotContain("id=\"PanelPartnerzyBrakDanych\"", c.Page);
        }

        [Fact]
        public void FixQuestionAfterLoadingAFileWithDecimalCommas()
        {
            string dir = Path.GetDirectoryName(typeof(EditingTests).Assembly.Location);
            while (!Directory.Exists(Path.Combine(dir, "002_GWA")))
                dir = Path.GetDirectoryName(dir);
            string xml = File.ReadAllText(Path.Combine(dir, "002_GWA", "src", "Wnioski", "4.3", "PustyWniosek.xml"))
                .Replace("<Kategoria val=\"Wkład prywatny\" />\n        <Rok><Suma val=\"0.00\" />", "<Kategoria val=\"Wkład prywatny\" />\n        <Rok><Suma val=\"12,50\" />");
            Assert.Contains("12,50", xml);
            foreach (string answer in new[] { "Fix", "RemoveFixing" })
            {
                EditingClient c = new EditingClient(url);
                c.Upload("wniosek.xml", xml);
                Assert.Contains("w polach liczbowych znajdują się wartości w nieprawidłowym formacie", c.Page);
                Assert.Contains("InvokeMethod(&#39;" + answer + "&#39;)", c.Page);
                c.Tab("divTableSzczegolowyBudzetProjektu", "@ClearQuestion", "", "@" + answer, "");
                Assert.DoesNotContain("Wykonać poprawki?", c.Page);
                Assert.Contains(answer == "Fix" ? "value=\"12.50\"" : "value=\"12,50\"", c.Page);
            }
        }

        [Fact]
        public void LowVisionLinksSwitchTheResourceFolder()
        {
            EditingClient c = new EditingClient(url);
            Assert.Contains("href=\"/Common/styles.css\"", c.Page);
            c.Post("NDW_LinkButton");
            Assert.Contains("href=\"/Common_NDW/styles.css\"", c.Page);
            Assert.Contains("id=\"NDWBack_LinkButton\"", c.Page);
            Assert.DoesNotContain("id=\"NDW_LinkButton\"", c.Page);
            c.Post("NDWBack_LinkButton");
            Assert.Contains("href=\"/Common/styles.css\"", c.Page);
            Assert.Contains("id=\"NDW_LinkButton\"", c.Page);
        }
    }
}
