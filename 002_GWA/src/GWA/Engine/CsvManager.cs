/*
 * Converts the detailed project budget in the session XML document to semicolon-separated text,
 * and reads such text back into that document. On export, RenderCSV recalculates the application,
 * fills a Budzet from the Kategoria and Uzasadnienie nodes, and lets ToCSV pick a column layout
 * from the application version value. On import, RenderXML regenerates the budgets and parses the
 * KATEGORIE, UZASADNIENIA and USTAWIENIA OGÓLNE sections with GetCsvRecordsBySection. It checks
 * years, guids and names against the current XML, and ToXML then replaces cost rows, settings and
 * justifications before a final recalculation. Every step reads or edits GWASession.CurrentXmlDoc
 * directly, and a Budzet must be loaded before ToCSV or ToXML uses its lists.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;
using System.Collections.Generic;

namespace GWA.Engine
{
    /// <summary>
    /// The static helpers read single attributes from XML nodes and slice CSV text into records.
    /// The nested Budzet, Kategoria and Uzasadnienie classes carry the data between the two
    /// formats, and the two instance methods are the entry points for export and import.
    /// </summary>
    public class CsvManager
    {
        #region Helper functions

        /// <summary>
        /// Resolves the element either as the node itself (empty path) or as the first match of the
        /// XPath relative to it, then returns the named attribute. A missing node, a non-element
        /// match or a missing attribute all give an empty string, never null. The typed readers
        /// below rely on that when they call Replace on the text or compare it.
        /// </summary>
        public static string GetAttributeAsString(XmlNode xmlNode, string xmlPath, string attribute)
        {
            XmlElement element = null;
            if (string.IsNullOrEmpty(xmlPath))
                element = xmlNode as XmlElement;
            else
                element = xmlNode.SelectSingleNode(xmlPath) as XmlElement;

            string outputString = string.Empty;

            if (element != null)
                outputString = element.GetAttribute(attribute);

            return outputString;
        }

        /// <summary>
        /// Reads the "val" attribute, which holds the value of almost every field in this document
        /// format.
        /// </summary>
        public static string GetAttributeAsString(XmlNode xmlNode, string xmlPath)
        {
            return GetAttributeAsString(xmlNode, xmlPath, "val");
        }

        /// <summary>
        /// Reads "val" from the node itself, as done for each Rok child when the year labels are
        /// collected.
        /// </summary>
        public static string GetAttributeAsString(XmlNode xmlNode)
        {
            return GetAttributeAsString(xmlNode, string.Empty, "val");
        }

        /// <summary>
        /// Maps the document's single-letter flags: "T" gives true, "N" gives false, and anything
        /// else, including a missing attribute, gives null. The comparison is case-sensitive, so
        /// "t" also gives null.
        /// </summary>
        public static bool? GetAttributeAsBoolean(XmlNode xmlNode, string xmlPath, string attribute)
        {
            string stringValue = GetAttributeAsString(xmlNode, xmlPath, attribute);

            if (stringValue == "T")
                return true;

            if (stringValue == "N")
                return false;

            return null;
        }

        public static bool? GetAttributeAsBoolean(XmlNode xmlNode, string xmlPath)
        {
            return GetAttributeAsBoolean(xmlNode, xmlPath, "val");
        }

        /// <summary>
        /// int.TryParse overwrites its out argument with 0 when parsing fails, so a missing or
        /// non-numeric attribute returns 0 rather than the initial -1.
        /// </summary>
        public static int GetAttributeAsInteger(XmlNode xmlNode, string xmlPath, string attribute)
        {
            string stringValue = GetAttributeAsString(xmlNode, xmlPath, attribute);

            int outputValue = -1;
            int.TryParse(stringValue, out outputValue);

            return outputValue;
        }

        public static int GetAttributeAsInteger(XmlNode xmlNode, string xmlPath)
        {
            return GetAttributeAsInteger(xmlNode, xmlPath, "val");
        }

        /// <summary>
        /// Turns dots into commas and then parses with the current culture, so "12.50" is read as
        /// twelve and a half only where the comma is the decimal separator. A failed parse,
        /// including a missing attribute, returns 0.
        /// </summary>
        public static double GetAttributeAsDouble(XmlNode xmlNode, string xmlPath, string attribute)
        {
            string stringValue = GetAttributeAsString(xmlNode, xmlPath, attribute);

            double outputValue = 0.00d;
            double.TryParse(stringValue.Replace(".", ","), out outputValue);

            return outputValue;
        }

        public static double GetAttributeAsDouble(XmlNode xmlNode, string xmlPath)
        {
            return GetAttributeAsDouble(xmlNode, xmlPath, "val");
        }

        /// <summary>
        /// Looks up the public property by name through reflection and returns the Description of
        /// its first CsvAttribute, or an empty string when it has none. The name must match an
        /// existing property of ownerType. Column headers, settings labels and validation messages
        /// are all built from these descriptions, so renaming a property means updating every
        /// string literal that names it.
        /// </summary>
        public static string GetPropertyDescription(Type ownerType, string propertyName)
        {
            object[] attributes = ownerType.GetProperty(propertyName).GetCustomAttributes(typeof(CsvAttribute), true);

            if (attributes.Length > 0)
                return ((CsvAttribute)attributes[0]).Description;

            return string.Empty;
        }

        /// <summary>
        /// Returns the first line whose text before the first semicolon equals columnValue exactly,
        /// or an empty string when no line matches. Import calls it with "Guid" to find the
        /// KATEGORIE header row that carries the year labels, so a line starting with "Guid" in an
        /// earlier section would be returned instead.
        /// </summary>
        public static string GetCsvRecordByFirstColumnValue(string csvStream, string columnValue)
        {
            string returnValue = string.Empty;
            using (StringReader reader = new StringReader(csvStream))
            {
                string line;  
                while ((line = reader.ReadLine()) != null)
                {
                    // Splitting ignores quoting, so a semicolon inside quotes still starts a new
                    // field.
                    string[] fields = line.Split(';');
                    if (fields[0] == columnValue)
                    {
                        returnValue = line;
                        break;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Collects the data lines of one section. It looks for a line whose first field is a
        /// recognised section title equal to sectionToFind, throws away the next headerRowsCount
        /// lines unconditionally, and then keeps every non-blank line until a different recognised
        /// title starts. Example: for KATEGORIE with two header rows, the title and both header
        /// lines are dropped, and collecting stops at the UZASADNIENIA line. A title that
        /// CsvSection.IsDefined rejects is never found, which gives an empty list. The last section
        /// runs to the end of the text.
        /// </summary>
        public static List<string> GetCsvRecordsBySection(string csvStream, string sectionToFind, int headerRowsCount)
        {
            List<string> outputList = new List<string>();
            using (StringReader reader = new StringReader(csvStream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // A line made only of separators counts as blank. Spreadsheets write empty
                    // rows this way. Such a line never becomes a section title.
                    if (line.Replace(";", string.Empty) != string.Empty)
                    {
                        string[] fields = line.Split(';');
                        string csvSection = fields[0];

                        if (CsvSection.IsDefined(csvSection))
                        {
                            if (csvSection == sectionToFind)
                            {
                                // Omijanie linijki nagłówkowej
                                for (int i = 0; i < headerRowsCount; i++)
                                    reader.ReadLine();

                                string section;
                                // The inner loop reads from the same reader as the outer one. When
                                // the wanted section ends, the method returns at once, so only the
                                // first occurrence of a title is collected.
                                while ((section = reader.ReadLine()) != null)
                                {
                                    if (section.Replace(";", string.Empty) != string.Empty)
                                    {
                                        string[] sectionFields = section.Split(';');
                                        string csvSectionRow = sectionFields[0];

                                        // Jak jest już w definicji odczytanej sekcji
                                        if (CsvSection.IsDefined(csvSectionRow) && csvSectionRow != csvSection)
                                        {
                                            // Zakończenie odczytu kategorii
                                            return outputList;
                                        }

                                        // Blank lines inside the section are skipped. A line that
                                        // starts with the section's own title is kept as data,
                                        // because only a different recognised title ends the
                                        // section.
                                        outputList.Add(section);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return outputList;
        }
        #endregion

        /// <summary>
        /// Metoda renderuje tabele budżetu do formatu CSV. 
        /// </summary>
        /// <returns>Ciąg znaków w formacie CSV.</returns>
        public string RenderCSV()
        {
            // Wywołanie głównej metody aplikacji
            GWASession.CurrentEngine.Methods.PrzeliczWniosek(GWASession.CurrentXmlDoc);

            // PrzeliczWniosek runs first so that the sums the Budzet copies out of the XML are
            // current.
            var budzet = new Budzet();
            budzet.LoadBudzetFromXML();

            return budzet.ToCSV();
        }

        /// <summary>
        /// Metoda renderuje plik CSV do obiektów budżetu i zapisuje je na stronie.
        /// </summary>
        /// <param name="csvStream">Strumień odczytu pliku *.csv przez jQuery.de.handleFileSelect.</param>
        /// <param name="errorMessage">Komunikat błędu składni odczytanego pliku.</param>
        /// <returns>W przypadku powodzenia zwraca True. W przypadku błędu zwraca False.</returns>
        public bool RenderXML(string csvStream, out string errorMessage)
        {
            // Wywołanie głównej metody aplikacji
            GWASession.CurrentEngine.Methods.GenerowanieBudzetowIHarmonogramu(GWASession.CurrentXmlDoc, false);

            // Loading checks the file against the current XML but does not modify it, so a parsing
            // error returns false with the document as the generation call left it. ToXML then
            // edits the live document in several steps, and an error in a later step keeps the
            // edits made by earlier ones. PrzeliczWniosek runs only after a successful write, and
            // recomputes totals from the new rows.
            var budzet = new Budzet();
            if (!budzet.LoadBudzetFromCSV(csvStream, out errorMessage))
                return false;

            if (!budzet.ToXML(out errorMessage))
                return false;

            // Wywołanie głównej metody aplikacji
            GWASession.CurrentEngine.Methods.PrzeliczWniosek(GWASession.CurrentXmlDoc);

            return true;
        }

        #region Classes

        /// <summary>
        /// Enumerator określający typ zmiennej (kategorii budżetu)
        /// </summary>
        public enum CsvType
        {
            // Brak
            Brak = 0,

            // Nie istniejąca kategoria
            Zagadka = 1,

            // Kategoria główna [Koszty bezpośrednie, Koszty pośrednie]
            NaglowekGlowny = 3,

            // Kategoria podrzędna [Rola 'Partner projektu US', 'Przedsiębiorca 1',... 'Partner zagraniczny']
            NaglowekPodrzedny = 4,

            // Źródło dofinansowania [Fundusz EFRR, Budżet Państwa]
            KategoriaGłówna = 5,

            // Rodzaj kosztów [Amortyzacja, Wynagrodzenia personelu projektu...]
            KategoriaPodrzedna = 7,

            // Zadanie dla kosztów bezpośrednich [Okres realizacji, Tworzenie infrastruktury...]
            ZadanieDlaKosztowBezposrednich = 2,

            // Zadanie dla kosztów pośrednich [Wynagrodzenie personelu pośredniego...]
            ZadanieDlaKosztowPosrednich = 6,

            // Właściwość obiektu Budżet
            Uzasadnienie = 8      
        }

        /// <summary>
        /// Klasa przechowuje informacje o strukturze pliku CSV
        /// </summary>
        public class CsvSection
        {
            /// <summary>
            /// Section titles. ToCSV75 and ToCSV64 write each one alone on a line, and import finds
            /// them by exact comparison with the first field of a line. Changing a title means
            /// files written with the old text are no longer read.
            /// </summary>
            public const string UWAGI = "UWAGI";
            public const string USTAWIENIA_OGOLNE = "USTAWIENIA OGÓLNE";
            public const string KATEGORIE = "KATEGORIE";
            public const string UZASADNIENIA = "UZASADNIENIA";

            /// <summary>
            /// Row names compared with the name column of KATEGORIE. AddKategorieXML switches on
            /// the first four to split rows into groups. The export writes the fixed marker guid on
            /// the KOSZTY_POSREDNIE row, and HasPomocPubliczna stops at the flat-rate row.
            /// </summary>
            public const string KOSZTY_BEZPOSREDNIE = "KOSZTY BEZPOŚREDNIE (4.1.1)";
            public const string KOSZTY_POSREDNIE = "KOSZTY POŚREDNIE (4.1.2)";
            public const string KOSZTY_POSREDNIE_RYCZALT = "Koszty pośrednie rozliczane ryczałtem";
            public const string CROSS_FINANCING = "Cross-financing w Kosztach ogółem (4.1.3)";
            public const string WSPOLPRACA_PONADNARODOWA = "Współpraca ponadnarodowa w Kosztach ogółem (4.1.4)";

            /// <summary>
            /// Row names that validationImportCSVCategory uses to locate the block it rebuilds when
            /// the project has no transnational component.
            /// </summary>
            public const string WSPOLPRACA_PONADNARODOWA_KOSZTY = "Współpraca ponadnarodowa";
            public const string ZARZADANIE_PROJEKTEM = "Zarządzanie projektem";          

            /// <summary>
            /// Ustalenie czy przekazany ciąg znaków reprezentuje jedną z nazw sekcji, której odczyt przewidziany jest podczas przywracania budżetu z pliku CSV.
            /// </summary>
            /// <param name="sectionName">Nazwa sekcji do analizy.</param>
            /// <returns>True jeżeli parametr odpowiada jednej z obsługiwanych sekcji.</returns>
            public static bool IsDefined(string sectionName)
            {
                // Only these three titles are recognised, so UWAGI neither starts a readable
                // section nor ends one. Notes placed after KATEGORIE would be collected as
                // category rows.
                if (sectionName == USTAWIENIA_OGOLNE || sectionName == KATEGORIE || sectionName == UZASADNIENIA)
                    return true;

                return false; 
            }
        }

        /// <summary>
        /// Klasa przechowuje informacje o obiekcie Budżet w postaci CSV.
        /// Plik CSV składa się z sekcji: UWAGI, KATEGORIE, UZASADNIENIA oraz USTAWIENIA OGÓLNE.
        /// </summary>
        public class Budzet
        {
            #region General Settings

            /// <summary>
            /// Czy zaliczyć do pomocy publicznej - TAK/NIE
            /// </summary>
            [Csv(Description = "Zaliczyć do pomocy publicznej (TAK/NIE)")]
            public bool? ZaliczycDoPomocyPublicznej
            {
                // This flag is not written to the CSV. Import sets it from the same cell as
                // ObjetePomocaPubliczna, and SetMainPropertiesXML stores it as T or N.
                get;
                set;
            }

            /// <summary>
            /// W tym objęte pomocą publiczną - TAK/NIE
            /// </summary>
            [Csv(Description = "W tym objęte pomocą publiczną (TAK/NIE)")]
            public bool? ObjetePomocaPubliczna
            {
                // This is the first row of USTAWIENIA OGÓLNE. It is null after reading the XML
                // when the flag is neither T nor N, and the export then leaves the cell empty.
                get;
                set;
            }

            /// <summary>
            /// Koszty pośrednie rozliczane ryczałtem - TAK/NIE
            /// </summary>
            [Csv(Description = "Koszty pośrednie rozliczane ryczałtem (TAK/NIE)")]
            public bool? LiczycProcentyKP
            {
                // This is the second settings row. When the file says NIE, import forces
                // KosztyPosrednie to "0,00". When it is true, AddKategorieXML skips guid-less rows
                // under the flat-rate section.
                get;
                set;
            }

            /// <summary>
            /// Wartość kosztów pośrednich - Lista rozwijana
            /// </summary>
            [Csv(Description = "Wartość kosztów pośrednich")]
            public string KosztyPosrednie
            {
                // Read from, and written back to, the first Kategoria node that has a
                // KosztyPosrednie child. On import the whole-number part must be 0, 4, 5, 7, 8 or
                // 9, optionally followed by a percent sign.
                get;
                set;
            }

            /// <summary>
            /// Nie dotyczy kosztów pośrednich - TAK/NIE
            /// </summary>
            [Csv(Description = "Nie dotyczy kosztów pośrednich")]
            public bool? NieDotyczyKosztyPosrednie
            {
                // Exported and imported only when the application version is exactly 7.5. ToCSV75
                // writes it as a fifth settings row, import reads that row, and
                // SetMainPropertiesXML stores it; other versions leave the XML attribute
                // untouched.
                get;
                set;
            }

            /// <summary>
            /// Opis metodologii wyliczenia dofinansowania i wkładu prywatnego w ramach wydatków objętych pomocą publiczną - Pole tekstowe
            /// </summary>
            [Csv(Description="Opis metodologii wyliczenia dofinansowania i wkładu prywatnego w ramach wydatków objętych pomocą publiczną")]
            public string MetodologiaWyliczenia
            {
                // Kept on import only when some row above the flat-rate section is marked as
                // public aid. Newlines and tabs are stripped on export so the text stays on one
                // CSV line.
                get;
                set;
            }
            #endregion

            #region Categories

            /// <summary>
            /// Lata okresu amortyzacji
            /// </summary>
            public List<string> Lata
            {
                // Year labels. Export copies them from the Rok children of the third Kategoria
                // node. Import reads them from the Guid header row and requires them to equal that
                // node's years in the same order. Their count sets how many Rok elements
                // ConvertToXML writes for each new row.
                get;
                set;
            }

            /// <summary>
            /// Kategorie
            /// </summary>
            public List<Kategoria> Kategorie
            {
                // Rows in document order. From XML, the first two Kategoria nodes and the heading
                // types are left out. From CSV, every data row of KATEGORIE is kept after
                // correction, and the last one must be named "Wkład prywatny".
                get;
                set;
            }
            #endregion

            #region Uzasadnienie

            /// <summary>
            /// Uzasadnienia
            /// </summary>
            public List<Uzasadnienie> Uzasadnienia
            {
                // Justifications without the heading entry. On import, the first two overwrite
                // existing XML entries and the rest are appended.
                get;
                set;
            }

            #endregion

            /// <summary>
            /// Fills the settings and lists from the session document in a fixed order. Any
            /// exception makes it return false with the object only partly filled, for example a
            /// Kategoria node whose csvType attribute is missing or is not an enum name or number.
            /// </summary>
            public bool LoadBudzetFromXML()
            {
                bool outputResult = false;

                try
                {
                    LoadMainPropertiesFromXML();
                    LoadLataFromXML();
                    LoadKategorieFromXML();
                    LoadUzasadnieniaFromXML();

                    outputResult = true;
                }
                catch (Exception)
                {
                    outputResult = false;
                }

                return outputResult;
            }

            #region PrivateMethods

            /// <summary>
            /// Metoda, ładująca dane z wybranych pól pliku XML w strukturze klasy (szablonie) Budżet
            /// </summary>
            private void LoadMainPropertiesFromXML()
            {
                // The XPath starts with "//", so it is resolved from the document root whatever
                // node it is called on.
                XmlNode budzetNode = GWASession.CurrentXmlDoc.DocumentElement.SelectSingleNode("//Wniosek/SzczegolowyBudzetProjektu");

                // Each flag reads the "val" attribute of a child with the same name. T and N
                // become true and false, and anything else becomes null.
                ZaliczycDoPomocyPublicznej = CsvManager.GetAttributeAsBoolean(budzetNode, "ZaliczycDoPomocyPublicznej");
                ObjetePomocaPubliczna = CsvManager.GetAttributeAsBoolean(budzetNode, "ObjetePomocaPubliczna");
                LiczycProcentyKP = CsvManager.GetAttributeAsBoolean(budzetNode, "LiczycProcentyKP");
                MetodologiaWyliczenia = CsvManager.GetAttributeAsString(budzetNode, "MetodologiaWyliczenia");
                NieDotyczyKosztyPosrednie = CsvManager.GetAttributeAsBoolean(budzetNode, "NieDotyczyKosztyPosrednie");

                XmlNodeList kategorieNode = GWASession.CurrentXmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Kategoria");
                // Only the first Kategoria node with a KosztyPosrednie child supplies the rate.
                // SetMainPropertiesXML writes to that same first node.
                foreach (XmlNode node in kategorieNode)
                {
                    XmlElement kategoriaKPNode = node.SelectSingleNode("KosztyPosrednie") as XmlElement;
                    if (kategoriaKPNode != null)
                    {
                        KosztyPosrednie = kategoriaKPNode.GetAttribute("val");
                        break;
                    }
                }                
            }

            /// <summary>
            /// Metoda, ładująca dane dotyczące Lat z pliku XML
            /// </summary>
            private void LoadLataFromXML()
            {
                XmlNodeList kategorieNode = GWASession.CurrentXmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Kategoria");
                Lata = new List<string>();

                // The third Kategoria node is the source of the years. The XmlNodeList indexer
                // returns null past the end, so with fewer than three nodes Lata stays empty.
                if (kategorieNode[2] != null)
                    foreach (XmlNode node in kategorieNode[2].SelectNodes("Rok"))
                        Lata.Add(CsvManager.GetAttributeAsString(node));
            }

            /// <summary>
            /// Metoda, ładująca dane z pliku XML do listy obiektów Kategoria
            /// </summary>
            private void LoadKategorieFromXML()
            {
                XmlNodeList kategorieNode = GWASession.CurrentXmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Kategoria");
                Kategorie = new List<Kategoria>();

                int index = 0;
                // Nodes 0 and 1 are skipped. After that, index stays above 1, so the continue that
                // jumps past the increment has no effect on which nodes are read.
                foreach (XmlNode node in kategorieNode)
                {
                    // Pominięcie pierwszych dwóch kategorii będących nagłówkami
                    if (index > 1)
                    {
                        // Building the Kategoria parses csvType, so a node without a valid csvType
                        // throws and aborts the whole load.
                        Kategoria kategoria = new Kategoria(node);

                        // Heading types 3 and 4 are not exported; every other type, including
                        // Brak, becomes a CSV row.
                        if (kategoria.Typ == CsvType.NaglowekGlowny || kategoria.Typ == CsvType.NaglowekPodrzedny)
                            continue;
                            
                        Kategorie.Add(kategoria);
                    }

                    index = index + 1;
                }
            }

            /// <summary>
            /// Metoda, ładująca dane z pliku XML do listy obiektów Uzasadnienie.
            /// </summary>
            private void LoadUzasadnieniaFromXML()
            {
                XmlNodeList uzasadnieniaNode = GWASession.CurrentXmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Uzasadnieniekosztow/Uzasadnienie");
                Uzasadnienia = new List<Uzasadnienie>();

                int index = 0;
                // The first Uzasadnienie node is the heading and is skipped. SetUzasadnienia keeps
                // the same layout: it leaves node 0 alone and overwrites nodes 1 and 2.
                foreach (XmlNode node in uzasadnieniaNode)
                {
                    // Pominięcie pierwszego uzasadnienia będącego nagłówkiem
                    if (index > 0)
                    {
                        Uzasadnienie uzasadnienie = new Uzasadnienie(node);
                        Uzasadnienia.Add(uzasadnienie);
                    }

                    index = index + 1;
                }
            }
            #endregion

            #region Generator pliku CSV z listy Kategorii
           
            /// <summary>
            /// Metoda generuje kod CSV na podstawie obiektu budżetu
            /// </summary>
            /// <returns>Ciąg znaków w formacie CSV</returns>
            public string ToCSV()
            {
                // The version string uses a dot, which is replaced with the current culture's
                // separator so double.Parse works under a comma culture. Exactly 7.5 selects
                // ToCSV75, any other value from 6.4 up selects ToCSV64, and lower values select
                // ToCSV53. For example, "7.0" and "8.0" both give ToCSV64. A non-numeric version
                // makes Parse throw.
                var wersjaWniosku = double.Parse(GWASession.CurrentXmlDoc.WersjaWnioskuVal.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));

                return wersjaWniosku == 7.5 ? ToCSV75() : wersjaWniosku >= 6.4 ? ToCSV64() : ToCSV53();
            }

            /// <summary>
            /// Writes four sections in the order UWAGI, KATEGORIE, UZASADNIENIA, USTAWIENIA OGÓLNE,
            /// separated by blank lines. It differs from ToCSV64 only in the extra
            /// NieDotyczyKosztyPosrednie settings row. The layout must match the indexes import
            /// uses: Guid at field 0, name at 1, four flags at 2 to 5, unit at 6, three fields per
            /// year from 7, and Razem last.
            /// </summary>
            private string ToCSV75()
            {
                var sb = new StringBuilder();

                // The notes sit under a title that IsDefined does not recognise, so import never
                // parses them. They come first and so end before KATEGORIE begins.
                sb.AppendLine(CsvSection.UWAGI);
                sb.AppendLine("1. W części 'KATEGORIE' pole 'Guid' dla zadań nie powinno być modyfikowane. Jest to identyfikator zadań, do których mogą być przypisane koszty.");
                sb.AppendLine("2. W części 'KATEGORIE' pole 'Guid' dla kosztów powinno być puste. Oznacza to, że koszt przypisany jest do zadania, które posiada numer Guid i znajduje się nad danym kosztem.");
                sb.AppendLine("3. W części 'KATEGORIE' pola 'Cross-financing', 'Pomoc publiczna', 'Stawka jednostkowa' oraz 'Zadania zlecone' dla kosztów mogą przyjmować tylko wartości 'TAK' lub 'NIE'.");
                sb.AppendLine("4. W części 'USTAWIENIA OGÓLNE' pola 'Zaliczyć do pomocy publicznej', 'W tym objęte pomocą publiczną', 'Koszty pośrednie rozliczane ryczałtem' mogą przyjmować tylko wartości 'TAK' lub 'NIE' lub mogą być puste.");
                sb.AppendLine();
                // Blank lines separate the sections for reading only; import skips them and ends a
                // section only at the next recognised title.
                sb.AppendLine();

                sb.AppendLine(CsvSection.KATEGORIE);
                // First header row: seven column names, then two empty cells and the year label
                // for each year, then Razem. Its first cell is the Guid description, "Guid", which
                // LoadLataFromCSV looks for. With years 2016 and 2017 the labels land at field
                // indexes 9 and 12, exactly where LoadLataFromCSV reads them.
                sb.Append(GetPropertyDescription(typeof(Kategoria), "Guid")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "NazwaKategorii")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "CrossFinancing")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "PomocPubliczna")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "StawkaJednostkowa")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "ZadaniaZlecone")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "JednostkaMiary")).Append(";");
                foreach (string rok in Lata)
                    sb.Append(";").Append(";").Append(rok).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "Razem"));
                sb.AppendLine();

                // Second header row: seven empty cells, then the Liczba, Cena jednost. and Łącznie
                // labels for every year, with the final separator removed after the loop. Import
                // skips this row together with the first by asking for two header rows.
                sb.Append(";").Append(";").Append(";").Append(";");
                sb.Append(";").Append(";").Append(";");
                foreach (string rok in Lata)
                {
                    sb.Append(GetPropertyDescription(typeof(Kategoria), "Liczba")).Append(";");
                    sb.Append(GetPropertyDescription(typeof(Kategoria), "CenaJednostkowa")).Append(";");
                    sb.Append(GetPropertyDescription(typeof(Kategoria), "Lacznie")).Append(";");
                }
                sb.Remove(sb.Length - 1, 1);
                sb.AppendLine();

                foreach (Kategoria kategoria in Kategorie)
                {
                    // Rows typed 2 or 6 get an empty Guid cell. The KOSZTY_POSREDNIE row gets the
                    // fixed marker value, which Kategoria(string) resolves by name. Every other
                    // row keeps its own guid, which import checks against the XML. On import, an
                    // empty Guid marks a row to be attached under the last guid seen above it.
                    if (kategoria.Typ == CsvType.ZadanieDlaKosztowBezposrednich || kategoria.Typ == CsvType.ZadanieDlaKosztowPosrednich)
                        sb.Append(";");
                    else if (kategoria.NazwaKategorii == CsvSection.KOSZTY_POSREDNIE)
                        sb.Append("30000000000000000000000000000000").Append(";");
                    else
                        sb.Append(kategoria.Guid).Append(";");

                    // Italic tags are stripped and semicolons become spaces so that the name stays
                    // a single field.
                    sb.Append(kategoria.NazwaKategorii.Replace("<i>", "").Replace("</i>", "").Replace(';', ' ')).Append(";");
                    // The four flag cells are filled only when CrossFinancing is set; otherwise
                    // they stay empty. The separators are written in either case, so column
                    // positions never shift.
                    if (kategoria.CrossFinancing != null)
                        sb.Append(kategoria.CrossFinancing.Value ? "TAK" : "NIE");
                    sb.Append(";");
                    if (kategoria.CrossFinancing != null)
                        sb.Append(kategoria.PomocPubliczna.Value ? "TAK" : "NIE");
                    sb.Append(";");
                    if (kategoria.CrossFinancing != null)
                        sb.Append(kategoria.StawkaJednostkowa.Value ? "TAK" : "NIE");
                    sb.Append(";");
                    if (kategoria.CrossFinancing != null)
                        sb.Append(kategoria.ZadaniaZlecone.Value ? "TAK" : "NIE");
                    sb.Append(";");
                    sb.Append(kategoria.JednostkaMiary).Append(";");

                    // The loop runs over Lacznie, so the number of year groups follows the node's
                    // Rok children. Rows typed 2 or 6 write count, unit price and total. Other
                    // rows leave the first two cells empty and write only the total. Numbers use
                    // the current culture's formatting, and import parses them with the same
                    // culture.
                    for (int rok = 0; rok < kategoria.Lacznie.Count; rok++)
                    {
                        if (kategoria.Typ == CsvType.ZadanieDlaKosztowBezposrednich || kategoria.Typ == CsvType.ZadanieDlaKosztowPosrednich)
                        {
                            sb.Append(kategoria.Liczba[rok]).Append(";");
                            sb.Append(kategoria.CenaJednostkowa[rok]).Append(";");
                            sb.Append(kategoria.Lacznie[rok]).Append(";");
                        }
                        else
                        {
                            sb.Append(";").Append(";");
                            sb.Append(kategoria.Lacznie[rok]).Append(";");
                        }
                    }
                    // Razem is always the last field, and import reads it from the final position
                    // whatever the number of years.
                    sb.Append(kategoria.Razem);

                    sb.AppendLine();
                }

                sb.AppendLine();

                sb.AppendLine(CsvSection.UZASADNIENIA);
                sb.Append(GetPropertyDescription(typeof(Uzasadnienie), "Lp")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Uzasadnienie), "Description")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Uzasadnienie), "Tresc"));
                
                sb.AppendLine();

                foreach (Uzasadnienie uzasadnienie in Uzasadnienia)
                {
                    sb.Append(uzasadnienie.Lp).Append(";");
                    // Newlines, carriage returns and tabs are removed because import reads line by
                    // line, and a break inside the text would split the record.
                    sb.Append(uzasadnienie.Description.Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty)).Append(";");
                    sb.Append(uzasadnienie.Tresc.Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty));

                    sb.AppendLine();
                }

                sb.AppendLine();

                sb.AppendLine(CsvSection.USTAWIENIA_OGOLNE);
                // Header row of the settings table. Import skips exactly one header row for this
                // section, so these two cells are never read as a setting.
                sb.Append("Nazwa").Append(";");
                sb.Append("Wartość");
                sb.AppendLine();

                // The rows must stay in this order: import reads them by position as records 0 to
                // 4, not by their labels.
                sb.Append(GetPropertyDescription(typeof(Budzet), "ObjetePomocaPubliczna")).Append(";");
                if (ObjetePomocaPubliczna != null)
                    sb.Append(ObjetePomocaPubliczna.Value ? "TAK" : "NIE");
                sb.AppendLine();

                sb.Append(GetPropertyDescription(typeof(Budzet), "LiczycProcentyKP")).Append(";");
                if (LiczycProcentyKP != null)
                    sb.Append(LiczycProcentyKP.Value ? "TAK" : "NIE");
                sb.AppendLine();

                // Written as stored, which may include a percent sign or a decimal comma. Import
                // accepts digits with an optional decimal part, an optional space and an optional
                // percent sign.
                sb.Append(GetPropertyDescription(typeof(Budzet), "KosztyPosrednie")).Append(";");
                sb.Append(KosztyPosrednie);
                sb.AppendLine();

                sb.Append(GetPropertyDescription(typeof(Budzet), "MetodologiaWyliczenia")).Append(";");
                sb.Append(MetodologiaWyliczenia.Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty));
                sb.AppendLine();

                sb.Append(GetPropertyDescription(typeof(Budzet), "NieDotyczyKosztyPosrednie")).Append(";");
                if (NieDotyczyKosztyPosrednie != null)                
                    sb.Append(NieDotyczyKosztyPosrednie.Value ? "TAK" : "NIE");
                sb.AppendLine();

                
                return sb.ToString();
            }

            /// <summary>
            /// Same layout as ToCSV75 but without the NieDotyczyKosztyPosrednie row, which leaves
            /// four settings rows. Import accepts four or five rows and reads a fifth only for
            /// version 7.5.
            /// </summary>
            private string ToCSV64()
            {
                var sb = new StringBuilder();

                sb.AppendLine(CsvSection.UWAGI);
                sb.AppendLine("1. W części 'KATEGORIE' pole 'Guid' dla zadań nie powinno być modyfikowane. Jest to identyfikator zadań, do których mogą być przypisane koszty.");
                sb.AppendLine("2. W części 'KATEGORIE' pole 'Guid' dla kosztów powinno być puste. Oznacza to, że koszt przypisany jest do zadania, które posiada numer Guid i znajduje się nad danym kosztem.");
                sb.AppendLine("3. W części 'KATEGORIE' pola 'Cross-financing', 'Pomoc publiczna', 'Stawka jednostkowa' oraz 'Zadania zlecone' dla kosztów mogą przyjmować tylko wartości 'TAK' lub 'NIE'.");
                sb.AppendLine("4. W części 'USTAWIENIA OGÓLNE' pola 'Zaliczyć do pomocy publicznej', 'W tym objęte pomocą publiczną', 'Koszty pośrednie rozliczane ryczałtem' mogą przyjmować tylko wartości 'TAK' lub 'NIE' lub mogą być puste.");
                sb.AppendLine();
                sb.AppendLine();

                sb.AppendLine(CsvSection.KATEGORIE);
                sb.Append(GetPropertyDescription(typeof(Kategoria), "Guid")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "NazwaKategorii")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "CrossFinancing")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "PomocPubliczna")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "StawkaJednostkowa")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "ZadaniaZlecone")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "JednostkaMiary")).Append(";");
                foreach (string rok in Lata)
                    sb.Append(";").Append(";").Append(rok).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "Razem"));
                sb.AppendLine();

                sb.Append(";").Append(";").Append(";").Append(";");
                sb.Append(";").Append(";").Append(";");
                foreach (string rok in Lata)
                {
                    sb.Append(GetPropertyDescription(typeof(Kategoria), "Liczba")).Append(";");
                    sb.Append(GetPropertyDescription(typeof(Kategoria), "CenaJednostkowa")).Append(";");
                    sb.Append(GetPropertyDescription(typeof(Kategoria), "Lacznie")).Append(";");
                }
                sb.Remove(sb.Length - 1, 1);
                sb.AppendLine();

                foreach (Kategoria kategoria in Kategorie)
                {
                    if (kategoria.Typ == CsvType.ZadanieDlaKosztowBezposrednich || kategoria.Typ == CsvType.ZadanieDlaKosztowPosrednich)
                        sb.Append(";");
                    else if (kategoria.NazwaKategorii == CsvSection.KOSZTY_POSREDNIE)
                        sb.Append("30000000000000000000000000000000").Append(";");
                    else
                        sb.Append(kategoria.Guid).Append(";");

                    sb.Append(kategoria.NazwaKategorii.Replace("<i>", "").Replace("</i>", "").Replace(';', ' ')).Append(";");
                    if (kategoria.CrossFinancing != null)
                        sb.Append(kategoria.CrossFinancing.Value ? "TAK" : "NIE");
                    sb.Append(";");
                    if (kategoria.CrossFinancing != null)
                        sb.Append(kategoria.PomocPubliczna.Value ? "TAK" : "NIE");
                    sb.Append(";");
                    if (kategoria.CrossFinancing != null)
                        sb.Append(kategoria.StawkaJednostkowa.Value ? "TAK" : "NIE");
                    sb.Append(";");
                    if (kategoria.CrossFinancing != null)
                        sb.Append(kategoria.ZadaniaZlecone.Value ? "TAK" : "NIE");
                    sb.Append(";");
                    sb.Append(kategoria.JednostkaMiary).Append(";");

                    for (int rok = 0; rok < kategoria.Lacznie.Count; rok++)
                    {
                        if (kategoria.Typ == CsvType.ZadanieDlaKosztowBezposrednich || kategoria.Typ == CsvType.ZadanieDlaKosztowPosrednich)
                        {
                            sb.Append(kategoria.Liczba[rok]).Append(";");
                            sb.Append(kategoria.CenaJednostkowa[rok]).Append(";");
                            sb.Append(kategoria.Lacznie[rok]).Append(";");
                        }
                        else
                        {
                            sb.Append(";").Append(";");
                            sb.Append(kategoria.Lacznie[rok]).Append(";");
                        }
                    }
                    sb.Append(kategoria.Razem);

                    sb.AppendLine();
                }

                sb.AppendLine();

                sb.AppendLine(CsvSection.UZASADNIENIA);
                sb.Append(GetPropertyDescription(typeof(Uzasadnienie), "Lp")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Uzasadnienie), "Description")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Uzasadnienie), "Tresc"));

                sb.AppendLine();

                foreach (Uzasadnienie uzasadnienie in Uzasadnienia)
                {
                    sb.Append(uzasadnienie.Lp).Append(";");
                    sb.Append(uzasadnienie.Description.Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty)).Append(";");
                    sb.Append(uzasadnienie.Tresc.Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty));

                    sb.AppendLine();
                }

                sb.AppendLine();

                sb.AppendLine(CsvSection.USTAWIENIA_OGOLNE);
                sb.Append("Nazwa").Append(";");
                sb.Append("Wartość");
                sb.AppendLine();

                sb.Append(GetPropertyDescription(typeof(Budzet), "ObjetePomocaPubliczna")).Append(";");
                if (ObjetePomocaPubliczna != null)
                    sb.Append(ObjetePomocaPubliczna.Value ? "TAK" : "NIE");
                sb.AppendLine();

                sb.Append(GetPropertyDescription(typeof(Budzet), "LiczycProcentyKP")).Append(";");
                if (LiczycProcentyKP != null)
                    sb.Append(LiczycProcentyKP.Value ? "TAK" : "NIE");
                sb.AppendLine();

                sb.Append(GetPropertyDescription(typeof(Budzet), "KosztyPosrednie")).Append(";");
                sb.Append(KosztyPosrednie);
                sb.AppendLine();

                sb.Append(GetPropertyDescription(typeof(Budzet), "MetodologiaWyliczenia")).Append(";");
                sb.Append(MetodologiaWyliczenia.Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty));
                sb.AppendLine();

                return sb.ToString();
            }

            /// <summary>
            /// Writes only the two header rows and the category rows, with no section titles,
            /// notes, Guid column, justifications or settings. Every field therefore sits one
            /// position to the left of the ToCSV64 layout. There is no KATEGORIE title for
            /// GetCsvRecordsBySection to find.
            /// </summary>
            private string ToCSV53()
            {
                var sb = new StringBuilder();

                #region Lata Amortyzacji

                sb.Append(GetPropertyDescription(typeof(Kategoria), "NazwaKategorii")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "CrossFinancing")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "PomocPubliczna")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "StawkaJednostkowa")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "ZadaniaZlecone")).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "JednostkaMiary")).Append(";");
                foreach (string rok in Lata)
                    sb.Append(";").Append(";").Append(rok).Append(";");
                sb.Append(GetPropertyDescription(typeof(Kategoria), "Razem"));
                sb.AppendLine();

                sb.Append(";").Append(";").Append(";").Append(";");
                sb.Append(";").Append(";").Append(";");
                foreach (string rok in Lata)
                {
                    sb.Append(GetPropertyDescription(typeof(Kategoria), "Liczba")).Append(";");
                    sb.Append(GetPropertyDescription(typeof(Kategoria), "CenaJednostkowa")).Append(";");
                    sb.Append(GetPropertyDescription(typeof(Kategoria), "Lacznie"));
                }
                sb.AppendLine();

                #endregion

                foreach (Kategoria kategoria in Kategorie)
                {
                    sb.Append(kategoria.NazwaKategorii).Append(";");
                    if (kategoria.CrossFinancing != null)
                        sb.Append(kategoria.CrossFinancing.Value ? "TAK" : "NIE");
                    sb.Append(";");
                    if (kategoria.CrossFinancing != null)
                        sb.Append(kategoria.PomocPubliczna.Value ? "TAK" : "NIE");
                    sb.Append(";");
                    if (kategoria.CrossFinancing != null)
                        sb.Append(kategoria.StawkaJednostkowa.Value ? "TAK" : "NIE");
                    sb.Append(";");
                    if (kategoria.CrossFinancing != null)
                        sb.Append(kategoria.ZadaniaZlecone.Value ? "TAK" : "NIE");
                    sb.Append(";");
                    sb.Append(kategoria.JednostkaMiary).Append(";");

                    for (int rok = 0; rok < kategoria.Lacznie.Count; rok++)
                    {
                        if (kategoria.Typ == CsvType.ZadanieDlaKosztowBezposrednich || kategoria.Typ == CsvType.ZadanieDlaKosztowPosrednich)
                        {
                            sb.Append(kategoria.Liczba[rok]).Append(";");
                            sb.Append(kategoria.CenaJednostkowa[rok]).Append(";");
                            sb.Append(kategoria.Lacznie[rok]).Append(";");
                        }
                        else
                        {
                            sb.Append(";").Append(";");
                            sb.Append(kategoria.Lacznie[rok]).Append(";");
                        }
                    }
                    sb.Append(kategoria.Razem);

                    sb.AppendLine();
                }

                return sb.ToString();
            }
            #endregion

            #region Odczyt pliku CSV

            /// <summary>
            /// Metoda przetwarza wszystkie tabele pliku CSV (jeżeli dostępne) na odpowiadające im listy obiektów Kategoria
            /// </summary>
            /// <param name="csvStream">Strumień odczytu pliku *.csv przez jQuery.de.handleFileSelect.</param>
            /// <param name="errorMessage">Komunikat błędu składni odczytanego pliku.</param>
            /// <returns>W przypadku powodzenia zwraca True. W przypadku błędu zwraca False.</returns>
            public bool LoadBudzetFromCSV(string csvStream, out string errorMessage)
            {
                // Runs the four readers in a fixed order. Settings come first, and
                // HasPomocPubliczna also scans KATEGORIE. Years come next, so a wrong year range
                // is reported before any row error, followed by categories and justifications. The
                // first exception stops the rest and its message becomes errorMessage, so every
                // check in the readers reports by throwing.
                bool result = false;

                try
                {
                    LoadMainPropertiesFromCSV(csvStream);
                    LoadLataFromCSV(csvStream);
                    LoadKategorieFromCSV(csvStream);
                    LoadUzasadnieniaFromCSV(csvStream);

                    result = true;
                    errorMessage = string.Empty;
                }
                catch(Exception e)
                {
                    result = false;
                    errorMessage = e.Message;
                }

                return result;
            }

            /// <summary>
            /// Reads the settings by row position from USTAWIENIA OGÓLNE and validates every value
            /// before assigning any property, so a failed check leaves the properties unchanged.
            /// Four or five rows are accepted for any version. The error text lists the expected
            /// labels for the current version.
            /// </summary>
            private void LoadMainPropertiesFromCSV(string csvStream)
            {
                List<string> budzetRecords = CsvManager.GetCsvRecordsBySection(csvStream, CsvSection.USTAWIENIA_OGOLNE, 1);

                // The version is parsed as in ToCSV. Here it decides only which error text is
                // shown and whether a fifth row is read.
                var wersjaWniosku = double.Parse(GWASession.CurrentXmlDoc.WersjaWnioskuVal.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
                var expectedBudgetFieldsCount = 5;

                if (budzetRecords.Count != 4 && budzetRecords.Count != expectedBudgetFieldsCount)
                {
                    if (wersjaWniosku == 7.5)
                    {
                        var message75 = String.Format(
                         "Liczba właściwości budżetu w pliku *.csv w sekcji {0} różni się od liczby właściwości, która wymagana jest przez aplikację.</br> \r\n                        Budżet powinien posiadać {1} właściwości głównych:</br>{2}, {3}, {4}, {5}, {6}.",
                         CsvSection.USTAWIENIA_OGOLNE,
                         expectedBudgetFieldsCount,
                         GetPropertyDescription(typeof(Budzet), "ObjetePomocaPubliczna"),
                         GetPropertyDescription(typeof(Budzet), "LiczycProcentyKP"),
                         GetPropertyDescription(typeof(Budzet), "KosztyPosrednie"),
                         GetPropertyDescription(typeof(Budzet), "MetodologiaWyliczenia"),
                         GetPropertyDescription(typeof(Budzet), "NieDotyczyKosztyPosrednie"));
                        throw new Exception(message75);

                    }
                    else
                    {
                        var message = String.Format(
                         "Liczba właściwości budżetu w pliku *.csv w sekcji {0} różni się od liczby właściwości, która wymagana jest przez aplikację.</br> \r\n                        Budżet powinien posiadać {1} właściwości głównych:</br>{2}, {3}, {4}, {5}.",
                         CsvSection.USTAWIENIA_OGOLNE,
                         expectedBudgetFieldsCount,
                         GetPropertyDescription(typeof(Budzet), "ObjetePomocaPubliczna"),
                         GetPropertyDescription(typeof(Budzet), "LiczycProcentyKP"),
                         GetPropertyDescription(typeof(Budzet), "KosztyPosrednie"),
                         GetPropertyDescription(typeof(Budzet), "MetodologiaWyliczenia"));
                        throw new Exception(message);
                    }
                    
                }

                // Values come from the second field of rows 0 to 3, in the order the export writes
                // them; the labels in the first field are not compared. The two flags are
                // upper-cased, so "tak" is accepted. A row without a separator throws an index
                // error, which becomes the import error.
                string objetePomocaPublicznaVal = budzetRecords[0].Split(';')[1].ToUpper();
                string liczycProcentyKPVal = budzetRecords[1].Split(';')[1].ToUpper();
                string kosztyPosrednieVal = budzetRecords[2].Split(';')[1];
                string metodologiaWyliczenia = string.Empty;
                // Splitting into at most two parts keeps semicolons inside the text, and TrimEnd
                // drops the separators padded after it. Example: "Opis;a;b;;" gives "a;b". A row
                // without a separator leaves the text empty.
                if(budzetRecords[3].Split(';').Length > 1)
                    metodologiaWyliczenia = budzetRecords[3].Split(new[] { ';' }, 2)[1].TrimEnd(';');
                string nieDotyczyKosztyPosrednieVal = string.Empty;
                // For 7.5 the fifth row is optional. With only four rows the index throws, the
                // catch supplies "NIE", and the property becomes false. This value is not
                // upper-cased, so "tak" fails the check below. For other versions it stays empty,
                // which also maps to false.
                if (wersjaWniosku == 7.5)
                {
                    try
                    {
                        nieDotyczyKosztyPosrednieVal = budzetRecords[4].Split(';')[1];
                    }
                    catch (Exception)
                    {
                        nieDotyczyKosztyPosrednieVal = "NIE";
                    }
                }
                    

                if (objetePomocaPublicznaVal != "TAK" && objetePomocaPublicznaVal != "NIE" && objetePomocaPublicznaVal != string.Empty)
                    throw new Exception(string.Format("Pole '{0}' może przyjmować tylko wartości 'TAK' lub 'NIE'.", GetPropertyDescription(typeof(Budzet), "ObjetePomocaPubliczna")));

                if (liczycProcentyKPVal != "TAK" && liczycProcentyKPVal != "NIE" && liczycProcentyKPVal != string.Empty)
                    throw new Exception(string.Format("Pole '{0}' może przyjmować tylko wartości 'TAK' lub 'NIE'.", GetPropertyDescription(typeof(Budzet), "LiczycProcentyKP")));

                if (nieDotyczyKosztyPosrednieVal != "TAK" && nieDotyczyKosztyPosrednieVal != "NIE" && nieDotyczyKosztyPosrednieVal != string.Empty)
                    throw new Exception(string.Format("Pole '{0}' może przyjmować tylko wartości 'TAK' lub 'NIE'.", GetPropertyDescription(typeof(Budzet), "NieDotyczyKosztyPosrednie")));


                // With flat-rate counting switched off, the rate is forced to "0,00". This value
                // matches the pattern and passes the switch, because int.TryParse fails on it and
                // leaves val at 0.
                if (liczycProcentyKPVal == "NIE")
                    kosztyPosrednieVal = "0,00";

                // Accepts digits with an optional dot or comma decimal part, one optional space
                // and an optional percent sign, such as "7", "7 %" or "0,00". An empty value or
                // letters fail here.
                if (!Regex.IsMatch(kosztyPosrednieVal, @"^[0-9]+([.,][0-9]+)? ?%?$"))
                    throw new Exception(string.Format("Pole '{0}' może przyjmować tylko wartości liczbowe.", GetPropertyDescription(typeof(Budzet), "KosztyPosrednie")));
               
                int val = 0;
                // Usunięcie znaku % z wartości kosztów pośrednich
                if(kosztyPosrednieVal.Contains("%")){
                    kosztyPosrednieVal= kosztyPosrednieVal.Replace("%","");
                }
                // "7 " left after removing the percent sign parses as 7 because trailing spaces
                // are allowed. A value with a decimal part fails TryParse, which leaves val at 0,
                // so it passes as case 0.
                int.TryParse(kosztyPosrednieVal, out val);
                switch (val)
                {
                    case 0:
                    case 4:
                    case 5:
                    case 7:
                    case 8:
                    case 9:
                            break;
                    default:
                        throw new Exception(string.Format("Pole '{0}' może przyjmować tylko wartości liczbowe o wartościach: 0, 4, 5, 7, 8, 9.", GetPropertyDescription(typeof(Budzet), "KosztyPosrednie")));
                }

                // Both public-aid properties come from the same cell, and an empty cell gives
                // false, so a null flag read from the XML is not carried through an import.
                ZaliczycDoPomocyPublicznej = objetePomocaPublicznaVal == "TAK";

                ObjetePomocaPubliczna = objetePomocaPublicznaVal == "TAK";
                // Only "TAK" sets this flag; "NIE" and an empty cell both give false.
                NieDotyczyKosztyPosrednie = nieDotyczyKosztyPosrednieVal != "NIE" && nieDotyczyKosztyPosrednieVal != string.Empty;
                LiczycProcentyKP = liczycProcentyKPVal == "TAK";
                KosztyPosrednie = kosztyPosrednieVal;
                // The methodology text is kept only when some cost row above the flat-rate section
                // is marked as public aid; otherwise it is cleared.
                MetodologiaWyliczenia = HasPomocPubliczna(csvStream) ? metodologiaWyliczenia : string.Empty;
            }


            /// <summary>
            /// Re-reads the KATEGORIE rows, skipping both header rows, and reports whether any row
            /// before the flat-rate section has TAK in the public-aid column, in any letter case. A
            /// row with fewer than four fields throws, and that message ends the import.
            /// </summary>
            private bool HasPomocPubliczna(string csvStream)
            {
                List<String> kategoriaRecords = CsvManager.GetCsvRecordsBySection(csvStream, CsvSection.KATEGORIE, 2);
                string[] fields = null;

                foreach (string csvRecord in kategoriaRecords)
                {
                    fields = csvRecord.Split(';');

                    string nazwaKategorii = fields[1];
                    // Scanning stops at the flat-rate indirect section, so public-aid marks on
                    // rows below it do not count.
                    if (nazwaKategorii == CsvSection.KOSZTY_POSREDNIE_RYCZALT) break;

                    // Column 3 holds the public-aid flag (Pomoc publiczna), column 2 the
                    // cross-financing flag; the result depends on that column order.
                    string pomocPublicznaVal = fields[3].ToUpper();
                    if (pomocPublicznaVal == "TAK") return true;

                }
                return false;
            }

            /// <summary>
            /// Edits the category records in place before they are parsed, and only for projects
            /// whose ProjektZKomponentemPonadnarodowym flag is N. It finds the "Współpraca
            /// ponadnarodowa" and "Zarządzanie projektem" rows by their second field, puts one
            /// zero-filled row right after the first, and removes the rows between that row and the
            /// second. Both must be found at index 1 or later. Example: with the rows at 10 and 14,
            /// row 11 is replaced, rows 12 and 13 are removed, and "Zarządzanie projektem" moves to
            /// 12.
            /// </summary>
            private void validationImportCSVCategory(List<string> csvRecords)
            {

                if (GWASession.CurrentXmlDoc.SelectNodes("//Wniosek/DaneProjektu/ProjektZKomponentemPonadnarodowym[@val='N']").Count > 0)
                {
                    // współpraca ponadnarodowa // "Współpraca ponadnarodowa"
                    var wspolpracaIndex = csvRecords.FindIndex(s => s.Split(';')[1].Equals(CsvSection.WSPOLPRACA_PONADNARODOWA_KOSZTY));

                    // Zarządzanie projektem // "Zarządzanie projektem"
                    var zarzadzanieIndex = csvRecords.FindIndex(s => s.Split(';')[1].Equals(CsvSection.ZARZADANIE_PROJEKTEM));

                    // jeśli są oba indeksy to można dodać
                    if (wspolpracaIndex > 0 && zarzadzanieIndex > 0)
                    {
                        // From here on the index points at the row after "Współpraca
                        // ponadnarodowa", where the zero row goes.
                        wspolpracaIndex  = wspolpracaIndex + 1;

                        // dodanie do istniejącej listy index
                        var sb = new StringBuilder();
                        // The zero row has empty Guid and name cells, NIE in all four flags and an
                        // empty unit. With an empty Guid, Kategoria(string) does no lookup against
                        // the XML for this row.
                        sb.Append(";"); // guid
                        sb.Append(";"); // nazwa kategorii
                        sb.Append("NIE;"); // crossfinancing
                        sb.Append("NIE;"); // Pomoc publiczna
                        sb.Append("NIE;"); // Stawka jednostkowa
                        sb.Append("NIE;"); // Zadania zlecone
                        sb.Append(";"); // JM

                        // The number of year groups comes from the row currently at the target
                        // position: the fields from index 7 up to but not including the final
                        // Razem, three per year. With two years that row has 14 fields, i takes 7
                        // and 10, and six zeros are written.
                        var replacedFields = csvRecords[wspolpracaIndex].Split(';');
                        int i = 7;
                        while (i < replacedFields.Length-1)
                        {
                            sb.Append("0;"); //liczba 0
                            sb.Append("0;"); //cena jednostkowa 0
                            sb.Append("0;"); //łącznie 0
                            i = i + 3;
                        }

                        // The final zero fills the Razem field, which Kategoria(string) reads from
                        // the last position.
                        sb.Append("0"); // razem csv

                        // When "Zarządzanie projektem" follows directly, the zero row is inserted
                        // before it; otherwise it replaces the row already there. After an insert,
                        // the check below finds nothing to remove, because the advanced index is
                        // already past zarzadzanieIndex.
                        if (wspolpracaIndex == zarzadzanieIndex)
                            csvRecords.Insert(wspolpracaIndex, sb.ToString());
                        else
                            csvRecords[wspolpracaIndex] = sb.ToString();
                        wspolpracaIndex = wspolpracaIndex + 1;

                        // Removes the rows strictly between the zero row and "Zarządzanie
                        // projektem". When that row lies above "Współpraca ponadnarodowa", nothing
                        // is removed.
                        if (wspolpracaIndex < zarzadzanieIndex && zarzadzanieIndex- wspolpracaIndex > 0) csvRecords.RemoveRange(wspolpracaIndex, zarzadzanieIndex - wspolpracaIndex);


                    }
                }
            }

            /// <summary>
            /// Metoda, ładująca dane dotyczące Lat z pliku CSV
            /// </summary>
            private void LoadLataFromCSV(string csvStream)
            {
               

                Lata = new List<string>();
                // Reads the year labels from every third field of the Guid header row, starting at
                // index 9 and stopping before the final Razem field. With 14 fields, indexes 9 and
                // 12 are taken. GetCsvRecordByFirstColumnValue returns an empty string, not null,
                // when the row is missing, so that case yields no years and the count check
                // throws.
                string csvLata = CsvManager.GetCsvRecordByFirstColumnValue(csvStream, "Guid");
                if (csvLata != null)
                {
                    string[] fields = csvLata.Split(';');
                    for (int i = 9; i < fields.Length - 1; i = i + 3)
                        Lata.Add(fields[i]);
                }

                // Sprawdzenie czy odczytano jakieś lata, jeżeli nie, przerwanie importu
                if (Lata.Count == 0)
                    throw new Exception("Zakres dat w pliku *.csv jest pusty.</br> Proszę wczytać poprawny plik *.csv.");


                // The file's years must equal the Rok labels of the third Kategoria node in both
                // count and order. Example: project years 2016, 2017 against file years 2016, 2018
                // pass the count test but fail at index 1. The message then lists "2016,2017." and
                // "2016,2018.".
                bool isLataConsistent = true;

                XmlNodeList kategorieNode = GWASession.CurrentXmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Kategoria");


                // sprawdzenie czy numer lat w csv pokrywa się z numerami w składni budzetu dla kategorii
                if (kategorieNode[2] != null && kategorieNode[2].SelectNodes("Rok").Count != Lata.Count)
                    isLataConsistent = false;
                else
                {
                    XmlNodeList yearElementListInCategory = kategorieNode[2].SelectNodes("Rok");
                    for (int i = 0; i < yearElementListInCategory.Count; i++)
                        if (Lata[i] != ((XmlElement)yearElementListInCategory[i]).GetAttribute("val"))
                        {
                            isLataConsistent = false;
                            break;
                        }
                }


                // obsługa informacji błędu
                if (!isLataConsistent)
                {
                    var message = new StringBuilder();
                    message.Append("Zakres dat w pliku nie zgadza się z zakresem dat w obecnym projekcie.</br>");
                    message.AppendLine("Zakres dat w obecnym projekcie obejmuje lata: ");

                    foreach (XmlNode node in kategorieNode[2].SelectNodes("Rok"))
                        message.Append(((XmlElement)node).GetAttribute("val")).Append(",");

                    // Removes the trailing comma left by the loop before the sentence is closed.
                    message.Remove(message.Length - 1, 1).Append(".</br>");

                    message.AppendLine("Zakres dat w pliku obejmuje lata: ");

                    foreach (string rok in Lata)
                        message.Append(rok).Append(",");

                    message.Remove(message.Length - 1, 1).Append(".</br>");
                    message.AppendLine("Proszę zmienić zakres dat w obecnym projekcie lub w pliku *.csv i spróbować ponownie.");

                    throw new Exception(message.ToString());
                }
            }

            /// <summary>
            /// Metoda, ładująca dane z pliku CSV do listy obiektów Kategoria
            /// </summary>
            private void LoadKategorieFromCSV(string csvStream)
            {
                
                // Both header rows under the KATEGORIE title are skipped. The records are then
                // corrected by validationImportCSVCategory, so the Kategoria constructor sees the
                // corrected list, not the file as written.
                List<string> kategorieRecords = CsvManager.GetCsvRecordsBySection(csvStream, CsvSection.KATEGORIE, 2);
                // Korekta listy Kategorii.
                // Jeżeli lista Współpraca ponadnarodowa (jeśli jest nieobecne)
                // jest pominięta w imporcie budżetu z CSV to należy wygenerować dla niej 
                // pustą linię
                validationImportCSVCategory(kategorieRecords);

                Kategorie = new List<Kategoria>();
                // Each row is parsed and validated by Kategoria(string). Its exceptions name the
                // row and stop the import.
                foreach (string csvRecord in kategorieRecords)
                    Kategorie.Add(new Kategoria(csvRecord));

                // Sprawdzenie ostatnio odczytanej kategorii - powinna wynosić "Wkład prywatny"
                if (Kategorie.Count > 0)
                {
                    // The last row must be "Wkład prywatny" because SetWkladPrywatnyXML copies its
                    // yearly totals into the XML node with that name. An empty section skips this
                    // check.
                    Kategoria kategoria = Kategorie[Kategorie.Count - 1];
                    if (kategoria.NazwaKategorii != "Wkład prywatny")
                        throw new Exception("Nie odnaleziono rekordu 'Wkład prywatny' w formularzu csv.");

                }
            }

            /// <summary>
            /// Metoda, ładująca dane z pliku CSV do listy obiektów Uzasadnienie.
            /// </summary>
            private void LoadUzasadnieniaFromCSV(string csvStream)
            {
                // One header row is skipped. The second field is checked before each row is
                // parsed: the first row's must start with "Uzasadnienie", and every later row's
                // must be exactly "Uzasadnienie:". At least two rows are required, which matches
                // SetUzasadnienia, where the first two records overwrite existing XML entries.
                List<string> uzasadnienieRecords = CsvManager.GetCsvRecordsBySection(csvStream, CsvSection.UZASADNIENIA, 1);
                Uzasadnienia = new List<Uzasadnienie>();

                for (int i = 0; i < uzasadnienieRecords.Count; i++)
                {
                    string[] fields = uzasadnienieRecords[i].Split(';');

                    if ( (i == 0 && fields[1].StartsWith("Uzasadnienie") == false) || 
                         (i > 0 && fields[1].Equals("Uzasadnienie:") == false))
                        throw new Exception(string.Format("Niepoprawna struktura danych podczas importu uzasadnień. Niepoprawna nazwa tytułu etykiety ({0}) dla tabeli uzasadnienie kosztów.", fields[1]));

                    Uzasadnienia.Add(new Uzasadnienie(uzasadnienieRecords[i]));
                }

                if (Uzasadnienia.Count < 2)
                    throw new Exception("W pliku powinny znajdować się co najmniej dwa pola odnośnie uzasadnień");

            }

            #endregion Odczyt pliku CSV

            #region Generator pliku XML z listy Kategorii

            /// <summary>
            /// Metoda przetwarza listę obiektów Budżet na oddzielny XML zapisany do Wniosku
            /// </summary>
            /// <param name="errorMessage">Komunikat błędu składni przetwarzanego obiektu.</param>
            /// <returns>W przypadku powodzenia zwraca True. W przypadku błędu zwraca False.</returns>
            public bool ToXML(out string errorMessage)
            {
                // Applies the imported data in a fixed order: settings, removal of the old type 2
                // and 6 rows, insertion of the new rows, the private contribution totals, then the
                // justifications. Removal comes first so that new rows are placed relative to the
                // nodes that remain. Any exception stops the sequence, and the edits already made
                // stay in the document.
                bool result = false;

                try
                {
                    // Główne pola: Pomoc publiczna etc
                    SetMainPropertiesXML();

                    // Zastąpienie zadań dla kosztów bezpośrednich i pośrednich
                    RemoveKategorieXML();
                    AddKategorieXML();

                    // Dodanie Wkładu prywatnego
                    SetWkladPrywatnyXML();

                    // Ustawienie uzasadnień kosztów
                    SetUzasadnienia();

                    errorMessage = string.Empty;
                    result = true;
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    result = false;
                }

                return result;
            }

            /// <summary>
            /// Ustawienie ustawień ogólnych w XML
            /// </summary>
            private void SetMainPropertiesXML()
            {
                // Each setting is written as T or N to the "val" attribute of a child with the
                // same name. After LoadMainPropertiesFromCSV all the nullable flags hold a value,
                // because each is assigned from a comparison.
                XmlNode budzetNode = GWASession.CurrentXmlDoc.DocumentElement.SelectSingleNode("//Wniosek/SzczegolowyBudzetProjektu");

                ((XmlElement)budzetNode.SelectSingleNode("ZaliczycDoPomocyPublicznej")).SetAttribute("val", ZaliczycDoPomocyPublicznej.Value ? "T" : "N");
                ((XmlElement)budzetNode.SelectSingleNode("ObjetePomocaPubliczna")).SetAttribute("val", ObjetePomocaPubliczna.Value ? "T" : "N");
                ((XmlElement)budzetNode.SelectSingleNode("LiczycProcentyKP")).SetAttribute("val", LiczycProcentyKP.Value ? "T" : "N");

                ((XmlElement)budzetNode.SelectSingleNode("MetodologiaWyliczenia")).SetAttribute("val", MetodologiaWyliczenia);

                // The version is parsed as in ToCSV. The NieDotyczyKosztyPosrednie element is
                // written only for 7.5, the only layout that exports that row.
                var wersjaWniosku = double.Parse(GWASession.CurrentXmlDoc.WersjaWnioskuVal.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
                if (wersjaWniosku == 7.5)
                    ((XmlElement)budzetNode.SelectSingleNode("NieDotyczyKosztyPosrednie")).SetAttribute("val", NieDotyczyKosztyPosrednie.Value ? "T" : "N");


                // The rate goes to the first Kategoria node that has a KosztyPosrednie child, the
                // same node LoadMainPropertiesFromXML reads.
                XmlNodeList kategorieNode = GWASession.CurrentXmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Kategoria");
                foreach (XmlNode node in kategorieNode)
                {
                    XmlElement kategoriaKPNode = node.SelectSingleNode("KosztyPosrednie") as XmlElement;
                    if (kategoriaKPNode != null)
                    {
                        kategoriaKPNode.SetAttribute("val", KosztyPosrednie);
                        break;
                    }
                }
            }

            /// <summary>
            /// Remove all positions from kategoria node
            /// </summary>
            private void RemoveKategorieXML()
            {
                // Deletes every Kategoria node after the first two whose csvType is 2 or 6,
                // leaving headings and other types in place for AddKategorieXML to insert around.
                XmlNode budzetNode = GWASession.CurrentXmlDoc.DocumentElement.SelectSingleNode("//Wniosek/SzczegolowyBudzetProjektu");
                XmlNodeList kategorieNode = GWASession.CurrentXmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Kategoria");

                int index = 0;
                foreach (XmlNode node in kategorieNode)
                {
                    // Pominięcie pierwszych dwóch kategorii będących nagłówkami
                    if (index > 1)
                    {
                        // The csvType text is parsed as an enum name or number. A node without it
                        // throws, and the settings already written stay in place.
                        CsvType kategoriaType = (CsvType)Enum.Parse(typeof(CsvType), CsvManager.GetAttributeAsString(node, string.Empty, "csvType"), true);
                        if (kategoriaType == CsvType.ZadanieDlaKosztowBezposrednich || kategoriaType == CsvType.ZadanieDlaKosztowPosrednich)
                            budzetNode.RemoveChild(node);
                    }

                    index = index + 1;
                }
            }

            /// <summary>
            /// Dodanie kategorii do XML na podstawie tablicy obiektów Budżet
            /// </summary>
            private void AddKategorieXML()
            {
                // Walks the imported rows with three pieces of state: the current group type, the
                // guid of the last row that had one, and a running order number. A row with a guid
                // only updates that guid. A guid-less row inside an open group gets the type, the
                // remembered guid and the number, and is inserted after the last XML node carrying
                // that guid. Example: guid row G followed by rows A and B puts A after G's node
                // and B after A.
                XmlNode budzetNode = GWASession.CurrentXmlDoc.DocumentElement.SelectSingleNode("//Wniosek/SzczegolowyBudzetProjektu");
                string guid = string.Empty;
                string currentGuid = string.Empty;
                int numerPorzadkowy = 1;
                CsvType currentNodeType = CsvType.Brak;

                foreach (Kategoria kategoria in Kategorie)
                {
                    // Group boundaries come from the row names. KOSZTY BEZPOŚREDNIE opens type 2,
                    // and the flat-rate title opens type 6 and is not processed further. KOSZTY
                    // POŚREDNIE and the cross-financing row close the group; KOSZTY POŚREDNIE also
                    // remembers its own guid and restarts numbering at 1.
                    switch (kategoria.NazwaKategorii)
                    {
                        case CsvSection.KOSZTY_BEZPOSREDNIE:
                            currentNodeType = CsvType.ZadanieDlaKosztowBezposrednich;
                            break;
                        case CsvSection.KOSZTY_POSREDNIE:
                            currentNodeType = CsvType.Brak;
                            guid = kategoria.Guid;
                            numerPorzadkowy = 1;
                            break;
                        case CsvSection.KOSZTY_POSREDNIE_RYCZALT:
                            currentNodeType = CsvType.ZadanieDlaKosztowPosrednich;
                            continue;
                        case CsvSection.CROSS_FINANCING:
                            currentNodeType = CsvType.Brak;
                            break;
                        default:
                            {
                                break;
                            }
                    }

                    // Rows seen while no group is open are ignored entirely: they are neither
                    // inserted nor used as a parent guid.
                    if (currentNodeType != CsvType.Brak)
                    {
                        currentGuid = kategoria.Guid;
                        if (!string.IsNullOrEmpty(currentGuid))
                            guid = currentGuid;
                        else if (!string.IsNullOrEmpty(guid))
                        {
                            // Nie dodawanie kategorii, jeżeli koszty pośrednie nie są przypisane do zadań i ryczałt jest wybrany
                            if (currentNodeType == CsvType.ZadanieDlaKosztowPosrednich && LiczycProcentyKP != null && LiczycProcentyKP.Value)
                                continue;

                            // These assignments change the Kategoria objects in the list itself,
                            // so after ToXML their Typ, Guid and NumerPorzadkowy differ from the
                            // parsed values.
                            kategoria.Typ = currentNodeType;
                            kategoria.Guid = guid;
                            kategoria.NumerPorzadkowy = numerPorzadkowy;

                            XmlNode newKategoriaNode = ConvertToXML(kategoria);

                            // Typy pierwszych kosztów bezpośrednich i pośrednich nie mogą być umieszczone po ostatnim koszcie szczegółowym. Muszą być umieszczone po ostatnim nagłówku kategorii.
                            XmlNode twinNode = FindLastKategoriaNodeByGuid(guid);
                            // A type 6 row whose guid has no XML node yet falls back to the last
                            // node named after the flat-rate section. If neither exists, the row
                            // is not inserted.
                            if (twinNode == null && currentNodeType == CsvType.ZadanieDlaKosztowPosrednich)
                                twinNode = FindLastKategoriaNodeByName(CsvSection.KOSZTY_POSREDNIE_RYCZALT);

                            if (twinNode != null)
                            {
                                // The number advances only when a row is inserted and is reset
                                // only at the KOSZTY POŚREDNIE row, so numbering continues across
                                // guid groups within a section.
                                budzetNode.InsertAfter(newKategoriaNode, twinNode);
                                numerPorzadkowy++;
                            }
                        }

                    }
                }
            }

            /// <summary>
            /// Ustawienie sum kategorii Wkład Prywatny na podstawie ostatniej odczytanej kategorii
            /// </summary>
            private void SetWkladPrywatnyXML()
            {
                // Copies the last row's yearly totals into the Suma of each Rok under the node
                // named "Wkład prywatny", pairing them by index. The last row therefore needs at
                // least as many totals as that node has Rok children. A missing node makes the
                // call throw.
                if (Kategorie.Count > 0)
                {
                    Kategoria wkladPrywatny = Kategorie[Kategorie.Count - 1];
                    XmlNode wkladPrywatnyNode = FindKategoriaNodeByName("Wkład prywatny");

                    XmlNodeList rokNode = wkladPrywatnyNode.SelectNodes("Rok");
                    for (int i = 0; i < rokNode.Count; i++)
                        ((XmlElement)rokNode[i].SelectSingleNode("Suma")).SetAttribute("val", wkladPrywatny.Lacznie[i].ToString());
                }
            }

            /// <summary>
            /// Ustawienie uzasadnień kosztów
            /// </summary>
            private void SetUzasadnienia()
            {  
                // Wczytanie informacji o uzasadnieniach.
                XmlNode uzasadnieniaKosztowNode = GWASession.CurrentXmlDoc.DocumentElement.SelectSingleNode("//Wniosek/SzczegolowyBudzetProjektu/Uzasadnieniekosztow");
                // Entry 0 is the heading. Entries past index 2 are removed before the imported
                // records are applied.
                XmlNodeList uzasadnienieNodes = GWASession.CurrentXmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Uzasadnieniekosztow/Uzasadnienie");

                // Usunięcie dodatkowych uzasadnień
                for (int i = 0; i < uzasadnienieNodes.Count; i++)
                    if (i > 2)
                        uzasadnieniaKosztowNode.RemoveChild(uzasadnienieNodes[i]);

                // Records 0 and 1 overwrite the entries at positions 1 and 2; later records are
                // appended as new nodes after them. Example: four records against five existing
                // entries remove positions 3 and 4, overwrite 1 and 2, and append two new entries.
                for (int i = 0; i < Uzasadnienia.Count; i++)
                {
                    if (i > 1)
                    {
                        XmlNode uzasadnienieToAdd = ConvertToXML(Uzasadnienia[i]);
                        uzasadnieniaKosztowNode.AppendChild(uzasadnienieToAdd);
                    }
                    else
                    {
                        // Nadpisywanie pól Uzasadnienia.
                        ((XmlElement)uzasadnienieNodes[i+1].SelectSingleNode("Lp")).SetAttribute("val", Uzasadnienia[i].Lp.ToString());
                        ((XmlElement)uzasadnienieNodes[i + 1].SelectSingleNode("Tresc")).SetAttribute("val", Uzasadnienia[i].Tresc);
                        ((XmlElement)uzasadnienieNodes[i + 1].SelectSingleNode("Tresc")).SetAttribute("desc", Uzasadnienia[i].Description);
                    }

                }
            }

            /// <summary>
            /// Convert Kategoria to node XML
            /// </summary>
            /// <param name="kategoria">Kategoria budżetu</param>
            /// <returns>Węzeł XML</returns>
            private XmlNode ConvertToXML(Kategoria kategoria)
            {
                // Tworzenie nowego rodzica o nazwie "Kategoria"            
                XmlElement kategoriaNode = GWASession.CurrentXmlDoc.CreateElement("Kategoria");
                // Builds a new Kategoria element in the session document without attaching it; the
                // caller inserts it. The csvType attribute holds the enum's numeric value, which
                // the XML constructor and RemoveKategorieXML parse back, so the enum numbers must
                // stay stable.
                kategoriaNode.SetAttribute("add", "1");
                kategoriaNode.SetAttribute("break", "1");

                kategoriaNode.SetAttribute("csvType", ((int)kategoria.Typ).ToString());
                kategoriaNode.SetAttribute("guid", kategoria.Guid);
                kategoriaNode.SetAttribute("num", kategoria.NumerPorzadkowy.ToString());
                // The v attribute is 0 for type 2 and 1 for type 6, and is not written for other
                // types.
                if (kategoria.Typ == CsvType.ZadanieDlaKosztowBezposrednich)
                    kategoriaNode.SetAttribute("v", "0");
                else if (kategoria.Typ == CsvType.ZadanieDlaKosztowPosrednich)
                    kategoriaNode.SetAttribute("v", "1");

                // Tworzenie nowego Elementu ("Kategoria", np. "Wynagrodzenia personelu projektu")
                XmlElement nazwaKategorii = GWASession.CurrentXmlDoc.CreateElement("Kategoria");
                nazwaKategorii.SetAttribute("val", kategoria.NazwaKategorii);
                nazwaKategorii.SetAttribute("edit", "1");
                nazwaKategorii.SetAttribute("break", "1");
                kategoriaNode.AppendChild(nazwaKategorii);


                XmlElement crossFinancing = GWASession.CurrentXmlDoc.CreateElement("CrossFinancing");
                // The four flags are read with .Value; rows parsed by Kategoria(string) always
                // have them set.
                crossFinancing.SetAttribute("val", kategoria.CrossFinancing.Value ? "T" : "N");
                crossFinancing.SetAttribute("edit", "1");
                crossFinancing.SetAttribute("break", "1");
                kategoriaNode.AppendChild(crossFinancing);


                XmlElement pomocPubliczna = GWASession.CurrentXmlDoc.CreateElement("PomocPubliczna");
                pomocPubliczna.SetAttribute("val", kategoria.PomocPubliczna.Value ? "T" : "N");
                pomocPubliczna.SetAttribute("edit", "1");
                pomocPubliczna.SetAttribute("break", "1");
                kategoriaNode.AppendChild(pomocPubliczna);


                XmlElement stawkaJednostkowa = GWASession.CurrentXmlDoc.CreateElement("StawkaJednostkowa");
                stawkaJednostkowa.SetAttribute("val", kategoria.StawkaJednostkowa.Value ? "T" : "N");
                stawkaJednostkowa.SetAttribute("edit", "1");
                stawkaJednostkowa.SetAttribute("break", "1");
                kategoriaNode.AppendChild(stawkaJednostkowa);


                XmlElement zadaniaZlecone = GWASession.CurrentXmlDoc.CreateElement("ZadaniaZlecone");
                zadaniaZlecone.SetAttribute("val", kategoria.ZadaniaZlecone.Value ? "T" : "N");
                zadaniaZlecone.SetAttribute("edit", "1");
                zadaniaZlecone.SetAttribute("break", "1");
                kategoriaNode.AppendChild(zadaniaZlecone);


                XmlElement jednostkaMiary = GWASession.CurrentXmlDoc.CreateElement("JednostkaMiary");
                jednostkaMiary.SetAttribute("val", kategoria.JednostkaMiary);
                jednostkaMiary.SetAttribute("edit", "1");
                jednostkaMiary.SetAttribute("break", "1");
                kategoriaNode.AppendChild(jednostkaMiary);

                // Tworzenie nowego Elementu (Razem)
                XmlElement razem = GWASession.CurrentXmlDoc.CreateElement("Razem");
                // Numbers use the "F" format, and a comma is turned into a dot, so the XML uses
                // dot decimals whatever the culture. With two default digits, 1234.5 becomes
                // "1234.50".
                razem.SetAttribute("val", kategoria.Razem.ToString("F").Replace(",", "."));
                razem.SetAttribute("edit", "1");
                razem.SetAttribute("break", "1");
                kategoriaNode.AppendChild(razem);

                // One Rok element is written for each entry in Lata, reading the yearly lists by
                // the same index, so each list needs at least Lata.Count entries.
                for (int i = 0; i < Lata.Count; i++)
                {
                    // Tworzenie nowego Elementu (nr Roku)
                    XmlElement rok = GWASession.CurrentXmlDoc.CreateElement("Rok");
                    rok.SetAttribute("break", "1");

                    // Tworzenie nowego Elementu (Liczba)
                    XmlElement ilosc = GWASession.CurrentXmlDoc.CreateElement("Ilosc");
                    ilosc.SetAttribute("val", kategoria.Liczba[i].ToString("F").Replace(",", "."));
                    ilosc.SetAttribute("edit", "1");
                    ilosc.SetAttribute("break", "1");
                    rok.AppendChild(ilosc);

                    // Tworzenie nowego Elementu (Cena jednostkowa)
                    XmlElement cenaJednostkowa = GWASession.CurrentXmlDoc.CreateElement("CenaJednostkowa");
                    cenaJednostkowa.SetAttribute("val", kategoria.CenaJednostkowa[i].ToString("F").Replace(",", "."));
                    cenaJednostkowa.SetAttribute("edit", "1");
                    cenaJednostkowa.SetAttribute("break", "1");
                    rok.AppendChild(cenaJednostkowa);

                    // Tworzenie nowego Elementu (Lacznie)
                    XmlElement lacznie = GWASession.CurrentXmlDoc.CreateElement("Lacznie");
                    lacznie.SetAttribute("val", kategoria.Lacznie[i].ToString("F").Replace(",", "."));
                    lacznie.SetAttribute("edit", "1");
                    lacznie.SetAttribute("break", "1");
                    rok.AppendChild(lacznie);

                    kategoriaNode.AppendChild(rok);
                }

                return kategoriaNode;
            }

            /// <summary>
            /// Convert Uzasadnienie to XML node.
            /// </summary>
            /// <param name="uzasadnienie">Uzasadnienie budżetu</param>
            /// <returns>Węzeł XML</returns>
            private XmlNode ConvertToXML(Uzasadnienie uzasadnienie)
            {
                // Tworzenie nowego rodzica o nazwie "Uzasadnienie"            
                XmlElement uzasadnienieNode = GWASession.CurrentXmlDoc.CreateElement("Uzasadnienie");
                // Creates a detached Uzasadnienie element with Lp and Tresc children. The
                // description goes into Tresc's desc attribute, the same place SetUzasadnienia
                // writes it when overwriting existing entries.
                uzasadnienieNode.SetAttribute("add", "1");
                uzasadnienieNode.SetAttribute("break", "1");

                XmlElement lp = GWASession.CurrentXmlDoc.CreateElement("Lp");
                lp.SetAttribute("break", "1");
                lp.SetAttribute("val", uzasadnienie.Lp.ToString());
                uzasadnienieNode.AppendChild(lp);

                XmlElement tresc = GWASession.CurrentXmlDoc.CreateElement("Tresc");
                tresc.SetAttribute("break", "1");
                tresc.SetAttribute("val", uzasadnienie.Tresc);
                tresc.SetAttribute("desc", uzasadnienie.Description);
                uzasadnienieNode.AppendChild(tresc);

                return uzasadnienieNode;
            }

            /// <summary>
            /// Wyszukanie w XmlDoc ostatniego elementu "Kategoria" posiadającego określony Guid
            /// </summary>
            /// <param name="guid">Identyfikator Guid kategorii</param>
            /// <returns>Node "Kategoria" albo null</returns>
            public XmlNode FindLastKategoriaNodeByGuid(string guid)
            {
                // Returns the last Kategoria node whose guid attribute matches. A row inserted
                // after its parent therefore becomes the anchor for the next row with the same
                // guid, which keeps file order.
                XmlNodeList kategorie = GWASession.CurrentXmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Kategoria");
                List<XmlNode> foundCategories = new List<XmlNode>();
                foreach (XmlNode kategoria in kategorie)
                    if (((XmlElement)kategoria).GetAttribute("guid") == guid)
                        foundCategories.Add(kategoria);

                if (foundCategories.Count > 0)
                    return foundCategories[foundCategories.Count - 1];

                return null;
            }

            /// <summary>
            /// Wyszukanie w XmlDoc ostatniego elementu "Kategoria" posiadającego określoną nazwę
            /// </summary>
            /// <param name="name">Nazwa kategorii</param>
            /// <returns>Node "Kategoria" albo null</returns>
            public XmlNode FindLastKategoriaNodeByName(string name)
            {
                // Compares the val of each node's Kategoria child and returns the last match. It
                // is the fallback anchor for rows under the flat-rate section.
                XmlNodeList kategorie = GWASession.CurrentXmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Kategoria");
                List<XmlNode> foundCategories = new List<XmlNode>();

                XmlNode nazwaNode;
                foreach (XmlNode kategoria in kategorie)
                {
                    nazwaNode = kategoria.SelectSingleNode("Kategoria");
                    if (nazwaNode != null && ((XmlElement)nazwaNode).GetAttribute("val") == name)
                        foundCategories.Add(kategoria);
                }

                if (foundCategories.Count > 0)
                    return foundCategories[foundCategories.Count - 1];

                return null;
            }

            /// <summary>
            /// Wyszukanie w XmlDoc jedynego elementu "Kategoria" posiadającego określoną nazwę
            /// </summary>
            /// <param name="name">Nazwa kategorii</param>
            /// <returns>Node "Kategoria" albo null</returns>
            public XmlNode FindKategoriaNodeByName(string name)
            {
                // Returns the first node whose name child matches exactly; this is how "Wkład
                // prywatny" is located.
                XmlNodeList kategorie = GWASession.CurrentXmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Kategoria");
                XmlNode foundCategory = null;

                XmlNode nazwaNode;
                foreach (XmlNode kategoria in kategorie)
                {
                    nazwaNode = kategoria.SelectSingleNode("Kategoria");
                    if (nazwaNode != null && ((XmlElement)nazwaNode).GetAttribute("val") == name)
                    {
                        foundCategory = kategoria;
                        break;
                    }
                }

                return foundCategory;
            }
            #endregion
        }      

        /// <summary>
        /// Klasa przechowuje informacje o zapisie zawartym w tabeli KATEGORIE
        /// </summary>
        public class Kategoria
        {
            /// <summary>
            /// Typ
            /// </summary>
            [Csv(Description = "Typ")]
            public CsvType Typ
            {
                // From XML this comes from the csvType attribute. Kategoria(string) leaves it at
                // Brak until AddKategorieXML assigns 2 or 6 to the rows it inserts.
                get;
                set;
            }

            /// <summary>
            /// Guid
            /// </summary>
            [Csv(Description = "Guid")]
            public string Guid
            {
                // Empty for file rows that are to be attached below another row. AddKategorieXML
                // fills it with the guid remembered from above before insertion.
                get;
                set;
            }

            /// <summary>
            /// Numer porządkowy kosztu podczas dodawania nowych zadań.
            /// Nie jest importowany ani eksportowany.
            /// </summary>
            [Csv(Description = "Numer porządkowy")]
            public int NumerPorzadkowy
            {
                get;
                set;
            }    

            /// <summary>
            /// Nazwa Kategorii
            /// </summary>
            [Csv(Description = "Kategoria")]
            public string NazwaKategorii
            {
                get;
                set;
            }

            /// <summary>
            /// CrossFinancing - TAK / NIE
            /// </summary>
            [Csv(Description = "Cross-financing (TAK/NIE)")]
            public bool? CrossFinancing
            {
                get;
                set;
            }

            /// <summary>
            /// Pomoc publiczna - TAK / NIE
            /// </summary>
            [Csv(Description = "Pomoc publiczna i pomoc de minimis (T/N)")]
            public bool? PomocPubliczna
            {
                get;
                set;
            }

            /// <summary>
            /// Stawka jednostkowa - TAK / NIE
            /// </summary>
            [Csv(Description = "Stawka jednostkowa (TAK/NIE)")]
            public bool? StawkaJednostkowa
            {
                get;
                set;
            }

            /// <summary>
            /// Zadania zlecone - TAK / NIE
            /// </summary>
            [Csv(Description = "Zadania zlecone (TAK/NIE)")]
            public bool? ZadaniaZlecone
            {
                get;
                set;
            }

            /// <summary>
            /// Jednostka miary
            /// </summary>
            [Csv(Description = "j.m.")]
            public string JednostkaMiary
            {
                get;
                set;
            }

            /// <summary>
            /// Suma pól Lacznie ze wszystkich Lat
            /// </summary>
            [Csv(Description = "Razem")]
            public double Razem
            {
                // Taken as written from the last CSV field or from the Razem element; it is not
                // recomputed from Lacznie.
                get;
                set;
            }            

            #region Wartości zawarte w polach Lat amortyzacji

            /// <summary>
            /// Lista Liczb
            /// </summary>
            [Csv(Description = "Liczba")]
            public List<double> Liczba
            {
                // Liczba, CenaJednostkowa and Lacznie each hold one value per year, index-aligned
                // with Budzet.Lata. From XML they come from the Ilosc, CenaJednostkowa and Lacznie
                // or Suma children of each Rok.
                get;
                set;
            }

            /// <summary>
            /// Lista Cen Jednostkowych
            /// </summary>
            [Csv(Description = "Cena jednost.")]
            public List<double> CenaJednostkowa
            {
                get;
                set;
            }

            /// <summary>
            /// Lista wartości Lacznie
            /// </summary>
            [Csv(Description = "Łącznie")]
            public List<double> Lacznie
            {
                get;
                set;
            }

            #endregion

            /// <summary>
            /// Konstruktor
            /// </summary>
            public Kategoria() { }

            /// <summary>
            /// Konstruktor z parametrem XmlKategoria
            /// </summary>
            /// <param name="xmlKategoria">Węzeł XML Kategoria</param>
            public Kategoria(XmlNode xmlKategoria)
            {
                // Enum.Parse accepts a name or a number and ignores case. A number outside the
                // enum, such as "10", parses without error and IsDefined then maps it to Brak,
                // while an empty or unknown name throws.
                CsvType currentCsvType = (CsvType)Enum.Parse(typeof(CsvType), CsvManager.GetAttributeAsString(xmlKategoria, string.Empty, "csvType"), true);
                Typ = Enum.IsDefined(typeof(CsvType), currentCsvType) ? currentCsvType : CsvType.Brak;

                Guid = CsvManager.GetAttributeAsString(xmlKategoria, string.Empty, "guid");
                NazwaKategorii = CsvManager.GetAttributeAsString(xmlKategoria, "Kategoria");
                CrossFinancing = CsvManager.GetAttributeAsBoolean(xmlKategoria, "CrossFinancing");
                PomocPubliczna = CsvManager.GetAttributeAsBoolean(xmlKategoria, "PomocPubliczna");
                StawkaJednostkowa = CsvManager.GetAttributeAsBoolean(xmlKategoria, "StawkaJednostkowa");
                ZadaniaZlecone = CsvManager.GetAttributeAsBoolean(xmlKategoria, "ZadaniaZlecone");
                JednostkaMiary = CsvManager.GetAttributeAsString(xmlKategoria, "JednostkaMiary");
                Razem = CsvManager.GetAttributeAsDouble(xmlKategoria, "Razem");

                Liczba = new List<double>();
                CenaJednostkowa = new List<double>();
                Lacznie = new List<double>();

                foreach(XmlNode rok in xmlKategoria.SelectNodes("Rok"))
                {
                    Liczba.Add(CsvManager.GetAttributeAsDouble(rok, "Ilosc"));
                    CenaJednostkowa.Add(CsvManager.GetAttributeAsDouble(rok, "CenaJednostkowa"));
                    // Heading type 4 and rows typed 2 or 6 take their yearly total from Lacznie.
                    // Every other type takes it from Suma, which is also where SetWkladPrywatnyXML
                    // writes.
                    if (Typ == CsvType.NaglowekPodrzedny || Typ == CsvType.ZadanieDlaKosztowBezposrednich || Typ == CsvType.ZadanieDlaKosztowPosrednich)
                        Lacznie.Add(CsvManager.GetAttributeAsDouble(rok, "Lacznie"));
                    else
                        Lacznie.Add(CsvManager.GetAttributeAsDouble(rok, "Suma"));
                    
                }
            }
            /// <summary>
            /// Konstruktor z parametrem csvKategoria
            /// </summary>
            /// <param name="csvKategoria">Rekord odczytany z pliku</param>
            public Kategoria(string csvKategoria)
            {
                string[] csvFieldsArray = null;

                try
                {                    
                    // Fields follow the export layout: 0 Guid, 1 name, 2 to 5 flags, 6 unit, three
                    // per year from 7, and Razem last. A guid containing "E+" or "e+" is rebuilt
                    // as its first character followed by a fixed run of zeros, so "3E+31" becomes
                    // "3" plus zeros.
                    csvFieldsArray = csvKategoria.Split(';');
                    if(csvFieldsArray[0].Contains("E+")|| csvFieldsArray[0].Contains("e+"))
                      Guid=(csvFieldsArray[0]).Substring(0, 1) + "0000000000000000000000000000000";
                    else
                      Guid = csvFieldsArray[0];

                    // Names longer than 150 characters are rejected; the message shows the first
                    // 150 characters followed by an ellipsis.
                    if (csvFieldsArray[1].Length > 150)
                        throw new Exception(string.Format("Nazwa kategorii '{0}' nie może być dłuższa niż 150 znaków.", csvFieldsArray[1].Substring(0, 150) + "..."));
                    
                    NazwaKategorii = csvFieldsArray[1];

                    // A row with a guid must match the current project. The fixed marker is looked
                    // up by the KOSZTY POŚREDNIE (4.1.2) name, and any other guid by the first
                    // node with that guid attribute. The name child of the found node must equal
                    // this row's name exactly. Rows without a guid are not checked.
                    if (!string.IsNullOrEmpty(Guid))
                    {
                        // Zanim zaczniemy pobierać kolejne typy [guid] musimy sprawdzić czy nazwa kategorii znajduje się na liście
                        // pod warunkiem że mamy wybrane guid
                        XmlNode validationNodeGuid = null;

                        // Zadanie wyszukiwane jest po guid, a dla kosztów pośrednich po nazwie
                        if (Guid != "30000000000000000000000000000000")
                            validationNodeGuid = GetXmlKategoriaByGuid(Guid);
                        else
                            validationNodeGuid = GetXmlKategoriaByName(CsvSection.KOSZTY_POSREDNIE);

                        if (validationNodeGuid == null)
                            throw new Exception(string.Format("Lista zadań w pliku nie zgadza się z listą zadań w obecnym projekcie.</br>\r\n                                W projekcie brakuje zadania {0} o numerze Guid={1}.", NazwaKategorii, Guid));

                        XmlElement validationNode = validationNodeGuid.SelectSingleNode("Kategoria") as XmlElement;
                        if (validationNode != null && validationNode.GetAttribute("val")!= NazwaKategorii)
                            throw new Exception(string.Format("Lista zadań w pliku nie zgadza się z listą zadań w obecnym projekcie.</br>\r\n                                    Błędna nazwa zadania '{0}' o numerze Guid='{1}'.", NazwaKategorii, Guid));
                    }

                    // Poprawienie danych pochodzących w CSV
                    string crossFinancingVal = csvFieldsArray[2].ToUpper();
                    string pomocPublicznaVal = csvFieldsArray[3].ToUpper();
                    string stawkaJednostkowaVal = csvFieldsArray[4].ToUpper();
                    string zadaniaZleconeVal = csvFieldsArray[5].ToUpper();

                    if (crossFinancingVal != "TAK" && crossFinancingVal != "NIE" && crossFinancingVal != string.Empty)
                        throw new Exception(string.Format("W linii {0} pole '{1}' może przyjmować tylko wartości 'TAK', 'NIE' lub może być puste.", NazwaKategorii, CsvManager.GetPropertyDescription(typeof(Kategoria), "CrossFinancing")));

                    if (pomocPublicznaVal != "TAK" && pomocPublicznaVal != "NIE" && pomocPublicznaVal != string.Empty)
                        throw new Exception(string.Format("W linii {0} pole '{1}' może przyjmować tylko wartości 'TAK', 'NIE' lub może być puste.", NazwaKategorii, CsvManager.GetPropertyDescription(typeof(Kategoria), "PomocPubliczna")));

                    if (stawkaJednostkowaVal != "TAK" && stawkaJednostkowaVal != "NIE" && stawkaJednostkowaVal != string.Empty)
                        throw new Exception(string.Format("W linii {0} pole '{1}' może przyjmować tylko wartości 'TAK', 'NIE' lub może być puste.", NazwaKategorii, CsvManager.GetPropertyDescription(typeof(Kategoria), "StawkaJednostkowa")));

                    if (zadaniaZleconeVal != "TAK" && zadaniaZleconeVal != "NIE" && zadaniaZleconeVal != string.Empty)
                        throw new Exception(string.Format("W linii {0} pole '{1}' może przyjmować tylko wartości 'TAK', 'NIE' lub może być puste.", NazwaKategorii, CsvManager.GetPropertyDescription(typeof(Kategoria), "ZadaniaZlecone")));

                    // Only TAK gives true; NIE and an empty cell both give false, so these four
                    // flags are never null after parsing.
                    CrossFinancing = crossFinancingVal == "TAK";
                    PomocPubliczna = pomocPublicznaVal == "TAK";
                    StawkaJednostkowa = stawkaJednostkowaVal == "TAK";
                    ZadaniaZlecone = zadaniaZleconeVal == "TAK";

                    // The unit is cut to 150 characters without an error, whereas an over-long
                    // name is rejected.
                    if (csvFieldsArray[6].Length > 150)
                        JednostkaMiary = csvFieldsArray[6].Substring(0, 150);
                    else
                        JednostkaMiary = csvFieldsArray[6];

                    double val = 0;
                    // The pattern accepts non-negative numbers with at most two decimals in dot
                    // notation. Each parsed value is formatted with "F" and its comma turned into
                    // a dot before matching. So "-5" becomes "-5.00" and fails, while "0" becomes
                    // "0.00" and passes.
                    const string pattern = @"^[+]?([1-9]{1}[0-9]{0,}(\.[0-9]{0,2})?|0(\.[0-9]{0,2})?|\.[0-9]{1,2})$";
                    const string errorMessage = "W linii {0} pole '{1}' może przyjmować tylko dodatnie wartości liczbowe z dwoma miejscami po przecinku.";
                    // Razem is parsed with the current culture. An unparsable or empty value
                    // becomes 0 instead of an error, which is looser than the yearly fields below.
                    Razem = double.TryParse(csvFieldsArray[csvFieldsArray.Length - 1].Trim(), out val) ? val : 0;
                    if (!Regex.IsMatch(Razem.ToString("F").Replace(",", "."), pattern))
                        throw new Exception(string.Format(errorMessage, NazwaKategorii, CsvManager.GetPropertyDescription(typeof(Kategoria), "Razem")));

                    Liczba = new List<double>();
                    CenaJednostkowa = new List<double>();
                    Lacznie = new List<double>();

                    // Each year reads the three fields at i, i+1 and i+2, and the loop stops
                    // before the final Razem field. With two years the row has 14 fields and i
                    // takes 7 and 10. A parsed value must pass the pattern; an unparsable one is
                    // an error unless the cell is empty, which stores 0.
                    for (int i = 7; i < csvFieldsArray.Length - 1; i = i + 3)
                    {
                        if (double.TryParse(csvFieldsArray[i].Trim(), out val))
                        {
                            if (!Regex.IsMatch(val.ToString("F").Replace(",", "."), pattern))
                                throw new Exception(string.Format(errorMessage, NazwaKategorii, CsvManager.GetPropertyDescription(typeof(Kategoria), "Liczba")));
                            Liczba.Add(val);
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(csvFieldsArray[i]))
                                throw new Exception(string.Format("Pole '{0}' może przyjmować tylko wartości liczbowe.", CsvManager.GetPropertyDescription(typeof(Kategoria), "Liczba")));
                            Liczba.Add(0);
                        }

                        if (double.TryParse(csvFieldsArray[i + 1].Trim(), out val))
                        {
                            if (!Regex.IsMatch(val.ToString("F").Replace(",", "."), pattern))
                                throw new Exception(string.Format(errorMessage, NazwaKategorii, CsvManager.GetPropertyDescription(typeof(Kategoria), "CenaJednostkowa")));
                            CenaJednostkowa.Add(val);
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(csvFieldsArray[i + 1]))
                                throw new Exception(string.Format("Pole '{0}' może przyjmować tylko wartości liczbowe.", CsvManager.GetPropertyDescription(typeof(Kategoria), "CenaJednostkowa")));
                            CenaJednostkowa.Add(0);
                        }

                        if (double.TryParse(csvFieldsArray[i + 2].Trim(), out val))
                        {
                            if (!Regex.IsMatch(val.ToString("F").Replace(",", "."), pattern))
                                throw new Exception(string.Format(errorMessage, NazwaKategorii, CsvManager.GetPropertyDescription(typeof(Kategoria), "Lacznie")));
                            Lacznie.Add(val);
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(csvFieldsArray[i + 2]))
                                throw new Exception(string.Format("Pole '{0}' może przyjmować tylko wartości liczbowe.", CsvManager.GetPropertyDescription(typeof(Kategoria), "Lacznie")));
                            Lacznie.Add(0);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Every error raised above, including the specific messages, is wrapped again
                    // with the row name when it is known. The final text therefore names the row
                    // even for index errors from a short row.
                    if (string.IsNullOrEmpty(NazwaKategorii))
                        throw new Exception(string.Format("Niepoprawna struktura danych. {0}", e.Message));
                    else
                        throw new Exception(string.Format("W linii '{0}' niepoprawna struktura danych. {1}", NazwaKategorii, e.Message));
                }
            }

            #region XML parsing

            /// <summary>
            /// Wyszukanie w XmlDoc pierwszego elementu "Kategoria" posiadającego określony Guid
            /// </summary>
            /// <param name="guid">Identyfikator Guid kategorii</param>
            /// <returns>Node "Kategoria" albo null</returns>
            private XmlNode GetXmlKategoriaByGuid(string guid)
            {
                // Returns the first node with this guid, whereas
                // Budzet.FindLastKategoriaNodeByGuid returns the last. Validation only needs to
                // know that one exists.
                XmlNode result = null;
                XmlNodeList kategorie = GWASession.CurrentXmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Kategoria");

                foreach (XmlNode kategoria in kategorie)
                {
                    if (((XmlElement)kategoria).GetAttribute("guid") == guid)
                    {
                        result = kategoria;
                        break;
                    }
                }

                return result;
            }

            /// <summary>
            /// Wyszukanie w XmlDoc pierwszego elementu "Kategoria" posiadającego określoną nazwę
            /// </summary>
            /// <param name="name">Nazwa kategorii</param>
            /// <returns>Node "Kategoria" albo null</returns>
            private XmlNode GetXmlKategoriaByName(string name)        
            {
                // Returns the first node whose Kategoria child has exactly this val. It is used to
                // resolve the fixed marker guid.
                XmlNode result = null;
                XmlNodeList kategorie = GWASession.CurrentXmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Kategoria");
                
                XmlElement nazwaNode;
                foreach (XmlNode kategoria in kategorie)
                {
                    nazwaNode = (XmlElement)kategoria.SelectSingleNode("Kategoria");
                    
                    if (nazwaNode!=null && nazwaNode.GetAttribute("val") == name)
                    {
                        result = kategoria;
                        break;
                    }
                }
                return result;
            }
            #endregion XML
        }

        /// <summary>
        /// Klasa przechowuje informacje o zapisie zawartym w tabeli UZASADNIENIA.
        /// </summary>
        public class Uzasadnienie
        {
            /// <summary>
            /// Typ
            /// </summary>
            [Csv(Description = "Typ")]
            public CsvType Typ
            {
                // Set only by the XML constructor; neither the CSV export nor ConvertToXML reads
                // it.
                get;
                set;
            }

            /// <summary>
            /// Lp pola uzasadniającego powstanie kosztu
            /// </summary>
            [Csv(Description = "L.p.")]
            public int Lp
            {
                // Written as the first CSV field, and it must parse as an integer on import.
                get;
                set;
            }

            /// <summary>
            /// Pole etykiety uzasadnienia
            /// </summary>
            [Csv(Description = "Uzasadnienie kosztów: (obowiązkowe jedynie dla cross-financing’u i kosztów rozliczanych ryczałtem)")]
            public string Description
            {
                // The label text, kept in the desc attribute of the Tresc element and required on
                // import to start with "Uzasadnienie".
                get;
                set;
            }

            /// <summary>
            /// Pole uzasadnienia
            /// </summary>
            [Csv(Description = "Treść uzasadnienia")]
            public string Tresc
            {
                get;
                set;
            }

            /// <summary>
            /// Konstruktor.
            /// </summary>
            public Uzasadnienie() { }

            /// <summary>
            /// Konwertuje węzeł XMl jako obiekt klasy Uzasadnienie.
            /// </summary>
            /// <param name="xmlUzasadnienie">Węzeł XML "Uzasadnienie"</param>
            public Uzasadnienie(XmlNode xmlUzasadnienie)
            {
                // Lp is read from the val of the Lp child and becomes 0 when it is missing or not
                // numeric. Tresc and Description come from the val and desc attributes of the same
                // Tresc child.
                Typ = CsvType.Uzasadnienie;
                Lp = CsvManager.GetAttributeAsInteger(xmlUzasadnienie, "Lp");

                Tresc = CsvManager.GetAttributeAsString(xmlUzasadnienie, "Tresc");
                Description = CsvManager.GetAttributeAsString(xmlUzasadnienie, "Tresc", "desc");
            }

            /// <summary>
            /// Konstruktor z parametrem csvUzasadnienie
            /// </summary>
            /// <param name="csvUzasadnienie">Rekord odczytany z pliku</param>
            public Uzasadnienie(string csvUzasadnienie)
            {
                try
                {
                    // Splitting into at most three parts keeps semicolons inside the justification
                    // text, and TrimEnd removes separators padded after it. A row with fewer than
                    // three fields, or with a non-integer Lp, throws and is reported with the
                    // justification-import prefix.
                    string[] csvFieldsArray = csvUzasadnienie.Split(new[] { ';' }, 3);

                    Lp = int.Parse(csvFieldsArray[0]);
                    Description = csvFieldsArray[1];
                    Tresc = csvFieldsArray[2].TrimEnd(';');
                }
                catch (Exception e)
                {
                    throw new Exception(string.Format("Niepoprawna struktura danych podczas importu uzasadnień. {0}", e.Message));
                }
            }
        }
        #endregion
    }
}
