/*
 * Edits a document held in an XmlDocClass in place. The Dodaj methods clone a template or sibling
 * element and insert the copy right after an anchor, which an XPath picks relative to the document
 * element; the matching Usun methods detach the element that path picks. Templates are found by
 * marker attributes such as czyCelGlowny='Template' or rodzaj='Template', and copies of a marked
 * element get the marker rewritten, so filters such as [@czyCelGlowny!='Template'] treat them as
 * ordinary rows. ZmianaNumeruINazwyDzialania resets goal indicators, risk goals and impact rows,
 * and WyliczWartoscWskaznikowOgolem normalises indicator values and, for some rows, recomputes the
 * O column as a sum. The two DodajZadanie overloads duplicate rows, give the copies a shared guid
 * and mark new and old rows through a break attribute. Most methods use the nodes they select
 * without a null check, so the paths passed in must match.
 */
using System;
using System.Xml;
using GWA.Engine;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using GWA;

namespace GWA.Defs
{
    /// <summary>
    /// Metody do engine.64.inc
    /// </summary>
    public partial class EngineMethods64 : EngineMethods53
    {
        #region engine function

        /// <summary>
        /// Metoda dodająca podzadanie (Wydatek)
        /// </summary>
        public override void DodajPodzadanie(string _txtAdd, int position, int csvType, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNode nodeCategory;
            // The second Kategoria under SzczegolowyBudzetProjektu is the model for every new row,
            // whatever csvType is. It is cloned so the original stays in place, and the copy gets
            // v="1" and the requested csvType.
            XmlNode nodeFororCloning = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[position()=2]");
            nodeFororCloning = nodeFororCloning.Clone();
            nodeFororCloning.Attributes["v"].Value = "1";
            nodeFororCloning.Attributes["csvType"].Value = csvType.ToString();
            // csvType 6 chooses its anchor differently and builds a slimmer row with a fixed guid.
            // Any other value inserts after the position-th match of _txtAdd and copies that row's
            // guid, so the new row shares its guid with its anchor.
            if (csvType == 6)
            {
                XmlNodeList nodes = xmlDoc.DocumentElement.SelectNodes(_txtAdd);
                // If _txtAdd matches nothing, the row is placed after the Kategoria whose child
                // Kategoria has the val given in the path below, so the first row of this kind
                // still has an anchor.
                if (nodes.Count > 0)
                {
                    nodeCategory = xmlDoc.DocumentElement.SelectNodes(_txtAdd)[position];
                }
                else
                {
                    nodeCategory = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[./Kategoria/@val='Koszty pośrednie rozliczane ryczałtem']");
                }
                // This branch expects the model row to carry all four of these children, because
                // each result of SelectSingleNode is passed straight to RemoveChild.
                nodeFororCloning.RemoveChild(nodeFororCloning.SelectSingleNode("CrossFinancing"));
                nodeFororCloning.RemoveChild(nodeFororCloning.SelectSingleNode("PomocPubliczna"));
                nodeFororCloning.RemoveChild(nodeFororCloning.SelectSingleNode("StawkaJednostkowa"));
                nodeFororCloning.RemoveChild(nodeFororCloning.SelectSingleNode("ZadaniaZlecone"));
                // Every csvType 6 row gets the same fixed guid literal instead of one taken from
                // its anchor.
                nodeFororCloning.Attributes["guid"].Value = "30000000000000000000000000000000";
            }
            else
            {
                nodeCategory = xmlDoc.DocumentElement.SelectNodes(_txtAdd)[position];
                nodeFororCloning.Attributes["guid"].Value = nodeCategory.Attributes["guid"].Value;
            }
            // The clone goes directly after the anchor under the anchor's own parent. For example,
            // with position 0 and three matches it lands between the first and the second match.
            nodeCategory.ParentNode.InsertAfter(nodeFororCloning, nodeCategory);
        }

        /// <summary>
        /// Removes the position-th node matched by _txtAdd from its parent, counting from zero in
        /// document order.
        /// </summary>
        public override void UsunPodzadanie(string _txtAdd, int position, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNode nodeCategory = xmlDoc.DocumentElement.SelectNodes(_txtAdd)[position];
            nodeCategory.ParentNode.RemoveChild(nodeCategory);
        }

