/*
 * Turns the grant-application XML into CSV text, duplicates repeating rows inside it, and
 * recalculates budget totals. RenderCSV reads the document held in session and writes one
 * semicolon-separated line per budget category; the value of csvType picks the column layout.
 * DodajZadanie and DodajZdefiniowaneZadanie follow the same pattern. They deep-copy the first
 * _rows matched nodes and stamp one new guid on each copy. They reset "break" to "0" on the
 * copies, insert the copies into the document, and then set "break" to "1" on the source nodes.
 * przeliczeniaBudzetu reads year values with a comma as the decimal mark and cuts them to two
 * decimals with cutDecimalText. It then writes those values and their sums back with a dot.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Xml.XPath;

using GWA.Engine;


namespace GWA.Defs
{
    public partial class EngineMethods32 : EngineMethodsBaseClass
    {
        #region override public methods

        /// <summary>
        /// Builds the CSV from the Kategoria children of the first SzczegolowyBudzetProjektu found
        /// anywhere under Wniosek. Each category adds exactly one line. The csvType attribute picks
        /// between five layouts, so the per-year columns stay aligned across row types.
        /// </summary>
        public override string RenderCSV()
        {
            // Reads the document from session state rather than taking a parameter, so the output
            // reflects whatever document the current session holds.
            XmlDocClass xmlDoc = GWASession.CurrentXmlDoc;

            // The leading "//" searches the whole document and keeps only the first match.
            XmlNode budzetyAdmin = xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/SzczegolowyBudzetProjektu");
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            XmlNodeList categories = budzetyAdmin.SelectNodes("Kategoria");
            // Counts every category, including the ones written as empty lines, so the position
            // test below depends only on document order.
            int linecounter = 0;
            foreach (XmlNode category in categories)
            {
                // The first two categories (linecounter 0 and 1) fail the test below and keep this
                // empty row. With two or more categories, the output therefore always starts with
                // two blank lines.
                string row = string.Empty;
                // naglowki poziom 1
                if (linecounter > 1)
                {
                    // Layout 1 puts label, two TAK/NIE flags and the unit in the first four
                    // columns. Each Rok gets three columns: two empty, then the value. Razem comes
                    // last. For two years this gives "L;TAK;NIE;u;;;v1;;;v2;R;". Values are copied
                    // with their dots unchanged.
                    if (category.Attributes["csvType"].Value == "1")
                    {
                        row += ((XmlElement)category.SelectSingleNode("Kategoria")).GetAttribute("val");
                        row += ";";
                        // Only the exact text "T" gives TAK. Any other value, including a missing
                        // attribute (GetAttribute returns ""), gives NIE.
                        if (((XmlElement)category.SelectSingleNode("CrossFinancing")).GetAttribute("val") == "T") { row += "TAK"; }
                        else { row += "NIE"; }
                        row += ";";
                        if (((XmlElement)category.SelectSingleNode("PomocPubliczna")).GetAttribute("val") == "T") { row += "TAK"; }
                        else { row += "NIE"; }
                        row += ";";
                        row += ((XmlElement)category.SelectSingleNode("JednostkaMiary")).GetAttribute("val");
                        row += ";";
                        // Three columns per year match the Ilosc/CenaJednostkowa/Lacznie triple of
                        // layout 2, so the year value lands in that year's third column.
                        foreach (XmlNode year in category.SelectNodes("Rok"))
                        {
                            row += ";";
                            row += ";";
                            // Takes the first child of Rok whatever its name is, and casts it to
                            // XmlElement.
                            row += ((XmlElement)year.ChildNodes[0]).GetAttribute("val");
                            row += ";";
                        }
                        row += ((XmlElement)category.SelectSingleNode("Razem")).GetAttribute("val");
                        row += ";";
                    }
                    // naglowki poziom 2
                    else if (category.Attributes["csvType"].Value == "2")
                    {
                        // Layout 2 has the same four leading columns, then fills all three year
                        // columns. Dots become commas, so "12.5" is written as "12,5". This keeps
                        // the decimal mark distinct from the ";" delimiter.
                        row += ((XmlElement)category.SelectSingleNode("Kategoria")).GetAttribute("val");
                        row += ";";
                        if (((XmlElement)category.SelectSingleNode("CrossFinancing")).GetAttribute("val") == "T") { row += "TAK"; }
                        else { row += "NIE"; }
                        row += ";";
                        if (((XmlElement)category.SelectSingleNode("PomocPubliczna")).GetAttribute("val") == "T") { row += "TAK"; }
                        else { row += "NIE"; }
                        row += ";";
                        row += ((XmlElement)category.SelectSingleNode("JednostkaMiary")).GetAttribute("val");
                        row += ";";
                        foreach (XmlNode year in category.SelectNodes("Rok"))
                        {
                            row += ((XmlElement)year.SelectSingleNode("Ilosc")).GetAttribute("val").Replace(".", ",");
                            row += ";";
                            row += ((XmlElement)year.SelectSingleNode("CenaJednostkowa")).GetAttribute("val").Replace(".", ",");
                            row += ";";
                            row += ((XmlElement)year.SelectSingleNode("Lacznie")).GetAttribute("val").Replace(".", ",");
                            row += ";";
                        }
                        row += ((XmlElement)category.SelectSingleNode("Razem")).GetAttribute("val").Replace(".", ",");
                        row += ";";
                    }
                    // naglowki poziom 3
                    else if (category.Attributes["csvType"].Value == "3")
                    {
                        // Layout 3 copies the CrossFinancing and PomocPubliczna values verbatim
                        // instead of mapping them to TAK/NIE. For each year it reads val from the
                        // Rok element itself, not from a child.
                        row += ((XmlElement)category.SelectSingleNode("Kategoria")).GetAttribute("val");
                        row += ";";
                        row += ((XmlElement)category.SelectSingleNode("CrossFinancing")).GetAttribute("val");
                        row += ";";
                        row += ((XmlElement)category.SelectSingleNode("PomocPubliczna")).GetAttribute("val");
                        row += ";";
                        row += ((XmlElement)category.SelectSingleNode("JednostkaMiary")).GetAttribute("val");
                        row += ";";
                        foreach (XmlNode year in category.SelectNodes("Rok"))
                        {
                            row += ";";
                            row += ";";
                            row += ((XmlElement)year).GetAttribute("val");
                            row += ";";
                        }
                        row += ((XmlElement)category.SelectSingleNode("Razem")).GetAttribute("val");
                        row += ";";
                    }
                    // kolumny naglowkow poziomu 1
                    else if (category.Attributes["csvType"].Value == "4")
                    {
                        // Layout 4 leaves the four leading columns empty and writes each year's
                        // three values without converting dots to commas.
                        row += ";;;;";
                        foreach (XmlNode year in category.SelectNodes("Rok"))
                        {
                            row += ((XmlElement)year.SelectSingleNode("Ilosc")).GetAttribute("val");
                            row += ";";
                            row += ((XmlElement)year.SelectSingleNode("CenaJednostkowa")).GetAttribute("val");
                            row += ";";
                            row += ((XmlElement)year.SelectSingleNode("Lacznie")).GetAttribute("val");
                            row += ";";
                        }
                        // Leaves the Razem column empty, so this row has the same column count as
                        // the other layouts.
                        row += ";";
                    }
                    // kolumny naglowkow poziomu 3
                    else if (category.Attributes["csvType"].Value == "5")
                    {
                        // Layout 5 puts the label in the first column and leaves the next three
                        // columns empty. Each year then gets two empty columns and its first
                        // child's value with a comma decimal mark. Razem comes last, also with a
                        // comma decimal mark.
                        row += ((XmlElement)category.SelectSingleNode("Kategoria")).GetAttribute("val");
                        row += ";;;;";
                        foreach (XmlNode year in category.SelectNodes("Rok"))
                        {
                            row += ";";
                            row += ";";
                            row += ((XmlElement)year.ChildNodes[0]).GetAttribute("val").Replace(".", ",");
                            row += ";";
                        }
                        row += ((XmlElement)category.SelectSingleNode("Razem")).GetAttribute("val").Replace(".", ",");
                        row += ";";
                    }
                }
                // The line is appended even when no csvType branch matched, so unknown types still
                // produce a blank line.
                sb.AppendLine(row);
                linecounter++;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Requests no pre-validation action.
        /// </summary>
        public override BeforeValidationReturnCodes BeforeValidation()
        {
            BeforeValidationReturnCodes retval = BeforeValidationReturnCodes.None;
            return retval;
        }


        /// <summary>
        /// Never blocks on this check.
        /// </summary>
        public override bool IloscZnakowCzesc3Check()
        {
            return true;
        }
        /// <summary>
        /// Copies the first _rows nodes matched by the XPath _txtAdd and appends the copies after
        /// the last node matched by _txtAdd + add1const. It then marks the source nodes with break
        /// "1". The copies carry break "0" and a shared new guid.
        /// </summary>
        public override void DodajZadanie(string _txtAdd, int _rows, XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;
            // Without a document it redirects for session end and returns before anything is
            // changed.
            if (xmlDoc == null)
            {
                GWAApp.SessionEndRedirect();
                return;
            }
            // One value serves every copy made in this call, so all rows inserted together share
            // the same guid.
            string guidVal = GWAGuid.CreateGuid();


            int rowCount = _rows;

            #region przepisanie atrybutow
            // The source list is taken once, before any insert. Index rowIndex addresses the
            // rowIndex-th match of _txtAdd.
            XmlNodeList pola = xmlDoc.DocumentElement.SelectNodes(_txtAdd);

            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                // XmlNode.Clone copies the node with all its descendants. The copy stays detached
                // until it is inserted below.
                XmlNode el = pola[rowIndex].Clone();
                bool guidNodeExists = false;
                // The guid is replaced only when the attribute already exists, so source rows
                // without a guid give copies without one.
                foreach (XmlAttribute attr in el.Attributes)
                {
                    if (attr.Name == "guid") guidNodeExists = true;
                }
                if (guidNodeExists) ((XmlElement)el).SetAttribute("guid", guidVal);
                // A break of "3" survives copying. Any other value, including a missing one,
                // becomes "0".
                if (((XmlElement)el).GetAttribute("break") != "3") (((XmlElement)el)).SetAttribute("break", "0");

                // Direct children receive the guid only if they already carry "guid" or
                // "guidPersonel". The break reset reaches three levels below the row; deeper nodes
                // are left unchanged.
                if (el.ChildNodes != null)
                {
                    foreach (XmlNode level1 in el.ChildNodes)
                    {
                        bool levelGuidNodeExists = false;
                        bool personelGuidNodeExists = false;
                        foreach (XmlAttribute attr in level1.Attributes)
                        {
                            if (attr.Name == "guid") levelGuidNodeExists = true;
                            if (attr.Name == "guidPersonel") personelGuidNodeExists = true;
                        }
                        if (levelGuidNodeExists) ((XmlElement)level1).SetAttribute("guid", guidVal);

                        if (personelGuidNodeExists) ((XmlElement)level1).SetAttribute("guidPersonel", guidVal);
                        if (((XmlElement)level1).GetAttribute("break") != "3") ((XmlElement)level1).SetAttribute("break", "0");
                        // Second- and third-level descendants get only the break reset, never the
                        // guid.
                        foreach (XmlNode level2 in level1.ChildNodes)
                        {
                            if (((XmlElement)level2).GetAttribute("break") != "3") ((XmlElement)level2).SetAttribute("break", "0");
                            foreach (XmlNode level3 in level2.ChildNodes)
                            {
                                if (((XmlElement)level3).GetAttribute("break") != "3") ((XmlElement)level3).SetAttribute("break", "0");
                            }
                        }
                    }
                }
                #region dodawanie wiersza
                // Copies become siblings under the parent of the first _txtAdd match.
                XmlNode parentNode = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd).ParentNode;
                // The query runs again on every pass, so the anchor reflects the document as it
                // stands after the earlier insertions in this loop.
                XmlNodeList cells = xmlDoc.DocumentElement.SelectNodes(_txtAdd + add1const);

                XmlNode n = cells[cells.Count - 1];
                parentNode.InsertAfter(el, n);
                #endregion
            }
            #endregion
            // Runs after every copy is inserted. Source rows end up with "1" and copies with "0",
            // so the two sets can be told apart. In both passes "3" is never overwritten.
            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                #region zapis break = 1
                {
                    XmlNode n = pola[rowIndex];
                    // Values "3" and "1" are left alone. Any other value, including a missing
                    // attribute, becomes "1".
                    if (((XmlElement)n).GetAttribute("break") != "3" && ((XmlElement)n).GetAttribute("break") != "1")
                        ((XmlElement)n).SetAttribute("break", "1");

                    if (n.ChildNodes != null)
                    {
                        foreach (XmlNode level1 in n.ChildNodes)
                        {
                            if (((XmlElement)level1).GetAttribute("break") != "3" && ((XmlElement)level1).GetAttribute("break") != "1")
                                ((XmlElement)level1).SetAttribute("break", "1");
                            foreach (XmlNode level2 in level1.ChildNodes)
                            {
                                if (((XmlElement)level2).GetAttribute("break") != "3" && ((XmlElement)level2).GetAttribute("break") != "1")
                                    ((XmlElement)level2).SetAttribute("break", "1");
                                foreach (XmlNode level3 in level2.ChildNodes)
                                {
                                    if (((XmlElement)level3).GetAttribute("break") != "3" && ((XmlElement)level3).GetAttribute("break") != "1")
                                        ((XmlElement)level3).SetAttribute("break", "1");
                                }
                            }
                        }
                    }

                }
                #endregion
            }
        }

        /// <summary>
        /// Dodaje elementy (np. okres sprawozdania lub element tabeli w oparciu o podane Values (wszystkie skladowe Values musza w sobie zawierac jakis unikalny elementm rozpoczynajacy ich wartosc). Aktualnie ustawiana jest wartosc tylko pierwszego subwezla. Jesli w powtarzalnym wezle Values jest wiecej elementow niz 1 to one sa nadpisywane bez zezanych zmian po przeprowadzeniy operacji przesuwania, kopiowania i usuwania
        /// </summary>
        /// <param name="descNodeName">tylko pierwszy podpoziom powtarzalnego elementu tabeli gdzie podajemy nazwe Nodesa do zmiany wartosci (najczesciej bedzie to Opis)</param>
        /// <param name="values">Tablica nodesow okresu</param>
        /// <param name="position">pozycja do wstawienia (od 0 do _rows)</param>
        /// <param name="_txtAdd"></param>
        /// <param name="_rows"></param>
        /// <param name="_xmlDoc"></param>
        public override void DodajZdefiniowaneZadanie(string descNodeName, string[] values, int position, string _txtAdd, int _rows, XmlDocClass _xmlDoc)
        {
            // Without a document it redirects for session end and returns before anything is
            // changed.
            XmlDocClass xmlDoc = _xmlDoc;
            if (xmlDoc == null)
            {
                GWAApp.SessionEndRedirect();
                return;
            }
            // Format "N" gives 32 hexadecimal digits without hyphens. All copies in this call
            // share this value.
            Guid guid = Guid.NewGuid();
            string guidVal = guid.ToString("N");

            int rowCount = _rows;

            #region przepisanie atrybutow
            // The same list serves for the duplicate check and as the source of the rows to copy.
            XmlNodeList pola = xmlDoc.DocumentElement.SelectNodes(_txtAdd + add1const);
            // ok, odrazu sprawdzmy czy tej kategori nie ma - jesli jest to nie stworzymy dla niego nic
            if (values.Length > 0)
            {
                // If any existing row's descNodeName val equals values[0] (CompareTo is
                // culture-sensitive and returns 0 on a match), the method returns at once. No copy
                // is made and no break is changed. Only values[0] is checked.
                foreach (XmlNode pole in pola)
                {
                    if (pole.SelectSingleNode(descNodeName).Attributes["val"].Value.CompareTo(values[0]) == 0)
                        return;
                }

            }
            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                XmlNode el = pola[rowIndex].Clone();
                #region ten fragment lipy

                // Extra entries in values are ignored, and missing ones become "". With values
                // {"X"} and _rows 2, the first copy gets "X" and the second gets "".
                string val = (rowIndex < values.Length ? values[rowIndex] : "");
                // Comment nodes in the source are skipped, so that index inserts nothing.
                if (el is XmlComment) continue;
                bool guidNodeExists = false;
                foreach (XmlAttribute attr in el.Attributes)
                {
                    if (attr.Name == "guid") guidNodeExists = true;
                }
                if (guidNodeExists) ((XmlElement)el).SetAttribute("guid", guidVal);
                if (((XmlElement)el).GetAttribute("break") != "3") (((XmlElement)el)).SetAttribute("break", "0");
                // Applies the same guid and break treatment as DodajZadanie, but skips comment
                // nodes at every level.
                if (el.ChildNodes != null)
                {
                    foreach (XmlNode level1 in el.ChildNodes)
                    {
                        bool levelGuidNodeExists = false;
                        bool personelGuidNodeExists = false;
                        if (level1 is XmlComment) continue;
                        foreach (XmlAttribute attr in level1.Attributes)
                        {
                            if (attr.Name == "guid") levelGuidNodeExists = true;
                            if (attr.Name == "guidPersonel") personelGuidNodeExists = true;
                        }
                        if (levelGuidNodeExists) ((XmlElement)level1).SetAttribute("guid", guidVal);

                        if (personelGuidNodeExists) ((XmlElement)level1).SetAttribute("guidPersonel", guidVal);
                        if (((XmlElement)level1).GetAttribute("break") != "3") ((XmlElement)level1).SetAttribute("break", "0");
                        if (level1.ChildNodes != null)
                        {
                            foreach (XmlNode level2 in level1.ChildNodes)
                            {
                                if (level2 is XmlComment) continue;
                                if (((XmlElement)level2).GetAttribute("break") != "3") ((XmlElement)level2).SetAttribute("break", "0");
                                if (level2.ChildNodes != null)
                                {
                                    foreach (XmlNode level3 in level2.ChildNodes)
                                    {
                                        if (level3 is XmlComment) continue;
                                        if (((XmlElement)level3).GetAttribute("break") != "3") ((XmlElement)level3).SetAttribute("break", "0");
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
                #region dodawanie wiersza
                XmlNode parentNode = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd).ParentNode;
                XmlNodeList cells = xmlDoc.DocumentElement.SelectNodes(_txtAdd + add1const);
                //wyszukanie poprawnego elementu do wstawienia
                int pos = position + rowIndex;
                // Starts at position + rowIndex and moves pos one step forward for each leading
                // row whose guid is "" or missing, stopping at the first row with a guid. For
                // position 0, rowIndex 1 and two leading rows without a guid, pos becomes 3.
                foreach (XmlNode nd in cells)
                {
                    if (((XmlElement)nd).GetAttribute("guid").CompareTo("") != 0) break;
                    else pos++;
                }
                // A pos outside the list appends the copy after the last row. If the list is
                // empty, the copy is never inserted, although its value below is still set.
                if (pos >= cells.Count || pos < 0)
                {
                    if (cells.Count > 0)
                    {
                        XmlNode n = cells[cells.Count - 1];
                        parentNode.InsertAfter(el, n);
                    }
                }
                else
                {
                    // Inserting before cells[pos] gives the copy index pos in the list.
                    XmlNode n = cells[pos];
                    parentNode.InsertBefore(el, n);
                }
                #region przypisanie wartosci
                // te metode uzywa sie zazwyczaj w powtarzalnych elementach wiec tabela jest pewna
                // przypadek gdy wstawiamy do tabeli dynamicznej cel
                // przy ustawieniu wartosci nie ma sendu wpisywac do wartosci innej zeby sie zwalidowalo, wszystko mamy pozyskane
                XmlNode nx = el.SelectSingleNode(descNodeName);
                // Only the first descNodeName element in the copy receives the value. If there is
                // none, the copy keeps whatever it had.
                if (nx != null)
                {
                    ((XmlElement)nx).SetAttribute("val", val);
                }
                #endregion
                #endregion

            }
            #endregion
            // Marks the source rows with break "1" after insertion, skipping comment nodes below
            // the row level.
            for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                #region zapis break = 1
                {
                    XmlNode n = pola[rowIndex];
                    if (((XmlElement)n).GetAttribute("break") != "3" && ((XmlElement)n).GetAttribute("break") != "1")
                        ((XmlElement)n).SetAttribute("break", "1");
                    if (n is XmlComment) continue;
                    if (n.ChildNodes != null)
                    {
                        foreach (XmlNode level1 in n.ChildNodes)
                        {
                            if (level1 is XmlComment) continue;
                            if (((XmlElement)level1).GetAttribute("break") != "3" && ((XmlElement)level1).GetAttribute("break") != "1")
                                ((XmlElement)level1).SetAttribute("break", "1");
                            if (level1.ChildNodes != null)
                            {
                                foreach (XmlNode level2 in level1.ChildNodes)
                                {
                                    if (level2 is XmlComment) continue;
                                    if (((XmlElement)level2).GetAttribute("break") != "3" && ((XmlElement)level2).GetAttribute("break") != "1")
                                        ((XmlElement)level2).SetAttribute("break", "1");
                                    if (level2.ChildNodes != null)
                                    {
                                        foreach (XmlNode level3 in level2.ChildNodes)
                                        {
                                            if (level3 is XmlComment) continue;
                                            if (((XmlElement)level3).GetAttribute("break") != "3" && ((XmlElement)level3).GetAttribute("break") != "1")
                                                ((XmlElement)level3).SetAttribute("break", "1");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
            }
        }
        /// <summary>
        /// Recomputes the Ogolem totals for rows 4.2, 4.3, 4.3.1 and 4.3.2, the per-year values and
        /// Ogolem of the row labelled 4.4, the personnel-cost totals, and KosztNaUczestnika. Year
        /// values of the source rows are rewritten in normalized form as a side effect.
        /// </summary>
        public override void przeliczeniaBudzetu(XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;
            // The path is relative to the document element and only the first KategoriaWydatku is
            // used.
            XmlElement root = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku");
            //grupa 4
            XmlElement w_4_1 = (XmlElement)root.SelectSingleNode("Kategoria[Kategoria/@val='4.1 Koszty ogółem (4.1.1 + 4.1.2)']");
            // Rows are found by the exact text of their Kategoria val, so any change to a label in
            // the document makes that lookup return null.
            XmlElement w_4_1_1 = (XmlElement)root.SelectSingleNode("Kategoria[Kategoria/@val='4.1.1 Koszty bezpośrednie']");
            XmlElement w_4_1_2 = (XmlElement)root.SelectSingleNode("Kategoria[Kategoria/@val='4.1.2 Koszty pośrednie']");
            XmlElement w_4_1_3 = (XmlElement)root.SelectSingleNode("Kategoria[Kategoria/@val='jako % kosztów bezpośrednich (4.1.2/4.1.1)']");
            XmlElement w_4_1_4 = (XmlElement)root.SelectSingleNode("Kategoria[Kategoria/@val='4.1.3 Cross-financing w kosztach ogółem']");
            XmlElement w_4_1_5 = (XmlElement)root.SelectSingleNode("Kategoria[Kategoria/@val='jako % wartości projektu ogółem (4.1.3/4.1)']");
            XmlElement w_4_2 = (XmlElement)root.SelectSingleNode("Kategoria[Kategoria/@val='4.2 Przychód projektu']");
            // This variable holds the row labelled 4.4, whose years are computed below as 4.1
            // minus 4.2 minus 4.3.
            XmlElement w_4_2_1 = (XmlElement)root.SelectSingleNode("Kategoria[Kategoria/@val='4.4 Wnioskowane dofinansowanie [4.1 – (4.2 + 4.3 )]']");
            XmlElement w_4_3 = (XmlElement)root.SelectSingleNode("Kategoria[Kategoria/@val='4.3 Wkład własny']");
            XmlElement w_4_3_1 = (XmlElement)root.SelectSingleNode("Kategoria[Kategoria/@val='4.3.1 w tym wkład niepieniężny']");
            XmlElement w_4_3_2 = (XmlElement)root.SelectSingleNode("Kategoria[Kategoria/@val='4.3.2 w tym wkład prywatny']");
            //4.2
            double yearSum = 0;
            // Each year value has dots turned into commas, is cut to two decimals and parsed, then
            // written back with a dot. "1234.567" becomes "1234.56". Unparsable values stay as
            // they are and are left out of the sum. double.TryParse and ToString use the current
            // culture, so the comma form parses as a decimal only under a comma-separator culture.
            foreach (XmlNode n in w_4_2.SelectNodes("Rok"))
            {
                double val = 0.0;
                if (double.TryParse(cutDecimalText(((XmlElement)n).GetAttribute("val").Replace(".", ",")), out val))
                {
                    ((XmlElement)n).SetAttribute("val", cutDecimalText(((XmlElement)n).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                    yearSum += val;
                }
            }
            ((XmlElement)w_4_2.SelectSingleNode("Ogolem")).SetAttribute("val", yearSum.ToString().Replace(",", "."));


            //4.3
            yearSum = 0;
            // Same normalize-and-sum step for row 4.3.
            foreach (XmlNode n in w_4_3.SelectNodes("Rok"))
            {
                double val = 0.0;
                if (double.TryParse(cutDecimalText(((XmlElement)n).GetAttribute("val").Replace(".", ",")), out val))
                {
                    ((XmlElement)n).SetAttribute("val", cutDecimalText(((XmlElement)n).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                    yearSum += val;
                }
            }
            ((XmlElement)w_4_3.SelectSingleNode("Ogolem")).SetAttribute("val", yearSum.ToString().Replace(",", "."));

            //4.3.1
            yearSum = 0;
            // Same normalize-and-sum step for row 4.3.1.
            foreach (XmlNode n in w_4_3_1.SelectNodes("Rok"))
            {
                double val = 0.0;
                if (double.TryParse(cutDecimalText(((XmlElement)n).GetAttribute("val").Replace(".", ",")), out val))
                {
                    ((XmlElement)n).SetAttribute("val", cutDecimalText(((XmlElement)n).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                    yearSum += val;
                }
            }
            ((XmlElement)w_4_3_1.SelectSingleNode("Ogolem")).SetAttribute("val", yearSum.ToString().Replace(",", "."));
            //4.3.2
            yearSum = 0;
            // Same normalize-and-sum step for row 4.3.2.
            foreach (XmlNode n in w_4_3_2.SelectNodes("Rok"))
            {
                double val = 0.0;
                if (double.TryParse(cutDecimalText(((XmlElement)n).GetAttribute("val").Replace(".", ",")), out val))
                {
                    ((XmlElement)n).SetAttribute("val", cutDecimalText(((XmlElement)n).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                    yearSum += val;
                }
            }
            ((XmlElement)w_4_3_2.SelectSingleNode("Ogolem")).SetAttribute("val", yearSum.ToString().Replace(",", "."));



            //4.1
            int yearCount = w_4_1.SelectNodes("Rok").Count;
            // For each year index c of row 4.1, row 4.4 receives 4.1 minus 4.2 minus 4.3, and an
            // unparsable term counts as 0. With 1000, 100 and 150 the result is "750". Rows 4.2,
            // 4.3 and 4.4 need at least as many Rok elements as 4.1.
            for (int c = 0; c < yearCount; c++)
            {
                // Reset per year so each column holds only its own year's result.
                double summyA = 0;
                double val = 0.0;
                if (double.TryParse(cutDecimalText(((XmlElement)w_4_1.SelectNodes("Rok")[c]).GetAttribute("val").Replace(".", ",")), out val))
                {
                    ((XmlElement)w_4_1.SelectNodes("Rok")[c]).SetAttribute("val", cutDecimalText(((XmlElement)w_4_1.SelectNodes("Rok")[c]).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                    summyA += val;
                }
                double usedVal = 0.0;
                if (double.TryParse(cutDecimalText(((XmlElement)w_4_2.SelectNodes("Rok")[c]).GetAttribute("val").Replace(".", ",")), out usedVal))
                {
                    ((XmlElement)w_4_2.SelectNodes("Rok")[c]).SetAttribute("val", cutDecimalText(((XmlElement)w_4_2.SelectNodes("Rok")[c]).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                    summyA -= usedVal;
                }
                double own = 0.0;
                if (double.TryParse(cutDecimalText(((XmlElement)w_4_3.SelectNodes("Rok")[c]).GetAttribute("val").Replace(".", ",")), out own))
                {
                    ((XmlElement)w_4_3.SelectNodes("Rok")[c]).SetAttribute("val", cutDecimalText(((XmlElement)w_4_3.SelectNodes("Rok")[c]).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                    summyA -= own;
                }
                ((XmlElement)w_4_2_1.SelectNodes("Rok")[c]).SetAttribute("val", summyA.ToString().Replace(",", "."));
            }
            // Sums the year values just written into row 4.4. No cut to two decimals is applied
            // here.
            double sum4_2_1 = 0.0;
            foreach (XmlNode n in w_4_2_1.SelectNodes("Rok"))
            {
                double val = 0.0;
                if (double.TryParse(((XmlElement)n).GetAttribute("val").Replace(".", ","), out val))
                    sum4_2_1 += val;
            }

            ((XmlElement)w_4_2_1.SelectSingleNode("Ogolem")).SetAttribute("val", sum4_2_1.ToString().Replace(",", "."));


            // position()>1 counts among the Kategoria children of root, so a matching first child
            // is excluded. The year values are summed into Ogolem without being rewritten.
            XmlNodeList w_Osoba = root.SelectNodes("Kategoria[position()>1 and Kategoria/@val='w tym koszty personelu' ]");

            foreach (XmlNode category in w_Osoba)
            {

                XmlNodeList wr = category.SelectNodes("Rok");
                double osobasum = 0;
                foreach (XmlNode n1 in wr)
                {
                    double val = 0.0;
                    if (double.TryParse(((XmlElement)n1).GetAttribute("val").Replace(".", ","), out val))
                        osobasum += val;
                }
                ((XmlElement)category.SelectSingleNode("Ogolem")).SetAttribute("val", osobasum.ToString().Replace(",", "."));
            }
            //KosztNaUczestnika
            double uczestnik = 0.0;
            // The divisor is the Ogolem value under KlasyfikacjaProjektu. A value that fails to
            // parse counts as 0.
            if (!double.TryParse(((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/Ogolem")).GetAttribute("val").Replace(".", ","), out uczestnik))
                uczestnik = 0.0;
            double klaszyfikacja = 0.0;
            // Uses the stored Ogolem of row 4.1, which this method reads but does not recompute.
            if (!double.TryParse(((XmlElement)w_4_1.SelectSingleNode("Ogolem")).GetAttribute("val").Replace(".", ","), out klaszyfikacja))
                klaszyfikacja = 0.0;
            double koszt = 0.0;
            // A divisor of 0 or less leaves the cost at 0. Otherwise 10000 / 8 gives 1250. Under a
            // comma culture, 1000 / 3 prints as "333,333…", is cut to "333,33" and stored as
            // "333.33". A dot-formatted result has no comma, so it is not cut.
            if (uczestnik > 0)
            {
                koszt = klaszyfikacja / uczestnik;
            }
            ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/BudzetProjektu/KosztNaUczestnika")).SetAttribute("val", cutDecimalText(koszt.ToString()).Replace(",", "."));
        }
        #endregion
        #region public AddedMethods
        /// <summary>
        /// Cuts everything after the second character following the first comma by removing
        /// characters from the end of the string. It truncates rather than rounds, so "12,3456"
        /// becomes "12,34" and "12,3" stays as it is. Strings without a comma, such as "12.3456",
        /// are returned unchanged.
        /// </summary>
        public String cutDecimalText(string str)
        {
            {
                string[] strarr = str.Split(new char[] { ',' });
                if (strarr.Length > 1 && strarr[1].Length > 2)
                {
                    int howMany = strarr[1].Length - 2;
                    str = str.Substring(0, str.Length - howMany);
                }
            }
            return str;
        }
        #endregion
    }
}
