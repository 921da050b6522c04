/*
 * Carries values from an old project document into a new one after a period resize, matching years
 * and months between the two. Budget and detailed budget years are paired by their val identifier,
 * using one category as the reference list. The timetable is copied month by month, up to the
 * shorter reference month count. Stages whose months were cut are reset to zero and get their
 * beneficiary totals back. FinalizeAll runs the three steps in order, and all writes go into
 * xmlDoc.
 */
using System;
using System.Linq;
using System.Web;
using GWA;
using System.Xml;

public class PeriodResizer:XUtils
{
    /// <summary>
    /// xmlDoc receives the restored values; oldXmlDoc is the document they are read from.
    /// </summary>
    public XmlDocClass xmlDoc;
    public XmlDocClass oldXmlDoc;

    public PeriodResizer(XmlDocClass oldxml, XmlDocClass newx)
    {
        this.xmlDoc = newx;
        this.oldXmlDoc = oldxml;
    }
    public PeriodResizer(XmlDocClass _xmldoc)
    {
        this.xmlDoc = _xmldoc;
        this.oldXmlDoc = new XmlDocClass(this.xmlDoc);
    }

    public void FinalizeBudgetResize()
    {
        // The second category's Rok list is the year reference. Example: old years carry val A,B
        // and new years B,C. Old Rok[2] (B) matches new Rok[1], so in every category old
        // Rok[2]/@val is written to new Rok[1]/@val. A Rok without @val makes the cast yield null
        // and throws.
        for (int i = oldXmlDoc.Wniosek.SelectNodes(@"BudzetProjektu/KategoriaWydatku/Kategoria[2]/Rok").Count; i >=1 ; i--)
        {
            var id = ((oldXmlDoc.Wniosek.SelectSingleNode(String.Format(@"BudzetProjektu/KategoriaWydatku/Kategoria[2]/Rok[{0}]/@val", i)) as XmlAttribute).Value);

            for (int j = xmlDoc.Wniosek.SelectNodes(@"BudzetProjektu/KategoriaWydatku/Kategoria[2]/Rok").Count; j >= 1; j--)
            {
                var id2 = ((xmlDoc.Wniosek.SelectSingleNode(String.Format(@"BudzetProjektu/KategoriaWydatku/Kategoria[2]/Rok[{0}]/@val", j)) as XmlAttribute).Value);
                if (id == id2)
                {

                    var budgethints_old = oldXmlDoc.Wniosek.SelectNodes(String.Format(@"BudzetProjektu/KategoriaWydatku/Kategoria/Rok[{0}]/@val", i));
                    var budgethints = xmlDoc.Wniosek.SelectNodes(String.Format(@"BudzetProjektu/KategoriaWydatku/Kategoria/Rok[{0}]/@val",j));
                    // Values are copied pairwise by position only when both documents have the
                    // same number of categories for this year. Otherwise the year is left as is.
                    if(budgethints_old.Count == budgethints.Count)
                    for(int k=0;k<budgethints_old.Count;k++)
                    {
                        (budgethints[k] as XmlAttribute).Value = (budgethints_old[k] as XmlAttribute).Value;
                    }
                }

            }
        }
    }

    public void FinalizeDetailedBudgetResize()
    {
        // Same pairing as the budget step, but it uses the third category of the detailed budget
        // as the year reference.
        for (int i = oldXmlDoc.Wniosek.SelectNodes(@"SzczegolowyBudzetProjektu/Kategoria[3]/Rok").Count; i >= 1; i--)
        {
            var id = ((oldXmlDoc.Wniosek.SelectSingleNode(String.Format(@"SzczegolowyBudzetProjektu/Kategoria[3]/Rok[{0}]/@val", i)) as XmlAttribute).Value);

            for (int j = xmlDoc.Wniosek.SelectNodes(@"SzczegolowyBudzetProjektu/Kategoria[3]/Rok").Count; j >= 1; j--)
            {
                var id2 = ((xmlDoc.Wniosek.SelectSingleNode(String.Format(@"SzczegolowyBudzetProjektu/Kategoria[3]/Rok[{0}]/@val", j)) as XmlAttribute).Value);
                if (id == id2)
                {
                    // The union returns Suma, Ilosc, CenaJednostkowa and Lacznie attributes in
                    // document order, so the pairwise copy below matches them only when both
                    // documents share the same line layout.
                    string xp = @"
                            SzczegolowyBudzetProjektu/Kategoria/Rok[{0}]/Suma/@val
                            | SzczegolowyBudzetProjektu/Kategoria/Rok[{0}]/Ilosc/@val
                            | SzczegolowyBudzetProjektu/Kategoria/Rok[{0}]/CenaJednostkowa/@val
                            | SzczegolowyBudzetProjektu/Kategoria/Rok[{0}]/Lacznie/@val
                            ";
                    var budgetlines_old = oldXmlDoc.Wniosek.SelectNodes(String.Format(xp, i));
                    var budgetlines = xmlDoc.Wniosek.SelectNodes(String.Format(xp, j));
                    if (budgetlines_old.Count == budgetlines.Count)
                        for (int k = 0; k < budgetlines_old.Count; k++)
                        {
                            (budgetlines[k] as XmlAttribute).Value = (budgetlines_old[k] as XmlAttribute).Value;
                        }
                }

            }
        }
    }

