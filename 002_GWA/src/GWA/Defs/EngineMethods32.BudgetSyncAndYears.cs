/*
 * Copies figures from the detailed project budget into the summary budget and the project
 * schedule, and rebuilds the per-year ("Rok") columns of both budget tables from the project start
 * and end dates. SynchroWithDetailedBudget pairs rows of the two tables by label text or by
 * position, then copies totals and per-year sums index by index. The two year methods read the
 * period from Wniosek/DaneProjektu/OkresRealizacjiProjektu and compare it with the dates held in
 * XmlDocClass.LastDataOd/LastDataDo. They then trim, extend or fully rebuild the Rok elements
 * under every row. All work is done in place on the shared XmlDocClass, and the sync needs each
 * row to hold at least as many Rok elements as the detailed total row.
 */
using GWA.Engine;
using ICSharpCode.SharpZipLib.Zip;

using System;

using System.Globalization;
using System.Web;
using System.Xml;
namespace GWA.Defs
{
    public partial class EngineMethods32 : EngineMethodsBaseClass
    {
        /// <summary>
        /// Returns -1 for a null document, -2 if any step throws, and 0 on success; it writes
        /// straight into the given document, so nothing is returned besides the status code.
        /// </summary>
        public override int SynchroWithDetailedBudget(XmlDocClass _xmlDoc)
        {
            // A null document is rejected before any XPath is run.
            if (_xmlDoc == null) { return -1; }
            XmlDocClass xmlDoc = _xmlDoc;

            // A missing node yields null, and the next SelectSingleNode or SetAttribute on it
            // throws; the outer catch then turns this into -2, but writes done before the failure
            // remain in the document.
            try
            {
                // --- Routine for HarmonogramRealizacjiProjektu --- (begin)
                //
                XmlElement summaryBudg = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku");

                // for treść zadania
                XmlElement koszty_ogolem = (XmlElement)summaryBudg.SelectSingleNode("Kategoria[Kategoria/@val='4.1 Koszty ogółem (4.1.1 + 4.1.2)']");
                // Summary rows are found by the exact text of their inner Kategoria/@val label, so
                // any change to a label text (including the en dash or the Polish letters) makes
                // the lookup return null.
                XmlElement koszty_bezporednie = (XmlElement)summaryBudg.SelectSingleNode("Kategoria[Kategoria/@val='4.1.1 Koszty bezpośrednie']");
                XmlElement koszty_posrednie = (XmlElement)summaryBudg.SelectSingleNode("Kategoria[Kategoria/@val='4.1.2 Koszty pośrednie']");
                XmlElement koszty_posrednie_wg = (XmlElement)summaryBudg.SelectSingleNode("Kategoria[Kategoria/@val='jako % kosztów bezpośrednich (4.1.2/4.1.1)']");
                XmlElement cross_financing_w = (XmlElement)summaryBudg.SelectSingleNode("Kategoria[Kategoria/@val='4.1.3 Cross-financing w kosztach ogółem']");
                XmlElement cross_financing_w_wg = (XmlElement)summaryBudg.SelectSingleNode("Kategoria[Kategoria/@val='jako % wartości projektu ogółem (4.1.3/4.1)']");
                // ---------------------
                XmlElement przychod_projektu = (XmlElement)summaryBudg.SelectSingleNode("Kategoria[Kategoria/@val='4.2 Przychód projektu']");
                XmlElement wartosc_projektu = (XmlElement)summaryBudg.SelectSingleNode("Kategoria[Kategoria/@val='4.3 Wartość projektu ogółem [4.1 – 4.2]']");
                XmlElement wnioskowane_dofinansowanie = (XmlElement)summaryBudg.SelectSingleNode("Kategoria[Kategoria/@val='4.6 Wnioskowane dofinansowanie [4.1 – (4.2 + 4.4 + 4.5)]']");
                XmlElement wklad_wlasny = (XmlElement)summaryBudg.SelectSingleNode("Kategoria[Kategoria/@val='4.4 Wkład własny']");

                // for szczegółowy budżet
                XmlElement SZ_budzet = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu");

                // The detailed table uses its own label texts for the same concepts, so each
                // summary row has a separately spelled counterpart here.
                XmlElement SZ_koszty_ogolem = (XmlElement)SZ_budzet.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY OGÓŁEM (4.1)']");
                XmlElement SZ_koszty_bezporednie = (XmlElement)SZ_budzet.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY BEZPOŚREDNIE (4.1.1)']");
                XmlElement SZ_koszty_posrednie = (XmlElement)SZ_budzet.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY POŚREDNIE (4.1.2)']");
                XmlElement SZ_koszty_posrednie_wg = (XmlElement)SZ_budzet.SelectSingleNode("Kategoria[Kategoria/@val='koszty pośrednie jako % kosztów bezpośrednich']");
                XmlElement SZ_cross_financing_w = (XmlElement)SZ_budzet.SelectSingleNode("Kategoria[Kategoria/@val='Cross-financing w Kosztach ogółem (4.1.3)']");
                // The detailed cross-financing percentage row is located by its csvType attribute
                // value '7' rather than by a label.
                XmlElement SZ_cross_financing_w_wg = (XmlElement)SZ_budzet.SelectSingleNode("Kategoria[@csvType='7']");


                // Task rows are marked with desc='Zadanie' on their inner Kategoria; the two lists
                // are matched purely by position, so the n-th detailed task feeds the n-th summary
                // task.
                XmlNodeList RealProj_treszc_zad_lista = summaryBudg.SelectNodes("Kategoria[Kategoria/@desc='Zadanie']");
                XmlNodeList SZ_budzet_treszc_zad_lista = SZ_budzet.SelectNodes("Kategoria[Kategoria/@desc='Zadanie']");

                // to create list of RealProj steps
                XmlNodeList RealProj_etapy_lista = xmlDoc.DocumentElement.SelectNodes
                    ("//Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[position()>2]/Etap[position()=1]/Opis");
                

                int j, jj;
                // Number of year columns is taken once from the detailed total row and then used
                // as the loop bound for every row in both tables; a row with fewer Rok elements
                // makes the indexer return null and the cast call throw.
                int lata_liczba = SZ_koszty_ogolem.SelectNodes("Rok").Count;


                // Iteration is driven by the detailed task count, so the summary table must have
                // at least as many task rows or RealProj_treszc_zad_lista[j] is null and the
                // method ends with -2.
                for (j = 0, jj = SZ_budzet_treszc_zad_lista.Count; j < jj; j++)
                {
                    XmlNodeList lata_SZ = SZ_budzet_treszc_zad_lista[j].SelectNodes("Rok");
                    XmlNodeList lata_RP = RealProj_treszc_zad_lista[j].SelectNodes("Rok");
                    XmlElement razem_skad = (XmlElement)SZ_budzet_treszc_zad_lista[j].SelectSingleNode("Razem");
                    XmlElement ogolem_xdo = (XmlElement)RealProj_treszc_zad_lista[j].SelectSingleNode("Ogolem");
                    XmlElement kategoria_skad = (XmlElement)SZ_budzet_treszc_zad_lista[j].SelectSingleNode("Kategoria");
                    XmlElement kategoria_xdo = (XmlElement)RealProj_treszc_zad_lista[j].SelectSingleNode("Kategoria");

                    // The task name in the summary row is overwritten with the detailed task name.
                    kategoria_xdo.SetAttribute("val", kategoria_skad.GetAttribute("val"));

                    // The detailed total may use a decimal comma; replacing it gives a dot form,
                    // e.g. "1250,75" becomes "1250.75".
                    ogolem_xdo.SetAttribute("val", razem_skad.GetAttribute("val").Replace(",", "."));

                    // Task j is written into schedule stage j-1, where the stage list skips the
                    // first two EtapHarmonogramu entries and takes the Opis of each first Etap;
                    // its grandparent is the EtapHarmonogramu that receives guidZadanie. A missing
                    // stage is swallowed here so the budget sync still continues.
                    if (j > 0)
                    {
                        /// ustawia nazwę zadania w etapach harmonogramu oraz dodaje atrybut guidZadanie do danego etapu
                        try
                        {
                            ((XmlElement)RealProj_etapy_lista[j - 1]).SetAttribute("val", kategoria_skad.GetAttribute("val"));
                            ((XmlElement)RealProj_etapy_lista[(j - 1)].ParentNode.ParentNode).SetAttribute("guidZadanie", ((XmlElement)SZ_budzet_treszc_zad_lista[j]).GetAttribute("guid"));
                        }
                        catch (Exception ex) { }
                    }


                    // Per-year task sums are copied by position from each detailed Rok/Suma into
                    // the matching summary Rok, with the value taken unchanged.
                    for (int ja = 0; ja < lata_liczba; ja++)
                    {
                        ((XmlElement)lata_RP[ja]).SetAttribute("val", ((XmlElement)lata_SZ[ja].SelectSingleNode("Suma")).GetAttribute("val"));
                    }
                }


                // for summaryBudg:
                XmlNodeList rp_kosztyOgolem_rok = koszty_ogolem.SelectNodes("Rok");
                XmlNodeList sz_kosztyOgolem_rok = SZ_koszty_ogolem.SelectNodes("Rok");
                XmlElement rp_kosztyOgolem_ogo = (XmlElement)koszty_ogolem.SelectSingleNode("Ogolem");
                XmlElement sz_kosztyOgolem_ogo = (XmlElement)SZ_koszty_ogolem.SelectSingleNode("Razem");
                // Each of the six blocks from here does the same thing for one summary row: the
                // detailed "Razem" total goes into the summary "Ogolem" with commas turned into
                // dots, and its Rok lists are kept for the year loop below.
                rp_kosztyOgolem_ogo.SetAttribute("val", sz_kosztyOgolem_ogo.GetAttribute("val").Replace(",", "."));

                XmlNodeList rp_kosztyBezp_rok = koszty_bezporednie.SelectNodes("Rok");
                XmlNodeList sz_kosztyBezp_rok = SZ_koszty_bezporednie.SelectNodes("Rok");
                XmlElement rp_kosztyBezp_ogo = (XmlElement)koszty_bezporednie.SelectSingleNode("Ogolem");
                XmlElement sz_kosztyBezp_ogo = (XmlElement)SZ_koszty_bezporednie.SelectSingleNode("Razem");
                rp_kosztyBezp_ogo.SetAttribute("val", sz_kosztyBezp_ogo.GetAttribute("val").Replace(",", "."));

                XmlNodeList rp_kosztyPosr_rok = koszty_posrednie.SelectNodes("Rok");
                XmlNodeList sz_kosztyPosr_rok = SZ_koszty_posrednie.SelectNodes("Rok");
                XmlElement rp_kosztyPosr_ogo = (XmlElement)koszty_posrednie.SelectSingleNode("Ogolem");
                XmlElement sz_kosztyPosr_ogo = (XmlElement)SZ_koszty_posrednie.SelectSingleNode("Razem");
                rp_kosztyPosr_ogo.SetAttribute("val", sz_kosztyPosr_ogo.GetAttribute("val").Replace(",", "."));

                XmlNodeList rp_kosztyPosrWg_rok = koszty_posrednie_wg.SelectNodes("Rok");
                XmlNodeList sz_kosztyPosrWg_rok = SZ_koszty_posrednie_wg.SelectNodes("Rok");
                XmlElement rp_kosztyPosrWg_ogo = (XmlElement)koszty_posrednie_wg.SelectSingleNode("Ogolem");
                XmlElement sz_kosztyPosrWg_ogo = (XmlElement)SZ_koszty_posrednie_wg.SelectSingleNode("Razem");
                rp_kosztyPosrWg_ogo.SetAttribute("val", sz_kosztyPosrWg_ogo.GetAttribute("val").Replace(",", "."));

                XmlNodeList rp_crossfW_rok = cross_financing_w.SelectNodes("Rok");
                XmlNodeList sz_crossfW_rok = SZ_cross_financing_w.SelectNodes("Rok");
                XmlElement rp_crossfW_ogo = (XmlElement)cross_financing_w.SelectSingleNode("Ogolem");
                XmlElement sz_crossfW_ogo = (XmlElement)SZ_cross_financing_w.SelectSingleNode("Razem");
                rp_crossfW_ogo.SetAttribute("val", sz_crossfW_ogo.GetAttribute("val").Replace(",", "."));

                XmlNodeList rp_crossfWwg_rok = cross_financing_w_wg.SelectNodes("Rok");
                // The detailed side of this pair is the csvType='7' row found above, not a label
                // match.
                XmlNodeList sz_crossfWwg_rok = SZ_cross_financing_w_wg.SelectNodes("Rok");
                XmlElement rp_crossfWwg_ogo = (XmlElement)cross_financing_w_wg.SelectSingleNode("Ogolem");
                XmlElement sz_crossfWwg_ogo = (XmlElement)SZ_cross_financing_w_wg.SelectSingleNode("Razem");
                rp_crossfWwg_ogo.SetAttribute("val", sz_crossfWwg_ogo.GetAttribute("val").Replace(",", "."));


                // The detailed private contribution row is a direct child of the detailed budget,
                // while its summary counterpart is nested inside the total costs row rather than
                // under KategoriaWydatku.
                XmlElement sz_wklad_pryw = (XmlElement)SZ_budzet.SelectSingleNode("Kategoria[Kategoria/@val='Wkład prywatny']");
                XmlElement rp_wklad_pryw = (XmlElement)koszty_ogolem.SelectSingleNode("Kategoria[Kategoria/@val='4.3.2 w tym wkład prywatny']");
                XmlElement rp_wklad_pryw_ogo = (XmlElement)rp_wklad_pryw.SelectSingleNode("Ogolem");
                XmlElement sz_wklad_pryw_ogo = (XmlElement)sz_wklad_pryw.SelectSingleNode("Razem");
                // The private contribution total is copied the same way as the other totals.
                rp_wklad_pryw_ogo.SetAttribute("val", sz_wklad_pryw_ogo.GetAttribute("val").Replace(",", "."));
                XmlNodeList rp_wklad_pryw_rok = rp_wklad_pryw.SelectNodes("Rok");
                XmlNodeList sz_wklad_pryw_rok = sz_wklad_pryw.SelectNodes("Rok");

                // One pass over the year columns fills all seven summary rows, copying Suma of
                // each detailed year with commas turned into dots; Rok elements are matched by
                // index only, not by the year they show.
                for (int ra = 0; ra < lata_liczba; ra++)
                {
                    ((XmlElement)rp_kosztyOgolem_rok[ra]).SetAttribute("val", ((XmlElement)sz_kosztyOgolem_rok[ra].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)rp_kosztyBezp_rok[ra]).SetAttribute("val", ((XmlElement)sz_kosztyBezp_rok[ra].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)rp_kosztyPosr_rok[ra]).SetAttribute("val", ((XmlElement)sz_kosztyPosr_rok[ra].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)rp_kosztyPosrWg_rok[ra]).SetAttribute("val", ((XmlElement)sz_kosztyPosrWg_rok[ra].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)rp_crossfW_rok[ra]).SetAttribute("val", ((XmlElement)sz_crossfW_rok[ra].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)rp_crossfWwg_rok[ra]).SetAttribute("val", ((XmlElement)sz_crossfWwg_rok[ra].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)rp_wklad_pryw_rok[ra]).SetAttribute("val", ((XmlElement)sz_wklad_pryw_rok[ra].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                }
                //
                // --- Routine for HarmonogramRealizacjiProjektu --- (end)
            }
            catch (Exception ex)
            {
                // Any exception, including index or null errors from a short or missing table, is
                // reported as -2.
                return -2;
            }

            // Reached only when every copy above completed.
            return 0;
        }
        /// <summary>
        /// Its body is empty, so calling it leaves the document unchanged.
        /// </summary>
        public void RefreshAfterUpdate(XmlDocClass _xmlDoc)
        {
            

        }
        

        /// <summary>
        /// Resizes the Rok columns of every summary budget row
        /// (Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria) to match the project period. There
        /// are three paths: shrink from the end, grow at the end, or trim everything to one year
        /// and rebuild. Rows are told apart only by their position in document order.
        /// </summary>
        protected void wyliczanieLatBudzetu(XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;
            // The period node must exist; if it or its DataOd/DataDo child is missing, the cast
            // call throws out of this method.
            XmlElement OkresRealizacjiProjektu = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/OkresRealizacjiProjektu");

            DateTime DataOd = new DateTime();
            // Both ISO "yyyy-MM-dd" and "dd.MM.yyyy" are accepted with the current culture; if
            // either date fails to parse, the table is left untouched.
            if (!DateTime.TryParseExact(((XmlElement)OkresRealizacjiProjektu.SelectSingleNode("DataOd")).GetAttribute("val"), new string[] { "yyyy-MM-dd", "dd.MM.yyyy" },
                null, System.Globalization.DateTimeStyles.None, out DataOd)) { return; }

            DateTime DataDo = new DateTime();
            if (!DateTime.TryParseExact(((XmlElement)OkresRealizacjiProjektu.SelectSingleNode("DataDo")).GetAttribute("val"), new string[] { "yyyy-MM-dd", "dd.MM.yyyy" }, null,
                System.Globalization.DateTimeStyles.None, out DataDo)) { return; }

            // With no stored previous dates the current ones are used, so both comparisons below
            // come out equal and the full rebuild branch runs.
            DateTime lastDataOd = _xmlDoc.LastDataOd ?? DataOd;
            DateTime lastDataDo = _xmlDoc.LastDataDo ?? DataDo;

            // An end date before the start date leaves the table as it is.
            if (DataOd > DataDo) { return; }

            if (DataOd > DataDo)
            {
                return;
            }

            int OkresTrwaniaProjektu_lat;
            // Counts calendar years touched, not elapsed years: 2023-11-01 to 2025-02-28 gives
            // 2025 - 2023 + 1 = 3.
            OkresTrwaniaProjektu_lat = DataDo.Year - DataOd.Year + 1;

            XmlNodeList kategorie = xmlDoc.DocumentElement.SelectNodes("Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria");
            // Same start, earlier end: only trailing year columns are removed, and existing values
            // in the remaining years are kept.
            if (DataOd == lastDataOd && DataDo < lastDataDo)
            {
                // Works on years only: a stored end of 2027-06-30 and a new end of 2025-12-31
                // remove 2 columns, while an earlier end within the same year removes none.
                int LatTabeliUsun = lastDataDo.Year - DataDo.Year;
                foreach (XmlNode child in kategorie)
                {
                    XmlNodeList lata = child.SelectNodes("Rok");
                    int liczba2 = lata.Count;
                    // Removes from the last Rok backwards, so the first years stay in place.
                    for (int i = liczba2; i > liczba2 - LatTabeliUsun; i--)
                    {
                        child.RemoveChild(lata[i - 1]);
                    }
                }
                return;
            }
            else if (DataOd == lastDataOd && DataDo > lastDataDo)
            {
                // Same start, later end: one new column is appended per extra calendar year, e.g.
                // a stored end of 2025 and a new end of 2027 add 2026 and 2027.
                int LatTabeliDodaj = DataDo.Year - lastDataDo.Year;
                // Rows are re-read on every pass so each pass sees the Rok added by the one before
                // it.
                for (int i = 1; i < LatTabeliDodaj + 1; i++)
                {
                    // Counts rows in document order; row index 2 holds the year labels and rows
                    // from index 3 on hold amounts.
                    int it = 0;
                    XmlNodeList kategorie2 = xmlDoc.DocumentElement.SelectNodes("Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria");
                    foreach (System.Xml.XmlNode child in kategorie2)
                    {
                        // The first Rok of the row is deep-cloned as a template, so the new column
                        // keeps its child structure; its own val is then reset to 0.
                        System.Xml.XmlElement rok = (System.Xml.XmlElement)child.SelectSingleNode("Rok").Clone();
                        rok.SetAttribute("val", "0");
                        // In the year label row the clone gets the new year number, e.g. 2025 + 1
                        // = 2026 on the first pass.
                        if (it == 2)
                        {
                            int rok_int = lastDataDo.Year + i;
                            rok.SetAttribute("val", rok_int.ToString());
                        }
                        else if (it > 2)
                        {
                            // In amount rows every child of the cloned Rok is reset to 0 so no
                            // figures are copied from the first year.
                            XmlNodeList rokTemp = rok.ChildNodes;
                            foreach (XmlNode child2 in rokTemp)
                            {
                                ((XmlElement)child2).SetAttribute("val", "0");
                            }
                        }
                        // A row marked break="1" passes that marker on to the new column.
                        if (((XmlElement)child).GetAttribute("break") == "1")
                        {
                            rok.SetAttribute("break", "1");
                        }
                        // The new column always goes after the current last Rok, keeping years in
                        // ascending order.
                        XmlNodeList Ostatnie = child.SelectNodes("Rok");
                        XmlNode OstatniRok = Ostatnie[Ostatnie.Count - 1];
                        child.InsertAfter(rok, OstatniRok);
                        it = it + 1;
                    }
                }

                return;
            }
            else
            {
                // Any other change (new start date, or unchanged dates) discards all columns but
                // the first in every row, then rebuilds the full range with amounts reset.
                foreach (XmlNode child in kategorie)
                {
                    XmlNodeList lata = child.SelectNodes("Rok");
                    int liczba2 = lata.Count;
                    for (int i = liczba2; i > 1; i--)
                    {
                        child.RemoveChild(lata[i - 1]);
                    }
                }

                // Builds OkresTrwaniaProjektu_lat columns, e.g. 3 for 2024–2026: the kept first
                // Rok becomes 2024 and two clones follow for 2025 and 2026.
                for (int i = 0; i < OkresTrwaniaProjektu_lat; i = i + 1)
                {
                    int it = 0;
                    XmlNodeList kategorie2 = xmlDoc.DocumentElement.SelectNodes("Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria");
                    foreach (XmlNode child in kategorie2)
                    {
                        // The first year reuses the surviving Rok in place instead of cloning, so
                        // rows 0 and 1 keep their existing val.
                        if (i == 0)
                        {
                            XmlElement rok = (XmlElement)child.SelectSingleNode("Rok");
                            // The year label row gets the start year, and amount rows have every
                            // child zeroed.
                            if (it == 2)
                            {
                                int rok_int = DataOd.Year + i;
                                rok.SetAttribute("val", rok_int.ToString());
                            }
                            if (it > 2)
                            {
                                XmlNodeList rokTemp = rok.ChildNodes;
                                foreach (XmlNode child2 in rokTemp)
                                {
                                    ((XmlElement)child2).SetAttribute("val", "0");
                                }
                            }
                            it = it + 1;
                            continue;
                        }

                        // Later years clone the first Rok after it was reset on pass 0, so amount
                        // rows start from zeros and only the year label needs changing.
                        XmlElement rok2 = (XmlElement)child.SelectSingleNode("Rok").Clone();
                        if (it == 2)
                        {
                            int rok_int = DataOd.Year + i;
                            rok2.SetAttribute("val", rok_int.ToString());
                        }
                        if (it > 2)
                        {
                            XmlNodeList rokTemp = rok2.ChildNodes;
                            foreach (XmlNode child2 in rokTemp)
                            {
                                ((XmlElement)child2).SetAttribute("val", "0");
                            }
                        }
                        // The break marker is carried over as in the growth branch.
                        if (((XmlElement)child).GetAttribute("break") == "1")
                        {
                            rok2.SetAttribute("break", "1");
                        }
                        // Appending after the last Rok keeps the rebuilt columns in year order.
                        XmlNodeList Ostatnie = child.SelectNodes("Rok");
                        XmlNode OstatniRok = Ostatnie[Ostatnie.Count - 1];
                        child.InsertAfter(rok2, OstatniRok);
                        it = it + 1;
                    }
                }
            }
        }
        /// <summary>
        /// Same three-path resize as wyliczanieLatBudzetu, applied to the rows of
        /// Wniosek/SzczegolowyBudzetProjektu. Here amounts are zeroed only from row index 4 on, so
        /// row index 3 keeps the values of the cloned first year. In the growth path the cloned Rok
        /// keeps its own val.
        /// </summary>
        protected void wyliczanieLatSzczegBudzetu(XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;
            XmlElement OkresRealizacjiProjektu = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/OkresRealizacjiProjektu");

            DateTime DataOd = new DateTime();
            if (!DateTime.TryParseExact(((XmlElement)OkresRealizacjiProjektu.SelectSingleNode("DataOd")).GetAttribute("val"), new string[] { "yyyy-MM-dd", "dd.MM.yyyy" },
                null, System.Globalization.DateTimeStyles.None, out DataOd)) { return; }

            DateTime DataDo = new DateTime();
            if (!DateTime.TryParseExact(((XmlElement)OkresRealizacjiProjektu.SelectSingleNode("DataDo")).GetAttribute("val"), new string[] { "yyyy-MM-dd", "dd.MM.yyyy" }, null,
                System.Globalization.DateTimeStyles.None, out DataDo)) { return; }

            DateTime lastDataOd = _xmlDoc.LastDataOd ?? DataOd;
            DateTime lastDataDo = _xmlDoc.LastDataDo ?? DataDo;

            if (DataOd > DataDo) { return; }

            if (DataOd > DataDo)
            {
                return;
            }
            
            int OkresTrwaniaProjektu_lat;
            OkresTrwaniaProjektu_lat = DataDo.Year - DataOd.Year + 1;
            
            // Only direct Kategoria children of the detailed budget are resized; deeper nested
            // rows are not touched.
            XmlNodeList kategorie = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria");
            // Shrink path: trailing columns are dropped per row, counted in calendar years as in
            // the summary table.
            if (DataOd == lastDataOd && DataDo < lastDataDo)
            {
                int LatTabeliUsun = lastDataDo.Year - DataDo.Year;
                foreach (System.Xml.XmlNode child in kategorie)
                {
                    XmlNodeList lata = child.SelectNodes("Rok");
                    int liczba2 = lata.Count;
                    for (int i = liczba2; i > liczba2 - LatTabeliUsun; i--)
                    {
                        child.RemoveChild(lata[i - 1]);
                    }
                }
            }
            else if (DataOd == lastDataOd && DataDo > lastDataDo)
            {
                // Growth path: adds DataDo.Year - lastDataDo.Year columns after the last existing
                // Rok of each row.
                int LatTabeliDodaj = DataDo.Year - lastDataDo.Year;
                for (int i = 1; i < LatTabeliDodaj + 1; i++)
                {
                    int it = 0;
                    XmlNodeList kategorie2 = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria");
                    foreach (System.Xml.XmlNode child in kategorie2)
                    {
                        // Unlike the summary table, the clone's own val is not reset, so rows
                        // other than the year label row keep the value of the first year's Rok.
                        System.Xml.XmlElement rok = (System.Xml.XmlElement)child.SelectSingleNode("Rok").Clone();
                        if (it == 2)
                        {
                            int rok_int = lastDataDo.Year + i;
                            rok.SetAttribute("val", rok_int.ToString());
                        }
                        else if (it > 3)
                        {
                            // Children (such as Suma) are zeroed only for rows from index 4 on.
                            XmlNodeList rokTemp = rok.ChildNodes;
                            foreach (XmlNode child2 in rokTemp)
                            {
                                ((XmlElement)child2).SetAttribute("val", "0");
                            }
                        }
                        if (((XmlElement)child).GetAttribute("break") == "1")
                        {
                            rok.SetAttribute("break", "1");
                        }
                        XmlNodeList Ostatnie = child.SelectNodes("Rok");
                        XmlNode OstatniRok = Ostatnie[Ostatnie.Count - 1];
                        child.InsertAfter(rok, OstatniRok);
                        it = it + 1;
                    }
                }
                // Growth ends here; the shrink path falls through to the end of the method with
                // the same effect.
                return;
            }
            else
            {
                // Rebuild path: each row is cut back to its first Rok before the full range is
                // generated again.
                foreach (System.Xml.XmlNode child in kategorie)
                {
                    XmlNodeList lata = child.SelectNodes("Rok");
                    int liczba2 = lata.Count;
                    for (int i = liczba2; i > 1; i--)
                    {
                        child.RemoveChild(lata[i - 1]);
                    }
                }
                
                for (int i = 0; i < OkresTrwaniaProjektu_lat; i = i + 1)
                {
                    int it = 0;
                    XmlNodeList kategorie2 = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria");
                    foreach (System.Xml.XmlNode child in kategorie2)
                    {
                        // The kept first Rok is updated in place: year label in row index 2,
                        // zeroed children from row index 4 on.
                        if (i == 0)
                        {
                            XmlElement rok = (XmlElement)child.SelectSingleNode("Rok");
                            if (it == 2)
                            {
                                int rok_int = DataOd.Year + i;
                                rok.SetAttribute("val", rok_int.ToString());
                            }
                            // Row index 3 is skipped by this test, so its first-year figures stay
                            // as they were.
                            if (it > 3)
                            {
                                XmlNodeList rokTemp = rok.ChildNodes;
                                foreach (XmlNode child2 in rokTemp)
                                {
                                    ((XmlElement)child2).SetAttribute("val", "0");
                                }
                            }
                            it = it + 1;
                            continue;
                        }

                        // Later years clone the already updated first Rok, set their year label,
                        // carry the break marker and are appended in ascending order.
                        XmlElement rok2 = (XmlElement)child.SelectSingleNode("Rok").Clone();
                        if (it == 2)
                        {
                            int rok_int = DataOd.Year + i;
                            rok2.SetAttribute("val", rok_int.ToString());
                        }
                        if (it > 3)
                        {
                            XmlNodeList rokTemp = rok2.ChildNodes;
                            foreach (XmlNode child2 in rokTemp)
                            {
                                ((XmlElement)child2).SetAttribute("val", "0");
                            }
                        }
                        if (((XmlElement)child).GetAttribute("break") == "1")
                        {
                            rok2.SetAttribute("break", "1");
                        }
                        XmlNodeList Ostatnie = child.SelectNodes("Rok");
                        XmlNode OstatniRok = Ostatnie[Ostatnie.Count - 1];
                        child.InsertAfter(rok2, OstatniRok);
                        it = it + 1;
                    }
                }
            }
        }


    }
}
