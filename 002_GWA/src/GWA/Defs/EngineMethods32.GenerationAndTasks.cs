/*
 * Recalculates the year ranges of the budget, the detailed budget and optionally the schedule, and
 * adds or removes tasks across those sections of the application XML. Generation creates a
 * PeriodResizer before the year calculations and calls FinalizeAll after them, then records the
 * current date range as the last one used. Adding a task gives a two-row detailed budget entry and
 * a schedule stage the same guid, adds one budget category row, then synchronizes with the
 * detailed budget.
 */
using System;
using System.Xml;
using GWA.Engine;

namespace GWA.Defs
{
    public partial class EngineMethods32 : EngineMethodsBaseClass
    {
        /// <summary>
        /// Threshold of added categories (marked add='1'); UsunZadanie trims categories only above
        /// this count.
        /// </summary>
        private readonly int BUDZET_DOMYSLNA_LICZBA_KATEGORII = 4;

        public override void GenerowanieBudzetowIHarmonogramu(XmlDocClass _xmlDoc)
        {
            // The resizer is built before any year recalculation and finalized only after all of
            // them.
            PeriodResizer resizer = new PeriodResizer(_xmlDoc);

            wyliczanieLatBudzetu(_xmlDoc);
            wyliczanieLatSzczegBudzetu(_xmlDoc);
            wyliczanieLatHarmonogramu(_xmlDoc);

            // Stored after the recalculation so the next generation can compare against this
            // range.
            _xmlDoc.LastDataOd = _xmlDoc.DataOd;
            _xmlDoc.LastDataDo = _xmlDoc.DataDo;

            resizer.FinalizeAll();
        }

        /// <summary>
        /// For generation without Schedule.
        /// </summary>
        public override void GenerowanieBudzetowIHarmonogramu(XmlDocClass _xmlDoc, bool genSchedule)
        {
            PeriodResizer resizer = new PeriodResizer(_xmlDoc);

            wyliczanieLatBudzetu(_xmlDoc);
            wyliczanieLatSzczegBudzetu(_xmlDoc);
            // When false, schedule years are left unchanged while both budgets are still
            // recalculated.
            if (genSchedule)
            {
                wyliczanieLatHarmonogramu(_xmlDoc);
            }

            _xmlDoc.LastDataOd = _xmlDoc.DataOd;
            _xmlDoc.LastDataDo = _xmlDoc.DataDo;

            resizer.FinalizeAll();
        }

        public override void DodajZadania(XmlDocClass xmlDoc)
        {
            // The guid returned here is passed to the schedule stage, linking the detailed budget
            // rows to that stage.
            GWAGuid g = DodajZadanie("Wniosek/SzczegolowyBudzetProjektu/Kategoria", 2, xmlDoc, new GWAGuid());
            DodajZadanie("Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria", 1, xmlDoc);
            DodajZadanie("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu", 1, xmlDoc, g);
            SynchroWithDetailedBudget(xmlDoc);
        }

        public override void UsunZadanie(XmlDocClass xmlDoc, String guidRows)
        {
            XmlNodeList xn = xmlDoc.DocumentElement.SelectNodes("//Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria[@add='1']");
            // The stage is found by its guidZadanie attribute; if none matches, the schedule is
            // left as it is.
            XmlNode xSearch = xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[@guidZadanie='" + guidRows.ToString() + "']");
            if (xSearch != null)
            {
                XmlNode parentNode = xSearch.ParentNode;
                parentNode.RemoveChild(xSearch);
            }

            // Removes the last two added categories. For example, 6 added rows leave 4, while 4 or
            // fewer remove nothing.
            if (xn.Count > BUDZET_DOMYSLNA_LICZBA_KATEGORII)
            {
                XmlNode parentNode = xn[0].ParentNode;

                if (xn[xn.Count - 1] != null)
                {
                    parentNode.RemoveChild(xn[xn.Count - 1]);
                }

                if (xn[xn.Count - 2] != null)
                {
                    parentNode.RemoveChild(xn[xn.Count - 2]);
                }

                // A result of -1 from synchronization ends the session with a redirect.
                int result = SynchroWithDetailedBudget(xmlDoc);
                if (result == -1)
                {
                    GWAApp.SessionEndRedirect();
                }
            }
        }

        public override void Upgrade_UzupelnijKategorie(XmlDocClass xmlDoc)
        {
        }
        #region AddPeriod
        /// <summary>
        /// Maps a month to its quarter, so May gives 2 and November gives 4.
        /// </summary>
        private int GetQuarterNumberByDate(System.DateTime date)
        {
            if (date.Month >= 1 && date.Month <= 3)
            {
                return 1;
            }
            else if (date.Month >= 4 && date.Month <= 6)
            {
                return 2;
            }
            else if (date.Month >= 7 && date.Month <= 9)
            {
                return 3;
            }
            else if (date.Month >= 10 && date.Month <= 12)
            {
                return 4;
            }

            return -1;
        }

        /// <summary>
        /// Gives the Roman numeral of quarters 1 to 4 and an empty string for any other number,
        /// including -1.
        /// </summary>
        private string GetQuarterNameByNumber(int number)
        {
            switch (number)
            {
                case 1:
                    return "I";
                case 2:
                    return "II";
                case 3:
                    return "III";
                case 4:
                    return "IV";
                default:
                    return String.Empty;
            }

        }

        #endregion

        public override void DodajZadanie(string _txtAdd, int _rows, XmlDocClass _xmlDoc, ref string strGuid)
        {
            // A non-guid string is replaced and written back through ref, so the caller gets the
            // guid that was actually used.
            if (!GWAGuid.IsGuid(strGuid))
                strGuid = new GWAGuid().ToString();
            DodajZadanie(_txtAdd, _rows, _xmlDoc, new GWAGuid(strGuid));
        }
    }
}
