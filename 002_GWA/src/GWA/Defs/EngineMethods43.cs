/*
 * Recalculates, checks and reshapes a grant application stored as XML, overriding hooks inherited
 * from EngineMethods32. PrzeliczWniosek drives recalculation: przeliczanieSzczegolowyBudzet fills
 * line, task and aggregate totals in SzczegolowyBudzetProjektu and ends by calling
 * SynchroWithDetailedBudget, which copies those figures into the summary rows of BudzetProjektu.
 * przeliczeniaBudzetu then derives the 4.4 amount and the cost per participant from those copied
 * rows. LoadXml compares the stored checksum with ComputeCheckSum to choose which load message to
 * log, or whether to reject the file. Numbers are stored as dot-decimal strings but are swapped to
 * commas before double.TryParse, so parsing relies on a current culture with a comma decimal
 * separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using GWA.Engine;
using System.Web;

namespace GWA.Defs
{
    /// <summary>
    /// The two private fields below steer LoadXml (whether a checksum mismatch is tolerated) and
    /// UsunZadanie (how many added budget categories must remain).
    /// </summary>
    public class EngineMethods43 : EngineMethods32
    {
        /// <summary>
        /// Extends the base XSLT argument list with the character limit for part 3, computed from
        /// the session document at call time, so the stylesheet sees the limit for the project's
        /// current flags and measure.
        /// </summary>
        public override XsltArgumentList GetDefaultArgumentList()
        {
            XsltArgumentList list = base.GetDefaultArgumentList();
            // Parameter name with an empty namespace URI; the int limit is passed to the
            // stylesheet as a string.
            list.AddParam("IloscZnakowCzesc3", "", GetIloscZnakowCzesc3().ToString());
            return list;
        }

        /// <summary>
        /// Recalculation entry point callable from the client. The detailed budget must run first,
        /// because its closing SynchroWithDetailedBudget call fills the 4.1 rows and Ogolem values
        /// that przeliczeniaBudzetu reads. Calculate_ProjectCharacteristics runs last, so the cost
        /// per participant in this pass divides by the KlasyfikacjaProjektu/Ogolem value that was
        /// present before this call.
        /// </summary>
        [ClientVisibleMethod]
        public override void PrzeliczWniosek(XmlDocClass xmlDoc)
        {
            przeliczanieSzczegolowyBudzet(xmlDoc);
            przeliczeniaBudzetu(xmlDoc);
            Calculate_ProjectCharacteristics(xmlDoc);
        }

        /// <summary>
        /// While true, LoadXml loads a document whose checksum does not match, with a warning, and
        /// never reaches the rejection branch at its end. Set it to false to make mismatched files
        /// fall through to that rejection.
        /// </summary>
        private bool PozwalajNaNiezgodnaSume = true;
        /// <summary>
        /// Threshold for UsunZadanie: it removes the last add='1' budget category only while more
        /// than this many such categories exist.
        /// </summary>
        private readonly int BUDZET_DOMYSLNA_LICZBA_KATEGORII = 3;

        /// <summary>
        /// Empty override, so the base class's AfterLoad behaviour does not run for this engine.
        /// </summary>
        public override void AfterLoad(XmlDocClass xmlDoc) {}
        public void Normalize() { }

        /// <summary>
        /// Checks and finishes loading an uploaded document. It strips any XML signature, then
        /// takes one of three outcomes: checksum match (success message), signed document with an
        /// empty checksum (accepted with both sums logged), or mismatch (accepted with a warning
        /// while PozwalajNaNiezgodnaSume is true, otherwise rejected and replaced by a new session
        /// document). Every accepting branch ends with SelectProperEngine and DodajSlowniki and
        /// returns.
        /// </summary>
        public override void LoadXml(XmlDocClass xmlDoc, string upgradedVersion)
        {
            // A generator page is required for the panel and label updates below; without one a
            // bare Exception is thrown before the document is touched.
            Generator gen = GWASession.GenerPage;
            if (gen == null) throw new Exception();

            // The template version shown to the user is upgradedVersion when one is given; a null
            // or empty value falls back to the version stored in the document.
            string xmlVersion = (upgradedVersion ?? "");
            if (xmlVersion == string.Empty)
                xmlVersion = xmlDoc.WersjaWnioskuVal;

            // True when the SumaKontrolna element's text is empty. If that element is missing,
            // InnerText is read from null and the load throws.
            bool previouslySigned = xmlDoc.DocumentElement.SelectSingleNode("SumaKontrolna").InnerText == "";
            // The checksum stored in the file and a freshly computed one. ComputeCheckSum works on
            // a clone, so the document is not altered, but it can set
            // GWASession.ChecksumWasChanged.
            string checksumInXML = xmlDoc.SumaKontrolnaVal;
            string msgAfterCheck = this.ComputeCheckSum(xmlDoc);
            this.ComputeCheckSum(xmlDoc.Clone());
            // Removes an embedded ds:Signature from the loaded document and logs the signing
            // notice. Any exception here is swallowed, so a document whose signature cannot be
            // removed still goes on to the checksum comparison.
            try
            {
                XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlDoc.NameTable);
                nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
                nsMgr.AddNamespace("xades", "http://www.w3.org/2000/09/xmldsig#");
                // The leading // makes the search cover the whole document, not only the Wniosek
                // subtree the call starts from.
                XmlNode wniosekSigned = xmlDoc.Wniosek.SelectSingleNode("//ds:Signature", nsMgr);
                if (wniosekSigned != null)
                {
                    // RemoveChild throws unless the signature is a direct child of Wniosek's
                    // parent; that exception lands in the empty catch and the signature stays in
                    // place.
                    xmlDoc.Wniosek.ParentNode.RemoveChild(wniosekSigned);
                    xmlDoc.Clean(true);
                }
                // The signing notice is logged whenever the session carries a signing node,
                // whether or not a signature element was found above.
                if (!string.IsNullOrEmpty(GWASession.SigningNode))
                {
                    Log.AddMessage("Wniosek został podpisany elektronicznie. Weryfikacja ważności podpisu musi odbyć się w przeznaczonym do tego programie.<br/>");
                    if (GWASession.SigningMessage != null)
                        Log.AddMessage(GWASession.SigningMessage);
                }
            }
            catch (Exception) { }

            // Match branch: it clears validation errors, hides the upload panel, opens the
            // project-information tab and logs the template version and checksum.
            if (checksumInXML == msgAfterCheck)
            {
                gen.ClearValidationErrorList();
                // NumerWersji inside Wniosek is the version the document now declares. If the
                // element is missing, the cast result is null and GetAttribute throws.
                string version = ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/NumerWersji")).GetAttribute("val");
                gen.uploadPanel.Visible = false;
                // The hidden field names the div shown after the page reloads; every accepting
                // branch selects the same project-information tab.
                gen.hfActiveDiv.Value = "divTableInformacjeOProjekcie";
                string text = string.Format("Dokument został wczytany poprawnie.</BR>\r\n" +
                "&nbsp;<BR>\r\n" +
                "Dokument został utworzony przy wykorzystaniu szablonu wniosku w wersji {0}.<BR>\r\n" +
                "Suma kontrolna wczytanego dokumentu jest poprawna i wynosi: {1}<BR>\r\n"
                , xmlVersion, checksumInXML);
                Log.AddMessage(text);
                // xmlVersion comes from upgradedVersion or WersjaWnioskuVal, so a difference from
                // NumerWersji means the content was moved to a newer template, which the second
                // message reports.
                if (xmlVersion != version)
                {
                    text = string.Format("Dokument został zaktualizowany do wersji {0}, co wiąże się ze zmianą sumy kontrolnej.<BR>", version);
                    Log.AddMessage(text);
                }

                // SelectProperEngine and DodajSlowniki run at the end of every accepted load,
                // after the log messages, and the method returns before the later branches.
                xmlDoc.SelectProperEngine();
                xmlDoc.DodajSlowniki();
                return;
            }
            else
            {
                // Accepted only when both conditions hold: the session has a signing node with a
                // 7.5 document, and the stored checksum text is empty. If either fails, there is
                // no else, and control falls through to the PozwalajNaNiezgodnaSume branch below.
                if (WniosekPodpisanyPierwszyRaz(xmlDoc))
                    if (previouslySigned)
                    {
                        // Verbatim string: the indentation of its continuation lines becomes part
                        // of the logged message. Placeholder {0} receives the stored checksum and
                        // {1} the recomputed one.
                        string text = @"Dokument został podpisany w poprzedniej wersji publikacji GWA. Wiąże się to z aktualizacją sumy kontrolnej.<BR>
                                        Suma kontrolna wczytanego dokumentu wynosi: {0}<BR>
                                        Nowa suma kontrolna dokumentu wynosi: {1}";
                        gen.uploadPanel.Visible = false;
                        gen.hfActiveDiv.Value = "divTableInformacjeOProjekcie";
                        Log.AddMessage(String.Format(text, checksumInXML, msgAfterCheck));

                        xmlDoc.SelectProperEngine();
                        xmlDoc.DodajSlowniki();
                        gen.ClearValidationErrorList();
                        return;
                    }
            }
            // With the field left at true, every remaining mismatch is accepted here, and the
            // rejection code after this block is not reached.
            if (PozwalajNaNiezgodnaSume)
            {
                gen.ClearValidationErrorList();
                string version = ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/NumerWersji")).GetAttribute("val");
                gen.uploadPanel.Visible = false;
                gen.hfActiveDiv.Value = "divTableInformacjeOProjekcie";

                string text = "Dokument został wczytany.<BR>&nbsp;<BR>\r\n" +
                "Dokument został utworzony przy wykorzystaniu szablonu wniosku w wersji {0}.<BR>";

                // The two are unequal when no upgraded version was passed, because xmlVersion then
                // comes from the document. Example: upgradedVersion null and a stored version of
                // 8.6 gives the "NIEPRAWIDŁOWA" warning. When an upgraded version is passed, both
                // strings match and the two checksums are logged instead.
                if (upgradedVersion != xmlVersion)
                {
                    text += "Suma kontrolna wczytanego dokumentu jest NIEPRAWIDŁOWA!<BR>DOKUMENT MODYFIKOWANY POZA GENERATOREM WNIOSKÓW!!!<BR>";
                    // Only {0} appears in this variant of the text, so a single format argument is
                    // enough.
                    Log.AddMessage(String.Format(text, xmlVersion));

                }
                else
                {
                    // The appended text introduces placeholders {1} and {2}, so this Format call
                    // must pass three arguments.
                    text += "Suma kontrolna wczytanego dokumentu wynosi: {1}<BR>Suma kontrolna zaktualizowanego dokumentu wynosi: {2}<BR>";
                    Log.AddMessage(String.Format(text, xmlVersion, checksumInXML, msgAfterCheck));
                }
                // The info panel is made visible only on this tolerant-mismatch path.
                gen.PanelInfo.Visible = true;
                if (xmlVersion != version)
                {
                    text = "Dokument został zaktualizowany do wersji {0}.<BR>";
                    Log.AddMessage(String.Format(text, version));
                }

                xmlDoc.SelectProperEngine();
                xmlDoc.DodajSlowniki();

                return;
            }

            // Rejection: it keeps the uploaded file name for the session and calls
            // CreateNewSessionXml, so the rejected content is not kept as the working document.
            gen.errorLabel.Text = "Niepoprawna suma kontrolna. Plik wniosku został zmieniony poza Generatorem Wniosków Aplikacyjnych. <BR>Import odrzucony.";
            gen.ClearValidationErrorList();
            GWASession.SetFileName(gen.fuPlikXml.FileName);
            gen.CreateNewSessionXml();
        }

        /// <summary>
        /// Exports the detailed budget as semicolon-separated text, one line per Kategoria child in
        /// document order. The layout of each line depends on the category's csvType attribute.
        /// Each Rok adds three cells, which are quantity, unit price and total in types 2 and 4. An
        /// unknown csvType yields an empty line, and a missing csvType attribute throws when Value
        /// is read from null.
        /// </summary>
        public override string RenderCSV()
        {
            XmlDocClass xmlDoc = GWASession.CurrentXmlDoc;

            // Reads the session document, not a parameter, so the export reflects whatever
            // GWASession.CurrentXmlDoc holds at call time.
            XmlNode xmlBudzetFull = xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/SzczegolowyBudzetProjektu");
            StringBuilder ret = new StringBuilder();
            XmlNodeList kategorie = xmlBudzetFull.SelectNodes("Kategoria");
            int i = 0;
            foreach (XmlNode kategoria in kategorie)
            {
                string row = string.Empty;
                // The first two categories are skipped but still contribute an empty line each,
                // because AppendLine runs for every category.
                if (i > 1)
                {
                    // Type 1 writes name, TAK/NIE flags and unit, then per year two empty cells
                    // and the first child's val. Example with two years:
                    // "Name;TAK;NIE;szt;;;100.00;;;50.00;150.00;". Values are written as stored,
                    // without converting dots to commas.
                    if (kategoria.Attributes["csvType"].Value == "1")
                    {
                        row += ((XmlElement)kategoria.SelectSingleNode("Kategoria")).GetAttribute("val");
                        row += ";";
                        // Only the exact value "T" yields TAK; anything else, including an empty
                        // or missing attribute, yields NIE.
                        if (((XmlElement)kategoria.SelectSingleNode("CrossFinancing")).GetAttribute("val") == "T")
                            row += "TAK";
                        else
                            row += "NIE";
                        row += ";";
                        if (((XmlElement)kategoria.SelectSingleNode("PomocPubliczna")).GetAttribute("val") == "T")
                            row += "TAK";
                        else
                            row += "NIE";
                        row += ";";
                        row += ((XmlElement)kategoria.SelectSingleNode("JednostkaMiary")).GetAttribute("val");
                        row += ";";
                        foreach (XmlNode rok in kategoria.SelectNodes("Rok"))
                        {
                            row += ";";
                            row += ";";
                            row += ((XmlElement)rok.ChildNodes[0]).GetAttribute("val");
                            row += ";";
                        }
                        row += ((XmlElement)kategoria.SelectSingleNode("Razem")).GetAttribute("val");
                        row += ";";

                    }
                    else if (kategoria.Attributes["csvType"].Value == "2")
                    {
                        // Type 2 is a line item: its numeric cells have dots turned into commas.
                        // Example year: Ilosc "2", CenaJednostkowa "10.50", Lacznie "21.00" gives
                        // "2;10,50;21,00;".
                        row += ((XmlElement)kategoria.SelectSingleNode("Kategoria")).GetAttribute("val");
                        row += ";";
                        if (((XmlElement)kategoria.SelectSingleNode("CrossFinancing")).GetAttribute("val") == "T")
                            row += "TAK";
                        else
                            row += "NIE";
                        row += ";";
                        if (((XmlElement)kategoria.SelectSingleNode("PomocPubliczna")).GetAttribute("val") == "T")
                            row += "TAK";
                        else
                            row += "NIE";
                        row += ";";
                        row += ((XmlElement)kategoria.SelectSingleNode("JednostkaMiary")).GetAttribute("val");
                        row += ";";
                        foreach (XmlNode rok in kategoria.SelectNodes("Rok"))
                        {
                            row += ((XmlElement)rok.SelectSingleNode("Ilosc")).GetAttribute("val").Replace(".", ",");
                            row += ";";
                            row += ((XmlElement)rok.SelectSingleNode("CenaJednostkowa")).GetAttribute("val").Replace(".", ",");
                            row += ";";
                            row += ((XmlElement)rok.SelectSingleNode("Lacznie")).GetAttribute("val").Replace(".", ",");
                            row += ";";
                        }
                        row += ((XmlElement)kategoria.SelectSingleNode("Razem")).GetAttribute("val").Replace(".", ",");
                        row += ";";

                    }
                    else if (kategoria.Attributes["csvType"].Value == "3")
                    {
                        // Type 3 writes the CrossFinancing and PomocPubliczna values raw instead
                        // of TAK/NIE, and each year's value comes from the Rok element's own val
                        // attribute.
                        row += ((XmlElement)kategoria.SelectSingleNode("Kategoria")).GetAttribute("val");
                        row += ";";
                        row += ((XmlElement)kategoria.SelectSingleNode("CrossFinancing")).GetAttribute("val");
                        row += ";";
                        row += ((XmlElement)kategoria.SelectSingleNode("PomocPubliczna")).GetAttribute("val");
                        row += ";";
                        row += ((XmlElement)kategoria.SelectSingleNode("JednostkaMiary")).GetAttribute("val");
                        row += ";";
                        foreach (XmlNode rok in kategoria.SelectNodes("Rok"))
                        {
                            row += ";";
                            row += ";";
                            row += ((XmlElement)rok).GetAttribute("val");
                            row += ";";
                        }
                        row += ((XmlElement)kategoria.SelectSingleNode("Razem")).GetAttribute("val");
                        row += ";";
                    }
                    else if (kategoria.Attributes["csvType"].Value == "4")
                    {
                        // Type 4 leaves the four leading cells (name, two flags, unit) empty and
                        // writes the year triples raw. The single extra ";" after them stands
                        // where the Razem cell would be.
                        row += ";;;;";
                        foreach (XmlNode rok in kategoria.SelectNodes("Rok"))
                        {
                            row += ((XmlElement)rok.SelectSingleNode("Ilosc")).GetAttribute("val");
                            row += ";";
                            row += ((XmlElement)rok.SelectSingleNode("CenaJednostkowa")).GetAttribute("val");
                            row += ";";
                            row += ((XmlElement)rok.SelectSingleNode("Lacznie")).GetAttribute("val");
                            row += ";";
                        }
                        row += ";";
                    }
                    else if (kategoria.Attributes["csvType"].Value == "5")
                    {
                        // Type 5 writes only the name followed by three empty cells, then one
                        // value per year in the third cell of each triple, with decimal commas.
                        row += ((XmlElement)kategoria.SelectSingleNode("Kategoria")).GetAttribute("val");
                        row += ";;;;";
                        foreach (XmlNode rok in kategoria.SelectNodes("Rok"))
                        {
                            row += ";";
                            row += ";";
                            row += ((XmlElement)rok.ChildNodes[0]).GetAttribute("val").Replace(".", ",");
                            row += ";";
                        }
                        row += ((XmlElement)kategoria.SelectSingleNode("Razem")).GetAttribute("val").Replace(".", ",");
                        row += ";";

                    }                    
                }
                // Uses Environment.NewLine as the row separator; skipped categories still produce
                // a blank line.
                ret.AppendLine(row);
                i++;
            }
            return ret.ToString();
        }

        /// <summary>
        /// Asks the UI to show the partner question before validation. This happens only when
        /// CzyPartnerzy has val "T", exactly one Partnerzy element exists, and CzyPartnerzy has no
        /// non-empty "v" attribute (GetAttribute returns "" when it is absent). Otherwise it
        /// returns None.
        /// </summary>
        public override EngineMethodsBaseClass.BeforeValidationReturnCodes BeforeValidation()
        {
            EngineMethodsBaseClass.BeforeValidationReturnCodes ret = EngineMethodsBaseClass.BeforeValidationReturnCodes.None;
            XmlDocClass xmlDoc = GWASession.CurrentXmlDoc;
            // The result is cast and used without a null check, so a document lacking
            // Beneficjent/CzyPartnerzy throws here.
            XmlElement czyPartnerzy = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/Beneficjent/CzyPartnerzy");
            if (czyPartnerzy.GetAttribute("val") == "T")
            {
                XmlNodeList partnerzy = xmlDoc.DocumentElement.SelectNodes("//Wniosek/Beneficjent/Partnerzy");
                if (partnerzy.Count == 1 && czyPartnerzy.GetAttribute("v") == "")
                {
                    ret = EngineMethodsBaseClass.BeforeValidationReturnCodes.ShowPartnerzyPytanie;
                }
            }
            return ret;
        }

        public int GetIloscZnakowCzesc3()
        {
            XmlDocClass xmlDoc = GWASession.CurrentXmlDoc;

            // XPath union of both transnational flags; the embedded CR, LF and tabs are whitespace
            // between tokens, which XPath ignores.
            if (xmlDoc["Wniosek/DaneProjektu/ProjektPonadnarodowy[@val='T']\r\n"
                    + "\t\t\t\t\t\t|Wniosek/DaneProjektu/ProjektZKomponentemPonadnarodowym[@val='T']"
                    ].Count > 0)
            {
                return 30000;
            }

            // Union of the @len of the matching Poddzialanie and of the matching Dzialanie. Either
            // id comparison may match, so a document with only an action chosen still gets a
            // limit.
            XmlNodeList selectNodes = xmlDoc[@"
			Slowniki/Priorytety/Priorytet/Dzialanie/
		            Poddzialanie[@id=//Wniosek/DaneProjektu/Poddzialanie/@val]/
		            @len
			|
			Slowniki/Priorytety/Priorytet/
		            Dzialanie[@id=//Wniosek/DaneProjektu/NumerINazwaDzialania/@val]/
		            @len"
                    ];

            // The union comes back in document order, so the first matching @len in the dictionary
            // wins, whichever branch it came from. A non-numeric len makes Convert.ToInt32 throw
            // FormatException.
            if (selectNodes.Count > 0)
                return Convert.ToInt32(selectNodes[0].Value);

            return 20000;
        }

        /// <summary>
        /// Passes when the counted characters do not exceed the limit, so a count equal to the
        /// limit is allowed. Example: limit 20000 and 20000 characters gives true; 20001 gives
        /// false.
        /// </summary>
        public override bool IloscZnakowCzesc3Check()
        {
            XmlDocClass xmlDoc = GWASession.CurrentXmlDoc;

            int iloscDopuszczalnychZnakow = GetIloscZnakowCzesc3();

            int iloczZnakowVal = IloscZnakowCzesc3Calculate(xmlDoc);

            if (iloczZnakowVal > iloscDopuszczalnychZnakow)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sums the lengths of five KlasyfikacjaProjektu text fields. Any of the five elements
        /// missing makes the cast result null and throws.
        /// </summary>
        private int IloscZnakowCzesc3Calculate(XmlDocClass xmlDoc)
        {
            int iloscZnakow = 0;
            string tekst = String.Empty;
            tekst = ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/CelProjektu")).GetAttribute("val");
            // Removing '\r' makes a CRLF line break count as one character. Example: "ab\r\ncd"
            // counts as 5, not 6.
            iloscZnakow += tekst.Replace("\r", "").Length;
            tekst = ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/Dzialania")).GetAttribute("val");
            iloscZnakow += tekst.Replace("\r", "").Length;
            tekst = ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/Rezultaty")).GetAttribute("val");
            iloscZnakow += tekst.Replace("\r", "").Length;
            tekst = ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/PotencjalProjektodawcy")).GetAttribute("val");
            iloscZnakow += tekst.Replace("\r", "").Length;
            tekst = ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/GrupyDocelowe")).GetAttribute("val");
            iloscZnakow += tekst.Replace("\r", "").Length;
            return iloscZnakow;
        }

        /// <summary>
        /// Duplicates the first _rows nodes matched by the _txtAdd XPath as a new task. Every copy
        /// gets the same guid (strGuid, reused if valid, else newly generated and returned through
        /// ref), its break markers reset to "0", and is inserted after the current last node
        /// matched by _txtAdd plus add1const. A second pass then marks the source nodes' break as
        /// "1".
        /// </summary>
        public override void DodajZadanie(string _txtAdd, int _rows, XmlDocClass _xmlDoc, ref string strGuid)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            // A caller-supplied valid GUID is reused, so rows added in several calls can share one
            // task id. Anything else is replaced, and the new value flows back to the caller.
            if (!GWAGuid.IsGuid(strGuid))
                strGuid = new GWAGuid().ToString();

            int rows = _rows;
            XmlNodeList nodesHarmo = xmlDoc.DocumentElement.SelectNodes(_txtAdd);
            // nodesHarmo must hold at least rows nodes: XmlNodeList returns null past its end and
            // the Clone call would then throw.
            for (int i = 0; i < rows; i++)
            {
                XmlNode templateNode = nodesHarmo[i].Clone();
                bool hasGuid = false;

                // A comment among the first rows is skipped but still uses up one of the rows
                // iterations, so fewer copies are made.
                if (templateNode is XmlComment)
                    continue;
                // The guid is only replaced where the attribute already exists; elements without a
                // guid attribute do not get one.
                foreach (XmlAttribute att in templateNode.Attributes)
                {
                    if (att.Name == "guid")
                        hasGuid = true;
                }
                if (hasGuid)
                    ((XmlElement)templateNode).SetAttribute("guid", strGuid);

                // A break value of "3" is preserved on every level of the copy; every other value
                // becomes "0". The same rule is applied down to four levels of children.
                if (((XmlElement)templateNode).GetAttribute("break") != "3")
                    ((XmlElement)templateNode).SetAttribute("break", "0");

                if (templateNode.ChildNodes != null)
                {
                    foreach (XmlNode rowHarmo in templateNode.ChildNodes)
                    {
                        if (rowHarmo is XmlComment)
                            continue;
                        bool hasGuidRow = false;
                        // Non-comment children are assumed to be elements: a text node has null
                        // Attributes and would make this loop and the casts throw.
                        foreach (XmlAttribute att in rowHarmo.Attributes)
                        {
                            if (att.Name == "guid")
                                hasGuidRow = true;
                        }
                        if (hasGuidRow)
                            ((XmlElement)rowHarmo).SetAttribute("guid", strGuid);

                        if (((XmlElement)rowHarmo).GetAttribute("break") != "3")
                            ((XmlElement)rowHarmo).SetAttribute("break", "0");
                        foreach (XmlNode rowBudget in rowHarmo.ChildNodes)
                        {
                            if (rowBudget is XmlComment)
                                continue;
                            if (((XmlElement)rowBudget).GetAttribute("break") != "3")
                                ((XmlElement)rowBudget).SetAttribute("break", "0");

                            foreach (XmlNode rowBudgetSub in rowBudget.ChildNodes)
                                if (!(rowBudgetSub is XmlComment) && ((XmlElement)rowBudgetSub).GetAttribute("break") != "3")
                                    ((XmlElement)rowBudgetSub).SetAttribute("break", "0");
                        }
                    }
                }

                // wyzerowanie wszystkich odwołań do beneficjenta nowo powstałego zadania
                foreach (XmlAttribute att in templateNode.SelectNodes("//Etap/Rok/Beneficjent/@val"))
                    att.Value = "0";

                // Inserted copies share the parent of the first _txtAdd match, so all matches are
                // expected under one parent.
                System.Xml.XmlNode parentNode = xmlDoc.DocumentElement.SelectSingleNode(_txtAdd).ParentNode;
                // Re-queried on each pass, so if an inserted copy matches the suffixed path it
                // becomes the anchor for the next copy, keeping the copies in source order.
                XmlNodeList lista = xmlDoc.DocumentElement.SelectNodes(_txtAdd + add1const);

                // With no match, Count - 1 is -1, the indexer yields null, and InsertAfter with a
                // null reference node puts the copy at the start of the parent.
                XmlNode pozycja = lista[lista.Count - 1];
                parentNode.InsertAfter(templateNode, pozycja);
            }

            // Second pass over the source rows: their break becomes "1" unless it is already "3"
            // or "1", so those two values are never overwritten.
            for (int i = 0; i < rows; i++)
            {
                XmlNode node = nodesHarmo[i];
                if (((XmlElement)node).GetAttribute("break") != "3" && ((XmlElement)node).GetAttribute("break") != "1")
                    ((XmlElement)node).SetAttribute("break", "1");

                if (node.ChildNodes != null)
                {
                    foreach (XmlNode rowHarmo in node.ChildNodes)
                    {
                        if (rowHarmo is XmlComment)
                            continue;
                        if (((XmlElement)rowHarmo).GetAttribute("break") != "3" && ((XmlElement)rowHarmo).GetAttribute("break") != "1")
                            ((XmlElement)rowHarmo).SetAttribute("break", "1");

                        foreach (XmlNode rowBudget in rowHarmo.ChildNodes)
                        {
                            if (rowBudget is XmlComment)
                                continue;
                            if (((XmlElement)rowBudget).GetAttribute("break") != "3" && ((XmlElement)rowBudget).GetAttribute("break") != "1")
                                ((XmlElement)rowBudget).SetAttribute("break", "1");

                            foreach (XmlNode rowBudgetSub in rowBudget.ChildNodes)
                                if (!(rowBudgetSub is XmlComment) && ((XmlElement)rowBudgetSub).GetAttribute("break") != "3" && ((XmlElement)rowBudgetSub).GetAttribute("break") != "1")
                                    ((XmlElement)rowBudgetSub).SetAttribute("break", "1");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Computes the checksum over a normalized clone, leaving the caller's document unchanged.
        /// KSIInfo, any ds:Signature, every "v" attribute and every comment are removed, and
        /// non-empty CeleSzczegolowe viewMode values are unified. The text to hash is then chosen
        /// and passed to the string overload. A result that differs from the stored sum sets the
        /// session flag ChecksumWasChanged for versions 7.5, 8.6 and 8.7.
        /// </summary>
        public override string ComputeCheckSum(XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc.Clone();

            // KSIInfo is dropped so its contents never affect the sum; the 7.5 onlyKSI path below
            // reads it back from a fresh clone of the original.
            XmlNode node = xmlDoc.Wniosek.SelectSingleNode("KSIInfo");
            if (node != null) xmlDoc.Wniosek.RemoveChild(node);
            xmlDoc.Clean(true);
            #region Erase signature

            // Signature removal failures are swallowed, mirroring LoadXml, so a signature that
            // cannot be removed stays in the hashed text.
            try
            {
                XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlDoc.NameTable);
                nsMgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
                XmlNode wniosekSigned = xmlDoc.Wniosek.SelectSingleNode("//ds:Signature", nsMgr);
                if (wniosekSigned != null)
                {
                    xmlDoc.Wniosek.ParentNode.RemoveChild(wniosekSigned);
                }
                xmlDoc.Clean(true);
            }
            catch (Exception) { }
            #endregion
            // The absolute paths select every "v" attribute and comment in the whole clone, so
            // editing either never changes the checksum.
            XmlNodeList allAttribs = xmlDoc.Wniosek.SelectNodes("//@v | //comment()");
            foreach (XmlNode att in allAttribs)
            {
                if (att is XmlAttribute)
                {
                    XmlAttribute attr = att as XmlAttribute;
                    attr.OwnerElement.Attributes.Remove(attr);
                }
                else if (att is XmlElement)
                {
                    att.ParentNode.RemoveChild(att);
                }
                else if (att is XmlComment)
                {
                    att.ParentNode.RemoveChild(att);
                }
            }

			string toCompute = "";

			// Every non-empty viewMode becomes "Y", so documents differing only in which non-empty
			// view mode was chosen hash identically. An empty mode stays empty, and a
			// CeleSzczegolowe without the attribute throws.
			XmlNodeList xnl = xmlDoc.SelectNodes("//CeleSzczegolowe");
			foreach (XmlNode xn in xnl) {
				if (xn.Attributes["viewMode"].Value != "") {
					xn.Attributes["viewMode"].Value = "Y";
            }
			}
			
			// The serialized form is used when the stored sum holds the marker text
			// "NEW_CHECKSUM_ALGHORITM", when the document is a signed 7.5 one, or once the session
			// flag has been set by an earlier call. Otherwise Wniosek's inner XML is hashed as is.
			if (xmlDoc.DocumentElement.SelectSingleNode("SumaKontrolna").InnerText == "NEW_CHECKSUM_ALGHORITM" || WniosekPodpisanyPierwszyRaz(xmlDoc) || GWASession.ChecksumWasChanged)
            {
                // Only version 7.5 is round-tripped through XmlSerializer. Other versions in the
                // same branch still hash the raw inner XML.
                if (xmlDoc.WersjaWnioskuVal == "7.5")
                {
                    XmlDocument xmlDocTemp = xmlDoc;

                    // the KSI part is read from a copy that still holds KSIInfo (removed from xmlDoc above)
                    if (xmlDoc.onlyKSI)
                        xmlDocTemp = _xmlDoc.Clone().getPureKSI();

                    // Wraps the document element's children in a Dokumenty root. In onlyKSI mode
                    // the root also gets the xsi namespace, the engine's local system id and
                    // today's date at midnight as dataUtworzenia.
                    string xmlString = "";
                    xmlString = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" +
                        ((xmlDoc.onlyKSI) ?
                            ("<Dokumenty xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" idSystemuLokalnego=\"" + GWASession.CurrentEngine.KSIIDSystemuLokalnego + "\" dataUtworzenia=\"" + DateTime.Now.ToString("yyyy'-'MM'-'dd'T'00':'00':'00") + "\">") :
                         "<Dokumenty>") +
                        xmlDocTemp.DocumentElement.InnerXml + "</Dokumenty>";

                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(GWA.Defs.Serialization.Wniosek75.Dokumenty));
                    // Adds the default namespace expected by the Dokumenty class. The Replace
                    // touches every "<Dokumenty" occurrence in the string, not just the root.
                    System.IO.StringReader reader = new System.IO.StringReader(xmlString.Replace("<Dokumenty", "<Dokumenty xmlns=\"http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd\""));
                    // Deserializing and serializing again makes the hashed text follow the class's
                    // layout: XmlSerializer skips unknown elements by default, so only mapped
                    // content affects the sum. StringWriter reports UTF-16, so the written
                    // declaration names that encoding.
                    GWA.Defs.Serialization.Wniosek75.Dokumenty wniosekk = (GWA.Defs.Serialization.Wniosek75.Dokumenty)serializer.Deserialize(reader);

                    System.Xml.Serialization.XmlSerializer serializer2 = new System.Xml.Serialization.XmlSerializer(wniosekk.GetType());
                    StringBuilder builder = new StringBuilder();
                    System.IO.StringWriter writer = new System.IO.StringWriter(builder);
                    serializer2.Serialize(writer, wniosekk);

                    toCompute = builder.ToString();
                }
                else
                {
                    toCompute = xmlDoc.Wniosek.InnerXml;
                }
            }
            else
            {
                toCompute = xmlDoc.Wniosek.InnerXml;
            }

            // The string overload, inherited from the base class, turns the prepared text into the
            // checksum string.
            string computed = ComputeCheckSum(toCompute);

            // The flag is only ever set here, never cleared, so once one call in a session sees a
            // mismatch for these versions, later calls use the serialized-form branch above.
            if (computed != xmlDoc.SumaKontrolnaVal)
            {
                if (xmlDoc.WersjaWnioskuVal == "7.5" || xmlDoc.WersjaWnioskuVal == "8.6" || xmlDoc.WersjaWnioskuVal == "8.7")
                {
                    GWASession.ChecksumWasChanged = true;
                }

            }

            return computed;
        }

        /// <summary>
        /// Rebuilds the year columns of the budget, detailed budget and schedule for the current
        /// project period, then resyncs the summary budget. The PeriodResizer is created before any
        /// column changes and finalized after the last-period dates are stored.
        /// </summary>
        public override void GenerowanieBudzetowIHarmonogramu(XmlDocClass _xmlDoc)
        {
            PeriodResizer periodResizer = new PeriodResizer(_xmlDoc);

            // These steps read LastDataOd/LastDataDo to decide between trimming, extending or
            // rebuilding years, so the dates must be updated only after them.
            wyliczanieLatBudzetu(_xmlDoc);
            wyliczanieLatSzczegBudzetu(_xmlDoc);
            wyliczanieLatHarmonogramu(_xmlDoc);
            SynchroWithDetailedBudget(_xmlDoc);

            // Recording the current period here makes the next call compare against it. Example:
            // if the end then moves a year later, wyliczanieLatBudzetu only appends one column
            // instead of rebuilding.
            _xmlDoc.LastDataOd = _xmlDoc.DataOd;
            _xmlDoc.LastDataDo = _xmlDoc.DataDo;

            periodResizer.FinalizeAll();

            GWASession.Log.AddMessage(new InfoMessage("Wygenerowano nowe tabele budżetów i harmonogramu."));
        }
        /// <summary>
        /// Same sequence as the single-argument overload, except that the schedule years are
        /// regenerated only when genSchedule is true.
        /// </summary>
        public override void GenerowanieBudzetowIHarmonogramu(XmlDocClass _xmlDoc, bool genSchedule)
        {
            PeriodResizer periodResizer = new PeriodResizer(_xmlDoc);

            wyliczanieLatBudzetu(_xmlDoc);
            wyliczanieLatSzczegBudzetu(_xmlDoc);
            if (genSchedule) wyliczanieLatHarmonogramu(_xmlDoc);
            SynchroWithDetailedBudget(_xmlDoc);

            _xmlDoc.LastDataOd = _xmlDoc.DataOd;
            _xmlDoc.LastDataDo = _xmlDoc.DataDo;

            periodResizer.FinalizeAll();

            GWASession.Log.AddMessage(new InfoMessage("Wygenerowano nowe tabele budżetów i harmonogramu."));
        }

        /// <summary>
        /// Deletes the schedule stage linked to guidRows through its guidZadanie attribute. Then,
        /// if more than BUDZET_DOMYSLNA_LICZBA_KATEGORII added categories exist in BudzetProjektu,
        /// it removes the last one and resyncs the summary budget.
        /// </summary>
        public override void UsunZadanie(XmlDocClass xmlDoc, string guidRows)
        {
            // Taken before the schedule stage is removed; it lists BudzetProjektu categories
            // marked add='1' in document order.
            XmlNodeList nodesBudget = xmlDoc.DocumentElement.SelectNodes("//Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria[@add='1']");
            // guidZadanie values are written by SynchroWithDetailedBudget, so a stage is found
            // here only after a sync has linked it to the task.
            XmlNode removeHarmo = xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[@guidZadanie='" + guidRows.ToString() + "']");
            if (removeHarmo != null)
            {
                XmlNode parent = removeHarmo.ParentNode;
                parent.RemoveChild(removeHarmo);
            }
            if (nodesBudget.Count > BUDZET_DOMYSLNA_LICZBA_KATEGORII)
            {
                // The category removed is the last add='1' one, chosen by position, not by
                // guidRows.
                XmlNode parent = nodesBudget[0].ParentNode;
                if (nodesBudget[nodesBudget.Count - 1] != null)
                    parent.RemoveChild(nodesBudget[nodesBudget.Count - 1]);

                // Only -1 (a null document) ends the session. -2 from a failed copy and 0 both
                // return normally.
                int ret = SynchroWithDetailedBudget(xmlDoc);
                if (ret == -1)
                {
                    GWAApp.SessionEndRedirect();
                }
            }
        }

        /// <summary>
        /// Pads year lists after an upgrade so that six cross-financing and transnational
        /// categories have as many Rok children as KOSZTY OGÓŁEM. Each missing year is a clone of
        /// the category's first Rok, values included. Finally it adds the transnational task when
        /// ProjektZKomponentemPonadnarodowym is "T".
        /// </summary>
        public override void Upgrade_UzupelnijKategorie(XmlDocClass xmlDoc)
        {
            XmlElement szczegolowyBudzet = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu");

            XmlElement kategoriaKosztyOgolem = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY OGÓŁEM (4.1)']");
            XmlElement kategoriaCrossfinancing = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@applyTo='Cross-financing w Kosztach ogółem (4.1.3)']");
            // Target year count. Example: three Rok elements here and one in a category means two
            // clones are added to that category.
            int rokKOrownowagi = kategoriaKosztyOgolem.SelectNodes("Rok").Count;
            // Each category must exist and already hold at least one Rok. Otherwise the cast
            // result or the [0] index is null and the call throws.
            while (kategoriaCrossfinancing.SelectNodes("Rok").Count < rokKOrownowagi)
            {
                XmlNode dodatkowyRok = kategoriaCrossfinancing.SelectNodes("Rok")[0].Clone();
                kategoriaCrossfinancing.AppendChild(dodatkowyRok);
            }

            XmlElement kategoriaCrossfinancing2 = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='Współpraca ponadnarodowa w Kosztach ogółem (4.1.4)']");
            while (kategoriaCrossfinancing2.SelectNodes("Rok").Count < rokKOrownowagi)
            {
                XmlNode dodatkowyRok = kategoriaCrossfinancing2.SelectNodes("Rok")[0].Clone();
                // Here clones go right after the first Rok instead of at the end. Example: years
                // [A, B] padded to three become [A, A-copy, B], so existing later years shift
                // right.
                kategoriaCrossfinancing2.InsertAfter(dodatkowyRok, kategoriaCrossfinancing2.SelectNodes("Rok")[0]);
            }

            XmlElement crossFinancing2applyTo = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@applyTo='Współpraca ponadnarodowa w Kosztach ogółem (4.1.4)']");
            while (crossFinancing2applyTo.SelectNodes("Rok").Count < rokKOrownowagi)
            {
                XmlNode dodatkowyRok = crossFinancing2applyTo.SelectNodes("Rok")[0].Clone();
                crossFinancing2applyTo.InsertAfter(dodatkowyRok, crossFinancing2applyTo.SelectNodes("Rok")[0]);
            }

            XmlElement kategorieBudzetu = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku");
            XmlElement CrossfinancingAttr = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='jako % wartości projektu ogółem (4.1.3/4.1)']");
            while (CrossfinancingAttr.SelectNodes("Rok").Count < rokKOrownowagi)
            {
                XmlNode dodatkowyRok = CrossfinancingAttr.SelectNodes("Rok")[0].Clone();
                CrossfinancingAttr.AppendChild(dodatkowyRok);
            }

            XmlElement crossfinancing2 = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='4.1.4 Współpraca ponadnarodowa w kosztach ogółem']");
            while (crossfinancing2.SelectNodes("Rok").Count < rokKOrownowagi)
            {
                XmlNode dodatkowyRok = crossfinancing2.SelectNodes("Rok")[0].Clone();
                crossfinancing2.AppendChild(dodatkowyRok);
            }

            XmlElement el = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='jako % wartości projektu ogółem (4.1.4/4.1)']");
            while (el.SelectNodes("Rok").Count < rokKOrownowagi)
            {
                XmlNode dodatkowyRok = el.SelectNodes("Rok")[0].Clone();
                el.AppendChild(dodatkowyRok);
            }

            if (((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/ProjektZKomponentemPonadnarodowym")).GetAttribute("val") == "T")
                DodajZadanieWspolpracyPonadnarodowej(xmlDoc);
        }

        /// <summary>
        /// True only when the session signing node is not "" and NumerWersji says "7.5". A null
        /// signing node also passes, unlike the IsNullOrEmpty check in LoadXml.
        /// </summary>
        private bool WniosekPodpisanyPierwszyRaz(XmlDocument xmlDoc)
        {
            bool ret = false;
            string wersja = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/NumerWersji").Attributes["val"].Value;
            if (GWASession.SigningNode != "" && wersja == "7.5")
            {
                ret = true;
            }
            return ret;
        }
        #region KwotaToString i ParseAsMoney
        /// <summary>
        /// Formats an amount for storage: rounds half away from zero to two places, prints with two
        /// decimals in the current culture, then turns a comma into a dot. Example: 1234.567
        /// becomes "1234.57"; 12.5 becomes "12.50".
        /// </summary>
        public string MoneyToXmlString(double d)
        {
            d = Math.Round(d, 2, MidpointRounding.AwayFromZero);
            // Math.Round keeps NaN, so checking after rounding still catches it; the exception
            // stops NaN from being written into the document.
            if (double.IsNaN(d))
                throw new Exception("Bład! d jest NaN!!!!");
            // The "0.00" pattern has no group separator, so the only comma to replace is the
            // decimal one.
            return string.Format("{0:0.00}", d).Replace(",", ".");
        }

        /// <summary>
        /// Parsuje kwotę zapisaną z kropką dziesiętną.
        /// Przy NormalizeSource zapisuje znormalizowaną wartość z powrotem do atrybutu val.
        /// Zwraca sparsowaną wartość lub 0 dla wartości niepoprawnej.
        /// </summary>
        /// <param name="o">Przekazany obiekt:
        /// - string - wartość kwoty
        /// - XmlElement - element z atrybutem val zawierającym wartość
        /// - XmlAttribute - atrybut zawierający wartość</param>
        public double ParseAsMoney(object o, bool NormalizeSource)
        {
            XmlNode path = null;
            double ret = 0.0;

            // An element is read through its val attribute; path keeps that attribute for
            // write-back. An element without val gives a null path and an empty value.
            if (o is XmlElement)
            {
                path = ((XmlElement)o).GetAttributeNode("val");
                o = ((XmlElement)o).GetAttribute("val");
            }
            // Not an else: after the element case, o is a string, so this test only matches when
            // an XmlAttribute was passed directly.
            if (o is XmlAttribute)
            {
                path = (XmlNode)o;
                o = ((XmlAttribute)o).Value;
            }

            String val;
            // Any other object type, including null, is rejected with an exception.
            if (o is String)
                val = (String)o;
            else
                throw new Exception("Nie można sparsować wartości!");


            // Steps: dots become commas, spaces are removed, then digits past the second decimal
            // are cut off (truncated, not rounded). Example: "1 234.567" becomes "1234,56", which
            // parses to 1234.56.
            val = val.Replace(".", ",");
            val = val.Replace(" ", "");
            val = cutDecimalText(val);

            // An unparsable value becomes 0; with NormalizeSource that 0 is then written back as
            // "0.00".
            if (!double.TryParse(val, out ret))
                ret = 0.00;

            // Write-back needs a node: a plain string input leaves path null, and NormalizeSource
            // then throws.
            if (NormalizeSource)
                path.Value = MoneyToXmlString(ret);
            return ret;
        }

        /// <summary>
        /// Same parsing as the two-argument overload. The difference: a successfully parsed value
        /// is never written back, and a failure rewrites the source to "0.00" only when
        /// FixSourceNaN is set.
        /// </summary>
        public double ParseAsMoney(object o, bool UpdateSource, bool FixSourceNaN)
        {
            XmlNode path = null;
            double ret = 0.0;

            if (o is XmlElement)
            {
                path = ((XmlElement)o).GetAttributeNode("val");
                o = ((XmlElement)o).GetAttribute("val");
            }
            if (o is XmlAttribute)
            {
                path = (XmlNode)o;
                o = ((XmlAttribute)o).Value;
            }

            String val;
            if (o is String)
                val = (String)o;
            else
                throw new Exception("Nie można sparsować wartości!");


            val = val.Replace(".", ",");
            val = val.Replace(" ", "");
            val = cutDecimalText(val);

            if (double.TryParse(val, out ret) == false)
            {
                if (FixSourceNaN)
                {
                    path.Value = "0.00";
                    // Re-parses the freshly written "0.00" through the attribute overload, so the
                    // result is 0. A string input has no path and throws here.
                    return ParseAsMoney(path, false);
                }
                return 0.0;
            }

            return ret;
        }

        /// <summary>
        /// Bez efektu uboczenego w wartosci.
        /// </summary>
        public double ParseAsMoney(object o)
        {
            // Delegates with NormalizeSource false, so the source attribute is never modified.
            return ParseAsMoney(o, false);
        }
        #endregion

        /// <summary>
        /// Recomputes the detailed budget in passes. Line items first (Lacznie and Razem), then
        /// task sums by guid, direct and indirect totals per year, public aid and cross-financing
        /// buckets, cross-financing and flat-rate percentages, and the transnational rows. It ends
        /// by syncing everything into BudzetProjektu. Later passes read attributes written by
        /// earlier ones, so their order matters.
        /// </summary>
        public override void przeliczanieSzczegolowyBudzet(XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            // Every category is found by its exact label text; a label changed in the template
            // makes the lookup null and the first use throws.
            XmlElement szczegolowyBudzet = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu");
            XmlElement kategoriaKosztyOgolem = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY OGÓŁEM (4.1)']");
            XmlElement kategoriaKosztyBezposrednie = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY BEZPOŚREDNIE (4.1.1)']");
            XmlElement kategoriaKosztyPosrednie = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY POŚREDNIE (4.1.2)']");
            XmlElement kategoriaKosztyPosredniePauschal = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='Koszty pośrednie rozliczane ryczałtem']");
            XmlElement kategoriaKosztyPomocPubliczna = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='w tym objęte pomocą publiczną']");
            XmlElement kategoriaCrossfinancing = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='Cross-financing w Kosztach ogółem (4.1.3)']");
            XmlElement kategoriaCrossfinancing2applyTo = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@applyTo='Cross-financing w Kosztach ogółem (4.1.3)']");
            XmlElement kategoriaWydatkiPomocPubliczna = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='Wydatki objęte pomocą publiczną']");
            XmlElement kategoriaWydatkiPomocPozostala = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='Wydatki objęte pomocą pozostałą']");
            XmlElement kategoriaWkladPrywatny = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='Wkład prywatny']");

            // The year count comes from KOSZTY OGÓŁEM. Every other category is indexed up to this
            // count, so one with fewer Rok elements gets a null and throws.
            int rokCount = kategoriaKosztyOgolem.SelectNodes("Rok").Count;
            // The extra slot holds the total. Example: with three years, indices 0–2 are years and
            // index 3 accumulates all of them.
            double[] PomocPublicznaVal = new double[(rokCount + 1)];//ostatni element to suma
            double[] PomocPozostalaVal = new double[(rokCount + 1)];
            double[] CrossFinancingVal = new double[(rokCount + 1)];

            #region Kategoria - desc=Wydatek
            // csvType 2 marks the line items: each year's Lacznie is round(Ilosc ×
            // CenaJednostkowa) to two places, and Razem is their sum.
            XmlNodeList kategorieWydatkow = szczegolowyBudzet.SelectNodes("Kategoria[@csvType='2']");
            foreach (XmlNode kategoria in kategorieWydatkow)
            {
                XmlNodeList lata = kategoria.SelectNodes("Rok");
                string cross = ((XmlElement)kategoria.SelectSingleNode("CrossFinancing")).GetAttribute("val");
                string pomPubliczna = ((XmlElement)kategoria.SelectSingleNode("PomocPubliczna")).GetAttribute("val");
                double category = 0;
                foreach (XmlNode rok in lata)
                {
                    XmlElement xlRok = (XmlElement)rok;
                    double ilosc = 0;
                    double cenajednostkowa = 0;
                    double lacznie = 0;

                    // The quantity is truncated to two decimals before parsing; an unparsable
                    // quantity counts as 0.
                    if (!double.TryParse(cutDecimalText(((XmlElement)xlRok.SelectSingleNode("Ilosc"))
                        .GetAttribute("val").Replace(".", ",")), out ilosc))
                        ilosc = 0;

                    // Parses the unit price and rewrites its source attribute in normalized form.
                    // Example: "19.999" is cut to 19.99 and stored as "19.99"; with Ilosc 3,
                    // Lacznie becomes 59.97.
                    cenajednostkowa = ParseAsMoney(xlRok.SelectSingleNode("CenaJednostkowa"), true);

                    lacznie = ilosc * cenajednostkowa;
                    lacznie = Math.Round(lacznie, 2, MidpointRounding.AwayFromZero);

                    category += lacznie;
                    ((XmlElement)xlRok.SelectSingleNode("Lacznie")).SetAttribute("val", MoneyToXmlString(lacznie));
                }
                XmlElement xlRazem = (XmlElement)kategoria.SelectSingleNode("Razem");
                // Razem is the unrounded double sum of the rounded year totals, passed through
                // addZero and given a dot decimal.
                xlRazem.SetAttribute("val", addZero(category.ToString()).Replace(",", "."));
            }
            #endregion

            #region Zadanie - desc=Zadanie
            // Tasks are the categories whose inner Kategoria has desc "Zadanie". Each task's line
            // items are the csvType 2 categories carrying the same guid.
            XmlNodeList zadania = szczegolowyBudzet.SelectNodes("Kategoria[Kategoria/@desc='Zadanie']");
            {
                // Sum of all tasks per year; it becomes the direct cost row below.
                double[] DynamicValues = new double[rokCount];
                foreach (XmlNode kzadania in zadania)
                {
                    string guid = ((XmlElement)kzadania).GetAttribute("guid");
                    // A task without a guid is skipped, so its items never reach DynamicValues or
                    // the direct costs.
                    if (!string.IsNullOrEmpty(guid))
                    {
                        double[] zValues = new double[rokCount];
                        double zRazem = 0;
                        XmlNodeList wydatkiz = szczegolowyBudzet.SelectNodes("Kategoria[@guid='" + guid + "' and @csvType='2']");
                        foreach (XmlNode wydatek in wydatkiz)
                        {
                            XmlNodeList lata = wydatek.SelectNodes("Rok");
                            // Each line item must have rokCount years; the year sums are rounded
                            // after every addition to stay at two places.
                            for (int i = 0; i < rokCount; i++)
                            {
                                XmlNode rok = lata[i];
                                double lacznie = 0;
                                if (double.TryParse(cutDecimalText(((XmlElement)rok.SelectSingleNode("Lacznie"))
                                    .GetAttribute("val").Replace(".", ",")), out lacznie))
                                {
                                    zValues[i] += lacznie;
                                    zValues[i] = Math.Round(zValues[i], 2, MidpointRounding.AwayFromZero);
                                }
                                else
                                {
                                    lacznie = 0;
                                }
                            }
                            double razem = 0;
                            XmlElement xlRazem = (XmlElement)wydatek.SelectSingleNode("Razem");
                            // The task total adds the items' Razem values rather than re-adding
                            // the year sums, so it follows whatever Razem holds after the
                            // line-item pass.
                            if (double.TryParse(cutDecimalText(xlRazem.GetAttribute("val").Replace(".", ",")), out razem))
                            {
                                zRazem += razem;
                            }
                            else
                            {
                                razem = 0;
                            }
                        }

                        XmlNodeList zadanieRok = kzadania.SelectNodes("Rok");
                        XmlElement xlZadanieRazem = (XmlElement)kzadania.SelectSingleNode("Razem");
                        for (int i = 0; i < rokCount; i++)
                        {
                            // Task totals feed DynamicValues before being written, so every
                            // guid-bearing task contributes to the direct costs.
                            DynamicValues[i] += zValues[i];
                            ((XmlElement)zadanieRok[i].SelectSingleNode("Suma")).SetAttribute("val", addZero(zValues[i].ToString()).Replace(",", "."));
                        }
                        xlZadanieRazem.SetAttribute("val", addZero(zRazem.ToString()).Replace(",", "."));
                    }
                }

                #endregion

                //KOSZTY OGOLEM
                XmlNodeList lataOgolem = kategoriaKosztyOgolem.SelectNodes("Rok");
                // The direct cost row is not summed from itself: its yearly Suma is overwritten
                // just below with DynamicValues.
                XmlNodeList lataBezposrednie = kategoriaKosztyBezposrednie.SelectNodes("Rok");
                XmlNodeList lataPosrednie = kategoriaKosztyPosrednie.SelectNodes("Rok");
                XmlNodeList lataPomocPub = kategoriaKosztyPomocPubliczna.SelectNodes("Rok");
                XmlNodeList lataCrossfinancing = kategoriaCrossfinancing.SelectNodes("Rok");
                XmlElement RazemOgolem = (XmlElement)kategoriaKosztyOgolem.SelectSingleNode("Razem");
                XmlElement RazemBezposrednie = (XmlElement)kategoriaKosztyBezposrednie.SelectSingleNode("Razem");
                XmlElement RazemPosrednie = (XmlElement)kategoriaKosztyPosrednie.SelectSingleNode("Razem");
                XmlElement RazemPomocPub = (XmlElement)kategoriaKosztyPomocPubliczna.SelectSingleNode("Razem");
                // A missing Razem under the public-aid category is created with val "0.00", edit
                // "1" and an empty Pozycja, so the total below always has a target.
                if (RazemPomocPub == null)
                {

                    XmlNode newNode = _xmlDoc.CreateElement("Razem");
                    XmlAttribute newAtt = _xmlDoc.CreateAttribute("val");
                    newAtt.Value = "0.00";
                    newNode.Attributes.Append(newAtt);
                    newAtt = _xmlDoc.CreateAttribute("edit");
                    newAtt.Value = "1";
                    newNode.Attributes.Append(newAtt);
                    newAtt = _xmlDoc.CreateAttribute("Pozycja");
                    newAtt.Value = "";
                    newNode.Attributes.Append(newAtt);

                    kategoriaKosztyPomocPubliczna.AppendChild(newNode);
                    RazemPomocPub = (XmlElement)kategoriaKosztyPomocPubliczna.SelectSingleNode("Razem"); ;
                }

                double RazemPomocPubTemp = 0;
                // XPath sum() needs dot decimals; a comma would make a value NaN and poison the
                // whole sum, so commas are replaced first.
                foreach (XmlAttribute node in kategoriaKosztyPomocPubliczna.SelectNodes("Rok/Suma/@val"))
                {
                    node.Value = node.Value.Replace(",", ".");
                }

                // The XPath result is a double rendered by ToString in the current culture and
                // parsed back in the same culture; failure gives 0.
                if (double.TryParse(kategoriaKosztyPomocPubliczna.CreateNavigator().Evaluate("sum(Rok/Suma/@val)").ToString(), out RazemPomocPubTemp) == false)
                {
                    RazemPomocPubTemp = 0;

                }
                RazemPomocPub.SetAttribute("val", addZero(RazemPomocPubTemp.ToString()).Replace(",", "."));


                for (int i = 0; i < rokCount; i++)
                {
                    ((XmlElement)lataBezposrednie[i].SelectSingleNode("Suma")).SetAttribute("val", addZero(DynamicValues[i].ToString()).Replace(",", "."));
                }

                double SumValueBezp = 0;
                double SumValuePosr = 0;

                // With ZaliczycDoPomocyPublicznej "T", indirect costs are split: the public-aid
                // row's yearly value goes to public aid and the rest to other aid. Otherwise all
                // indirect costs count as other aid. Example: indirect 1000 and public aid 300
                // gives 300 and 700.
                bool calcCrossByReference = _xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/ZaliczycDoPomocyPublicznej").Attributes["val"].Value.Equals("T") ? true : false;

                #region Sumowanie KOSZTOW BEZPOSREDNICH i POSREDNICH
                for (int i = 0; i < rokCount; i++)
                {
                    double SumVal = 0;
                    double dBezp = 0;
                    double dPosr = 0;
                    double dPomPub = 0;

                    // A direct cost that fails to parse is not added anywhere; its attribute is
                    // only rewritten in truncated, dot form.
                    if (double.TryParse(cutDecimalText(((XmlElement)lataBezposrednie[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out dBezp))
                    {
                        SumVal += dBezp;
                        SumValueBezp += dBezp;
                    }
                    else
                        ((XmlElement)lataBezposrednie[i].SelectSingleNode("Suma")).SetAttribute("val", cutDecimalText(((XmlElement)lataBezposrednie[i].SelectSingleNode("Suma")).GetAttribute("val")).Replace(",", "."));

                    // Indirect costs are read as entered in the document, not derived from line
                    // items. Ogółem for the year is direct plus indirect.
                    if (double.TryParse(cutDecimalText(((XmlElement)lataPosrednie[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out dPosr))
                    {
                        SumVal += dPosr;
                        SumValuePosr += dPosr;
                        if (!calcCrossByReference)
                        {
                            PomocPozostalaVal[i] += dPosr;
                            PomocPozostalaVal[rokCount] += dPosr;
                        }
                        else
                            if (double.TryParse(cutDecimalText(((XmlElement)lataPomocPub[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out dPomPub))
                            {
                                PomocPublicznaVal[i] += dPomPub;
                                PomocPublicznaVal[rokCount] += dPomPub;
                                PomocPozostalaVal[i] += (dPosr - dPomPub);
                                PomocPozostalaVal[rokCount] += (dPosr - dPomPub);
                            }
                    }
                    else
                        ((XmlElement)lataPosrednie[i].SelectSingleNode("Suma")).SetAttribute("val", cutDecimalText(((XmlElement)lataPosrednie[i].SelectSingleNode("Suma")).GetAttribute("val")).Replace(",", "."));

                    ((XmlElement)lataOgolem[i].SelectSingleNode("Suma")).SetAttribute("val", addZero(SumVal.ToString()).Replace(",", "."));
                }

                // Category totals are the sums of the parsed year values gathered in the loop
                // above.
                RazemBezposrednie.SetAttribute("val", addZero(SumValueBezp.ToString()).Replace(",", "."));
                RazemPosrednie.SetAttribute("val", addZero(SumValuePosr.ToString()).Replace(",", "."));
                #endregion

                // The grand total is parsed back from the two strings just written, so it carries
                // the same formatting as those strings.
                double KosztyOgolem = 0;
                double dRazemBezp = 0;
                double dRazemPosr = 0;
                if (double.TryParse(RazemBezposrednie.GetAttribute("val").Replace(".", ","), out dRazemBezp))
                    KosztyOgolem += dRazemBezp;
                if (double.TryParse(RazemPosrednie.GetAttribute("val").Replace(".", ","), out dRazemPosr))
                    KosztyOgolem += dRazemPosr;
                RazemOgolem.SetAttribute("val", addZero(KosztyOgolem.ToString()).Replace(",", "."));

                XmlNodeList lataPosredniePauschal = kategoriaKosztyPosredniePauschal.SelectNodes("Rok");
                XmlElement RazemPosredniePauschal = (XmlElement)kategoriaKosztyPosredniePauschal.SelectSingleNode("Razem");

                #region Wydatki POMOC PUBLICZNA i CROSS-FINANCING
                // Second pass over the line items. It recomputes each year's amount from the
                // already normalized quantity and price, and routes it into public aid
                // (PomocPubliczna "T") or other aid, and into cross-financing when CrossFinancing
                // is "T".
                foreach (XmlNode wydatek in kategorieWydatkow)
                {
                    XmlNodeList lata = wydatek.SelectNodes("Rok");
                    string cross = ((XmlElement)wydatek.SelectSingleNode("CrossFinancing")).GetAttribute("val");
                    string pomPubliczna = ((XmlElement)wydatek.SelectSingleNode("PomocPubliczna")).GetAttribute("val");
                    for (int i = 0; i < rokCount; i++)
                    {
                        XmlElement rok = (XmlElement)lata[i];
                        double ilosc = 0;
                        double cenajednostkowa = 0;
                        double lacznie = 0;

                        if (!double.TryParse(cutDecimalText(((XmlElement)rok.SelectSingleNode("Ilosc")).GetAttribute("val").Replace(".", ",")), out ilosc))
                            ilosc = 0;
                        if (!double.TryParse(cutDecimalText(((XmlElement)rok.SelectSingleNode("CenaJednostkowa")).GetAttribute("val").Replace(".", ",")), out cenajednostkowa))
                            cenajednostkowa = 0;

                        lacznie = ilosc * cenajednostkowa;
                        lacznie = Math.Round(lacznie, 2, MidpointRounding.AwayFromZero);

                        // The two aid buckets are exclusive for line items, so each amount lands
                        // in exactly one of them, while cross-financing is counted independently.
                        if (pomPubliczna == "T")
                        {
                            PomocPublicznaVal[i] += lacznie;
                            PomocPublicznaVal[rokCount] += lacznie;
                        }
                        else
                        {
                            PomocPozostalaVal[i] += lacznie;
                            PomocPozostalaVal[rokCount] += lacznie;
                        }
                        if (cross == "T")
                        {
                            CrossFinancingVal[i] += lacznie;
                            CrossFinancingVal[rokCount] += lacznie;
                        }
                    }
                }

                XmlElement RazemCrossfinancing = (XmlElement)kategoriaCrossfinancing.SelectSingleNode("Razem");
                XmlElement RazemWydatkiPomocPubliczna = (XmlElement)kategoriaWydatkiPomocPubliczna.SelectSingleNode("Razem");
                XmlElement RazemWydatkiPomocPozostala = (XmlElement)kategoriaWydatkiPomocPozostala.SelectSingleNode("Razem");
                XmlElement RazemWkladPrywatny = (XmlElement)kategoriaWkladPrywatny.SelectSingleNode("Razem");
                XmlNodeList lataWydatkiPomocPubliczna = kategoriaWydatkiPomocPubliczna.SelectNodes("Rok");
                XmlNodeList lataWydatkiPomocPozostala = kategoriaWydatkiPomocPozostala.SelectNodes("Rok");
                XmlNodeList lataWkladPrywatny = kategoriaWkladPrywatny.SelectNodes("Rok");
                double WkladPrywatny = 0;
                // Yearly buckets are written as raw double text with a dot, without addZero.
                // Private contribution is only summed from its own entered years; those years are
                // not rewritten.
                for (int i = 0; i < rokCount; i++)
                {
                    ((XmlElement)lataCrossfinancing[i].SelectSingleNode("Suma")).SetAttribute("val", CrossFinancingVal[i].ToString().Replace(",", "."));
                    ((XmlElement)lataWydatkiPomocPubliczna[i].SelectSingleNode("Suma")).SetAttribute("val", PomocPublicznaVal[i].ToString().Replace(",", "."));
                    ((XmlElement)lataWydatkiPomocPozostala[i].SelectSingleNode("Suma")).SetAttribute("val", PomocPozostalaVal[i].ToString().Replace(",", "."));
                    double dWklad = 0;
                    if (double.TryParse(((XmlElement)lataWkladPrywatny[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ","), out dWklad))
                        WkladPrywatny += dWklad;
                }
                // This cross-financing total is overwritten below with a sum built from the
                // truncated yearly values.
                RazemCrossfinancing.SetAttribute("val", CrossFinancingVal[rokCount].ToString().Replace(",", "."));
                RazemWydatkiPomocPubliczna.SetAttribute("val", PomocPublicznaVal[rokCount].ToString().Replace(",", "."));
                RazemWydatkiPomocPozostala.SetAttribute("val", PomocPozostalaVal[rokCount].ToString().Replace(",", "."));
                RazemWkladPrywatny.SetAttribute("val", WkladPrywatny.ToString().Replace(",", "."));
                #endregion

                #region CROSS-FINANCING
                // Cross-financing share per year = cross ÷ Ogółem × 100, rounded to two places.
                // Example: 1500 of 20000 gives 7.5. A zero yearly Ogółem gives 0, and a zero grand
                // total writes "0.00".
                XmlNodeList lataCrossfinancing2applyTo = kategoriaCrossfinancing2applyTo.SelectNodes("Rok");
                XmlElement RazemCrossfinancing2applyTo = (XmlElement)kategoriaCrossfinancing2applyTo.SelectSingleNode("Razem");
                double SumaCross = 0;
                for (int i = 0; i < rokCount; i++)
                {
                    double dCross = 0;
                    double dOgolem = 0;
                    double percent = 0;
                    // A year whose cross value fails to parse gets no percentage written and keeps
                    // its previous one.
                    if (double.TryParse(cutDecimalText(((XmlElement)lataCrossfinancing[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out dCross))
                    {
                        SumaCross += dCross;
                        if (KosztyOgolem > 0)
                        {
                            double.TryParse(cutDecimalText(((XmlElement)lataOgolem[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out dOgolem);
                            percent = dOgolem > 0 ? dCross / dOgolem : 0;
                            percent *= 100;
                            percent = Math.Round(percent, 2, MidpointRounding.AwayFromZero);
                            if (double.IsNaN(percent))
                                percent = 0;
                            ((XmlElement)lataCrossfinancing2applyTo[i].SelectSingleNode("Suma")).SetAttribute("val", addZero(percent.ToString()).Replace(",", "."));
                        }
                        else
                            ((XmlElement)lataCrossfinancing2applyTo[i].SelectSingleNode("Suma")).SetAttribute("val", "0.00");

                        ((XmlElement)lataCrossfinancing[i].SelectSingleNode("Suma")).SetAttribute("val", cutDecimalText(((XmlElement)lataCrossfinancing[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                    }
                }
                RazemCrossfinancing.SetAttribute("val", addZero(SumaCross.ToString()).Replace(",", "."));
                // The total percentage uses the summed cross value against the grand total, not an
                // average of the yearly percentages.
                if (KosztyOgolem > 0)
                {
                    double percent = KosztyOgolem > 0 ? SumaCross / KosztyOgolem : 0;
                    percent *= 100;
                    percent = Math.Round(percent, 2, MidpointRounding.AwayFromZero);
                    RazemCrossfinancing2applyTo.SetAttribute("val", addZero(percent.ToString()).Replace(",", "."));
                }
                else
                    RazemCrossfinancing2applyTo.SetAttribute("val", "0.00");
                #endregion

                #region KOSZTY POSREDNIE ROZLICZANE RYCZALTEM
                // Flat-rate indirect share per year = indirect ÷ (direct − cross) × 100. It is
                // computed only when direct > 0 and LiczycProcentyKP is "T"; otherwise "0.00" is
                // written. Example: indirect 1800, direct 15000 and cross 3000 gives 1800 ÷ 12000
                // = 15.
                double SumaPosrednieKP = 0;
                double SumaPodstawaKP = 0;
                for (int i = 0; i < rokCount; i++)
                {
                    double dPosr = 0;
                    double dBezp = 0;
                    double dCross = 0;
                    double percent = 0;
                    // The cross value stays 0 if it does not parse; a Suma without val makes Value
                    // read from null and throw.
                    double.TryParse(lataCrossfinancing[i].SelectSingleNode("Suma/@val").Value.Replace(".", ","), out dCross);
                    if (double.TryParse(((XmlElement)lataPosrednie[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ","), out dPosr))
                    {
                        if (double.TryParse(cutDecimalText(((XmlElement)lataBezposrednie[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")), out dBezp))
                        {
                            if (dBezp > 0 && ((XmlElement)_xmlDoc.DocumentElement.SelectSingleNode("//SzczegolowyBudzetProjektu/LiczycProcentyKP")).GetAttribute("val") == "T")
                            {
                                percent = (dBezp - dCross) > 0 ? dPosr / (dBezp - dCross) : 0;
                                percent *= 100;
                                percent = Math.Round(percent, 2, MidpointRounding.AwayFromZero);
                                ((XmlElement)lataPosredniePauschal[i].SelectSingleNode("Suma")).SetAttribute("val", addZero(percent.ToString()).Replace(",", "."));
                                SumaPosrednieKP += dPosr;
                                SumaPodstawaKP += dBezp - dCross;
                            }
                            else
                                ((XmlElement)lataPosredniePauschal[i].SelectSingleNode("Suma")).SetAttribute("val", "0.00");

                            ((XmlElement)lataBezposrednie[i].SelectSingleNode("Suma")).SetAttribute("val", cutDecimalText(((XmlElement)lataBezposrednie[i].SelectSingleNode("Suma")).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                        }
                        else
                            ((XmlElement)lataPosredniePauschal[i].SelectSingleNode("Suma")).SetAttribute("val", "0.00");
                    }
                }
                // The total is weighted: summed indirect ÷ summed base. Example: years (1000 ÷
                // 10000) and (3000 ÷ 10000) give 4000 ÷ 20000 = 20, not the average of the yearly
                // 10 and 30.
                if (SumValueBezp > 0 && ((XmlElement)_xmlDoc.DocumentElement.SelectSingleNode("//SzczegolowyBudzetProjektu/LiczycProcentyKP")).GetAttribute("val") == "T")
                {
                    double percent = SumaPodstawaKP > 0 ? SumaPosrednieKP / SumaPodstawaKP : 0;
                    percent *= 100;
                    percent = Math.Round(percent, 2, MidpointRounding.AwayFromZero);
                    RazemPosredniePauschal.SetAttribute("val", addZero(percent.ToString()).Replace(",", "."));
                }
                else
                    RazemPosredniePauschal.SetAttribute("val", "0.00");
                #endregion

                #region WSPOLPRACA PONADNARODOWA
                {
                    // Two flags checked in order: a transnational project copies KOSZTY OGÓŁEM;
                    // otherwise a project with a transnational component copies the first
                    // "Współpraca ponadnarodowa" category; otherwise all values become "0.00".
                    bool projPonadnarodowy = (_xmlDoc.SelectNodes("//Wniosek/DaneProjektu/ProjektPonadnarodowy[@val='T']").Count > 0) ? true : false;
                    bool projKomponPonadn = (_xmlDoc.SelectNodes("//Wniosek/DaneProjektu/ProjektZKomponentemPonadnarodowym[@val='T']").Count > 0) ? true : false;

                    // Each list holds every val attribute under its category, in document order,
                    // minus the first. Values are paired by index across the four lists, so the
                    // categories must share the same attribute layout.
                    XmlNodeList nodesRyczalt = szczegolowyBudzet.SelectNodes("(Kategoria[Kategoria/@val='Współpraca ponadnarodowa w Kosztach ogółem (4.1.4)']//@val)[position()>1]");
                    XmlNodeList nodes2Ryczalt = szczegolowyBudzet.SelectNodes("(Kategoria[Kategoria/@applyTo='Współpraca ponadnarodowa w Kosztach ogółem (4.1.4)']//@val)[position()>1]");
                    XmlNodeList nodesKOgolem = szczegolowyBudzet.SelectNodes("(Kategoria[Kategoria/@val='KOSZTY OGÓŁEM (4.1)']//@val)[position()>1]");
                    XmlNodeList nodesWspPonad = szczegolowyBudzet.SelectNodes("(Kategoria[Kategoria/@val='Współpraca ponadnarodowa'][1]//@val)[position()>1]");
                    // The loop length comes from the target list; the source list used by the
                    // chosen branch must have at least as many entries.
                    int ct = nodesRyczalt.Count;
                    for (int i = 0; i < ct; i++)
                    {
                        if (projPonadnarodowy)
                        {
                            nodesRyczalt[i].Value = nodesKOgolem[i].Value;
                        }
                        else
                            if (projKomponPonadn)
                        {
                            nodesRyczalt[i].Value = nodesWspPonad[i].Value;
                        }
                        else
                        {
                            nodesRyczalt[i].Value = "0.00";
                        }
                    }
                    // Ratio of the transnational value to KOSZTY OGÓŁEM, in percent, for every
                    // slot but the last, which this loop leaves unchanged. Example: when the
                    // values were copied from KOSZTY OGÓŁEM, every nonzero slot becomes 100.
                    for (int i = 0; i < ct; i++)
                    {
                        // 4.1.4 / 4.1
                        if (i < ct - 1)
                        {
                            double pozycja1 = 0;
                            double.TryParse(nodesRyczalt[i].Value.Replace(".", ","), out pozycja1);
                            double pozycja2 = 0;
                            double.TryParse(nodesKOgolem[i].Value.Replace(".", ","), out pozycja2);
                            // A zero or unparsable divisor gives 0 instead of dividing.
                            double wynik = (pozycja2 == 0 ? 0 : pozycja1 / pozycja2) * 100;
                            wynik = Math.Round(wynik, 2, MidpointRounding.AwayFromZero);
                            nodes2Ryczalt[i].Value = wynik.ToString().Replace(",", ".");
                        }
                    }

                    // Copies the freshly computed detailed figures into the summary budget; the
                    // return code is not checked here.
                    this.SynchroWithDetailedBudget(_xmlDoc);
                }
                #endregion
            }
        }

        /// <summary>
        /// Recalculates the summary budget rows: it normalizes and totals 4.2, 4.3, 4.3.1 and
        /// 4.3.2, derives 4.4 per year as 4.1 − 4.2 − 4.3, totals it, and writes the cost per
        /// participant. The 4.1 values must already hold the synced detailed-budget figures.
        /// </summary>
        public override void przeliczeniaBudzetu(XmlDocClass _xmlDoc)
        {
            XmlDocClass xmlDoc = _xmlDoc;

            XmlElement kategorieBudzetu = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku");
            XmlElement Koszty4_1 = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='4.1 Koszty ogółem (4.1.1 + 4.1.2)']");
            XmlElement Przychod4_2 = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='4.2 Przychód projektu']");
            XmlElement WnioskowaneDofinansowanie4_4 = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='4.4 Wnioskowane dofinansowanie [4.1 – (4.2 + 4.3 )]']");
            XmlElement WkladWlasny4_3 = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='4.3 Wkład własny']");
            XmlElement WkladWlasnyNiepieniezny4_3_1 = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='4.3.1 w tym wkład niepieniężny']");
            XmlElement WkladWlasnyPrywatny4_3_2 = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='4.3.2 w tym wkład prywatny']");

            double DLugoscKategorii4_2 = 0;
            double Lata4_2;
            // Each parsable revenue year is truncated to two decimals and stored with a dot.
            // Unparsable years are left unchanged and excluded from Ogolem.
            foreach (XmlNode rok in Przychod4_2.SelectNodes("Rok"))
            {
                Lata4_2 = 0;
                if (double.TryParse(cutDecimalText(((XmlElement)rok).GetAttribute("val").Replace(".", ",")), out Lata4_2))
                {
                    ((XmlElement)rok).SetAttribute("val", cutDecimalText(((XmlElement)rok).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                    DLugoscKategorii4_2 += Lata4_2;
                }
            }
            ((XmlElement)Przychod4_2.SelectSingleNode("Ogolem")).SetAttribute("val", DLugoscKategorii4_2.ToString().Replace(",", "."));

            {
                // The same truncate-and-total routine repeats for 4.3 and its two sub-rows; the
                // sub-rows are totalled on their own and not checked against 4.3.
                double DLugoscKategorii4_3 = 0;
                double Lata4_3;
                foreach (XmlNode rok in WkladWlasny4_3.SelectNodes("Rok"))
                {
                    Lata4_3 = 0;
                    if (double.TryParse(cutDecimalText(((XmlElement)rok).GetAttribute("val").Replace(".", ",")), out Lata4_3))
                    {
                        ((XmlElement)rok).SetAttribute("val", cutDecimalText(((XmlElement)rok).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                        DLugoscKategorii4_3 += Lata4_3;
                    }
                }
                ((XmlElement)WkladWlasny4_3.SelectSingleNode("Ogolem")).SetAttribute("val", DLugoscKategorii4_3.ToString().Replace(",", "."));

                #region nowe wartosci

                double DLugoscKategorii4_3_1 = 0;
                double Lata4_3_1;
                foreach (XmlNode rok in WkladWlasnyNiepieniezny4_3_1.SelectNodes("Rok"))
                {
                    Lata4_3_1 = 0;
                    if (double.TryParse(cutDecimalText(((XmlElement)rok).GetAttribute("val").Replace(".", ",")), out Lata4_3_1))
                    {
                        ((XmlElement)rok).SetAttribute("val", cutDecimalText(((XmlElement)rok).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                        DLugoscKategorii4_3_1 += Lata4_3_1;
                    }
                }
                ((XmlElement)WkladWlasnyNiepieniezny4_3_1.SelectSingleNode("Ogolem")).SetAttribute("val", DLugoscKategorii4_3_1.ToString().Replace(",", "."));
                double DLugoscKategorii4_3_2 = 0;
                double Lata4_3_2;
                foreach (XmlNode rok in WkladWlasnyPrywatny4_3_2.SelectNodes("Rok"))
                {
                    Lata4_3_2 = 0;
                    if (double.TryParse(cutDecimalText(((XmlElement)rok).GetAttribute("val").Replace(".", ",")), out Lata4_3_2))
                    {
                        ((XmlElement)rok).SetAttribute("val", cutDecimalText(((XmlElement)rok).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                        DLugoscKategorii4_3_2 += Lata4_3_2;
                    }
                }
                ((XmlElement)WkladWlasnyPrywatny4_3_2.SelectSingleNode("Ogolem")).SetAttribute("val", DLugoscKategorii4_3_2.ToString().Replace(",", "."));


                #endregion

                int Lata;

                // The year count comes from 4.1; rows 4.2, 4.3 and 4.4 must have at least as many
                // Rok elements, or the indexer returns null and the cast use throws.
                Lata = Koszty4_1.SelectNodes("Rok").Count;
                for (int i = 0; i < Lata; i++)
                {
                    double LataWartosc4_1 = 0;
                    double LataWartosc = 0;
                    // Any term that fails to parse counts as 0. Example: 4.1 of 100000, 4.2
                    // unparsable and 4.3 of 15000 gives 4.4 = 85000, written as raw double text
                    // without rounding.
                    if (double.TryParse(cutDecimalText(((XmlElement)Koszty4_1.SelectNodes("Rok")[i]).GetAttribute("val").Replace(".", ",")), out LataWartosc))
                    {
                        ((XmlElement)Koszty4_1.SelectNodes("Rok")[i]).SetAttribute("val", cutDecimalText(((XmlElement)Koszty4_1.SelectNodes("Rok")[i]).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                        LataWartosc4_1 += LataWartosc;
                    }
                    double LataPrzychod = 0;
                    if (double.TryParse(cutDecimalText(((XmlElement)Przychod4_2.SelectNodes("Rok")[i]).GetAttribute("val").Replace(".", ",")), out LataPrzychod))
                    {
                        ((XmlElement)Przychod4_2.SelectNodes("Rok")[i]).SetAttribute("val", cutDecimalText(((XmlElement)Przychod4_2.SelectNodes("Rok")[i]).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                        LataWartosc4_1 -= LataPrzychod;
                    }
                    double LataWkladWlasny = 0;
                    if (double.TryParse(cutDecimalText(((XmlElement)WkladWlasny4_3.SelectNodes("Rok")[i]).GetAttribute("val").Replace(".", ",")), out LataWkladWlasny))
                    {
                        ((XmlElement)WkladWlasny4_3.SelectNodes("Rok")[i]).SetAttribute("val", cutDecimalText(((XmlElement)WkladWlasny4_3.SelectNodes("Rok")[i]).GetAttribute("val").Replace(".", ",")).Replace(",", "."));
                        LataWartosc4_1 -= LataWkladWlasny;
                    }
                    ((XmlElement)WnioskowaneDofinansowanie4_4.SelectNodes("Rok")[i]).SetAttribute("val", LataWartosc4_1.ToString().Replace(",", "."));
                }

                // The 4.4 total sums the yearly values just written.
                double DLugoscKategorii4_1 = 0;
                double LataWartosc4_;
                foreach (XmlNode i in WnioskowaneDofinansowanie4_4.SelectNodes("Rok"))
                {
                    LataWartosc4_ = 0;
                    if (double.TryParse(((XmlElement)i).GetAttribute("val").Replace(".", ","), out LataWartosc4_))
                    {
                        DLugoscKategorii4_1 += LataWartosc4_;
                    }
                }
                ((XmlElement)WnioskowaneDofinansowanie4_4.SelectSingleNode("Ogolem")).SetAttribute("val", DLugoscKategorii4_1.ToString().Replace(",", "."));

                // Cost per participant = 4.1 Ogolem ÷ KlasyfikacjaProjektu Ogolem; with no
                // participants it stays 0. Example: 100000 ÷ 30 is truncated to "3333.33".
                double KosztNaUczestnika = 0;
                double temp1 = 0;
                if (!double.TryParse(((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/KlasyfikacjaProjektu/Ogolem")).GetAttribute("val").Replace(".", ","), out temp1))
                    temp1 = 0;
                double temp2 = 0;
                if (!double.TryParse(((XmlElement)Koszty4_1.SelectSingleNode("Ogolem")).GetAttribute("val").Replace(".", ","), out temp2))
                    temp2 = 0;
                if (temp1 > 0)
                    KosztNaUczestnika = temp2 / temp1;
                ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/BudzetProjektu/KosztNaUczestnika")).SetAttribute("val", cutDecimalText(KosztNaUczestnika.ToString()).Replace(",", "."));
            }
        }


        /// <summary>
        /// private val do przycinania drugiego miejsca po przecinku
        /// </summary>
        public string cutDecimalText(string str)
        {
            // Truncates the part after the first comma to two digits by trimming from the end of
            // the string. Example: "12,3456" becomes "12,34". Dot-decimal text is returned
            // unchanged, so callers convert dots to commas first.
            string[] tab = str.Split(',');
            if (tab.Length > 1 && tab[1].Length > 2)
            {
                int i = tab[1].Length - 2;
                str = str.Substring(0, str.Length - i);
            }
            return str;
        }

        /// <summary>
        /// Normalizes participant counts and recomputes their total. The listed fields pass through
        /// replaceEmptyToZero first, so the summed ones are read after being normalized.
        /// </summary>
        public override void Calculate_ProjectCharacteristics(XmlDocClass xmlDoc)
        {
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/Bezrobotni", xmlDoc);
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymOsobyDlugotrwaleBezrobotne", xmlDoc);
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/OsobyNieaktywneZawodowo", xmlDoc);
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymOsobyUczaceLubKsztalcaceSie", xmlDoc);
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/Zatrudnieni", xmlDoc);
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymRolnicy", xmlDoc);
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymSamozatrudnieni", xmlDoc);
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymZatrudnieniWMikroprzedsiebiorstwach", xmlDoc);
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymZatrudnieniWMalychPrzedsiebiorstwach", xmlDoc);
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymZatrudnieniWSrednichPrzedsiebiorstwach", xmlDoc);
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymZatrudnieniWDuzychPrzedsiebiorstwach", xmlDoc);
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymZatrudnieniWAdministracjiPublicznej", xmlDoc);
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymZatrudnieniWOrganizacjachPozarzadowych", xmlDoc);
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymPracownicyWGorszymPolozeniu", xmlDoc);
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymCzlonkowieMniejszosciEtnicznychINarodowych", xmlDoc);
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymMigranci", xmlDoc);
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymOsobyNiepelnosprawne", xmlDoc);
            replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymOsobyZTerenowWiejskich", xmlDoc);
            // Only three top-level groups are summed; the WTym sub-counts are normalized but not
            // added. Example: 10 + 5 + 20 gives Ogolem 35.
            int suma = 0;
            suma += XmlDocGetInt("//Wniosek/KlasyfikacjaProjektu/Bezrobotni", xmlDoc);
            suma += XmlDocGetInt("//Wniosek/KlasyfikacjaProjektu/OsobyNieaktywneZawodowo", xmlDoc);
            suma += XmlDocGetInt("//Wniosek/KlasyfikacjaProjektu/Zatrudnieni", xmlDoc);
            XmlDocSetInt("//Wniosek/KlasyfikacjaProjektu/Ogolem", suma, xmlDoc);
        }

        /// <summary>
        /// Copies the detailed budget's figures into the summary budget and links schedule stages
        /// to tasks. It returns -1 for a null document, -2 if anything throws (writes made before
        /// the failure stay in place) and 0 on success.
        /// </summary>
        public override int SynchroWithDetailedBudget(XmlDocClass _xmlDoc)
        {
            if (_xmlDoc == null)
            {
                return -1;
            }

            XmlDocClass xmlDoc = _xmlDoc;

            try
            {
                XmlElement kategorieBudzetu = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku");
                XmlElement KosztyOgolem41 = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='4.1 Koszty ogółem (4.1.1 + 4.1.2)']");
                XmlElement KosztyBezposrednie411 = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='4.1.1 Koszty bezpośrednie']");
                XmlElement KosztyPosrednie412 = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='4.1.2 Koszty pośrednie']");
                XmlElement KosztyPosredniePauschal = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='rozliczane ryczałtem 4.1.2/(4.1.1-4.1.3)']");
                XmlElement KosztyCrossfinancing413 = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='4.1.3 Cross-financing w kosztach ogółem']");
                XmlElement KosztyAttributeCrossfinancing = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='jako % wartości projektu ogółem (4.1.3/4.1)']");

                XmlElement szczegolowyBudzet = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu");
                XmlElement kategoriaKosztyOgolem = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY OGÓŁEM (4.1)']");
                XmlElement kategoriaKosztyBezposrednie = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY BEZPOŚREDNIE (4.1.1)']");
                XmlElement kategoriaKosztyPosrednie = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY POŚREDNIE (4.1.2)']");
                XmlElement kategoriaKosztyPosredniePauschal = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='Koszty pośrednie rozliczane ryczałtem']");
                XmlElement kategoriaCrossfinancing = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='Cross-financing w Kosztach ogółem (4.1.3)']");
                XmlElement kategoriaCrossfinancing2applyTo = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@applyTo='Cross-financing w Kosztach ogółem (4.1.3)']");

                // Tasks in both budgets are paired purely by position: the i-th task in the
                // detailed budget feeds the i-th task row in the summary. A shorter summary list
                // gives a null and ends in -2.
                XmlNodeList zadaniaBudzet = kategorieBudzetu.SelectNodes("Kategoria[Kategoria/@desc='Zadanie']");
                XmlNodeList zadania = szczegolowyBudzet.SelectNodes("Kategoria[Kategoria/@desc='Zadanie']");
                // The schedule's first two stages are excluded, so their task descriptions are
                // offset by one from the task index used below.
                XmlNodeList zadaniaHarmonogram = xmlDoc.DocumentElement.SelectNodes("//Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[position()>2]/Etap[1]/Opis");

                int lata = kategoriaKosztyOgolem.SelectNodes("Rok").Count;

                for (int i = 0, dlugosc = zadania.Count; i < dlugosc; i++)
                {
                    // A task without a guid is not copied; its summary row and schedule stage keep
                    // their old values.
                    if (((XmlElement)zadania[i]).GetAttribute("guid").Length > 0)
                    {
                        XmlNodeList lataZadania = zadania[i].SelectNodes("Rok");
                        XmlNodeList lataZadaniaBudzet = zadaniaBudzet[i].SelectNodes("Rok");
                        XmlElement wartoscZadania = (XmlElement)zadania[i].SelectSingleNode("Razem");
                        XmlElement wartoscZadaniaBudzet = (XmlElement)zadaniaBudzet[i].SelectSingleNode("Ogolem");
                        XmlElement nazwaZadania = (XmlElement)zadania[i].SelectSingleNode("Kategoria");
                        XmlElement nazwaZadaniaBudzet = (XmlElement)zadaniaBudzet[i].SelectSingleNode("Kategoria");

                        nazwaZadaniaBudzet.SetAttribute("val", nazwaZadania.GetAttribute("val"));
                        wartoscZadaniaBudzet.SetAttribute("val", wartoscZadania.GetAttribute("val").Replace(",", "."));
                        // Task 0 has no schedule stage. Task i maps to stage entry i−1 (example:
                        // task 1 maps to the third stage), receiving the task name and the
                        // guidZadanie that UsunZadanie later looks up. Errors, such as too few
                        // stages, are ignored for that task only.
                        if (i > 0)
                            try
                            {
                                ((XmlElement)zadaniaHarmonogram[i - 1]).SetAttribute("val", nazwaZadania.GetAttribute("val"));
                                ((XmlElement)zadaniaHarmonogram[i - 1].ParentNode.ParentNode).SetAttribute("guidZadanie", ((XmlElement)zadania[i]).GetAttribute("guid"));
                            }
                            catch (Exception)
                            { }

                        // Year count from the detailed KOSZTY OGÓŁEM; every summary and detailed
                        // row below is indexed up to it.
                        for (int j = 0; j < lata; j++)
                        {
                            ((XmlElement)lataZadaniaBudzet[j]).SetAttribute("val", ((XmlElement)lataZadania[j].SelectSingleNode("Suma")).GetAttribute("val"));
                        }
                    }
                }

                XmlNodeList lataKoszty41 = KosztyOgolem41.SelectNodes("Rok");
                XmlNodeList lataKosztySzczegOgolem = kategoriaKosztyOgolem.SelectNodes("Rok");
                XmlElement wartoscKosztyOgolem41 = (XmlElement)KosztyOgolem41.SelectSingleNode("Ogolem");
                XmlElement wartoscKosztySzczegOgolem = (XmlElement)kategoriaKosztyOgolem.SelectSingleNode("Razem");
                // Each summary Ogolem takes the matching detailed Razem, with a comma turned into
                // a dot.
                wartoscKosztyOgolem41.SetAttribute("val", wartoscKosztySzczegOgolem.GetAttribute("val").Replace(",", "."));

                XmlNodeList lataKostyBezposrednie = KosztyBezposrednie411.SelectNodes("Rok");
                XmlNodeList lataKosztySzczegBezposrednie = kategoriaKosztyBezposrednie.SelectNodes("Rok");
                XmlElement wartoscKosztyBezposrednie = (XmlElement)KosztyBezposrednie411.SelectSingleNode("Ogolem");
                XmlElement wartoscKosztySzczegBezposrednie = (XmlElement)kategoriaKosztyBezposrednie.SelectSingleNode("Razem");
                wartoscKosztyBezposrednie.SetAttribute("val", wartoscKosztySzczegBezposrednie.GetAttribute("val").Replace(",", "."));

                XmlNodeList lataKosztyPosrednie = KosztyPosrednie412.SelectNodes("Rok");
                XmlNodeList lataKosztySzczegPosrednie = kategoriaKosztyPosrednie.SelectNodes("Rok");
                XmlElement wartoscKosztyPosrednie = (XmlElement)KosztyPosrednie412.SelectSingleNode("Ogolem");
                XmlElement wartoscKosztySzczegPosrednie = (XmlElement)kategoriaKosztyPosrednie.SelectSingleNode("Razem");
                wartoscKosztyPosrednie.SetAttribute("val", wartoscKosztySzczegPosrednie.GetAttribute("val").Replace(",", "."));

                XmlNodeList lataKosztyPosredniePauschal = KosztyPosredniePauschal.SelectNodes("Rok");
                XmlNodeList lataKosztySzczegPosredniePauschal = kategoriaKosztyPosredniePauschal.SelectNodes("Rok");
                XmlElement wartoscKosztyPosredniePauschal = (XmlElement)KosztyPosredniePauschal.SelectSingleNode("Ogolem");
                XmlElement wartoscKosztySzczegPosredniePauschal = (XmlElement)kategoriaKosztyPosredniePauschal.SelectSingleNode("Razem");
                wartoscKosztyPosredniePauschal.SetAttribute("val", wartoscKosztySzczegPosredniePauschal.GetAttribute("val").Replace(",", "."));

                XmlNodeList lataKosztyCrossfinancing = KosztyCrossfinancing413.SelectNodes("Rok");
                XmlNodeList lataKosztySzczegCrossfinancing = kategoriaCrossfinancing.SelectNodes("Rok");
                XmlElement wartoscKosztyCrossfinancing = (XmlElement)KosztyCrossfinancing413.SelectSingleNode("Ogolem");
                XmlElement wartoscKosztySzczegCrossfinancing = (XmlElement)kategoriaCrossfinancing.SelectSingleNode("Razem");
                wartoscKosztyCrossfinancing.SetAttribute("val", wartoscKosztySzczegCrossfinancing.GetAttribute("val").Replace(",", "."));

                XmlNodeList lataCrossfinancingAttribute = KosztyAttributeCrossfinancing.SelectNodes("Rok");
                XmlNodeList lataCrossfinancing = kategoriaCrossfinancing2applyTo.SelectNodes("Rok");
                XmlElement wartoscCrossfinancingAttribute = (XmlElement)KosztyAttributeCrossfinancing.SelectSingleNode("Ogolem");
                XmlElement wartoscCrossfinancing = (XmlElement)kategoriaCrossfinancing2applyTo.SelectSingleNode("Razem");
                wartoscCrossfinancingAttribute.SetAttribute("val", wartoscCrossfinancing.GetAttribute("val").Replace(",", "."));

                XmlElement kategoriaWkladPrywatny = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='Wkład prywatny']");
                XmlElement WkladPrywatny432 = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='4.3.2 w tym wkład prywatny']");
                XmlElement wartoscWkladPrywatny = (XmlElement)WkladPrywatny432.SelectSingleNode("Ogolem");
                XmlElement wartoscSzczegWkladPrywatny = (XmlElement)kategoriaWkladPrywatny.SelectSingleNode("Razem");
                // The private contribution and transnational totals are copied without the
                // comma-to-dot replacement used for the other rows.
                wartoscWkladPrywatny.SetAttribute("val", wartoscSzczegWkladPrywatny.GetAttribute("val"));
                XmlNodeList lataWkladPrywatny = WkladPrywatny432.SelectNodes("Rok");
                XmlNodeList lataSzczegWkladPrywatny = kategoriaWkladPrywatny.SelectNodes("Rok");

                XmlElement kategoriaWspolpracaPonadnarodowa = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@val='Współpraca ponadnarodowa w Kosztach ogółem (4.1.4)']");
                XmlNodeList lataSzczegWspolpracaPonadnarodowa = kategoriaWspolpracaPonadnarodowa.SelectNodes("Rok");
                XmlElement kategoriaWspolpracaPonadnarodowaApplyTo = (XmlElement)szczegolowyBudzet.SelectSingleNode("Kategoria[Kategoria/@applyTo='Współpraca ponadnarodowa w Kosztach ogółem (4.1.4)']");
                XmlNodeList lataSzczegWspolpracaPonadnarodowaApplyTo = kategoriaWspolpracaPonadnarodowaApplyTo.SelectNodes("Rok");
                XmlElement WspolpracaPonadnarodowa414 = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='4.1.4 Współpraca ponadnarodowa w kosztach ogółem']");
                XmlNodeList lataWspolpracaPonadnarodowa = WspolpracaPonadnarodowa414.SelectNodes("Rok");
                XmlElement WspolpracaPonadnarodowaAttribute = (XmlElement)kategorieBudzetu.SelectSingleNode("Kategoria[Kategoria/@val='jako % wartości projektu ogółem (4.1.4/4.1)']");
                XmlNodeList lataWspolpracaPonadnarodowaAttribute = WspolpracaPonadnarodowaAttribute.SelectNodes("Rok");
                ((XmlElement)WspolpracaPonadnarodowa414.SelectSingleNode("Ogolem")).SetAttribute("val", ((XmlElement)kategoriaWspolpracaPonadnarodowa.SelectSingleNode("Razem")).GetAttribute("val"));
                ((XmlElement)WspolpracaPonadnarodowaAttribute.SelectSingleNode("Ogolem")).SetAttribute("val", ((XmlElement)kategoriaWspolpracaPonadnarodowaApplyTo.SelectSingleNode("Razem")).GetAttribute("val"));

                // Yearly values go from each detailed Rok/Suma to the summary Rok val, for the
                // same rows as the totals above.
                for (int k = 0; k < lata; k++)
                {
                    ((XmlElement)lataKoszty41[k]).SetAttribute("val", ((XmlElement)lataKosztySzczegOgolem[k].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)lataKostyBezposrednie[k]).SetAttribute("val", ((XmlElement)lataKosztySzczegBezposrednie[k].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)lataKosztyPosrednie[k]).SetAttribute("val", ((XmlElement)lataKosztySzczegPosrednie[k].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)lataKosztyPosredniePauschal[k]).SetAttribute("val", ((XmlElement)lataKosztySzczegPosredniePauschal[k].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)lataKosztyCrossfinancing[k]).SetAttribute("val", ((XmlElement)lataKosztySzczegCrossfinancing[k].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)lataCrossfinancingAttribute[k]).SetAttribute("val", ((XmlElement)lataCrossfinancing[k].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)lataWkladPrywatny[k]).SetAttribute("val", ((XmlElement)lataSzczegWkladPrywatny[k].SelectSingleNode("Suma")).GetAttribute("val").Replace(",", "."));
                    ((XmlElement)lataWspolpracaPonadnarodowa[k]).SetAttribute("val", ((XmlElement)lataSzczegWspolpracaPonadnarodowa[k].SelectSingleNode("Suma")).GetAttribute("val"));
                    ((XmlElement)lataWspolpracaPonadnarodowaAttribute[k]).SetAttribute("val", ((XmlElement)lataSzczegWspolpracaPonadnarodowaApplyTo[k].SelectSingleNode("Suma")).GetAttribute("val"));
                }
            }
            catch (Exception)
            {
                // Any missing category or Rok (a null cast use) lands here, so callers see -2
                // instead of an exception.
                return -2;
            }
            return 0;
        }

        /// <summary>
        /// Aktualizacja lat budżetu projektu na podstawie okresu realizacji projektu.
        /// </summary>
        protected void wyliczanieLatBudzetu(XmlDocClass _xmlDoc)
        {
            // Resizes the summary budget's year columns to the project period. Depending on how
            // the dates moved, it trims trailing years, appends years, or rebuilds all columns and
            // then moves old values into matching new columns.
            XmlDocClass xmlDoc = _xmlDoc;
            // inneXmlDoc is created before any change and read at the end as the old side of the
            // column matching.
            XmlDocClass inneXmlDoc = new XmlDocClass((XmlDocument)_xmlDoc);

            XmlElement okresRealizacji = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/OkresRealizacjiProjektu");
            DateTime dataOd;
            // Both dates accept yyyy-MM-dd or dd.MM.yyyy; a date in neither format leaves the
            // budget unchanged.
            if (!DateTime.TryParseExact((((XmlElement)okresRealizacji.SelectSingleNode("DataOd"))).GetAttribute("val"),
                new string[] { "yyyy-MM-dd", "dd.MM.yyyy" },
                null, System.Globalization.DateTimeStyles.None,
                out dataOd))
            {
                return;
            }

            DateTime dataDo;
            if (!DateTime.TryParseExact((((XmlElement)okresRealizacji.SelectSingleNode("DataDo"))).GetAttribute("val"),
                new string[] { "yyyy-MM-dd", "dd.MM.yyyy" },
                null, System.Globalization.DateTimeStyles.None,
                out dataDo))
            {
                return;
            }

            // With no recorded previous period, the current dates count as previous. Neither trim
            // nor extend condition holds then, so the first run takes the full rebuild path.
            DateTime dataOdOld = _xmlDoc.LastDataOd ?? dataOd;
            DateTime dataDoOld = _xmlDoc.LastDataDo ?? dataDo;

            // A start after the end leaves the budget unchanged.
            if (dataOd > dataDo)
            {
                return;
            }

            // Calendar years touched by the period, counting both ends. Example: a period from
            // October of one year to March two years later gives 3.
            int lata = 1 + dataDo.Year - dataOd.Year;
            XmlNodeList kategoriaWydatku = xmlDoc.DocumentElement.SelectNodes("Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria");

            // Same start and an earlier end: trailing years are removed and the method returns
            // without refreshing year headers.
            if (dataOd == dataOdOld && dataDo < dataDoOld)
            {
                // Difference in calendar years, so moving the end within the same year removes
                // nothing. Example: an end one year earlier removes the last Rok of every
                // category.
                int dodaj = dataDoOld.Year - dataDo.Year;
                foreach (XmlNode nodeCategory in kategoriaWydatku)
                {
                    XmlNodeList lat = nodeCategory.SelectNodes("Rok");
                    int latCount = lat.Count;
                    for (int i = latCount; i > latCount - dodaj; i--)
                    {
                        nodeCategory.RemoveChild(lat[i - 1]);
                    }
                }
                return;
            }

            //Ile dodać
            if (dataOd == dataOdOld && dataDo > dataDoOld)
            {
                // Same start and a later end: for each new year, every category gets a clone of
                // its first Rok appended after its last one.
                for (int latc = dataDo.Year - dataDoOld.Year, i = 1; i < latc + 1; i++)
                {
                    int j = 0;
                    XmlNodeList nodesCategoriaWydatku = xmlDoc.DocumentElement.SelectNodes("Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria");
                    foreach (XmlNode list in nodesCategoriaWydatku)
                    {
                        // Each clone is a copy of the category's first year with val set to "0";
                        // its other attributes are kept.
                        XmlElement xmlLista = (XmlElement)(list.SelectSingleNode("Rok")).Clone();
                        xmlLista.SetAttribute("val", "0");
                        // Only categories after the third also have their child values zeroed;
                        // clones in the first three keep the first year's child values.
                        if (j > 2)
                        {
                            XmlNodeList nodesList = xmlLista.ChildNodes;
                            foreach (XmlNode node in nodesList)
                            {
                                ((XmlElement)node).SetAttribute("val", "0");
                            }
                        }
                        // A category marked break="1" passes that mark to each new year.
                        if (((XmlElement)list).GetAttribute("break") == "1")
                        {
                            xmlLista.SetAttribute("break", "1");
                        }

                        XmlNodeList nodes = list.SelectNodes("Rok");
                        XmlNode after = nodes[nodes.Count - 1];
                        list.InsertAfter(xmlLista, after);
                        j++;
                    }

                }
                uzupelnijNaglowikiLat_Budzet(_xmlDoc);
                return;
            }
            // Any other change (a moved start, or the first run) rebuilds: every category is cut
            // down to its first Rok, then grown back to the full year count.
            foreach (XmlNode list in kategoriaWydatku)
            {
                XmlNodeList nodes = list.SelectNodes("Rok");
                int dlugosc = nodes.Count;
                for (int i = dlugosc; i > 1; i--)
                {
                    list.RemoveChild(nodes[i - 1]);
                }
            }
            // Ends with exactly lata years per category. Example: lata 3 keeps the first Rok and
            // adds two clones.
            for (int y = 0; y < lata; y++)
            {
                int j = 0;
                XmlNodeList nodesKategoria = xmlDoc.DocumentElement.SelectNodes("Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria");
                foreach (XmlNode list in nodesKategoria)
                {
                    // The kept first year is zeroed (val and children) only in categories after
                    // the third; the first three keep their values.
                    if (y == 0)
                    {
                        XmlElement rok = (XmlElement)list.SelectSingleNode("Rok");
                        if (j > 2)
                        {
                            rok.SetAttribute("val", "0");

                            XmlNodeList childs = rok.ChildNodes;
                            foreach (XmlNode child in childs)
                            {

                                ((XmlElement)child).SetAttribute("val", "0");
                            }
                        }
                    }
                    else
                    {
                        // Later years clone the first one; for categories after the third only the
                        // children are zeroed, which leaves val at the 0 set in the first round.
                        XmlElement rok = (XmlElement)(list.SelectSingleNode("Rok")).Clone();
                        if (j > 2)
                        {


                            XmlNodeList childs = rok.ChildNodes;
                            foreach (XmlNode child in childs)
                            {
                                ((XmlElement)child).SetAttribute("val", "0");
                            }
                        }

                        if (((XmlElement)list).GetAttribute("break") == "1")
                        {
                            rok.SetAttribute("break", "1");
                        }

                        XmlNodeList nodes = list.SelectNodes("Rok");
                        XmlNode after = nodes[nodes.Count - 1];
                        list.InsertAfter(rok, after);

                    }
                    j++;


                }
            }
            // Year headers are refreshed before the matching loop, so the new side's key values
            // are current when compared.
            uzupelnijNaglowikiLat_Budzet(_xmlDoc);

            // Moves old values into the rebuilt columns. The second category's Rok val is the key:
            // when an old column's key equals a new column's key, every category's val in that old
            // column is copied into the new one. Example: old keys [A, B] and new keys [B, C] copy
            // old column 2 into new column 1.
            for (int i = inneXmlDoc.Wniosek.SelectNodes("BudzetProjektu/KategoriaWydatku/Kategoria[2]/Rok").Count; i >= 1; i--)
            {
                string val = ((XmlAttribute)inneXmlDoc.Wniosek.SelectSingleNode(string.Format("BudzetProjektu/KategoriaWydatku/Kategoria[2]/Rok[{0}]/@val", i))).Value;

                for (int j = xmlDoc.Wniosek.SelectNodes("BudzetProjektu/KategoriaWydatku/Kategoria[2]/Rok").Count; j >= 1; j--)
                {
                    string wartoscZewnetrzna = ((XmlAttribute)xmlDoc.Wniosek.SelectSingleNode(string.Format("BudzetProjektu/KategoriaWydatku/Kategoria[2]/Rok[{0}]/@val", j))).Value;

                    if (val == wartoscZewnetrzna)
                    {
                        XmlNodeList listaStarychLat = inneXmlDoc.Wniosek.SelectNodes(string.Format("BudzetProjektu/KategoriaWydatku/Kategoria/Rok[{0}]/@val", i));
                        XmlNodeList listaNowychLat = xmlDoc.Wniosek.SelectNodes(string.Format("BudzetProjektu/KategoriaWydatku/Kategoria/Rok[{0}]/@val", j));
                        // Values are copied only when both columns hold the same number of val
                        // attributes, so categories are paired by order; only each Rok's own val
                        // moves, not its children.
                        if (listaStarychLat.Count == listaNowychLat.Count)
                        {
                            for (int z = 0; z < listaStarychLat.Count; z++)
                            {

                                ((XmlAttribute)listaNowychLat[z]).Value = ((XmlAttribute)listaStarychLat[z]).Value;
                            }
                        }
                    }
                }
            }
        }
    }
}
