/*
 * Checks a 7.5 form opened from its own file through Generator.aspx: its tabs, the goal,
 * indicator, task and risk commands of part III, the changes made when action 9.5 is chosen, the
 * character limits and messages of the Sprawdź check, saving and reopening with a checksum, and
 * the preview and PDF. Open75 reads the empty 7.5 form from the application folder, gives it a
 * title and uploads it. Each test starts there. Form75BudgetTests uses the same method, so every
 * 7.5 test starts from the same file.
 */
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static GWA.Tests.Browser;

namespace GWA.Tests
{
    // A 7.5 form opened from its file (the version's empty form with a title), edited through Generator.aspx served by the
    // host's server: its tabs, the commands of section III, Sprawdź, saving and opening, preview and PDF.
    public class Form75Tests : IClassFixture<WebSite>
    {
        /// <summary>
        /// K prefixes the part III field keys, Cele selects its goals, and Charakt is the id of the
        /// part III tab.
        /// </summary>
        private const string K = "Wniosek/KlasyfikacjaProjektu/", Cele = K + "CeleProjektu/CelProjektu", Charakt = "divTableCharakterystykaProjektu";
        private readonly WebSite site;

        public Form75Tests(WebSite site) => this.site = site;

        private Browser Open75() => Open75(new Browser(site), site);

        // Opens the 7.5 empty form with a title, as a file the user has, in the given browser.
        internal static Browser Open75(Browser s, WebSite site)
        {
            // The file comes from the application folder the fixture serves. Only the empty title
            // attribute is replaced, and if that exact text is missing the form is uploaded
            // without a title.
            string xml = File.ReadAllText(Path.Combine(site.App, "Wnioski", "7.5", "PustyWniosek.xml"))
                .Replace("<TytulProjektu val=\"\" />", "<TytulProjektu val=\"Projekt 7.5\" />");
            // The upload must answer that the form will be edited in version 7.5; otherwise the
            // test using it fails here.
            Assert.Contains("Wniosek będzie edytowany w wersji 7.5.", s.Upload("wniosek75.xml", Encoding.UTF8.GetBytes(xml)));
            return s;
        }

        [Fact]
        public void A75FileOpensInItsVersionEveryTabRendersAndNewFormIs43()
        {
            Browser s = Open75();
            string title = s.Tab("divTableTitle");
            Assert.Contains("class=\"wersja\">7.5<", title);
            Assert.Contains("value=\"Projekt 7.5\"", title);
            foreach (string[] tab in new[] { new[] { "divTableInformacjeOProjekcie", "I. Informacje" }, new[] { "divTableBeneficjent", "II. Projektodawca" },
                new[] { Charakt, "III. Charakterystyka" }, new[] { "divTableSzczegolowyBudzetProjektu", "IV. Szczegółowy budżet" },
                new[] { "divTableBudzetProjektu", "IV. Budżet projektu" }, new[] { "divTableHarmonogramRealizacjiProjektu", "V. Harmonogram" },
                new[] { "divTableOswiadczenia", "VI. Oświadczenia" } })
                Assert.Contains("<h3>" + tab[1], s.Tab(tab[0]));
            // A new document started from the 7.5 form is version 4.3.
            Assert.Contains("class=\"wersja\">4.3<", s.Cmd("", "NowyDokument"));
        }

