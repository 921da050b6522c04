/*
 * Recalculates the project schedule table under Wniosek/HarmonogramRealizacjiProjektu when the
 * project's start or end date changes, editing the XML document in place. The one method reads the
 * new DataOd and DataDo and compares them with the document's LastDataOd and LastDataDo. It then
 * takes one of three routes. If the start is unchanged and the end moved earlier, it trims
 * trailing years and cells. If the start is unchanged and the end moved later, it appends years
 * and cells. Otherwise it cuts every Etap row back to two Rok elements and regrows the table: one
 * way for a period of at most 12 months, another for a January start, and a third for any other
 * start. In every route the EtapHarmonogramu at index 1 is handled as the header section.
 */
using System;
using System.Globalization;
using System.Xml;

namespace GWA.Defs
{
    #region Klasa EngineMethods64

    public partial class EngineMethods64 : EngineMethods53
    {

        #region Metoda wyliczająca ilość miesięcy w okresach harmonogramu przy zmianie dat realizacji projektu
        /// <summary>
        /// Expects Wniosek/DaneProjektu/OkresRealizacjiProjektu holding DataOd and DataDo. It also
        /// expects Wniosek/HarmonogramRealizacjiProjektu/Harmonogram to hold EtapHarmonogramu
        /// sections made of Etap rows, each row holding Rok elements with Okres and Beneficjent
        /// children. The returns after the two date checks and after the date-order check happen
        /// before anything in the document changes. The later routes edit the document directly and
        /// keep no copy to roll back to.
        /// </summary>
        protected override void wyliczanieLatHarmonogramu(XmlDocClass _xmlDoc)
        {
            #region Pobranie dat na harmonogramie
            // Another name for _xmlDoc itself, so every edit below lands in the caller's document.
            XmlDocClass xmlDocWniosek = _xmlDoc;
            // Parent of the DataOd and DataDo elements whose val attributes carry the dates.
            XmlElement okresRealizacji = (XmlElement)xmlDocWniosek.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/OkresRealizacjiProjektu");

            DateTime dataOdTemp;
            string dataOd = ((XmlElement)okresRealizacji.SelectSingleNode("DataOd")).GetAttribute("val");
            // Accepts either yyyy-MM-dd or dd.MM.yyyy. Any other text, including a missing val
            // attribute, ends the method with the document unchanged.
            if (!DateTime.TryParseExact(dataOd, new string[2] { "yyyy-MM-dd", "dd.MM.yyyy" }, null, DateTimeStyles.None, out dataOdTemp))
                return;

            DateTime dataDoTemp;
            string dataDo = ((XmlElement)okresRealizacji.SelectSingleNode("DataDo")).GetAttribute("val");
            // The end date is checked the same way; both dates must parse before anything else
            // happens.
            if (!DateTime.TryParseExact(dataDo, new string[2] { "yyyy-MM-dd", "dd.MM.yyyy" }, null, DateTimeStyles.None, out dataDoTemp))
                return;

            // When LastDataOd or LastDataDo is null, the new date stands in, so that side counts
            // as unchanged. With both null, old and new periods match and the shortening and
            // extension routes cannot apply, so the table goes through the full rebuild.
            DateTime dataOdLast = _xmlDoc.LastDataOd ?? dataOdTemp;
            DateTime dataDoLast = _xmlDoc.LastDataDo ?? dataDoTemp;
            #endregion

            #region Obliczanie miesięcy w harmonogramie
            // A start later than the end changes nothing. Equal dates pass and count as a period
            // of one month.
            if (dataOdTemp > dataDoTemp)
                return;

            // newMonths is the number of calendar months the new period touches, kept only when it
            // is 1 to 12 and otherwise left at 0. lastMonths measures the old period the same way,
            // but uses -1 for anything longer or spanning more than one year boundary.
            int newMonths = 0;
            int lastMonths = 0;

            // Start and end month of the new period; the rebuild routes use them to trim the first
            // and last year of the table.
            int startMonth = dataOdTemp.Month;
            int endMonth = dataDoTemp.Month;

            // Across one year boundary, the months touched are the rest of the start year plus the
            // end month. Example: November 2024 to March 2025 gives 13 - 11 + 3 = 5. Periods
            // touching three or more calendar years never enter either branch and keep newMonths
            // at 0.
            if (dataDoTemp.Year - dataOdTemp.Year == 1)
            {
                int months = 13 - dataOdTemp.Month + dataDoTemp.Month;

                // A result of 13 or more means the end month is not before the start month. For
                // example, March 2024 to March 2025 gives 13. Such a result leaves newMonths at 0
                // and sends the rebuild to the longer-period routes.
                if (months < 13)
                    newMonths = months;
            }
            else if (dataDoTemp.Year - dataOdTemp.Year == 0)
            {
                // Within one year: March to August gives 8 - 3 + 1 = 6, and a single month gives
                // 1.
                newMonths = dataDoTemp.Month - dataOdTemp.Month + 1;
            }

            // Calendar years the new period touches; for example, 2024 to 2026 gives 3. The
            // rebuild loops run once per year.
            int years = dataDoTemp.Year - dataOdTemp.Year;
            years++;

            // The old period is measured the same way; a span past 12 months across one boundary
            // is marked -1.
            if (dataDoLast.Year - dataOdLast.Year == 1)
            {
                int months = 13 - dataOdLast.Month + dataDoLast.Month;

                if (months < 13)
                    lastMonths = months;
                else
                    lastMonths = -1;
            }
            else if (dataDoLast.Year - dataOdLast.Year == 0)
            {
                lastMonths = dataDoLast.Month - dataOdLast.Month + 1;
            }
            else
            {
                // Old periods touching three or more calendar years, or whose end year comes
                // before their start year, are also marked -1.
                lastMonths = -1;
            }

            // If the old period was 1 to 12 months, the old dates are set to the new ones. The
            // shortening and extension routes below need the old and new dates to differ, so after
            // this they cannot fire. Any change away from a short period therefore goes to the
            // full rebuild.
            if (lastMonths > 0 && lastMonths < 13)
            {
                dataOdLast = dataOdTemp;
                dataDoLast = dataDoTemp;
            }

            if (newMonths > 0 && newMonths < 13 && lastMonths == -1)
            {
                // The same happens when the new period is 1 to 12 months and the old one was
                // longer, so a change into a short period also goes to the full rebuild.
                dataOdLast = dataOdTemp;
                dataDoLast = dataDoTemp;
            }
            #endregion

            #region Odświeżenie całego harmonogramu
            // A new period of 1 to 12 months replaces the whole content of
            // HarmonogramRealizacjiProjektu with the engine's empty schedule, dropping every value
            // already entered in the table. The replacement element is appended as the last child
            // of Wniosek.
            if (newMonths > 0 && newMonths < 13)
            {
                // A fresh XmlDocClass built from GWASession.CurrentEngine.EmptyXml supplies the
                // empty schedule; only its HarmonogramRealizacjiProjektu section is read.
                XmlDocClass newXmlDocWniosek = new XmlDocClass(GWASession.CurrentEngine.EmptyXml);
                XmlNode newHarmonogram = xmlDocWniosek.DocumentElement.SelectSingleNode("Wniosek").SelectSingleNode("HarmonogramRealizacjiProjektu");

                // The section is removed and a new element is made with this document's
                // CreateElement. XmlNode objects that belong to the other document cannot be
                // appended here, so their content comes across as an InnerXml string instead.
                xmlDocWniosek.DocumentElement.SelectSingleNode("Wniosek").RemoveChild(newHarmonogram);

                XmlElement emptyHarmonogram = xmlDocWniosek.CreateElement("HarmonogramRealizacjiProjektu");
                xmlDocWniosek.DocumentElement.SelectSingleNode("Wniosek").AppendChild(emptyHarmonogram);

                // Only the inner content of the empty schedule's section is copied; attributes on
                // that section element itself are not brought over.
                emptyHarmonogram.InnerXml = newXmlDocWniosek.DocumentElement.SelectSingleNode("Wniosek").SelectSingleNode("HarmonogramRealizacjiProjektu").InnerXml;
            }
            #endregion

            #region Odświeżenie całego harmonogramu za każdym razem przy zmianie dat
            // An old period of 1 to 12 months also replaces the section with the empty schedule,
            // even when the block above has just done so. In that case the content is loaded from
            // the same source a second time. This step is what makes a change away from a short
            // period start from an empty table.
            if (lastMonths > 0 && lastMonths < 13)
            {
                XmlDocClass lastXmlDocWniosek = new XmlDocClass(GWASession.CurrentEngine.EmptyXml);
                XmlNode lastHarmonogram = xmlDocWniosek.DocumentElement.SelectSingleNode("Wniosek").SelectSingleNode("HarmonogramRealizacjiProjektu");

                xmlDocWniosek.DocumentElement.SelectSingleNode("Wniosek").RemoveChild(lastHarmonogram);

                XmlElement lastEmptyHarmonogram = xmlDocWniosek.CreateElement("HarmonogramRealizacjiProjektu");
                xmlDocWniosek.DocumentElement.SelectSingleNode("Wniosek").AppendChild(lastEmptyHarmonogram);

                lastEmptyHarmonogram.InnerXml = lastXmlDocWniosek.DocumentElement.SelectSingleNode("Wniosek").SelectSingleNode("HarmonogramRealizacjiProjektu").InnerXml;
            }
            #endregion

            // Taken after any replacement above, so it holds the current sections. Index 0 is the
            // first section, whose break markers the extension and rebuild routes set at their
            // end. Index 1 is the header section.
            XmlNodeList etapHarmonogramuList = xmlDocWniosek.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");

            #region Skrócenie daty zakończenia projektu
            // Shortening route: same start, earlier end. It is reached only when the old dates
            // were not replaced above. Whole trailing years go first, then trailing Okres cells of
            // the new last year, then the header's year cell span is set. It returns without the
            // rebuild and without the break marking.
            if (dataOdTemp == dataOdLast && dataDoTemp < dataDoLast)
            {
                // Years to drop from every row. For example, an old end in 2027 and a new end in
                // 2025 drop two Rok. An earlier end within the same year drops none and only trims
                // cells.
                int howMuchYearsLast = dataDoLast.Year - dataDoTemp.Year; //skrócenie lat

                // counter is the section index; the value 1 marks the header section.
                int counter = 0;
                foreach (XmlNode etapHarmonogramu in etapHarmonogramuList)
                {
                    // All Etap rows of the section; the header exclusion follows.
                    XmlNodeList etapNodes = etapHarmonogramu.SelectNodes("Etap");

                    // In the header section, the Etap at position 1 is left out of the trimming.
                    if (counter == 1)
                    { etapNodes = etapHarmonogramu.SelectNodes("Etap[position()!=1]"); }

                    // Starts at 1 for each section and is overwritten with the Okres count left in
                    // each row's last Rok that still has cells.
                    int iter = 1;

                    foreach (XmlNode etapNode in etapNodes)
                    {
                        XmlNodeList yearsNodes = etapNode.SelectNodes("Rok");

                        int yearsCount = yearsNodes.Count;
                        if (yearsCount > 0)
                        {
                            // Walks down from the last Rok and removes howMuchYearsLast of them;
                            // for example, 5 Rok and 2 years remove indices 4 and 3. yearsNodes
                            // was read before the loop, so its indices keep pointing at the same
                            // nodes while they are being removed.
                            for (int i = yearsCount; i > yearsCount - howMuchYearsLast; i--)
                            {
                                etapNode.RemoveChild(yearsNodes[i - 1]);
                            }
                        }

                        // Read again because the earlier list still contains the removed Rok; the
                        // last entry here is the new last year.
                        XmlNodeList yearNodes = etapNode.SelectNodes("Rok");

                        XmlElement yearElement = (XmlElement)yearNodes[yearNodes.Count - 1];
                        XmlNodeList monthsNodes = yearElement.SelectNodes("Okres");

                        if (monthsNodes.Count > 0)
                        {
                            // Sets how many Okres cells to drop from the new last year. It starts
                            // from the old end's quarter number when the end year is unchanged, or
                            // from 4 for a full year otherwise, and goes down to the new end's
                            // quarter number. Example: an old end in 2026 and a new end in quarter
                            // 2 of 2025 give 4 - 2 = 2 cells removed. Ends moving from quarter 3
                            // to quarter 1 within one year also give 2.
                            int quarterTemp = 0;
                            if (dataDoTemp.Year == dataDoLast.Year)
                                quarterTemp = GetQuarterNumberByDate(dataDoLast);
                            else
                                quarterTemp = 4;

                            // Quarter number of the new end; the cells after it in the last year
                            // are removed.
                            int quarterLast = GetQuarterNumberByDate(dataDoTemp);

                            for (int i = quarterTemp - quarterLast; i > 0; i--)
                            {
                                // Only the tail is removed and the count is read fresh each time,
                                // so monthsNodes[monthsCount - 1] from the earlier list is still
                                // the current last Okres. Once the count reaches 0, further turns
                                // do nothing.
                                int monthsCount = yearElement.SelectNodes("Okres").Count;

                                if (monthsCount > 0)
                                {
                                    XmlNode monthNode = monthsNodes[monthsCount - 1];
                                    yearElement.RemoveChild(monthNode);
                                }
                            }

                            // Cells left in this row's last year. The value left by the header
                            // section's last row that has cells (1 if none) becomes the span set
                            // below.
                            iter = yearElement.SelectNodes("Okres").Count;
                        }
                    }

                    // In the header, the last Rok of the Etap at index 1 is made to span that many
                    // columns. This needs at least two Etap in the header, and a Rok in the second
                    // one.
                    if (counter == 1)
                    {
                        XmlNodeList kolumnes = etapHarmonogramu.SelectNodes("Etap");
                        XmlElement lastTh = (XmlElement)kolumnes[1].SelectNodes("Rok")[kolumnes[1].SelectNodes("Rok").Count - 1];
                        lastTh.SetAttribute("colspan", iter.ToString());
                    }

                    counter++;
                }

                // Returns here, so a shortened table skips the rebuild and the first-section break
                // marking that the other routes finish with.
                return;
            }
            #endregion

            #region Wydłużenie daty zakończenia projektu
            // Extension route: same start, later end. It is reached only when the old dates were
            // not replaced above. It pads the old last year to four cells, appends one Rok per
            // extra year, rebuilds the cells of the new last year, adjusts the header and marks
            // breaks in the first section before returning.
            if (dataOdTemp == dataOdLast && dataDoTemp > dataDoLast)
            {
                // Whole years to add; for example, an old end in 2025 and a new end in 2027 give
                // 2. A later end within the same year gives 0. That skips both the padding and the
                // year loop, leaving only the cell rebuild and header adjustment further down.
                int howMuchYears = dataDoTemp.Year - dataDoLast.Year; //lata

                if (howMuchYears > 0)
                {
                    XmlNodeList etapHarmonogramuNodes = xmlDocWniosek.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");

                    // Every Etap of every section is padded, including the header's first row.
                    foreach (XmlNode harmonogramNode in etapHarmonogramuNodes)
                    {
                        XmlNodeList etapNodes = harmonogramNode.SelectNodes("Etap");
                        foreach (XmlNode etapNode in etapNodes)
                        {
                            XmlNodeList yearsNodes = etapNode.SelectNodes("Rok");
                            // Only the last Rok of each row is looked at.
                            XmlElement yearElement = (XmlElement)yearsNodes[yearsNodes.Count - 1];
                            XmlNodeList monthsNodes = yearElement.SelectNodes("Okres");

                            // Only a last year holding 1 to 3 Okres is padded; an empty or already
                            // full year is left as it is.
                            if (monthsNodes.Count > 0 && monthsNodes.Count < 4)
                            {
                                // Cells for the quarters after the old end quarter are added by
                                // cloning the first cell. The header's cells are labelled with the
                                // quarter, other rows' cells are left empty. For example, an old
                                // end in Q2 adds Q3 and Q4.
                                int quarterLast = GetQuarterNumberByDate(dataDoLast);

                                for (int i = quarterLast + 1; i <= 4; i++)
                                {
                                    // The clone keeps every other attribute of the first cell. The
                                    // header section is recognised by reference comparison with
                                    // etapHarmonogramuNodes[1].
                                    XmlNode monthNode = monthsNodes[0].Clone();
                                    ((XmlElement)monthNode).SetAttribute("val", harmonogramNode == etapHarmonogramuNodes[1] ? GetQuarterNameByNumber(i) : "");
                                    yearElement.AppendChild(monthNode);
                                }
                            }
                        }
                    }

                    // Header adjustment. The last Rok of Etap[1] spans as many columns as the last
                    // Rok of Etap[2] has Okres cells, and that many Okres in the last Rok of
                    // Etap[3] are set to "-". The header therefore needs at least four Etap, and
                    // the last year of Etap[3] needs at least as many cells as that of Etap[2].
                    XmlElement harmonogram = (XmlElement)etapHarmonogramuNodes[1];
                    XmlNodeList kolumnes = harmonogram.SelectNodes("Etap");

                    XmlElement lastTh = (XmlElement)kolumnes[1].SelectNodes("Rok")[kolumnes[1].SelectNodes("Rok").Count - 1];

                    XmlNodeList yellowOkresList = kolumnes[2].SelectNodes("Rok")[kolumnes[2].SelectNodes("Rok").Count - 1].SelectNodes("Okres");
                    XmlNodeList whiteOkresList = kolumnes[3].SelectNodes("Rok")[kolumnes[3].SelectNodes("Rok").Count - 1].SelectNodes("Okres");

                    for (int i = 0; i < yellowOkresList.Count; i++)
                    {
                        ((XmlElement)whiteOkresList[i]).SetAttribute("val", "-");
                    }

                    lastTh.SetAttribute("colspan", yellowOkresList.Count.ToString());
                }

                // One pass per added year; rows are re-read on each pass so the Rok inserted
                // earlier are seen. With an old end in 2025 and a new end in 2027, the header year
                // row gets 2026 and then 2027.
                for (int j = 1; j < howMuchYears + 1; j++)
                {
                    XmlNodeList harmonogramNodes = xmlDocWniosek.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");

                    // counter is the section index; 1 marks the header section.
                    int counter = 0;

                    foreach (XmlNode harmonogramNode in harmonogramNodes)
                    {
                        int iter = 0;
                        XmlNodeList etapNodes = harmonogramNode.SelectNodes("Etap");

                        // counter2 begins at 0 only in the header section, so its first Etap is
                        // skipped; elsewhere every Etap gets a new year. iter counts only the rows
                        // that were extended, so in the header iter 0 is Etap[1].
                        int counter2 = 0;

                        if (counter != 1)
                        {
                            counter2 = 1;
                        }

                        foreach (XmlNode etapNode in etapNodes)
                        {
                            if (counter2 != 0)
                            {
                                // New years are cloned from the row's first Rok rather than from
                                // the previous last year, so they start from that element's
                                // content.
                                XmlElement newRokElement = (XmlElement)etapNode.SelectSingleNode("Rok").Clone();

                                foreach (XmlNode child in newRokElement.ChildNodes)
                                {
                                    XmlElement childElement = (XmlElement)child;
                                    // A break of "3" on the clone's cells becomes "0"; other break
                                    // values stay as cloned.
                                    if (childElement.GetAttribute("break") == "3")
                                    { childElement.SetAttribute("break", "0"); }
                                }

                                if (iter == 0 && counter == 1)
                                {
                                    // Header year row: the old end year plus the pass number.
                                    int val = dataDoLast.Year + j;
                                    newRokElement.SetAttribute("val", val.ToString());
                                }

                                // A row marked break="1" passes that mark on to its new Rok.
                                if (((XmlElement)etapNode).GetAttribute("break") == "1")
                                { newRokElement.SetAttribute("break", "1"); }

                                XmlNodeList rokNodeList = etapNode.SelectNodes("Rok");
                                XmlNode lastRokNode = rokNodeList[rokNodeList.Count - 1];

                                // Inserted directly after the row's current last Rok, keeping the
                                // years in order.
                                etapNode.InsertAfter(newRokElement, lastRokNode);

                                iter++;
                            }

                            counter2++;
                        }

                        counter++;
                    }
                }

                // In every row whose last Rok has Okres cells, those cells are replaced so they
                // run from the right first quarter up to the new end's quarter.
                XmlNodeList etapeHarmonogramuNodes = xmlDocWniosek.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");

                // counter3 is the section index; 1 marks the header section.
                int counter3 = 0;
                foreach (XmlNode harmonogramNode in etapeHarmonogramuNodes)
                {
                    XmlNodeList etapNodes = harmonogramNode.SelectNodes("Etap");

                    foreach (XmlNode etapNode in etapNodes)
                    {
                        XmlNodeList yearsNodes = etapNode.SelectNodes("Rok");
                        // Rows without any Rok are left untouched.
                        if (yearsNodes.Count > 0)
                        {
                            // Cells of the last year. They are removed below but stay referenced
                            // here, and they serve as the clone source and as the values to carry
                            // over.
                            XmlNodeList monthsNodes = yearsNodes[yearsNodes.Count - 1].SelectNodes("Okres");

                            XmlElement yearElement = (XmlElement)yearsNodes[yearsNodes.Count - 1];

                            if (monthsNodes.Count > 0)
                            {
                                foreach (XmlNode monthNode in monthsNodes)
                                {
                                    // All cells of the last year go first, so afterwards the year
                                    // holds exactly the rebuilt range.
                                    yearElement.RemoveChild(monthNode);
                                }

                                int quarterTemp = GetQuarterNumberByDate(dataDoTemp);
                                int quarterLast = GetQuarterNumberByDate(dataDoLast);

                                // First quarter to rebuild. When the end year is unchanged, it is
                                // the old end's quarter number minus the old cell count plus one;
                                // in a new year it is 1. Example: an old end in quarter 2 with two
                                // cells and a new end in quarter 4 give 2 - 2 + 1 = 1, so quarters
                                // 1 to 4 are built. A last year holding one cell for quarter 2
                                // gives 2, so quarters 2 to 4 are built.
                                int quarterRange = dataDoTemp.Year == dataDoLast.Year ? quarterLast - monthsNodes.Count + 1 : 1;

                                // One cell per quarter from quarterRange through the new end's
                                // quarter number; for example, 1 to 4 adds four cells.
                                for (int i = quarterRange; i <= quarterTemp; i++)
                                {
                                    string quarterName = GetQuarterNameByNumber(i);

                                    // The header's cells get the quarter name. In other rows a
                                    // cell keeps the value of the removed cell at its position,
                                    // and a cell for an added quarter is empty.
                                    XmlNode monthNode = monthsNodes[0].Clone();
                                    ((XmlElement)monthNode).SetAttribute("val", counter3 == 1 ? quarterName : i - quarterRange < monthsNodes.Count ? ((XmlElement)monthsNodes[i - quarterRange]).GetAttribute("val") : "");
                                    yearElement.AppendChild(monthNode);
                                }
                            }
                        }
                    }

                    // The same header adjustment as before the year loop, now applied to the
                    // rebuilt last year.
                    if (counter3 == 1)
                    {
                        XmlNodeList kolumnes = harmonogramNode.SelectNodes("Etap");

                        XmlElement lastTh = (XmlElement)kolumnes[1].SelectNodes("Rok")[kolumnes[1].SelectNodes("Rok").Count - 1];

                        XmlNodeList yellowOkresList = kolumnes[2].SelectNodes("Rok")[kolumnes[2].SelectNodes("Rok").Count - 1].SelectNodes("Okres");
                        XmlNodeList whiteOkresList = kolumnes[3].SelectNodes("Rok")[kolumnes[3].SelectNodes("Rok").Count - 1].SelectNodes("Okres");

                        for (int i = 0; i < yellowOkresList.Count; i++)
                        {
                            ((XmlElement)whiteOkresList[i]).SetAttribute("val", "-");
                        }

                        lastTh.SetAttribute("colspan", yellowOkresList.Count.ToString());
                    }

                    counter3++;
                }

                // Every Okres in all years of the first section gets break="1" unless it is
                // already "3".
                XmlNode pierwszyEtap = etapHarmonogramuList[0];

                XmlNodeList okresyPrzerw = pierwszyEtap.SelectNodes("Etap/Rok/Okres");
                foreach (XmlNode okres in okresyPrzerw)
                {
                    XmlElement okresElement = (XmlElement)okres;
                    if (okresElement.GetAttribute("break") != "3")
                    {
                        okresElement.SetAttribute("break", "1");
                    }
                }

                // Beneficjent cells of the first section are marked the same way, after which the
                // route returns.
                XmlNodeList beneficjenciPrzerw = pierwszyEtap.SelectNodes("Etap/Rok/Beneficjent");
                foreach (XmlNode beneficjent in beneficjenciPrzerw)
                {
                    XmlElement beneficjentElement = (XmlElement)beneficjent;
                    if (beneficjentElement.GetAttribute("break") != "3")
                    {
                        beneficjentElement.SetAttribute("break", "1");
                    }
                }

                return;
            }
            #endregion

            #region Usunięcie nadmiarowych lat z harmonogramu
            // Full rebuild. Every row in every section is cut back to its first two Rok: index 0,
            // which later passes clone for new years, and index 1, the first year. Example: five
            // Rok lose indices 4, 3 and 2.
            foreach (XmlNode harmonogramNode in etapHarmonogramuList)
            {
                XmlNodeList etapNodes = harmonogramNode.SelectNodes("Etap");
                foreach (XmlNode etapNode in etapNodes)
                {
                    XmlNodeList yearsNodes = etapNode.SelectNodes("Rok");
                    for (int i = yearsNodes.Count; i > 2; i--)
                    {
                        etapNode.RemoveChild(yearsNodes[i - 1]);
                    }
                }
            }
            #endregion

            #region Projekt trwający nie dłużej niż 12 miesięcy
            // Route for periods of 1 to 12 months. Here years is 1 or 2, because newMonths stays 0
            // when a period touches three or more calendar years.
            if (newMonths > 0 && newMonths < 13)
            {
                for (int j = 0; j < years; j++)
                {
                    // Rows are re-read on each pass so Rok appended in earlier passes are seen.
                    XmlNodeList harmonogramNodes = xmlDocWniosek.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");

                    int counter = 0;

                    foreach (XmlNode harmonogramNode in harmonogramNodes)
                    {
                        int iter = 0;
                        XmlNodeList etapNodes = harmonogramNode.SelectNodes("Etap");

                        // counter2 starts at 0 only in the header section, so its first Etap is
                        // passed over, and iter counts only the rows worked on. In the header,
                        // iter 0 is Etap[1], iter 1 is Etap[2] and iter 2 is Etap[3].
                        int counter2 = 0;

                        if (counter != 1)
                        {
                            counter2 = 1;
                        }

                        foreach (XmlNode etapNode in etapNodes)
                        {
                            if (counter2 != 0)
                            {
                                // In the first pass the existing Rok at index 1 is relabelled or
                                // cleared in place rather than added.
                                if (j == 0)
                                {
                                    // Rok at index 1 is the first year left after the cut to two
                                    // Rok.
                                    XmlElement firstRokElement = (XmlElement)etapNode.SelectNodes("Rok")[1];

                                    if (iter == 0 && counter == 1)
                                    {
                                        // Header year row: a period that crosses a year gets a
                                        // label such as "2024/2025", otherwise just the start
                                        // year.
                                        if (dataOdTemp.Year != dataDoTemp.Year)
                                        {
                                            int value = dataOdTemp.Year + j;
                                            int value2 = dataOdTemp.Year + j + 1;

                                            firstRokElement.SetAttribute("val", value.ToString() + "/" + value2.ToString());
                                        }
                                        else
                                        {
                                            int value = dataOdTemp.Year + j;

                                            firstRokElement.SetAttribute("val", value.ToString());
                                        }
                                    }
                                    else if (iter == 1 && counter == 1)
                                    {
                                        XmlNodeList okresList = firstRokElement.SelectNodes("Okres");

                                        // With no cells here the row is skipped. continue also
                                        // skips the iter increment, so the next Etap is handled as
                                        // iter 1 as well.
                                        if (okresList.Count == 0)
                                            continue;

                                        ((XmlElement)okresList[0]).SetAttribute("val", "-");
                                        ((XmlElement)okresList[1]).SetAttribute("val", "-");
                                        ((XmlElement)okresList[2]).SetAttribute("val", "-");
                                        ((XmlElement)okresList[3]).SetAttribute("val", "-");
                                    }
                                    else if (iter == 2 && counter == 1)
                                    {
                                        XmlNodeList okresList = firstRokElement.SelectNodes("Okres");

                                        int countTemp = 0;
                                        // Header Etap[3] cells get month numbers starting from the
                                        // start month, wrapping after 12 and stopping after 12
                                        // cells. For example, a November start gives 11, 12, 1, 2
                                        // and so on.
                                        int quarterValue = startMonth;

                                        foreach (XmlNode rokDateNode in okresList)
                                        {
                                            if (countTemp == 12)
                                                break;

                                            // Numbers past 12 continue from 1, so 13 becomes 1 and
                                            // 14 becomes 2.
                                            if (quarterValue > 12)
                                            {
                                                int quarterResult = quarterValue - 12;
                                                ((XmlElement)rokDateNode).SetAttribute("val", quarterResult.ToString());
                                            }
                                            else
                                            {
                                                ((XmlElement)rokDateNode).SetAttribute("val", quarterValue.ToString());
                                            }

                                            countTemp++;
                                            quarterValue++;
                                        }
                                    }
                                    else
                                    {
                                        // Every other row: "checked" becomes "unchecked",
                                        // "unchecked" stays, any other value is emptied, and every
                                        // Beneficjent val is emptied.
                                        XmlNodeList checkboxList = firstRokElement.SelectNodes("Okres");
                                        foreach (XmlNode okres in checkboxList)
                                        {
                                            if (((XmlElement)okres).GetAttribute("val") == "checked")
                                            {
                                                ((XmlElement)okres).SetAttribute("val", "unchecked");
                                            }
                                            else if (((XmlElement)okres).GetAttribute("val") != "unchecked")
                                            {
                                                ((XmlElement)okres).SetAttribute("val", "");
                                            }
                                        }

                                        XmlNodeList beneficjentList = firstRokElement.SelectNodes("Beneficjent");
                                        foreach (XmlNode beneficjent in beneficjentList)
                                        {
                                            ((XmlElement)beneficjent).SetAttribute("val", "");
                                        }
                                    }
                                }
                                else
                                {
                                    // Later passes append a clone of the row's first Rok for the
                                    // next year.
                                    XmlElement newRokElement = (XmlElement)etapNode.SelectSingleNode("Rok").Clone();

                                    foreach (XmlNode child in newRokElement.ChildNodes)
                                    {
                                        XmlElement childElement = (XmlElement)child;
                                        if (childElement.GetAttribute("break") == "3")
                                        { childElement.SetAttribute("break", "0"); }
                                    }

                                    // Header year row of the appended year: the start year plus
                                    // the pass number, for example 2025 after a 2024 start.
                                    if (iter == 0 && counter == 1)
                                    {
                                        int val = dataOdTemp.Year + j;
                                        newRokElement.SetAttribute("val", val.ToString());
                                    }

                                    // Unlike the extension and January routes, a row marked
                                    // break="1" gives its new Rok break="0" here.
                                    if (((XmlElement)etapNode).GetAttribute("break") == "1")
                                    { newRokElement.SetAttribute("break", "0"); }

                                    XmlNodeList rokNodeList = etapNode.SelectNodes("Rok");
                                    XmlNode lastRokNode = rokNodeList[rokNodeList.Count - 1];

                                    etapNode.InsertAfter(newRokElement, lastRokNode);

                                    // If the new Rok is not break="3", it is set to "0". Otherwise
                                    // the row's Rok, their cells and the cells' children all have
                                    // any break other than "3" set to "0".
                                    if (newRokElement.GetAttribute("break") != "3")
                                    { newRokElement.SetAttribute("break", "0"); }
                                    else if (newRokElement.ChildNodes != null)
                                    {
                                        foreach (XmlNode childTr in etapNode.ChildNodes)
                                        {
                                            if (((XmlElement)childTr).GetAttribute("break") != "3")
                                            { ((XmlElement)childTr).SetAttribute("break", "0"); }

                                            if (((XmlElement)childTr).GetAttribute("break") == "2")
                                            { ((XmlElement)childTr).SetAttribute("break", "1"); }

                                            foreach (XmlNode childKolumnElement in childTr.ChildNodes)
                                            {
                                                if (((XmlElement)childKolumnElement).GetAttribute("break") != "3")
                                                { ((XmlElement)childKolumnElement).SetAttribute("break", "0"); }

                                                if (((XmlElement)childKolumnElement).GetAttribute("break") == "2")
                                                { ((XmlElement)childKolumnElement).SetAttribute("break", "1"); }

                                                foreach (XmlNode childInsideKolumnElement in childKolumnElement.ChildNodes)
                                                {
                                                    if (((XmlElement)childInsideKolumnElement).GetAttribute("break") != "3")
                                                    { ((XmlElement)childInsideKolumnElement).SetAttribute("break", "0"); }

                                                    if (((XmlElement)childInsideKolumnElement).GetAttribute("break") == "2")
                                                    { ((XmlElement)childInsideKolumnElement).SetAttribute("break", "1"); }
                                                }
                                            }
                                        }
                                    }
                                }

                                iter++;
                            }

                            counter2++;
                        }

                        counter++;
                    }
                }

                // Second pass: in every row, the first year (Rok index 1) is cut down to newMonths
                // worth of cells.
                XmlNodeList etapeHarmonogramuNodes = xmlDocWniosek.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");

                int counter3 = 0;
                foreach (XmlNode harmonogramNode in etapeHarmonogramuNodes)
                {
                    XmlNodeList etapNodes = harmonogramNode.SelectNodes("Etap");

                    // Here iter counts every Etap from 0, so in the header iter 1 is Etap[1] and
                    // iter 2 is Etap[2]. This is one step off from the first pass.
                    int iter = 0;
                    foreach (XmlNode etapNode in etapNodes)
                    {
                        XmlNodeList yearsNodes = etapNode.SelectNodes("Rok");

                        // Rows holding only the Rok at index 0 are skipped.
                        if (yearsNodes.Count > 1)
                        {
                            XmlNode yearNode = yearsNodes[1];
                            XmlNodeList monthsNodes = yearNode.SelectNodes("Okres");

                            // Rows other than header Etap[1] and Etap[2] hold one Okres per month,
                            // and cells from index 11 down to newMonths are removed. For example,
                            // newMonths 5 removes indices 11 to 5 and keeps five cells.
                            if (counter3 != 1 || (iter != 1 && iter != 2))
                            {
                                for (int i = 11; i >= newMonths; i--)
                                {
                                    // The list indexer returns null past the end, so rows with
                                    // fewer than 12 cells pass through this loop.
                                    if (monthsNodes.Count > 0 && monthsNodes[i] != null)
                                        yearNode.RemoveChild(monthsNodes[i]);
                                }

                                // Beneficjent cells cover three months each. Cells after the group
                                // holding the last month are removed, and the last kept cell spans
                                // the months of its group that are used. For example, newMonths 5
                                // removes indices 3 and 2 and gives index 1 colspan 2. Each case
                                // assumes four Beneficjent cells.
                                if (newMonths > 0 && newMonths < 4)
                                {
                                    XmlNodeList beneficjenci = yearNode.SelectNodes("Beneficjent");

                                    if (beneficjenci.Count > 0)
                                    {
                                        yearNode.RemoveChild(beneficjenci[3]);
                                        yearNode.RemoveChild(beneficjenci[2]);
                                        yearNode.RemoveChild(beneficjenci[1]);

                                        if (newMonths == 1)
                                        { ((XmlElement)beneficjenci[0]).SetAttribute("colspan", "1"); }
                                        else if (newMonths == 2)
                                        { ((XmlElement)beneficjenci[0]).SetAttribute("colspan", "2"); }
                                        else if (newMonths == 3)
                                        { ((XmlElement)beneficjenci[0]).SetAttribute("colspan", "3"); }
                                    }
                                }
                                else if (newMonths > 3 && newMonths < 7)
                                {
                                    XmlNodeList beneficjenci = yearNode.SelectNodes("Beneficjent");

                                    if (beneficjenci.Count > 0)
                                    {
                                        yearNode.RemoveChild(beneficjenci[3]);
                                        yearNode.RemoveChild(beneficjenci[2]);

                                        if (newMonths == 4)
                                        { ((XmlElement)beneficjenci[1]).SetAttribute("colspan", "1"); }
                                        else if (newMonths == 5)
                                        { ((XmlElement)beneficjenci[1]).SetAttribute("colspan", "2"); }
                                        else if (newMonths == 6)
                                        { ((XmlElement)beneficjenci[1]).SetAttribute("colspan", "3"); }
                                    }
                                }
                                else if (newMonths > 6 && newMonths < 10)
                                {
                                    XmlNodeList beneficjenci = yearNode.SelectNodes("Beneficjent");

                                    if (beneficjenci.Count > 0)
                                    {
                                        yearNode.RemoveChild(beneficjenci[3]);

                                        if (newMonths == 7)
                                        { ((XmlElement)beneficjenci[2]).SetAttribute("colspan", "1"); }
                                        else if (newMonths == 8)
                                        { ((XmlElement)beneficjenci[2]).SetAttribute("colspan", "2"); }
                                        else if (newMonths == 9)
                                        { ((XmlElement)beneficjenci[2]).SetAttribute("colspan", "3"); }
                                    }
                                }
                                else if (newMonths > 9 && newMonths < 13)
                                {
                                    // With 10 to 12 months all four cells stay, and the last one
                                    // spans 1, 2 or 3.
                                    XmlNodeList beneficjenci = yearNode.SelectNodes("Beneficjent");

                                    if (beneficjenci.Count > 0)
                                    {
                                        if (newMonths == 10)
                                        { ((XmlElement)beneficjenci[3]).SetAttribute("colspan", "1"); }
                                        else if (newMonths == 11)
                                        { ((XmlElement)beneficjenci[3]).SetAttribute("colspan", "2"); }
                                        else if (newMonths == 12)
                                        { ((XmlElement)beneficjenci[3]).SetAttribute("colspan", "3"); }
                                    }
                                }
                            }
                            else if (newMonths > 0 && newMonths < 4)
                            {
                                // Header Etap[1] and Etap[2] have their Okres cells grouped by
                                // three months and trimmed the same way. In Etap[2] the last kept
                                // cell spans the months of its group; in Etap[1] the Rok itself
                                // spans all newMonths.
                                XmlNodeList wierszeOkresow = yearNode.SelectNodes("Okres");
                                if (wierszeOkresow.Count > 0)
                                {
                                    yearNode.RemoveChild(wierszeOkresow[3]);
                                    yearNode.RemoveChild(wierszeOkresow[2]);
                                    yearNode.RemoveChild(wierszeOkresow[1]);

                                    if (counter3 == 1 && iter == 2)
                                    {
                                        if (newMonths == 1)
                                        { ((XmlElement)wierszeOkresow[0]).SetAttribute("colspan", "1"); }
                                        else if (newMonths == 2)
                                        { ((XmlElement)wierszeOkresow[0]).SetAttribute("colspan", "2"); }
                                        else if (newMonths == 3)
                                        { ((XmlElement)wierszeOkresow[0]).SetAttribute("colspan", "3"); }
                                    }
                                }

                                // Header year row: its first-year Rok spans the whole month count,
                                // for example 5.
                                if (counter3 == 1 && iter == 1)
                                {
                                    ((XmlElement)yearNode).SetAttribute("colspan", newMonths.ToString());
                                }
                            }
                            else if (newMonths > 3 && newMonths < 7)
                            {
                                XmlNodeList wierszeOkresow = yearNode.SelectNodes("Okres");
                                if (wierszeOkresow.Count > 0)
                                {
                                    yearNode.RemoveChild(wierszeOkresow[3]);
                                    yearNode.RemoveChild(wierszeOkresow[2]);

                                    if (counter3 == 1 && iter == 2)
                                    {
                                        if (newMonths == 4)
                                        { ((XmlElement)wierszeOkresow[1]).SetAttribute("colspan", "1"); }
                                        else if (newMonths == 5)
                                        { ((XmlElement)wierszeOkresow[1]).SetAttribute("colspan", "2"); }
                                        else if (newMonths == 6)
                                        { ((XmlElement)wierszeOkresow[1]).SetAttribute("colspan", "3"); }
                                    }
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    ((XmlElement)yearNode).SetAttribute("colspan", newMonths.ToString());
                                }
                            }
                            else if (newMonths > 6 && newMonths < 10)
                            {
                                XmlNodeList wierszeOkresow = yearNode.SelectNodes("Okres");
                                if (wierszeOkresow.Count > 0)
                                {
                                    yearNode.RemoveChild(wierszeOkresow[3]);

                                    if (counter3 == 1 && iter == 2)
                                    {
                                        if (newMonths == 7)
                                        { ((XmlElement)wierszeOkresow[2]).SetAttribute("colspan", "1"); }
                                        else if (newMonths == 8)
                                        { ((XmlElement)wierszeOkresow[2]).SetAttribute("colspan", "2"); }
                                        else if (newMonths == 9)
                                        { ((XmlElement)wierszeOkresow[2]).SetAttribute("colspan", "3"); }
                                    }
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    ((XmlElement)yearNode).SetAttribute("colspan", newMonths.ToString());
                                }
                            }
                            else if (newMonths > 9 && newMonths < 13)
                            {
                                XmlNodeList wierszeOkresow = yearNode.SelectNodes("Okres");
                                // 10 to 12 months keep all four cells; only the header's last cell
                                // gets a span.
                                if (wierszeOkresow.Count > 0 && counter3 == 1 && iter == 2)
                                {
                                    if (newMonths == 10)
                                    { ((XmlElement)wierszeOkresow[3]).SetAttribute("colspan", "1"); }
                                    else if (newMonths == 11)
                                    { ((XmlElement)wierszeOkresow[3]).SetAttribute("colspan", "2"); }
                                    else if (newMonths == 12)
                                    { ((XmlElement)wierszeOkresow[3]).SetAttribute("colspan", "3"); }
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    ((XmlElement)yearNode).SetAttribute("colspan", newMonths.ToString());
                                }
                            }
                        }

                        iter++;
                    }

                    counter3++;

                    // This loop sits inside the section loop, so it runs once per section over
                    // every Etap in the document. Each run removes the Rok at index 2 wherever
                    // more than two remain, which takes away the Rok appended for j = 1 in the
                    // first pass.
                    XmlNodeList wszystkieEtapy = xmlDocWniosek.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu/Etap");
                    foreach (XmlNode etapNode in wszystkieEtapy)
                    {
                        XmlNodeList rokNodes = etapNode.SelectNodes("Rok");
                        if (rokNodes.Count > 2)
                        {
                            etapNode.RemoveChild(rokNodes[2]);
                        }
                    }
                }

                // A period crossing the year boundary gets a second year: every row in every
                // section appends a clone of its Rok at index 0.
                if (dataDoTemp.Year != dataOdTemp.Year)
                {
                    XmlNodeList etapeHarmonogramuNodes2 = xmlDocWniosek.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");

                    // counter3 restarts so that the header is again section 1 in this loop.
                    counter3 = 0;
                    foreach (XmlNode harmonogramNode in etapeHarmonogramuNodes2)
                    {
                        int iter = 0;
                        XmlNodeList etapNodes = harmonogramNode.SelectNodes("Etap");
                        foreach (XmlNode etapNode in etapNodes)
                        {
                            XmlNodeList rokNodes = etapNode.SelectNodes("Rok");
                            // The clone is appended as the row's last child.
                            XmlNode rokNode = rokNodes[0].Clone();

                            etapNode.AppendChild(rokNode);

                            XmlNodeList okresNodes = rokNode.SelectNodes("Okres");
                            XmlNodeList benefitNodes = rokNode.SelectNodes("Beneficjent");

                            if (okresNodes != null && okresNodes.Count > 0)
                            {
                                foreach (XmlNode childOkres in okresNodes)
                                {
                                    // Cells of the new year get break="1" in the header section
                                    // and "0" in every other section.
                                    if (counter3 != 1)
                                    {
                                        ((XmlElement)childOkres).SetAttribute("break", "0");
                                    }
                                    else
                                    {
                                        ((XmlElement)childOkres).SetAttribute("break", "1");
                                    }
                                }
                            }

                            if (benefitNodes != null && benefitNodes.Count > 0)
                            {
                                foreach (XmlNode childLink in benefitNodes)
                                {
                                    if (counter3 != 1)
                                    {
                                        ((XmlElement)childLink).SetAttribute("break", "0");
                                    }
                                    else
                                    {
                                        ((XmlElement)childLink).SetAttribute("break", "1");
                                    }
                                }
                            }

                            // Header Etap[1] labels the new year with the end year.
                            if (iter == 1 && counter3 == 1)
                            {
                                ((XmlElement)rokNode).SetAttribute("val", dataDoTemp.Year.ToString());
                            }

                            if (rokNodes.Count > 2)
                            {
                                XmlNode lastRokNode = rokNodes[rokNodes.Count - 1];

                                // The end month picks the one Okres and Beneficjent kept in the
                                // last year: months 1–2 keep index 0, 4–5 keep index 1, 7–8 keep
                                // index 2 and 10–11 keep index 3. The header year cell spans 1.
                                // For example, an end in May removes indices 3, 2 and 0. Each case
                                // assumes four cells of each kind.
                                if (endMonth > 0 && endMonth < 3)
                                {
                                    XmlNodeList lastOkresNodes = lastRokNode.SelectNodes("Okres");
                                    if (lastOkresNodes.Count > 0)
                                    {
                                        lastRokNode.RemoveChild(lastOkresNodes[3]);
                                        lastRokNode.RemoveChild(lastOkresNodes[2]);
                                        lastRokNode.RemoveChild(lastOkresNodes[1]);
                                    }

                                    XmlNodeList lastBenefitNodes = lastRokNode.SelectNodes("Beneficjent");
                                    if (lastBenefitNodes.Count > 0)
                                    {
                                        lastRokNode.RemoveChild(lastBenefitNodes[3]);
                                        lastRokNode.RemoveChild(lastBenefitNodes[2]);
                                        lastRokNode.RemoveChild(lastBenefitNodes[1]);
                                    }

                                    if (counter3 == 1 && iter == 1)
                                    {
                                        ((XmlElement)lastRokNode).SetAttribute("colspan", "1");
                                    }
                                }
                                else if (endMonth > 3 && endMonth < 6)
                                {
                                    XmlNodeList lastOkresNodes = lastRokNode.SelectNodes("Okres");
                                    if (lastOkresNodes.Count > 0)
                                    {
                                        lastRokNode.RemoveChild(lastOkresNodes[3]);
                                        lastRokNode.RemoveChild(lastOkresNodes[2]);
                                        lastRokNode.RemoveChild(lastOkresNodes[0]);
                                    }

                                    XmlNodeList lastBenefitNodes = lastRokNode.SelectNodes("Beneficjent");
                                    if (lastBenefitNodes.Count > 0)
                                    {
                                        lastRokNode.RemoveChild(lastBenefitNodes[3]);
                                        lastRokNode.RemoveChild(lastBenefitNodes[2]);
                                        lastRokNode.RemoveChild(lastBenefitNodes[0]);
                                    }

                                    if (counter3 == 1 && iter == 1)
                                    {
                                        ((XmlElement)lastRokNode).SetAttribute("colspan", "1");
                                    }
                                }
                                else if (endMonth > 6 && endMonth < 9)
                                {
                                    XmlNodeList lastOkresNodes = lastRokNode.SelectNodes("Okres");
                                    if (lastOkresNodes.Count > 0)
                                    {
                                        lastRokNode.RemoveChild(lastOkresNodes[3]);
                                        lastRokNode.RemoveChild(lastOkresNodes[1]);
                                        lastRokNode.RemoveChild(lastOkresNodes[0]);
                                    }

                                    XmlNodeList lastBenefitNodes = lastRokNode.SelectNodes("Beneficjent");
                                    if (lastBenefitNodes.Count > 0)
                                    {
                                        lastRokNode.RemoveChild(lastBenefitNodes[3]);
                                        lastRokNode.RemoveChild(lastBenefitNodes[1]);
                                        lastRokNode.RemoveChild(lastBenefitNodes[0]);
                                    }

                                    if (counter3 == 1 && iter == 1)
                                    {
                                        ((XmlElement)lastRokNode).SetAttribute("colspan", "1");
                                    }
                                }
                                else if (endMonth > 9 && endMonth < 12)
                                {
                                    XmlNodeList lastOkresNodes = lastRokNode.SelectNodes("Okres");
                                    if (lastOkresNodes.Count > 0)
                                    {
                                        lastRokNode.RemoveChild(lastOkresNodes[2]);
                                        lastRokNode.RemoveChild(lastOkresNodes[1]);
                                        lastRokNode.RemoveChild(lastOkresNodes[0]);
                                    }

                                    XmlNodeList lastBenefitNodes = lastRokNode.SelectNodes("Beneficjent");
                                    if (lastBenefitNodes.Count > 0)
                                    {
                                        lastRokNode.RemoveChild(lastBenefitNodes[2]);
                                        lastRokNode.RemoveChild(lastBenefitNodes[1]);
                                        lastRokNode.RemoveChild(lastBenefitNodes[0]);
                                    }

                                    if (counter3 == 1 && iter == 1)
                                    {
                                        ((XmlElement)lastRokNode).SetAttribute("colspan", "1");
                                    }
                                }
                                else
                                {
                                    // End months 3, 6, 9 and 12 fall outside the ranges above and
                                    // remove the whole last Rok instead.
                                    switch (endMonth)
                                    {
                                        case 3:
                                        case 6:
                                        case 9:
                                        case 12:
                                            etapNode.RemoveChild(lastRokNode);
                                            break;
                                    }
                                }

                                // When the start month is after the end month, the last Rok is
                                // detached if it is still in the row.
                                if (startMonth > endMonth && lastRokNode.ParentNode != null)
                                {
                                    lastRokNode.ParentNode.RemoveChild(lastRokNode);
                                }
                            }

                            iter++;
                        }

                        counter3++;
                    }
                }
            }
            #endregion

            #region Projekt rozpoczynający się w styczniu i trwający dłużej niż 12 miesięcy
            else if (startMonth == 1)
            {
                // January start, longer than 12 months. There is one pass per calendar year: the
                // first relabels Rok index 1 and each later pass appends a year. Example: January
                // 2024 to May 2026 gives years 3 and Rok for 2024, 2025 and 2026.
                for (int j = 0; j < years; j++)
                {
                    XmlNodeList harmonogramNodes = xmlDocWniosek.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");

                    int counter = 0;
                    foreach (XmlNode harmonogramNode in harmonogramNodes)
                    {
                        int iter = 0;

                        XmlNodeList etapNodes = harmonogramNode.SelectNodes("Etap");

                        int counter2 = 0;

                        if (counter != 1)
                        {
                            counter2 = 1;
                        }

                        foreach (XmlNode etapNode in etapNodes)
                        {
                            if (counter2 != 0)
                            {
                                // The first pass only relabels header rows. Other rows keep their
                                // current values, unlike the other two rebuild routes.
                                if (j == 0)
                                {
                                    // Rok at index 1 is the first year left after the cut to two
                                    // Rok.
                                    XmlElement firstRokElement = (XmlElement)etapNode.SelectNodes("Rok")[1];

                                    if (iter == 0 && counter == 1)
                                    {
                                        int value = dataOdTemp.Year + j;
                                        firstRokElement.SetAttribute("val", value.ToString());
                                    }
                                    else if (iter == 2 && counter == 1)
                                    {
                                        // Header Etap[3] cells are numbered 1, 2, 3 and onward in
                                        // document order.
                                        XmlNodeList okresList = firstRokElement.SelectNodes("Okres");
                                        int i = 1;

                                        foreach (XmlNode rokDateNode in okresList)
                                        {
                                            ((XmlElement)rokDateNode).SetAttribute("val", i.ToString());

                                            i++;
                                        }
                                    }
                                }
                                else
                                {
                                    // Later passes append a clone of the row's first Rok, with
                                    // break "3" on its cells reset to "0".
                                    XmlElement newRokElement = (XmlElement)etapNode.SelectSingleNode("Rok").Clone();

                                    foreach (XmlNode child in newRokElement.ChildNodes)
                                    {
                                        XmlElement childElement = (XmlElement)child;
                                        if (childElement.GetAttribute("break") == "3")
                                        { childElement.SetAttribute("break", "0"); }
                                    }

                                    // Header year row: the start year plus the pass number, for
                                    // example 2024, then 2025 and 2026.
                                    if (iter == 0 && counter == 1)
                                    {
                                        int val = dataOdTemp.Year + j;
                                        newRokElement.SetAttribute("val", val.ToString());
                                    }

                                    // A row marked break="1" passes it on to the new Rok, as in
                                    // the extension route.
                                    if (((XmlElement)etapNode).GetAttribute("break") == "1")
                                    { newRokElement.SetAttribute("break", "1"); }

                                    XmlNodeList rokNodeList = etapNode.SelectNodes("Rok");
                                    XmlNode lastRokNode = rokNodeList[rokNodeList.Count - 1];

                                    etapNode.InsertAfter(newRokElement, lastRokNode);
                                }

                                iter++;
                            }

                            counter2++;
                        }

                        counter++;
                    }
                }

                // Second pass: in rows with more than one year, the last Rok is cut back to the
                // end month.
                XmlNodeList etapHarmonogramu = xmlDocWniosek.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");

                int counter3 = 0;

                foreach (XmlNode harmonogramNode in etapHarmonogramu)
                {
                    XmlNodeList etapNodes = harmonogramNode.SelectNodes("Etap");

                    // iter counts every Etap from 0 here, so header iter 1 is Etap[1], the year
                    // row.
                    int iter = 0;

                    foreach (XmlNode etapNode in etapNodes)
                    {
                        XmlNodeList rokList = etapNode.SelectNodes("Rok");

                        // More than two Rok means index 0 plus at least two years; a single-year
                        // row is left as it is.
                        if (rokList.Count > 2)
                        {
                            XmlNode lastChildEtap = rokList[rokList.Count - 1];

                            // End months 1–3 keep the first Okres and Beneficjent with a header
                            // span of 1. Months 4–6 keep two with span 2, and months 7–9 keep
                            // three with span 3. Months 10–12 leave the Rok and the span
                            // unchanged. For example, an end in May removes indices 3 and 2.
                            if (endMonth > 0 && endMonth < 4)
                            {
                                XmlNodeList wierszeOkresowLast = lastChildEtap.SelectNodes("Okres");
                                if (wierszeOkresowLast.Count > 0)
                                {
                                    lastChildEtap.RemoveChild(wierszeOkresowLast[3]);
                                    lastChildEtap.RemoveChild(wierszeOkresowLast[2]);
                                    lastChildEtap.RemoveChild(wierszeOkresowLast[1]);
                                }

                                XmlNodeList wierszeBenefitLast = lastChildEtap.SelectNodes("Beneficjent");
                                if (wierszeBenefitLast.Count > 0)
                                {
                                    lastChildEtap.RemoveChild(wierszeBenefitLast[3]);
                                    lastChildEtap.RemoveChild(wierszeBenefitLast[2]);
                                    lastChildEtap.RemoveChild(wierszeBenefitLast[1]);
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    ((XmlElement)lastChildEtap).SetAttribute("colspan", "1");
                                }
                            }
                            else if (endMonth > 3 && endMonth < 7)
                            {
                                XmlNodeList wierszeOkresowLast = lastChildEtap.SelectNodes("Okres");
                                if (wierszeOkresowLast.Count > 0)
                                {
                                    lastChildEtap.RemoveChild(wierszeOkresowLast[3]);
                                    lastChildEtap.RemoveChild(wierszeOkresowLast[2]);
                                }

                                XmlNodeList wierszeBenefitLast = lastChildEtap.SelectNodes("Beneficjent");
                                if (wierszeBenefitLast.Count > 0)
                                {
                                    lastChildEtap.RemoveChild(wierszeBenefitLast[3]);
                                    lastChildEtap.RemoveChild(wierszeBenefitLast[2]);
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    ((XmlElement)lastChildEtap).SetAttribute("colspan", "2");
                                }
                            }
                            else if (endMonth > 6 && endMonth < 10)
                            {
                                XmlNodeList wierszeOkresowLast = lastChildEtap.SelectNodes("Okres");
                                if (wierszeOkresowLast.Count > 0)
                                {
                                    lastChildEtap.RemoveChild(wierszeOkresowLast[3]);
                                }

                                XmlNodeList wierszeBenefitLast = lastChildEtap.SelectNodes("Beneficjent");
                                if (wierszeBenefitLast.Count > 0)
                                {
                                    lastChildEtap.RemoveChild(wierszeBenefitLast[3]);
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    ((XmlElement)lastChildEtap).SetAttribute("colspan", "3");
                                }
                            }
                        }

                        iter++;
                    }

                    counter3++;
                }
            }
            #endregion

            #region Projekt rozpoczynający się w innym miesiącu i trwający dłużej niż 12 miesięcy
            else
            {
                // Any other start month, longer than 12 months. The route has the same two-pass
                // shape as the January route, but the first year is labelled as a two-year span.
                // The Rok after the first year is trimmed at the front and the last Rok at the
                // back.
                for (int j = 0; j < years; j++)
                {
                    XmlNodeList harmonogramNodes = xmlDocWniosek.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");

                    int counter = 0;

                    foreach (XmlNode harmonogramNode in harmonogramNodes)
                    {
                        int iter = 0;
                        XmlNodeList etapNodes = harmonogramNode.SelectNodes("Etap");

                        int counter2 = 0;

                        if (counter != 1)
                        {
                            counter2 = 1;
                        }

                        foreach (XmlNode etapNode in etapNodes)
                        {
                            if (counter2 != 0)
                            {
                                if (j == 0)
                                {
                                    // Rok at index 1 is the first year left after the cut to two
                                    // Rok.
                                    XmlElement firstRokElement = (XmlElement)etapNode.SelectNodes("Rok")[1];

                                    if (iter == 0 && counter == 1)
                                    {
                                        // In this route the start month is after January, so the
                                        // header year row gets a label such as "2024/2025".
                                        if (startMonth > 1)
                                        {
                                            int value = dataOdTemp.Year + j;
                                            int value2 = dataOdTemp.Year + j + 1;

                                            firstRokElement.SetAttribute("val", value.ToString() + "/" + value2.ToString());
                                        }
                                        else
                                        {
                                            int value = dataOdTemp.Year + j;

                                            firstRokElement.SetAttribute("val", value.ToString());
                                        }
                                    }
                                    else if (iter == 1 && counter == 1)
                                    {
                                        // Header Etap[2] has its first four Okres set to "-",
                                        // which needs at least four cells in that Rok.
                                        XmlNodeList okresList = firstRokElement.SelectNodes("Okres");

                                        ((XmlElement)okresList[0]).SetAttribute("val", "-");
                                        ((XmlElement)okresList[1]).SetAttribute("val", "-");
                                        ((XmlElement)okresList[2]).SetAttribute("val", "-");
                                        ((XmlElement)okresList[3]).SetAttribute("val", "-");
                                    }
                                    else if (iter == 2 && counter == 1)
                                    {
                                        XmlNodeList okresList = firstRokElement.SelectNodes("Okres");

                                        int countTemp = 0;
                                        // Month numbers starting from the start month, wrapping
                                        // after 12 and capped at 12 cells. For example, an August
                                        // start gives 8, 9, 10, 11, 12, 1 and so on.
                                        int quarterValue = startMonth;

                                        foreach (XmlNode rokDateNode in okresList)
                                        {
                                            if (countTemp == 12)
                                                break;

                                            if (quarterValue > 12)
                                            {
                                                int quarterResult = quarterValue - 12;
                                                ((XmlElement)rokDateNode).SetAttribute("val", quarterResult.ToString());
                                            }
                                            else
                                            {
                                                ((XmlElement)rokDateNode).SetAttribute("val", quarterValue.ToString());
                                            }

                                            countTemp++;
                                            quarterValue++;
                                        }
                                    }
                                    else
                                    {
                                        // Every other row: "checked" becomes "unchecked",
                                        // "unchecked" stays, and any other value is emptied.
                                        XmlNodeList checkboxList = firstRokElement.SelectNodes("Okres");
                                        foreach (XmlNode okres in checkboxList)
                                        {
                                            if (((XmlElement)okres).GetAttribute("val") == "checked")
                                            {
                                                ((XmlElement)okres).SetAttribute("val", "unchecked");
                                            }
                                            else if (((XmlElement)okres).GetAttribute("val") != "unchecked")
                                            {
                                                ((XmlElement)okres).SetAttribute("val", "");
                                            }
                                        }

                                        // Beneficjent val is set to "0" here, where the
                                        // short-period route empties it.
                                        XmlNodeList benefitList = firstRokElement.SelectNodes("Beneficjent");
                                        foreach (XmlNode benefit in benefitList)
                                        {
                                            ((XmlElement)benefit).SetAttribute("val", "0");
                                        }
                                    }
                                }
                                else
                                {
                                    XmlElement newRokElement = (XmlElement)etapNode.SelectSingleNode("Rok").Clone();

                                    foreach (XmlNode child in newRokElement.ChildNodes)
                                    {
                                        XmlElement childElement = (XmlElement)child;
                                        if (childElement.GetAttribute("break") == "3")
                                        { childElement.SetAttribute("break", "0"); }
                                    }

                                    // Header year row of each appended year: the start year plus
                                    // the pass number.
                                    if (iter == 0 && counter == 1)
                                    {
                                        int val = dataOdTemp.Year + j;
                                        newRokElement.SetAttribute("val", val.ToString());
                                    }

                                    // A row marked break="1" gives its new Rok break="0", as in
                                    // the short-period route.
                                    if (((XmlElement)etapNode).GetAttribute("break") == "1")
                                    { newRokElement.SetAttribute("break", "0"); }

                                    XmlNodeList rokNodeList = etapNode.SelectNodes("Rok");
                                    XmlNode lastRokNode = rokNodeList[rokNodeList.Count - 1];

                                    etapNode.InsertAfter(newRokElement, lastRokNode);

                                    // Same break reset as in the short-period route: if the new
                                    // Rok is marked "3", every break other than "3" across the
                                    // row's three levels becomes "0".
                                    if (newRokElement.GetAttribute("break") != "3")
                                    { newRokElement.SetAttribute("break", "0"); }
                                    else if (newRokElement.ChildNodes != null)
                                    {
                                        foreach (XmlNode childTr in etapNode.ChildNodes)
                                        {
                                            if (((XmlElement)childTr).GetAttribute("break") != "3")
                                            { ((XmlElement)childTr).SetAttribute("break", "0"); }

                                            if (((XmlElement)childTr).GetAttribute("break") == "2")
                                            { ((XmlElement)childTr).SetAttribute("break", "1"); }

                                            foreach (XmlNode childKolumnElement in childTr.ChildNodes)
                                            {
                                                if (((XmlElement)childKolumnElement).GetAttribute("break") != "3")
                                                { ((XmlElement)childKolumnElement).SetAttribute("break", "0"); }

                                                if (((XmlElement)childKolumnElement).GetAttribute("break") == "2")
                                                { ((XmlElement)childKolumnElement).SetAttribute("break", "1"); }

                                                foreach (XmlNode childInsideKolumnElement in childKolumnElement.ChildNodes)
                                                {
                                                    if (((XmlElement)childInsideKolumnElement).GetAttribute("break") != "3")
                                                    { ((XmlElement)childInsideKolumnElement).SetAttribute("break", "0"); }

                                                    if (((XmlElement)childInsideKolumnElement).GetAttribute("break") == "2")
                                                    { ((XmlElement)childInsideKolumnElement).SetAttribute("break", "1"); }
                                                }
                                            }
                                        }
                                    }
                                }

                                iter++;
                            }

                            counter2++;
                        }

                        counter++;
                    }
                }

                // Second pass: the Rok after the first year is trimmed at the front by start
                // month, and the last Rok at the back by end month.
                XmlNodeList etapeHarmonogramu = xmlDocWniosek.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");

                int counter3 = 0;

                foreach (XmlNode harmonogramNode in etapeHarmonogramu)
                {
                    XmlNodeList etapNodes = harmonogramNode.SelectNodes("Etap");

                    // iter counts every Etap from 0, so header iter 1 is Etap[1], whose spans are
                    // set below.
                    int iter = 0;

                    foreach (XmlNode etapNode in etapNodes)
                    {
                        XmlNodeList rokList = etapNode.SelectNodes("Rok");

                        // With more than three Rok (index 0 plus at least three years), the Rok at
                        // index 2 and the last Rok are different elements.
                        if (rokList.Count > 3)
                        {
                            // Index 2 is the Rok appended right after the first year.
                            XmlNode lastChildEtap = rokList[2];

                            // Start months 4–6 remove the first Okres and Beneficjent and give the
                            // header span 3. Months 7–9 remove two with span 2, and months 10–12
                            // remove three with span 1. Months 2–3 leave the Rok whole. For
                            // example, an August start keeps indices 2 and 3.
                            if (startMonth > 3 && startMonth < 7)
                            {
                                XmlNodeList wierszeOkresowLast = lastChildEtap.SelectNodes("Okres");
                                if (wierszeOkresowLast.Count > 0)
                                {
                                    lastChildEtap.RemoveChild(wierszeOkresowLast[0]);
                                }

                                XmlNodeList wierszeBenefitLast = lastChildEtap.SelectNodes("Beneficjent");
                                if (wierszeBenefitLast.Count > 0)
                                {
                                    lastChildEtap.RemoveChild(wierszeBenefitLast[0]);
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    ((XmlElement)lastChildEtap).SetAttribute("colspan", "3");
                                }
                            }
                            else if (startMonth > 6 && startMonth < 10)
                            {
                                XmlNodeList wierszeOkresowLast = lastChildEtap.SelectNodes("Okres");
                                if (wierszeOkresowLast.Count > 0)
                                {
                                    lastChildEtap.RemoveChild(wierszeOkresowLast[1]);
                                    lastChildEtap.RemoveChild(wierszeOkresowLast[0]);
                                }

                                XmlNodeList wierszeBenefitLast = lastChildEtap.SelectNodes("Beneficjent");
                                if (wierszeBenefitLast.Count > 0)
                                {
                                    lastChildEtap.RemoveChild(wierszeBenefitLast[1]);
                                    lastChildEtap.RemoveChild(wierszeBenefitLast[0]);
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    ((XmlElement)lastChildEtap).SetAttribute("colspan", "2");
                                }
                            }
                            else if (startMonth > 9 && startMonth < 13)
                            {
                                XmlNodeList wierszeOkresowLast = lastChildEtap.SelectNodes("Okres");
                                if (wierszeOkresowLast.Count > 0)
                                {
                                    lastChildEtap.RemoveChild(wierszeOkresowLast[2]);
                                    lastChildEtap.RemoveChild(wierszeOkresowLast[1]);
                                    lastChildEtap.RemoveChild(wierszeOkresowLast[0]);
                                }

                                XmlNodeList wierszeBenefitLast = lastChildEtap.SelectNodes("Beneficjent");
                                if (wierszeBenefitLast.Count > 0)
                                {
                                    lastChildEtap.RemoveChild(wierszeBenefitLast[2]);
                                    lastChildEtap.RemoveChild(wierszeBenefitLast[1]);
                                    lastChildEtap.RemoveChild(wierszeBenefitLast[0]);
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    ((XmlElement)lastChildEtap).SetAttribute("colspan", "1");
                                }
                            }

                            // The last Rok is trimmed at the back by end month, the same way as in
                            // the January route.
                            XmlNode lastChildEtapLast = rokList[rokList.Count - 1];

                            // End months 1–3 keep one cell with span 1, 4–6 keep two with span 2,
                            // and 7–9 keep three with span 3. Months 10–12 keep all four and set
                            // no span.
                            if (endMonth > 0 && endMonth < 4)
                            {
                                XmlNodeList wierszeOkresowLast = lastChildEtapLast.SelectNodes("Okres");
                                if (wierszeOkresowLast.Count > 0)
                                {
                                    lastChildEtapLast.RemoveChild(wierszeOkresowLast[3]);
                                    lastChildEtapLast.RemoveChild(wierszeOkresowLast[2]);
                                    lastChildEtapLast.RemoveChild(wierszeOkresowLast[1]);
                                }

                                XmlNodeList wierszeBenefitLast = lastChildEtapLast.SelectNodes("Beneficjent");
                                if (wierszeBenefitLast.Count > 0)
                                {
                                    lastChildEtapLast.RemoveChild(wierszeBenefitLast[3]);
                                    lastChildEtapLast.RemoveChild(wierszeBenefitLast[2]);
                                    lastChildEtapLast.RemoveChild(wierszeBenefitLast[1]);
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    ((XmlElement)lastChildEtapLast).SetAttribute("colspan", "1");
                                }
                            }
                            else if (endMonth > 3 && endMonth < 7)
                            {
                                XmlNodeList wierszeOkresowLast = lastChildEtapLast.SelectNodes("Okres");
                                if (wierszeOkresowLast.Count > 0)
                                {
                                    lastChildEtapLast.RemoveChild(wierszeOkresowLast[3]);
                                    lastChildEtapLast.RemoveChild(wierszeOkresowLast[2]);
                                }

                                XmlNodeList wierszeBenefitLast = lastChildEtapLast.SelectNodes("Beneficjent");
                                if (wierszeBenefitLast.Count > 0)
                                {
                                    lastChildEtapLast.RemoveChild(wierszeBenefitLast[3]);
                                    lastChildEtapLast.RemoveChild(wierszeBenefitLast[2]);
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    ((XmlElement)lastChildEtapLast).SetAttribute("colspan", "2");
                                }
                            }
                            else if (endMonth > 6 && endMonth < 10)
                            {
                                XmlNodeList wierszeOkresowLast = lastChildEtapLast.SelectNodes("Okres");
                                if (wierszeOkresowLast.Count > 0)
                                {
                                    lastChildEtapLast.RemoveChild(wierszeOkresowLast[3]);
                                }

                                XmlNodeList wierszeBenefitLast = lastChildEtapLast.SelectNodes("Beneficjent");
                                if (wierszeBenefitLast.Count > 0)
                                {
                                    lastChildEtapLast.RemoveChild(wierszeBenefitLast[3]);
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    ((XmlElement)lastChildEtapLast).SetAttribute("colspan", "3");
                                }
                            }
                        }
                        else if (rokList.Count == 3)
                        {
                            // With exactly three Rok, lastElement and drugiChildRok are both the
                            // Rok at index 2. The end-month trim runs first, then the start-month
                            // trim removes cells from the front of that already shortened element,
                            // and the header span written second replaces the first. Example: May
                            // to February keeps only Okres[0] after the end trim, the start trim
                            // removes that too, and the span becomes "0".
                            XmlNode lastElement = rokList[rokList.Count - 1];
                            XmlNode drugiChildRok = rokList[2];

                            if (endMonth > 0 && endMonth < 4)
                            {
                                XmlNodeList wierszeOkresowLast = lastElement.SelectNodes("Okres");
                                if (wierszeOkresowLast.Count > 0)
                                {
                                    lastElement.RemoveChild(wierszeOkresowLast[3]);
                                    lastElement.RemoveChild(wierszeOkresowLast[2]);
                                    lastElement.RemoveChild(wierszeOkresowLast[1]);
                                }

                                XmlNodeList wierszeBenefitLast = lastElement.SelectNodes("Beneficjent");
                                if (wierszeBenefitLast.Count > 0)
                                {
                                    lastElement.RemoveChild(wierszeBenefitLast[3]);
                                    lastElement.RemoveChild(wierszeBenefitLast[2]);
                                    lastElement.RemoveChild(wierszeBenefitLast[1]);
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    ((XmlElement)lastElement).SetAttribute("colspan", "1");
                                }
                            }
                            else if (endMonth > 3 && endMonth < 7)
                            {
                                XmlNodeList wierszeOkresowLast = lastElement.SelectNodes("Okres");
                                if (wierszeOkresowLast.Count > 0)
                                {
                                    lastElement.RemoveChild(wierszeOkresowLast[3]);
                                    lastElement.RemoveChild(wierszeOkresowLast[2]);
                                }

                                XmlNodeList wierszeBenefitLast = lastElement.SelectNodes("Beneficjent");
                                if (wierszeBenefitLast.Count > 0)
                                {
                                    lastElement.RemoveChild(wierszeBenefitLast[3]);
                                    lastElement.RemoveChild(wierszeBenefitLast[2]);
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    ((XmlElement)lastElement).SetAttribute("colspan", "2");
                                }
                            }
                            else if (endMonth > 6 && endMonth < 10)
                            {
                                XmlNodeList wierszeOkresowLast = lastElement.SelectNodes("Okres");
                                if (wierszeOkresowLast.Count > 0)
                                {
                                    lastElement.RemoveChild(wierszeOkresowLast[3]);
                                }

                                XmlNodeList wierszeBenefitLast = lastElement.SelectNodes("Beneficjent");
                                if (wierszeBenefitLast.Count > 0)
                                {
                                    lastElement.RemoveChild(wierszeBenefitLast[3]);
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    ((XmlElement)lastElement).SetAttribute("colspan", "3");
                                }
                            }

                            // Start months up to March remove nothing, and the header span follows
                            // the end month: 1, 2, 3 or 4.
                            if (startMonth > 0 && startMonth < 4)
                            {
                                if (counter3 == 1 && iter == 1)
                                {
                                    if (endMonth > 0 && endMonth < 4)
                                    {
                                        ((XmlElement)drugiChildRok).SetAttribute("colspan", "1");
                                    }
                                    else if (endMonth > 3 && endMonth < 7)
                                    {
                                        ((XmlElement)drugiChildRok).SetAttribute("colspan", "2");
                                    }
                                    else if (endMonth > 6 && endMonth < 10)
                                    {
                                        ((XmlElement)drugiChildRok).SetAttribute("colspan", "3");
                                    }
                                    else if (endMonth > 9 && endMonth < 13)
                                    {
                                        ((XmlElement)drugiChildRok).SetAttribute("colspan", "4");
                                    }
                                }
                            }
                            else if (startMonth > 3 && startMonth < 7)
                            {
                                // Start months 4–6 remove the first cell. The header span is the
                                // end month's group number minus one; for example, an end in
                                // October gives 3.
                                XmlNodeList wierszeOkresowLast = drugiChildRok.SelectNodes("Okres");
                                if (wierszeOkresowLast.Count > 0)
                                {
                                    drugiChildRok.RemoveChild(wierszeOkresowLast[0]);
                                }

                                XmlNodeList wierszeBenefitLast = drugiChildRok.SelectNodes("Beneficjent");
                                if (wierszeBenefitLast.Count > 0)
                                {
                                    drugiChildRok.RemoveChild(wierszeBenefitLast[0]);
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    if (endMonth > 0 && endMonth < 4)
                                    {
                                        ((XmlElement)drugiChildRok).SetAttribute("colspan", "0");
                                    }
                                    else if (endMonth > 3 && endMonth < 7)
                                    {
                                        ((XmlElement)drugiChildRok).SetAttribute("colspan", "1");
                                    }
                                    else if (endMonth > 6 && endMonth < 10)
                                    {
                                        ((XmlElement)drugiChildRok).SetAttribute("colspan", "2");
                                    }
                                    else if (endMonth > 9 && endMonth < 13)
                                    {
                                        ((XmlElement)drugiChildRok).SetAttribute("colspan", "3");
                                    }
                                }
                            }
                            else if (startMonth > 6 && startMonth < 10)
                            {
                                // Start months 7–9 remove the first two cells. The span is 0 for
                                // ends up to June, 1 for July to September and 2 for October to
                                // December.
                                XmlNodeList wierszeOkresowLast = drugiChildRok.SelectNodes("Okres");
                                if (wierszeOkresowLast.Count > 0)
                                {
                                    drugiChildRok.RemoveChild(wierszeOkresowLast[1]);
                                    drugiChildRok.RemoveChild(wierszeOkresowLast[0]);
                                }

                                XmlNodeList wierszeBenefitLast = drugiChildRok.SelectNodes("Beneficjent");
                                if (wierszeBenefitLast.Count > 0)
                                {
                                    drugiChildRok.RemoveChild(wierszeBenefitLast[1]);
                                    drugiChildRok.RemoveChild(wierszeBenefitLast[0]);
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    if (endMonth > 0 && endMonth < 4)
                                    {
                                        ((XmlElement)drugiChildRok).SetAttribute("colspan", "0");
                                    }
                                    else if (endMonth > 3 && endMonth < 7)
                                    {
                                        ((XmlElement)drugiChildRok).SetAttribute("colspan", "0");
                                    }
                                    else if (endMonth > 6 && endMonth < 10)
                                    {
                                        ((XmlElement)drugiChildRok).SetAttribute("colspan", "1");
                                    }
                                    else if (endMonth > 9 && endMonth < 13)
                                    {
                                        ((XmlElement)drugiChildRok).SetAttribute("colspan", "2");
                                    }
                                }
                            }
                            else if (startMonth > 9 && startMonth < 13)
                            {
                                // Start months 10–12 remove the first three cells. The span is 1
                                // only for an end in October to December and 0 otherwise.
                                XmlNodeList wierszeOkresowLast = drugiChildRok.SelectNodes("Okres");
                                if (wierszeOkresowLast.Count > 0)
                                {
                                    drugiChildRok.RemoveChild(wierszeOkresowLast[2]);
                                    drugiChildRok.RemoveChild(wierszeOkresowLast[1]);
                                    drugiChildRok.RemoveChild(wierszeOkresowLast[0]);
                                }

                                XmlNodeList wierszeBenefitLast = drugiChildRok.SelectNodes("Beneficjent");
                                if (wierszeBenefitLast.Count > 0)
                                {
                                    drugiChildRok.RemoveChild(wierszeBenefitLast[2]);
                                    drugiChildRok.RemoveChild(wierszeBenefitLast[1]);
                                    drugiChildRok.RemoveChild(wierszeBenefitLast[0]);
                                }

                                if (counter3 == 1 && iter == 1)
                                {
                                    if (endMonth > 0 && endMonth < 4)
                                    {
                                        ((XmlElement)drugiChildRok).SetAttribute("colspan", "0");
                                    }
                                    else if (endMonth > 3 && endMonth < 7)
                                    {
                                        ((XmlElement)drugiChildRok).SetAttribute("colspan", "0");
                                    }
                                    else if (endMonth > 6 && endMonth < 10)
                                    {
                                        ((XmlElement)drugiChildRok).SetAttribute("colspan", "0");
                                    }
                                    else if (endMonth > 9 && endMonth < 13)
                                    {
                                        ((XmlElement)drugiChildRok).SetAttribute("colspan", "1");
                                    }
                                }
                            }
                        }

                        iter++;
                    }

                    counter3++;
                }
            }
            #endregion

            #region Oznaczenie przerw w pierwszym etapie harmonogramu
            // Last step of the three rebuild routes: every Okres in all years of the first section
            // gets break="1" unless it is already "3".
            XmlNode etapHarmonogramu1 = etapHarmonogramuList[0];

            XmlNodeList checkboxList2 = etapHarmonogramu1.SelectNodes("Etap/Rok/Okres");
            foreach (XmlNode okres in checkboxList2)
            {
                XmlElement okresElement = (XmlElement)okres;
                if (okresElement.GetAttribute("break") != "3")
                {
                    okresElement.SetAttribute("break", "1");
                }
            }

            // Beneficjent cells of the first section are marked the same way.
            XmlNodeList beneficjentList2 = etapHarmonogramu1.SelectNodes("Etap/Rok/Beneficjent");
            foreach (XmlNode beneficjent in beneficjentList2)
            {
                XmlElement beneficjentInside = (XmlElement)beneficjent;
                if (beneficjentInside.GetAttribute("break") != "3")
                {
                    beneficjentInside.SetAttribute("break", "1");
                }
            }
            #endregion
        }
        #endregion

    }

    #endregion

}
