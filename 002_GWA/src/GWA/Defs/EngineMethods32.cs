/*
 * Applies form rules to an application held as an XML document, changing it in place through XPath
 * queries and attribute edits, mostly on the val attribute. It recalculates after edits and after
 * loading, and adds a fixed transnational-cooperation item. It also trims region and partner
 * entries according to flags, writes year headers into the budget table and duplicates rows. Row
 * is the shared row copier: DodajPartnera uses it to copy the first Partnerzy entry, and
 * UsunPartnerow keeps that first entry so there is always one left to copy.
 */
using System;

namespace GWA.Defs
{
    public partial class EngineMethods32 : GWA.Engine.EngineMethodsBaseClass
    {
        /// <summary>
        /// Builds a fresh object of the runtime type through reflection, so a derived class yields
        /// an instance of itself; the type needs a public parameterless constructor.
        /// </summary>
        public override GWA.Engine.EngineMethodsBaseClass CreateInstance()
        {
            return (GWA.Engine.EngineMethodsBaseClass)Activator.CreateInstance(GetType());
        }

        [GWA.Engine.ClientVisibleMethod]
        public override void PrzeliczWniosek(XmlDocClass xmlDoc)
        {
            // Runs the detailed budget pass, then the budget pass, then the project
            // characteristics; AfterLoad repeats only the last of these.
            przeliczanieSzczegolowyBudzet(xmlDoc);
            przeliczeniaBudzetu(xmlDoc);
            this.Calculate_ProjectCharacteristics(xmlDoc);
        }

        public override void AfterLoad(XmlDocClass xmlDoc)
        {
            this.Calculate_ProjectCharacteristics(xmlDoc);
        }

        [GWA.Engine.ClientVisibleMethod]
        public void DodajZadanieWspolpracyPonadnarodowej(XmlDocClass xmlDoc)
        {
            // Looks for an existing transnational-cooperation category under both a Wniosek root
            // and a Dokumenty root, so once the category is present, further calls add nothing.
            if (xmlDoc.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='Współpraca ponadnarodowa']").Count == 0 &&
                xmlDoc.SelectNodes("Dokumenty/Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='Współpraca ponadnarodowa']").Count == 0)
            {
                // Adds the category to the detailed budget, the budget categories and the
                // schedule, then synchronises with the detailed budget.
                GWASession.CurrentEngine.Methods.DodajZdefiniowaneZadanie("Kategoria", new string[] { "Współpraca ponadnarodowa", "" }, 0, @"Wniosek/SzczegolowyBudzetProjektu/Kategoria", 2, xmlDoc);
                GWASession.CurrentEngine.Methods.DodajZdefiniowaneZadanie("Kategoria", new string[] { "Współpraca ponadnarodowa" }, 0, @"Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria", 1, xmlDoc);
                GWASession.CurrentEngine.Methods.DodajZdefiniowaneZadanie("Etap/Opis", new string[] { "Współpraca ponadnarodowa" }, 0, @"Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu", 1, xmlDoc);
                GWASession.CurrentEngine.Methods.SynchroWithDetailedBudget(xmlDoc);
            }
        }