        [Fact]
        public void GoalsAndIndicatorsAreAddedAndRemovedAndTheTotalIsKPlusM()
        {
            Browser s = Open75();
            s.Tab(Charakt);
            const string Glowny = Cele + "[@czyCelGlowny='T']/SzczegolyCelu[1]/";
            // The indicator gets a target value of 5 in K and 3 in M. The row reads three zeros,
            // then 5, 3 and their sum, 8.
            s.Cmd("1", "DodajWskaznik", "", "1", "#" + Glowny + "Wskaznik", "Liczba osób", "#" + Glowny + "WartoscDocelowaWskaznika/K", "5",
                "#" + Glowny + "WartoscDocelowaWskaznika/M", "3");
            string[][] wskazniki = s.Names("wskaznik");
            // Adding one indicator gives three indicator field groups, counted by their names.
            Assert.Equal(3, wskazniki.Length);
            Assert.Matches("name=\"" + Regex.Escape(wskazniki[0][0]) + "\" id=\"[^\"]*\" value=\"Liczba osób\"", s.Page);
            Assert.Equal(new[] { "0", "0", "0", "5", "3", "8" }, s.Row("Liczba osób"));

            s.Cmd("1", "DodajCel", "", "1");
            s.Cmd("2", "DodajWskaznikSzczeg", "", "1");
            // A new specific goal and an indicator for it raise the count to five. Removing that
            // indicator and then the goal brings it back to three.
            Assert.Equal(5, s.Names("wskaznik").Length);
            s.Cmd("1", "UsunWskaznik", "", "2");
            s.Cmd("", "UsunCel", "", "1");
            Assert.Equal(3, s.Names("wskaznik").Length);
            Assert.DoesNotContain("Cel szczegółowy 2", s.Page);
        }

        [Fact]
        public void TasksOfPartIIIReachTheBudgetsAndTheScheduleAndLeaveThemWhenRemoved()
        {
            Browser s = Open75();
            s.Tab(Charakt, "#" + Cele + "[@czyCelGlowny='N']", "Cel A");
            // One management task, with "Koordynacja" as its description, and two normal tasks are
            // entered. After that, three task fields must exist.
            s.Cmd("", "DodajZadanieCharakterystyka", "", "2", "##" + K + "Zadania/Zadanie[@rodzaj='ZarzadzanieProjektem']/OpisSzczegolowy", "Koordynacja");
            s.Cmd("", "DodajZadanieCharakterystyka", "", "3", "#" + K + "Zadania/Zadanie[@rodzaj='Normal'][1]", "Szkolenia");
            s.Cmd("", "", "", "", "#" + K + "Zadania/Zadanie[@rodzaj='Normal'][2]", "Doradztwo");
            Assert.Equal(3, s.Names("zadanie").Length);
            // The specific goal "Cel A", set on the first line of the test, is chosen for the
            // first normal task and must show as selected.
            s.Cmd("3", "DodajCeleZadania", "", "1", "#" + K + "Zadania/Zadanie[@rodzaj='Normal'][1]/CeleSzczegolowe/CelSzczegolowy", "Cel A");
            Assert.Contains("<option value=\"Cel A\" selected=\"selected\">Cel A</option>", s.Page);
            foreach (string tab in new[] { "divTableSzczegolowyBudzetProjektu", "divTableBudzetProjektu", "divTableHarmonogramRealizacjiProjektu" })
                Assert.Matches("Szkolenia(.|\\n)*Doradztwo", s.Tab(tab));

            // Removing task 3 removes Szkolenia from all three tabs. Doradztwo and the management
            // task stay.
            s.Cmd("", "UsunZadanieCharakterystyka", "", "3");
            Assert.Contains("Koordynacja", s.Tab(Charakt));
            foreach (string tab in new[] { "divTableSzczegolowyBudzetProjektu", "divTableBudzetProjektu", "divTableHarmonogramRealizacjiProjektu" })
            {
                string page = s.Tab(tab);
                Assert.DoesNotContain("Szkolenia", page);
                Assert.Contains("Doradztwo", page);
            }
        }

