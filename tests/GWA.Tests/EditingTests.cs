/*
 * Drives the application form through a Browser against a shared WebSite fixture, sending field
 * values and command posts and asserting on the HTML returned. Most tests first set a project
 * period and let the "Date" command generate the budget and schedule tables. They then fill task
 * costs and check derived sums, decimal handling, row and stage commands, postback handling, help
 * callbacks and question panels. Each test, or each loop pass, creates its own Browser so page
 * state does not carry between cases, while the fixture is shared by the whole class.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace GWA.Tests
{
    public class EditingTests : IClassFixture<WebSite>
    {
        /// <summary>
        /// Ids of the page's table containers passed to Tab and Set, plus the XPath of the detailed
        /// budget's task categories, which the removal and fold commands target.
        /// </summary>
        private const string Info = "divTableInformacjeOProjekcie", Szcz = "divTableSzczegolowyBudzetProjektu", Budzet = "divTableBudzetProjektu",
            Harm = "divTableHarmonogramRealizacjiProjektu", Benef = "divTableBeneficjent", SZB = "Wniosek/SzczegolowyBudzetProjektu/Kategoria";
        private readonly WebSite site;
        public EditingTests(WebSite site) => this.site = site;

        /// <summary>
        /// Returns a Browser whose project period is set and whose generated tables are in place;
        /// the assertion fails the test early if the Date command did not rebuild the tables.
        /// </summary>
        private Browser FormWithTables(string from, string to)
        {
            Browser c = new Browser(site);
            c.Set(Info, "1.6 Okres realizacji projektu: od", from, "do", to);
            Assert.Contains("Wygenerowano nowe tabele budżetów i harmonogramu.", c.Cmd("", "Date"));
            c.Cmd("", "AllRows");
            return c;
        }

        // task name, Ilosc and Cena per year; sent with the recalculation asked for after a change
        private static void Fill(Browser c, params string[][] tasks)
        {
            // Opening the detailed budget first makes the zadanie and koszt field names readable
            // from the current page.
            c.Tab(Szcz);
            string[][] z = c.Names("zadanie"), k = c.Names("koszt");
            // For task n, the n-th zadanie field gets the name and the first koszt field gets the
            // label "Koszt n" that Row looks up later; the remaining values go to koszt fields
            // from index 4 on, so the first task's 10, 100.50, 20, 100 land in fields 4 to 7.
            c.Tab(Szcz, tasks.SelectMany((t, n) => new[] { z[n][0], t[0], k[n][0], "Koszt " + n }.Concat(t.Skip(1).SelectMany((v, i) => new[] { k[n][4 + i], v })))
                .Concat(new[] { "@WyliczKosztyOgolem", "" }).ToArray());
        }

        [Fact]
        public void TitleDatesTasksAndRemovalGiveBudgetSums()
        {
            Browser c = FormWithTables("01.03.2011", "30.06.2012");
            Assert.Contains("value=\"Szkolenia dla Łodzi\"", c.Set("divTableTitle", "Tytuł projektu", "Szkolenia dla Łodzi"));
            c.Cmd("", "AllRows");
            Fill(c, new[] { "Szkolenia", "10", "100.50", "20", "100" }, new[] { "Doradztwo", "5", "200", "0", "0" });
            // Each year's value is quantity times price: 10 × 100.50 = 1005.00 and 20 × 100 =
            // 2000.00, for 3005 in all.
            Assert.Equal(new[] { "10", "100.50", "1005.00", "20", "100.00", "2000.00", "3005" }, c.Row("Koszt 0"));
            c.Tab(Budzet);
            // Year one adds the second task's 5 × 200 = 1000 to 1005, giving 2005; year two keeps
            // 2000; the total is 4005.
            Assert.Equal(new[] { "2005", "2000", "4005" }, c.Row("4.1 Koszty ogółem"));
            Assert.Equal(new[] { "1000", "0", "1000" }, c.Row("Zadanie 2: Doradztwo"));

            // removing a task asks the page to recalculate (calculateBudget), which the script does
            c.Tab(Szcz);
            // The last delete link belongs to the last task added, Doradztwo.
            string guid = Regex.Matches(c.Page, "usunZadanie\\(&quot;(\\w+)&quot;\\)").Cast<Match>().Last().Groups[1].Value;
            // The removal response only schedules calculateBudget for that guid, so the sums stay
            // stale until the next line runs the recalculation.
            Assert.Contains("calculateBudget('" + guid + "');", c.Cmd(SZB, "UsunGuid", "", guid, "@@WalidacjaKosztyOgolem", guid + "#"));
            c.Cmd("", "WyliczanieBudzetu");
            c.Tab(Budzet);
            // With Doradztwo gone, year one falls back to 1005 and the total to 3005.
            Assert.Equal(new[] { "1005", "2000", "3005" }, c.Row("4.1 Koszty ogółem"));
            Assert.DoesNotContain("Doradztwo", c.Tab(Harm));
        }

        [Fact]
        public void BudgetRulesIndirectCrossFinancingOwnShareAndPerParticipant()
        {
            // A one-year period gives a single year column, so each budget row shows that year and
            // its total.
            Browser c = FormWithTables("01.01.2012", "31.12.2012");
            Fill(c, new[] { "Szkolenia", "3", "333.335" });
            // the unit price keeps two decimals
            Assert.Equal(new[] { "3", "333.33", "999.99", "999.99" }, c.Row("Koszt 0"));
            // Indirect costs of 100.00 on top of 999.99 of direct costs give the 1099.99 total.
            c.Cmd("", "WyliczanieBudzetu", "", "", c.RowField("KOSZTY POŚREDNIE (4.1.2)"), "100.00");
            Assert.Equal(new[] { "1099.99", "1099.99" }, c.Row("KOSZTY OGÓŁEM (4.1)"));
            // indirect costs as a percentage of the direct costs less cross-financing
            Assert.Equal(new[] { "10", "10" }, c.Row("Koszty pośrednie rozliczane ryczałtem"));
            // Setting the first cost row's third koszt field to T counts that cost as
            // cross-financing.
            c.Cmd("", "WyliczanieBudzetu", "", "", c.Names("koszt")[0][2], "T");
            // 999.99 of 1099.99 is 90.909 percent, shown as 90.91.
            Assert.Equal(new[] { "90.91", "90.91" }, c.Row("jako % (Cross-financing"));
            // With the only cost now cross-financed, the base for the indirect share is zero and
            // the share reads 0.
            Assert.Equal(new[] { "0", "0" }, c.Row("Koszty pośrednie rozliczane ryczałtem"));

            // The two participant counts add up to 10, the divisor for the per-participant cost.
            c.Set("divTableCharakterystykaProjektu", "Osoby bezrobotne", "7", "Osoby zatrudnione", "3");
            c.Tab(Budzet);
            // The own contribution is entered with a decimal comma and still counts as 100.5.
            c.Cmd("", "WyliczanieBudzetu", "", "", c.RowField("4.3 Wkład własny"), "100,5", c.RowField("4.2 Przychód projektu"), "0.019");
            // a yearly value keeps two decimals, as its total does
            Assert.Equal(new[] { "0.01", "0.01" }, c.Row("4.2 Przychód projektu"));
            // 1099.99 less the 100.5 own share and the 0.01 revenue leaves 999.48.
            Assert.Equal(new[] { "999.48", "999.48" }, c.Row("4.4 Wnioskowane dofinansowanie"));
            // 1099.99 over 10 participants is 109.999, shown as 109.99.
            Assert.Equal(new[] { "109.99" }, c.Row("Koszt przypadający na jednego uczestnika"));
        }

        [Fact]
        public void PostedFieldFormsLandAndStaleSequenceIsIgnored()
        {
            Browser c = new Browser(site);
            // A single post mixes a visible field, path-addressed # and ## keys, @ and @@ method
            // keys, and a URL-encoded hfPostBackData pair; the asserts check that each value
            // reaches the page.
            c.Set(Benef, "2.8 Projekt realizowany w partnerstwie", "T", "#Wniosek/DaneProjektu/TytulProjektu", "Tytuł A",
                "##Wniosek/Beneficjent/Partnerzy/Nazwa", "Partner X", "@Row", "Wniosek/Beneficjent/Partnerzy#1#", "@@ClearQuestion", "",
                "hfPostBackData", "%23Wniosek%2FDaneProjektu%2FInstytucja=WUP+%C5%81%C3%B3d%C5%BA");
            Assert.Contains("value=\"Partner X\"", c.Page);
            Assert.Contains("value=\"Tytuł A\"", c.Tab("divTableTitle"));
            Assert.Contains("value=\"WUP Łódź\"", c.Page);
            // A post whose hfSequenceID does not match is dropped, so Tytuł B never replaces Tytuł
            // A.
            c.Tab("divTableTitle", "hfSequenceID", "stale", c.Field("Tytuł projektu"), "Tytuł B");
            Assert.Contains("value=\"Tytuł A\"", c.Tab("divTableTitle"));
        }

        [Fact]
        public void RowCostPhaseFoldAndNewDocumentCommands()
        {
            Browser c = FormWithTables("01.03.2011", "30.06.2012");
            // The Row command on the place list with "1" leaves two rows, each with its own delete
            // link.
            Assert.Equal(2, Regex.Matches(c.Cmd("Wniosek/DaneProjektu/Miejsce", "Row", "", "1"), "usunWiersz").Count);
            c.Tab(Szcz);
            // The task XPath picks the category with that guid whose inner Kategoria is a task, so
            // the v attribute set below applies to that task alone.
            string guid = Regex.Match(c.Page, "dodajKoszt\\(&quot;(\\w+)&quot;\\)").Groups[1].Value, task = SZB + "[@guid='" + guid + "' and Kategoria/@desc='Zadanie']";
            c.Cmd(SZB, "Guid", guid, "2");
            // v = 0 folds the task so none of its cost rows render; v = 1 shows them again, two
            // after the Guid command above.
            c.Cmd(task, "0", "v", "command");
            Assert.Empty(c.Names("koszt"));
            c.Cmd(task, "1", "v", "command");
            Assert.Equal(2, c.Names("koszt").Length);

            c.Tab(Harm);
            // GuidHarmonogram for the task gives two stages with delete buttons, and Usun on the
            // third schedule group's stage leaves one.
            Assert.Equal(2, Regex.Matches(c.Cmd("", "GuidHarmonogram", guid), "value=\"Usuń etap\"").Count);
            Assert.Single(Regex.Matches(c.Cmd("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[3]/Etap", "Usun", "", "3"), "value=\"Usuń etap\""));

            // NowyDokument discards the filled form, leaving no task rows in the detailed budget.
            c.Cmd("", "NowyDokument");
            Assert.DoesNotContain("class=\"zadanie\"", c.Tab(Szcz));
        }

        [Fact]
        public void DateCommandsResizeYearsAndScheduleKeepingMarks()
        {
            Browser c = FormWithTables("01.03.2011", "30.06.2012");
            Assert.Contains("<th colspan=\"12\">2011/2012", c.Tab(Harm));
            // The first select on the project tab whose first option is unchecked is set to
            // checked; this single mark is tracked through the date changes below.
            c.Tab(Info, Regex.Match(c.Page, "<select name=\"(\\$\\d+)\"[^>]*><option value=\"unchecked\">").Groups[1].Value, "checked");
            c.Set(Info, "do", "31.12.2013");
            // Extending the end to December 2013 and running DateZapiszXml adds a four-column 2013
            // schedule header and a third budget year, with the one mark still selected.
            c.Cmd("", "DateZapiszXml");
            Assert.Contains("<th colspan=\"4\">2013", c.Tab(Harm));
            Assert.Single(Regex.Matches(c.Page, "value=\"checked\" selected"));
            Assert.Contains("<th>2011</th><th>2012</th><th>2013</th>", c.Tab(Budzet));

            c.Set(Info, "do", "30.09.2012");
            // Moving the end back to September 2012 drops the 2013 budget column and shrinks 2012
            // in the schedule to three columns.
            c.Cmd("", "DateEksport");
            Assert.Contains("<th>2011</th><th>2012</th><th>Ogółem</th>", c.Tab(Budzet));
            Assert.Contains("<th colspan=\"3\">2012", c.Tab(Harm));

            // the end moves into the next year, then later in it: the marks stay and only the header gets quarter names
            string etap = "#Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[3]/Etap[2]/", dataDo = "#Wniosek/DaneProjektu/OkresRealizacjiProjektu/DataDo";
            c.Cmd("", "Date", "", "", etap + "Rok[3]/Okres[3]", "checked", dataDo, "31.03.2013");
            c.Cmd("", "Date", "", "", etap + "Rok[4]/Okres[1]", "checked", dataDo, "30.06.2013");
            // The earlier mark plus the two set above.
            Assert.Equal(3, Regex.Matches(c.Tab(Harm), "value=\"checked\" selected").Count);
            XmlDocument saved = new XmlDocument();
            // The saved XML is fetched through the download link returned by btnZapiszXml and
            // unzipped before parsing.
            saved.LoadXml(Browser.Unzip(c.Get(Browser.DownloadLink(c.Post("btnZapiszXml"))).Body));
            // No stage period holds anything but empty or checked, so quarter names stay out of
            // the stored marks.
            Assert.Empty(saved.SelectNodes("//Etap[@guid]/Rok/Okres[@val != '' and @val != 'checked']"));
        }

        [Fact]
        public void ContextHelpAnswersOrNotFound()
        {
            Browser c = new Browser(site);
            Assert.Contains("onclick=\"return pokazPomoc('TytulProjektu');\"", c.Page);
            // A page callback with HelpTytulProjektu returns the help text under a pomoc# prefix,
            // while a topic without help returns not found.
            Assert.StartsWith("0|pomoc#<b>Tytuł projektu</b>", c.Post("", "__CALLBACKID", "__Page", "__CALLBACKPARAM", "HelpTytulProjektu"));
            Assert.Equal("0|not found", new Browser(site).Post("", "__CALLBACKID", "__Page", "__CALLBACKPARAM", "HelpStatusPrawny"));
        }

        [Fact]
        public void PartnerQuestionButtons()
        {
            Browser c = new Browser(site);
            // Choosing partnership without naming partners makes btnSprawdz show the no-partners
            // panel.
            c.Set(Benef, "2.8 Projekt realizowany w partnerstwie", "T");
            string panel = "id=\"PanelPartnerzyBrakDanych\"";
            Assert.Contains(panel, c.Post("btnSprawdz"));
            // Anuluj only hides the panel until the next check, while Nie dismisses it for later
            // checks too.
            Assert.DoesNotContain(panel, c.Post("", "btnPartnerzyRezygnujAnuluj", "Anuluj"));
            Assert.Contains(panel, c.Post("btnSprawdz"));
            Assert.DoesNotContain(panel, c.Post("", "btnPartnerzyNieRezygnuj", "Nie"));
            Assert.DoesNotContain(panel, c.Post("btnSprawdz"));
        }

        [Fact]
        public void FixQuestionForDecimalCommas()
        {
            // Each pass uses its own Browser, so the Fix and RemoveFixing answers are checked on
            // fresh pages.
            foreach (string answer in new[] { "Fix", "RemoveFixing" })
            {
                Browser c = new Browser(site);
                c.Tab(Szcz);
                // A comma value in a numeric field, sent with EnableFixing, raises the format
                // question, whose buttons call ClearQuestion and then the chosen answer.
                c.Tab(Szcz, c.RowField("Wkład prywatny"), "12,50", "@EnableFixing", "");
                Assert.Contains("w polach liczbowych znajdują się wartości w nieprawidłowym formacie", c.Page);
                Assert.Contains("InvokeMethod(&#39;ClearQuestion&#39;); InvokeMethod(&#39;" + answer + "&#39;)", c.Page);
                c.Tab(Szcz, "@ClearQuestion", "", "@" + answer, "");
                Assert.DoesNotContain("Wykonać poprawki?", c.Page);
                // Fix rewrites the value with a decimal point; RemoveFixing leaves the comma as
                // entered.
                Assert.Contains(answer == "Fix" ? "value=\"12.50\"" : "value=\"12,50\"", c.Page);
            }
        }

        [Fact]
        public void LowVisionLinksSwitchResourceFolder()
        {
            Browser c = new Browser(site);
            Assert.Contains("href=\"/Common/styles.css\"", c.Page);
            // NDW_LinkButton switches the style links to the Common_NDW folder and swaps in a back
            // link; NDWBack_LinkButton restores Common.
            Assert.Contains("href=\"/Common_NDW/styles.css\"", c.Post("NDW_LinkButton"));
            Assert.Contains("id=\"NDWBack_LinkButton\"", c.Page);
            Assert.Contains("href=\"/Common/styles.css\"", c.Post("NDWBack_LinkButton"));
            Assert.Contains("id=\"NDW_LinkButton\"", c.Page);
        }
    }
}