        /// <summary>
        /// _txtAdd selects the container, and position indexes its ChildNodes, which count every
        /// kind of child node, not only elements. A copy of the SzczegolyCelu from the template
        /// goal is inserted after the indexed child.
        /// </summary>
        public override void DodajWskaznik(string _txtAdd, int position, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNode pulaNode = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd);
            XmlNode actuallWsk = pulaNode.ChildNodes[position];
            XmlNode templateNode = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektu[@czyCelGlowny='Template']/SzczegolyCelu");
            templateNode = templateNode.Clone();
            pulaNode.InsertAfter(templateNode, actuallWsk);
        }

        /// <summary>
        /// Detaches the position-th child node of the container selected by _txtAdd, counting
        /// children the same way as DodajWskaznik does.
        /// </summary>
        public override void UsunWskaznik(string _txtAdd, int position, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNode pulaNode = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd);
            XmlNode actuallWsk = pulaNode.ChildNodes[position];
            pulaNode.RemoveChild(actuallWsk);
        }

        /// <summary>
        /// Anchors on the CelProjektu selected by _txtAdd and inserts a full copy of the template
        /// goal after it, with czyCelGlowny set to N so that queries excluding 'Template' include
        /// it.
        /// </summary>
        public override void DodajCel(string _txtAdd, int position, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNode CelProjektu = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd);
            XmlNode pulaCelow = CelProjektu.ParentNode;
            XmlNode templateNode = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektu[@czyCelGlowny='Template']");
            templateNode = templateNode.Clone();
            templateNode.Attributes["czyCelGlowny"].Value = "N";
            pulaCelow.InsertAfter(templateNode, CelProjektu);
        }

        /// <summary>
        /// Detaches the first node matched by _txtAdd from its parent.
        /// </summary>
        public override void UsunCel(string _txtAdd, int position, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNode CelProjektu = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd);
            XmlNode pulaCelow = CelProjektu.ParentNode;
            pulaCelow.RemoveChild(CelProjektu);
        }

        /// <summary>
        /// Sets viewMode to newValue on each node matched by _txtAdd, and with no matches nothing
        /// changes. Each match must already have a viewMode attribute, because the indexer result
        /// is used without a null check.
        /// </summary>
        public override void ZminienWyswietlanie(string _txtAdd, string newValue, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNodeList nodes = xmlDoc.DocumentElement.SelectNodes(_txtAdd);
            foreach (XmlNode node in nodes)
            {
                node.Attributes["viewMode"].Value = newValue;
            }
        }

        /// <summary>
        /// Inserts a copy of the template Zadanie's first CelSzczegolowy after the CelSzczegolowy
        /// selected by _txtAdd. The copy keeps the template's attributes as they are.
        /// </summary>
        public override void DodajCeleZadania(string _txtAdd, int position, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNode CelSzczegolowy = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd);
            XmlNode pulaCeleow = CelSzczegolowy.ParentNode;
            XmlNode templateNode = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj='Template']/CeleSzczegolowe/CelSzczegolowy");
            templateNode = templateNode.Clone();
            pulaCeleow.InsertAfter(templateNode, CelSzczegolowy);
        }

        /// <summary>
        /// Detaches the first node matched by _txtAdd from its parent.
        /// </summary>
        public override void UsunCeleZadania(string _txtAdd, int position, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNode CelSzczegolowy = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd);
            XmlNode pulaCeleow = CelSzczegolowy.ParentNode;
            pulaCeleow.RemoveChild(CelSzczegolowy);
        }

        /// <summary>
        /// Copies the whole template Zadanie after the node selected by _txtAdd, marks the copy
        /// Normal and gives it a new guid from Guid.NewGuid, written in the default 36-character
        /// hyphenated form.
        /// </summary>
        public override void DodajZadanieCharakterystyka(string _txtAdd, int position, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNode CelSzczegolowy = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd);
            XmlNode pulaCeleow = CelSzczegolowy.ParentNode;
            XmlNode templateNode = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj='Template']");
            templateNode = templateNode.Clone();
            templateNode.Attributes["rodzaj"].Value = "Normal";
            templateNode.Attributes["guid"].Value = Guid.NewGuid().ToString();
            pulaCeleow.InsertAfter(templateNode, CelSzczegolowy);
        }

        /// <summary>
        /// Detaches the first node matched by _txtAdd from its parent.
        /// </summary>
        public override void UsunZadanieCharakterystyka(string _txtAdd, int position, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNode CelSzczegolowy = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd);
            XmlNode pulaCeleow = CelSzczegolowy.ParentNode;
            pulaCeleow.RemoveChild(CelSzczegolowy);
        }

        public override void DodajCelRyzyka(string _txtAdd, int position, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNode CelRyzyka = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd);
            // When _txtAdd matches nothing, the template CelSzczegolowy itself becomes the anchor,
            // so the first risk goal is inserted right after the template.
            if (CelRyzyka == null)
            {
                CelRyzyka = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy[@rodzaj='Template']");
            }
            XmlNode pulaCelow = CelRyzyka.ParentNode;
            // The copy is marked Normal so that a later lookup by rodzaj='Template' still matches
            // only the original.
            XmlNode templateNode = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy[@rodzaj='Template']");
            templateNode = templateNode.Clone();
            templateNode.Attributes["rodzaj"].Value = "Normal";
            pulaCelow.InsertAfter(templateNode, CelRyzyka);
        }

        public override void UsunCelRyzyka(string _txtAdd, int position, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNode CelRyzyka = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd);
            XmlNode pulaCelow = CelRyzyka.ParentNode;
            pulaCelow.RemoveChild(CelRyzyka);
        }

        /// <summary>
        /// Inserts a copy of the first Sytuacja inside the template risk goal after the Sytuacja
        /// selected by _txtAdd, under the same parent.
        /// </summary>
        public override void DodajSytuacjeRyzyka(string _txtAdd, int position, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNode nodeSytuacja = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd);
            XmlNode pulaSytuacji = nodeSytuacja.ParentNode;
            XmlNode templateNode = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy[@rodzaj='Template']/SytuacjeRyzyka/Sytuacja");
            templateNode = templateNode.Clone();
            pulaSytuacji.InsertAfter(templateNode, nodeSytuacja);
        }

        /// <summary>
        /// Detaches the first node matched by _txtAdd from its parent.
        /// </summary>
        public override void UsunSytuacjeRyzyka(string _txtAdd, int position, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNode sytuacjaRyzyka = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd);
            XmlNode pulaSytacji = sytuacjaRyzyka.ParentNode;
            pulaSytacji.RemoveChild(sytuacjaRyzyka);
        }

        /// <summary>
        /// Inserts a Normal copy of the template OddzialywanieProjektu after the node selected by
        /// _txtAdd.
        /// </summary>
        public override void DodajCelProjektu(string _txtAdd, int position, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNode nodeCelProjektu = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd);
            XmlNode pulaCelow = nodeCelProjektu.ParentNode;
            XmlNode templateNode = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/KlasyfikacjaProjektu/OddzialywaniaProjektu/OddzialywanieProjektu[@rodzaj='Template']");
            templateNode = templateNode.Clone();
            templateNode.Attributes["rodzaj"].Value = "Normal";
            pulaCelow.InsertAfter(templateNode, nodeCelProjektu);
        }

        /// <summary>
        /// Detaches the first node matched by _txtAdd from its parent.
        /// </summary>
        public override void UsunCelProjektu(string _txtAdd, int position, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNode nodeCelProjektu = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd);
            XmlNode pulaCelow = nodeCelProjektu.ParentNode;
            pulaCelow.RemoveChild(nodeCelProjektu);
        }

        /// <summary>
        /// Resets three sections in turn. Every non-template goal is cut back to one zeroed
        /// indicator, the risk goals are rebuilt from the first one, and any Normal impact rows are
        /// replaced by a single fresh copy of the template.
        /// </summary>
        public override void ZmianaNumeruINazwyDzialania(XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNodeList nodes = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektu[@czyCelGlowny!='Template']");
            foreach (XmlNode node in nodes)
            {
                XmlNodeList wcNodes = node.SelectNodes("SzczegolyCelu");
                // Only the first SzczegolyCelu survives. For example, with three of them, indexes
                // 1 and 2 are removed and index 0 is then cleared below.
                if (wcNodes.Count > 1)
                {
                    for (int i = 1; i < wcNodes.Count; i++)
                    {
                        node.RemoveChild(wcNodes[i]);
                    }
                }
                // Each of these paths must exist under the remaining SzczegolyCelu, because val is
                // set without a null check. The current and target O, K and M values all become
                // the string 0.00, while Wskaznik and ZrodloWerfikacji become empty.
                XmlNode wsNode = node.SelectSingleNode("SzczegolyCelu/Wskaznik");
                wsNode.Attributes["val"].Value = String.Empty;
                wsNode = node.SelectSingleNode("SzczegolyCelu/WartoscObecnaWskaznika/O");
                wsNode.Attributes["val"].Value = "0.00";
                wsNode = node.SelectSingleNode("SzczegolyCelu/WartoscObecnaWskaznika/K");
                wsNode.Attributes["val"].Value = "0.00";
                wsNode = node.SelectSingleNode("SzczegolyCelu/WartoscObecnaWskaznika/M");
                wsNode.Attributes["val"].Value = "0.00";
                wsNode = node.SelectSingleNode("SzczegolyCelu/WartoscDocelowaWskaznika/O");
                wsNode.Attributes["val"].Value = "0.00";
                wsNode = node.SelectSingleNode("SzczegolyCelu/WartoscDocelowaWskaznika/K");
                wsNode.Attributes["val"].Value = "0.00";
                wsNode = node.SelectSingleNode("SzczegolyCelu/WartoscDocelowaWskaznika/M");
                wsNode.Attributes["val"].Value = "0.00";
                wsNode = node.SelectSingleNode("SzczegolyCelu/ZrodloWerfikacji");
                wsNode.Attributes["val"].Value = String.Empty;

            }

            // All CelSzczegolowy under Ryzyko are selected, including the template. Every node
            // after the first is removed from the first node's parent, and a copy of the first
            // node, marked Normal, is then inserted right after it.
            nodes = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy");
            if (nodes.Count > 0)
            {
                for (int i = 1; i < nodes.Count; i++)
                {
                    nodes[0].ParentNode.RemoveChild(nodes[i]);
                }
                XmlNode newNode = nodes[0].Clone();
                newNode.Attributes["rodzaj"].Value = "Normal";
                nodes[0].ParentNode.InsertAfter(newNode, nodes[0]);
            }

            // Every Normal impact row is removed, and then one Normal copy of the template is
            // placed directly after the template. If there were no Normal rows, the section is
            // left as it is.
            nodes = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/OddzialywaniaProjektu/OddzialywanieProjektu[@rodzaj='Normal']");
            if (nodes.Count > 0)
            {
                foreach (XmlNode node in nodes)
                {
                    XmlNode pulaNode = node.ParentNode;
                    pulaNode.RemoveChild(node);
                }
                XmlNode templateNode = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/KlasyfikacjaProjektu/OddzialywaniaProjektu/OddzialywanieProjektu[@rodzaj='Template']");
                XmlNode pulaTemplate = templateNode.ParentNode;
                XmlNode newTempl = templateNode.Clone();
                newTempl.Attributes["rodzaj"].Value = "Normal";
                pulaTemplate.InsertAfter(newTempl, templateNode);

            }
        }

        /// <summary>
        /// For each SzczegolyCelu of each non-template goal, the six indicator values are written
        /// back. How they are written depends on whether EdycjaKolumnyO has val N.
        /// </summary>
        public override void WyliczWartoscWskaznikowOgolem(XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlNodeList nodes = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektu[@czyCelGlowny!='Template']");
            foreach (XmlNode node in nodes)
            {
                XmlNodeList wsNodes = node.SelectNodes("SzczegolyCelu");
                foreach (XmlNode wskaznik in wsNodes)
                {
                    XmlNode edycjaNode = wskaznik.SelectSingleNode("EdycjaKolumnyO");
                    String wartObecnaK = wskaznik.SelectSingleNode("WartoscObecnaWskaznika/K").Attributes["val"].Value;
                    String wartObecnaM = wskaznik.SelectSingleNode("WartoscObecnaWskaznika/M").Attributes["val"].Value;
                    String wartObecnaO = wskaznik.SelectSingleNode("WartoscObecnaWskaznika/O").Attributes["val"].Value;

                    String wartDocelowaK = wskaznik.SelectSingleNode("WartoscDocelowaWskaznika/K").Attributes["val"].Value;
                    String wartDocelowaM = wskaznik.SelectSingleNode("WartoscDocelowaWskaznika/M").Attributes["val"].Value;
                    String wartDocelowaO = wskaznik.SelectSingleNode("WartoscDocelowaWskaznika/O").Attributes["val"].Value;

                    decimal tempObecnaK = 0;
                    decimal tempObecnaM = 0;
                    decimal tempObecnaO = 0;
                    decimal tempDocelowaK = 0;
                    decimal tempDocelowaM = 0;
                    decimal tempDocelowaO = 0;

                    // With N, K and M are parsed after every % and - is stripped, and O is
                    // recomputed from them. Text that still fails to parse becomes 0, because
                    // TryParse sets its out value to 0 on failure. Parsing and the ToString calls
                    // below follow the current culture.
                    if (edycjaNode.Attributes["val"].Value == "N")
                    {
                        Decimal.TryParse(wartObecnaK.Replace("%", "").Replace("-", ""), out tempObecnaK);
                        Decimal.TryParse(wartObecnaM.Replace("%", "").Replace("-", ""), out tempObecnaM);
                        Decimal.TryParse(wartObecnaO.Replace("%", "").Replace("-", ""), out tempObecnaO);
                        Decimal.TryParse(wartDocelowaK.Replace("%", "").Replace("-", ""), out tempDocelowaK);
                        Decimal.TryParse(wartDocelowaM.Replace("%", "").Replace("-", ""), out tempDocelowaM);
                        Decimal.TryParse(wartDocelowaO.Replace("%", "").Replace("-", ""), out tempDocelowaO);

                        ((XmlElement)wskaznik.SelectSingleNode("WartoscObecnaWskaznika/K")).SetAttribute("val", tempObecnaK.ToString());
                        ((XmlElement)wskaznik.SelectSingleNode("WartoscObecnaWskaznika/M")).SetAttribute("val", tempObecnaM.ToString());
                        ((XmlElement)wskaznik.SelectSingleNode("WartoscDocelowaWskaznika/K")).SetAttribute("val", tempDocelowaK.ToString());
                        ((XmlElement)wskaznik.SelectSingleNode("WartoscDocelowaWskaznika/M")).SetAttribute("val", tempDocelowaM.ToString());
                        // O is the sum of K and M, each rounded with Decimal.Round's default
                        // rounding to even, while K and M themselves are stored unrounded. For
                        // example, K "12.5%" becomes 12.5 and M "-3" becomes 3; Round gives 12 and
                        // 3, so O is stored as 15 while K stays 12.5.
                        tempObecnaO = Decimal.Round(tempObecnaK) + Decimal.Round(tempObecnaM);
                        tempDocelowaO = Decimal.Round(tempDocelowaK) + Decimal.Round(tempDocelowaM);

                        ((XmlElement)wskaznik.SelectSingleNode("WartoscObecnaWskaznika/O")).SetAttribute("val", tempObecnaO.ToString());
                        ((XmlElement)wskaznik.SelectSingleNode("WartoscDocelowaWskaznika/O")).SetAttribute("val", tempDocelowaO.ToString());
                    }
                    else
                    {
                        // Otherwise the values stay as text and are only patched: a bare % becomes
                        // 0% and an empty string becomes 0, so "7%" stays as it is. O is copied
                        // back as it was, not recomputed.
                        wartObecnaK = wartObecnaK == "%" ? "0%" : wartObecnaK;
                        wartObecnaM = wartObecnaM == "%" ? "0%" : wartObecnaM;
                        wartObecnaO = wartObecnaO == "%" ? "0%" : wartObecnaO;
                        wartDocelowaK = wartDocelowaK == "%" ? "0%" : wartDocelowaK;
                        wartDocelowaM = wartDocelowaM == "%" ? "0%" : wartDocelowaM;
                        wartDocelowaO = wartDocelowaO == "%" ? "0%" : wartDocelowaO;
                        wartObecnaK = wartObecnaK == "" ? "0" : wartObecnaK;
                        wartObecnaM = wartObecnaM == "" ? "0" : wartObecnaM;
                        wartObecnaO = wartObecnaO == "" ? "0" : wartObecnaO;
                        wartDocelowaK = wartDocelowaK == "" ? "0" : wartDocelowaK;
                        wartDocelowaM = wartDocelowaM == "" ? "0" : wartDocelowaM;
                        wartDocelowaO = wartDocelowaO == "" ? "0" : wartDocelowaO;
                        ((XmlElement)wskaznik.SelectSingleNode("WartoscObecnaWskaznika/K")).SetAttribute("val", wartObecnaK);
                        ((XmlElement)wskaznik.SelectSingleNode("WartoscObecnaWskaznika/M")).SetAttribute("val", wartObecnaM);
                        ((XmlElement)wskaznik.SelectSingleNode("WartoscDocelowaWskaznika/K")).SetAttribute("val", wartDocelowaK);
                        ((XmlElement)wskaznik.SelectSingleNode("WartoscDocelowaWskaznika/M")).SetAttribute("val", wartDocelowaM);

                        ((XmlElement)wskaznik.SelectSingleNode("WartoscObecnaWskaznika/O")).SetAttribute("val", wartObecnaO);
                        ((XmlElement)wskaznik.SelectSingleNode("WartoscDocelowaWskaznika/O")).SetAttribute("val", wartDocelowaO);

                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Duplicates the first _rows nodes matched by _txtAdd. Each copy gets strGuid, has its
        /// break flags set to 0 and is placed after a computed anchor; afterwards the originals get
        /// break 1.
        /// </summary>
        public override void DodajZadanie(string _txtAdd, int _rows, XmlDocClass _xmlDoc, ref string strGuid)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            // When strGuid fails GWAGuid.IsGuid, it is replaced by the string of a new GWAGuid,
            // and the caller receives that value through ref.
            if (!GWAGuid.IsGuid(strGuid))
            {
                strGuid = new GWA.Engine.GWAGuid().ToString();
            }
            // rows must not exceed the number of matches, because nodes[i] is indexed directly in
            // both loops.
            int rows = _rows;
            XmlNodeList nodes = xmlDoc.DocumentElement.SelectNodes(_txtAdd);

            // Clone and modify new nodes
            for (int i = 0; i < rows; i++)
            {
                XmlNode node = nodes[i].Clone();
                bool _fGuid = false;

                // Comment nodes among the matches are skipped here, and no copy is inserted for
                // them.
                if (!(node is XmlComment))
                {
                    // The guid is written only where the attribute already exists; calling
                    // SetAttribute alone would add one to every node.
                    foreach (XmlAttribute at in node.Attributes)
                    {
                        if (at.Name == "guid")
                        {
                            _fGuid = true;
                        }
                    }
                    if (_fGuid)
                    {
                        ((XmlElement)node).SetAttribute("guid", strGuid);
                    }
                    // GetAttribute returns an empty string when break is missing, so elements
                    // without it get break 0, while an existing value of 3 is never overwritten.
                    // The same rule is applied below to children, grandchildren and
                    // great-grandchildren, which is as deep as the marking goes.
                    if (((XmlElement)node).GetAttribute("break") != "3")
                        ((XmlElement)node).SetAttribute("break", "0");

                    if (node.ChildNodes != null)
                    {
                        // Only direct children have their guid replaced; deeper levels get only
                        // the break marking.
                        foreach (XmlNode chnode in node.ChildNodes)
                        {
                            if (!(chnode is XmlComment))
                            {
                                bool _fGuidChildNode = false;
                                foreach (XmlAttribute at in chnode.Attributes)
                                {
                                    if (at.Name == "guid")
                                    {
                                        _fGuidChildNode = true;
                                    }
                                }
                                if (_fGuidChildNode)
                                {
                                    ((XmlElement)chnode).SetAttribute("guid", strGuid);
                                }
                                if (((XmlElement)chnode).GetAttribute("break") != "3")
                                    ((XmlElement)chnode).SetAttribute("break", "0");
                                foreach (XmlNode chnode2 in chnode.ChildNodes)
                                {
                                    if (!(chnode2 is XmlComment))
                                    {
                                        if (((XmlElement)chnode2).GetAttribute("break") != "3")
                                            ((XmlElement)chnode2).SetAttribute("break", "0");
                                        foreach (XmlNode chnode3 in chnode2.ChildNodes)
                                        {
                                            if (!(chnode3 is XmlComment) && ((XmlElement)chnode3).GetAttribute("break") != "3")
                                                ((XmlElement)chnode3).SetAttribute("break", "0");
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Every val attribute matched by this path, evaluated with the clone as the
                    // context node, is reset to 0 before the clone is inserted.
                    foreach (XmlAttribute at in node.SelectNodes("//Etap/Rok/Beneficjent/@val"))
                    {
                        at.Value = "0";
                    }
                    // The parent of the first match receives the copy. The anchor comes from the
                    // nodes matched by _txtAdd with add1const appended, and it is recomputed on
                    // each pass against the document as it stands at that point.
                    XmlNode pula = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd).ParentNode;
                    XmlNodeList nodeList = xmlDoc.DocumentElement.SelectNodes(_txtAdd + add1const);
                    XmlNode lastNode = null;
                    // For EtapHarmonogramu the copy goes after the third-from-last anchor match,
                    // and otherwise after the last one. For example, with five matches that is
                    // index 2 or index 4.
                    if (node.Name == "EtapHarmonogramu")
                    {
                        lastNode = nodeList[nodeList.Count - 3];
                    }
                    else
                    {
                        lastNode = nodeList[nodeList.Count - 1];
                    }
                    pula.InsertAfter(node, lastNode);
                }
            }
            // Set break to '1' on old nodes
            for (int i = 0; i < rows; i++)
            {
                // The originals are switched to break 1 only after every copy is in place, down to
                // the same four levels, and a value of 3 is again left untouched.
                XmlNode oldNode = nodes[i];
                if (((XmlElement)oldNode).GetAttribute("break") != "3")
                    ((XmlElement)oldNode).SetAttribute("break", "1");

                foreach (XmlNode chnode in oldNode.ChildNodes)
                {
                    if (!(chnode is XmlComment))
                    {
                        if (((XmlElement)chnode).GetAttribute("break") != "3")
                            ((XmlElement)chnode).SetAttribute("break", "1");
                        foreach (XmlNode chnode2 in chnode.ChildNodes)
                        {
                            if (chnode2 is XmlComment)
                                continue;
                            if (((XmlElement)chnode2).GetAttribute("break") != "3")
                                ((XmlElement)chnode2).SetAttribute("break", "1");
                            foreach (XmlNode chnode3 in chnode2.ChildNodes)
                            {
                                if (!(chnode3 is XmlComment) && ((XmlElement)chnode3).GetAttribute("break") != "3")
                                    ((XmlElement)chnode3).SetAttribute("break", "1");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same duplication as the ref overload, but always with a freshly created guid, and
        /// guidPersonel on direct children is also rewritten to it. Comment nodes among the
        /// children are skipped, as in the other overload.
        /// </summary>
        public override void DodajZadanie(string _txtAdd, int _rows, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            // Without a document, the method calls GWAApp.SessionEndRedirect and returns without
            // changing anything.
            if (xmlDoc == null)
            {
                GWAApp.SessionEndRedirect();
                return;
            }
            // A single guid from GWAGuid.CreateGuid is shared by every copy made in this call.
            string strGuid = GWAGuid.CreateGuid();
            int rows = _rows;
            XmlNodeList nodes = xmlDoc.DocumentElement.SelectNodes(_txtAdd);

            // Clone and modify new nodes
            for (int i = 0; i < rows; i++)
            {
                XmlNode node = nodes[i].Clone();
                bool _fGuid = false;
                // As in the ref overload, guid is replaced only where the attribute is already
                // present.
                foreach (XmlAttribute at in node.Attributes)
                {
                    if (at.Name == "guid")
                    {
                        _fGuid = true;
                    }
                }
                if (_fGuid)
                {
                    ((XmlElement)node).SetAttribute("guid", strGuid);
                }

                // break follows the same rule as in the ref overload: it is set to 0 unless it is
                // already 3, down to great-grandchildren.
                if (((XmlElement)node).GetAttribute("break") != "3")
                    ((XmlElement)node).SetAttribute("break", "0");
                if (node.ChildNodes != null)
                {
                    foreach (XmlNode chnode in node.ChildNodes)
                    {
                        if (chnode is XmlComment)
                            continue;
                        bool _fGuidChildNode = false;
                        bool _fGuidPersonelChildNode = false;
                        foreach (XmlAttribute at in chnode.Attributes)
                        {
                            if (at.Name == "guid")
                            {
                                _fGuidChildNode = true;
                            }
                            if (at.Name == "guidPersonel")
                            {
                                _fGuidPersonelChildNode = true;
                            }
                        }
                        if (_fGuidChildNode)
                        {
                            ((XmlElement)chnode).SetAttribute("guid", strGuid);
                        }
                        // guidPersonel is rewritten only on direct children that already carry it,
                        // and it takes the same value as guid.
                        if (_fGuidPersonelChildNode)
                        {
                            ((XmlElement)chnode).SetAttribute("guidPersonel", strGuid);
                        }
                        if (((XmlElement)chnode).GetAttribute("break") != "3")
                            ((XmlElement)chnode).SetAttribute("break", "0");
                        foreach (XmlNode chnode2 in chnode.ChildNodes)
                        {
                            if (chnode2 is XmlComment)
                                continue;
                            if (((XmlElement)chnode2).GetAttribute("break") != "3")
                                ((XmlElement)chnode2).SetAttribute("break", "0");
                            foreach (XmlNode chnode3 in chnode2.ChildNodes)
                            {
                                if (!(chnode3 is XmlComment) && ((XmlElement)chnode3).GetAttribute("break") != "3")
                                    ((XmlElement)chnode3).SetAttribute("break", "0");
                            }
                        }
                    }
                }

                // The insertion parent, the anchor lookup and the third-from-last rule for
                // EtapHarmonogramu are the same as in the ref overload, but this overload does not
                // reset Beneficjent values.
                XmlNode pula = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd).ParentNode;
                XmlNodeList nodeList = xmlDoc.DocumentElement.SelectNodes(_txtAdd + add1const);
                XmlNode lastNode = null;
                if (node.Name == "EtapHarmonogramu")
                {
                    lastNode = nodeList[nodeList.Count - 3];
                }
                else
                {
                    lastNode = nodeList[nodeList.Count - 1];
                }
                pula.InsertAfter(node, lastNode);
            }

            // Set break to '1' on old nodes
            for (int i = 0; i < rows; i++)
            {
                // The originals are marked break 1 only after all copies exist, with the same
                // depth and the same rule for a value of 3 as in the ref overload.
                XmlNode oldNode = nodes[i];
                if (((XmlElement)oldNode).GetAttribute("break") != "3")
                    ((XmlElement)oldNode).SetAttribute("break", "1");

                foreach (XmlNode chnode in oldNode.ChildNodes)
                {
                    if (chnode is XmlComment)
                        continue;
                    if (((XmlElement)chnode).GetAttribute("break") != "3")
                        ((XmlElement)chnode).SetAttribute("break", "1");
                    foreach (XmlNode chnode2 in chnode.ChildNodes)
                    {
                        if (chnode2 is XmlComment)
                            continue;
                        if (((XmlElement)chnode2).GetAttribute("break") != "3")
                            ((XmlElement)chnode2).SetAttribute("break", "1");
                        foreach (XmlNode chnode3 in chnode2.ChildNodes)
                        {
                            if (!(chnode3 is XmlComment) && ((XmlElement)chnode3).GetAttribute("break") != "3")
                                ((XmlElement)chnode3).SetAttribute("break", "1");
                        }
                    }
                }
            }
        }
    }
}
