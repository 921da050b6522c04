/*
 * Recalculates the detailed project budget held in the XML application document, working in
 * stages. Each stage reads values written by the one before it. Priced rows (quantity times unit
 * price) get their yearly and total amounts first. Task headers then sum the rows sharing their
 * guid, and those task sums become the direct costs. Indirect costs, public aid, the overall total
 * and the cross-financing and flat-rate percentages are built from those results. Per-year
 * accumulators carry the public-aid, other-aid and cross-financing splits into their summary rows.
 * Last, the transnational-cooperation rows are filled, then SprawdzTabeleSytuacjeRyzyka and
 * SynchroWithDetailedBudget run on the updated document.
 */
using System;
using System.Xml;

namespace GWA.Defs
{
    public partial class EngineMethods64 : EngineMethods53
    {
        /// <summary>
        /// Oblicza wartości w kolumnach dla poszczególnych wierszy w Szczegółowym Budzecie Projektu
        /// </summary>
        public override void przeliczanieSzczegolowyBudzet(XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;
            // Every later lookup is relative to this node, and summary rows are found by the val
            // or applyTo attribute of their nested Kategoria label. A missing label makes its
            // variable null, and the first member access on it throws.
            XmlElement sbpNode = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu");

            //Suma kategorii kosztu ogóły (KOŃCOWA)
            XmlElement kategoriaKosztuOgolWydatk = (XmlElement)sbpNode.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY OGÓŁEM (4.1)']");

            //Suma kategorii kosztu bezpośrednie (KOŃCOWA)
            XmlElement kategoriaKosztuBezposrednich = (XmlElement)sbpNode.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY BEZPOŚREDNIE (4.1.1)']");

            //Suma kategorii kosztu pośrednie (KOŃCOWA)
            XmlElement kategoriaKosztuPosrednich = (XmlElement)sbpNode.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY POŚREDNIE (4.1.2)']");

            //Suma kategorii kosztu pośrednie rozliczane ryczałtem
            XmlElement kategoriaKosztuPosRyczaltem = (XmlElement)sbpNode.SelectSingleNode("Kategoria[Kategoria/@val='Koszty pośrednie rozliczane ryczałtem']");

            //Kategoria suma w tym objętych pomocą publiczną (KOŃCOWA)
            XmlElement kategoriaObjetePomocaPub = (XmlElement)sbpNode.SelectSingleNode("Kategoria[Kategoria/@val='w tym objęte pomocą publiczną']");

            //Suma kategorii Cross financing (KOŃCOWA)
            XmlElement kategoriaKosztuCrossFin = (XmlElement)sbpNode.SelectSingleNode("Kategoria[Kategoria/@val='Cross-financing w Kosztach ogółem (4.1.3)']");
            // Selected through applyTo rather than val, this row receives the cross-financing
            // percentages computed further down, while the row above keeps the amounts.
            XmlElement kategoriaKosztuCrossFinBrutto = (XmlElement)sbpNode.SelectSingleNode("Kategoria[Kategoria/@applyTo='Cross-financing w Kosztach ogółem (4.1.3)']");

            //Suma kategorii wydatki objęte pom publ i de min
            XmlElement WydatkiObjetePPiDM = (XmlElement)sbpNode.SelectSingleNode("Kategoria[Kategoria/@val='Wydatki objęte pomocą publiczną i pomoc <i>de minimis</i>']");
            XmlElement WydatkiObjeteP = (XmlElement)sbpNode.SelectSingleNode("Kategoria[Kategoria/@val='Wydatki objęte pomocą pozostałą']");

            // This row's yearly values are only read and summed into its Razem here; nothing in
            // this method computes them.
            XmlElement WkladOgol = (XmlElement)sbpNode.SelectSingleNode("Kategoria[Kategoria/@val='Wkład prywatny']");

            // The year count comes from the KOSZTY OGÓŁEM row alone. Every other row is indexed by
            // position 0..lataCount-1, so each one must have at least this many Rok children.
            int lataCount = kategoriaKosztuOgolWydatk.SelectNodes("Rok").Count;

            // The extra slot holds the total over all years. With lataCount = 3, indices 0–2 are
            // the years and index 3 is the grand total written to the Razem attributes.
            double[] tmpPPTotal = new double[lataCount + 1];
            double[] tmpNPPTotal = new double[lataCount + 1];
            double[] tmpPNPTotal = new double[lataCount + 1];

            // Priced rows (csvType 2). This pass writes each year's Lacznie and the row's Razem,
            // which the task aggregation below reads back, so it must run first.
            XmlNodeList subcategories = sbpNode.SelectNodes("Kategoria[@csvType='2']");
            foreach (XmlNode subcategory in subcategories)
            {
                XmlNodeList lataList = subcategory.SelectNodes("Rok");
                string CF = ((XmlElement)subcategory.SelectSingleNode("CrossFinancing")).GetAttribute("val");
                string PubFin = ((XmlElement)subcategory.SelectSingleNode("PomocPubliczna")).GetAttribute("val");
                double strSum = 0;
                foreach (XmlNode yearNode in lataList)
                {
                    XmlElement elYear = (XmlElement)yearNode;
                    double iloscZlec = 0;
                    double cenaJedn = 0;
                    double yearValue = 0;
                    // Stored numbers use a dot. It is swapped for a comma before parsing in the
                    // current culture and passed through cutDecimalText. An unparsable quantity
                    // counts as 0 instead of throwing.
                    if (!double.TryParse(cutDecimalText(((XmlElement)elYear.SelectSingleNode("Ilosc")).GetAttribute("val").Replace(".", ",")), out iloscZlec))
                        iloscZlec = 0;
                    cenaJedn = ParseAsMoney(elYear.SelectSingleNode("CenaJednostkowa"), true);
                    yearValue = iloscZlec * cenaJedn;
                    // Each year is rounded before it is added, so Razem equals the sum of the
                    // shown yearly amounts. For example, 3 × 33.335 = 100.005 is stored as 100.01.
                    yearValue = Math.Round(yearValue, 2, MidpointRounding.AwayFromZero);
                    strSum += yearValue;
                    ((XmlElement)elYear.SelectSingleNode("Lacznie")).SetAttribute("val", MoneyToXmlString(yearValue));
                }
                XmlElement rowSum = (XmlElement)subcategory.SelectSingleNode("Razem");
                rowSum.SetAttribute("val", MoneyToXmlString(strSum));
            }
            // Rows with csvType 6 are priced the same way. Outside percentage mode, their yearly
            // values make up the indirect costs further down.
            XmlNodeList sumRowsUslugi = sbpNode.SelectNodes("Kategoria[@csvType='6']");
            foreach (XmlNode subcategory in sumRowsUslugi)
            {
                XmlNodeList lataList = subcategory.SelectNodes("Rok");
                double strSum = 0;
                foreach (XmlNode yearNode in lataList)
                {
                    XmlElement elYear = (XmlElement)yearNode;
                    double iloscZlec = 0;
                    double cenaJedn = 0;
                    double yearValue = 0;
                    if (!double.TryParse(cutDecimalText(((XmlElement)elYear.SelectSingleNode("Ilosc")).GetAttribute("val").Replace(".", ",")), out iloscZlec))
                        iloscZlec = 0;
                    cenaJedn = ParseAsMoney(elYear.SelectSingleNode("CenaJednostkowa"), true);
                    yearValue = iloscZlec * cenaJedn;
                    yearValue = Math.Round(yearValue, 2, MidpointRounding.AwayFromZero);
                    strSum += yearValue;
                    ((XmlElement)elYear.SelectSingleNode("Lacznie")).SetAttribute("val", MoneyToXmlString(yearValue));
                }
                XmlElement rowSum = (XmlElement)subcategory.SelectSingleNode("Razem");
                // Unlike the csvType 2 rows, this Razem is formatted through addZero on the
                // culture string, with the comma turned back into a dot.
                rowSum.SetAttribute("val", addZero(strSum.ToString()).Replace(",", "."));
            }

            // Task headers are the Kategoria rows that contain a nested Kategoria with
            // desc='Zadanie'.
            XmlNodeList subcategoryTaskList = sbpNode.SelectNodes("Kategoria[Kategoria/@desc='Zadanie']");
            // Collects all tasks per year. These sums become the direct-cost figures for each
            // year.
            double[] YearTasksSum = new double[lataCount];
            foreach (XmlNode subcategoryTask in subcategoryTaskList)
            {
                string taskGuid = ((XmlElement)subcategoryTask).GetAttribute("guid");
                // A header without a guid is skipped entirely, so the rows under it contribute
                // nothing to the direct costs.
                if (!string.IsNullOrEmpty(taskGuid))
                {
                    double[] TaskYearSum = new double[lataCount];
                    double TaskSum = 0;
                    // Only csvType 2 rows carrying the same guid as the header belong to this
                    // task.
                    XmlNodeList CategoryList = sbpNode.SelectNodes("Kategoria[@guid='" + taskGuid + "' and @csvType='2']");
                    foreach (XmlNode category1 in CategoryList)
                    {
                        XmlNodeList YearList = category1.SelectNodes("Rok");
                        for (int x = 0; x < lataCount; x++)
                        {
                            double tmpYear = 0;
                            // Reads the Lacznie written by the first pass. A value that does not
                            // parse is left out of the year sum.
                            if (double.TryParse(cutDecimalText(((XmlElement)YearList[x].SelectSingleNode("Lacznie")).GetAttribute("val").Replace(".", ",")), out tmpYear))
                            {
                                TaskYearSum[x] += tmpYear;
                                // The running sum is rounded after each addition, keeping it at
                                // two decimals as it grows.
                                TaskYearSum[x] = Math.Round(TaskYearSum[x], 2, MidpointRounding.AwayFromZero);
                            }
                            else
                                tmpYear = 0;
                        }

                        double tmpRazem = 0;
                        XmlElement CategoryTotal = (XmlElement)category1.SelectSingleNode("Razem");
                        // The task total is built from each row's Razem, not from the yearly sums
                        // just accumulated.
                        if (double.TryParse(cutDecimalText(CategoryTotal.GetAttribute("val").Replace(".", ",")), out tmpRazem))
                        {
                            TaskSum += tmpRazem;
                        }
                        else
                            tmpRazem = 0;
                    }

                    XmlNodeList SbpyearsTotal = subcategoryTask.SelectNodes("Rok");
                    XmlElement SbpRazem = (XmlElement)subcategoryTask.SelectSingleNode("Razem");
                    for (int x = 0; x < lataCount; x++)
                    {
                        // The task's year sums are added to the cross-task totals before being
                        // written to the header's Suma cells.
                        YearTasksSum[x] += TaskYearSum[x];
                        ((XmlElement)SbpyearsTotal[x].SelectSingleNode("Suma")).SetAttribute("val", MoneyToXmlString(TaskYearSum[x]));
                    }
                    SbpRazem.SetAttribute("val", MoneyToXmlString(TaskSum));
                }
            }

            XmlNodeList kategoriaOgolYears = kategoriaKosztuOgolWydatk.SelectNodes("Rok");
            XmlNodeList kategoriaKosztBezYears = kategoriaKosztuBezposrednich.SelectNodes("Rok");
            XmlNodeList kategoriaKosztPosYears = kategoriaKosztuPosrednich.SelectNodes("Rok");
            XmlNodeList kategoriaObjCfYears = kategoriaKosztuCrossFin.SelectNodes("Rok");
            XmlNodeList kategoriaObjPubYears = kategoriaObjetePomocaPub.SelectNodes("Rok");

            //total sums for category
            XmlElement kategoriaOgolWydatRazem = (XmlElement)kategoriaKosztuOgolWydatk.SelectSingleNode("Razem");
            XmlElement kategoriaKosztuBezposrednichRazem = (XmlElement)kategoriaKosztuBezposrednich.SelectSingleNode("Razem");
            XmlElement kategoriaKosztuPosrednichRazem = (XmlElement)kategoriaKosztuPosrednich.SelectSingleNode("Razem");
            XmlElement kategoriaObetePomocaPublicznRazem = (XmlElement)kategoriaObjetePomocaPub.SelectSingleNode("Razem");
            // If the public-aid row has no Razem, one is created with val 0.00, edit 1 and an
            // empty Pozycja. It is then selected again so the later SetAttribute has a target.
            if (kategoriaObetePomocaPublicznRazem == null)
            {
                XmlElement kategoriaRazem = xmlDoc.CreateElement("Razem");
                XmlAttribute kategoriaRazemVal = xmlDoc.CreateAttribute("val"); kategoriaRazemVal.Value = "0.00"; kategoriaRazem.Attributes.Append(kategoriaRazemVal);
                XmlAttribute kategoriaRazemEdit = xmlDoc.CreateAttribute("edit"); kategoriaRazemEdit.Value = "1"; kategoriaRazem.Attributes.Append(kategoriaRazemEdit);
                XmlAttribute kategoriaRazemPozycja = xmlDoc.CreateAttribute("Pozycja"); kategoriaRazemPozycja.Value = ""; kategoriaRazem.Attributes.Append(kategoriaRazemPozycja);
                kategoriaObjetePomocaPub.AppendChild(kategoriaRazem);
                kategoriaObetePomocaPublicznRazem = (XmlElement)kategoriaObjetePomocaPub.SelectSingleNode("Razem");
            }
            XmlElement kategoriaCrossFinRazem = (XmlElement)kategoriaKosztuCrossFin.SelectSingleNode("Razem");
            XmlElement WydatkiObjetePPiDMRazem = (XmlElement)WydatkiObjetePPiDM.SelectSingleNode("Razem");
            XmlElement WydatkiObjetePRazem = (XmlElement)WydatkiObjeteP.SelectSingleNode("Razem");
            XmlElement WkladOgolRazem = (XmlElement)WkladOgol.SelectSingleNode("Razem");

            XmlNodeList kategoriaCrossFYears = kategoriaKosztuCrossFin.SelectNodes("Rok");
            XmlNodeList WydatkiObjetePPiDMYears = WydatkiObjetePPiDM.SelectNodes("Rok");
            XmlNodeList WydatkiObjetePYears = WydatkiObjeteP.SelectNodes("Rok");
            XmlNodeList WkladOgolYears = WkladOgol.SelectNodes("Rok");

            // Per year, sets the direct-cost Suma to the task total and derives the indirect-cost
            // Suma.
            for (int i = 0; i < lataCount; i++)
            {
                // The direct amount is formatted first and then parsed back as decimal. This way
                // the indirect calculation uses exactly the stored figure.
                string budgetvStr = MoneyToXmlString((YearTasksSum[i]));
                ((XmlElement)kategoriaKosztBezYears[i].SelectSingleNode("Suma")).SetAttribute("val", budgetvStr);
                double tmpTasksSum = 0;
                double tmpPosSum = 0;
                double tmpPosSum2 = 0;
                decimal kosztPosr = 0;
                decimal kosztBezpo = decimal.Parse(budgetvStr.Replace(".", ","));
                // The flat rate is the KosztyPosrednie val with '%' removed. decimal.Parse throws
                // if what remains is not a number.
                decimal KosztPosrScieta = decimal.Parse(kategoriaKosztuPosRyczaltem.SelectSingleNode("KosztyPosrednie").Attributes["val"].Value.Replace(".", ",").Replace("%", ""));
                // When LiczycProcentyKP is 'T', indirect costs are a percentage of direct costs
                // less contracted work. Otherwise they are the plain sum of the csvType 6 rows.
                if (((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//SzczegolowyBudzetProjektu/LiczycProcentyKP")).GetAttribute("val") == "T")
                {
                    foreach (XmlNode category in subcategories)
                    {
                        XmlNode ZlecanieZadan = category.SelectSingleNode("ZadaniaZlecone");
                        // Only rows flagged ZadaniaZlecone = 'T' are counted. Their value for year
                        // i is removed from the base before the rate is applied.
                        if (ZlecanieZadan.Attributes["val"].Value == "T")
                        {
                            XmlNode container = category.SelectNodes("Rok")[i];
                            if (!double.TryParse(cutDecimalText(((XmlElement)container.SelectSingleNode("Ilosc")).GetAttribute("val").Replace(".", ",")), out tmpTasksSum))
                                tmpTasksSum = 0;
                            double tmpCenaJedTask = ParseAsMoney(container.SelectSingleNode("CenaJednostkowa"), true);
                            double tmp = tmpTasksSum * tmpCenaJedTask;
                            tmp = Math.Round(tmp, 2, MidpointRounding.AwayFromZero);
                            tmpPosSum += tmp;
                        }
                    }
                    // With direct 10000.00, contracted 2000.00 and a rate of 25, the base is 8000
                    // and the indirect cost is 8000 × 25 / 100 = 2000.00. With a negative rate,
                    // the unscaled base is kept.
                    kosztPosr = kosztBezpo - (decimal)tmpPosSum;

                    if (KosztPosrScieta >= 0)
                    {
                        kosztPosr = decimal.Multiply(kosztPosr, KosztPosrScieta);
                        kosztPosr = decimal.Divide(kosztPosr, 100);
                    }
                }
                else
                {
                    // In this mode the rate is not applied. The indirect cost is the sum of the
                    // csvType 6 rows' rounded values for year i.
                    foreach (XmlNode category in sumRowsUslugi)
                    {
                        XmlNode containerPos = category.SelectNodes("Rok")[i];
                        if (!double.TryParse(cutDecimalText(((XmlElement)containerPos.SelectSingleNode("Ilosc")).GetAttribute("val").Replace(".", ",")), out tmpPosSum2))
                            tmpPosSum2 = 0;
                        double tmpCenaJedTask = ParseAsMoney(containerPos.SelectSingleNode("CenaJednostkowa"), true);
                        double tmp2 = tmpPosSum2 * tmpCenaJedTask;
                        tmp2 = Math.Round(tmp2, 2, MidpointRounding.AwayFromZero);
                        tmpPosSum += tmp2;
                    }
                    kosztPosr += (decimal)tmpPosSum;
                }
                // Math.Round on a decimal without a mode rounds half to even, so 12.345 becomes
                // 12.34. The other roundings in this method go away from zero.
                kosztPosr = Math.Round(kosztPosr, 2);
                ((XmlElement)kategoriaKosztPosYears[i].SelectSingleNode("Suma")).SetAttribute("val", kosztPosr.ToString().Replace(",", "."));
            }

            //w tym objęte pomocą publiczną
            double objetePomocaPubRazem = 0;
            int rokIndex = 0;
            // Walks the public-aid row's year Suma attributes in order, and rokIndex pairs each
            // one with the indirect-cost year at the same position.
            foreach (XmlNode sumaVal in kategoriaObjetePomocaPub.SelectNodes("Rok/Suma/@val"))
            {
                // Unless ObjetePomocaPubliczna is 'N', the public-aid year simply mirrors the
                // indirect cost. With 'N', the existing values are kept.
                if (!(((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//SzczegolowyBudzetProjektu/ObjetePomocaPubliczna")).GetAttribute("val") == "N"))
                {
                    string kosztPosrStr = ((XmlElement)kategoriaKosztPosYears[rokIndex].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",");
                    sumaVal.Value = kosztPosrStr.Replace(",", ".");
                }
                rokIndex++;
            }
            // XPath sum() adds all year values. The result is formatted and parsed in the same
            // culture, then written with a dot.
            double.TryParse(kategoriaObjetePomocaPub.CreateNavigator().Evaluate("sum(Rok/Suma/@val)").ToString(), out objetePomocaPubRazem);
            string objetePomocaPubRazemStr = addZero(objetePomocaPubRazem.ToString());
            kategoriaObetePomocaPublicznRazem.SetAttribute("val", objetePomocaPubRazemStr.Replace(',', '.'));

            //przeliczanie sum kategorii
            double kosztyPosrednieRazem = 0;
            double kosztyBezposrednieRazem = 0;
            // This flag decides below whether indirect costs are split between public aid and
            // other aid.
            bool zaliczycDoPomocyPublicznej = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/ZaliczycDoPomocyPublicznej").Attributes["val"].Value.Equals("T");

            for (int i = 0; i < lataCount; i++)
            {
                double rokOgolem = 0;
                double rokBezposrednie = 0;
                double rokPosrednie = 0;
                double rokPomocPubliczna = 0;
                // A direct-cost value that fails to parse is rewritten through cutDecimalText with
                // a dot and left out of the year total.
                if (double.TryParse(cutDecimalText(((XmlElement)kategoriaKosztBezYears[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out rokBezposrednie))
                {
                    rokOgolem += rokBezposrednie;
                    kosztyBezposrednieRazem += rokBezposrednie;
                }
                else
                {
                    ((XmlElement)kategoriaKosztBezYears[i].SelectSingleNode("Suma")).SetAttribute("val", cutDecimalText(((XmlElement)kategoriaKosztBezYears[i].SelectSingleNode("Suma")).GetAttribute("val")).Replace(",", "."));
                }
                if (double.TryParse(cutDecimalText(((XmlElement)kategoriaKosztPosYears[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out rokPosrednie))
                {
                    rokOgolem += rokPosrednie;
                    kosztyPosrednieRazem += rokPosrednie;
                    // Without ZaliczycDoPomocyPublicznej, all indirect costs count as other aid.
                    // With it, the public-aid part goes to the aid arrays and the remainder to
                    // other aid.
                    if (!zaliczycDoPomocyPublicznej)
                    {
                        tmpNPPTotal[i] += rokPosrednie;
                        tmpNPPTotal[lataCount] += rokPosrednie;
                    }
                    else if (double.TryParse(cutDecimalText(((XmlElement)kategoriaObjPubYears[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out rokPomocPubliczna))
                    {
                        // For example, indirect 2000 with public aid 1500 adds 1500 to public aid
                        // and 500 to other aid, both for the year and in the total slot.
                        tmpPPTotal[i] += rokPomocPubliczna;
                        tmpPPTotal[lataCount] += rokPomocPubliczna;
                        tmpNPPTotal[i] += rokPosrednie - rokPomocPubliczna;
                        tmpNPPTotal[lataCount] += rokPosrednie - rokPomocPubliczna;
                    }
                }
                else
                {
                    ((XmlElement)kategoriaKosztPosYears[i].SelectSingleNode("Suma")).SetAttribute("val", cutDecimalText(((XmlElement)kategoriaKosztPosYears[i].SelectSingleNode("Suma")).GetAttribute("val")).Replace(",", "."));
                }
                ((XmlElement)kategoriaOgolYears[i].SelectSingleNode("Suma")).SetAttribute("val", MoneyToXmlString(rokOgolem));
            }
            kategoriaKosztuBezposrednichRazem.SetAttribute("val", MoneyToXmlString(kosztyBezposrednieRazem));
            kategoriaKosztuPosrednichRazem.SetAttribute("val", MoneyToXmlString(kosztyPosrednieRazem));

            // The overall total is rebuilt by parsing back the two Razem strings just written, so
            // it matches the displayed direct and indirect totals.
            double kosztyOgolemRazem = 0;
            double tmpBezposrednie = 0;
            double tmpPosrednie = 0;
            if (double.TryParse(kategoriaKosztuBezposrednichRazem.GetAttribute("val").Replace(".", ","), out tmpBezposrednie))
            {
                kosztyOgolemRazem += tmpBezposrednie;
            }
            if (double.TryParse(kategoriaKosztuPosrednichRazem.GetAttribute("val").Replace(".", ","), out tmpPosrednie))
            {
                kosztyOgolemRazem += tmpPosrednie;
            }
            kategoriaOgolWydatRazem.SetAttribute("val", MoneyToXmlString(kosztyOgolemRazem));

            XmlNodeList kategoriaPosRyczaltemYears = kategoriaKosztuPosRyczaltem.SelectNodes("Rok");
            XmlElement kategoriaPosRyczaltemRazem = (XmlElement)kategoriaKosztuPosRyczaltem.SelectSingleNode("Razem");
            // A second pass over the priced rows splits each year's value by its flags. Here the
            // unit price is parsed with TryParse on its val, not through ParseAsMoney.
            foreach (XmlNode subcategory in subcategories)
            {
                XmlNodeList lataList = subcategory.SelectNodes("Rok");
                string CF = ((XmlElement)subcategory.SelectSingleNode("CrossFinancing")).GetAttribute("val");
                string PubFin = ((XmlElement)subcategory.SelectSingleNode("PomocPubliczna")).GetAttribute("val");
                for (int i = 0; i < lataCount; i++)
                {
                    XmlElement elYear = (XmlElement)lataList[i];
                    double iloscZlec = 0;
                    double cenaJedn = 0;
                    double yearValue = 0;
                    if (!double.TryParse(cutDecimalText(((XmlElement)elYear.SelectSingleNode("Ilosc")).GetAttribute("val").Replace(".", ",")), out iloscZlec))
                        iloscZlec = 0;
                    if (!double.TryParse(cutDecimalText(((XmlElement)elYear.SelectSingleNode("CenaJednostkowa")).GetAttribute("val").Replace(".", ",")), out cenaJedn))
                        cenaJedn = 0;
                    yearValue = iloscZlec * cenaJedn;
                    yearValue = Math.Round(yearValue, 2, MidpointRounding.AwayFromZero);
                    // PomocPubliczna 'T' sends the value to public aid, and any other value sends
                    // it to other aid. CrossFinancing 'T' also adds it to cross-financing,
                    // independent of the aid split.
                    if (PubFin == "T")
                    {
                        tmpPPTotal[i] += yearValue;
                        tmpPPTotal[lataCount] += yearValue;
                    }
                    else
                    {
                        tmpNPPTotal[i] += yearValue;
                        tmpNPPTotal[lataCount] += yearValue;
                    }
                    if (CF == "T")
                    {
                        tmpPNPTotal[i] += yearValue;
                        tmpPNPTotal[lataCount] += yearValue;
                    }
                }
            }

            double wkladOgolSum = 0;
            for (int i = 0; i < lataCount; i++)
            {
                ((XmlElement)kategoriaCrossFYears[i].SelectSingleNode("Suma")).SetAttribute("val", MoneyToXmlString(tmpPNPTotal[i]));
                ((XmlElement)WydatkiObjetePPiDMYears[i].SelectSingleNode("Suma")).SetAttribute("val", MoneyToXmlString(tmpPPTotal[i]));
                ((XmlElement)WydatkiObjetePYears[i].SelectSingleNode("Suma")).SetAttribute("val", MoneyToXmlString(tmpNPPTotal[i]));
                double wkladRok = 0;
                // The private-contribution total is the sum of whatever year values already parse.
                // Values that fail to parse are ignored.
                if (double.TryParse(((XmlElement)WkladOgolYears[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ","), out wkladRok))
                {
                    wkladOgolSum += wkladRok;
                }
            }
            // This cross-financing Razem is written again further down from the re-parsed year
            // values.
            kategoriaCrossFinRazem.SetAttribute("val", MoneyToXmlString(tmpPNPTotal[lataCount]));
            WydatkiObjetePPiDMRazem.SetAttribute("val", MoneyToXmlString(tmpPPTotal[lataCount]));
            WydatkiObjetePRazem.SetAttribute("val", MoneyToXmlString(tmpNPPTotal[lataCount]));
            WkladOgolRazem.SetAttribute("val", MoneyToXmlString(wkladOgolSum));

            //procent cross-financingu
            XmlNodeList kategoriaCrossFinBruttoYears = kategoriaKosztuCrossFinBrutto.SelectNodes("Rok");
            XmlElement kategoriaCrossFinBruttoRazem = (XmlElement)kategoriaKosztuCrossFinBrutto.SelectSingleNode("Razem");
            double calaCF = 0;
            // Computes the cross-financing share of each year's total costs. For example, 1500 out
            // of 10000 gives 15.00.
            for (int i = 0; i < lataCount; i++)
            {
                double rokCF = 0;
                double procentCF = 0;
                double rokOgolWydatk = 0;
                if (double.TryParse(cutDecimalText(((XmlElement)kategoriaObjCfYears[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out rokCF))
                {
                    calaCF += rokCF;
                    // When the overall total is zero, every year gets 0.00. A year whose own total
                    // is zero also gives 0 through the ternary.
                    if (kosztyOgolemRazem > 0)
                    {
                        double.TryParse(cutDecimalText(((XmlElement)kategoriaOgolYears[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out rokOgolWydatk);
                        procentCF = rokOgolWydatk > 0 ? rokCF / rokOgolWydatk : 0;
                        procentCF *= 100;
                        procentCF = Math.Round(procentCF, 2, MidpointRounding.AwayFromZero);
                        if (double.IsNaN(procentCF))
                            procentCF = 0;
                        ((XmlElement)kategoriaCrossFinBruttoYears[i].SelectSingleNode("Suma")).SetAttribute("val", addZero(procentCF.ToString()).Replace(",", "."));
                    }
                    else
                    {
                        ((XmlElement)kategoriaCrossFinBruttoYears[i].SelectSingleNode("Suma")).SetAttribute("val", "0.00");
                    }
                    ((XmlElement)kategoriaObjCfYears[i].SelectSingleNode("Suma")).SetAttribute("val", cutDecimalText(((XmlElement)kategoriaObjCfYears[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                }
            }
            // Overwrites the earlier Razem with the sum of the year values that parsed in the loop
            // above.
            kategoriaCrossFinRazem.SetAttribute("val", addZero(calaCF.ToString()).Replace(",", "."));

            if (kosztyOgolemRazem > 0)
            {
                // For example, 3000 of cross-financing against total costs of 20000 gives 15.00
                // percent.
                double procentCFRazem = kosztyOgolemRazem > 0 ? (calaCF / kosztyOgolemRazem) : 0;
                procentCFRazem *= 100;
                procentCFRazem = Math.Round(procentCFRazem, 2, MidpointRounding.AwayFromZero);
                kategoriaCrossFinBruttoRazem.SetAttribute("val", addZero(procentCFRazem.ToString()).Replace(",", "."));
            }
            else
            {
                kategoriaCrossFinBruttoRazem.SetAttribute("val", "0.00");
            }

            //koszty pośrednie rozliczane ryczałtem
            double procentPosrednich = 0;
            double kwotaPosrednie = 0;
            double kwotaBezposrednie = 0;
            // Fills the flat-rate row per year and collects the direct and indirect amounts of the
            // years that qualify, for the overall percentage.
            for (int i = 0; i < lataCount; i++)
            {
                double rokPosr = 0;
                double rokBezp = 0;
                double ryczalt = 0;
                if (double.TryParse(((XmlElement)kategoriaKosztPosYears[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ","), out rokPosr))
                {
                    if (double.TryParse(cutDecimalText(((XmlElement)kategoriaKosztBezYears[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out rokBezp))
                    {
                        // A year shows the configured rate only when its direct costs are positive
                        // and percentage mode is on; otherwise it shows 0.00. A year whose
                        // indirect value does not parse gets nothing written.
                        if (rokBezp > 0 && ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//SzczegolowyBudzetProjektu/LiczycProcentyKP")).GetAttribute("val") == "T")
                        {
                            // This is the same KosztyPosrednie setting as above, parsed as double.
                            // double.Parse throws on a non-numeric value.
                            ryczalt = double.Parse(kategoriaKosztuPosRyczaltem.SelectSingleNode("KosztyPosrednie").Attributes["val"].Value.Replace(".", ",").Replace("%", ""));
                            ((XmlElement)kategoriaPosRyczaltemYears[i].SelectSingleNode("Suma")).SetAttribute("val", addZero(ryczalt.ToString()).Replace(",", "."));
                            kwotaPosrednie += rokPosr;
                            kwotaBezposrednie += rokBezp;
                        }
                        else
                        {
                            ((XmlElement)kategoriaPosRyczaltemYears[i].SelectSingleNode("Suma")).SetAttribute("val", "0.00");
                        }
                        ((XmlElement)kategoriaKosztBezYears[i].SelectSingleNode("Suma")).SetAttribute("val", cutDecimalText(((XmlElement)kategoriaKosztBezYears[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                    }
                    else
                    {
                        ((XmlElement)kategoriaPosRyczaltemYears[i].SelectSingleNode("Suma")).SetAttribute("val", "0.00");
                    }
                }
            }

            // The contracted-work value is summed over every year and every flagged priced row,
            // with each value rounded the same way as in the pricing pass.
            double iloscZlecona = 0;
            double zadaniaZleconeRazem = 0;
            double cenaZlecona = 0;
            double wartoscZlecona = 0;
            for (int i = 0; i < lataCount; i++)
            {
                foreach (XmlNode subcategory in subcategories)
                {
                    XmlNode ZlecanieZadan = subcategory.SelectSingleNode("ZadaniaZlecone");
                    if (ZlecanieZadan.Attributes["val"].Value == "T")
                    {
                        XmlNode container = subcategory.SelectNodes("Rok")[i];
                        if (!double.TryParse(cutDecimalText(((XmlElement)container.SelectSingleNode("Ilosc")).GetAttribute("val").Replace(".", ",")), out iloscZlecona))
                            iloscZlecona = 0;
                        cenaZlecona = ParseAsMoney(container.SelectSingleNode("CenaJednostkowa"), true);
                        wartoscZlecona = iloscZlecona * cenaZlecona;
                        wartoscZlecona = Math.Round(wartoscZlecona, 2, MidpointRounding.AwayFromZero);
                        zadaniaZleconeRazem += wartoscZlecona;
                    }
                }
            }

            if (kosztyBezposrednieRazem > 0 && ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//SzczegolowyBudzetProjektu/LiczycProcentyKP")).GetAttribute("val") == "T")
            {
                // The effective indirect percentage is indirect / (direct − contracted) × 100. For
                // example, 2000 / (10000 − 2000) gives 25.00, and a base of zero or less gives 0.
                procentPosrednich = kwotaBezposrednie - zadaniaZleconeRazem;
                procentPosrednich = procentPosrednich > 0 ? (kwotaPosrednie / procentPosrednich) : 0;
                procentPosrednich *= 100;
                procentPosrednich = Math.Round(procentPosrednich, 2, MidpointRounding.AwayFromZero);
                kategoriaPosRyczaltemRazem.SetAttribute("val", addZero(procentPosrednich.ToString()).Replace(",", "."));
            }
            else
            {
                kategoriaPosRyczaltemRazem.SetAttribute("val", "0.00");
            }

            {
                // The project flags come from DaneProjektu. A fully transnational project takes
                // precedence over one with a transnational component.
                bool ProjektPonadnarodowy = _xmlDoc.SelectNodes("//Wniosek/DaneProjektu/ProjektPonadnarodowy[@val='T']").Count > 0;
                bool ProjektZKomponentemPonadnarodowym = _xmlDoc.SelectNodes("//Wniosek/DaneProjektu/ProjektZKomponentemPonadnarodowym[@val='T']").Count > 0;
                // Collects every val attribute under the transnational row in document order and
                // drops the first one, which is the row's label. The lists are then paired
                // position by position with the totals.
                XmlNodeList NationalDimensionCostVals = sbpNode.SelectNodes("(Kategoria[Kategoria/@val='Współpraca ponadnarodowa w Kosztach ogółem (4.1.4)']//@val)[position()>1]");
                XmlNodeList NationalDimensionCostValsNetto = sbpNode.SelectNodes("(Kategoria[Kategoria/@applyTo='Współpraca ponadnarodowa w Kosztach ogółem (4.1.4)']//@val)[position()>1]");

                XmlNodeList TotalsVals = sbpNode.SelectNodes("(Kategoria[Kategoria/@val='KOSZTY OGÓŁEM (4.1)']//@val)[position()>1]");
                // When several rows carry this label, only the first one supplies the component
                // values.
                XmlNodeList TotalsNationalDimensionVals = sbpNode.SelectNodes("(Kategoria[Kategoria/@val='Współpraca ponadnarodowa'][1]//@val)[position()>1]");
                int count = NationalDimensionCostVals.Count;
                if (ProjektPonadnarodowy)
                {
                    for (int i = 0; i < count; i++)
                    {
                        NationalDimensionCostVals[i].Value = TotalsVals[i].Value;
                    }
                }
                else if (ProjektZKomponentemPonadnarodowym)
                {
                    for (int i = 0; i < count; i++)
                    {
                        NationalDimensionCostVals[i].Value = TotalsNationalDimensionVals[i].Value;
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        NationalDimensionCostVals[i].Value = "0.00";
                    }
                }
                // The last position is left out, so its percentage counterpart is not written.
                // Each other position gets its value as a percentage of the total cost at the same
                // position.
                for (int i = 0; i < count; i++)
                {
                    if (i < count - 1)
                    {
                        double tmpDouble = 0;
                        double.TryParse(NationalDimensionCostVals[i].Value.Replace(".", ","), out tmpDouble);
                        double total = 0;
                        double.TryParse(TotalsVals[i].Value.Replace(".", ","), out total);
                        double descPerc;
                        // A zero total gives 0 instead of a division by zero. For example, 500 of
                        // 10000 gives 5.
                        descPerc = total == 0 ? 0 : tmpDouble / total;
                        descPerc *= 100;
                        descPerc = Math.Round(descPerc, 2, MidpointRounding.AwayFromZero);
                        NationalDimensionCostValsNetto[i].Value = descPerc.ToString().Replace(",", ".");
                    }
                }
                // The flag passed in is whether total costs reach 2,000,000. double.Parse throws
                // if that Razem does not hold a number.
                SprawdzTabeleSytuacjeRyzyka(_xmlDoc, double.Parse(_xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='KOSZTY OGÓŁEM (4.1)']/Razem").Attributes["val"].Value.Replace(".", ",")) >= 2000000);
                // Runs last, after every sum and percentage in the budget has been rewritten.
                SynchroWithDetailedBudget(_xmlDoc);
            }
        }
    }
}