    public void FinalizeTimetableResize()
    {
        //RESIZE TIMETABLE
        //RESTORE PHASE IDS
        GWA.XmlDocClass newxmlc_work = xmlDoc.Clone();
        GWA.XmlDocClass oldxmlc_work = oldXmlDoc.Clone();
        // Phase restoration runs on the clones and then on the real documents. Any exception it
        // throws is swallowed, so the month copy below still runs.
        try
        {
            GWASession.CurrentEngine.Methods.RestoreLostPhases(oldxmlc_work, newxmlc_work);
            GWASession.CurrentEngine.Methods.RestoreLostPhases(this.oldXmlDoc, this.xmlDoc);
        }
        catch (Exception e)
        {

        }
        // The month count is the smaller of the two documents' Okres counts in the reference
        // stage; a month that the old document lacks in another stage keeps its new value.
        var minimumReferenceNodes = new[] { 
            xmlDoc.Wniosek.SelectNodes(String.Format("HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[{0}]/Etap[{1}]/Rok[2]/Okres[{2}]", 2, 1, "true()")).Count
            , oldXmlDoc.Wniosek.SelectNodes(String.Format("HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[{0}]/Etap[{1}]/Rok[2]/Okres[{2}]", 2, 1, "true()")).Count
        }.Min();

        XmlNode target_node=null;
        // Stages are walked from the last down to the third. Stages 1 and 2, including the
        // reference stage, are not touched.
        for (int harmonogram = xmlDoc.Wniosek.SelectNodes("HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu").Count; harmonogram >= 3; harmonogram--)
        {
            for (int etap = xmlDoc.Wniosek.SelectNodes("HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[" + harmonogram.ToString() + "]/Etap").Count; etap >= 1; etap--)
            {
                // Example: the new reference stage has 12 Okres and the old has 9, so months 1–9
                // are visited in each Etap.
                for (int miesiac = 1; miesiac <= minimumReferenceNodes; miesiac++)
                {
                    var xp = String.Format("HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[{0}]/Etap[{1}]/Rok[2]/Okres[{2}]", harmonogram, etap, miesiac);
                    target_node = xmlDoc.Wniosek.SelectSingleNode(xp);
                    // A missing month means this Etap was shortened. All its Beneficjent and Razem
                    // values are zeroed, then the Rok[2] Beneficjent values are taken back from
                    // the old document.
                    if (target_node == null)
                    {
                        var xp3 = "HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[{0}]/Etap[{1}]/Rok[2]/Beneficjent/@val";
                        var xp2 = @"HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[{0}]/Etap[{1}]/Rok/Beneficjent/@val
                                      | HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[{0}]/Etap[{1}]/Razem/@val
                                        ";

                        XmlNodeList beneficiary_nodes = xmlDoc.Wniosek.SelectNodes(String.Format(xp2, harmonogram, etap));

                        foreach (XmlAttribute item in beneficiary_nodes)
                        {
                            item.Value = "0";
                        }

                        var nodeLista = xmlDoc.Wniosek.SelectNodes(String.Format(xp3, harmonogram, etap));
                        var nodeLista2 = oldXmlDoc.Wniosek.SelectNodes(String.Format(xp3, harmonogram, etap));

                        // The copy is pairwise up to the shorter list, so surplus Beneficjent
                        // entries in either document keep the zero or stay unread.
                        for (int i = 0; i < Math.Min(nodeLista.Count,nodeLista2.Count); i++)
                        {
                                        (nodeLista[i] as XmlAttribute).Value = (nodeLista2[i] as XmlAttribute).Value;
                                    }
                        // Leaves the month loop for this Etap, so later months are not copied once
                        // one is missing.
                        break; 
                    }
                    // The month's val is replaced only when the old document has the same Okres
                    // position.
                    var existing_node = oldXmlDoc.Wniosek.SelectSingleNode(xp);
                    if (existing_node != null)
                        target_node.Attributes["val"].Value = existing_node.Attributes["val"].Value;
                        
                }

            }
        }
    }

    /// <summary>
    /// Runs budget, detailed budget and then timetable.
    /// </summary>
    public void FinalizeAll()
    {
        this.FinalizeBudgetResize();
        this.FinalizeDetailedBudgetResize();
        this.FinalizeTimetableResize();
    }
    public static class XPathCollection
    {
        /// <summary>
        /// Selects timetable Etap elements marked add='1' that also carry a guid attribute.
        /// </summary>
        public const string GetAllPhases = "HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu/Etap[@add='1' and @guid]";
    }
}
