/*
 * Counts the characters of free-text answers in the application XML and compares them with limits,
 * upgrades a document when it is loaded, and inserts or restores schedule phases. The counting
 * methods rewrite each field they count in the document itself. They remove carriage returns and
 * split long unbroken runs through BreakLongString, then add up the new lengths, so any check also
 * changes the session document. GetIloscZnakowCzesc3 chooses the limit and the check methods
 * compare the counted sum with it. LoadXml runs the base load, patches labels and elements, then
 * recomputes the checksum and the budget years. RestoreLostPhases compares phase counts between an
 * old and a new document and rebuilds the missing phases, partly through AddPhaseToTask.
 */
using System;
using System.Linq;
using System.Xml;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace GWA.Defs
{
    public partial class EngineMethods64 : EngineMethods53
    {
        /// <summary>
        /// A total equal to the limit still passes; for example, 20000 counted against a 20000
        /// limit returns true.
        /// </summary>
        public override bool IloscZnakowCzesc3Check()
        {
            XmlDocClass doc = GWASession.CurrentXmlDoc;

            int iloscZnakow = GetIloscZnakowCzesc3();
            int ilosc = 0;

            ilosc = IloscZnakowCzesc3Calculate(doc);

            if (ilosc > iloscZnakow)
            {
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// The same comparison, for the risk table only, against a fixed limit of 5000 characters.
        /// </summary>
        public override bool IloscZnakowCzesc3CheckTable34()
        {
            XmlDocClass doc = GWASession.CurrentXmlDoc;
            int iloscZnakow = 5000;
            int ilosc = 0;

            ilosc = IloscZnakowCzesc3Tabela34Calculate(doc);

            if (ilosc > iloscZnakow)
            {
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Picks the limit in this order: an innovative project 'T' gives 35000. Otherwise partners
        /// 'T' gives 30000 or 25000, depending on the cost threshold. Otherwise the three listed
        /// action names give 15000. Otherwise the result is 25000 or 20000 by the threshold.
        /// Example: no innovation, no partners, an unlisted action and a total of 2 500 000 returns
        /// 25000.
        /// </summary>
        public int GetIloscZnakowCzesc3()
        {
            XmlDocClass doc = GWASession.CurrentXmlDoc;

            // Each of these nodes must exist and have a val attribute, otherwise the .Attributes
            // dereference fails.
            string projektInnowacyjny = doc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/ProjektInnowacyjny").Attributes["val"].Value;
            string czyPartnerzy = doc.DocumentElement.SelectSingleNode("Wniosek/Beneficjent/CzyPartnerzy").Attributes["val"].Value;
            // Reads Razem of the category whose nested Kategoria has the overall-cost label; dots
            // become commas before parsing.
            string wydatkiOgolem = doc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[./Kategoria/@val = 'KOSZTY OGÓŁEM (4.1)']/Razem").Attributes["val"].Value.Replace('.', ',');

            double wydatkiOgolemDouble;
            // TryParse uses the current culture and leaves 0 on failure, so an unparsable total
            // counts as below the threshold.
            double.TryParse(wydatkiOgolem, out wydatkiOgolemDouble);

            // The threshold is inclusive: exactly 2 000 000 already selects the higher limits.
            bool wydatkiOgolemB = (wydatkiOgolemDouble >= 2000000);

            string dzialanie = doc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/NumerINazwaDzialania").Attributes["val"].Value;

            if (projektInnowacyjny == "T")
                return 35000;

            else
                if (czyPartnerzy == "T")
                    if (wydatkiOgolemB)
                        return 30000;
                    else
                        return 25000;

            else
                    if (dzialanie == "6.3. Inicjatywy lokalne na rzecz podnoszenia poziomu aktywności zawodowej na obszarach wiejskich" ||
                   dzialanie == "7.3. Inicjatywy lokalne na rzecz aktywnej integracji" ||
                   dzialanie == "9.5. Oddolne inicjatywy edukacyjne na obszarach wiejskich")
                return 15000;

            else
                if (wydatkiOgolemB)
                    return 25000;
                else
                    return 20000;
        }

        /// <summary>
        /// Each field is cleaned of carriage returns and passed through BreakLongString with 30,
        /// written back, and then measured. Because the length is taken after the rewrite, the
        /// inserted spaces count too: a single 70-character word adds 72.
        /// </summary>
        public int IloscZnakowCzesc3Calculate(XmlDocClass xmlDoc)
        {
            int ilosc = 0;

            string celProjektuLongText = xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/CelProjektu").Attributes["val"].Value;
            xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/CelProjektu").Attributes["val"].Value = BreakLongString(xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/CelProjektu").Attributes["val"].Value.Replace(((char)13).ToString(), ""), 30);
            ilosc = ilosc + xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/CelProjektu").Attributes["val"].Value.Replace(((char)13).ToString(), "").Length;


            xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/GrupyDocelowe").Attributes["val"].Value = BreakLongString(xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/GrupyDocelowe").Attributes["val"].Value.Replace(((char)13).ToString(), ""), 30);
            ilosc = ilosc + xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/GrupyDocelowe").Attributes["val"].Value.Replace(((char)13).ToString(), "").Length;

            xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/PotencjalProjektodawcy").Attributes["val"].Value = BreakLongString(xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/PotencjalProjektodawcy").Attributes["val"].Value.Replace(((char)13).ToString(), ""), 30);
            ilosc = ilosc + xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/PotencjalProjektodawcy").Attributes["val"].Value.Replace(((char)13).ToString(), "").Length;

            // The project-management task is counted here on its own; the rodzaj filter in the
            // task loop below leaves it out, so it is counted only once.
            xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj='ZarzadzanieProjektem']/OpisSzczegolowy").Attributes["val"].Value = BreakLongString(xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj='ZarzadzanieProjektem']/OpisSzczegolowy").Attributes["val"].Value.Replace(((char)13).ToString(), ""), 30);
            ilosc = ilosc + xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj='ZarzadzanieProjektem']/OpisSzczegolowy").Attributes["val"].Value.Replace(((char)13).ToString(), "").Length;

            // Only non-template goals count. In XPath, != is false when czyCelGlowny is absent, so
            // goals without that attribute are skipped as well. The goal's own val is counted
            // without being rewritten, while the ZrodloWerfikacji of each SzczegolyCelu row is
            // broken and counted.
            XmlNodeList cels = xmlDoc.DocumentElement.SelectNodes("//Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektu[@czyCelGlowny!='Template']");
            foreach (XmlNode node in cels)
            {
                ilosc = ilosc + node.Attributes["val"].Value.Replace(((char)13).ToString(), "").Length;

                XmlNodeList cels2 = node.SelectNodes("SzczegolyCelu");
                foreach (XmlNode node2 in cels2)
                {
                    node2.SelectSingleNode("ZrodloWerfikacji").Attributes["val"].Value = BreakLongString(node2.SelectSingleNode("ZrodloWerfikacji").Attributes["val"].Value.Replace(((char)13).ToString(), ""), 30);
                    ilosc = ilosc + node2.SelectSingleNode("ZrodloWerfikacji").Attributes["val"].Value.Replace(((char)13).ToString(), "").Length;

                }
            }

            cels = xmlDoc.DocumentElement.SelectNodes("//Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj!='Template' and @rodzaj!='ZarzadzanieProjektem']");
            foreach (XmlNode node in cels)
            {
                node.SelectSingleNode("OpisSzczegolowy").Attributes["val"].Value = BreakLongString(node.SelectSingleNode("OpisSzczegolowy").Attributes["val"].Value.Replace(((char)13).ToString(), ""), 30);
                ilosc = ilosc + node.SelectSingleNode("OpisSzczegolowy").Attributes["val"].Value.Replace(((char)13).ToString(), "").Length;
            }

            // For each impact row only OpisWplywuRealizacji is counted; OczekiwanyEfekt is not.
            cels = xmlDoc.DocumentElement.SelectNodes("//Wniosek/KlasyfikacjaProjektu/OddzialywaniaProjektu/OddzialywanieProjektu[@rodzaj!='Template']");
            foreach (XmlNode node in cels)
            {
                node.SelectSingleNode("OpisWplywuRealizacji").Attributes["val"].Value = BreakLongString(node.SelectSingleNode("OpisWplywuRealizacji").Attributes["val"].Value.Replace(((char)13).ToString(), ""), 30);
                ilosc = ilosc + node.SelectSingleNode("OpisWplywuRealizacji").Attributes["val"].Value.Replace(((char)13).ToString(), "").Length;
            }

            return ilosc;
        }

        /// <summary>
        /// Counts four texts for each risk Sytuacja under a non-template CelSzczegolowy: its own
        /// val, SposobIdentyfikacji, Zapobieganie and Minimalizowanie. The second loop reads the
        /// values the first loop rewrote, so break spaces are counted. With no rows it returns 0,
        /// which EngineMethods75 uses to tell whether the risk table holds text.
        /// </summary>
        public int IloscZnakowCzesc3Tabela34Calculate(XmlDocClass xmlDoc)
        {
            int ilosc = 0;

            XmlNodeList cels = xmlDoc.DocumentElement.SelectNodes("//Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy[@rodzaj!='Template']");
            foreach (XmlNode node in cels)
            {
                XmlNodeList cels2 = node.SelectNodes("SytuacjeRyzyka/Sytuacja");
                foreach (XmlNode node2 in cels2)
                {
                    node2.Attributes["val"].Value = BreakLongString(node2.Attributes["val"].Value.Replace(((char)13).ToString(), ""), 30);
                    node2.SelectSingleNode("SposobIdentyfikacji").Attributes["val"].Value = BreakLongString(node2.SelectSingleNode("SposobIdentyfikacji").Attributes["val"].Value.Replace(((char)13).ToString(), ""), 30);
                    node2.SelectSingleNode("Zapobieganie").Attributes["val"].Value = BreakLongString(node2.SelectSingleNode("Zapobieganie").Attributes["val"].Value.Replace(((char)13).ToString(), ""), 30);
                    node2.SelectSingleNode("Minimalizowanie").Attributes["val"].Value = BreakLongString(node2.SelectSingleNode("Minimalizowanie").Attributes["val"].Value.Replace(((char)13).ToString(), ""), 30);
                }

                foreach (XmlNode node2 in cels2)
                {
                    ilosc += node2.Attributes["val"].Value.Replace(((char)13).ToString(), "").Length;
                    ilosc += node2.SelectSingleNode("SposobIdentyfikacji").Attributes["val"].Value.Replace(((char)13).ToString(), "").Length;
                    ilosc += node2.SelectSingleNode("Zapobieganie").Attributes["val"].Value.Replace(((char)13).ToString(), "").Length;
                    ilosc += node2.SelectSingleNode("Minimalizowanie").Attributes["val"].Value.Replace(((char)13).ToString(), "").Length;
                }
            }
            return ilosc;
        }

        /// <summary>
        /// Repeatedly finds the first run of CharsToBreakAfter or more non-whitespace characters
        /// and inserts a space after its first CharsToBreakAfter-1 characters. With 30, a
        /// 70-character word becomes 29 + space + 41. It then becomes 29 + space + 29 + space + 12
        /// and stops, because 12 &lt; 30.
        /// </summary>
        public string BreakLongString(string SubjectString, int CharsToBreakAfter)
        {
            // The pattern also matches runs of exactly n characters, so a 30-character word with n
            // = 30 becomes 29 characters, a space and 1 character.
            string Pattern = "\\S{" + CharsToBreakAfter + ",}";
            int i = 0;
            bool finded = System.Text.RegularExpressions.Regex.IsMatch(SubjectString, Pattern);
            while (finded)
            {
                i++;
                string tmp = System.Text.RegularExpressions.Regex.Match(SubjectString, Pattern).Value;
                // string.Replace changes every occurrence of the prefix in the whole string, so
                // identical long words elsewhere are split in the same pass.
                SubjectString = SubjectString.Replace(tmp.Substring(0, CharsToBreakAfter - 1), tmp.Substring(0, CharsToBreakAfter - 1) + " ");

                // Stops after 21 replacement passes; any long runs still left are returned
                // unchanged.
                if (i > 20)
                    break;

                finded = System.Text.RegularExpressions.Regex.IsMatch(SubjectString, Pattern);
            }
            return SubjectString;
        }

        /// <summary>
        /// Maps a month to its calendar quarter; May gives 2. DateTime.Month is always 1–12, so the
        /// -1 branch is not reached.
        /// </summary>
        private int GetQuarterNumberByDate(DateTime date)
        {
            if (date.Month >= 1 && date.Month <= 3)
                return 1;
            else if (date.Month >= 4 && date.Month <= 6)
                return 2;
            else if (date.Month >= 7 && date.Month <= 9)
                return 3;
            else if (date.Month >= 10 && date.Month <= 12)
                return 4;
            else
                return -1;
        }

        /// <summary>
        /// Returns a Roman numeral for quarters 1–4; any other number, including -1, gives an empty
        /// string.
        /// </summary>
        private string GetQuarterNameByNumber(int number)
        {
            switch (number)
            {
                case 1:
                    return "I";
                case 2:
                    return "II";
                case 3:
                    return "III";
                case 4:
                    return "IV";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The base class loads first, then this method upgrades the document. Each edit step
        /// either checks for absence or matches the exact old text, so running it a second time
        /// finds nothing left to change in those steps.
        /// </summary>
        public override void LoadXml(XmlDocClass xmlDoc, string upgradedVersion)
        {
            base.LoadXml(xmlDoc, upgradedVersion);
            // Each non-template goal row that lacks EdycjaKolumnyO gets one with val 'T'. The
            // project-level element added further down defaults to 'N' instead.
            XmlNodeList cels = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektu[@czyCelGlowny!='Template']");
            foreach (XmlNode node in cels)
            {
                XmlNodeList cels2 = node.SelectNodes("SzczegolyCelu");
                foreach (XmlNode node2 in cels2)
                {
                    XmlNode edit = node2.SelectSingleNode("EdycjaKolumnyO");
                    if (edit == null)
                    {
                        XmlAttribute fillOAtr = xmlDoc.CreateAttribute("val");
                        fillOAtr.Value = "T";
                        XmlNode fillO = xmlDoc.CreateElement("EdycjaKolumnyO");
                        fillO.Attributes.Append(fillOAtr);
                        node2.AppendChild(fillO);
                    }
                }
            }

            // EDAB-36
            XmlNodeList nodes;
            // Labels are rewritten only where the exact old text is found. SetAttribute stores the
            // <i> tags as plain attribute text, and they are escaped when the XML is written.
            nodes = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='Wydatki objęte pomocą publiczną']");
            foreach (XmlElement nodepplus in nodes)
                ((XmlElement)nodepplus.SelectSingleNode("Kategoria")).SetAttribute("val", "Wydatki objęte pomocą publiczną i pomoc <i>de minimis</i>");

            nodes = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[PomocPubliczna/@val='Pomoc publiczna (T/N)']");
            foreach (XmlElement nodepplus in nodes)
                ((XmlElement)nodepplus.SelectSingleNode("PomocPubliczna")).SetAttribute("val", "Pomoc publiczna i pomoc <i>de minimis</i>");

            nodes = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[ZadaniaZlecone/@val='Zadania zlecone (T/N)']");
            foreach (XmlElement nodepplus in nodes)
                ((XmlElement)nodepplus.SelectSingleNode("ZadaniaZlecone")).SetAttribute("val", "Zadanie zlecone (T/N)");

            // EDAB-988
            nodes = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Uzasadnieniekosztow/Uzasadnienie/Tresc[@desc='Uzasadnienie dla cross-financingu i kosztów pośrednich w projekcie:']");
            foreach (XmlElement node in nodes)
                node.SetAttribute("desc", "Uzasadnienie dla cross-financing’u i wyjaśnienie przyjętych form rozliczenia:");

            // EDAB-986
            XmlNode klasyfikacjaProjektu = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/KlasyfikacjaProjektu");
            // Adds a project-level EdycjaKolumnyO with val 'N' only when it is absent;
            // KlasyfikacjaProjektu itself must exist.
            XmlNode edycjaKolumnyO = klasyfikacjaProjektu.SelectSingleNode("EdycjaKolumnyO");
            if (edycjaKolumnyO == null)
            {
                XmlAttribute fillOAtr = xmlDoc.CreateAttribute("val");
                fillOAtr.Value = "N";
                XmlNode fillO = xmlDoc.CreateElement("EdycjaKolumnyO");
                fillO.Attributes.Append(fillOAtr);
                klasyfikacjaProjektu.AppendChild(fillO);
            }
            // EDAB-28: Usunięcie parametrów "CrossFinancing", "PomocPubliczna" i "StawkaJednostkowa" dla kategorii "Koszty pośrednie rozliczane ryczałtem"
            XmlNode kategoriaRyczalt = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[./Kategoria/@val='Koszty pośrednie rozliczane ryczałtem']");
            // SelectSingleNode returns only the first category with this label; the four cost
            // flags are removed from it where present.
            if (kategoriaRyczalt != null)
            {
                if (kategoriaRyczalt.SelectSingleNode("CrossFinancing") != null)
                    kategoriaRyczalt.RemoveChild(kategoriaRyczalt.SelectSingleNode("CrossFinancing"));
                if (kategoriaRyczalt.SelectSingleNode("PomocPubliczna") != null)
                    kategoriaRyczalt.RemoveChild(kategoriaRyczalt.SelectSingleNode("PomocPubliczna"));
                if (kategoriaRyczalt.SelectSingleNode("StawkaJednostkowa") != null)
                    kategoriaRyczalt.RemoveChild(kategoriaRyczalt.SelectSingleNode("StawkaJednostkowa"));
                if (kategoriaRyczalt.SelectSingleNode("ZadaniaZlecone") != null) //ignorujemy zadania zlecone, które zmieniają znaczenie po resizingu
                    kategoriaRyczalt.RemoveChild(kategoriaRyczalt.SelectSingleNode("ZadaniaZlecone"));

            }

            // EDAB-28
            XmlNodeList projektPonadnarodowy = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='6']");
            // The same four elements are removed from every category with csvType '6'.
            foreach (XmlNode node in projektPonadnarodowy)
            {
                if (node.SelectSingleNode("CrossFinancing") != null)
                    node.RemoveChild(node.SelectSingleNode("CrossFinancing"));
                if (node.SelectSingleNode("PomocPubliczna") != null)
                    node.RemoveChild(node.SelectSingleNode("PomocPubliczna"));
                if (node.SelectSingleNode("StawkaJednostkowa") != null)
                    node.RemoveChild(node.SelectSingleNode("StawkaJednostkowa"));
                if (node.SelectSingleNode("ZadaniaZlecone") != null)  //ignorujemy zadania zlecone, które zmieniają znaczenie po resizingu
                    node.RemoveChild(node.SelectSingleNode("ZadaniaZlecone"));
            }

            // The checksum is recomputed only after all the edits above, by the generator
            // registered for this document's version, so it reflects the upgraded content.
            xmlDoc.SumaKontrolnaVal = GWAApp.Instance.Generators[xmlDoc.WersjaWnioskuVal].Methods.ComputeCheckSum(xmlDoc);

            wyliczanieLatBudzetu(xmlDoc);
        }

        /// <summary>
        /// Inserts a phase named PhaseName into the task whose EtapHarmonogramu has guidZadanie
        /// equal to taskGuid. The template is a clone of the first second Etap found in the
        /// schedule, so some task must already have at least two phases. The clone takes taskGuid
        /// as its own guid.
        /// </summary>
        public override void AddPhaseToTask(XmlDocClass xmlDoc, string taskGuid, string PhaseName, string etapPosition)
        {
            // EDAB-58
            XmlNode templatePhase = xmlDoc.Harmonogram.SelectSingleNode("EtapHarmonogramu/Etap[2]").Clone();
            (templatePhase as XmlElement).SetAttribute("guid", taskGuid);
            // Sets break to 0 on elements whose break differs from '3'. Elements with no break
            // attribute are not matched, because XPath != on a missing attribute is false.
            XmlSetAttribute(templatePhase.SelectNodes("//*[@break!='3']"), "break", "0");
            templatePhase.SelectSingleNode("Opis/@val").Value = PhaseName;

            // An empty etapPosition anchors after the last phase; a position n anchors after phase
            // n. The value goes into the XPath unchanged, and one that makes an invalid predicate
            // throws; the catch below sends that case to the fallback.
            string xpath;
            if (string.IsNullOrEmpty(etapPosition))
                xpath = string.Format("EtapHarmonogramu[@guidZadanie='{0}']/Etap[last()]", taskGuid);
            else
                xpath = string.Format("EtapHarmonogramu[@guidZadanie='{0}']/Etap[{1}]", taskGuid, etapPosition);

            XmlNode phaseN = null;
            try
            {
                phaseN = xmlDoc.Harmonogram.SelectSingleNode(xpath);
            }
            catch (Exception)
            {

            }

            // No anchor was found, so the new phase goes before the task's last phase. For
            // example, with 3 phases and position '5', the new phase becomes phase 3. The task
            // node must exist, or the next lookup fails.
            if (phaseN == null)
            {
                string taskXPath = string.Format("EtapHarmonogramu[@guidZadanie='{0}']", taskGuid);
                XmlNode task = xmlDoc.Harmonogram.SelectSingleNode(taskXPath);
                phaseN = task.SelectSingleNode("Etap[last()]");
                if (phaseN != null)
                {
                    phaseN.ParentNode.InsertBefore(templatePhase, phaseN);
                }
                else
                {
                    // A task with no phases gets the new one placed ahead of its
                    // PozycjaHarmonogramu element, or appended at the end if there is none.
                    if (task.SelectSingleNode("PozycjaHarmonogramu") != null)
                        task.InsertBefore(templatePhase, task.SelectSingleNode("PozycjaHarmonogramu"));
                    else
                        task.AppendChild(templatePhase);
                }
            }
            else
                phaseN.ParentNode.InsertAfter(templatePhase, phaseN);
        }

        /// <summary>
        /// Works only when xmlDoc has fewer phases than oldXmlDoc, counting phases that pass the
        /// ExistAndFilled filters. guidZadanieAttrName and guidAttrName are used both inside those
        /// filters and as XPaths whose node values are read.
        /// </summary>
        public override void RestoreLostPhases(XmlDocClass oldXmlDoc, XmlDocClass xmlDoc)
        {
            string taskXPath = "EtapHarmonogramu" + XUtils.ExistAndFilled(guidZadanieAttrName);
            string etapXPath = taskXPath + "/Etap" + XUtils.ExistAndFilled(guidAttrName);
            XmlNodeList r1etapNodes = oldXmlDoc.Harmonogram.SelectNodes(etapXPath);

            int r2etapNodesCnt = xmlDoc.Harmonogram.SelectNodes(etapXPath).Count;
            if (r2etapNodesCnt < r1etapNodes.Count)
            {
                XmlNodeList taskNodes = oldXmlDoc.Harmonogram.SelectNodes(taskXPath);
                foreach (XmlNode node in taskNodes)
                {
                    // Two fixed task guids have their own rules; every other task goes to the last
                    // branch.
                    if (node.SelectSingleNode(guidZadanieAttrName).Value == "10000000000000000000000000000000")
                    {
                        // position() counts among all Etap children, so this picks whichever of
                        // the first two Etap elements carry the fixed guid. Each name is copied
                        // onto the xmlDoc phase with the same task guid, phase guid and add value;
                        // if there is no such phase, it is skipped.
                        foreach (XmlNode phase in node.SelectNodes("Etap[@guid='10000000000000000000000000000000' and position()<=2]"))
                        {
                            string taskGuid = node.SelectSingleNode(guidZadanieAttrName).Value;
                            string phaseGuid = phase.SelectSingleNode(guidAttrName).Value;
                            string phaseAdd = phase.SelectSingleNode("@add").Value;
                            string phaseName = phase.SelectSingleNode("Opis/@val").Value;

                            string phasexpath2 = string.Format("EtapHarmonogramu[@guidZadanie='{0}']/Etap[@guid='{1}'][@add='{2}']", taskGuid, phaseGuid, phaseAdd);
                            XmlNode emptyPhase = xmlDoc.Harmonogram.SelectSingleNode(phasexpath2);
                            if (emptyPhase != null)
                                emptyPhase.SelectSingleNode("Opis/@val").Value = phaseName;
                        }

                        // Later phases are added again through the session engine's
                        // AddPhaseToTask, which may be a different override, after the task's last
                        // phase. Phases whose Opis desc is 'ProjektPonadnarodowy' are left out,
                        // and each phase must have that desc attribute.
                        foreach (XmlNode phase in node.SelectNodes("Etap[@guid='10000000000000000000000000000000' and position()>2]"))
                        {
                            string taskGuid = node.SelectSingleNode(guidZadanieAttrName).Value;
                            string phaseName = phase.SelectSingleNode("Opis/@val").Value;
                            string phaseDesc = phase.SelectSingleNode("Opis/@desc").Value;
                            if (!phaseDesc.Equals("ProjektPonadnarodowy"))
                                GWASession.CurrentEngine.Methods.AddPhaseToTask(xmlDoc, taskGuid, phaseName, string.Empty);

                        }
                    }
                    else if (node.SelectSingleNode(guidZadanieAttrName).Value == "20000000000000000000000000000000")
                    {
                        // The same two-step handling for the second fixed task guid, this time
                        // excluding desc 'ZarzadzanieProjektem'.
                        foreach (XmlNode phase in node.SelectNodes("Etap[@guid='20000000000000000000000000000000' and position()<=2]"))
                        {
                            string taskGuid = node.SelectSingleNode(guidZadanieAttrName).Value;
                            string phaseGuid = phase.SelectSingleNode(guidAttrName).Value;
                            string phaseAdd = phase.SelectSingleNode("@add").Value;
                            string phaseName = phase.SelectSingleNode("Opis/@val").Value;

                            string phasexpath2 = string.Format("EtapHarmonogramu[@guidZadanie='{0}']/Etap[@guid='{1}'][@add='{2}']", taskGuid, phaseGuid, phaseAdd);
                            XmlNode emptyPhase = xmlDoc.Harmonogram.SelectSingleNode(phasexpath2);
                            if (emptyPhase != null)
                                emptyPhase.SelectSingleNode("Opis/@val").Value = phaseName;
                        }

                        foreach (XmlNode phase in node.SelectNodes("Etap[@guid='20000000000000000000000000000000' and position()>2]"))
                        {
                            string taskGuid = node.SelectSingleNode(guidZadanieAttrName).Value;
                            string phaseName = phase.SelectSingleNode("Opis/@val").Value;
                            string phaseDesc = phase.SelectSingleNode("Opis/@desc").Value;
                            if (!phaseDesc.Equals("ZarzadzanieProjektem"))
                                GWASession.CurrentEngine.Methods.AddPhaseToTask(xmlDoc, taskGuid, phaseName, string.Empty);

                        }
                    }
                    else
                    {
                        // For other tasks, phases with the fixed guid only get their names copied.
                        // Every phase with a different guid is added again, without checking
                        // whether xmlDoc already has it.
                        foreach (XmlNode phase in node.SelectNodes("Etap[@guid='00000000000000000000000000000000']"))
                        {
                            string taskGuid = node.SelectSingleNode(guidZadanieAttrName).Value;
                            string phaseGuid = phase.SelectSingleNode(guidAttrName).Value;
                            string phaseAdd = phase.SelectSingleNode("@add").Value;
                            string phaseName = phase.SelectSingleNode("Opis/@val").Value;

                            string phasexpath2 = string.Format("EtapHarmonogramu[@guidZadanie='{0}']/Etap[@guid='{1}'][@add='{2}']", taskGuid, phaseGuid, phaseAdd);
                            XmlNode emptyPhase = xmlDoc.Harmonogram.SelectSingleNode(phasexpath2);
                            if (emptyPhase != null)
                                emptyPhase.SelectSingleNode("Opis/@val").Value = phaseName;
                        }

                        foreach (XmlNode phase in node.SelectNodes("Etap[@guid!='00000000000000000000000000000000']"))
                        {
                            string taskGuid = node.SelectSingleNode(guidZadanieAttrName).Value;
                            string phaseName = phase.SelectSingleNode("Opis/@val").Value;
                            GWASession.CurrentEngine.Methods.AddPhaseToTask(xmlDoc, taskGuid, phaseName, string.Empty);
                        }
                    }
                }
                // Recounts both documents and throws if the counts still differ; by then xmlDoc
                // already holds the edits made above.
                r1etapNodes = oldXmlDoc.Harmonogram.SelectNodes(etapXPath);
                r2etapNodesCnt = xmlDoc.Harmonogram.SelectNodes(etapXPath).Count;

                if (r2etapNodesCnt != r1etapNodes.Count)
                    throw new Exception("Ilość etapów nie jest zgodna przed i po resizingu!");
            }
        }
    }
}