        [Fact]
        public void RiskTableComesWithAnInnovativeProjectAndItsSituationsAreAddedAndRemoved()
        {
            Browser s = Open75();
            // Without an innovative project, the tab shows the note about the risk table in place
            // of the risk table.
            Assert.Contains("Tabela ryzyka dotyczy projektów innowacyjnych", s.Tab(Charakt));
            s.Cmd("", "ZmianaProjektuInowacyjnego", "", "", "#Wniosek/DaneProjektu/ProjektInnowacyjny", "T");
            s.Tab(Charakt);
            // Once the project is marked as innovative, the risk table appears with one situation.
            Assert.Single(s.Names("sytuacja"));
            s.Cmd("1", "DodajSytuacjeRyzyka", "", "1", "#" + K + "Ryzyko/CelSzczegolowy[@rodzaj='Normal']/SytuacjeRyzyka/Sytuacja", "Brak uczestników");
            Assert.Equal(2, s.Names("sytuacja").Length);
            // The added second situation is removed, and the first one keeps its text.
            s.Cmd("1", "UsunSytuacjeRyzyka", "", "2");
            Assert.Contains("Brak uczestników", s.Page);
            Assert.Single(s.Names("sytuacja"));

            s.Cmd("", "ZmianaProjektuInowacyjnego", "", "", "#Wniosek/DaneProjektu/ProjektInnowacyjny", "N");
            Assert.Contains("Tabela ryzyka dotyczy projektów innowacyjnych", s.Tab(Charakt));
        }

        [Fact]
        public void Action95ClearsTheTransnationalTaskAndResetsIndicatorsAndEffects()
        {
            Browser s = Open75();
            const string Glowny = Cele + "[@czyCelGlowny='T']/SzczegolyCelu[1]/";
            // The transnational component is turned on, a transnational task is entered, one
            // indicator is added and a goal is added. This gives three indicators and two effects.
            s.Tab(Charakt, "#Wniosek/DaneProjektu/ProjektZKomponentemPonadnarodowym", "T",
                "#" + K + "Zadania/Zadanie[@rodzaj='PonadNarodowe']/OpisSzczegolowy", "Wymiana doświadczeń");
            s.Cmd("1", "DodajWskaznik", "", "1", "#" + Glowny + "Wskaznik", "Liczba osób", "#" + Glowny + "WartoscDocelowaWskaznika/K", "5");
            s.Cmd("", "DodajCelProjektu", "", "1");
            Assert.Contains("Wymiana doświadczeń", s.Page);
            Assert.Equal(new[] { 3, 2 }, new[] { s.Names("wskaznik").Length, s.Names("efekt").Length });

            // Choosing action 9.5 clears the transnational task and the entered indicator, and the
            // counts drop to two indicators and one effect. They stay so even after the component
            // is set to "T" again.
            s.Cmd("", "Wybrano95", "", "", "#Wniosek/DaneProjektu/NumerINazwaDzialania", "9.5. Oddolne inicjatywy edukacyjne na obszarach wiejskich");
            s.Tab(Charakt, "#Wniosek/DaneProjektu/ProjektZKomponentemPonadnarodowym", "T");
            Assert.DoesNotContain("Wymiana doświadczeń", s.Page);
            Assert.DoesNotContain("Liczba osób", s.Page);
            Assert.Equal(new[] { 2, 1 }, new[] { s.Names("wskaznik").Length, s.Names("efekt").Length });
        }

        [Fact]
        public void CheckCountsTheCharactersOfPartIIIAgainstTheLimitOfTheAction()
        {
            Browser s = Open75();
            // "projekt " repeated 2000 times is 16000 characters. That is over the part III limit
            // checked for action 9.5 and not over the one for 9.1.
            string text = new StringBuilder().Insert(0, "projekt ", 2000).ToString();
            const string Dzialanie = "#Wniosek/DaneProjektu/NumerINazwaDzialania", Limit = "Łączna liczba znaków części III przekracza limit";
            Assert.Contains(Limit, s.Post("btnSprawdz", "#" + K + "PotencjalProjektodawcy", text, Dzialanie, "9.5. Oddolne inicjatywy edukacyjne na obszarach wiejskich"));
            Assert.DoesNotContain(Limit, s.Post("btnSprawdz", Dzialanie, "9.1. Wyrównywanie szans edukacyjnych i zapewnienie wysokiej jakości usług edukacyjnych świadczonych w systemie oświaty"));

            s.Cmd("", "ZmianaProjektuInowacyjnego", "", "", "#Wniosek/DaneProjektu/ProjektInnowacyjny", "T");
            const string Ryzyko = "Liczba znaków tabeli ryzyka (3.4) przekracza 5000";
            string sytuacja = "#" + K + "Ryzyko/CelSzczegolowy[@rodzaj='Normal']/SytuacjeRyzyka/Sytuacja";
            // 5000 characters in one risk situation does not break the 5000 limit of the risk
            // table. Adding three more in the prevention field does.
            Assert.DoesNotContain(Ryzyko, s.Post("btnSprawdz", sytuacja, text.Substring(0, 5000)));
            Assert.Contains(Ryzyko, s.Post("btnSprawdz", sytuacja + "/Zapobieganie", "xyz"));
        }

