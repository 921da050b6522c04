/*
 * Tests engine pieces directly rather than through pages. An EngineRunner created once from
 * WebConfig runs XSL upgrades, task addition, year-header filling and checksums inside InRequest
 * and returns plain strings. The XmlDocClass and Weryfikacja checks run in the test process
 * itself. Several tests parse Wniosek43 afresh, so changes made in one test do not reach another.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using GWA.Defs;
using GWA.Engine;
using GWA.Engine.Adapters;
using Xunit;

namespace GWA.Tests
{
    public class EngineRunner : AspNetRunner
    {
        /// <summary>
        /// Settings the engine reads while running: the normal XSL load mode, the work URL and 4.3
        /// as the default version.
        /// </summary>
        public const string WebConfig = @"<?xml version='1.0'?>
<configuration>
  <configSections>
    <section name='GWA.Properties.Settings' type='System.Configuration.NameValueSectionHandler, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089' />
  </configSections>
  <appSettings><add key='XslLoadMode' value='normal' /></appSettings>
  <GWA.Properties.Settings>
    <add key='WorkUrl' value='~/' />
    <add key='DefaultVersion' value='4.3' />
  </GWA.Properties.Settings>
</configuration>";

        /// <summary>
        /// Loading the stylesheet through GWAApp.LoadTransform means the test covers how the
        /// application loads and runs its upgrade transforms, not just the XSL itself.
        /// </summary>
        public string Upgrade(string stylesheet, string xml)
        {
            return InRequest(() =>
            {
                StringBuilder sb = new StringBuilder();
                using (StringWriter writer = new StringWriter(sb))
                    GWAApp.LoadTransform(stylesheet).Transform(new XmlDocClass(xml), null, writer);
                return sb.ToString();
            });
        }

        // A task's rows added as DodajZadania of version 4.3 adds them; the document afterwards.
        public string AddTask(string xml, string path)
        {
            // Adds one task (count 1) under the given path with a fresh GWAGuid and returns the
            // changed document.
            return InRequest(() =>
            {
                XmlDocClass doc = new XmlDocClass(xml);
                new EngineMethods43().DodajZadanie(path, 1, doc, new GWAGuid());
                return doc.OuterXml;
            });
        }

        public string YearHeaders(string xml)
        {
            return InRequest(() =>
            {
                XmlDocClass doc = new XmlDocClass(xml);
                // Fills the budget table's year headers from the project period.
                new EngineMethods43().uzupelnijNaglowikiLat_Budzet(doc);
                return doc.OuterXml;
            });
        }

        public string[] CheckSums(params string[] documents)
        {
            // Each document is parsed anew and summed in one request, so the results can be
            // compared by position.
            return InRequest(() => Array.ConvertAll(documents, xml => new EngineMethods43().UpdateCheckSum(new XmlDocClass(xml))));
        }
    }

    public class EngineTests
    {
        /// <summary>
        /// Static, so the domain is set up once for every test in the class.
        /// </summary>
        private static readonly EngineRunner runner = AspNetDomain.Create<EngineRunner>(EngineRunner.WebConfig);

        /// <summary>
        /// DataDo is in ISO form while DataOd uses dots; Nazwa carries a $ id and Wojewodztwo a
        /// plain one; the checksum, error list and dictionaries let Clean and UpdateCheckSum be
        /// checked.
        /// </summary>
        private const string Wniosek43 = "<Dokumenty><Wniosek><NumerWersji val='4.3'/><DaneProjektu>"
            + "<TytulProjektu val='Szkolenia'/><OkresRealizacjiProjektu><DataOd val='01.03.2011'/><DataDo val='2012-02-29'/></OkresRealizacjiProjektu>"
            + "</DaneProjektu><Beneficjent><Nazwa val='Firma' id='$2'/><Wojewodztwo val='12' id='woj'/></Beneficjent></Wniosek>"
            + "<SumaKontrolna>0</SumaKontrolna><ListaBledow><Blad opisBledu='x'/></ListaBledow><Slowniki><Wojewodztwa/></Slowniki></Dokumenty>";

        [Fact]
        public void CompiledTransformUpgrades32To43ThroughLoadTransform()
        {
            string stylesheet = Path.Combine(RepoPaths.Root, "002_GWA/src/Wnioski/3.2/Upgrade43.xsl");
            string upgraded = runner.Upgrade(stylesheet, "<Dokumenty><Wniosek><NumerWersji val='3.2'/>"
                + "<KlasyfikacjaProjektu><WTymZatrudnieniWMalychISrednichPrzedsiebiorstwach val='5'/></KlasyfikacjaProjektu>"
                + "<Beneficjent><Nazwa val='Firma'/><Regon val='123'/><KodPocztowy val='00-950'/><CzyPartnerzy/></Beneficjent>"
                + "</Wniosek><SumaKontrolna>1</SumaKontrolna></Dokumenty>");

            // The upgrade sets version 4.3, drops Beneficjent/Nazwa, adds NieDotyczy under Regon
            // and FormatKodu under KodPocztowy, renames the employment field, and keeps the
            // checksum value 1.
            XmlDocClass doc = new XmlDocClass(upgraded);
            Assert.Equal("4.3", doc.WersjaWnioskuVal);
            Assert.Null(doc.Wniosek.SelectSingleNode("Beneficjent/Nazwa"));
            Assert.NotNull(doc.Wniosek.SelectSingleNode("Beneficjent/Regon[@val='123']/NieDotyczy"));
            Assert.NotNull(doc.Wniosek.SelectSingleNode("Beneficjent/KodPocztowy[@val='00-950']/FormatKodu"));
            Assert.NotNull(doc.Wniosek.SelectSingleNode("KlasyfikacjaProjektu/WTymZatrudnieniWMalychPrzedsiebiorstwach"));
            Assert.Equal("1", doc.SumaKontrolnaVal);
        }

        [Fact]
        public void CheckSumIgnoresWorkingDataButNotValues()
        {
            XmlDocClass worked = new XmlDocClass(Wniosek43);
            // Refreshed ids and a v attribute count as working data and must leave the sum
            // unchanged, while a changed title value must give a different one.
            worked.XmlRefreshIds(true);
            ((XmlElement)worked.Wniosek.SelectSingleNode("DaneProjektu")).SetAttribute("v", "1");
            XmlDocClass changed = new XmlDocClass(Wniosek43);
            ((XmlElement)changed.Wniosek.SelectSingleNode("DaneProjektu/TytulProjektu")).SetAttribute("val", "Inny");

            string[] sums = runner.CheckSums(Wniosek43, worked.OuterXml, changed.OuterXml);

            Assert.NotEqual("0", sums[0]);
            Assert.Equal(sums[0], sums[1]);
            Assert.NotEqual(sums[0], sums[2]);
        }

        [Fact]
        public void FieldIdsAreNumberedAndCleanedWithWorkingNodes()
        {
            XmlDocClass doc = new XmlDocClass(Wniosek43);
            doc.XmlRefreshIds(true);

            // Numbering follows the elements with a val in document order (NumerWersji,
            // TytulProjektu, DataOd, DataDo, Nazwa), so Nazwa's old $2 becomes $5, while
            // Wojewodztwo keeps its non-$ id woj.
            Assert.Equal("$1", ((XmlElement)doc.Wniosek.SelectSingleNode("NumerWersji")).GetAttribute("id"));
            Assert.Equal("$5", ((XmlElement)doc.Wniosek.SelectSingleNode("Beneficjent/Nazwa")).GetAttribute("id"));
            Assert.Equal("woj", ((XmlElement)doc.Wniosek.SelectSingleNode("Beneficjent/Wojewodztwo")).GetAttribute("id"));

            // Clean(false, false) strips the $ ids but keeps the dictionaries and the error list;
            // Clean(true) removes both of those as well, still keeping woj.
            doc.Clean(false, false);
            Assert.Null(doc.SelectSingleNode("//@id[starts-with(., '$')]"));
            Assert.NotNull(doc.Slowniki);
            Assert.NotNull(doc.SelectSingleNode("Dokumenty/ListaBledow/Blad"));

            doc.Clean(true);
            Assert.Null(doc.Slowniki);
            Assert.Null(doc.SelectSingleNode("Dokumenty/ListaBledow"));
            Assert.Equal("woj", ((XmlElement)doc.Wniosek.SelectSingleNode("Beneficjent/Wojewodztwo")).GetAttribute("id"));
        }

        [Fact]
        public void ProjectDatesReadInBothFormats()
        {
            XmlDocClass doc = new XmlDocClass(Wniosek43);
            // DataOd is read from the dotted form and DataDo from the ISO form; 2012-02-29 is
            // valid because 2012 is a leap year.
            Assert.Equal(new DateTime(2011, 3, 1), doc.DataOd);
            Assert.Equal(new DateTime(2012, 2, 29), doc.DataDo);
            ((XmlElement)doc.Wniosek.SelectSingleNode("DaneProjektu/OkresRealizacjiProjektu/DataDo")).SetAttribute("val", "31.02.2012");
            // An impossible date such as 31 February reads as null.
            Assert.Null(doc.DataDo);
        }

        [Fact]
        public void AddedTaskPassesOverCommentsInItsTemplate()
        {
            // The template holds comments between and inside its elements, and the added copy has
            // to be built past them.
            XmlDocClass doc = new XmlDocClass(runner.AddTask("<Dokumenty><Wniosek><SzczegolowyBudzetProjektu><Kategoria add='1' break='1' guid=''>"
                + "<!-- wzór zadania --><Kategoria val='' break='1'/><Rok val='2012' break='1'><!-- rok --><Suma val='0' break='1'><!-- suma --></Suma></Rok>"
                + "</Kategoria></SzczegolowyBudzetProjektu></Wniosek></Dokumenty>", "Wniosek/SzczegolowyBudzetProjektu/Kategoria"));

            XmlNodeList zadania = doc.Wniosek.SelectNodes("SzczegolowyBudzetProjektu/Kategoria");
            Assert.Equal(2, zadania.Count);
            // The template keeps break 1 on its year sum while the added task gets 0, and the new
            // task gets a 32-character guid.
            Assert.Equal("1", ((XmlElement)zadania[0].SelectSingleNode("Rok/Suma")).GetAttribute("break"));
            Assert.Equal("0", ((XmlElement)zadania[1].SelectSingleNode("Rok/Suma")).GetAttribute("break"));
            Assert.Equal(32, ((XmlElement)zadania[1]).GetAttribute("guid").Length);
        }

        [Fact]
        public void YearHeadersFillTheColumnsOfTheHeaderRow()
        {
            XmlDocClass doc = new XmlDocClass(runner.YearHeaders("<Dokumenty><Wniosek><DaneProjektu><OkresRealizacjiProjektu><DataOd val='01.03.2011'/>"
                + "<DataDo val='31.12.2013'/></OkresRealizacjiProjektu></DaneProjektu><BudzetProjektu><KategoriaWydatku><Kategoria><Kategoria val='Kategoria'/>"
                + "<Rok val=''/><Rok val=''/></Kategoria></KategoriaWydatku></BudzetProjektu></Wniosek></Dokumenty>"));
            // The period spans 2011 to 2013, but the row has only two Rok cells, so just the first
            // two years are written.
            Assert.Equal(new[] { "2011", "2012" }, doc.Wniosek.SelectNodes("BudzetProjektu/KategoriaWydatku/Kategoria/Rok/@val").Cast<XmlNode>().Select(a => a.Value));
        }

        [Theory]
        [InlineData("5260250274", true)]
        [InlineData("5260250275", false)]
        [InlineData("526025027", false)]
        [InlineData("52602502a4", false)]
        public void NipCheckDigit(string nip, bool valid)
        {
            // 5260250274 passes the NIP check digit; a changed last digit fails, as do nine digits
            // and a letter.
            Assert.Equal(valid, Weryfikacja.NIP(nip));
        }
    }
}
