/*
 * Recalculates the budget section of an application held as XML. Per-year values of several budget
 * categories are normalised and summed into each row's Ogolem total. Requested co-financing is
 * derived for each year as total costs minus own contribution, and cost per participant is derived
 * from total costs and a participant count. Numbers are parsed after swapping dots for commas and
 * are written back with dots. WyliczKosztyOgolem reads total costs from a recalculated detailed
 * budget, and SprawdzTabeleSytuacjeRyzyka adds or clears risk-table rows depending on project
 * flags and the chosen action.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using GWA.Engine;

namespace GWA.Defs
{
    public partial class EngineMethods64 : EngineMethods53
    {

        public override void przeliczeniaBudzetu(XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;
            // Each category row below is found by the exact text of its Kategoria/@val label, so a
            // label differing by one character (including the dash in 4.3) gives null, and the
            // first call made on that row throws.
            XmlElement budzet = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku");
            
            XmlElement kosztyOgolem = (XmlElement)budzet.SelectSingleNode("Kategoria[Kategoria/@val='4.1 Koszty ogółem (4.1.1 + 4.1.2)']");
            XmlElement wnioskowaneDofinansowanie = (XmlElement)budzet.SelectSingleNode("Kategoria[Kategoria/@val='4.3 Wnioskowane dofinansowanie (4.1 – 4.2)']");
            XmlElement wydatkiPosrednie = (XmlElement)budzet.SelectSingleNode("Kategoria[Kategoria/@val='4.1.1.2 w tym kwoty ryczałtowe']");
            XmlElement wkladWlasny = (XmlElement)budzet.SelectSingleNode("Kategoria[Kategoria/@val='4.2 Wkład własny']");
            XmlElement wkladNiepienezny = (XmlElement)budzet.SelectSingleNode("Kategoria[Kategoria/@val='4.2.1 w tym wkład niepieniężny']");
            XmlElement wkladPrywatny = (XmlElement)budzet.SelectSingleNode("Kategoria[Kategoria/@val='4.2.2 w tym wkład prywatny']");
            XmlElement kosztPersonelu = (XmlElement)budzet.SelectSingleNode("Kategoria[Kategoria/@val='w tym koszty personelu']");

            double inner = 0;
            // Sums own contribution: each Rok value that parses is rewritten in normalised form
            // with a dot and added to the total; a value that does not parse is left as it is and
            // counts as zero. The blocks below repeat this pattern for other rows.
            foreach (System.Xml.XmlNode y in wkladWlasny.SelectNodes("Rok"))
            {
                double rowsum = 0;
                if (Double.TryParse(cutDecimalText(((System.Xml.XmlElement)y).GetAttribute("val").Replace(".", ",")), out rowsum))
                {
                    ((System.Xml.XmlElement)y).SetAttribute("val", cutDecimalText(((System.Xml.XmlElement)y).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                    inner += rowsum;
                }
            }

            ((System.Xml.XmlElement)wkladWlasny.SelectSingleNode("Ogolem")).SetAttribute("val", inner.ToString().Replace(",", "."));

            {
                //Wyliczyć wartość wkładu niepieniężnego
                {
                    //Sumowanie kolumny "Ogółem"
                    double suma = 0;
                    // Same per-year summing; the total uses default double formatting, so years
                    // 1500.5 and 2000 store 3500.5.
                    foreach (System.Xml.XmlNode x in wkladNiepienezny.SelectNodes("Rok"))
                    {
                        double wrow = 0;
                        if (Double.TryParse(cutDecimalText(((System.Xml.XmlElement)x).GetAttribute("val").Replace(".", ",")), out wrow))
                        {
                            ((System.Xml.XmlElement)x).SetAttribute("val", cutDecimalText(((System.Xml.XmlElement)x).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                            suma += wrow;
                        }
                    }

                    ((System.Xml.XmlElement)wkladNiepienezny.SelectSingleNode("Ogolem")).SetAttribute("val", suma.ToString().Replace(",", "."));
                }
            }
            {
                //Wyliczyć wartość wkładu prywatnego
                {
                    //Sumowanie kolumny "Ogółem"
                    double suma = 0;
                    // Unlike the other totals, this one is formatted with the fixed-point "f"
                    // format, so a whole sum still carries decimal digits, e.g. 3500.00 rather
                    // than 3500.
                    foreach (System.Xml.XmlNode x in wkladPrywatny.SelectNodes("Rok"))
                    {
                        double wrow = 0;
                        if (Double.TryParse(cutDecimalText(((System.Xml.XmlElement)x).GetAttribute("val").Replace(".", ",")), out wrow))
                        {
                            ((System.Xml.XmlElement)x).SetAttribute("val", cutDecimalText(((System.Xml.XmlElement)x).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                            suma += wrow;
                        }
                    }

                    ((System.Xml.XmlElement)wkladPrywatny.SelectSingleNode("Ogolem")).SetAttribute("val", suma.ToString("f").Replace(",", "."));

                }
            }
            {
                //Ryczałty
                double suma = 0;
                foreach (System.Xml.XmlNode x in wydatkiPosrednie.SelectNodes("Rok"))
                {
                    double wrow = 0;
                    if (Double.TryParse(cutDecimalText(((System.Xml.XmlElement)x).GetAttribute("val").Replace(".", ",")), out wrow))
                    {
                        ((System.Xml.XmlElement)x).SetAttribute("val", cutDecimalText(((System.Xml.XmlElement)x).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                        suma += wrow;
                    }
                }

                ((System.Xml.XmlElement)wydatkiPosrednie.SelectSingleNode("Ogolem")).SetAttribute("val", suma.ToString().Replace(",", "."));
            }
            {
                //Koszty personalu
                double suma = 0;
                // Totals the personnel-cost row in the same way.
                foreach (System.Xml.XmlNode x in kosztPersonelu.SelectNodes("Rok"))
                {
                    double wrow = 0;
                    if (Double.TryParse(cutDecimalText(((System.Xml.XmlElement)x).GetAttribute("val").Replace(".", ",")), out wrow))
                    {
                        ((System.Xml.XmlElement)x).SetAttribute("val", cutDecimalText(((System.Xml.XmlElement)x).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                        suma += wrow;
                    }
                }

                ((System.Xml.XmlElement)kosztPersonelu.SelectSingleNode("Ogolem")).SetAttribute("val", suma.ToString().Replace(",", "."));
            }
            {
                //Wyliczenie wartości dofinansowania
                //Pętla przez wszystkie lata
                int latazamknieciaProjektu = kosztyOgolem.SelectNodes("Rok").Count;
                // The count of Rok entries under total costs sets the number of years. wkladWlasny
                // and wnioskowaneDofinansowanie must each have at least that many Rok children,
                // because indexing past the end of a node list returns null and the following cast
                // and call then throw.
                for (int i = 0; i < latazamknieciaProjektu; i++)
                {
                    //Dofinansowanie = Koszty ogółem - wkład
                    double wartoscKosztyOgolem = 0;
                    {
                        // Year i: co-financing = total costs minus own contribution, e.g. 1000 and
                        // 200 give 800. A cost that does not parse counts as 0, so the same year
                        // would give -200; a contribution that does not parse leaves the cost
                        // unchanged. SelectNodes is re-run for every access.
                        double _Trazem = 0;
                        if (Double.TryParse(cutDecimalText(((System.Xml.XmlElement)kosztyOgolem.SelectNodes("Rok")[i]).GetAttribute("val").Replace(".", ",")), out _Trazem))
                        {
                            ((System.Xml.XmlElement)kosztyOgolem.SelectNodes("Rok")[i]).SetAttribute("val", cutDecimalText(((System.Xml.XmlElement)kosztyOgolem.SelectNodes("Rok")[i]).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                            wartoscKosztyOgolem += _Trazem;
                        }
                        double _Wrazem = 0;
                        if (Double.TryParse(cutDecimalText(((System.Xml.XmlElement)wkladWlasny.SelectNodes("Rok")[i]).GetAttribute("val").Replace(".", ",")), out _Wrazem))
                        {
                            ((System.Xml.XmlElement)wkladWlasny.SelectNodes("Rok")[i]).SetAttribute("val", cutDecimalText(((System.Xml.XmlElement)wkladWlasny.SelectNodes("Rok")[i]).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                            wartoscKosztyOgolem -= _Wrazem;
                        }

                        ((System.Xml.XmlElement)wnioskowaneDofinansowanie.SelectNodes("Rok")[i]).SetAttribute("val", wartoscKosztyOgolem.ToString().Replace(",", "."));
                    }
                }

                // Sums the per-year co-financing values just written; unlike the loops above,
                // these are not passed through cutDecimalText.
                double finansowanie = 0;
                foreach (System.Xml.XmlNode x in wnioskowaneDofinansowanie.SelectNodes("Rok"))
                {
                    double rowtmp = 0;
                    if (Double.TryParse(((System.Xml.XmlElement)x).GetAttribute("val").Replace(".", ","), out rowtmp))
                    {
                        finansowanie += rowtmp;
                    }
                }

                ((System.Xml.XmlElement)wnioskowaneDofinansowanie.SelectSingleNode("Ogolem")).SetAttribute("val", finansowanie.ToString().Replace(",", "."));
            }
            {
                //Wyliczenie kosztu na uczestnika

                //Ilość uczestników
                double ilosc = 0;
                // The participant count comes from the project classification total; if it does
                // not parse, ilosc stays zero.
                if (!Double.TryParse(((System.Xml.XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/Ogolem/O")).GetAttribute("val").Replace(".", ","), out ilosc))
                {
                    ilosc = 0;
                }
                //Koszty ogółem
                double koszt = 0;
                // Reads the stored total of the 4.1 row. This method does not recompute that
                // total, so it uses whatever value the document already holds.
                if (!Double.TryParse(((System.Xml.XmlElement)kosztyOgolem.SelectSingleNode("Ogolem")).GetAttribute("val").Replace(".", ","), out koszt))
                {
                    koszt = 0;
                }
                //Koszt
                double wynik = 0;
                // Checking for a positive count avoids dividing by zero, e.g. 10000 over 40
                // participants stores 250, while zero participants stores 0.
                if (ilosc > 0)
                {
                    wynik = koszt / ilosc;
                }

                ((System.Xml.XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/BudzetProjektu/KosztNaUczestnika")).SetAttribute("val", cutDecimalText(wynik.ToString()).Replace(",", "."));
            }
        }

        public override void DodajZadania(XmlDocClass xmlDoc)
        {
            // Adding tasks is done entirely by synchronising with the detailed budget.
            SynchroWithDetailedBudget(xmlDoc);
        }

        /// <summary>
        /// Runs the detailed-budget recalculation on the object returned by Clone rather than on
        /// _xmlDoc, then returns the Razem value of the 'KOSZTY OGÓŁEM (4.1)' row from that clone.
        /// It throws if the row is missing or its value does not parse.
        /// </summary>
        [GWA.Engine.ClientVisibleMethod]
        public override double WyliczKosztyOgolem(XmlDocClass _xmlDoc)
        {
            XmlDocClass _xmlClone = _xmlDoc.Clone();
            przeliczanieSzczegolowyBudzet(_xmlClone);
            return double.Parse(_xmlClone.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='KOSZTY OGÓŁEM (4.1)']/Razem").Attributes["val"].Value.Replace(".", ","));
        }

        /// <summary>
        /// Validation returns the same figure as WyliczKosztyOgolem, with no further checks.
        /// </summary>
        [GWA.Engine.ClientVisibleMethod]
        public override double WalidacjaKosztyOgolem(XmlDocClass _xmlDoc)
        {
            return WyliczKosztyOgolem(_xmlDoc);
        }

        /// <summary>
        /// Keeps the risk table consistent with the project. When is2mln is true or the project is
        /// marked innovative ("T"), and the action is not one of three listed local-initiative
        /// actions, the table needs at least one row, so an empty table gets one Normal row through
        /// DodajCelRyzyka. In every other case, all non-template rows are removed.
        /// </summary>
        protected void SprawdzTabeleSytuacjeRyzyka(XmlDocClass xmlDoc, bool is2mln)
        {
            // In XPath the != test also leaves out CelSzczegolowy elements that have no rodzaj
            // attribute, so those rows are neither counted nor removed.
            XmlNodeList l = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy[@rodzaj!='Template']");

            // ProjektInnowacyjny and NumerINazwaDzialania must exist with a val attribute;
            // otherwise reading Attributes["val"].Value throws.
            string innovation = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/ProjektInnowacyjny").Attributes["val"].Value;
            XmlNode action = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/NumerINazwaDzialania");

            if ((is2mln || innovation == "T")
                && action.Attributes["val"].Value != "6.3. Inicjatywy lokalne na rzecz podnoszenia poziomu aktywności zawodowej na obszarach wiejskich"
                && action.Attributes["val"].Value != "7.3. Inicjatywy lokalne na rzecz aktywnej integracji"
                && action.Attributes["val"].Value != "9.5. Oddolne inicjatywy edukacyjne na obszarach wiejskich")
            {
                if (l.Count == 0)
                {
                    // The path selects the first Normal row, and 1 is passed as the count, so
                    // exactly one row is requested for an empty table.
                    GWASession.CurrentEngine.Methods.DodajCelRyzyka(
                        "Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy[@rodzaj='Normal']" + "[" + 1 + "]"
                        , 1, xmlDoc);
                }
            }
            else
            {
                // Removes the selected rows from the last to the first; template rows were never
                // selected, so they stay.
                for (int i = l.Count - 1; i >= 0; i--)
                {
                    l[i].ParentNode.RemoveChild(l[i]);
                }
            }

        }
    }
}
