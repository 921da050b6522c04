/*
 * Recalculates the detailed project budget stored in the application's XML document and exposes
 * four client-callable KSI actions. The budget pass works in a fixed order. It computes task
 * amounts, rolls them up into stages, takes direct costs from the stages, adds indirect costs into
 * yearly and overall totals, splits spending into public aid, other aid and cross-financing, and
 * then derives percentage rows. Several arrays carry running figures between those steps, with one
 * extra slot for the all-years total. The KSI methods set two flags on the session generator's
 * document and then trigger its save, PDF or check action.
 */
using System;
using System.Xml;
using GWA.Engine;

namespace GWA.Defs
{
    public partial class EngineMethods32 : GWA.Engine.EngineMethodsBaseClass
    {

        #region Budzet

        // Budzet szczegolowy
        public override void przeliczanieSzczegolowyBudzet(XmlDocClass _xmlDoc)
        {
            // Rewrites every computed value in the SzczegolowyBudzetProjektu section in place.
            // Later steps parse strings written by earlier steps, so the steps cannot be
            // reordered. Numbers are stored with "." and are switched to "," before each TryParse.
            // Results are written back with "." and mostly padded by addZero. When it finishes, it
            // hands the updated document to the version's SynchroWithDetailedBudget.
            XmlDocClass xmlDoc = _xmlDoc;
            // Most summary rows are found by their visible label in Kategoria/@val, so these XPath
            // strings must match the document's labels exactly. A row that is not found stays null
            // and throws at its first use below.
            XmlElement szczegolowyBudzet = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu");
            XmlElement kosztyOgolem = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY OGÓŁEM (4.1)']");
            XmlElement kosztyBezposrednie = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY BEZPOŚREDNIE (4.1.1)']");
            XmlElement kosztyPosrednie = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY POŚREDNIE (4.1.2)']");
            XmlElement kosztyPosrednieProcent = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='koszty pośrednie jako % kosztów bezpośrednich']");
            XmlElement kosztyWTymObjetePomocaPubliczna = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='w tym objęte pomocą publiczną']");
            XmlElement crossFinancing = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='Cross-financing w Kosztach ogółem (4.1.3)']");
            // The cross-financing percentage row is the only one selected by csvType (7) rather
            // than by its label.
            XmlElement zadaniaRazem = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[@csvType='7']");
            XmlElement wydatkiObjetePomocaPubliczna = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='Wydatki objęte pomocą publiczną']");
            XmlElement wydatkiObjetePomocaPozostala = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='Wydatki objęte pomocą pozostałą']");
            XmlElement wklad = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='Wkład prywatny']");

            // The number of years comes from the total-costs row. Every other row is then indexed
            // by position from 0 to lata-1, so each must have at least that many Rok nodes in the
            // same order.
            int lata = kosztyOgolem.SelectNodes("Rok").Count;
            // Each array has lata+1 slots. Slots 0..lata-1 hold per-year sums, and slot lata holds
            // the sum over all years.
            double[] ppubliczna = new double[lata + 1];
            double[] cpubliczna = new double[lata + 1];
            double[] cfin = new double[lata + 1];

            // Rows with csvType 2 are tasks. This list is walked twice: here to fill Lacznie and
            // Razem, and later to split amounts by aid type.
            XmlNodeList zadania = szczegolowyBudzet.SelectNodes("Kategoria[@csvType='2']");
            foreach (XmlNode zadanie in zadania)
            {
                XmlNodeList lataZad = zadanie.SelectNodes("Rok");

                String cfinVal = ((XmlElement)zadanie.SelectSingleNode("CrossFinancing")).GetAttribute("val");
                String ppubVal = ((XmlElement)zadanie.SelectSingleNode("PomocPubliczna")).GetAttribute("val");

                double zadSum = 0;

                foreach (XmlNode zadanieLata in lataZad)
                {
                    XmlElement zadanieRok = (XmlElement)zadanieLata;

                    double zadIlosc = 0;
                    double zadCena = 0;
                    double zadLacznie = 0;

                    // A quantity or price that does not parse after cutDecimalText counts as 0, so
                    // that year's amount becomes 0.
                    if (!double.TryParse(cutDecimalText(((XmlElement)zadanieRok.SelectSingleNode("Ilosc")).GetAttribute("val").Replace(".", ",")), out zadIlosc)) zadIlosc = 0;
                    // A parsable unit price is also written back in its trimmed, dot-separated
                    // form.
                    if (!double.TryParse(cutDecimalText(((XmlElement)zadanieRok.SelectSingleNode("CenaJednostkowa")).GetAttribute("val").Replace(".", ",")), out zadCena)) zadCena = 0; else ((XmlElement)zadanieRok.SelectSingleNode("CenaJednostkowa")).SetAttribute("val", cutDecimalText(((XmlElement)zadanieRok.SelectSingleNode("CenaJednostkowa")).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                    zadLacznie = zadIlosc * zadCena;
                    // The result is rounded to cents, with halves rounded away from zero. For
                    // example, 0.5 × 0.25 = 0.125 is stored as 0.13.
                    zadLacznie = Math.Round(zadLacznie, 2, MidpointRounding.AwayFromZero);

                    // The task's Razem is the sum of the already-rounded yearly amounts, so it
                    // always matches the written Lacznie values.
                    zadSum += zadLacznie;

                    ((XmlElement)zadanieRok.SelectSingleNode("Lacznie")).SetAttribute("val", addZero(zadLacznie.ToString()).Replace(",", "."));
                }

                // Razem
                XmlElement zadanieSum = (XmlElement)zadanie.SelectSingleNode("Razem");
                zadanieSum.SetAttribute("val", addZero(zadSum.ToString()).Replace(",", "."));
            }

            // Etapy
            XmlNodeList katEtapy = szczegolowyBudzet.SelectNodes("Kategoria[Kategoria/@desc='Zadanie']");
            // Accumulates all stages year by year. Its values become the direct-costs row below.
            double[] etapyRokSumall = new double[lata];
            foreach (XmlNode etap in katEtapy)
            {
                string guid = ((XmlElement)etap).GetAttribute("guid");
                // A stage with an empty guid is skipped. Its Suma and Razem are left as they were,
                // and its tasks add nothing to the direct costs.
                if (!String.IsNullOrEmpty(guid))
                {
                    double[] etapyRokSum = new double[lata];
                    double etapySum = 0;
                    // The guid is placed into the XPath text as-is inside single quotes.
                    XmlNodeList zadaniaEtapu = szczegolowyBudzet.SelectNodes("Kategoria[@guid='" + guid + "' and @csvType='2']");
                    foreach (XmlNode zadanie in zadaniaEtapu)
                    {
                        XmlNodeList lataZad = zadanie.SelectNodes("Rok");
                        for (int i = 0; i < lata; i++)
                        {
                            double zadanieSum = 0;
                            // Reads the Lacznie values written by the first loop. A value that
                            // cannot be parsed adds nothing to that year.
                            if (double.TryParse(cutDecimalText(((XmlElement)lataZad[i].SelectSingleNode("Lacznie")).GetAttribute("val").Replace(".", ",")), out zadanieSum))
                                etapyRokSum[i] += zadanieSum; else zadanieSum = 0;
                        }

                        double zadaniaSum = 0;
                        XmlElement etapyLata = (XmlElement)zadanie.SelectSingleNode("Razem");
                        // The stage total sums each task's Razem rather than the stage's own
                        // yearly sums. Both come from the same rounded amounts.
                        if (double.TryParse(cutDecimalText(etapyLata.GetAttribute("val").Replace(".", ",")), out zadaniaSum))
                            etapySum += zadaniaSum; else zadaniaSum = 0;
                    }

                    XmlNodeList etapLatas = etap.SelectNodes("Rok");
                    XmlElement etapSum = (XmlElement)etap.SelectSingleNode("Razem");
                    for (int i = 0; i < lata; i++)
                    {
                        // After this loop, etapyRokSumall[i] holds year i's total over all stages
                        // that have a guid.
                        etapyRokSumall[i] += etapyRokSum[i];
                        ((XmlElement)etapLatas[i].SelectSingleNode("Suma")).SetAttribute("val", addZero(etapyRokSum[i].ToString()).Replace(",", "."));
                    }
                    etapSum.SetAttribute("val", addZero(etapySum.ToString()).Replace(",", "."));
                }
            }

            XmlNodeList kosztyOgolemList = kosztyOgolem.SelectNodes("Rok");
            XmlNodeList kosztyBezposredniaLista = kosztyBezposrednie.SelectNodes("Rok");
            XmlNodeList kosztyPosredniaLista = kosztyPosrednie.SelectNodes("Rok");
            XmlNodeList kosztyPomocaPubliczna = kosztyWTymObjetePomocaPubliczna.SelectNodes("Rok");
            XmlNodeList crossFinancingLista = crossFinancing.SelectNodes("Rok");

            XmlElement kosztyOgolemSuma = (XmlElement)kosztyOgolem.SelectSingleNode("Razem");
            XmlElement kosztyBezposredniaSuma = (XmlElement)kosztyBezposrednie.SelectSingleNode("Razem");
            XmlElement kosztyPosredniaSuma = (XmlElement)kosztyPosrednie.SelectSingleNode("Razem");
            XmlElement kosztyPomocaPublicznaSuma = (XmlElement)kosztyWTymObjetePomocaPubliczna.SelectSingleNode("Razem");
            // If the public-aid row has no Razem child, one is created with val 0.00, edit 1 and
            // an empty Pozycja, so the sum below always has a target.
            if (kosztyPomocaPublicznaSuma == null)
            {
                XmlNode newElement = xmlDoc.CreateElement("Razem");

                XmlAttribute newAttribute = xmlDoc.CreateAttribute("val");
                newAttribute.Value = "0.00";
                newElement.Attributes.Append(newAttribute);

                newAttribute = xmlDoc.CreateAttribute("edit");
                newAttribute.Value = "1";
                newElement.Attributes.Append(newAttribute);

                newAttribute = xmlDoc.CreateAttribute("Pozycja");
                newAttribute.Value = "";
                newElement.Attributes.Append(newAttribute);

                kosztyWTymObjetePomocaPubliczna.AppendChild(newElement);
                kosztyPomocaPublicznaSuma = (XmlElement)kosztyWTymObjetePomocaPubliczna.SelectSingleNode("Razem");
            }
            double ppSum = 0;
            // XPath sum() adds the year values of the public-aid row. If its text result does not
            // parse, ppSum stays 0.
            double.TryParse(kosztyWTymObjetePomocaPubliczna.CreateNavigator().Evaluate("sum(Rok/Suma/@val)").ToString(), out ppSum);
            kosztyPomocaPublicznaSuma.SetAttribute("val", addZero(ppSum.ToString()).Replace(",", "."));

            // The direct-costs row is overwritten with the stage totals, so any value typed into
            // it is replaced.
            for (int i = 0; i < lata; i++)
            {
                ((XmlElement)kosztyBezposredniaLista[i].SelectSingleNode("Suma")).SetAttribute("val", addZero(etapyRokSumall[i].ToString()).Replace(",", "."));
            }

            double km_all = 0;
            double kp_all = 0;
            // A val of "T" in ZaliczycDoPomocyPublicznej turns on the split of indirect costs
            // between public and other aid.
            bool jestStruktura = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/ZaliczycDoPomocyPublicznej").Attributes["val"].Value.Equals("T");

            // For each year, total costs are direct plus indirect. Despite its name, km_all
            // collects only direct costs; kp_all collects indirect costs.
            for (int i = 0; i < lata; i++)
            {
                double km_rok = 0;
                double kp_rok = 0;
                double kp_rok_suma = 0;
                double kp_rok_suma_kkp = 0;

                // When the direct-costs value does not parse, its trimmed text is written back and
                // the year gets no direct share in the total.
                if (double.TryParse(cutDecimalText(((XmlElement)kosztyBezposredniaLista[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out kp_rok_suma))
                {
                    km_rok += kp_rok_suma;
                    km_all += kp_rok_suma;
                }
                else ((XmlElement)kosztyBezposredniaLista[i].SelectSingleNode("Suma")).SetAttribute("val", cutDecimalText(((XmlElement)kosztyBezposredniaLista[i].SelectSingleNode("Suma")).GetAttribute("val")).Replace(",", "."));

                if (double.TryParse(cutDecimalText(((XmlElement)kosztyPosredniaLista[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out kp_rok))
                {
                    km_rok += kp_rok;

                    kp_all += kp_rok;

                    // Without the split, all of the year's indirect costs count as other aid. With
                    // it, the public-aid row's value goes to public aid and the rest to other aid.
                    // For example, 1000 indirect with 300 public gives 300 and 700. If that value
                    // does not parse, the year's indirect costs go to neither.
                    if (!jestStruktura)
                    {
                        cpubliczna[i] += kp_rok;
                        cpubliczna[lata] += kp_rok;
                    }
                    else
                    if (double.TryParse(cutDecimalText(((XmlElement)kosztyPomocaPubliczna[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out kp_rok_suma_kkp))
                    {
                        ppubliczna[i] += kp_rok_suma_kkp;
                        ppubliczna[lata] += kp_rok_suma_kkp;
                        cpubliczna[i] += kp_rok - kp_rok_suma_kkp;
                        cpubliczna[lata] += kp_rok - kp_rok_suma_kkp;
                    }
                }
                else
                    ((XmlElement)kosztyPosredniaLista[i].SelectSingleNode("Suma")).SetAttribute("val", cutDecimalText(((XmlElement)kosztyPosredniaLista[i].SelectSingleNode("Suma")).GetAttribute("val")).Replace(",", "."));

                ((XmlElement)kosztyOgolemList[i].SelectSingleNode("Suma")).SetAttribute("val", addZero(km_rok.ToString()).Replace(",", "."));
            }

            kosztyBezposredniaSuma.SetAttribute("val", addZero(km_all.ToString()).Replace(",", "."));
            kosztyPosredniaSuma.SetAttribute("val", addZero(kp_all.ToString()).Replace(",", "."));

            // The grand total is taken by parsing the Razem strings just written. This keeps it
            // equal to what is stored, cents included.
            double kosztyCalosc = 0;
            {
                double km_all2 = 0;
                double kp_all2 = 0;

                if (double.TryParse(kosztyBezposredniaSuma.GetAttribute("val").Replace(".", ","), out km_all2)) kosztyCalosc += km_all2;
                if (double.TryParse(kosztyPosredniaSuma.GetAttribute("val").Replace(".", ","), out kp_all2)) kosztyCalosc += kp_all2;
                kosztyOgolemSuma.SetAttribute("val", addZero(kosztyCalosc.ToString()).Replace(",", "."));

                XmlNodeList kosztyPosrednieProcentLista = kosztyPosrednieProcent.SelectNodes("Rok");
                XmlElement kosztyPosrednieProcentSuma = (XmlElement)kosztyPosrednieProcent.SelectSingleNode("Razem");

                // Podzial zadan na pomoc publiczna, pozostala i cross-financing
                foreach (XmlNode zadanie in zadania)
                {
                    XmlNodeList lataZad = zadanie.SelectNodes("Rok");
                    String cfinVal = ((XmlElement)zadanie.SelectSingleNode("CrossFinancing")).GetAttribute("val");
                    String ppubVal = ((XmlElement)zadanie.SelectSingleNode("PomocPubliczna")).GetAttribute("val");

                    for (int i = 0; i < lata; i++)
                    {
                        XmlElement zadanieRok = (XmlElement)lataZad[i];

                        double zadIlosc = 0;
                        double zadCena = 0;
                        double zadLacznie = 0;

                        if (!double.TryParse(cutDecimalText(((XmlElement)zadanieRok.SelectSingleNode("Ilosc")).GetAttribute("val").Replace(".", ",")), out zadIlosc)) zadIlosc = 0;
                        if (!double.TryParse(cutDecimalText(((XmlElement)zadanieRok.SelectSingleNode("CenaJednostkowa")).GetAttribute("val").Replace(".", ",")), out zadCena)) zadCena = 0;
                        zadLacznie = zadIlosc * zadCena;
                        zadLacznie = Math.Round(zadLacznie, 2, MidpointRounding.AwayFromZero);

                        if (ppubVal == "T")
                        {
                            ppubliczna[i] += zadLacznie;
                            ppubliczna[lata] += zadLacznie;
                        }
                        else
                        {
                            cpubliczna[i] += zadLacznie;
                            cpubliczna[lata] += zadLacznie;
                        }

                        if (cfinVal == "T")
                        {
                            cfin[i] += zadLacznie;
                            cfin[lata] += zadLacznie;
                        }
                    }
                }

                XmlElement crossFinancingSuma = (XmlElement)crossFinancing.SelectSingleNode("Razem");
                XmlElement pomocPublicznaSuma = (XmlElement)wydatkiObjetePomocaPubliczna.SelectSingleNode("Razem");
                XmlElement pomocPozostalaSuma = (XmlElement)wydatkiObjetePomocaPozostala.SelectSingleNode("Razem");
                XmlElement wkladSuma = (XmlElement)wklad.SelectSingleNode("Razem");
                XmlNodeList crossFinancingLata = crossFinancing.SelectNodes("Rok");
                XmlNodeList pomocPublicznaLata = wydatkiObjetePomocaPubliczna.SelectNodes("Rok");
                XmlNodeList pomocPozostalaLata = wydatkiObjetePomocaPozostala.SelectNodes("Rok");
                XmlNodeList wkladLata = wklad.SelectNodes("Rok");
                double wkladRazem = 0;

                for (int i = 0; i < lata; i++)
                {
                    ((XmlElement)crossFinancingLata[i].SelectSingleNode("Suma")).SetAttribute("val", cfin[i].ToString().Replace(",", "."));
                    ((XmlElement)pomocPublicznaLata[i].SelectSingleNode("Suma")).SetAttribute("val", ppubliczna[i].ToString().Replace(",", "."));
                    ((XmlElement)pomocPozostalaLata[i].SelectSingleNode("Suma")).SetAttribute("val", cpubliczna[i].ToString().Replace(",", "."));

                    double wkladRok = 0;
                    // The private-contribution row is not computed. Only its entered yearly values
                    // are added into its Razem, and values that do not parse are ignored.
                    if (double.TryParse(((XmlElement)wkladLata[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ","), out wkladRok))
                        wkladRazem += wkladRok;
                }
                crossFinancingSuma.SetAttribute("val", cfin[lata].ToString().Replace(",", "."));
                pomocPublicznaSuma.SetAttribute("val", ppubliczna[lata].ToString().Replace(",", "."));
                pomocPozostalaSuma.SetAttribute("val", cpubliczna[lata].ToString().Replace(",", "."));
                wkladSuma.SetAttribute("val", wkladRazem.ToString().Replace(",", "."));

                // This is the same cross-financing year list used above. It now holds the values
                // just written from cfin.
                XmlNodeList etapyKKPCalosc = crossFinancing.SelectNodes("Rok");
                XmlNodeList zadaniaRazemLata = zadaniaRazem.SelectNodes("Rok");
                XmlElement sumaKKP = (XmlElement)crossFinancing.SelectSingleNode("Razem");
                XmlElement zadaniaRazemSuma = (XmlElement)zadaniaRazem.SelectSingleNode("Razem");
                double kkp_razem = 0;
                double kkp_razem_proc = 0;
                for (int i = 0; i < lata; i++)
                {
                    double kp_rok = 0;
                    double kp_rok_kkp = 0;
                    // If a year's cross-financing value does not parse, that year's percentage is
                    // left unchanged and the year is left out of kkp_razem.
                    if (double.TryParse(cutDecimalText(((XmlElement)etapyKKPCalosc[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out kp_rok))
                    {
                        kkp_razem += kp_rok;
                        // A year with zero total costs gives 0. Example: 2000 cross-financing
                        // against 40000 total gives 5.00.
                        if (kosztyCalosc > 0)
                        {
                            double.TryParse(cutDecimalText(((XmlElement)kosztyOgolemList[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out kp_rok_kkp);
                            kkp_razem_proc = kp_rok_kkp > 0 ? kp_rok / kp_rok_kkp : 0;
                            kkp_razem_proc = kkp_razem_proc * 100.0; // 100%
                            kkp_razem_proc = Math.Round(kkp_razem_proc, 2, MidpointRounding.AwayFromZero);
                            ((XmlElement)zadaniaRazemLata[i].SelectSingleNode("Suma")).SetAttribute("val", addZero(kkp_razem_proc.ToString()).Replace(",", "."));
                        }
                        else
                        {
                            ((XmlElement)zadaniaRazemLata[i].SelectSingleNode("Suma")).SetAttribute("val", "0.00");
                        }
                        ((XmlElement)etapyKKPCalosc[i].SelectSingleNode("Suma")).SetAttribute("val", cutDecimalText(((XmlElement)etapyKKPCalosc[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                    }
                }
                sumaKKP.SetAttribute("val", addZero(kkp_razem.ToString()).Replace(",", "."));
                if (kosztyCalosc > 0)
                {
                    // The overall share divides total cross-financing by the grand total of costs.
                    // It is not an average of the yearly percentages.
                    kkp_razem_proc = kkp_razem / kosztyCalosc;
                    kkp_razem_proc = kkp_razem_proc * 100.0; // 100%
                    kkp_razem_proc = Math.Round(kkp_razem_proc, 2, MidpointRounding.AwayFromZero);
                    zadaniaRazemSuma.SetAttribute("val", addZero(kkp_razem_proc.ToString()).Replace(",", "."));
                }
                else
                {
                    zadaniaRazemSuma.SetAttribute("val", "0.00");
                }
                double cprocent = 0;
                double cprocent_suma = 0;
                double cprocent_zadania = 0;
                // Per-year indirect-cost rate is indirect / (direct − cross-financing) × 100,
                // rounded to cents. For example, 1500 / (12000 − 2000) gives 15.00. It is computed
                // only when LiczycProcentyKP is "T" and direct costs are above 0. Otherwise 0.00
                // is written.
                for (int i = 0; i < lata; i++)
                {
                    double zadRokSum = 0;
                    double zadRokSumKp2 = 0;
                    double zadRokSumKp2_cf = 0;

                    // Reads the cross-financing value written earlier in this method, so it
                    // reflects the task flags rather than any older stored value.
                    double.TryParse(crossFinancingLista[i].SelectSingleNode("Suma/@val").Value.Replace(".", ","), out zadRokSumKp2_cf);

                    // If indirect costs do not parse, the year's percentage is left unchanged.
                    if (double.TryParse(((XmlElement)kosztyPosredniaLista[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ","), out zadRokSumKp2))
                    {
                        if (double.TryParse(cutDecimalText(((XmlElement)kosztyBezposredniaLista[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out zadRokSum))
                        {
                            if (zadRokSum > 0 && ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//SzczegolowyBudzetProjektu/LiczycProcentyKP")).GetAttribute("val") == "T")
                            {
                                cprocent = zadRokSumKp2 / (zadRokSum - zadRokSumKp2_cf);
                                cprocent = cprocent * 100.0; // 100%
                                cprocent = Math.Round(cprocent, 2, MidpointRounding.AwayFromZero);
                                ((XmlElement)kosztyPosrednieProcentLista[i].SelectSingleNode("Suma")).SetAttribute("val", addZero(cprocent.ToString()).Replace(",", "."));
                                // Numerators and denominators are summed separately so the overall
                                // rate is weighted. For example, years of 1000/10000 and 500/2500
                                // give 1500/12500 = 12.00, not the 15.00 mean of 10 and 20.
                                cprocent_suma += zadRokSumKp2;
                                cprocent_zadania += zadRokSum - zadRokSumKp2_cf;
                            }
                            else
                            {
                                ((XmlElement)kosztyPosrednieProcentLista[i].SelectSingleNode("Suma")).SetAttribute("val", "0.00");
                            }
                            ((XmlElement)kosztyBezposredniaLista[i].SelectSingleNode("Suma")).SetAttribute("val", cutDecimalText(((XmlElement)kosztyBezposredniaLista[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                        }
                        else
                        {
                            ((XmlElement)kosztyPosrednieProcentLista[i].SelectSingleNode("Suma")).SetAttribute("val", "0.00");
                        }
                    }
                }

                // The overall rate uses the all-years direct-costs total for its gate, together
                // with the same LiczycProcentyKP flag.
                if (km_all > 0 && ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//SzczegolowyBudzetProjektu/LiczycProcentyKP")).GetAttribute("val") == "T")
                {
                    cprocent = cprocent_suma / cprocent_zadania;
                    cprocent = cprocent * 100.0; // 100%
                    cprocent = Math.Round(cprocent, 2, MidpointRounding.AwayFromZero);
                    kosztyPosrednieProcentSuma.SetAttribute("val", addZero(cprocent.ToString()).Replace(",", "."));
                }
                else
                {
                    kosztyPosrednieProcentSuma.SetAttribute("val", "0.00");
                }


                // The engine definition is picked by the document's application version. Its
                // SynchroWithDetailedBudget runs last, after every budget value above has been
                // written.
                GWA.Engine.EngineDefinition def = GWAApp.Instance.Generators[xmlDoc.WersjaWnioskuVal];
                def.Methods.SynchroWithDetailedBudget(xmlDoc);
            }
        }
        #endregion

        #region KSI
        
        /// <summary>
        /// Client-callable. It works on the document held by the session's generator page, setting
        /// addKSI on and onlyKSI off before saving XML through onZapiszXML.
        /// </summary>
        [GWA.Engine.ClientVisibleMethod]
        public void KSI_ZapiszWszystko(XmlDocClass xmlDoc)
        {
            Generator g = GWASession.GenerPage;
            g.xmlDoc.onlyKSI = false;
            g.xmlDoc.addKSI = true;
            g.onZapiszXML();
        }

        /// <summary>
        /// Client-callable. It sets both addKSI and onlyKSI on the session generator's document and
        /// then saves XML through onZapiszXML.
        /// </summary>
        [GWA.Engine.ClientVisibleMethod]
        public void KSI_ZapiszXML(XmlDocClass xmlDoc)
        {
            Generator g = GWASession.GenerPage;
            g.xmlDoc.addKSI = true;
            g.xmlDoc.onlyKSI = true;
            g.onZapiszXML();
        }

        /// <summary>
        /// Client-callable. It sets addKSI and onlyKSI on the session generator's document and then
        /// produces a PDF through onZapiszPDF.
        /// </summary>
        [GWA.Engine.ClientVisibleMethod]
        public void KSI_UtworzPDF(XmlDocClass xmlDoc)
        {
            Generator g = GWASession.GenerPage;
            g.xmlDoc.addKSI = true;
            g.xmlDoc.onlyKSI = true;
            g.onZapiszPDF();
        }

        /// <summary>
        /// Client-callable. It sets onlyKSI and addKSI on the session generator's document and then
        /// runs onSprawdz, with both flags in place before the call.
        /// </summary>
        [GWA.Engine.ClientVisibleMethod]
        public void KSI_Validate(XmlDocClass xmlDoc)
        {
            Generator g = GWASession.GenerPage;
            g.xmlDoc.onlyKSI = true;
            g.xmlDoc.addKSI = true;
            g.onSprawdz();
        }
        #endregion
    }
}
