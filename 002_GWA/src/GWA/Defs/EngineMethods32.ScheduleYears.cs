/*
 * Rebuilds the year grid of the project schedule under Wniosek/HarmonogramRealizacjiProjektu so
 * that it fits the start and end dates in Wniosek/DaneProjektu/OkresRealizacjiProjektu. Those
 * dates are compared with the range the document last held (LastDataOd/LastDataDo). When only the
 * end moved, the existing Rok, Okres and Beneficjent elements are trimmed or extended in place.
 * Otherwise each Etap is cut back to two Rok and later years are regenerated by cloning its first
 * Rok. The header stage, the second EtapHarmonogramu, gets year labels, period labels and colspan
 * values, while the other stages get their cells' val and break attributes reset.
 */
using System;
using System.Xml;
using System.Globalization;
namespace GWA.Defs
{
    public partial class EngineMethods32 : GWA.Engine.EngineMethodsBaseClass
    {

    /// <summary>
    /// Edits _xmlDoc in place and returns nothing. Control runs in stages. It parses both dates and
    /// measures the current and previous ranges in months. It resets the schedule from
    /// GWASession.CurrentEngine.EmptyXml when either range fits in twelve months. Then it takes
    /// exactly one of five paths: shrink, grow, short period, January start or later start. The
    /// grow path and the three regeneration paths end by setting break marks in the first stage.
    /// LastDataOd and LastDataDo are only read here and never assigned.
    /// </summary>
    protected virtual void wyliczanieLatHarmonogramu(XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;
            // Neither the period node nor its DataOd and DataDo children is null-checked. If any
            // of them is missing, the member calls below throw NullReferenceException before
            // anything in the document has been changed.
            XmlElement diagnozaProjektu = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/OkresRealizacjiProjektu");

            DateTime począteklataBudzetu;

            string dataOdString = ((XmlElement)diagnozaProjektu.SelectSingleNode("DataOd")).GetAttribute("val");
            // Two layouts are accepted, for example 2021-03-15 or 15.03.2021. The null provider
            // means the current culture is used. A val that matches neither layout fails the
            // parse, and the method returns before touching the schedule.
            bool dataOdIstniejeBool = (DateTime.TryParseExact(dataOdString, new string[] { "yyyy-MM-dd", "dd.MM.yyyy" }, null, System.Globalization.DateTimeStyles.None, out począteklataBudzetu));
            if (!dataOdIstniejeBool)
            {
                return;
            }
            DateTime końceklataBudzetu;
            // DataDo goes through the same two layouts. Only after both dates parse does the
            // method look at the previously stored range.
            string DataDoString = ((XmlElement)diagnozaProjektu.SelectSingleNode("DataDo")).GetAttribute("val");
            bool DataDoIstniejeBool = DateTime.TryParseExact(DataDoString, new string[] { "yyyy-MM-dd", "dd.MM.yyyy" }, null, System.Globalization.DateTimeStyles.None, out końceklataBudzetu);
            if (!DataDoIstniejeBool)
            {
                return;
            }
            // When the document carries no previous start, the current start is used instead. The
            // start-equality tests of the shrink and grow branches then pass trivially. Example:
            // LastDataOd null and DataOd 2021-03-01 give początekHarmonogramuLat = 2021-03-01.
            DateTime początekHarmonogramuLat = xmlDoc.LastDataOd.HasValue ? xmlDoc.LastDataOd.GetValueOrDefault() : począteklataBudzetu;

            // Likewise, a missing previous end becomes the current end. With equal end dates,
            // neither the shrink branch (budget end earlier) nor the grow branch (budget end
            // later) can run, so control reaches the regeneration code further down.
            DateTime koniecHarmonogramuLat = xmlDoc.LastDataDo.HasValue ? xmlDoc.LastDataDo.GetValueOrDefault() : końceklataBudzetu;


            //jeśli daty niewypełnione w OkresRealizacjiProjektu - wyjście
            if (począteklataBudzetu > końceklataBudzetu)
            {               
                // Nothing has been modified yet, so an inverted range leaves the schedule exactly
                // as it was.
                return;
            }
            // ileMiesiecy counts the calendar months of the current period and stays 0 when the
            // period spans more than twelve. ileMiesiecyOkrProjektuPowiennoscRozliczania is the
            // same count for the previous range, with -1 marking a longer span. Together they
            // choose between the reset, shrink, grow and regeneration paths below.
            int ileMiesiecy = 0;
            int ileMiesiecyOkrProjektuPowiennoscRozliczania = 0;

            int miesiacPocz = -1;
            // Only the month numbers 1–12 are kept. Later branches use them to decide how many
            // cells of the first and last year to remove and which month labels to write. The
            // initial -1 and 12 are overwritten straight away.
            miesiacPocz =  począteklataBudzetu.Month;
            int miesiacKon = 12;
            miesiacKon = końceklataBudzetu.Month;


            if (począteklataBudzetu > końceklataBudzetu)
            {               
                return;
            }
            //liczenie miesięcy Okres Realizacji Projektu (z diagnozy)
          
            if ((końceklataBudzetu.Year - począteklataBudzetu.Year) == 1)
            {
                int miesiacKoniec = końceklataBudzetu.Month;
                int miesiacpocz = począteklataBudzetu.Month;
                // For a period ending in the next calendar year, 13 minus the start month counts
                // the months left in the start year, including the start month itself. The end
                // month then adds the months of the end year. Example: October to March gives 3 +
                // 3 = 6. March to March of the next year gives 10 + 3 = 13, which fails the test
                // below, so ileMiesiecy stays 0 and the period is treated as long.
                int ileMiesiecy01 = 13 - miesiacpocz;
                int ileMiesiecy02 = ileMiesiecy01 + miesiacKoniec;

                if (ileMiesiecy02 < 13)
                    ileMiesiecy = ileMiesiecy02;
            }
            else if ((końceklataBudzetu.Year - począteklataBudzetu.Year) == 0)
            {
                // Same year: May to August gives 8 - 5 + 1 = 4. Only months are compared, so 31
                // May to 1 June still counts as two months. A gap of two or more years leaves
                // ileMiesiecy at 0.
                ileMiesiecy = (końceklataBudzetu.Month - począteklataBudzetu.Month) + 1;
            }


            // The subtraction cannot be negative here because an inverted range has already
            // returned, so building a DateTime from its ticks does not throw.
            TimeSpan różniceDatDzienMiesiącRok = końceklataBudzetu - począteklataBudzetu;
            DateTime różniceDatKonwertowanoNaDateTime = new DateTime(różniceDatDzienMiesiącRok.Ticks);
            int ileLatHarmonogram = różniceDatKonwertowanoNaDateTime.Year;
            // The final value is the number of calendar years the period touches: 2021-10 to
            // 2023-02 gives 2023 - 2021 + 1 = 3. The regeneration loops below run once per year.
            ileLatHarmonogram = końceklataBudzetu.Year - począteklataBudzetu.Year;
            ileLatHarmonogram++;

            //liczenie miesięcy Okresu do rozliczenia (z harmonogramu w HarmonogramRealizacjiProjektu)
            if (koniecHarmonogramuLat.Year - początekHarmonogramuLat.Year == 1)
            {
                int miesiacKoniec = koniecHarmonogramuLat.Month;
                int miesiacpocz = początekHarmonogramuLat.Month;
                int ileMiesiecy01 = 13 - miesiacpocz;
                int ileMiesiecy02 = ileMiesiecy01 + miesiacKoniec;

                // The previous range uses the same arithmetic as the current one. A span of
                // thirteen or more months, however, is stored as -1 instead of being left at 0.
                // Example: a previous range of 2020-11 to 2021-02 gives 2 + 2 = 4.
                if (ileMiesiecy02 < 13)
                    ileMiesiecyOkrProjektuPowiennoscRozliczania = ileMiesiecy02;
                else
                    ileMiesiecyOkrProjektuPowiennoscRozliczania = -1;


            }
            else if (koniecHarmonogramuLat.Year - początekHarmonogramuLat.Year == 0)
            {
                // For a previous range within one year, a stored end month earlier than the stored
                // start month yields 0 or a negative count. Such a count is neither -1 nor in
                // 1–12, so neither reset below fires for it.
                ileMiesiecyOkrProjektuPowiennoscRozliczania = (koniecHarmonogramuLat.Month - początekHarmonogramuLat.Month) + 1;
            }
            else
            {
                // A previous range whose end year lies two or more years after its start year, or
                // before it, is also marked -1.
                ileMiesiecyOkrProjektuPowiennoscRozliczania = -1;
            }

            // A previous range of at most twelve months sets the schedule dates equal to the
            // current ones. The shrink and grow branches below are then skipped, and the schedule
            // is rebuilt from the template and regenerated instead.
            if (ileMiesiecyOkrProjektuPowiennoscRozliczania > 0 && ileMiesiecyOkrProjektuPowiennoscRozliczania < 13)
            {
                początekHarmonogramuLat = począteklataBudzetu;
                koniecHarmonogramuLat = końceklataBudzetu;
            }

            // The same effect applies when the current period is short and the previous one was
            // longer than twelve months. Only -1 counts as longer here, so a 0 from the same-year
            // case above does not trigger it.
            if (ileMiesiecy > 0 && ileMiesiecy < 13 && ileMiesiecyOkrProjektuPowiennoscRozliczania == -1)
            {
                początekHarmonogramuLat = począteklataBudzetu;
                koniecHarmonogramuLat = końceklataBudzetu;
            }


            // liczenie miesiecy Okres Realizacji Projektu (bez lat)
            if (ileMiesiecy > 0 && ileMiesiecy < 13)
            {
                //odtworzenie harmonogramu podstawowego   
                XmlDocument xmlDoc_On = new XmlDocClass(GWASession.CurrentEngine.EmptyXml);

                // Reset: the existing HarmonogramRealizacjiProjektu is discarded together with
                // everything entered in it. A new element is then filled with the inner XML of the
                // same node from the engine's empty template. Both the document and the template
                // must contain Wniosek/HarmonogramRealizacjiProjektu for these calls to work.
                XmlNode HarmonogramRealizacjiProjektuOff = xmlDoc.DocumentElement.SelectSingleNode("Wniosek").SelectSingleNode("HarmonogramRealizacjiProjektu");
                xmlDoc.DocumentElement.SelectSingleNode("Wniosek").RemoveChild(HarmonogramRealizacjiProjektuOff);
                XmlElement newelemHarmonogramRealizacjiProjektu = xmlDoc.CreateElement("HarmonogramRealizacjiProjektu");
                // AppendChild places the new element after all other children of Wniosek, so the
                // schedule moves to the end of that element wherever it stood before.
                xmlDoc.DocumentElement.SelectSingleNode("Wniosek").AppendChild(newelemHarmonogramRealizacjiProjektu);
                // Setting InnerXml parses the template's markup into new nodes owned by xmlDoc.
                // This way no node from the template document is inserted directly.
                newelemHarmonogramRealizacjiProjektu.InnerXml = xmlDoc_On.DocumentElement.SelectSingleNode("Wniosek").SelectSingleNode("HarmonogramRealizacjiProjektu").InnerXml;

                // Any exception from the queries or from DodajZadanie is caught and ignored, so
                // the reset stands even if adding stages stops part-way.
                try
                {
                    // Counts stages after the second EtapHarmonogramu, taking only the first Etap
                    // of each, so every such stage is counted once.
                    XmlNodeList EtapyHarmonogramu = xmlDoc.DocumentElement.SelectNodes("//Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[position()>2]/Etap[position()=1]");

                    // Budget tasks are the Kategoria elements under SzczegolowyBudzetProjektu that
                    // have a child Kategoria with desc 'Zadanie', skipping the first two Kategoria
                    // siblings by position.
                    XmlNodeList zadania = xmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@desc='Zadanie' and position()>2]");

                    int ileetapow = EtapyHarmonogramu.Count;
                    int ileZadanBudzetu = zadania.Count;
                    if (ileZadanBudzetu > 1)
                    {
                        if (ileZadanBudzetu != ileetapow)
                        {
                            // With at least two tasks and a count that differs from the stage
                            // count, DodajZadanie is called tasks - 1 times, not tasks minus
                            // stages. Example: 4 tasks and 1 stage after the reset give three
                            // calls, each passed the EtapHarmonogramu path and 1.
                            for (int n = 0; n < ileZadanBudzetu-1 ; n++)
                            {
                                GWASession.CurrentEngine.Methods.DodajZadanie("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu", 1, xmlDoc);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // liczenie miesiecy Okresu Diagnozy Projektu (bez lat)
            if (ileMiesiecyOkrProjektuPowiennoscRozliczania > 0 && ileMiesiecyOkrProjektuPowiennoscRozliczania < 13)
            {
                //odtworzenie harmonogramu podstawowego   
               
                XmlDocument xmlDoc_On = new XmlDocClass(GWASession.CurrentEngine.EmptyXml);

                // The same reset runs when the previous range was short. If the current range is
                // short as well, both blocks run in turn. This second one throws away the stages
                // the first one added and adds them again from the same counts.
                XmlNode HarmonogramRealizacjiProjektuOff = xmlDoc.DocumentElement.SelectSingleNode("Wniosek").SelectSingleNode("HarmonogramRealizacjiProjektu");
                xmlDoc.DocumentElement.SelectSingleNode("Wniosek").RemoveChild(HarmonogramRealizacjiProjektuOff);
                XmlElement newelemHarmonogramRealizacjiProjektu = xmlDoc.CreateElement("HarmonogramRealizacjiProjektu");
                xmlDoc.DocumentElement.SelectSingleNode("Wniosek").AppendChild(newelemHarmonogramRealizacjiProjektu);
                newelemHarmonogramRealizacjiProjektu.InnerXml = xmlDoc_On.DocumentElement.SelectSingleNode("Wniosek").SelectSingleNode("HarmonogramRealizacjiProjektu").InnerXml;

                try
                {
                    XmlNodeList EtapyHarmonogramu = xmlDoc.DocumentElement.SelectNodes("//Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[position()>2]/Etap[position()=1]");

                    XmlNodeList zadania = xmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@desc='Zadanie' and position()>2]");

                    int ileetapow = EtapyHarmonogramu.Count;
                    int ileZadanBudzetu = zadania.Count;
                    if (ileZadanBudzetu > 1)
                    {
                        if (ileZadanBudzetu != ileetapow)
                        {
                            for (int n = 0; n < ileZadanBudzetu-1 ; n++)
                            {
                                GWASession.CurrentEngine.Methods.DodajZadanie("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu", 1, xmlDoc);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Captured once, after any reset. The shrink loop walks these stages, and the first
            // entry is the stage whose cells get break "1" at the end of the grow and regeneration
            // paths.
            XmlNodeList ListaEtapowHarm = xmlDoc.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");

            //zmniejszanie liczby lat
            if (począteklataBudzetu == początekHarmonogramuLat && końceklataBudzetu < koniecHarmonogramuLat)
            {
                // Shrink path: the start is unchanged and the end moved earlier. The number of
                // trailing Rok to drop from each Etap is the difference in end years. Example: a
                // previous end of 2024-06 and a new end of 2023-05 give 1. Within the same year it
                // is 0, and only cells of the last year are removed.
                int ileLatZmniejszyćHarmonogram = koniecHarmonogramuLat.Year - końceklataBudzetu.Year;

                int maxLat = 0;
                foreach (XmlNode etaphm in ListaEtapowHarm)
                {
                    XmlNodeList Etapy = etaphm.SelectNodes("Etap");
                    // maxLat counts stages. In the header stage (maxLat == 1) the first Etap is
                    // left out, so its Rok elements are not shortened.
                    if (maxLat == 1)
                    {
                        Etapy = etaphm.SelectNodes("Etap[position()!=1]");
                    }

                    // colspanwart ends up as the number of cells left in the last Rok of the last
                    // Etap processed in this stage. That value is what the header Rok receives
                    // below.
                    int colspanwart = 1;
                    foreach (XmlNode Etapn in Etapy)
                    {
                        //zmniejszanie pozycji "lata" o ilość mniej  (np. koniec Hormonogramu 2008 a dla Budzetu 2009-2010+1)

                        XmlNodeList ListaLat = Etapn.SelectNodes("Rok");
                        int iloscLat = ListaLat.Count;
                        if (iloscLat > 0)
                        {
                            // Removes the last ileLatZmniejszyćHarmonogram Rok. With 4 Rok and 1
                            // to drop, u runs from 4 down to 4 only and removes index 3. The list
                            // is taken before removing, so ListaLat[u - 1] still addresses the
                            // original positions while children are detached.
                            for (int u = iloscLat; u > iloscLat - ileLatZmniejszyćHarmonogram; u--)
                            {
                                Etapn.RemoveChild(ListaLat[u - 1]);
                            }
                        }


                        //zmniejszanie pozycji miesięcy - kwartał (np. koniec Hormonogramu 2008 a dla Budzetu 2009-2010+1)
                        XmlNodeList OkresyMiesięczne = Etapn.SelectNodes("Rok");


                        // The list is taken again after the removals, so its last entry is the new
                        // final year, whose cells are trimmed next.
                        XmlElement ostatniRok = (XmlElement)OkresyMiesięczne[OkresyMiesięczne.Count - 1];

                        XmlNodeList EtapMiesiące = ostatniRok.SelectNodes("Okres");

                        // Only a last year that has Okres cells is trimmed; otherwise colspanwart
                        // keeps whatever value it had.
                        if (EtapMiesiące.Count > 0)
                        {
                            int ileokreslow = 0;
                            // ileokreslow is the old end's quarter number when both ends fall in
                            // the same year, and 4 otherwise. ileokreslow minus the new end's
                            // quarter number is how many trailing Okres are removed. Example:
                            // GetQuarterNumberByDate gives 4 for the old end and 2 for the new one
                            // in the same year, so two Okres go. With different years and a new
                            // end in quarter 1, three go.
                            if (koniecHarmonogramuLat.Year == końceklataBudzetu.Year)
                                ileokreslow = GetQuarterNumberByDate(koniecHarmonogramuLat);
                            else
                                ileokreslow = 4;

                            int numerNowegoOkresuKoniaca = GetQuarterNumberByDate(końceklataBudzetu);

                            for (int i = ileokreslow - numerNowegoOkresuKoniaca; i > 0; i--)
                            {
                                int liczbaOkresow = ostatniRok.SelectNodes("Okres").Count;
                                if (liczbaOkresow > 0)
                                {
                                    // The count is read afresh on every pass, while the index goes
                                    // into the list taken before the loop. Each pass therefore
                                    // removes the element one position before the one removed
                                    // last.
                                    XmlNode og2 = EtapMiesiące[liczbaOkresow - 1];
                                    ostatniRok.RemoveChild(og2);
                                }
                            }

                            colspanwart = ostatniRok.SelectNodes("Okres").Count;
                        }
                        XmlNodeList BenefMiesiące = ostatniRok.SelectNodes("Beneficjent");

                        // Beneficjent cells of the last year are cut by the same number as the
                        // Okres cells. When both kinds exist, colspanwart ends up as the
                        // Beneficjent count.
                        if (BenefMiesiące.Count > 0)
                        {
                            int ileokreslow = 0;
                            if (koniecHarmonogramuLat.Year == końceklataBudzetu.Year)
                                ileokreslow = GetQuarterNumberByDate(koniecHarmonogramuLat);
                            else
                                ileokreslow = 4;

                            int numerNowegoOkresuKoniaca = GetQuarterNumberByDate(końceklataBudzetu);

                            for (int i = ileokreslow - numerNowegoOkresuKoniaca; i > 0; i--)
                            {
                                int liczbaOkresow = ostatniRok.SelectNodes("Beneficjent").Count;
                                if (liczbaOkresow > 0)
                                {
                                    XmlNode og2 = BenefMiesiące[liczbaOkresow - 1];
                                    ostatniRok.RemoveChild(og2);
                                }
                            }

                            colspanwart = ostatniRok.SelectNodes("Beneficjent").Count;
                        }

                    }
                    // After the header stage's Etap have been cut, the last Rok of its second Etap
                    // gets colspan equal to colspanwart. For example, two cells left give
                    // colspan="2". The header stage needs at least two Etap here.
                    if (maxLat == 1)
                    {
                        XmlNodeList XListaEtapHarm = etaphm.SelectNodes("Etap");

                        XmlElement ostatniRokx = (XmlElement)XListaEtapHarm[1].SelectNodes("Rok")[XListaEtapHarm[1].SelectNodes("Rok").Count - 1];

                        ostatniRokx.SetAttribute("colspan", colspanwart.ToString());
                    }
                    maxLat++;

                }
                // The shrink path ends here. Unlike the grow and regeneration paths, it does not
                // set break marks in the first stage.
                return;
            }

            //zwiekszanie liczby lat
            if (począteklataBudzetu == początekHarmonogramuLat && końceklataBudzetu > koniecHarmonogramuLat)
            {
                // Grow path: the start is unchanged and the end moved later.
                // ileLatZwiekszycHarmonogram is the number of new Rok per Etap. Example: a
                // previous end of 2022-08 and a new end of 2024-02 give 2. When only the quarter
                // moved within the same year it is 0, and just the last year's cells are rebuilt
                // below.
                int ileLatZwiekszycHarmonogram = końceklataBudzetu.Year - koniecHarmonogramuLat.Year;

                // Completing the old last year and refreshing its header happen only when whole
                // years are added.
                if (ileLatZwiekszycHarmonogram > 0)
                {
                    XmlNodeList etapyharm = xmlDoc.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");
                    foreach (XmlNode etap in etapyharm)
                    {
                        XmlNodeList Etapy = etap.SelectNodes("Etap");
                        foreach (XmlNode Etapn in Etapy)
                        {
                            XmlNodeList ListaLat = Etapn.SelectNodes("Rok");
                            // The last Rok of every Etap, in every stage including the header, is
                            // the year that was final before this change.
                            XmlElement ostatniRok = (XmlElement)ListaLat[ListaLat.Count - 1];

                            //uzupełnienie kwartałów ostatniego roku
                            XmlNodeList EtapMiesiące = ostatniRok.SelectNodes("Okres");
                            // A partial last year (1–3 quarters) is completed up to Q4, because
                            // the project now continues past that year. Each new quarter clones
                            // the first Okres; in the header stage it gets a label from
                            // GetQuarterNameByNumber, in other rows it is empty.
                            if (EtapMiesiące.Count > 0 && EtapMiesiące.Count < 4)
                            {
                                // Example: GetQuarterNumberByDate gives 2 for the old end, so k
                                // runs through 3 and 4 and two cells are appended.
                                int numerOkresuKonca = GetQuarterNumberByDate(koniecHarmonogramuLat);
                                for (int k = numerOkresuKonca + 1; k <= 4; k++)
                                {
                                    string nazwaOkresu = GetQuarterNameByNumber(k);
                                    XmlNode nowyOkres = EtapMiesiące[0].Clone();
                                    ((XmlElement)nowyOkres).SetAttribute("val", etap == etapyharm[1] ? nazwaOkresu : "");
                                    ostatniRok.AppendChild(nowyOkres);
                                }
                            }

                            XmlNodeList BenefMiesiące = ostatniRok.SelectNodes("Beneficjent");
                            // Beneficjent cells are topped up by the same count. Each is a clone
                            // of the first one and keeps its val, unlike the Okres cells, whose
                            // val is replaced.
                            if (BenefMiesiące.Count > 0 && BenefMiesiące.Count < 4)
                            {
                                int numerOkresuKonca = GetQuarterNumberByDate(koniecHarmonogramuLat);
                                for (int k = numerOkresuKonca + 1; k <= 4; k++)
                                {
                                    XmlNode nowyBenef = BenefMiesiące[0].Clone();
                                    ostatniRok.AppendChild(nowyBenef);
                                }
                            }
                        }
                    }

                    // With the old last year now complete, the header stage is refreshed. The last
                    // Rok of the fourth Etap gets "-" in as many Okres as the last Rok of the
                    // third Etap holds. The last Rok of the second Etap gets that count as
                    // colspan, e.g. "4" after topping up. The header stage must have at least four
                    // Etap, and the fourth must hold enough Okres.
                    XmlElement etapNaglowka = (XmlElement)etapyharm[1];
                    XmlNodeList EtapyNaglowka = etapNaglowka.SelectNodes("Etap");
                    XmlElement rokNaglowka = (XmlElement)EtapyNaglowka[1].SelectNodes("Rok")[EtapyNaglowka[1].SelectNodes("Rok").Count - 1];
                    XmlNodeList okresyNaglowka = EtapyNaglowka[2].SelectNodes("Rok")[EtapyNaglowka[2].SelectNodes("Rok").Count - 1].SelectNodes("Okres");
                    XmlNodeList miesiaceNaglowka = EtapyNaglowka[3].SelectNodes("Rok")[EtapyNaglowka[3].SelectNodes("Rok").Count - 1].SelectNodes("Okres");
                    for (int k = 0; k < okresyNaglowka.Count; k++)
                    {
                        ((XmlElement)miesiaceNaglowka[k]).SetAttribute("val", "-");
                    }
                    rokNaglowka.SetAttribute("colspan", okresyNaglowka.Count.ToString());
                }

                // dodanie nowych lat
                for (int w = 1; w < ileLatZwiekszycHarmonogram + 1; w++)
                {
                    // One pass runs per added year and re-reads the stages, because the previous
                    // pass inserted new Rok nodes. In each stage every Etap gets a clone of its
                    // first Rok placed after its current last Rok. The only exception is the first
                    // Etap of the header stage.
                    XmlNodeList etapyharm2 = xmlDoc.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");

                    int hm2 = 0;
                    foreach (XmlNode etap in etapyharm2)
                    {
                        int kstotRealizacja = 0;
                        XmlNodeList ilosc = etap.SelectNodes("Etap");
                        int kstotRealizacja2 = 0;
                        // kstotRealizacja2 starts at 0 only in the header stage, so there the
                        // first Etap is passed over. kstotRealizacja then numbers the Etap
                        // actually handled, making 0 the header's second Etap.
                        if (hm2 != 1)
                            kstotRealizacja2 = 1;

                        foreach (XmlNode iln in ilosc)
                        {
                            if (kstotRealizacja2 != 0)
                            {
                                // The first Rok is the source of every added year. Children with
                                // break "3" get "0" in the clone, while the first Rok keeps its
                                // own marks. Each child is cast to XmlElement, so all children
                                // must be elements.
                                XmlElement cloneactivitym = (XmlElement)iln.SelectSingleNode("Rok").Clone();
                                foreach (XmlNode it in cloneactivitym.ChildNodes)
                                {
                                    XmlElement el = ((XmlElement)it);
                                    if (el.GetAttribute("break") == "3")
                                    {
                                        el.SetAttribute("break", "0");
                                    }
                                }

                                if (kstotRealizacja == 0 && hm2 == 1)
                                {
                                    // Only the header's year cell gets a label: the old end year
                                    // plus w. For example, an old end in 2022 gives 2023 for the
                                    // first added year and 2024 for the second.
                                    cloneactivitym.SetAttribute("val", (koniecHarmonogramuLat.Year + w).ToString());
                                }

                                // An Etap marked break "1" passes that mark on to the new year's
                                // Rok.
                                if (((XmlElement)iln).GetAttribute("break") == "1")
                                {
                                    cloneactivitym.SetAttribute("break", "1");
                                }

                                XmlNodeList ntt = iln.SelectNodes("Rok");
                                XmlNode lastp = ntt[ntt.Count - 1];
                                // Inserting after the last Rok, rather than appending, keeps the
                                // new year directly behind the existing years even if the Etap has
                                // other children after them.
                                iln.InsertAfter(cloneactivitym, lastp);

                                kstotRealizacja++;
                            }
                            kstotRealizacja2++;
                        }
                        hm2++;
                    }
                }

                // przeliczenie kwartałów ostatniego roku
                XmlNodeList etapyharm3 = xmlDoc.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");
                // Third step: the last Rok of every Etap is rebuilt so that it ends at the new
                // end's quarter. h3 numbers the stages, and h3 == 1 is the header stage.
                int h3 = 0;
                foreach (XmlNode etap in etapyharm3)
                {
                    XmlNodeList ilosc = etap.SelectNodes("Etap");
                    foreach (XmlNode iln in ilosc)
                    {
                        // Etap without any Rok are skipped.
                        XmlNodeList ListaLat = iln.SelectNodes("Rok");
                        if (ListaLat.Count > 0)
                        {
                            XmlElement ostatniRok = (XmlElement)ListaLat[ListaLat.Count - 1];

                            XmlNodeList EtapMiesiące = ListaLat[ListaLat.Count - 1].SelectNodes("Okres");
                            if (EtapMiesiące.Count > 0)
                            {
                                foreach (XmlNode okres in EtapMiesiące)
                                {
                                    ostatniRok.RemoveChild(okres);
                                }
                                int numerOkresuKonca = GetQuarterNumberByDate(końceklataBudzetu);
                                int numerOkresuHarmonogramu = GetQuarterNumberByDate(koniecHarmonogramuLat);
                                // pierwszyOkres is the quarter of the first existing cell. In the
                                // same year, the formula takes the old cells as ending at the old
                                // end's quarter: 2 cells and old quarter 3 give 3 - 2 + 1 = 2, and
                                // a new end in quarter 4 rebuilds quarters 2, 3 and 4. In
                                // different years, the last Rok is a newly added year, rebuilt
                                // from quarter 1 up to the new end's quarter.
                                int pierwszyOkres = końceklataBudzetu.Year == koniecHarmonogramuLat.Year ? numerOkresuHarmonogramu - EtapMiesiące.Count + 1 : 1;
                                for (int k = pierwszyOkres; k <= numerOkresuKonca; k++)
                                {
                                    string nazwaOkresu = GetQuarterNameByNumber(k);
                                    // The clone source EtapMiesiące[0] has already been detached
                                    // above. Cloning from it still works, because it only reads
                                    // that node. The header stage's cells get the quarter name. In
                                    // other rows a cell keeps the value of the removed cell at its
                                    // position, and a cell for an added quarter is empty.
                                    XmlNode nowyOkres = EtapMiesiące[0].Clone();
                                    ((XmlElement)nowyOkres).SetAttribute("val", h3 == 1 ? nazwaOkresu : k - pierwszyOkres < EtapMiesiące.Count ? ((XmlElement)EtapMiesiące[k - pierwszyOkres]).GetAttribute("val") : "");
                                    ostatniRok.AppendChild(nowyOkres);
                                }
                            }

                            XmlNodeList BenefMiesiące = ListaLat[ListaLat.Count - 1].SelectNodes("Beneficjent");
                            if (BenefMiesiące.Count > 0)
                            {
                                foreach (XmlNode benef in BenefMiesiące)
                                {
                                    ostatniRok.RemoveChild(benef);
                                }
                                int numerOkresuKonca = GetQuarterNumberByDate(końceklataBudzetu);
                                int numerOkresuHarmonogramu = GetQuarterNumberByDate(koniecHarmonogramuLat);
                                // Beneficjent cells are removed and re-created over the same
                                // range. numerOkresuKonca - pierwszyOkres + 1 clones of the first
                                // old cell are appended, so every new cell carries that first
                                // cell's val.
                                int pierwszyOkres = końceklataBudzetu.Year == koniecHarmonogramuLat.Year ? numerOkresuHarmonogramu - BenefMiesiące.Count + 1 : 1;
                                for (int k = pierwszyOkres; k <= numerOkresuKonca; k++)
                                {
                                    XmlNode nowyBenef = BenefMiesiące[0].Clone();
                                    ostatniRok.AppendChild(nowyBenef);
                                }
                            }
                        }
                    }

                    // The header stage gets the same refresh as after topping up. The fourth
                    // Etap's last-year Okres get "-", one for each Okres in the third Etap's last
                    // year. That count becomes the colspan of the second Etap's last Rok.
                    if (h3 == 1)
                    {
                        XmlNodeList EtapyNaglowka = etap.SelectNodes("Etap");
                        XmlElement rokNaglowka = (XmlElement)EtapyNaglowka[1].SelectNodes("Rok")[EtapyNaglowka[1].SelectNodes("Rok").Count - 1];
                        XmlNodeList okresyNaglowka = EtapyNaglowka[2].SelectNodes("Rok")[EtapyNaglowka[2].SelectNodes("Rok").Count - 1].SelectNodes("Okres");
                        XmlNodeList miesiaceNaglowka = EtapyNaglowka[3].SelectNodes("Rok")[EtapyNaglowka[3].SelectNodes("Rok").Count - 1].SelectNodes("Okres");
                        for (int k = 0; k < okresyNaglowka.Count; k++)
                        {
                            ((XmlElement)miesiaceNaglowka[k]).SetAttribute("val", "-");
                        }
                        rokNaglowka.SetAttribute("colspan", okresyNaglowka.Count.ToString());
                    }
                    h3++;
                }

                // In the first stage, every Okres and Beneficjent of every year gets break "1"
                // unless it carries "3". This repeats the pass at the end of the method, because
                // the grow path returns before reaching it.
                XmlNode pierwszyEtapHarm = ListaEtapowHarm[0];

                XmlNodeList okresyPierwszegoEtapu = pierwszyEtapHarm.SelectNodes("Etap/Rok/Okres");
                foreach (XmlNode litera in okresyPierwszegoEtapu)
                {
                    XmlElement newlivm = (XmlElement)litera;
                    if (newlivm.GetAttribute("break") != "3")
                    {
                        newlivm.SetAttribute("break", "1");
                    }
                }

                XmlNodeList benefPierwszegoEtapu = pierwszyEtapHarm.SelectNodes("Etap/Rok/Beneficjent");
                foreach (XmlNode litera in benefPierwszegoEtapu)
                {
                    XmlElement benefmc = (XmlElement)litera;
                    if (benefmc.GetAttribute("break") != "3")
                    {
                        benefmc.SetAttribute("break", "1");
                    }
                }
                // Growing ends here, and none of the regeneration code below runs.
                return;
            }

            // skasowanie lat poza zakres trwania projektu
            foreach (XmlNode etaphm in ListaEtapowHarm)
            {
                XmlNodeList Etapy = etaphm.SelectNodes("Etap");
                // od pierwszego etapu realizacji projektu 
                foreach (XmlNode Etap in Etapy)
                {
                    XmlNodeList ListaLat = Etap.SelectNodes("Rok");
                    // The count is taken before removal and the list is not re-read, so its
                    // indexes still point at the original positions.
                    int iloscLat = ListaLat.Count;

                    // Outside the shrink and grow paths, every Etap is cut back to its first two
                    // Rok: u runs from the count down to 3 and removes indexes count-1 through 2.
                    // The first Rok stays as the clone source. The second becomes the first year,
                    // which the branches below edit in place.
                    for (int u = iloscLat; u > 2; u--)
                    {
                        Etap.RemoveChild(ListaLat[u - 1]);
                    }
                }
            }

            //zerowanie miesiacy    
            if (ileMiesiecy > 0 && ileMiesiecy < 13)
            {
                // Short-period path, which is always reached after the reset. The loop runs once
                // for a single-year period and twice when the period crosses into the next year.
                // The first pass edits the second Rok in place, and the second pass appends a
                // clone of the first Rok.
                for (int i = 0; i < ileLatHarmonogram; i++)
                {
                    XmlNodeList etapyharm2 = xmlDoc.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");

                    int hm2 = 0;
                    foreach (XmlNode etap in etapyharm2)
                    {
                        int kstotRealizacja = 0;
                        XmlNodeList ilosc = etap.SelectNodes("Etap");
                        int kstotRealizacja2 = 0;
                        // As in the grow path, the header stage skips its first Etap, so
                        // kstotRealizacja 0, 1 and 2 are its second, third and fourth Etap.
                        if (hm2 != 1)
                            kstotRealizacja2 = 1;


                        foreach (XmlNode iln in ilosc)
                        {

                            if (kstotRealizacja2 != 0)
                            {
                                if (i == 0)
                                {
                                    // Despite the variable name, this is the second Rok itself,
                                    // not a copy, so every change below lands in the document.
                                    XmlElement cloneactivitym = (XmlElement)iln.SelectNodes("Rok")[1];

                                    if (kstotRealizacja == 0 && hm2 == 1)
                                    {
                                        // The header year cell shows both years when the period
                                        // crosses a year boundary, e.g. "2021/2022" for October
                                        // 2021 to March 2022, and otherwise just "2021".
                                        if (począteklataBudzetu.Year != końceklataBudzetu.Year)
                                        {
                                            cloneactivitym.SetAttribute("val", (począteklataBudzetu.Year + i).ToString() + "/" + (począteklataBudzetu.Year + i + 1).ToString());
                                        }
                                        else
                                        {
                                            cloneactivitym.SetAttribute("val", (począteklataBudzetu.Year + i).ToString());
                                        }
                                    }
                                    else if (kstotRealizacja == 1 && hm2 == 1)
                                    {
                                        // The third header Etap gets "-" in its first four Okres,
                                        // so at least four must exist.
                                        XmlNodeList EtapMiesiące = cloneactivitym.SelectNodes("Okres");
                                        ((XmlElement)EtapMiesiące[0]).SetAttribute("val", "-");
                                        ((XmlElement)EtapMiesiące[1]).SetAttribute("val", "-");
                                        ((XmlElement)EtapMiesiące[2]).SetAttribute("val", "-");
                                        ((XmlElement)EtapMiesiące[3]).SetAttribute("val", "-");
                                    }
                                    else if (kstotRealizacja == 2 && hm2 == 1)
                                    {
                                        XmlNodeList timeactivity2 = cloneactivitym.SelectNodes("Okres");

                                        int ir = 0;

                                        int kMiesiąca = 0;
                                        kMiesiąca = miesiacPocz;
                                        // The fourth header Etap gets month numbers starting from
                                        // the start month and wrapping after 12. Example: start
                                        // month 10 gives 10, 11, 12, 1, 2 and so on up to 9.
                                        foreach (XmlNode basic in timeactivity2)
                                        {
                                            // ir stops the labelling after twelve cells, even if
                                            // the Rok holds more Okres.
                                            if (ir == 12)
                                            {
                                                break;
                                            }

                                            // Values above 12 wrap back, so month 13 is written as
                                            // 1 and 14 as 2.
                                            if (kMiesiąca > 12)
                                            {
                                                int kMiesiąca2 = kMiesiąca - 12;
                                                ((XmlElement)basic).SetAttribute("val", kMiesiąca2.ToString());
                                            }
                                            else
                                            {
                                                ((XmlElement)basic).SetAttribute("val", kMiesiąca.ToString());
                                            }

                                            ir++;
                                            kMiesiąca++;
                                        }


                                    }
                                    else
                                    {
                                        // All other handled Etap are cleared, both in non-header
                                        // stages and in header Etap after the fourth. "checked"
                                        // becomes "unchecked", "unchecked" stays, and any other
                                        // val is emptied. Beneficjent values are emptied too.
                                        XmlNodeList timeact = cloneactivitym.SelectNodes("Okres");
                                        foreach (XmlNode tact in timeact)
                                        {
                                            if (((XmlElement)tact).GetAttribute("val") == "checked")
                                            {
                                                ((XmlElement)tact).SetAttribute("val", "unchecked");
                                            }
                                            else if (((XmlElement)tact).GetAttribute("val") == "unchecked")
                                            {
                                                ;
                                            }
                                            else
                                            {
                                                ((XmlElement)tact).SetAttribute("val", "");
                                            }
                                        }
                                        XmlNodeList timeactix = cloneactivitym.SelectNodes("Beneficjent");
                                        foreach (XmlNode tactx in timeactix)
                                        {
                                            ((XmlElement)tactx).SetAttribute("val", "");
                                        }
                                    }
                                }
                                else
                                {
                                    // Second pass, for a period that crosses a year: the first Rok
                                    // is cloned again. It is inserted at index 2, and the cleanup
                                    // after the trimming loop below removes it again before a
                                    // fresh clone is appended for the second year.
                                    XmlElement cloneactivitym = (XmlElement)iln.SelectSingleNode("Rok").Clone();


                                    foreach (XmlNode it in cloneactivitym.ChildNodes)
                                    {

                                        XmlElement el = ((XmlElement)it);
                                        // Break "3" on the clone's children becomes "0", while the
                                        // first Rok keeps its own marks.
                                        if (el.GetAttribute("break") == "3")
                                        {
                                            el.SetAttribute("break", "0");
                                        }
                                    }

                                    // The header year cell of the appended year gets the start
                                    // year plus i, e.g. 2022 for a period starting in 2021.
                                    if (kstotRealizacja == 0 && hm2 == 1)
                                    {
                                        cloneactivitym.SetAttribute("val", (począteklataBudzetu.Year + i).ToString());
                                    }

                                    if (((XmlElement)iln).GetAttribute("break") == "1")
                                    {
                                        cloneactivitym.SetAttribute("break", "0");
                                    }


                                    XmlNodeList ntt = iln.SelectNodes("Rok");

                                    XmlNode lastp = ntt[ntt.Count - 1];
                                    // Inserted directly after the current last Rok, which after
                                    // the first pass is index 1.
                                    iln.InsertAfter(cloneactivitym, lastp);

                                    // After insertion, a clone not marked "3" gets break "0". For
                                    // a clone marked "3", every element among the Etap's children,
                                    // grandchildren and great-grandchildren gets "0" unless it
                                    // carries "3". Every node at those levels is cast to
                                    // XmlElement, so all of them must be elements.
                                    if (cloneactivitym.GetAttribute("break") != "3")
                                    {
                                        cloneactivitym.SetAttribute("break", "0");
                                    }
                                    else if (cloneactivitym.ChildNodes != null)
                                    {                                                                             
                                        foreach (XmlNode ch2 in iln.ChildNodes)
                                        {
                                            if (((XmlElement)ch2).GetAttribute("break") != "3")
                                            {
                                                ((XmlElement)ch2).SetAttribute("break", "0");
                                            }
                                            if (((XmlElement)ch2).GetAttribute("break") == "2")
                                            {
                                                ((XmlElement)ch2).SetAttribute("break", "1");
                                            }

                                            foreach (XmlNode ch3 in ch2.ChildNodes)
                                            {
                                                if (((XmlElement)ch3).GetAttribute("break") != "3")
                                                {
                                                    ((XmlElement)ch3).SetAttribute("break", "0");
                                                }
                                                if (((XmlElement)ch3).GetAttribute("break") == "2")
                                                {
                                                    ((XmlElement)ch3).SetAttribute("break", "1");
                                                }

                                                foreach (XmlNode ch4 in ch3.ChildNodes)
                                                {
                                                    if (((XmlElement)ch4).GetAttribute("break") != "3")
                                                    {
                                                        ((XmlElement)ch4).SetAttribute("break", "0");
                                                    }
                                                    if (((XmlElement)ch4).GetAttribute("break") == "2")
                                                    {
                                                        ((XmlElement)ch4).SetAttribute("break", "1");
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }

                                kstotRealizacja++;
                            }

                            kstotRealizacja2++;
                        }

                        hm2++;

                    }

                }

                XmlNodeList etapyharm3 = xmlDoc.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");
                int h3 = 0;
                //zerowanie miesiecy od Wybranego w Budzecie miesiaca
                foreach (XmlNode etap in etapyharm3)
                {
                    XmlNodeList ilosc = etap.SelectNodes("Etap");
                    // sstemp counts every Etap of the stage, including the header's first. Here
                    // the header's second and third Etap are sstemp 1 and 2, unlike
                    // kstotRealizacja above.
                    int sstemp = 0;

                    foreach (XmlNode iln in ilosc)
                    {
                        XmlNodeList OkresyMiesięczne = iln.SelectNodes("Rok");
                        // Only Etap with at least two Rok are trimmed; the second Rok is the first
                        // year edited above.
                        if (OkresyMiesięczne.Count > 1)
                        {

                            XmlNode zmianaOkresyMiesCzasAktywosci = OkresyMiesięczne[1];
                            XmlNodeList EtapMiesiące = zmianaOkresyMiesCzasAktywosci.SelectNodes("Okres");

                            // Every Etap except the header's second and third is treated as a Rok
                            // of twelve Okres cells plus four Beneficjent cells.
                            if (!(h3 == 1 && sstemp == 1) && !(h3 == 1 && sstemp == 2))
                            {

                                // Removes Okres from index 11 down to ileMiesiecy, leaving exactly
                                // ileMiesiecy. Example: 5 months removes indexes 11 through 5 and
                                // leaves 5. Whenever any Okres exist, twelve must exist.
                                for (int i = 11; i >= ileMiesiecy; i--)
                                {
                                    if (EtapMiesiące.Count > 0)
                                        zmianaOkresyMiesCzasAktywosci.RemoveChild(EtapMiesiące[i]);
                                }

                                // Beneficjent cells are cut to the number of started three-month
                                // groups, counted from the start month. The last cell kept spans
                                // the leftover months. Example: 5 months falls in 4–6, so cells 3
                                // and 2 go and cell 1 gets colspan 5 - 3 = 2.
                                if (ileMiesiecy > 0 && ileMiesiecy < 4)
                                {

                                    XmlNodeList BenefMiesiące = zmianaOkresyMiesCzasAktywosci.SelectNodes("Beneficjent");
                                    if (BenefMiesiące.Count > 0)
                                    {
                                        zmianaOkresyMiesCzasAktywosci.RemoveChild(BenefMiesiące[3]);
                                        zmianaOkresyMiesCzasAktywosci.RemoveChild(BenefMiesiące[2]);
                                        zmianaOkresyMiesCzasAktywosci.RemoveChild(BenefMiesiące[1]);

                                        // With 1, 2 or 3 months, the only cell kept gets colspan
                                        // 1, 2 or 3.
                                        if (ileMiesiecy == 1)
                                        {
                                            ((XmlElement)BenefMiesiące[0]).SetAttribute("colspan", "1");
                                        }
                                        else if (ileMiesiecy == 2)
                                        {
                                            ((XmlElement)BenefMiesiące[0]).SetAttribute("colspan", "2");
                                        }
                                        else if (ileMiesiecy == 3)
                                        {
                                            ((XmlElement)BenefMiesiące[0]).SetAttribute("colspan", "3");
                                        }
                                    }

                                }
                                else if (ileMiesiecy > 3 && ileMiesiecy < 7)
                                {

                                    XmlNodeList BenefMiesiące = zmianaOkresyMiesCzasAktywosci.SelectNodes("Beneficjent");
                                    if (BenefMiesiące.Count > 0)
                                    {
                                        zmianaOkresyMiesCzasAktywosci.RemoveChild(BenefMiesiące[3]);
                                        zmianaOkresyMiesCzasAktywosci.RemoveChild(BenefMiesiące[2]);

                                        // With 4, 5 or 6 months, cell 1 gets colspan 1, 2 or 3 for
                                        // the months beyond the first group.
                                        if (ileMiesiecy == 4)
                                        {
                                            ((XmlElement)BenefMiesiące[1]).SetAttribute("colspan", "1");
                                        }
                                        else if (ileMiesiecy == 5)
                                        {
                                            ((XmlElement)BenefMiesiące[1]).SetAttribute("colspan", "2");
                                        }
                                        else if (ileMiesiecy == 6)
                                        {
                                            ((XmlElement)BenefMiesiące[1]).SetAttribute("colspan", "3");
                                        }
                                    }

                                }
                                else if (ileMiesiecy > 6 && ileMiesiecy < 10)
                                {

                                    XmlNodeList BenefMiesiące = zmianaOkresyMiesCzasAktywosci.SelectNodes("Beneficjent");
                                    if (BenefMiesiące.Count > 0)
                                    {
                                        zmianaOkresyMiesCzasAktywosci.RemoveChild(BenefMiesiące[3]);

                                        // With 7, 8 or 9 months, cell 2 gets colspan 1, 2 or 3.
                                        if (ileMiesiecy == 7)
                                        {
                                            ((XmlElement)BenefMiesiące[2]).SetAttribute("colspan", "1");
                                        }
                                        else if (ileMiesiecy == 8)
                                        {
                                            ((XmlElement)BenefMiesiące[2]).SetAttribute("colspan", "2");
                                        }
                                        else if (ileMiesiecy == 9)
                                        {
                                            ((XmlElement)BenefMiesiące[2]).SetAttribute("colspan", "3");
                                        }
                                    }

                                }
                                else if (ileMiesiecy > 9 && ileMiesiecy < 13)
                                {
                                    // With ten to twelve months all four cells stay, and only the
                                    // last one's colspan changes, e.g. 11 months gives colspan 2.
                                    XmlNodeList BenefMiesiące = zmianaOkresyMiesCzasAktywosci.SelectNodes("Beneficjent");
                                    if (BenefMiesiące.Count > 0)
                                    {
                                        if (ileMiesiecy == 10)
                                        {
                                            ((XmlElement)BenefMiesiące[3]).SetAttribute("colspan", "1");
                                        }
                                        else if (ileMiesiecy == 11)
                                        {
                                            ((XmlElement)BenefMiesiące[3]).SetAttribute("colspan", "2");
                                        }
                                        else if (ileMiesiecy == 12)
                                        {
                                            ((XmlElement)BenefMiesiące[3]).SetAttribute("colspan", "3");
                                        }
                                    }

                                }

                            }
                            else
                            {
                                // The header's second and third Etap are treated as four Okres,
                                // cut to the same three-month groups. In the third Etap the last
                                // cell kept gets colspan for the leftover months. In the second
                                // Etap the Rok itself gets colspan equal to ileMiesiecy, e.g. "7"
                                // for a seven-month period.
                                if (ileMiesiecy > 0 && ileMiesiecy < 4)
                                {
                                    XmlNodeList OkresyKwartalne = zmianaOkresyMiesCzasAktywosci.SelectNodes("Okres");
                                    if (OkresyKwartalne.Count > 0)
                                    {
                                        zmianaOkresyMiesCzasAktywosci.RemoveChild(OkresyKwartalne[3]);
                                        zmianaOkresyMiesCzasAktywosci.RemoveChild(OkresyKwartalne[2]);
                                        zmianaOkresyMiesCzasAktywosci.RemoveChild(OkresyKwartalne[1]);

                                        if (h3 == 1 && sstemp == 2)
                                        {
                                            if (ileMiesiecy == 1)
                                            {
                                                ((XmlElement)OkresyKwartalne[0]).SetAttribute("colspan", "1");
                                            }
                                            else if (ileMiesiecy == 2)
                                            {
                                                ((XmlElement)OkresyKwartalne[0]).SetAttribute("colspan", "2");
                                            }
                                            else if (ileMiesiecy == 3)
                                            {
                                                ((XmlElement)OkresyKwartalne[0]).SetAttribute("colspan", "3");
                                            }
                                        }
                                    }
                                    if (h3 == 1 && sstemp == 1)
                                    {
                                        ((XmlElement)zmianaOkresyMiesCzasAktywosci).SetAttribute("colspan", ileMiesiecy.ToString());
                                    }
                                }
                                else if (ileMiesiecy > 3 && ileMiesiecy < 7)
                                {
                                    XmlNodeList OkresyKwartalne = zmianaOkresyMiesCzasAktywosci.SelectNodes("Okres");
                                    if (OkresyKwartalne.Count > 0)
                                    {
                                        zmianaOkresyMiesCzasAktywosci.RemoveChild(OkresyKwartalne[3]);
                                        zmianaOkresyMiesCzasAktywosci.RemoveChild(OkresyKwartalne[2]);

                                        if (h3 == 1 && sstemp == 2)
                                        {
                                            if (ileMiesiecy == 4)
                                            {
                                                ((XmlElement)OkresyKwartalne[1]).SetAttribute("colspan", "1");
                                            }
                                            else if (ileMiesiecy == 5)
                                            {
                                                ((XmlElement)OkresyKwartalne[1]).SetAttribute("colspan", "2");
                                            }
                                            else if (ileMiesiecy == 6)
                                            {
                                                ((XmlElement)OkresyKwartalne[1]).SetAttribute("colspan", "3");
                                            }
                                        }
                                    }
                                    if (h3 == 1 && sstemp == 1)
                                    {
                                        ((XmlElement)zmianaOkresyMiesCzasAktywosci).SetAttribute("colspan", ileMiesiecy.ToString());
                                    }
                                }
                                else if (ileMiesiecy > 6 && ileMiesiecy < 10)
                                {
                                    XmlNodeList OkresyKwartalne = zmianaOkresyMiesCzasAktywosci.SelectNodes("Okres");
                                    if (OkresyKwartalne.Count > 0)
                                    {
                                        zmianaOkresyMiesCzasAktywosci.RemoveChild(OkresyKwartalne[3]);

                                        if (h3 == 1 && sstemp == 2)
                                        {
                                            if (ileMiesiecy == 7)
                                            {
                                                ((XmlElement)OkresyKwartalne[2]).SetAttribute("colspan", "1");
                                            }
                                            else if (ileMiesiecy == 8)
                                            {
                                                ((XmlElement)OkresyKwartalne[2]).SetAttribute("colspan", "2");
                                            }
                                            else if (ileMiesiecy == 9)
                                            {
                                                ((XmlElement)OkresyKwartalne[2]).SetAttribute("colspan", "3");
                                            }
                                        }
                                    }
                                    if (h3 == 1 && sstemp == 1)
                                    {
                                        ((XmlElement)zmianaOkresyMiesCzasAktywosci).SetAttribute("colspan", ileMiesiecy.ToString());
                                    }
                                }
                                else if (ileMiesiecy > 9 && ileMiesiecy < 13)
                                {
                                    XmlNodeList OkresyKwartalne = zmianaOkresyMiesCzasAktywosci.SelectNodes("Okres");
                                    // With ten to twelve months all four Okres stay, so only the
                                    // third Etap's last-cell colspan and the second Etap's Rok
                                    // colspan are set.
                                    if (OkresyKwartalne.Count > 0 && h3 == 1 && sstemp == 2)
                                    {
                                        if (ileMiesiecy == 10)
                                        {
                                            ((XmlElement)OkresyKwartalne[3]).SetAttribute("colspan", "1");
                                        }
                                        else if (ileMiesiecy == 11)
                                        {
                                            ((XmlElement)OkresyKwartalne[3]).SetAttribute("colspan", "2");
                                        }
                                        else if (ileMiesiecy == 12)
                                        {
                                            ((XmlElement)OkresyKwartalne[3]).SetAttribute("colspan", "3");
                                        }
                                    }
                                    if (h3 == 1 && sstemp == 1)
                                    {
                                        ((XmlElement)zmianaOkresyMiesCzasAktywosci).SetAttribute("colspan", ileMiesiecy.ToString());
                                    }
                                }
                            }

                        }

                        sstemp++;
                    }
                    h3++;

                    // Runs after every stage of the loop above. Each pass removes the Rok at index
                    // 2 from every Etap that has more than two. The clone added by the second pass
                    // above is dropped on the first pass, and later passes find nothing to remove.
                    XmlNodeList ListaEtapówRealizacji = xmlDoc.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu/Etap");
                    foreach (XmlNode etreal in ListaEtapówRealizacji)
                    {
                        // skasowanie lat poza zakress trwania projektu
                        XmlNodeList ListaLat = etreal.SelectNodes("Rok");
                        int ileLat = ListaLat.Count;
                        if (ileLat > 2)
                            etreal.RemoveChild(ListaLat[2]);
                    }
                }
                //gdy projekt przechodzi na kolejny rok
                if (końceklataBudzetu.Year != począteklataBudzetu.Year)
                {       
                    // For a period that crosses a year, every Etap gets a new clone of its first
                    // Rok as the second year, replacing the copy removed above. Here the header's
                    // first Etap is not skipped.
                    XmlNodeList etapyharm4 = xmlDoc.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");
                    int h4 = 0;
                    foreach (XmlNode etap in etapyharm4)
                    {
                        XmlNodeList ilosc = etap.SelectNodes("Etap");
                        // sstemp counts every Etap of the stage, so sstemp 1 in the header stage
                        // is the Etap whose Rok carry the year labels.
                        int sstemp = 0;
                        foreach (XmlNode iln in ilosc)
                        {
                            XmlNodeList OkresyMiesięczne = iln.SelectNodes("Rok");

                            // AppendChild puts the new year after all existing children of the
                            // Etap.
                            XmlNode OkresyMiesięczneClonePierwszyRok = OkresyMiesięczne[0].Clone();
                            iln.AppendChild(OkresyMiesięczneClonePierwszyRok);
                            XmlNodeList EtapMiesiące = OkresyMiesięczneClonePierwszyRok.SelectNodes("Okres");
                            XmlNodeList BenefMiesiące = OkresyMiesięczneClonePierwszyRok.SelectNodes("Beneficjent");


                            if ((EtapMiesiące != null && EtapMiesiące.Count > 0))
                            {

                                foreach (XmlNode litera in EtapMiesiące)
                                {
                                    // New Okres get break "1" in the header stage and "0"
                                    // everywhere else. A "3" copied from the first Rok is
                                    // overwritten as well.
                                    if (h4 != 1)
                                    {
                                        ((XmlElement)litera).SetAttribute("break", "0");
                                    }
                                    else
                                    {
                                        ((XmlElement)litera).SetAttribute("break", "1");
                                    }

                                }

                            }
                            // Beneficjent cells get the same break marks as the Okres cells.
                            if ((BenefMiesiące != null && BenefMiesiące.Count > 0))
                            {

                                foreach (XmlNode litera in BenefMiesiące)
                                {
                                    if (h4 != 1)
                                    {
                                        ((XmlElement)litera).SetAttribute("break", "0");
                                    }
                                    else
                                    {
                                        ((XmlElement)litera).SetAttribute("break", "1");
                                    }

                                }

                            }

                            // The header's year Etap labels the new Rok with the end year, e.g.
                            // "2022".
                            if (sstemp == 1 && h4 == 1)
                            {
                                ((XmlElement)OkresyMiesięczneClonePierwszyRok).SetAttribute("val", końceklataBudzetu.Year.ToString());

                            }



                            // When an Etap has more than two Rok, its last Rok is cut down to the
                            // cell of the end month, assuming four Okres and four Beneficjent. End
                            // months 1–2 keep cell 0, 4–5 cell 1, 7–8 cell 2 and 10–11 cell 3. In
                            // each of these cases the header year Rok gets colspan 1.
                            if (OkresyMiesięczne.Count > 2)
                            {
                                XmlNode ostatniERok = OkresyMiesięczne[OkresyMiesięczne.Count - 1];
                                if (miesiacKon > 0 && miesiacKon < 3)
                                {
                                    XmlNodeList OkresyOstatniegoRoku = ostatniERok.SelectNodes("Okres");
                                    if (OkresyOstatniegoRoku.Count > 0)
                                    {
                                        ostatniERok.RemoveChild(OkresyOstatniegoRoku[3]);
                                        ostatniERok.RemoveChild(OkresyOstatniegoRoku[2]);
                                        ostatniERok.RemoveChild(OkresyOstatniegoRoku[1]);
                                    }
                                    XmlNodeList BenefOstatniegoRoku = ostatniERok.SelectNodes("Beneficjent");
                                    if (BenefOstatniegoRoku.Count > 0)
                                    {
                                        ostatniERok.RemoveChild(BenefOstatniegoRoku[3]);
                                        ostatniERok.RemoveChild(BenefOstatniegoRoku[2]);
                                        ostatniERok.RemoveChild(BenefOstatniegoRoku[1]);
                                    }
                                    if (h4 == 1 && sstemp == 1)
                                    {
                                        ((XmlElement)ostatniERok).SetAttribute("colspan", "1");
                                    }
                                }
                                else if (miesiacKon > 3 && miesiacKon < 6)
                                {
                                    XmlNodeList OkresyOstatniegoRoku = ostatniERok.SelectNodes("Okres");
                                    if (OkresyOstatniegoRoku.Count > 0)
                                    {
                                        ostatniERok.RemoveChild(OkresyOstatniegoRoku[3]);
                                        ostatniERok.RemoveChild(OkresyOstatniegoRoku[2]);
                                        ostatniERok.RemoveChild(OkresyOstatniegoRoku[0]);
                                    }
                                    XmlNodeList BenefOstatniegoRoku = ostatniERok.SelectNodes("Beneficjent");
                                    if (BenefOstatniegoRoku.Count > 0)
                                    {
                                        ostatniERok.RemoveChild(BenefOstatniegoRoku[3]);
                                        ostatniERok.RemoveChild(BenefOstatniegoRoku[2]);
                                        ostatniERok.RemoveChild(BenefOstatniegoRoku[0]);
                                    }
                                    if (h4 == 1 && sstemp == 1)
                                    {
                                        ((XmlElement)ostatniERok).SetAttribute("colspan", "1");
                                    }
                                }
                                else if (miesiacKon > 6 && miesiacKon < 9)
                                {
                                    XmlNodeList OkresyOstatniegoRoku = ostatniERok.SelectNodes("Okres");
                                    if (OkresyOstatniegoRoku.Count > 0)
                                    {
                                        ostatniERok.RemoveChild(OkresyOstatniegoRoku[3]);
                                        ostatniERok.RemoveChild(OkresyOstatniegoRoku[1]);
                                        ostatniERok.RemoveChild(OkresyOstatniegoRoku[0]);
                                    }
                                    XmlNodeList BenefOstatniegoRoku = ostatniERok.SelectNodes("Beneficjent");
                                    if (BenefOstatniegoRoku.Count > 0)
                                    {
                                        ostatniERok.RemoveChild(BenefOstatniegoRoku[3]);
                                        ostatniERok.RemoveChild(BenefOstatniegoRoku[1]);
                                        ostatniERok.RemoveChild(BenefOstatniegoRoku[0]);
                                    }
                                    if (h4 == 1 && sstemp == 1)
                                    {
                                        ((XmlElement)ostatniERok).SetAttribute("colspan", "1");
                                    }
                                }
                                else if (miesiacKon > 9 && miesiacKon < 12)
                                {
                                    XmlNodeList OkresyOstatniegoRoku = ostatniERok.SelectNodes("Okres");
                                    if (OkresyOstatniegoRoku.Count > 0)
                                    {
                                        ostatniERok.RemoveChild(OkresyOstatniegoRoku[2]);
                                        ostatniERok.RemoveChild(OkresyOstatniegoRoku[1]);
                                        ostatniERok.RemoveChild(OkresyOstatniegoRoku[0]);
                                    }
                                    XmlNodeList BenefOstatniegoRoku = ostatniERok.SelectNodes("Beneficjent");
                                    if (BenefOstatniegoRoku.Count > 0)
                                    {
                                        ostatniERok.RemoveChild(BenefOstatniegoRoku[2]);
                                        ostatniERok.RemoveChild(BenefOstatniegoRoku[1]);
                                        ostatniERok.RemoveChild(BenefOstatniegoRoku[0]);
                                    }
                                    if (h4 == 1 && sstemp == 1)
                                    {
                                        ((XmlElement)ostatniERok).SetAttribute("colspan", "1");
                                    }
                                }
                                else if (miesiacKon == 3 || miesiacKon == 6 || miesiacKon == 9 || miesiacKon == 12)
                                {
                                    // For end months 3, 6, 9 and 12, the whole last Rok is removed
                                    // instead of trimmed.
                                    iln.RemoveChild(ostatniERok);
                                }

                                // If the end month is earlier than the start month, the last Rok
                                // goes too. ParentNode is checked because the 3/6/9/12 case may
                                // already have detached it. Example: October to March is handled
                                // by that case and skips this one, while November to February is
                                // removed here.
                                if (miesiacPocz > miesiacKon && ostatniERok.ParentNode != null)
                                {
                                    ostatniERok.ParentNode.RemoveChild(ostatniERok);
                                }
                            }

                            sstemp++;

                        }
                        h4++;

                    }

                }
            }
            else if (miesiacPocz == 1)
            {
                // January-start path for periods longer than twelve months. The first year's Rok
                // is edited in place, then one clone of the first Rok is appended per remaining
                // year. Example: January 2021 to August 2023 gives three years, so each handled
                // Etap ends with four Rok: the first one, then 2021, 2022 and 2023.
                for (int i = 0; i < ileLatHarmonogram; i++)
                {
                    XmlNodeList etapyharm = xmlDoc.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");

                    int hm = 0;
                    foreach (XmlNode etap in etapyharm)
                    {
                        int kstotRealizacja = 0;
                        XmlNodeList ilosc = etap.SelectNodes("Etap");
                        int kstotRealizacja2 = 0;
                        if (hm != 1)
                            kstotRealizacja2 = 1;

                        foreach (XmlNode iln in ilosc)
                        {
                            if (kstotRealizacja2 != 0)
                            {
                                if (i == 0)
                                {
                                    // Again the second Rok itself is edited, not a copy.
                                    XmlElement cloneactivitym = (XmlElement)iln.SelectNodes("Rok")[1];


                                    if (kstotRealizacja == 0 && hm == 1)
                                    {
                                        // The header year cell gets the bare start year, with no
                                        // combined "Y/Y+1" form.
                                        cloneactivitym.SetAttribute("val", (począteklataBudzetu.Year + i).ToString());
                                    }
                                    else if (kstotRealizacja == 2 && hm == 1)
                                    {
                                        XmlNodeList timeactivity2 = cloneactivitym.SelectNodes("Okres");

                                        // The fourth header Etap gets labels 1, 2, 3 and so on,
                                        // one per Okres, with no cap or wrap. In this branch,
                                        // cells of the other stages keep their values in the first
                                        // year.
                                        int ir = 1;

                                        foreach (XmlNode basic in timeactivity2)
                                        {
                                            ((XmlElement)basic).SetAttribute("val", ir.ToString());
                                            ir++;
                                        }


                                    }
                                }
                                else
                                {
                                    // Each later year clones the first Rok and resets break "3" to
                                    // "0" in its children. The header year cell is labelled with
                                    // the start year plus i, and a break "1" on the Etap is passed
                                    // to the clone.
                                    XmlElement cloneactivitym = (XmlElement)iln.SelectSingleNode("Rok").Clone();
                                    foreach (XmlNode it in cloneactivitym.ChildNodes)
                                    {
                                        XmlElement el = ((XmlElement)it);
                                        if (el.GetAttribute("break") == "3")
                                        {
                                            el.SetAttribute("break", "0");
                                        }
                                    }
                                    if (kstotRealizacja == 0 && hm == 1)
                                    {
                                        cloneactivitym.SetAttribute("val", (począteklataBudzetu.Year + i).ToString());
                                    }
                                    if (((XmlElement)iln).GetAttribute("break") == "1")
                                    {
                                        cloneactivitym.SetAttribute("break", "1");
                                    }
                                    XmlNodeList ntt = iln.SelectNodes("Rok");

                                    XmlNode lastp = ntt[ntt.Count - 1];
                                    iln.InsertAfter(cloneactivitym, lastp);


                                }

                                kstotRealizacja++;
                            }

                            kstotRealizacja2++;
                        }

                        hm++;

                    }


                }


                XmlNodeList etapyharm2 = xmlDoc.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");
                int hm2 = 0;
                foreach (XmlNode etap in etapyharm2)
                {
                    // adedActivity counts all Etap of the stage with no skip, unlike
                    // kstotRealizacja above.
                    int adedActivity = 0;
                    XmlNodeList ilosc = etap.SelectNodes("Etap");

                    foreach (XmlNode iln in ilosc)
                    {
                        XmlNodeList list = iln.SelectNodes("Rok");
                        // Trims the last year of every Etap with more than two Rok according to
                        // the end month. Months 1–3 keep one Okres and one Beneficjent, 4–6 keep
                        // two, 7–9 keep three, and 10–12 keep all four. Example: an end in August
                        // removes cell 3 and gives the header year Rok colspan 3.
                        if ((list != null && list.Count > 2))
                        {
                            XmlNode levelm = list[list.Count - 1];

                            if (miesiacKon > 0 && miesiacKon < 4)
                            {
                                XmlNodeList EtapMiesiące = levelm.SelectNodes("Okres");
                                if (EtapMiesiące.Count > 0)
                                {
                                    levelm.RemoveChild(EtapMiesiące[3]);
                                    levelm.RemoveChild(EtapMiesiące[2]);
                                    levelm.RemoveChild(EtapMiesiące[1]);
                                }
                                XmlNodeList BenefMiesiące = levelm.SelectNodes("Beneficjent");
                                if (BenefMiesiące.Count > 0)
                                {
                                    levelm.RemoveChild(BenefMiesiące[3]);
                                    levelm.RemoveChild(BenefMiesiące[2]);
                                    levelm.RemoveChild(BenefMiesiące[1]);
                                }
                                // In the header stage, adedActivity 1 is the Etap carrying the
                                // year labels; its last Rok spans the single cell left.
                                if (hm2 == 1 && adedActivity == 1)
                                {
                                    ((XmlElement)levelm).SetAttribute("colspan", "1");
                                }
                            }
                            else if (miesiacKon > 3 && miesiacKon < 7)
                            {

                                XmlNodeList EtapMiesiące = levelm.SelectNodes("Okres");
                                if (EtapMiesiące.Count > 0)
                                {
                                    levelm.RemoveChild(EtapMiesiące[3]);
                                    levelm.RemoveChild(EtapMiesiące[2]);

                                }
                                XmlNodeList BenefMiesiące = levelm.SelectNodes("Beneficjent");
                                if (BenefMiesiące.Count > 0)
                                {
                                    levelm.RemoveChild(BenefMiesiące[3]);
                                    levelm.RemoveChild(BenefMiesiące[2]);
                                }
                                if (hm2 == 1 && adedActivity == 1)
                                {
                                    ((XmlElement)levelm).SetAttribute("colspan", "2");
                                }
                            }
                            else if (miesiacKon > 6 && miesiacKon < 10)
                            {

                                XmlNodeList EtapMiesiące = levelm.SelectNodes("Okres");
                                if (EtapMiesiące.Count > 0)
                                {
                                    levelm.RemoveChild(EtapMiesiące[3]);


                                }
                                XmlNodeList BenefMiesiące = levelm.SelectNodes("Beneficjent");
                                if (BenefMiesiące.Count > 0)
                                {
                                    levelm.RemoveChild(BenefMiesiące[3]);
                                }
                                if (hm2 == 1 && adedActivity == 1)
                                {
                                    ((XmlElement)levelm).SetAttribute("colspan", "3");
                                }
                            }

                        }

                        adedActivity++;
                    }
                    hm2++;



                }
            }
            else
            {

                // pętla dla tworzenia nowych lat w HarmonogramRealizacjiProjektu

                for (int i = 0; i < ileLatHarmonogram; i++)
                {

                    // Path for periods longer than twelve months that start after January. The
                    // loop mirrors the short-period one: the first pass edits the second Rok in
                    // place, and each later pass appends a clone of the first Rok for the next
                    // year.
                    XmlNodeList etapyharm = xmlDoc.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");

                    int hm = 0;
                    foreach (XmlNode etap in etapyharm)
                    {
                        int kstotRealizacja = 0;
                        XmlNodeList ilosc = etap.SelectNodes("Etap");
                        int kstotRealizacja2 = 0;
                        if (hm != 1)
                            kstotRealizacja2 = 1;


                        foreach (XmlNode iln in ilosc)
                        {

                            if (kstotRealizacja2 != 0)
                            {
                                if (i == 0)
                                {
                                    // The second Rok itself, edited in place.
                                    XmlElement cloneactivitym = (XmlElement)iln.SelectNodes("Rok")[1];


                                    if (kstotRealizacja == 0 && hm == 1)
                                    {

                                        // miesiacPocz is always above 1 in this branch, so the
                                        // first year's header cell always reads "start/start+1",
                                        // e.g. "2021/2022". Later years get the bare year from the
                                        // clone pass, e.g. "2022".
                                        if (miesiacPocz > 1)
                                        {
                                            cloneactivitym.SetAttribute("val", (począteklataBudzetu.Year + i).ToString() + "/" + (począteklataBudzetu.Year + i + 1).ToString());

                                        }
                                        else
                                        {
                                            cloneactivitym.SetAttribute("val", (począteklataBudzetu.Year + i).ToString());
                                        }



                                    }
                                    else if (kstotRealizacja == 1 && hm == 1)
                                    {
                                        // The third header Etap gets "-" in its first four Okres,
                                        // so at least four must exist.
                                        XmlNodeList timeactivity3 = cloneactivitym.SelectNodes("Okres");
                                        ((XmlElement)timeactivity3[0]).SetAttribute("val", "-");
                                        ((XmlElement)timeactivity3[1]).SetAttribute("val", "-");
                                        ((XmlElement)timeactivity3[2]).SetAttribute("val", "-");
                                        ((XmlElement)timeactivity3[3]).SetAttribute("val", "-");

                                    }
                                    else if (kstotRealizacja == 2 && hm == 1)
                                    {
                                        XmlNodeList timeactivity2 = cloneactivitym.SelectNodes("Okres");
                                        int ir = 0;
                                        int kMiesiąca = 0;

                                        // Month labels start at the start month and wrap, with at
                                        // most twelve written: start month 4 gives 4 through 12,
                                        // then 1, 2 and 3.
                                        kMiesiąca = miesiacPocz;
                                        foreach (XmlNode basic in timeactivity2)
                                        {
                                            if (ir == 12)
                                            {
                                                break;
                                            }


                                            if (kMiesiąca > 12)
                                            {
                                                int kMiesiąca2 = kMiesiąca - 12;
                                                ((XmlElement)basic).SetAttribute("val", kMiesiąca2.ToString());
                                            }
                                            else
                                            {
                                                ((XmlElement)basic).SetAttribute("val", kMiesiąca.ToString());
                                            }
                                            ir++;
                                            kMiesiąca++;
                                        }


                                    }
                                    else
                                    {

                                        XmlNodeList timeact = cloneactivitym.SelectNodes("Okres");
                                        foreach (XmlNode tact in timeact)
                                        {
                                            if (((XmlElement)tact).GetAttribute("val") == "checked")
                                            {
                                                ((XmlElement)tact).SetAttribute("val", "unchecked");
                                            }
                                            else if (((XmlElement)tact).GetAttribute("val") == "unchecked")
                                            {
                                                ;
                                            }
                                            else
                                            {
                                                ((XmlElement)tact).SetAttribute("val", "");
                                            }
                                        }
                                        // Beneficjent values are set to "0" here, whereas the
                                        // short-period path empties them.
                                        XmlNodeList timeactiv = cloneactivitym.SelectNodes("Beneficjent");
                                        foreach (XmlNode tas in timeactiv)
                                        {
                                            ((XmlElement)tas).SetAttribute("val", "0");
                                        }

                                    }


                                }
                                else
                                {
                                    // Later years are cloned from the first Rok and get break
                                    // marks as in the short-period path. A clone not marked "3"
                                    // gets "0". Otherwise every element up to three levels under
                                    // the Etap loses any mark other than "3".
                                    XmlElement cloneactivitym = (XmlElement)iln.SelectSingleNode("Rok").Clone();
                                    foreach (XmlNode it in cloneactivitym.ChildNodes)
                                    {

                                        XmlElement el = ((XmlElement)it);
                                        if (el.GetAttribute("break") == "3")
                                        {
                                            el.SetAttribute("break", "0");
                                        }
                                    }

                                    // Each appended year's header cell gets the start year plus i,
                                    // e.g. 2022 and 2023 for a start in 2021.
                                    if (kstotRealizacja == 0 && hm == 1)
                                    {
                                        cloneactivitym.SetAttribute("val", (począteklataBudzetu.Year + i).ToString());
                                    }

                                    if (((XmlElement)iln).GetAttribute("break") == "1")
                                    {
                                        cloneactivitym.SetAttribute("break", "0");
                                    }

                                    XmlNodeList ntt = iln.SelectNodes("Rok");
                                    XmlNode lastp = ntt[ntt.Count - 1];
                                    iln.InsertAfter(cloneactivitym, lastp);

                                    if (cloneactivitym.GetAttribute("break") != "3")
                                    {
                                        cloneactivitym.SetAttribute("break", "0");
                                    }
                                    else if (cloneactivitym.ChildNodes != null)
                                    {
                                        foreach (XmlNode ch2 in iln.ChildNodes)
                                        {
                                            if (((XmlElement)ch2).GetAttribute("break") != "3")
                                            {
                                                ((XmlElement)ch2).SetAttribute("break", "0");
                                            }
                                            if (((XmlElement)ch2).GetAttribute("break") == "2")
                                            {
                                                ((XmlElement)ch2).SetAttribute("break", "1");
                                            }

                                            foreach (XmlNode ch3 in ch2.ChildNodes)
                                            {
                                                if (((XmlElement)ch3).GetAttribute("break") != "3")
                                                {
                                                    ((XmlElement)ch3).SetAttribute("break", "0");
                                                }
                                                if (((XmlElement)ch3).GetAttribute("break") == "2")
                                                {
                                                    ((XmlElement)ch3).SetAttribute("break", "1");
                                                }


                                                foreach (XmlNode ch4 in ch3.ChildNodes)
                                                {
                                                    if (((XmlElement)ch4).GetAttribute("break") != "3")
                                                    {
                                                        ((XmlElement)ch4).SetAttribute("break", "0");
                                                    }
                                                    if (((XmlElement)ch4).GetAttribute("break") == "2")
                                                    {
                                                        ((XmlElement)ch4).SetAttribute("break", "1");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                kstotRealizacja++;
                            }

                            kstotRealizacja2++;
                        }

                        hm++;

                    }


                }




                //usunięcie ostatnich okresów
                XmlNodeList etapyharm23 = xmlDoc.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu");
                // Final trimming for this path: the first appended year and the last year of each
                // Etap lose cells. hm23 numbers the stages and kstotRealizacja23 counts every
                // Etap. hm23 1 together with kstotRealizacja23 1 is the header Etap holding the
                // year labels.
                int hm23 = 0;
                foreach (XmlNode etap in etapyharm23)
                {
                    XmlNodeList ilosc = etap.SelectNodes("Etap");

                    int kstotRealizacja23 = 0;

                    foreach (XmlNode iln in ilosc)
                    {
                        XmlNodeList ostatnieLata = iln.SelectNodes("Rok");
                        // With four or more Rok, i.e. three or more years, the Rok at index 2 (the
                        // first appended year) and the last Rok are different nodes.
                        if (ostatnieLata.Count > 3)
                        {
                            XmlNode drugiROK = ostatnieLata[2];
                            if (ostatnieLata.Count > 3)
                            {
                                // Leading cells of the Rok at index 2 are removed according to the
                                // start month: 4–6 drops one, 7–9 two and 10–12 three. The header
                                // year cell then gets colspan 3, 2 or 1 for the cells left. A
                                // start in February or March removes nothing.
                                if (miesiacPocz > 3 && miesiacPocz < 7)
                                {
                                    XmlNodeList EtapMiesiące = drugiROK.SelectNodes("Okres");
                                    if (EtapMiesiące.Count > 0)
                                    {
                                        drugiROK.RemoveChild(EtapMiesiące[0]);
                                    }
                                    XmlNodeList BenefMiesiące = drugiROK.SelectNodes("Beneficjent");
                                    if (BenefMiesiące.Count > 0)
                                    {
                                        drugiROK.RemoveChild(BenefMiesiące[0]);
                                    }
                                    // Example: a start in June keeps cells 1 to 3 of the Rok at
                                    // index 2, with colspan 3.
                                    if (hm23 == 1 && kstotRealizacja23 == 1)
                                    {
                                        ((XmlElement)drugiROK).SetAttribute("colspan", "3");
                                    }
                                }
                                else if (miesiacPocz > 6 && miesiacPocz < 10)
                                {

                                    XmlNodeList EtapMiesiące = drugiROK.SelectNodes("Okres");
                                    if (EtapMiesiące.Count > 0)
                                    {
                                        drugiROK.RemoveChild(EtapMiesiące[1]);
                                        drugiROK.RemoveChild(EtapMiesiące[0]);
                                    }
                                    XmlNodeList BenefMiesiące = drugiROK.SelectNodes("Beneficjent");
                                    if (BenefMiesiące.Count > 0)
                                    {
                                        drugiROK.RemoveChild(BenefMiesiące[1]);
                                        drugiROK.RemoveChild(BenefMiesiące[0]);
                                    }
                                    if (hm23 == 1 && kstotRealizacja23 == 1)
                                    {
                                        ((XmlElement)drugiROK).SetAttribute("colspan", "2");
                                    }
                                }
                                else if (miesiacPocz > 9 && miesiacPocz < 13)
                                {

                                    // A start in October to December leaves only the last cell,
                                    // with colspan 1.
                                    XmlNodeList EtapMiesiące = drugiROK.SelectNodes("Okres");
                                    if (EtapMiesiące.Count > 0)
                                    {
                                        drugiROK.RemoveChild(EtapMiesiące[2]);
                                        drugiROK.RemoveChild(EtapMiesiące[1]);
                                        drugiROK.RemoveChild(EtapMiesiące[0]);
                                    }
                                    XmlNodeList BenefMiesiące = drugiROK.SelectNodes("Beneficjent");
                                    if (BenefMiesiące.Count > 0)
                                    {
                                        drugiROK.RemoveChild(BenefMiesiące[2]);
                                        drugiROK.RemoveChild(BenefMiesiące[1]);
                                        drugiROK.RemoveChild(BenefMiesiące[0]);
                                    }
                                    if (hm23 == 1 && kstotRealizacja23 == 1)
                                    {
                                        ((XmlElement)drugiROK).SetAttribute("colspan", "1");
                                    }

                                }

                            }


                            // The last year keeps the cells up to the end month's group and gets
                            // header colspan 1, 2 or 3. An end in October to December keeps all
                            // four cells and sets no colspan.
                            XmlNode ostatniERok = ostatnieLata[ostatnieLata.Count - 1];

                            if (miesiacKon > 0 && miesiacKon < 4)
                            {
                                XmlNodeList EtapMiesiące = ostatniERok.SelectNodes("Okres");
                                if (EtapMiesiące.Count > 0)
                                {
                                    ostatniERok.RemoveChild(EtapMiesiące[3]);
                                    ostatniERok.RemoveChild(EtapMiesiące[2]);
                                    ostatniERok.RemoveChild(EtapMiesiące[1]);
                                }
                                XmlNodeList BenefMiesiące = ostatniERok.SelectNodes("Beneficjent");
                                if (BenefMiesiące.Count > 0)
                                {
                                    ostatniERok.RemoveChild(BenefMiesiące[3]);
                                    ostatniERok.RemoveChild(BenefMiesiące[2]);
                                    ostatniERok.RemoveChild(BenefMiesiące[1]);
                                }
                                if (hm23 == 1 && kstotRealizacja23 == 1)
                                {
                                    ((XmlElement)ostatniERok).SetAttribute("colspan", "1");
                                }
                            }
                            else if (miesiacKon > 3 && miesiacKon < 7)
                            {

                                // An end in April to June keeps cells 0 and 1, with colspan 2.
                                XmlNodeList EtapMiesiące = ostatniERok.SelectNodes("Okres");
                                if (EtapMiesiące.Count > 0)
                                {
                                    ostatniERok.RemoveChild(EtapMiesiące[3]);
                                    ostatniERok.RemoveChild(EtapMiesiące[2]);

                                }
                                XmlNodeList BenefMiesiące = ostatniERok.SelectNodes("Beneficjent");
                                if (BenefMiesiące.Count > 0)
                                {
                                    ostatniERok.RemoveChild(BenefMiesiące[3]);
                                    ostatniERok.RemoveChild(BenefMiesiące[2]);
                                }
                                if (hm23 == 1 && kstotRealizacja23 == 1)
                                {
                                    ((XmlElement)ostatniERok).SetAttribute("colspan", "2");
                                }
                            }
                            else if (miesiacKon > 6 && miesiacKon < 10)
                            {

                                XmlNodeList EtapMiesiące = ostatniERok.SelectNodes("Okres");
                                if (EtapMiesiące.Count > 0)
                                {
                                    ostatniERok.RemoveChild(EtapMiesiące[3]);


                                }
                                XmlNodeList BenefMiesiące = ostatniERok.SelectNodes("Beneficjent");
                                if (BenefMiesiące.Count > 0)
                                {
                                    ostatniERok.RemoveChild(BenefMiesiące[3]);
                                }
                                if (hm23 == 1 && kstotRealizacja23 == 1)
                                {
                                    ((XmlElement)ostatniERok).SetAttribute("colspan", "3");
                                }
                            }




                        }

                        else if (ostatnieLata.Count == 3)
                        {

                            // With exactly three Rok the period covers two years. Index 2 is both
                            // the second and the last year, so ostatniERok and sectypSort are the
                            // same node and receive both trims.
                            XmlNode ostatniERok = ostatnieLata[ostatnieLata.Count - 1];

                            XmlNode sectypSort = ostatnieLata[2];

                            // The end month is applied first, removing trailing cells as in the
                            // longer case.
                            if (miesiacKon > 0 && miesiacKon < 4)
                            {
                                XmlNodeList EtapMiesiące = ostatniERok.SelectNodes("Okres");
                                if (EtapMiesiące.Count > 0)
                                {
                                    ostatniERok.RemoveChild(EtapMiesiące[3]);
                                    ostatniERok.RemoveChild(EtapMiesiące[2]);
                                    ostatniERok.RemoveChild(EtapMiesiące[1]);
                                }
                                XmlNodeList BenefMiesiące = ostatniERok.SelectNodes("Beneficjent");
                                if (BenefMiesiące.Count > 0)
                                {
                                    ostatniERok.RemoveChild(BenefMiesiące[3]);
                                    ostatniERok.RemoveChild(BenefMiesiące[2]);
                                    ostatniERok.RemoveChild(BenefMiesiące[1]);
                                }
                                if (hm23 == 1 && kstotRealizacja23 == 1)
                                {
                                    ((XmlElement)ostatniERok).SetAttribute("colspan", "1");
                                }
                            }
                            else if (miesiacKon > 3 && miesiacKon < 7)
                            {

                                XmlNodeList EtapMiesiące = ostatniERok.SelectNodes("Okres");
                                if (EtapMiesiące.Count > 0)
                                {
                                    ostatniERok.RemoveChild(EtapMiesiące[3]);
                                    ostatniERok.RemoveChild(EtapMiesiące[2]);

                                }
                                XmlNodeList BenefMiesiące = ostatniERok.SelectNodes("Beneficjent");
                                if (BenefMiesiące.Count > 0)
                                {
                                    ostatniERok.RemoveChild(BenefMiesiące[3]);
                                    ostatniERok.RemoveChild(BenefMiesiące[2]);
                                }
                                if (hm23 == 1 && kstotRealizacja23 == 1)
                                {
                                    ((XmlElement)ostatniERok).SetAttribute("colspan", "2");
                                }
                            }
                            else if (miesiacKon > 6 && miesiacKon < 10)
                            {

                                XmlNodeList EtapMiesiące = ostatniERok.SelectNodes("Okres");
                                if (EtapMiesiące.Count > 0)
                                {
                                    ostatniERok.RemoveChild(EtapMiesiące[3]);

                                }
                                XmlNodeList BenefMiesiące = ostatniERok.SelectNodes("Beneficjent");
                                if (BenefMiesiące.Count > 0)
                                {
                                    ostatniERok.RemoveChild(BenefMiesiące[3]);
                                }

                                if (hm23 == 1 && kstotRealizacja23 == 1)
                                {
                                    ((XmlElement)ostatniERok).SetAttribute("colspan", "3");
                                }
                            }

                            // The start month then removes leading cells from what is left,
                            // re-reading the lists after the first trim. Number the month groups
                            // 1–3, 4–6, 7–9 and 10–12 as 1 to 4. The header colspans below then
                            // work out to end group minus start group plus one, never below 0.
                            // Example: start May, end August gives 3 - 2 + 1 = 2, while start
                            // November, end February gives 0.
                            if (miesiacPocz > 0 && miesiacPocz < 4)
                            {
                                // A start in February or March removes no leading cells. The
                                // colspan is then simply the number of cells the end month left,
                                // from 1 to 4.
                                if (hm23 == 1 && kstotRealizacja23 == 1)
                                {
                                    if (miesiacKon > 0 && miesiacKon < 4)
                                    {
                                        ((XmlElement)sectypSort).SetAttribute("colspan", "1");
                                    }
                                    else if (miesiacKon > 3 && miesiacKon < 7)
                                    {
                                        ((XmlElement)sectypSort).SetAttribute("colspan", "2");
                                    }
                                    else if (miesiacKon > 6 && miesiacKon < 10)
                                    {
                                        ((XmlElement)sectypSort).SetAttribute("colspan", "3");
                                    }
                                    else if (miesiacKon > 9 && miesiacKon < 13)
                                    {
                                        ((XmlElement)sectypSort).SetAttribute("colspan", "4");
                                    }
                                }


                            }
                            else if (miesiacPocz > 3 && miesiacPocz < 7)
                            {

                                // A start in April to June removes the first remaining Okres and
                                // Beneficjent.
                                XmlNodeList EtapMiesiące = sectypSort.SelectNodes("Okres");
                                if (EtapMiesiące.Count > 0)
                                {
                                    sectypSort.RemoveChild(EtapMiesiące[0]);

                                }
                                XmlNodeList BenefMiesiące = sectypSort.SelectNodes("Beneficjent");
                                if (BenefMiesiące.Count > 0)
                                {
                                    sectypSort.RemoveChild(BenefMiesiące[0]);
                                }

                                if (hm23 == 1 && kstotRealizacja23 == 1)
                                {
                                    if (miesiacKon > 0 && miesiacKon < 4)
                                    {
                                        ((XmlElement)sectypSort).SetAttribute("colspan", "0");
                                    }
                                    else if (miesiacKon > 3 && miesiacKon < 7)
                                    {
                                        ((XmlElement)sectypSort).SetAttribute("colspan", "1");
                                    }
                                    else if (miesiacKon > 6 && miesiacKon < 10)
                                    {
                                        ((XmlElement)sectypSort).SetAttribute("colspan", "2");
                                    }
                                    else if (miesiacKon > 9 && miesiacKon < 13)
                                    {
                                        ((XmlElement)sectypSort).SetAttribute("colspan", "3");
                                    }
                                }


                            }
                            else if (miesiacPocz > 6 && miesiacPocz < 10)
                            {

                                // A start in July to September removes the first two remaining
                                // cells of each kind.
                                XmlNodeList EtapMiesiące = sectypSort.SelectNodes("Okres");
                                if (EtapMiesiące.Count > 0)
                                {
                                    sectypSort.RemoveChild(EtapMiesiące[1]);
                                    sectypSort.RemoveChild(EtapMiesiące[0]);

                                }
                                XmlNodeList BenefMiesiące = sectypSort.SelectNodes("Beneficjent");
                                if (BenefMiesiące.Count > 0)
                                {
                                    sectypSort.RemoveChild(BenefMiesiące[1]);
                                    sectypSort.RemoveChild(BenefMiesiące[0]);
                                }


                                if (hm23 == 1 && kstotRealizacja23 == 1)
                                {
                                    if (miesiacKon > 0 && miesiacKon < 4)
                                    {
                                        ((XmlElement)sectypSort).SetAttribute("colspan", "0");
                                    }
                                    else if (miesiacKon > 3 && miesiacKon < 7)
                                    {
                                        ((XmlElement)sectypSort).SetAttribute("colspan", "0");
                                    }
                                    else if (miesiacKon > 6 && miesiacKon < 10)
                                    {
                                        ((XmlElement)sectypSort).SetAttribute("colspan", "1");
                                    }
                                    else if (miesiacKon > 9 && miesiacKon < 13)
                                    {
                                        ((XmlElement)sectypSort).SetAttribute("colspan", "2");
                                    }
                                }


                            }
                            else if (miesiacPocz > 9 && miesiacPocz < 13)
                            {

                                // A start in October to December removes the first three remaining
                                // cells of each kind.
                                XmlNodeList EtapMiesiące = sectypSort.SelectNodes("Okres");
                                if (EtapMiesiące.Count > 0)
                                {
                                    sectypSort.RemoveChild(EtapMiesiące[2]);
                                    sectypSort.RemoveChild(EtapMiesiące[1]);
                                    sectypSort.RemoveChild(EtapMiesiące[0]);

                                }
                                XmlNodeList BenefMiesiące = sectypSort.SelectNodes("Beneficjent");
                                if (BenefMiesiące.Count > 0)
                                {
                                    sectypSort.RemoveChild(BenefMiesiące[2]);
                                    sectypSort.RemoveChild(BenefMiesiące[1]);
                                    sectypSort.RemoveChild(BenefMiesiące[0]);
                                }

                                if (hm23 == 1 && kstotRealizacja23 == 1)
                                {
                                    if (miesiacKon > 0 && miesiacKon < 4)
                                    {
                                        ((XmlElement)sectypSort).SetAttribute("colspan", "0");
                                    }
                                    else if (miesiacKon > 3 && miesiacKon < 7)
                                    {
                                        ((XmlElement)sectypSort).SetAttribute("colspan", "0");
                                    }
                                    else if (miesiacKon > 6 && miesiacKon < 10)
                                    {
                                        ((XmlElement)sectypSort).SetAttribute("colspan", "0");
                                    }
                                    else if (miesiacKon > 9 && miesiacKon < 13)
                                    {
                                        ((XmlElement)sectypSort).SetAttribute("colspan", "1");
                                    }
                                }


                            }



                        }


                        kstotRealizacja23++;
                    }
                    hm23++;




                }
            }

            // Final pass for the three regeneration paths. Every Okres under any Rok of the first
            // stage gets break "1" unless it carries "3", overwriting "0" marks set above.
            // ListaEtapowHarm still refers to that stage, which stays in the document because
            // these paths change only its descendants.
            XmlNode listtypCheck = ListaEtapowHarm[0];



            XmlNodeList OkresyMiesięczneClone = listtypCheck.SelectNodes("Etap/Rok/Okres");
            foreach (XmlNode litera in OkresyMiesięczneClone)
            {
                XmlElement newlivm = (XmlElement)litera;
                if (newlivm.GetAttribute("break") != "3")
                {
                    newlivm.SetAttribute("break", "1");
                }
            }

            // Beneficjent cells of the first stage get the same mark.
            XmlNodeList BenefmiesięczneClone = listtypCheck.SelectNodes("Etap/Rok/Beneficjent");
            foreach (XmlNode litera in BenefmiesięczneClone)
            {
                XmlElement benefmc = (XmlElement)litera;
                if (benefmc.GetAttribute("break") != "3")
                {
                    benefmc.SetAttribute("break", "1");
                }
            }

        }
    
    }
}
