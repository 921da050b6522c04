/*
 * Converts an application form held in an XmlDocClass into a KSI structure, and later extracts
 * that structure as a standalone KSI document. convert attaches a KSIInfo element holding a copy
 * of an empty KSI template when the form has none. It then fills that copy from the form: header
 * numbers, project codes and amounts, realisation places, classification and beneficiary data,
 * plus a computed funding percentage and cross-financing flag. toPureKSI refreshes the same
 * subtree, reformats dates and drops project type, copies it into a new document, prunes optional
 * elements and wraps the transformed result in a Dokumenty root. Dictionaries, the template path,
 * the removal transform and its argument list all come from GWASession.CurrentEngine.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Xsl;

namespace GWA.KSI
{
    public class KSIConverter109 : KSIConverter
    {

        /// <summary>
        /// Whether the form's Wniosek already has a KSIInfo child picks between a first conversion
        /// and a refresh. On the first run the empty template is loaded from WorkDir combined with
        /// KSIPustyWniosek and attached, and the validation rules are merged. Later runs skip those
        /// two steps, so the subtree and the rules are not added twice, and only merge dictionaries
        /// and rewrite the data.
        /// </summary>
        public override void convert(XmlDocClass source)
        {
            XmlDocument setKSI = GWASession.CurrentEngine.KSISlowniki;            
            XmlNode destination = source.Wniosek.SelectSingleNode("KSIInfo");

            if (destination == null)
            {
                XmlDocument ksiEmpty = new XmlDocument();
                using (System.Xml.XmlReader reader = GWAApp.CreateXmlReader(System.IO.Path.Combine(GWASession.CurrentEngine.WorkDir, GWASession.CurrentEngine.KSIPustyWniosek)))
                    ksiEmpty.Load(reader);
                // setConstants edits the template before addKSIInfo copies it, so the attached
                // Wniosek already carries ProgramOperacyjny = POKL.00.00.00.
                setConstants(ksiEmpty);
                addKSIInfo(source, ksiEmpty);
                addDictionary(source, setKSI);
                addValidation(source);
                // This must follow addKSIInfo: KSIInfo/Wniosek exists only after that append, and
                // a null destination would make copyData throw on its first SelectSingleNode.
                updateXml(source, source.Wniosek.SelectSingleNode("KSIInfo/Wniosek"));               
            }
            else
            {
                addDictionary(source, setKSI);
                updateXml(source, source.Wniosek.SelectSingleNode("KSIInfo/Wniosek"));               
            }           
        }

        /// <summary>
        /// Appends every ROOT/SnTValidation from the KSI validation set to the generator's
        /// validation document. That document is shared by every form of the generator, so the
        /// rules are appended only once.
        /// </summary>
        private void addValidation(XmlDocClass source)
        {
            // Nothing in this method sets ksi='true', so the guard depends on the rules copied
            // from KSIWalidacje carrying that attribute themselves.
            if (source.CurrGen.Walidacje.SelectSingleNode("ROOT/SnTValidation[@ksi='true']") != null) return;
            XmlNodeList validations = source.CurrGen.KSIWalidacje.SelectNodes("ROOT/SnTValidation");
            XmlDocumentFragment df;
            foreach (XmlNode node in validations)
            {
                // Each rule is re-parsed from its OuterXml into a fragment owned by Walidacje,
                // because a node belonging to the KSIWalidacje document cannot be appended to
                // another document as it is.
                df = source.CurrGen.Walidacje.CreateDocumentFragment();
                df.InnerXml = node.OuterXml;
                source.CurrGen.Walidacje.SelectSingleNode("ROOT").AppendChild(df);
            }
        }
        /// <summary>
        /// Zwraca XmlDocumet zawierajacy sam wniosek bez dodatkowych elementow dll Applikacji
        /// </summary>
        /// <param name="ksiXML">Przetworzony dokument XML</param>
        /// <returns></returns>
        public override XmlDocument toPureKSI(XmlDocClass ksiXML)
        {

            // The returned document has no root when the form has no KSIInfo/Wniosek. updateXml,
            // changeDatesFormat and removeProjectType change the live subtree inside the form, so
            // the form's own KSIInfo also ends up with converted dates and without TypProjektu. A
            // second call leaves dates alone, because changeDateFormat passes through values
            // without dots.
            XmlDocument ksiDoc = new XmlDocument();
            XmlNode wniosek = ksiXML.Wniosek.SelectSingleNode("KSIInfo/Wniosek");

            if (wniosek != null)
            {
                updateXml(ksiXML, wniosek);
                changeDatesFormat(wniosek);
                removeProjectType(wniosek);
                // LoadXml makes an independent copy, so the removals that follow change only the
                // returned document and not the form.
                ksiDoc.LoadXml(wniosek.OuterXml);
                // Order matters: removeNotObligatory selects paths starting at a Wniosek root, and
                // removeValAttributes replaces that root with Dokumenty, after which those paths
                // would find nothing.
                removeNotObligatory(ksiDoc);
                removeValAttributes(ksiDoc);
            }
            
            return ksiDoc;
             
        }


        /// <summary>
        /// Optional elements are removed from the copy when their val is missing or empty:
        /// NrLokalu, Telefon and Fax in the beneficiary address, and Powiat and Gmina in each
        /// Miejsce. Beneficjent/Adres and Wniosek/DaneProjektu must exist, because the casts are
        /// used without null checks.
        /// </summary>
        private void removeNotObligatory(XmlDocument ksiDoc)
        {
            XmlElement addr = (XmlElement) ksiDoc.SelectSingleNode("Wniosek/Beneficjent/Adres");

            XmlElement nrLokalu = (XmlElement)addr.SelectSingleNode("NrLokalu");
            checkIfEmpty(nrLokalu, addr);
            XmlElement tel = (XmlElement)addr.SelectSingleNode("Telefon");
            checkIfEmpty(tel, addr);
            XmlElement fax = (XmlElement)addr.SelectSingleNode("Fax");
            checkIfEmpty(fax, addr);

            XmlNodeList rrNodes = ksiDoc.SelectNodes("Wniosek/MiejscaRealProjektu/Miejsce");
            if (rrNodes != null)
            {
                XmlElement powiat;
                XmlElement gmina;
                foreach (XmlNode node in rrNodes)
                {
                    powiat = (XmlElement)node.SelectSingleNode("Powiat");
                    gmina = (XmlElement)node.SelectSingleNode("Gmina");
                    checkIfEmpty(powiat, (XmlElement)node);
                    checkIfEmpty(gmina, (XmlElement)node);
                }

            }
            XmlElement dane = (XmlElement)ksiDoc.SelectSingleNode("Wniosek/DaneProjektu");
            // Dzialanie is always written as POKL.p.a.00 and Poddzialanie as POKL.p.a.s. They
            // match exactly when the sub-action number is "00", for example when the form's
            // Poddzialanie is empty. Poddzialanie is then dropped as redundant.
            if (dane.SelectSingleNode("Dzialanie/@val").Value == dane.SelectSingleNode("Poddzialanie/@val").Value)
            {
                dane.RemoveChild(dane.SelectSingleNode("Poddzialanie"));
            }
        }

        /// <summary>
        /// GetAttribute returns an empty string for a missing attribute, so an absent val and an
        /// empty val both lead to removal. element must not be null, because the call on it would
        /// throw before any check.
        /// </summary>
        private void checkIfEmpty(XmlElement element, XmlElement parent)
        {
            if (element.GetAttribute("val") == null
                 || element.GetAttribute("val").Length < 1)
            {
                parent.RemoveChild(element);
            }
        }
        /// <summary>
        /// Removes TypProjektu from DaneProjektu on the form's own subtree. Both elements must be
        /// present, or RemoveChild or SelectSingleNode fails.
        /// </summary>
        private void removeProjectType(XmlNode wniosek)
        {


            XmlNode dane = wniosek.SelectSingleNode("DaneProjektu");
            XmlNode typProj = dane.SelectSingleNode("TypProjektu");
            dane.RemoveChild(typProj);
        }

        private void changeDatesFormat(XmlNode wniosek)
        {
            string dataPrzy = wniosek.SelectSingleNode("Naglowek/DataPrzyjecia/@val").Value;
            wniosek.SelectSingleNode("Naglowek/DataPrzyjecia/@val").Value = changeDateFormat(dataPrzy);

            string dataRozp = wniosek.SelectSingleNode("DaneProjektu/DataRozpRealizacji/@val").Value;
            wniosek.SelectSingleNode("DaneProjektu/DataRozpRealizacji/@val").Value = changeDateFormat(dataRozp);

            string dataZakon = wniosek.SelectSingleNode("DaneProjektu/DataZakonRealizacji/@val").Value;
            wniosek.SelectSingleNode("DaneProjektu/DataZakonRealizacji/@val").Value = changeDateFormat(dataZakon);


        }

        /// <summary>
        /// Reverses a dot-separated day.month.year value into year-month-day. For example
        /// "05.01.2010" splits into 05, 01 and 2010 and becomes "2010-01-05". Empty strings and
        /// anything that does not split into exactly three pieces are returned unchanged.
        /// </summary>
        private string changeDateFormat(string date)
        {
            if (date.Length > 0)
            {
                string[] parts = date.Split('.');
                if (parts.Length == 3)
                {
                    return parts[2] + "-" + parts[1] + "-" + parts[0];
                }
            }
            return date;
        }

        /// <summary>
        /// Runs the removal transform, then replaces the output's XML declaration with a Dokumenty
        /// root that carries a creation timestamp. The text is split at the first '&gt;' only. The
        /// transform output must therefore begin with its XML declaration, which this split drops,
        /// followed by the Wniosek element.
        /// </summary>
        private void removeValAttributes(XmlDocument ksiDoc)
        {
            string openTag;
            string closeTag;
            string[] parts;
            // DateTime.Now.ToString() uses the current culture, so the dataUtworzenia format
            // depends on the server's culture settings.
            openTag = "<Dokumenty xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" idSystemuLokalnego=\"idSystemuLokalnego0\" dataUtworzenia=\"" + DateTime.Now.ToString() + "\">";
            closeTag = "</Dokumenty>";
            // The transform and its default XsltArgumentList are taken from the current engine on
            // each call, so the output follows whatever that engine holds.
            XslCompiledTransform trans = GWASession.CurrentEngine.xslKSIUsunTransform;
            XsltArgumentList args = GWASession.CurrentEngine.Methods.GetDefaultArgumentList();
            StringBuilder sb = new StringBuilder();
            using (System.IO.StringWriter sw = new System.IO.StringWriter(sb))
            {
                trans.Transform(ksiDoc, args, sw);
                sw.Close();
            }
            // A limit of 2 splits only at the first '>'. Any later '>' characters stay inside
            // parts[1]. For example, "<?xml version='1.0'?><Wniosek>..." gives parts[1] =
            // "<Wniosek>...".
            parts = sb.ToString().Split(new char[] { '>' }, 2);
            // parts[1] is the whole Wniosek element, so the new root wraps it.
            ksiDoc.LoadXml(openTag + parts[1] + closeTag);


        }

        /// <summary>
        /// Builds KSIInfo with visible="N" and only="N" in the form's document and fills it with a
        /// copy of the template's Dokumenty/Wniosek. It then appends KSIInfo under the form's
        /// Dokumenty/Wniosek, so the result is nested as Dokumenty/Wniosek/KSIInfo/Wniosek. The
        /// template must contain Dokumenty/Wniosek.
        /// </summary>
        private void addKSIInfo(XmlDocument source, XmlDocument empty)
        {
            XmlElement element = source.CreateElement("KSIInfo");
            XmlAttribute vis = source.CreateAttribute("visible");
            vis.Value = "N";
            element.Attributes.Append(vis);

            XmlAttribute only = source.CreateAttribute("only");
            only.Value = "N";
            element.Attributes.Append(only);

            XmlNode node = empty.SelectSingleNode("Dokumenty/Wniosek").CloneNode(true);
            XmlDocumentFragment df = source.CreateDocumentFragment();
            // The clone still belongs to the template document, so it goes across as text that the
            // fragment re-parses in the form's document.
            df.InnerXml = node.OuterXml;

            element.AppendChild(df);
            source.SelectSingleNode("Dokumenty/Wniosek").AppendChild(element);
        }
        /// <summary>
        /// copyData must run first: calculate reads WnioskDofinansowanie and WartoscOgolem, which
        /// processProjectData has just written into the destination.
        /// </summary>
        private void updateXml(XmlDocClass source, XmlNode destination)
        {
            copyData(source,destination);
            calculate(source,destination);            
        }

        /// <summary>
        /// Computes ProcentDofinansowania as the requested funding divided by the total value,
        /// times 100. Both values have their '.' turned into ',' before double.Parse, which uses
        /// the current culture. For example, with a comma-decimal culture, 85000.00 over 100000.00
        /// gives 0.85, then 85, which is written as "85.00" after the formatted ',' is turned back
        /// into '.'.
        /// </summary>
        private void calculate(XmlDocClass doc, XmlNode destination)
        {
            XmlNode DaneProjektu = destination.SelectSingleNode("DaneProjektu");
            string dofin = ((XmlElement)DaneProjektu.SelectSingleNode("WnioskDofinansowanie")).GetAttribute("val");
            dofin = dofin.Replace('.', ',');
            // An empty attribute becomes "0,0", so a missing amount counts as zero instead of
            // failing the parse.
            if (dofin.Length < 1)
            {
                dofin = "0,0";
            }
            string ogol = ((XmlElement)DaneProjektu.SelectSingleNode("WartoscOgolem")).GetAttribute("val");
            ogol = ogol.Replace('.', ',');
            if (ogol.Length < 1)
            {
                ogol = "0,0";
            }

            double dofinVal = double.Parse(dofin);
            double ogolVal = double.Parse(ogol);
            // A zero total gives 0 percent, so no division by zero takes place.
            double procent = ogolVal != 0 ? dofinVal / ogolVal : 0;
            procent *= 100;

            ((XmlElement)DaneProjektu.SelectSingleNode("ProcentDofinansowania")).SetAttribute("val", string.Format("{0:0.00}", procent).Replace(",", "."));

            // The cross-financing flag is read from the form's own SzczegolowyBudzetProjektu, not
            // from the KSI subtree. Any Kategoria with CrossFinancing val 'T' sets the KSI flag to
            // T, otherwise it is N. The budget element must exist.
            XmlElement budzet = (XmlElement)doc.Wniosek.SelectSingleNode("SzczegolowyBudzetProjektu");
            XmlNodeList kategorie = budzet.SelectNodes("Kategoria[CrossFinancing/@val = 'T']");
            if (kategorie.Count > 0)
            {
                ((XmlElement)DaneProjektu.SelectSingleNode("CrossFinancing")).SetAttribute("val", "T");
            }
            else
            {
                ((XmlElement)DaneProjektu.SelectSingleNode("CrossFinancing")).SetAttribute("val", "N");
            }
        }

        /// <summary>
        /// A KSI section is filled only when the template subtree contains it. processHeader and
        /// processProjectArea get the whole XmlDocClass, because they also need the document's
        /// dictionaries or the form for their lookups. The other section methods get only the
        /// form's Wniosek node.
        /// </summary>
        private void copyData(XmlDocClass doc, XmlNode destination)
        {

            XmlNode source = doc.Wniosek;
            XmlNode Naglowek = destination.SelectSingleNode("Naglowek");
            if (Naglowek != null)
            {
                processHeader(Naglowek, doc);
            }

            XmlNode DaneProjektu = destination.SelectSingleNode("DaneProjektu");
            if (DaneProjektu != null)
            {
                processProjectData(DaneProjektu, source);
            }

            XmlNode MiejscaRealProjektu = destination.SelectSingleNode("MiejscaRealProjektu");
            if (MiejscaRealProjektu != null)
            {
                processProjectArea(MiejscaRealProjektu, doc);
            }

            XmlNode KlasyfikacjaProjektu = destination.SelectSingleNode("KlasyfikacjaProjektu");
            if (KlasyfikacjaProjektu != null)
            {
                processProjectClassification(KlasyfikacjaProjektu, source);
            }

            XmlNode Beneficjent = destination.SelectSingleNode("Beneficjent");
            if (Beneficjent != null)
            {
                processBeneficiary(Beneficjent, source);
            }
        }

        /// <summary>
        /// Create Naglowek element in target XML. Warning! You should use it only on WnioskKSI not on main Node! :)
        /// </summary>
        /// <param name="Naglowek">Naglowek node of WnioskKSI</param>
        /// <param name="xmlDoc">All xml document</param>
        private void processHeader(XmlNode Naglowek, XmlDocClass xmlDoc)
        {
            // Builds the application number from three two-digit codes. For example, priority "VI
            // Nazwa", action "6.1 Nazwa" and sub-action "6.1.2 Nazwa" give 06, 01 and 02, so
            // Priorytet becomes POKL.06.01.02.
            XmlNode source = xmlDoc.Wniosek;

            string priorityNr = getPriorityNr(source);
            string actionNr = getActionNr(source);
            string subactionNr = getSubActionNr(source);


            Naglowek.FirstChild.SelectSingleNode("NumerWniosku");
            // Each number part is read from the target element's markup: double quotes are turned
            // into single quotes so a single regex can find the first quoted attribute value.
            // Region, Kod and Rok must exist under NumerWniosku, or OuterXml is read from null.
            string NumerRegionu = (Naglowek.SelectSingleNode("NumerWniosku/Region")).OuterXml.Replace('\"', '\'');
            string NumerKodu = (Naglowek.SelectSingleNode("NumerWniosku/Kod")).OuterXml.Replace('\"', '\'');
            string NumerRok = (Naglowek.SelectSingleNode("NumerWniosku/Rok")).OuterXml.Replace('\"', '\'');


            string regNum = "";
            string kodNum = "";
            string rokNum = "";

            // The pattern captures from the first single quote up to the next one. For example
            // "<Region val='12' />" yields "12". An element without attributes leaves the part
            // empty.
            System.Text.RegularExpressions.Match matchRegNum = System.Text.RegularExpressions.Regex.Match(NumerRegionu, @"'([^']*)");
            if (matchRegNum.Success)
            {
                regNum = matchRegNum.Groups[1].Value;
            }
            System.Text.RegularExpressions.Match matchKodNum = System.Text.RegularExpressions.Regex.Match(NumerKodu, @"'([^']*)");
            if (matchKodNum.Success)
            {
                kodNum = matchKodNum.Groups[1].Value;
            }

            System.Text.RegularExpressions.Match matchRokNum = System.Text.RegularExpressions.Regex.Match(NumerRok, @"'([^']*)");
            if (matchRokNum.Success)
            {
                rokNum = matchRokNum.Groups[1].Value;
            }

            ((XmlElement)Naglowek.SelectSingleNode("NumerWniosku/Priorytet")).SetAttribute("val", "POKL." + priorityNr + "." + actionNr + "." + subactionNr);
            ((XmlElement)Naglowek.SelectSingleNode("LokalnyIdWniosku")).SetAttribute("val", "POKL." + priorityNr + "." + actionNr + "." + subactionNr + "-" + regNum + "-" + kodNum + "/" + rokNum); 

            // IdInstytucji gets the matched dictionary entry's id attribute, or an empty string
            // when no institution name matches.
            XmlElement instNode = getInstNode(xmlDoc);
            string ksiInstId = instNode != null ? instNode.GetAttribute("id") : "";

            ((XmlElement)Naglowek.SelectSingleNode("IdInstytucji")).SetAttribute("val", ksiInstId);


        }

        /// <summary>
        /// Gets Instytucja element from xml definition file.
        /// </summary>
        /// <param name="xmlDoc">Generator's definition XML</param>
        /// <returns>Element containing Institution data</returns>
        private XmlElement getInstNode(XmlDocClass xmlDoc)
        {
            // The form's DaneProjektu/Instytucja/@val must exist. Dictionary entries are checked
            // in document order, and the first one whose val passes equalInstName wins.
            string instName = xmlDoc.Wniosek.SelectSingleNode("DaneProjektu/Instytucja/@val").Value;
            XmlNodeList instNodes = GWASession.CurrentEngine.KSISlowniki.SelectNodes("Slowniki/KSIInstytucje/Instytucja");
            foreach (XmlNode instNode_ in instNodes)
            {
                if (equalInstName(instName, ((XmlElement)instNode_).GetAttribute("val")))
                {
                    return instNode_ as XmlElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Tries an exact, case-sensitive comparison first. Otherwise both names are split on every
        /// character outside the class and the pieces are joined again, which deletes those
        /// characters. Only ASCII letters, the digits 1 to 9 and the characters '(', '|' and ')'
        /// survive. For example "WUP_Kraków" and "WUP Kraków" both become "WUPKrakw" and are
        /// treated as equal.
        /// </summary>
        private bool equalInstName(string instName1, string instName2)
        {
            //Check first normal situation
            if (instName1 == instName2)
            {
                return true;
            }
            //matches nr and _
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^(a-z|A-Z|1-9)]");
            string[] split1 = regex.Split(instName1);
            string[] split2 = regex.Split(instName2);

            string string1 = "";
            string string2 = "";

            for (int i = 0; i < split1.Length; i++)
            {
                string1 += split1[i];
            }
            for (int i = 0; i < split2.Length; i++)
            {                
                string2 += split2[i];
            }
            return string1 == string2;
        }

        /// <summary>
        /// Copy Beneficjent element in target XML. Warning! You should use it only on WnioskKSI not on main Node! :)
        /// </summary>
        /// <param name="Beneficjent"></param>
        /// <param name="source"></param>
        private void processBeneficiary(XmlNode Beneficjent, XmlNode source)
        {
            // Each field copies the val of the form's matching Beneficjent element, or an empty
            // string when that element is absent. Nip maps to NIP, NazwaProjektodawcy to Nazwa,
            // and StatusPrawny to FormaPrawna. All target elements must already exist in the
            // template.
            XmlNode beneficNode = source.SelectSingleNode("Beneficjent/Nip");
            ((XmlElement)Beneficjent.SelectSingleNode("NIP")).SetAttribute("val",
                beneficNode != null ? ((XmlElement)beneficNode).GetAttribute("val") : "");
            // PolskiNip/@val must exist. KodKraju is set to PL only when it is "T"; any other
            // value leaves KodKraju as the template or an earlier run left it.
            if (source.SelectSingleNode("Beneficjent/PolskiNip/@val").Value == "T")
            {
                ((XmlElement)Beneficjent.SelectSingleNode("KodKraju")).SetAttribute("val", "PL");
            }
            XmlNode nazwaNode = source.SelectSingleNode("Beneficjent/NazwaProjektodawcy");
            ((XmlElement)Beneficjent.SelectSingleNode("Nazwa")).SetAttribute("val",
                nazwaNode != null ? ((XmlElement)nazwaNode).GetAttribute("val") : "");
            XmlNode ulicaNode = source.SelectSingleNode("Beneficjent/Adres/Ulica");
            ((XmlElement)Beneficjent.SelectSingleNode("Adres/Ulica")).SetAttribute("val",
                ulicaNode != null ? ((XmlElement)ulicaNode).GetAttribute("val") : "");
            XmlNode nrDomuNode = source.SelectSingleNode("Beneficjent/Adres/NrDomu");
            ((XmlElement)Beneficjent.SelectSingleNode("Adres/NrDomu")).SetAttribute("val",
                nrDomuNode != null ? ((XmlElement)nrDomuNode).GetAttribute("val") : "");
            XmlNode nrLokaluNode = source.SelectSingleNode("Beneficjent/Adres/NrLokalu");
            ((XmlElement)Beneficjent.SelectSingleNode("Adres/NrLokalu")).SetAttribute("val",
                nrLokaluNode != null ? ((XmlElement)nrLokaluNode).GetAttribute("val") : "");
            XmlNode miastoNode = source.SelectSingleNode("Beneficjent/Adres/Miejscowosc");
            ((XmlElement)Beneficjent.SelectSingleNode("Adres/Miejscowosc")).SetAttribute("val",
                miastoNode != null ? ((XmlElement)miastoNode).GetAttribute("val") : "");
            // Form 4.3 keeps KodPocztowy directly under Beneficjent (the 3.2 -> 4.3 upgrade puts it there).
            XmlNode kodNode = source.SelectSingleNode("Beneficjent/Adres/KodPocztowy | Beneficjent/KodPocztowy");
            ((XmlElement)Beneficjent.SelectSingleNode("Adres/KodPocztowy")).SetAttribute("val",
                kodNode != null ? ((XmlElement)kodNode).GetAttribute("val") : "");
            XmlNode telNode = source.SelectSingleNode("Beneficjent/Adres/Telefon");
            ((XmlElement)Beneficjent.SelectSingleNode("Adres/Telefon")).SetAttribute("val",
                telNode != null ? ((XmlElement)telNode).GetAttribute("val") : "");
            XmlNode faxNode = source.SelectSingleNode("Beneficjent/Adres/Fax");
            ((XmlElement)Beneficjent.SelectSingleNode("Adres/Fax")).SetAttribute("val",
                faxNode != null ? ((XmlElement)faxNode).GetAttribute("val") : "");
            XmlNode prawnyNode = source.SelectSingleNode("Beneficjent/StatusPrawny");
            ((XmlElement)Beneficjent.SelectSingleNode("FormaPrawna")).SetAttribute("val",
                prawnyNode != null ? ((XmlElement)prawnyNode).GetAttribute("val") : "");

        }

        /// <summary>
        /// Copy KlasyfikacjaProjektu element in target XML. Warning! You should use it only on WnioskKSI not on main Node! :)
        /// </summary>
        /// <param name="KlasyfikacjaProjektu"></param>
        /// <param name="source"></param>
        private void processProjectClassification(XmlNode KlasyfikacjaProjektu, XmlNode source)
        {
            ((XmlElement)KlasyfikacjaProjektu.SelectSingleNode("FormaFinansowania")).SetAttribute("val", "01");
            ((XmlElement)KlasyfikacjaProjektu.SelectSingleNode("DzialGospodarki")).SetAttribute("val", "00");

        }

        /// <summary>
        /// Copy MiejscaRealProjektu element in target XML. Warning! You should use it only on WnioskKSI not on main Node! :)
        /// </summary>
        /// <param name="MiejscaRealProjektu"></param>
        /// <param name="doc"></param>
        private void processProjectArea(XmlNode MiejscaRealProjektu, XmlDocClass doc)
        {
            // When the document carries no dictionaries, those of the XmlDocClass loaded from the
            // session are used instead. If neither is available, names are written without
            // translation.
            XmlNode source = doc.Wniosek;
            XmlNode dic = doc.Slowniki;

            if (dic == null)
            {
                XmlDocClass xmld = XmlDocClass.LoadFromSession(false);
                if (xmld != null)
                {
                    dic = xmld.Slowniki;
                }
            }
            ((XmlElement)MiejscaRealProjektu.SelectSingleNode("CalyKraj")).SetAttribute("val", ((XmlElement)source.SelectSingleNode("DaneProjektu/CalyKraj")).GetAttribute("val"));
            // Old Miejsce children are removed before rebuilding, so repeated updates replace the
            // places rather than adding to them.
            XmlNodeList miejscaList = MiejscaRealProjektu.SelectNodes("Miejsce");
            if (miejscaList.Count > 0)
            {
                foreach (XmlNode node in miejscaList)
                {
                    MiejscaRealProjektu.RemoveChild(node);
                }
            }
           

            // Places are rebuilt only when CalyKraj is "N". Any other value, such as a
            // whole-country project, leaves the section without Miejsce elements.
            if (((XmlElement)MiejscaRealProjektu.SelectSingleNode("CalyKraj")).GetAttribute("val") == "N")
            {
                XmlNodeList miejsca = source.SelectNodes("DaneProjektu/Miejsce");
                foreach (XmlNode node in miejsca)
                {
                   
                    // Each form place is translated level by level. The voivodeship name is looked
                    // up under Wojewodztwa, the Powiat only under the matched voivodeship, and the
                    // Gmina only under the matched Powiat. A found entry with an id writes that
                    // id; a miss keeps the raw name. For example, if the Powiat is not found, both
                    // Powiat and Gmina keep their names.
                    XmlElement Miejsce = doc.CreateElement("Miejsce");
                    XmlElement Wojewodztwo = doc.CreateElement("Wojewodztwo");
                    string woj = ((XmlElement)node.SelectSingleNode("Wojewodztwo")).GetAttribute("val");
                    XmlElement xmlwoj = null;
                    if (!string.IsNullOrEmpty(woj) && dic != null)
                    {
                        xmlwoj = (XmlElement)dic.SelectSingleNode("Wojewodztwa/Wojewodztwo[@val = '" + woj + "']");
                    }
                    if (xmlwoj != null && xmlwoj.Attributes["id"] != null)
                    {
                        Wojewodztwo.SetAttribute("val", xmlwoj.GetAttribute("id"));
                    }
                    else
                    {
                        Wojewodztwo.SetAttribute("val", woj);
                    }

                    XmlElement Powiat = doc.CreateElement("Powiat");
                    string pow = ((XmlElement)node.SelectSingleNode("Powiat")).GetAttribute("val");
                    XmlElement xmlpow = null;
                    if (!string.IsNullOrEmpty(pow) && dic != null && xmlwoj != null)
                    {
                        xmlpow = (XmlElement)xmlwoj.SelectSingleNode("Powiat[@val = '" + pow + "']");
                    }
                    if (xmlpow != null && xmlpow.Attributes["id"] != null)
                    {
                        Powiat.SetAttribute("val", xmlpow.GetAttribute("id"));
                    }
                    else
                    {
                        Powiat.SetAttribute("val", pow);
                    }

                    XmlElement Gmina = doc.CreateElement("Gmina");
                    string gmi = ((XmlElement)node.SelectSingleNode("Gmina")).GetAttribute("val");
                    XmlElement xmlgmi = null;
                    if (!string.IsNullOrEmpty(gmi) && dic != null && xmlpow != null)
                    {
                        xmlgmi = (XmlElement)xmlpow.SelectSingleNode("Gmina[@val = '" + gmi + "']");
                    }
                    if (xmlgmi != null && xmlgmi.Attributes["id"] != null)
                    {
                        Gmina.SetAttribute("val", xmlgmi.GetAttribute("id"));
                    }
                    else
                    {
                        Gmina.SetAttribute("val", gmi);
                    }

                    Miejsce.AppendChild(Wojewodztwo);
                    Miejsce.AppendChild(Powiat);
                    Miejsce.AppendChild(Gmina);
                    // A place whose voivodeship value is empty is dropped, while its Powiat and
                    // Gmina are ignored.
                    if (Wojewodztwo.GetAttribute("val").Length > 0)
                    {
                        MiejscaRealProjektu.AppendChild(Miejsce);
                    }
                }
            }
        }

        /// <summary>
        /// Copy DaneProjektu element in target XML. Warning! You should use it only on WnioskKSI not on main Node! :)
        /// </summary>
        /// <param name="DaneProjektu"></param>
        /// <param name="source"></param>
        private void processProjectData(XmlNode DaneProjektu, XmlNode source)
        {

            // Codes are built from zero-padded numbers. For example, priority 06, action 01 and
            // sub-action 02 give OsPriorytetowa POKL.06.00.00, Dzialanie POKL.06.01.00 and
            // Poddzialanie POKL.06.01.02.
            string priorityNr = getPriorityNr(source);
            string actionNr = getActionNr(source);
            string subactionNr = getSubActionNr(source);
            ((XmlElement)DaneProjektu.SelectSingleNode("OsPriorytetowa")).SetAttribute("val", "POKL." + priorityNr + ".00.00");

            ((XmlElement)DaneProjektu.SelectSingleNode("Dzialanie")).SetAttribute("val", "POKL." + priorityNr + "." + actionNr + ".00");
            ((XmlElement)DaneProjektu.SelectSingleNode("Poddzialanie")).SetAttribute("val", "POKL." + priorityNr + "." + actionNr + "." + subactionNr);
            XmlElement TytulProjektu = (XmlElement)source.SelectSingleNode("DaneProjektu/TytulProjektu");
            ((XmlElement)DaneProjektu.SelectSingleNode("TytulProjektu")).SetAttribute("val", TytulProjektu != null ? TytulProjektu.GetAttribute("val") : "");
            XmlElement DataOd = (XmlElement)source.SelectSingleNode("DaneProjektu/OkresRealizacjiProjektu/DataOd");
            ((XmlElement)DaneProjektu.SelectSingleNode("DataRozpRealizacji")).SetAttribute("val", DataOd != null ? DataOd.GetAttribute("val") : "");
            XmlElement DataDo = (XmlElement)source.SelectSingleNode("DaneProjektu/OkresRealizacjiProjektu/DataDo");
            ((XmlElement)DaneProjektu.SelectSingleNode("DataZakonRealizacji")).SetAttribute("val", DataDo != null ? DataDo.GetAttribute("val") : "");
            // Amounts use the Ogolem of the budget row labelled exactly as in the XPath. The value
            // has '.' turned into ',', is parsed, formatted with two decimals, and has ',' turned
            // back into '.'. For example, "1234.5" is written as "1234.50" under a comma-decimal
            // culture. A missing row counts as 0.
            XmlElement wartoscOgolem = (XmlElement)source.SelectSingleNode("BudzetProjektu/KategoriaWydatku/Kategoria[Kategoria/@val='4.1 Koszty ogółem (4.1.1 + 4.1.2)']/Ogolem");
            ((XmlElement)DaneProjektu.SelectSingleNode("WartoscOgolem")).SetAttribute("val", string.Format("{0:0.00}", double.Parse(wartoscOgolem != null ? wartoscOgolem.GetAttribute("val").Replace(".", ",") : "0")).Replace(",", "."));
            // The XPath is the same as for WartoscOgolem, so WydatkiKwalifikowane receives the
            // same value.
            XmlElement wydKwal = (XmlElement)source.SelectSingleNode("BudzetProjektu/KategoriaWydatku/Kategoria[Kategoria/@val='4.1 Koszty ogółem (4.1.1 + 4.1.2)']/Ogolem");
            ((XmlElement)DaneProjektu.SelectSingleNode("WydatkiKwalifikowane")).SetAttribute("val", string.Format("{0:0.00}", double.Parse(wydKwal != null ? wartoscOgolem.GetAttribute("val").Replace(".", ",") : "0")).Replace(",", "."));
            // The form version comes from GWASession.CurrentXmlDoc rather than from the source
            // parameter. Replacing '.' with the culture's decimal separator lets "6.4" parse as
            // 6.4 under any culture.
            double wersjaWniosku = double.Parse(GWASession.CurrentXmlDoc.WersjaWnioskuVal.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));

            // The requested funding row is labelled 4.3 from version 6.4 onward and 4.4 before it,
            // so the version selects which label to match.
            if (wersjaWniosku >= 6.4)
            {
                XmlElement wnioskDofinansowanie = (XmlElement)source.SelectSingleNode("BudzetProjektu/KategoriaWydatku/Kategoria[Kategoria/@val='4.3 Wnioskowane dofinansowanie (4.1 – 4.2)']/Ogolem");
                ((XmlElement)DaneProjektu.SelectSingleNode("WnioskDofinansowanie")).SetAttribute("val", string.Format("{0:0.00}", double.Parse(wnioskDofinansowanie != null ? wnioskDofinansowanie.GetAttribute("val").Replace(".", ",") : "0")).Replace(",", "."));
            }
            else
            {
                XmlElement wnioskDofinansowanie = (XmlElement)source.SelectSingleNode("BudzetProjektu/KategoriaWydatku/Kategoria[Kategoria/@val='4.4 Wnioskowane dofinansowanie [4.1 – (4.2 + 4.3 )]']/Ogolem");
                ((XmlElement)DaneProjektu.SelectSingleNode("WnioskDofinansowanie")).SetAttribute("val", string.Format("{0:0.00}", double.Parse(wnioskDofinansowanie != null ? wnioskDofinansowanie.GetAttribute("val").Replace(".", ",") : "0")).Replace(",", "."));
            }

        }

        /// <summary>
        /// The sub-action number is the third piece of the form's Poddzialanie text.
        /// </summary>
        private string getSubActionNr(XmlNode source)
        {
            return getDotSplitedElement(source, "DaneProjektu/Poddzialanie", 2);
        }

        /// <summary>
        /// The action number is the second piece of NumerINazwaDzialania.
        /// </summary>
        private string getActionNr(XmlNode source)
        {
            return getDotSplitedElement(source, "DaneProjektu/NumerINazwaDzialania", 1);
        }

        /// <summary>
        /// The priority is the first piece of NumerINazwaPriorytetu, read as a Roman numeral, so
        /// "VI" becomes "06".
        /// </summary>
        private string getPriorityNr(XmlNode source)
        {
            return roman2decimalValue(getDotSplitedElement(source, "DaneProjektu/NumerINazwaPriorytetu", 0));
        }

        /// <summary>
        /// Splits on '.' and ' ' with a limit of elNr+2, so everything after the wanted piece stays
        /// in a single trailing piece. An empty value or an empty piece gives "00"; a single
        /// character is zero-padded, as in "1" to "01". For example, "6. 1" splits into "6", "" and
        /// "1", so piece 1 yields "00". The element at xpath must exist, and the value must have at
        /// least elNr+1 pieces, or indexing throws.
        /// </summary>
        private string getDotSplitedElement(XmlNode source, string xpath, int elNr)
        {
            string val = ((XmlElement)source.SelectSingleNode(xpath)).GetAttribute("val");

            if (val == null || val.Length == 0)
            {
                return "00";
            }
            string[] parts = val.Split(new Char[] { '.', ' ' }, elNr + 2);
            if (parts[elNr].Length == 0)
            {
                return "00";
            }

            if (parts[elNr].Length == 1)
            {
                return "0" + parts[elNr];
            }
            return parts[elNr];

        }
        /// <summary>
        /// Receives the template document, not the form. ProgramOperacyjny is set only when
        /// Dokumenty/Wniosek is present, and DaneProjektu/ProgramOperacyjny must then exist.
        /// </summary>
        private void setConstants(XmlNode destination)
        {
            XmlNode Wniosek = destination.SelectSingleNode("Dokumenty/Wniosek");
            if (Wniosek != null)
            {
                ((XmlElement)Wniosek.SelectSingleNode("DaneProjektu/ProgramOperacyjny")).SetAttribute("val", "POKL.00.00.00");
            }
        }
        private string roman2decimalValue(string roman)
        {
            //Valid, upper-case Roman numerals

            int romanValue = 0;  //to contain calculation

            roman = roman.ToUpper();  //normalize case

            for (int i = 0; i < roman.Length; i++)
            {
                if (i != (roman.Length - 1))
                {
                    switch (roman[i])
                    {
                        case 'I':
                            switch (roman[i + 1]) //1 case + lookahead
                            {
                                case 'V': //4
                                    romanValue += 4;
                                    i++;
                                    break;
                                case 'X': //9
                                    romanValue += 9;
                                    i++;
                                    break;
                                case 'L': //49
                                    romanValue += 49;
                                    i++;
                                    break;
                                case 'C': //99
                                    romanValue += 99;
                                    i++;
                                    break;
                                case 'D': //499
                                    romanValue += 499;
                                    i++;
                                    break;
                                case 'M': //999
                                    romanValue += 999;
                                    i++;
                                    break;
                                default:  //1
                                    romanValue += 1;
                                    break;
                            }
                            break;
                        case 'V':
                            switch (roman[i + 1]) //5 case + lookahead
                            {
                                case 'L': //45
                                    romanValue += 45;
                                    i++;
                                    break;
                                case 'C': //95
                                    romanValue += 95;
                                    i++;
                                    break;
                                case 'D': //495
                                    romanValue += 495;
                                    i++;
                                    break;
                                case 'M': //995
                                    romanValue += 995;
                                    i++;
                                    break;
                                case 'X': //sequentially invalid!
                                    romanValue += 5;
                                    i++;
                                    break;
                                default:  //5
                                    romanValue += 5;
                                    break;
                            }
                            break;
                        case 'X':
                            switch (roman[i + 1]) //10 case + lookahead
                            {
                                case 'L': //40
                                    romanValue += 40;
                                    i++;
                                    break;
                                case 'C': //90
                                    romanValue += 90;
                                    i++;
                                    break;
                                case 'D': //490
                                    romanValue += 490;
                                    i++;
                                    break;
                                case 'M': //990
                                    romanValue += 990;
                                    i++;
                                    break;
                                default:  //10
                                    romanValue += 10;
                                    break;
                            }
                            break;
                        case 'L':
                            switch (roman[i + 1]) //50 case + lookahead
                            {
                                case 'C': //50
                                    romanValue += 50;
                                    i++;
                                    break;
                                case 'D': //450
                                    romanValue += 450;
                                    i++;
                                    break;
                                case 'M': //950
                                    romanValue += 950;
                                    i++;
                                    break;
                                default:  //50
                                    romanValue += 50;
                                    break;
                            }
                            break;
                        case 'C':
                            switch (roman[i + 1]) //100 case + lookahead
                            {
                                case 'D': //400
                                    romanValue += 400;
                                    i++;
                                    break;
                                case 'M': //900
                                    romanValue += 900;
                                    i++;
                                    break;
                                default:  //100
                                    romanValue += 100;
                                    break;
                            }
                            break;
                        case 'D':
                            switch (roman[i + 1]) //500 case + lookahead 
                            {
                                case 'M': //500
                                    romanValue += 500;
                                    i++;
                                    break;
                                default: //500
                                    romanValue += 500;
                                    break;
                            }
                            break;
                        case 'M':
                            romanValue += 1000;
                            break;
                        default:  //Not a roman numeral, skipped
                            break;
                    }
                }
                else //last or single element switch
                {
                    switch (roman[i])
                    {
                        case 'I':
                            romanValue += 1;
                            break;
                        case 'V':
                            romanValue += 5;
                            break;
                        case 'X':
                            romanValue += 10;
                            break;
                        case 'L':
                            romanValue += 50;
                            break;
                        case 'C':
                            romanValue += 100;
                            break;
                        case 'D':
                            romanValue += 500;
                            break;
                        case 'M':
                            romanValue += 1000;
                            break;
                        default:  //Not a roman numeral, skipped
                            break;
                    }
                }
            }
            // The result is padded to two digits to match the other code parts. For example 6
            // becomes "06", 14 stays "14", and 0 becomes "00".
            string res = romanValue.ToString();
            if (res.Length == 0)
            {
                return "00";
            }
            if (res.Length == 1)
            {
                return "0" + res;
            }
            return res;
        }


    }
}