        [GWA.Engine.ClientVisibleMethod]
        public void UsunRegiony(XmlDocClass xmlDoc)
        {
            // Expects the CalyKraj node to exist; when its val is T, the second Miejsce stays but
            // has its region fields emptied, later Miejsce entries are removed, and the first
            // Miejsce is never touched.
            System.Xml.XmlElement element = (System.Xml.XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/DaneProjektu/CalyKraj");
            if (element.GetAttribute("val") == "T")
            {
                System.Xml.XmlNodeList list = xmlDoc.DocumentElement.SelectNodes("//Wniosek/DaneProjektu/Miejsce");
                // With zero or one Miejsce entry, nothing changes.
                if (list.Count == 2)
                {
                    ((System.Xml.XmlElement)list[1].SelectSingleNode("Wojewodztwo")).SetAttribute("val", "");
                    ((System.Xml.XmlElement)list[1].SelectSingleNode("Powiat")).SetAttribute("val", "");
                    ((System.Xml.XmlElement)list[1].SelectSingleNode("Gmina")).SetAttribute("val", "");
                }
                else if (list.Count > 2)
                {
                    ((System.Xml.XmlElement)list[1].SelectSingleNode("Wojewodztwo")).SetAttribute("val", "");
                    ((System.Xml.XmlElement)list[1].SelectSingleNode("Powiat")).SetAttribute("val", "");
                    ((System.Xml.XmlElement)list[1].SelectSingleNode("Gmina")).SetAttribute("val", "");

                    System.Xml.XmlElement _elementRodzice = (System.Xml.XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/DaneProjektu");
                    // Removes from the last entry down to index 2, so indices 0 and 1 stay; with
                    // four entries, index 3 and then index 2 are removed.
                    for (int i = list.Count - 1; i > 1; i--)
                    {
                        _elementRodzice.RemoveChild(list[i]);
                    }

                }
            }

        }

        [GWA.Engine.ClientVisibleMethod]
        public void UsunPartnerow(XmlDocClass xmlDoc)
        {
            System.Xml.XmlElement element = (System.Xml.XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/Beneficjent/CzyPartnerzy");
            // When CzyPartnerzy is N, every Partnerzy after the first is removed, and the kept
            // entry's contents are not cleared.
            if (element.GetAttribute("val") == "N")
            {
                System.Xml.XmlNodeList list = xmlDoc.DocumentElement.SelectNodes("//Wniosek/Beneficjent/Partnerzy");
                if (list.Count > 1)
                {
                    System.Xml.XmlElement _elementRodzice = (System.Xml.XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/Beneficjent");
                    // Counts down to index 1, so index 0 is always kept.
                    for (int i = list.Count - 1; i > 0; i--)
                    {
                        _elementRodzice.RemoveChild(list[i]);
                    }
                }
            }

        }

        [GWA.Engine.ClientVisibleMethod]
        public void DodajPartnera(XmlDocClass xmlDoc)
        {

            // Copies the first Partnerzy entry once; Row inserts the copy after the last node
            // found by the path plus add1const.
            this.Row(xmlDoc, @"Wniosek/Beneficjent/Partnerzy", "1");


        }

        [GWA.Engine.ClientVisibleMethod]
        public override void uzupelnijNaglowikiLat_Budzet(XmlDocClass _xmlDoc)
        {
            // Expects OkresRealizacjiProjektu with DataOd and DataDo children.
            System.Xml.XmlElement okresRealizacjiProjektu = (System.Xml.XmlElement)_xmlDoc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/OkresRealizacjiProjektu");

            DateTime oDataOd;
            // Accepts either year-first dashed dates or day-first dotted dates under the current
            // culture (null provider); a date that will not parse leaves the headers unchanged.
            if (!DateTime.TryParseExact(((System.Xml.XmlElement)okresRealizacjiProjektu.SelectSingleNode("DataOd")).GetAttribute("val"), new[] { "yyyy-MM-dd", "dd.MM.yyyy" },
                                               null, System.Globalization.DateTimeStyles.None, out oDataOd))
                return;

            DateTime oDataDo;
            if (!DateTime.TryParseExact(((System.Xml.XmlElement)okresRealizacjiProjektu.SelectSingleNode("DataDo")).GetAttribute("val"), new[] { "yyyy-MM-dd", "dd.MM.yyyy" },
                                               null, System.Globalization.DateTimeStyles.None, out oDataDo))
                return;
            // A start date after the end date also leaves the headers as they are.
            if (oDataOd > oDataDo)
                return;
            //tutaj jest wszystko git

            int iIleLat = oDataDo.Year - oDataOd.Year + 1;



            System.Xml.XmlElement naglowkiLat;

            naglowkiLat = (System.Xml.XmlElement)_xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku");
            System.Xml.XmlNodeList xmlnList = naglowkiLat.SelectNodes("Kategoria");
            foreach (System.Xml.XmlNode nodeWydatek in xmlnList)
            {
                System.Xml.XmlElement elementWydatek = (System.Xml.XmlElement)nodeWydatek;
                // Header rows are the Kategoria entries whose inner Kategoria val is the literal
                // text Kategoria and that have no guid; rows with a non-empty guid are skipped.
                if (((System.Xml.XmlElement)elementWydatek.SelectSingleNode("Kategoria")).GetAttribute("val").Equals("Kategoria") &&
                    elementWydatek.GetAttribute("guid").Length == 0)
                {
                    // Rok cells beyond the number of years keep their old text, and years beyond
                    // the available cells are not written.
                    System.Xml.XmlNodeList xmlnRok = elementWydatek.SelectNodes("Rok");

                    // Fills as many Rok columns as the header row has. Example: 2014-03-01 to
                    // 2016-02-28 gives 3 years, so headers 2014, 2015, 2016.
                    for (int i = 0; i < iIleLat && i < xmlnRok.Count; i++)
                    {
                        System.Xml.XmlElement elementNaglowek = (System.Xml.XmlElement)xmlnRok[i];
                        elementNaglowek.SetAttribute("val", (oDataOd.Year + i).ToString());
                    }
                }

            }
        }

        [GWA.Engine.ClientVisibleMethod]
        public override void Row(XmlDocClass xmlDoc, string txtAdd, string txtNumRows)
        {
            // One GUID, formatted as 32 hex digits without hyphens, is made per call and shared by
            // every copy made in that call.
            System.Guid guid = System.Guid.NewGuid();
            string guid1 = guid.ToString("N");
            // txtNumRows must be an integer string; otherwise Convert.ToInt32 throws
            // FormatException.
            int iIleWierszy = Convert.ToInt32(txtNumRows);

            System.Xml.XmlNodeList xmlNodeLists = xmlDoc.DocumentElement.SelectNodes(txtAdd);

            for (int iWiersz = 0; iWiersz < iIleWierszy; iWiersz++)
            {
                // Clones the first iIleWierszy matches in document order, so txtNumRows must not exceed
                // the number of nodes matching txtAdd.
                System.Xml.XmlNode nodeClone = xmlNodeLists[iWiersz].Clone();
                // The guid is replaced only where the source already has the attribute, on the row
                // and its direct children; deeper levels keep the source's guid values.
                bool aRowGuidSet = false;
                foreach (System.Xml.XmlAttribute oAttr in nodeClone.Attributes)
                    if (oAttr.Name == "guid") aRowGuidSet = true;

                if (aRowGuidSet) ((System.Xml.XmlElement)nodeClone).SetAttribute("guid", guid1);
                // Copies get break 0 on the row and on three levels below it, except where break
                // is 3, which is kept.
                if (((System.Xml.XmlElement)nodeClone).GetAttribute("break") != "3") ((System.Xml.XmlElement)nodeClone).SetAttribute("break", "0");

                foreach (System.Xml.XmlNode nodeSub in nodeClone.ChildNodes)
                {
                    bool aGuidSet = false;
                    bool aGuidPersSet = false;
                    // Assumes every child down to these levels is an element; a text node would
                    // give null Attributes or fail the XmlElement cast.
                    foreach (System.Xml.XmlAttribute oAttr in nodeSub.Attributes)
                    {
                        if (oAttr.Name == "guid") aGuidSet = true;
                        if (oAttr.Name == "guidPersonel") aGuidPersSet = true;
                    }
                    if (aGuidSet) ((System.Xml.XmlElement)nodeSub).SetAttribute("guid", guid1);
                    if (aGuidPersSet) ((System.Xml.XmlElement)nodeSub).SetAttribute("guidPersonel", guid1);

                    if (((System.Xml.XmlElement)nodeSub).GetAttribute("break") != "3") ((System.Xml.XmlElement)nodeSub).SetAttribute("break", "0");

                    foreach (System.Xml.XmlNode nodeSub2 in nodeSub.ChildNodes)
                    {
                        if (((System.Xml.XmlElement)nodeSub2).GetAttribute("break") != "3") ((System.Xml.XmlElement)nodeSub2).SetAttribute("break", "0");

                        foreach (System.Xml.XmlNode nodeSub3 in nodeSub2.ChildNodes)
                            if (((System.Xml.XmlElement)nodeSub3).GetAttribute("break") != "3") ((System.Xml.XmlElement)nodeSub3).SetAttribute("break", "0");
                    }
                }

                // The copy goes into the parent of the first match, after the last node matched by
                // txtAdd plus add1const, so that node must be a child of the same parent.
                System.Xml.XmlElement parentNode = (System.Xml.XmlElement)xmlDoc.DocumentElement.SelectSingleNode(txtAdd).ParentNode;
                System.Xml.XmlNodeList xmlNodeListsDo = xmlDoc.DocumentElement.SelectNodes(txtAdd + add1const);
                System.Xml.XmlNode last = xmlNodeListsDo[xmlNodeListsDo.Count - 1];
                parentNode.InsertAfter(nodeClone, last);

            }
            // After copying, the source rows and their three lower levels are set to break 1,
            // leaving 3 untouched and skipping values already 1; a call therefore leaves copies at
            // 0 and sources at 1.
            for (int iWiersz = 0; iWiersz < iIleWierszy; iWiersz++)
            {
                System.Xml.XmlNode nodeSource = xmlNodeLists[iWiersz];
                if (((System.Xml.XmlElement)nodeSource).GetAttribute("break") != "3" && ((System.Xml.XmlElement)nodeSource).GetAttribute("break") != "1") ((System.Xml.XmlElement)nodeSource).SetAttribute("break", "1");

                foreach (System.Xml.XmlNode nodeSub in nodeSource.ChildNodes)
                {
                    if (((System.Xml.XmlElement)nodeSub).GetAttribute("break") != "3" && ((System.Xml.XmlElement)nodeSub).GetAttribute("break") != "1") ((System.Xml.XmlElement)nodeSub).SetAttribute("break", "1");
                    foreach (System.Xml.XmlNode nodeSub2 in nodeSub.ChildNodes)
                    {
                        if (((System.Xml.XmlElement)nodeSub2).GetAttribute("break") != "3" && ((System.Xml.XmlElement)nodeSub2).GetAttribute("break") != "1") ((System.Xml.XmlElement)nodeSub2).SetAttribute("break", "1");

                        foreach (System.Xml.XmlNode nodeSub3 in nodeSub2.ChildNodes)
                            if (((System.Xml.XmlElement)nodeSub3).GetAttribute("break") != "3" && ((System.Xml.XmlElement)nodeSub3).GetAttribute("break") != "1") ((System.Xml.XmlElement)nodeSub3).SetAttribute("break", "1");

                    }
                }
            }
        }


    }
}