        [Fact]
        public void CheckNamesAnEmptyMainGoalOfPartIII()
        {
            Browser s = Open75();
            string page = s.Post("btnSprawdz");
            // With the main goal empty, the check names section 3.1.1. Once a main goal is
            // entered, section 3.1.2 is named instead.
            Assert.Contains("3.1.1 Cel główny</a>: Cel główny projektu nie może pozostać pusty", page);
            s.Tab(Charakt);
            page = s.Post("btnSprawdz", "#" + Cele + "[@czyCelGlowny='T']", "Aktywizacja");
            Assert.DoesNotContain("3.1.1 Cel główny</a>", page);
            Assert.Contains("3.1.2 Cele szczegółowe</a>", page);
        }

        [Fact]
        public void SavedFormOpensAgainWithItsValuesAndChecksum()
        {
            Browser s = Open75();
            s.Tab(Charakt, "#" + Cele + "[@czyCelGlowny='T']", "Aktywizacja");
            s.Cmd("", "DodajZadanieCharakterystyka", "", "2");
            s.Tab(Charakt, "#" + K + "Zadania/Zadanie[@rodzaj='Normal']", "Szkolenia komputerowe");
            string link = DownloadLink(s.Post("btnZapiszXml"));
            byte[] file = s.Get(link).Body;
            // The saved file is a zip, and its XML must still carry version 7.5.
            string xml = Unzip(file);
            Assert.Contains("<NumerWersji val=\"7.5\"", xml);

            Browser t = new Browser(site);
            // The file is opened in a new session. The checksum shown there must match the one
            // from a third session, so the same file gives the same checksum.
            string opened = t.Upload(link, file);
            Match sum = Regex.Match(opened, "Suma kontrolna zaktualizowanego dokumentu wynosi: ([0-9A-F-]+)");
            Assert.True(sum.Success, opened);
            Assert.Contains("value=\"Aktywizacja\"", t.Tab(Charakt));
            Assert.Contains("value=\"Szkolenia komputerowe\"", t.Page);
            Assert.Contains("Suma kontrolna zaktualizowanego dokumentu wynosi: " + sum.Groups[1].Value, new Browser(site).Upload(link, file));
        }

        [Fact]
        public void PreviewAndPdfShowTheTitleAndTheTask()
        {
            Browser s = Open75();
            s.Cmd("", "DodajZadanieCharakterystyka", "", "2");
            s.Tab(Charakt, "#" + K + "Zadania/Zadanie[@rodzaj='Normal']", "Szkolenia komputerowe");
            s.Post("btnPodglad");
            // The preview is read in the same session after the button is posted. The PDF link
            // comes from the generate button's reply.
            string preview = s.Get("Podglad.aspx").Text;
            Assert.Contains("<td>Projekt 7.5</td>", preview);
            Assert.Contains("<td>Szkolenia komputerowe</td>", preview);
            string pdf = ExportTests.PdfText(s.Get(DownloadLink(s.Post("btnWygeneruj"), "[^']*\\.pdf")).Body);
            Assert.Contains("Projekt 7.5", pdf);
            Assert.Contains("Szkolenia komputerowe", pdf);
        }
    }
}
