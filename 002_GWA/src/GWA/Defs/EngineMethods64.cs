/*
 * Keeps an application XML document consistent after edits: the tasks under
 * Wniosek/KlasyfikacjaProjektu/Zadania decide which rows exist in three sections, the schedule
 * (HarmonogramRealizacjiProjektu), the budget summary (BudzetProjektu/KategoriaWydatku) and the
 * detailed budget (SzczegolowyBudzetProjektu), and totals are then copied from the detailed budget
 * into the summary. SynchroWithDetailedBudget is the entry point and runs the steps in a fixed
 * order: trim leading zeros in indicator values, add, rename and delete task rows in the three
 * sections, recompute participant totals, call WyliczWartoscWskaznikowOgolem, then copy sums year
 * by year. Each section sync follows the same pattern. It clones a template row for a task whose
 * guid has no row, refreshes the name of a row that exists, and deletes rows whose guid matches no
 * non-template task. The synchronisation methods keep no state of their own; they change the
 * passed document in place, and only a status code comes back.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;


namespace GWA.Defs
{
    public partial class EngineMethods64 : EngineMethods53
    {
        #region SYNCHRONIZACJA ZAKŁADEK BUDŻETU I HARMONOGRAMU Z CHARAKTERYSTYKĄ PROJEKTU
       
        /// <summary>
        /// Synchronizuje etapy harmonogramu projektu z zadaniami z Charakterystyki Projektu.
        /// </summary>
        /// <param name="_xmlDoc">Document</param>
        protected void SynchronizacjaHarmonogramuZCharakterystyka(XmlDocClass _xmlDoc)
        {
            // The local is only another reference to the same document, so every change below
            // edits the caller's document.
            XmlDocClass xmlDoc = _xmlDoc;
            // Only tasks with rodzaj 'Normal' get stages added, and their document order is the
            // order in which new stages are placed.
            XmlNodeList xCharakterystykaZadania = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj='Normal']");
            XmlNode xHarmonogram = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram");
            // The stage selected by this fixed guidZadanie is the template cloned for new tasks
            // and the anchor after which the first task's stage goes; if it is missing, Clone
            // throws and SynchroWithDetailedBudget returns -2.
            XmlNode xEtapTemplate = xHarmonogram.SelectSingleNode("EtapHarmonogramu[@guidZadanie='00000000000000000000000000000000']");
            // This list feeds the deletion pass below; an XPath != test is false when the
            // attribute is absent, so a stage without guidZadanie is never selected and never
            // deleted.
            XmlNodeList xEtapyWHarmonogramie = xHarmonogram.SelectNodes("EtapHarmonogramu[@guidZadanie!='' and @guidZadanie!='00000000000000000000000000000000']");

            for (int i = 0; i < xCharakterystykaZadania.Count; ++i)
            {
                // Looking up the task's guid decides between adding a new stage and renaming an
                // existing one.
                XmlNode xEtap = xHarmonogram.SelectSingleNode("EtapHarmonogramu[@guidZadanie = '" + xCharakterystykaZadania[i].Attributes["guid"].Value.ToString() + "']");
                if (xEtap == null)
                {
                    // Clone copies the template's whole subtree, so the new stage starts with
                    // whatever values the template holds apart from the two set below.
                    XmlNode xNowyEtap = xEtapTemplate.Clone();
                    xNowyEtap.Attributes["guidZadanie"].Value = xCharakterystykaZadania[i].Attributes["guid"].Value;
                    // The template must contain Etap[1]/Opis with a val attribute, or this line
                    // throws.
                    xNowyEtap.SelectSingleNode("Etap[1]/Opis").Attributes["val"].Value = xCharakterystykaZadania[i].Attributes["val"].Value;

                    // wstawiamy w odpowiednie miejsce w harmonogramie
                    if (i == 0)
                    {
                        // The first task's stage goes directly after the template.
                        xHarmonogram.InsertAfter(xNowyEtap, xEtapTemplate);
                    }
                    else
                    {
                        // Later stages go after item i-1 of the current non-template stages, which
                        // is the stage just before by position. Example: tasks A, B, C and a
                        // schedule holding template, A, C; for B (i = 1) the list is [A, C], item
                        // 0 is A, and the result is template, A, B, C. The list is queried afresh
                        // on each pass because insertions change it.
                        xHarmonogram.InsertAfter(xNowyEtap, xHarmonogram.SelectNodes("EtapHarmonogramu[@guidZadanie!='' and @guidZadanie!='00000000000000000000000000000000']")[i-1]);
                    }
                }
                else
                {
                    // An existing stage only gets its first grandchild's val replaced with the
                    // task name; that node is found by position, not by name, and the update is
                    // skipped when the first child has no children.
                    if (xEtap.FirstChild.FirstChild != null)
                    {
                        xEtap.FirstChild.FirstChild.Attributes["val"].Value = xCharakterystykaZadania[i].Attributes["val"].Value;
                    }
                }
            }

            // Usuń zadania z HR, które nie występują na CH
            List<XmlNode> zadaniaDoUsuniecia = new List<XmlNode>();
            if (xEtapyWHarmonogramie != null)
            {
                foreach (XmlNode xEtap in xEtapyWHarmonogramie)
                {
                    // A stage is kept when any task whose rodzaj is not 'Template' has its guid,
                    // so tasks of another rodzaj than 'Normal' keep their stage although none is
                    // added for them above; a task with no rodzaj attribute does not count,
                    // because != on a missing attribute is false.
                    if (xmlDoc.DocumentElement.SelectSingleNode("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj!='Template' and @guid = '" + xEtap.Attributes["guidZadanie"].Value.ToString() + "']") == null)
                    {
                        zadaniaDoUsuniecia.Add(xEtap);
                    }
                }
            }
            // Stages are removed only after the scan, so the list being enumerated is not changed
            // during enumeration.
            foreach (XmlNode xEtapToDelete in zadaniaDoUsuniecia)
            {
                xHarmonogram.RemoveChild(xEtapToDelete);
            }

        }
        /// <summary>
        /// Metoda synchronizuje budżet projektu na podstawie charakterystyki
        /// </summary>
        /// <param name="_xmlDoc">Document</param>
        protected void SynchronizacjaBudzetProjektuZCharakterystyka(XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;
            XmlNodeList xCharakterystykaZadania = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj='Normal']");
            // Summary budget rows are the Kategoria children of KategoriaWydatku, and the first of
            // them serves as the template.
            XmlNode xBudzetProjektu = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku");
            XmlNode xBudzetProjektuKategoriaTemplate = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria[position()=1]");
            // Only rows after the template whose inner Kategoria is marked desc 'Zadanie' are
            // deletion candidates, so fixed summary rows are never removed.
            XmlNodeList xZadaniaWBudzecieProjektu = xBudzetProjektu.SelectNodes("Kategoria[position()>1 and ./Kategoria/@desc='Zadanie']");

            for (int i = 0; i < xCharakterystykaZadania.Count; ++i)
            {
                // In the budget the guid sits on the row itself, not in a guidZadanie attribute as
                // in the schedule.
                XmlNode xBudzetProjektuKategoria = xBudzetProjektu.SelectSingleNode("Kategoria[@guid = '" + xCharakterystykaZadania[i].Attributes["guid"].Value.ToString() + "']");
                if (xBudzetProjektuKategoria == null)
                {
                    XmlNode xBudzetProjektuNowaKategoria = xBudzetProjektuKategoriaTemplate.Clone();
                    xBudzetProjektuNowaKategoria.Attributes["guid"].Value = xCharakterystykaZadania[i].Attributes["guid"].Value;
                    // The row's first child holds the task name in val; the template needs a guid
                    // attribute, or setting it above throws.
                    xBudzetProjektuNowaKategoria.FirstChild.Attributes["val"].Value = xCharakterystykaZadania[i].Attributes["val"].Value;

                    XmlNode xInsertAfter = null;
                    if (i == 0)
                    {
                        xInsertAfter = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria[./Kategoria/@val='4.1.1.2 w tym kwoty ryczałtowe']");
                    }
                    else
                    {
                        // Item i is used, not i-1: this query has no position()>1 guard, so when
                        // the template row itself carries desc 'Zadanie' it is item 0. Example:
                        // rows template, A, C and task B at i = 1 give [template, A, C]; item 1 is
                        // A, so B lands after A.
                        xInsertAfter = xmlDoc.DocumentElement.SelectNodes("Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria[./Kategoria/@desc='Zadanie']")[i];
                    }

                    xBudzetProjektu.InsertAfter(xBudzetProjektuNowaKategoria, xInsertAfter);
                }
                else
                {
                    // An existing row just has its name refreshed from the task.
                    xBudzetProjektuKategoria.FirstChild.Attributes["val"].Value = xCharakterystykaZadania[i].Attributes["val"].Value;
                }
            }

            // Usuń kategorie z modułu budżet, które nie mają odzwierciedlenia w charakterystyce
            List<XmlNode> zadaniaDoUsuniecia = new List<XmlNode>();
            if (xZadaniaWBudzecieProjektu != null)
            {
                foreach (XmlNode xKategoria in xZadaniaWBudzecieProjektu)
                {
                    // The same keep rule as in the schedule applies: any task whose rodzaj is not
                    // 'Template' and which has this guid keeps the row.
                    if (xmlDoc.DocumentElement.SelectSingleNode("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj!='Template' and @guid = '" + xKategoria.Attributes["guid"].Value.ToString() + "']") == null)
                    {
                        zadaniaDoUsuniecia.Add(xKategoria);
                    }
                }
            }
            foreach (XmlNode xZadanie in zadaniaDoUsuniecia)
            {
                xBudzetProjektu.RemoveChild(xZadanie);
            }

        }
        
        /// <summary>
        /// Metoda synchronizuje szczegółowy budżet projektu na podstawie charakterystyki
        /// </summary>
        /// <param name="_xmlDoc">Document</param>
        protected void SynchronizacjaSzczegolowyBudzetProjektuZCharakterystyka(XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;
            XmlNodeList xCharakterystykaZadania = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj='Normal']");
            // Each task is treated as a block of consecutive Kategoria rows sharing the task's
            // guid, headed by a row whose inner Kategoria is marked desc 'Zadanie'.
            XmlNode xSzczegolowyBudzetProjektu = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu");
            // There are two templates: the first row is cloned as a task's heading and the second
            // as the first entry beneath it.
            XmlNode xSzczegolowyBudzetProjektuRodzajTemplate = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[position()=1]");
            XmlNode xSzczegolowyBudzetProjektuZadanieNormalTemplate = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[position()=2]");
            // Only headings after the first row are deletion candidates; the fixed rows never
            // carry desc 'Zadanie' in a way this filter picks up unless marked so.
            XmlNodeList xZadaniaWSzczegolowymBudzecieProjektu = xSzczegolowyBudzetProjektu.SelectNodes("Kategoria[position()>1 and ./Kategoria/@desc='Zadanie']");

            for (int i = 0; i < xCharakterystykaZadania.Count; ++i)
            {
                XmlNode xBudzetProjektuKategoria = xSzczegolowyBudzetProjektu.SelectSingleNode("Kategoria[@guid = '" + xCharakterystykaZadania[i].Attributes["guid"].Value.ToString() + "']");
                if (xBudzetProjektuKategoria == null)
                {
                    // Both clones get the task's guid, but only the heading gets the task name.
                    XmlNode xSzczegolowyBudzetProjektuRodzaj = xSzczegolowyBudzetProjektuRodzajTemplate.Clone();
                    xSzczegolowyBudzetProjektuRodzaj.Attributes["guid"].Value = xCharakterystykaZadania[i].Attributes["guid"].Value;
                    xSzczegolowyBudzetProjektuRodzaj.FirstChild.Attributes["val"].Value = xCharakterystykaZadania[i].Attributes["val"].Value;
                    XmlNode xSzczegolowyBudzetProjektuZadanieNormal = xSzczegolowyBudzetProjektuZadanieNormalTemplate.Clone();
                    xSzczegolowyBudzetProjektuZadanieNormal.Attributes["guid"].Value = xCharakterystykaZadania[i].Attributes["guid"].Value;

                    XmlNode xInsertAfter = null;
                    if (i == 0)
                    {
                        // The first task's heading follows the 'KOSZTY BEZPOŚREDNIE (4.1.1)' row.
                        xInsertAfter = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[./Kategoria/@val='KOSZTY BEZPOŚREDNIE (4.1.1)']");
                        xSzczegolowyBudzetProjektu.InsertAfter(xSzczegolowyBudzetProjektuRodzaj, xInsertAfter);
                    }
                    else
                    {
                        // For later tasks, item i of the headings is taken, with the same offset
                        // as in the summary budget, and then the last row sharing its guid. The
                        // new block therefore goes after the whole block of the preceding task
                        // rather than inside it. Example: headings [template, A, C] and A's rows
                        // A-head, A-row1, A-row2; adding B at i = 1 picks A-head, then A-row2, so
                        // B's rows follow A-row2.
                        xInsertAfter = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[./Kategoria/@desc='Zadanie']")[i];
                        XmlNodeList xKategoriaFirst = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@guid='" + xInsertAfter.Attributes["guid"].Value + "']");
                        xInsertAfter = xKategoriaFirst[xKategoriaFirst.Count - 1];
                        xSzczegolowyBudzetProjektu.InsertAfter(xSzczegolowyBudzetProjektuRodzaj, xInsertAfter);
                    }
                    // In both branches the entry row is inserted after the heading, giving heading
                    // then entry.
                    xSzczegolowyBudzetProjektu.InsertAfter(xSzczegolowyBudzetProjektuZadanieNormal, xSzczegolowyBudzetProjektuRodzaj);
                }
                else
                {
                    // An existing heading only has its name refreshed; the rows beneath it are
                    // left alone.
                    xBudzetProjektuKategoria.FirstChild.Attributes["val"].Value = xCharakterystykaZadania[i].Attributes["val"].Value;
                }
            }

            // Usuń kategorie z modułu budżet, które nie mają odzwierciedlenia w charakterystyce
            List<XmlNode> zadaniaDoUsuniecia = new List<XmlNode>();
            if (xZadaniaWSzczegolowymBudzecieProjektu != null)
            {
                foreach (XmlNode xKategoria in xZadaniaWSzczegolowymBudzecieProjektu)
                {
                    if (xmlDoc.DocumentElement.SelectSingleNode("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj!='Template' and @guid = '" + xKategoria.Attributes["guid"].Value.ToString() + "']") == null)
                    {
                        zadaniaDoUsuniecia.Add(xKategoria);
                    }
                }
            }
            foreach (XmlNode xZadanie in zadaniaDoUsuniecia)
            {
                // Deletion removes the whole block, every row carrying the guid and not just the
                // heading, walking from the last row back.
                XmlNodeList kategorieZDanymUUID = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@guid='" + xZadanie.Attributes["guid"].Value.ToString() + "']");
                // The Count check also covers a guid whose rows an earlier pass has already
                // removed.
                if (kategorieZDanymUUID.Count > 0)
                {
                    XmlNode parent = kategorieZDanymUUID[0].ParentNode;
                    for (int j = kategorieZDanymUUID.Count - 1; j >= 0; j--)
                    {
                        parent.RemoveChild(kategorieZDanymUUID[j]);
                    }
                }
            }

        }

        /// <summary>
        /// Recomputes participant counts by sex. K, M and O of each status row are normalised, and
        /// Ogolem K, M and O become the sums of only the Bezrobotni, OsobyNieaktywneZawodowo and
        /// Zatrudnieni rows; the WTym rows are normalised the same way but never added. Example
        /// with column O editing off: Bezrobotni K 3 M 2, OsobyNieaktywneZawodowo K 1 M 4 and
        /// Zatrudnieni K 0 M 5 give O values of 5, 5 and 5, and Ogolem K 4, M 11, O 15. The four
        /// enterprise-size fields are then reset to "0" when their val is not an integer.
        /// </summary>
        protected void WyliczStatusUczestnikaCharakterystyka(XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;
            XmlNode xKlasyfikacjaProjektu = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/KlasyfikacjaProjektu");
            XmlNode xKlasyfikacjaProjektuStatus;
            // Index 0 is K, index 1 is M and index 2 is O; the ref overload adds into this array.
            int[] calosc = new int[] { 0, 0, 0 };

            // Wylicznie ilosci uczestników
            PrzeliczStatusUczestnika(xmlDoc, "Bezrobotni", ref calosc);
            // Calls without the array still rewrite that row's O when editing is off, but their
            // returned counts are discarded.
            PrzeliczStatusUczestnika(xmlDoc, "WTymOsobyDlugotrwaleBezrobotne");
            PrzeliczStatusUczestnika(xmlDoc, "OsobyNieaktywneZawodowo", ref calosc);
            PrzeliczStatusUczestnika(xmlDoc, "WTymOsobyUczaceLubKsztalcaceSie");
            PrzeliczStatusUczestnika(xmlDoc, "Zatrudnieni", ref calosc);
            PrzeliczStatusUczestnika(xmlDoc, "WTymRolnicy");
            PrzeliczStatusUczestnika(xmlDoc, "WTymSamozatrudnieni");
            PrzeliczStatusUczestnika(xmlDoc, "WTymZatrudnieniWMikroprzedsiebiorstwach");
            PrzeliczStatusUczestnika(xmlDoc, "WTymZatrudnieniWMalychPrzedsiebiorstwach");
            PrzeliczStatusUczestnika(xmlDoc, "WTymZatrudnieniWSrednichPrzedsiebiorstwach");
            PrzeliczStatusUczestnika(xmlDoc, "WTymZatrudnieniWDuzychPrzedsiebiorstwach");
            PrzeliczStatusUczestnika(xmlDoc, "WTymZatrudnieniWAdministracjiPublicznej");
            PrzeliczStatusUczestnika(xmlDoc, "WTymZatrudnieniWOrganizacjachPozarzadowych");
            PrzeliczStatusUczestnika(xmlDoc, "WTymPracownicyWGorszymPolozeniu");
            PrzeliczStatusUczestnika(xmlDoc, "WTymCzlonkowieMniejszosciEtnicznychINarodowych");
            PrzeliczStatusUczestnika(xmlDoc, "WTymMigranci");
            PrzeliczStatusUczestnika(xmlDoc, "WTymOsobyNiepelnosprawne");
            PrzeliczStatusUczestnika(xmlDoc, "WTymOsobyZTerenowWiejskich");

            // Zapisanie wyliczonej ilości uczestników w wnioskowanej ilości uczestników ogółem
            xKlasyfikacjaProjektu.SelectSingleNode("Ogolem/K").Attributes["val"].Value = calosc[0].ToString();
            xKlasyfikacjaProjektu.SelectSingleNode("Ogolem/M").Attributes["val"].Value = calosc[1].ToString();           
            xKlasyfikacjaProjektu.SelectSingleNode("Ogolem/O").Attributes["val"].Value = calosc[2].ToString();

            // Sprawdzenie poprawności wprowadzonych wartości, tj. czy jest to liczba całkowita.
            int tempStatus = 0;
            xKlasyfikacjaProjektuStatus = xKlasyfikacjaProjektu.SelectSingleNode("Mikroprzedsiebiorstwa");
            // int.TryParse rejects empty text, decimals and values beyond the Int32 range; such a
            // field is overwritten with "0", while valid values stay as typed.
            if (!int.TryParse(xKlasyfikacjaProjektuStatus.Attributes["val"].Value, out tempStatus))
                xKlasyfikacjaProjektuStatus.Attributes["val"].Value = (tempStatus = 0).ToString();
            xKlasyfikacjaProjektuStatus = xKlasyfikacjaProjektu.SelectSingleNode("MalePrzedsiebiorstwa");
            if (!int.TryParse(xKlasyfikacjaProjektuStatus.Attributes["val"].Value, out tempStatus))
                xKlasyfikacjaProjektuStatus.Attributes["val"].Value = (tempStatus = 0).ToString();
            xKlasyfikacjaProjektuStatus = xKlasyfikacjaProjektu.SelectSingleNode("SredniePrzedsiebiorstwa");
            if (!int.TryParse(xKlasyfikacjaProjektuStatus.Attributes["val"].Value, out tempStatus))
                xKlasyfikacjaProjektuStatus.Attributes["val"].Value = (tempStatus = 0).ToString();
            xKlasyfikacjaProjektuStatus = xKlasyfikacjaProjektu.SelectSingleNode("DuzePrzedsiebiorstwa");
            if (!int.TryParse(xKlasyfikacjaProjektuStatus.Attributes["val"].Value, out tempStatus))
                xKlasyfikacjaProjektuStatus.Attributes["val"].Value = (tempStatus = 0).ToString();
        }

        /// <summary>
        /// Reads K, M and O of one status row as integers and returns them as {K, M, O}; text that
        /// fails int.TryParse counts as 0 and is left unchanged in the document. When
        /// EdycjaKolumnyO is anything but "T", O is recalculated as K + M and written back, so a
        /// hand-typed O survives only while editing of that column is enabled. Example: K "2", M
        /// "abc" and O "9" with editing off give {2, 0, 2}, and O becomes "2".
        /// </summary>
        private int[] PrzeliczStatusUczestnika(XmlDocClass xmlDoc, string nazwaStatusu)
        {
            XmlNode xKlasyfikacjaProjektu = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/KlasyfikacjaProjektu");
            XmlNode xEdycjaKolumnyO = xKlasyfikacjaProjektu.SelectSingleNode("EdycjaKolumnyO");
            bool isEdit = ((XmlElement)xEdycjaKolumnyO).GetAttribute("val") == "T" ? true : false;

            int[] calosc = new int[] { 0, 0, 0 };

            // pobranie estymacji uczestników...
            XmlNode xTempStatusK = xKlasyfikacjaProjektu.SelectSingleNode(nazwaStatusu + "/K");
            XmlNode xTempStatusM = xKlasyfikacjaProjektu.SelectSingleNode(nazwaStatusu + "/M");
            XmlNode xTempStatusO = xKlasyfikacjaProjektu.SelectSingleNode(nazwaStatusu + "/O");
            int.TryParse(xTempStatusK.Attributes["val"].Value, out calosc[0]);
            int.TryParse(xTempStatusM.Attributes["val"].Value, out calosc[1]);
            int.TryParse(xTempStatusO.Attributes["val"].Value, out calosc[2]);

            if (!isEdit)
            {
                // wystąpiło wyłączenie edycji kolumny ogółem, trzeba wyliczyć wartość z K i M i zapisać w Ogółem (O)
                calosc[2] = calosc[0] + calosc[1];
                xTempStatusO.Attributes["val"].Value = calosc[2].ToString();
            }

            return calosc;
        }

        /// <summary>
        /// Adds one status row's {K, M, O} into the caller's running totals. A null array, or one
        /// without exactly three items, is left untouched, but the row is still normalised by the
        /// call below.
        /// </summary>
        private void PrzeliczStatusUczestnika(XmlDocClass xmlDoc, string nazwaStatusu, ref int[] calosc)
        {
            int[] calosc2 = PrzeliczStatusUczestnika(xmlDoc, nazwaStatusu);
            // sprawdzenie czy zostalo przekazane inicjalna struktura wynikowa
            if (calosc != null && calosc.Length == 3)
            {
                calosc[0] += calosc2[0];
                calosc[1] += calosc2[1];
                calosc[2] += calosc2[2];
            }
        }

        /// <summary>
        /// Returns the text from a freshly created CsvManager's RenderCSV; nothing from this object
        /// or any document is passed to it.
        /// </summary>
        public override string RenderCSV()
        {
            GWA.Engine.CsvManager csvManager;
            string csvTemp;
            csvManager = new GWA.Engine.CsvManager();
            csvTemp = csvManager.RenderCSV();
            return csvTemp;
        }

        /// <summary>
        /// Obsługa zdarzenia El_ProjektInnowacyjny
        /// </summary>
        public override void ZmianaProjektuInowacyjnego(XmlDocClass xmlDoc, bool is2mln)
        {
            // Passes the document and the is2mln flag straight to SprawdzTabeleSytuacjeRyzyka;
            // nothing else happens here.
            SprawdzTabeleSytuacjeRyzyka(xmlDoc, is2mln);
        }

        /// <summary>
        /// Strips leading zeros from every child val of the current and target indicator values in
        /// each non-template project goal, then puts back a single 0 when the rest starts with a
        /// decimal point or comma. Examples: "007" becomes "7", "00,5" becomes "0,5", "0.25" stays
        /// "0.25", and "0" or "000" become empty. Values not starting with 0 and children without
        /// val are untouched. A goal with no czyCelGlowny attribute is skipped, because the != test
        /// is false on a missing attribute.
        /// </summary>
        private void RemoveFirstsZeros(XmlDocClass _xmlDoc)
        {
            var celeElements = _xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektu[@czyCelGlowny!='Template']/SzczegolyCelu/WartoscObecnaWskaznika");
            foreach (XmlNode celElement in celeElements)
            {
                foreach (XmlNode childNode in celElement.ChildNodes)
                {
                    if (childNode.Attributes["val"] != null && childNode.Attributes["val"].Value.StartsWith("0"))
                    {
                        childNode.Attributes["val"].Value = childNode.Attributes["val"].Value.TrimStart(new char[] { '0' }); //usuwa wszystkie 0

                        // The length check guards the index below when the value consisted only of
                        // zeros.
                        if (childNode.Attributes["val"].Value.Length != 0)
                        {
                            if (childNode.Attributes["val"].Value[0] == '.' || childNode.Attributes["val"].Value[0] == ',')
                                childNode.Attributes["val"].Value = "0" + childNode.Attributes["val"].Value;
                        }
                    }
                }
            }
            // The target values get the same treatment as the current values above.
            var celeElements2 = _xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektu[@czyCelGlowny!='Template']/SzczegolyCelu/WartoscDocelowaWskaznika");
            foreach (XmlNode celElement in celeElements2)
            {
                foreach (XmlNode childNode in celElement.ChildNodes)
                {
                    if (childNode.Attributes["val"] != null && childNode.Attributes["val"].Value.StartsWith("0"))
                    {
                        childNode.Attributes["val"].Value = childNode.Attributes["val"].Value.TrimStart(new char[] { '0' }); //usuwa wszystkie 0

                        if (childNode.Attributes["val"].Value.Length != 0)
                        {
                            if (childNode.Attributes["val"].Value[0] == '.' || childNode.Attributes["val"].Value[0] == ',')
                                childNode.Attributes["val"].Value = "0" + childNode.Attributes["val"].Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Odpowiedzialna za synchronizację wartości pomiędzy budżetem a harmonogramem projektu i szczegółowym budżetem projektu.
        /// </summary>
        public override int SynchroWithDetailedBudget(XmlDocClass _xmlDoc)
        {
            // A null document returns -1 before anything runs; otherwise the result is 0 on
            // success and -2 when any step throws.
            if (_xmlDoc == null)
                return -1;

            XmlDocClass xmlDoc = _xmlDoc;
            // Nothing is undone on failure: whatever changed before an exception stays in the
            // document. The section syncs must run before the copy below, because the copy pairs
            // summary and detailed task rows by position.
            try
            {
                RemoveFirstsZeros(_xmlDoc);
                SynchronizacjaHarmonogramuZCharakterystyka(_xmlDoc);
                SynchronizacjaBudzetProjektuZCharakterystyka(_xmlDoc);
                SynchronizacjaSzczegolowyBudzetProjektuZCharakterystyka(_xmlDoc);
                WyliczStatusUczestnikaCharakterystyka(_xmlDoc);
                WyliczWartoscWskaznikowOgolem(_xmlDoc);
            
                // From here on, values flow one way, from the detailed budget (BP names) into the
                // summary (KW names). Rows are matched by their label, desc, kind or applyTo
                // markers, and a row that is not found leads to a null reference and a -2 result.
                XmlElement xKategoriaWydatkuOgolem = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku");
                XmlElement elKWOgolem = (XmlElement)xKategoriaWydatkuOgolem.SelectSingleNode("Kategoria[Kategoria/@val='4.1 Koszty ogółem (4.1.1 + 4.1.2)']");
                XmlElement elKWBezposrednie = (XmlElement)xKategoriaWydatkuOgolem.SelectSingleNode("Kategoria[Kategoria/@val='4.1.1 Koszty bezpośrednie']");
                XmlElement elKWPosrednie = (XmlElement)xKategoriaWydatkuOgolem.SelectSingleNode("Kategoria[Kategoria/@val='4.1.2 Koszty pośrednie']");
                // Summary task rows are those marked desc 'Zadanie' with a non-empty guid, in
                // document order.
                XmlNodeList zaLista = xKategoriaWydatkuOgolem.SelectNodes("Kategoria[Kategoria/@desc='Zadanie' and @guid!='']");
                XmlElement elKWPonadNarodowe = (XmlElement)xKategoriaWydatkuOgolem.SelectSingleNode("Kategoria[Kategoria/@desc='PonadNarodowe']");
                XmlElement elKWZarzadzanie = (XmlElement)xKategoriaWydatkuOgolem.SelectSingleNode("Kategoria[Kategoria/@desc='ZarzadzanieProjektem']");
                XmlElement elKWKosztyRyczalt = (XmlElement)xKategoriaWydatkuOgolem.SelectSingleNode("Kategoria[Kategoria/@val='rozliczane ryczałtem']");
                XmlElement elKWCrossFinancingKosztyOgolem = (XmlElement)xKategoriaWydatkuOgolem.SelectSingleNode("Kategoria[Kategoria/@val='4.1.3 Cross-financing w kosztach ogółem']");
                XmlElement elKWCrossFinancingPercent = (XmlElement)xKategoriaWydatkuOgolem.SelectSingleNode("Kategoria[Kategoria/@val='jako % wartości projektu ogółem (4.1.3/4.1)']");
                XmlElement elKWZaStawkaJednostkowa = (XmlElement)xKategoriaWydatkuOgolem.SelectSingleNode("Kategoria[Kategoria/@val='4.1.1.1 w tym stawki jednostkowe']");

                XmlElement xBudzetProjektu = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu");
                XmlElement elBPKosztyOgolem = (XmlElement)xBudzetProjektu.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY OGÓŁEM (4.1)']");
                XmlElement elBPKosztyBezposrednie = (XmlElement)xBudzetProjektu.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY BEZPOŚREDNIE (4.1.1)']");
                XmlElement elBPKosztyPosrednie = (XmlElement)xBudzetProjektu.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY POŚREDNIE (4.1.2)']");
                // Detailed task headings are those with csvType '5' and a non-empty guid other
                // than the two fixed values listed. Item j here is paired with item j of the
                // summary list, so both must hold the same tasks in the same order, and this list
                // must be at least as long, or the copy throws.
                XmlNodeList elBPKosztyZalista = xBudzetProjektu.SelectNodes("Kategoria[@csvType='5' and @guid!='' and @guid!='10000000000000000000000000000000' and @guid!='20000000000000000000000000000000' and Kategoria/@desc='Zadanie']");
                XmlElement elBPKosztyPonadNarodowe = (XmlElement)xBudzetProjektu.SelectSingleNode("Kategoria[Kategoria/@kind='ponadnarodowa']");
                XmlElement elBPKosztyZarzadzanie = (XmlElement)xBudzetProjektu.SelectSingleNode("Kategoria[Kategoria/@kind='zarzadzanie']");
                XmlElement elBPKosztyRyczalt = (XmlElement)xBudzetProjektu.SelectSingleNode("Kategoria[Kategoria/@val='Koszty pośrednie rozliczane ryczałtem']");
                XmlElement elBPKosztyCrossFinance = (XmlElement)xBudzetProjektu.SelectSingleNode("Kategoria[Kategoria/@val='Cross-financing w Kosztach ogółem (4.1.3)']");
                XmlElement elBPKosztyCrossFinancingPercent = (XmlElement)xBudzetProjektu.SelectSingleNode("Kategoria[Kategoria/@applyTo='Cross-financing w Kosztach ogółem (4.1.3)']");
                // Rows with csvType '2' are the source of the unit-rate amounts summed per year
                // below.
                XmlNodeList elBPKategoriaWkladBezposredni = xBudzetProjektu.SelectNodes("Kategoria[@csvType='2']");


                // The number of years comes from the Rok children of 'KOSZTY OGÓŁEM (4.1)'; every
                // paired row must have at least that many Rok entries, or the loops below throw.
                int iloscLat = elBPKosztyOgolem.SelectNodes("Rok").Count;

                // Each KW list is paired with the BP list whose name ends in Cala: year i of the
                // summary row gets the val of the detailed row's Rok i/Suma. Just below, each
                // summary Ogolem is set from the detailed Razem with ',' replaced by '.', so
                // "1234,56" is stored as "1234.56".
                XmlNodeList xBPSumyWiersz1 = elKWOgolem.SelectNodes("Rok");
                XmlNodeList xBPSumyWiersz1Cala = elBPKosztyOgolem.SelectNodes("Rok");
                XmlNodeList xBPSumyWiersz2 = elKWBezposrednie.SelectNodes("Rok");
                XmlNodeList xBPSumyWiersz2Cala = elBPKosztyBezposrednie.SelectNodes("Rok");
                XmlNodeList xBPSumyWiersz3 = elKWPosrednie.SelectNodes("Rok");
                XmlNodeList xBPSumyWiersz3Cala = elBPKosztyPosrednie.SelectNodes("Rok");
                XmlNodeList xBPSumyWiersz4 = elKWPonadNarodowe.SelectNodes("Rok");
                XmlNodeList xBPSumyWiersz4Cala = elBPKosztyPonadNarodowe.SelectNodes("Rok");
                XmlNodeList xBPSumyWiersz5 = elKWZarzadzanie.SelectNodes("Rok");
                XmlNodeList xBPSumyWiersz5Cala = elBPKosztyZarzadzanie.SelectNodes("Rok");
                XmlNodeList xBPSumyWiersz6 = elKWKosztyRyczalt.SelectNodes("Rok");
                XmlNodeList xBPSumyWiersz6Cala = elBPKosztyRyczalt.SelectNodes("Rok");
                XmlNodeList xBPSumyWiersz7 = elKWCrossFinancingKosztyOgolem.SelectNodes("Rok");
                XmlNodeList xBPSumyWiersz7Cala = elBPKosztyCrossFinance.SelectNodes("Rok");
                XmlNodeList xBPSumyWiersz8 = elKWCrossFinancingPercent.SelectNodes("Rok");
                XmlNodeList xBPSumyWiersz8Cala = elBPKosztyCrossFinancingPercent.SelectNodes("Rok");

                ((XmlElement)elKWOgolem.SelectSingleNode("Ogolem")).SetAttribute("val", ((XmlElement)elBPKosztyOgolem.SelectSingleNode("Razem")).GetAttribute("val").Replace(",", "."));
                ((XmlElement)elKWBezposrednie.SelectSingleNode("Ogolem")).SetAttribute("val", ((XmlElement)elBPKosztyBezposrednie.SelectSingleNode("Razem")).GetAttribute("val").Replace(",", "."));
                ((XmlElement)elKWPonadNarodowe.SelectSingleNode("Ogolem")).SetAttribute("val", ((XmlElement)elBPKosztyPonadNarodowe.SelectSingleNode("Razem")).GetAttribute("val").Replace(",", "."));
                ((XmlElement)elKWZarzadzanie.SelectSingleNode("Ogolem")).SetAttribute("val", ((XmlElement)elBPKosztyZarzadzanie.SelectSingleNode("Razem")).GetAttribute("val").Replace(",", "."));
                ((XmlElement)elKWPosrednie.SelectSingleNode("Ogolem")).SetAttribute("val", ((XmlElement)elBPKosztyPosrednie.SelectSingleNode("Razem")).GetAttribute("val").Replace(",", "."));
                ((XmlElement)elKWKosztyRyczalt.SelectSingleNode("Ogolem")).SetAttribute("val", ((XmlElement)elBPKosztyRyczalt.SelectSingleNode("Razem")).GetAttribute("val").Replace(",", "."));
                ((XmlElement)elKWCrossFinancingKosztyOgolem.SelectSingleNode("Ogolem")).SetAttribute("val", ((XmlElement)elBPKosztyCrossFinance.SelectSingleNode("Razem")).GetAttribute("val").Replace(",", "."));
                ((XmlElement)elKWCrossFinancingPercent.SelectSingleNode("Ogolem")).SetAttribute("val", ((XmlElement)elBPKosztyCrossFinancingPercent.SelectSingleNode("Razem")).GetAttribute("val").Replace(",", "."));

                // wkład prywatny
                XmlElement elBPWkladPrywatny = (XmlElement)xBudzetProjektu.SelectSingleNode("Kategoria[Kategoria/@val='Wkład prywatny']");
                // Private contribution goes through the same Razem-to-Ogolem copy, and its yearly
                // lists are paired for the year loop below.
                XmlElement elKWWkladPrywatny = (XmlElement)xKategoriaWydatkuOgolem.SelectSingleNode("Kategoria[Kategoria/@val='4.2.2 w tym wkład prywatny']");
                ((XmlElement)elKWWkladPrywatny.SelectSingleNode("Ogolem")).SetAttribute("val", ((XmlElement)elBPWkladPrywatny.SelectSingleNode("Razem")).GetAttribute("val").Replace(",", "."));
                XmlNodeList xBPSumyWiersz10 = elKWWkladPrywatny.SelectNodes("Rok");
                XmlNodeList xBPSumyWiersz10Cala = elBPWkladPrywatny.SelectNodes("Rok");

                // współpraca ponadnarodowa
                XmlElement elBPKosztyWspolpracaPonadnarodowa = (XmlElement)xBudzetProjektu.SelectSingleNode("Kategoria[Kategoria/@val='Współpraca ponadnarodowa w Kosztach ogółem (4.1.4)']");
                // Cross-border cooperation (4.1.4) and its percentage row are copied as they
                // stand, without turning ',' into '.', both for Ogolem and for each year.
                XmlNodeList xBPSumyWiersz11Cala = elBPKosztyWspolpracaPonadnarodowa.SelectNodes("Rok");
                XmlElement elBPKosztyWspolpracaPonadnarodowaPercent = (XmlElement)xBudzetProjektu.SelectSingleNode("Kategoria[Kategoria/@applyTo='Współpraca ponadnarodowa w Kosztach ogółem (4.1.4)']");
                XmlNodeList xBPSumyWiersz12Cala = elBPKosztyWspolpracaPonadnarodowaPercent.SelectNodes("Rok");
                XmlElement elKWWspolpracaPonadnarodowa = (XmlElement)xKategoriaWydatkuOgolem.SelectSingleNode("Kategoria[Kategoria/@val='4.1.4 Współpraca ponadnarodowa w kosztach ogółem']");
                XmlNodeList xBPSumyWiersz11 = elKWWspolpracaPonadnarodowa.SelectNodes("Rok");
                XmlElement elKWWspolpracaPonadnarodowaPercent = (XmlElement)xKategoriaWydatkuOgolem.SelectSingleNode("Kategoria[Kategoria/@val='jako % wartości projektu ogółem (4.1.4/4.1)']");
                XmlNodeList xBPSumyWiersz12 = elKWWspolpracaPonadnarodowaPercent.SelectNodes("Rok");
                ((XmlElement)elKWWspolpracaPonadnarodowa.SelectSingleNode("Ogolem")).SetAttribute("val", ((XmlElement)elBPKosztyWspolpracaPonadnarodowa.SelectSingleNode("Razem")).GetAttribute("val"));
                ((XmlElement)elKWWspolpracaPonadnarodowaPercent.SelectSingleNode("Ogolem")).SetAttribute("val", ((XmlElement)elBPKosztyWspolpracaPonadnarodowaPercent.SelectSingleNode("Razem")).GetAttribute("val"));

                // Holds the unit-rate sum for a single year and is reset at the start of each
                // year.
                double iloscWzrost = 0;
                // Running total of the yearly unit-rate sums, written to the unit-rate row's
                // Ogolem after the loop.
                double wartoscWierszaProcentStawkaJednostkowa = 0;

                // For task rows, year values come from Rok/Suma and the total from Razem of the
                // paired detailed heading.
                for (int j = 0; j < zaLista.Count; j++)
                {
                    XmlNodeList xBPSumyWiersz9 = zaLista[j].SelectNodes("Rok");
                    XmlNodeList xBPSumyWiersz9Cala = elBPKosztyZalista[j].SelectNodes("Rok");
                    for (int i = 0; i < iloscLat; i++)
                    {
                        ((XmlElement)xBPSumyWiersz9[i]).SetAttribute("val", ((XmlElement)xBPSumyWiersz9Cala[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    }
                    ((XmlElement)zaLista[j].SelectSingleNode("Ogolem")).SetAttribute("val", ((XmlElement)elBPKosztyZalista[j].SelectSingleNode("Razem")).GetAttribute("val").Replace(",", "."));
                }

                // Copies every paired row year by year, with i running over the year count taken
                // from the detailed total row.
                for (int i = 0; i < iloscLat; i++)
                {
                    ((XmlElement)xBPSumyWiersz1[i]).SetAttribute("val", ((XmlElement)xBPSumyWiersz1Cala[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)xBPSumyWiersz2[i]).SetAttribute("val", ((XmlElement)xBPSumyWiersz2Cala[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)xBPSumyWiersz3[i]).SetAttribute("val", ((XmlElement)xBPSumyWiersz3Cala[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)xBPSumyWiersz4[i]).SetAttribute("val", ((XmlElement)xBPSumyWiersz4Cala[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)xBPSumyWiersz5[i]).SetAttribute("val", ((XmlElement)xBPSumyWiersz5Cala[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)xBPSumyWiersz6[i]).SetAttribute("val", ((XmlElement)xBPSumyWiersz6Cala[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)xBPSumyWiersz7[i]).SetAttribute("val", ((XmlElement)xBPSumyWiersz7Cala[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)xBPSumyWiersz8[i]).SetAttribute("val", ((XmlElement)xBPSumyWiersz8Cala[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)xBPSumyWiersz10[i]).SetAttribute("val", ((XmlElement)xBPSumyWiersz10Cala[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)xBPSumyWiersz11[i]).SetAttribute("val", ((XmlElement)xBPSumyWiersz11Cala[i].SelectSingleNode("Suma")).GetAttribute("val"));
                    ((XmlElement)xBPSumyWiersz12[i]).SetAttribute("val", ((XmlElement)xBPSumyWiersz12Cala[i].SelectSingleNode("Suma")).GetAttribute("val"));

                    iloscWzrost = 0;
                    // For year i, the i-th Rok/Lacznie of each csvType '2' row is added unless its
                    // StawkaJednostkowa val is exactly "N". Any other value, empty included,
                    // counts the row as a unit rate, and a missing StawkaJednostkowa node throws.
                    for (int j = 0; j < elBPKategoriaWkladBezposredni.Count; j++)
                    {
                        // pomijamy pozycje, które nie są stawką jednostkową
                        if (elBPKategoriaWkladBezposredni[j].SelectSingleNode("StawkaJednostkowa").Attributes["val"].Value == "N")
                            continue;

                        double tempVal = 0;
                        // Both ',' and '.' are mapped to the current culture's decimal separator
                        // before parsing, so "100,5" and "20.25" both read as decimals; text that
                        // still fails to parse adds nothing.
                        if (Double.TryParse(elBPKategoriaWkladBezposredni[j].SelectNodes("Rok/Lacznie")[i].Attributes["val"].Value.Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator).Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator),
                                        out tempVal))
                        {
                            iloscWzrost += tempVal;
                        }
                    }
                    // Example: rows holding 100,5 and 20.25 in year 1 give 120.75 for that year;
                    // with 30 in year 2 the total becomes 150.75.
                    wartoscWierszaProcentStawkaJednostkowa += iloscWzrost;
                   
                    // rzutownaie przecinka na kropkę
                    XmlNode wezelRokWiersz = xKategoriaWydatkuOgolem.SelectSingleNode("Kategoria[Kategoria/@val='4.1.1.1 w tym stawki jednostkowe']/Rok[position()=" + (i+1) + "]");
                    // XPath position() is 1-based, hence i + 1. The year's sum is formatted with
                    // two decimals in the current culture, and any comma becomes a dot, so 120.75
                    // is stored as "120.75"; after the loop the total goes to the row's Ogolem the
                    // same way.
                    wezelRokWiersz.Attributes["val"].Value = iloscWzrost.ToString("0." + "00").Replace(",",".");
                }
                ((XmlElement)elKWZaStawkaJednostkowa.SelectSingleNode("Ogolem")).Attributes["val"].Value = wartoscWierszaProcentStawkaJednostkowa.ToString("0." + "00").Replace(",", ".");

            }
            catch (Exception)
            {
                // A missing node, a list shorter than the year count or any other exception from
                // the steps above ends here.
                return -2; // Exception        
            }

            // 0 means every step completed.
            return 0;
        }
        #endregion
    }
}
