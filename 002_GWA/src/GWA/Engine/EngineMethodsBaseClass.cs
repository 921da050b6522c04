/*
 * Base class for engines that edit an XmlDocClass document. It declares the operations each
 * concrete engine must supply and implements shared helpers, mostly for the schedule under the
 * Harmonogram node. Phases (Etap) are grouped in EtapHarmonogramu elements and tied to tasks
 * through the guid and guidZadanie attributes; the phase helpers find, insert, delete and restore
 * them by those values, using XPath fragments from XUtils. It also owns a name-keyed registry of
 * repair objects. initFix must fill it once, isFixNeeded reports which active and permitted
 * repairs match a document, Fix runs every active repair and withdraws permission, and
 * EnableFixing or RemoveFixing toggle that permission.
 */
using System;
using System.Web.Hosting;
using System.Xml;
using System.Collections.Generic;
using GWA.Defs;
using GWA.Defs.FixMethods;
using System.Xml.Xsl;
using System.Web;
using System.Web.Compilation;
using System.Collections;
using System.Xml.XPath;


namespace GWA.Engine
{
    public abstract class EngineMethodsBaseClass : XUtils
    {
        /// <summary>
        /// Valid is an alias of None (both 0) and ShowPartnerzyPytanie is 1, so a test for Valid
        /// also matches None.
        /// </summary>
        public enum BeforeValidationReturnCodes
        {
            None,
            Valid = None,
            ShowPartnerzyPytanie
        } ;

        /// <summary>
        /// Sentinel equal to DateTime.MinValue.
        /// </summary>
        public readonly DateTime UnknownDate = DateTime.MinValue;
        /// <summary>
        /// Repair objects keyed by class name. Only initFix fills it, so isFixNeeded, Fix and the
        /// toggles see an empty registry until initFix has run.
        /// </summary>
        private IDictionary<string, FixClass> fixClasses = new Dictionary<string, FixClass>();

        public Logger Log
        {
            get
            {
                return GWASession.Log;
            }
        }

        [ClientVisibleMethod]
        public void Upgrade(XmlDocClass xml)
        {
            GWASession.GenerPage.UpgradeXml(true);
        }

        [ClientVisibleMethod]
        public void ClearQuestion(XmlDocClass xml)
        {
            GWASession.Question = null;
        }

        public abstract void Row(XmlDocClass xmlDoc, string txtAdd, string txtNumRows);
        public abstract string RenderCSV();
        public abstract BeforeValidationReturnCodes BeforeValidation();
        public abstract bool IloscZnakowCzesc3Check();


        public abstract void DodajZadanie(string _txtAdd, int _rows, XmlDocClass _xmlDoc, ref string strGuid);
        public abstract void DodajZdefiniowaneZadanie(string descNodeName, string[] values, int position, string _txtAdd, int _rows, XmlDocClass _xmlDoc);
        public abstract void Calculate_ProjectCharacteristics(XmlDocClass xmlDoc);
        public abstract void przeliczeniaBudzetu(XmlDocClass _xmlDoc);
        public abstract int SynchroWithDetailedBudget(XmlDocClass _xmlDoc);
        public abstract EngineMethodsBaseClass CreateInstance();
        public abstract void GenerowanieBudzetowIHarmonogramu(XmlDocClass _xmlDoc);
        public abstract void GenerowanieBudzetowIHarmonogramu(XmlDocClass _xmlDoc, bool genSchedule);
        public abstract void AfterLoad(XmlDocClass xmlDoc);

        public abstract string ComputeCheckSum(XmlDocClass xmlDoc);
        public abstract string ComputeCheckSum(string checksumString);
        public abstract void przeliczanieSzczegolowyBudzet(XmlDocClass _xmlDoc);
        public abstract void uzupelnijNaglowikiLat_Budzet(XmlDocClass _xmlDoc);

        public abstract void DodajZadania(XmlDocClass xmlDoc);

        public abstract void UsunZadanie(XmlDocClass xmlDoc, string guidRowsS);

        public abstract void Upgrade_UzupelnijKategorie(XmlDocClass xmlDoc);



        [ClientVisibleMethod]
        public abstract void PrzeliczWniosek(XmlDocClass xmlDoc);


        /// <summary>
        /// Builds the new phase by cloning the second Etap of the first EtapHarmonogramu that has
        /// one. That template must exist, or the call fails with a null reference.
        /// </summary>
        public virtual void AddPhaseToTask(XmlDocClass xmlDoc, string taskGuid, string PhaseName, string etapPosition)
        {
            //wpisanie nazwu etapu w kopie etapu 2


            XmlNode etapNode = xmlDoc.Harmonogram.SelectSingleNode("EtapHarmonogramu/Etap[2]").Clone();
            ((XmlElement) etapNode).SetAttribute("guid", taskGuid);

            // Resets break to "0" on matched elements that carry a break attribute other than "3".
            // Elements with no break attribute are not matched, since comparing an empty node-set
            // gives false.
            XmlSetAttribute(etapNode.SelectNodes("//*[@break!='3']"), "break", "0");

            etapNode.SelectSingleNode("Opis/@val").Value = PhaseName;

            // Placement comes after the last Etap already bearing this guid, so repeated calls
            // keep order: with phases A and B for the task, a new C lands after B.
            string xp = string.Format("EtapHarmonogramu/Etap[@guid='{0}'][last()]", taskGuid);
            XmlNode t = xmlDoc.Harmonogram.SelectSingleNode(xp);
            // No phase carries the guid yet. The task's EtapHarmonogramu, matched on guidZadanie,
            // must exist; the clone goes before its last Etap, or is appended when the group has
            // none.
            if (t == null)
            {
                xp = string.Format("EtapHarmonogramu[@guidZadanie='{0}']", taskGuid);
                XmlNode ethn= xmlDoc.Harmonogram.SelectSingleNode(xp);
                if( (t=ethn.SelectSingleNode("Etap[last()]")) !=null)
                {
                    t.ParentNode.InsertBefore(etapNode, t);   
                }
                else
                {
                    ethn.AppendChild(etapNode);
                    
                }
            }
            else
            {
                t.ParentNode.InsertAfter(etapNode, t);
            }
        }

        // usuwa wszystkie etapy dla zadania
        public virtual void DeleteAllPhasesForTask(XmlDocClass xmlDoc, string TaskGuid)
        {
            // For task T this selects EtapHarmonogramu/Etap[@add='1'][@guid][@guid='T']: only
            // phases flagged add='1' whose guid equals T are removed, in any group.
            XUtils.RemoveNodes(xmlDoc.Harmonogram.SelectNodes("EtapHarmonogramu/Etap" + add1const + ExistAndEqualQ(guidAttrName, TaskGuid)));
        }


        // usuwa wszystkie etapy dla zadania
        public virtual void DeleteAllPhasesForTask2(XmlDocClass xmlDoc, string TaskGuid)
        {
            // For task T this selects EtapHarmonogramu[@guidZadanie='T']/Etap[@guid], removing
            // every phase with a guid attribute in that group, whatever its add flag.
            XUtils.RemoveNodes(xmlDoc.Harmonogram.SelectNodes("EtapHarmonogramu" + "[" + guidZadanieAttrName + "='" + TaskGuid + "']/Etap[" + guidAttrName + "]"));
        }

        // odtwarza etapy, które zginęły wskutek egzotycznego sypchnięcia zadań 
        public virtual void RestoreLostPhases(XmlDocClass oldXmlDoc, XmlDocClass xmlDoc)
        {
            // gZ selects groups with a non-empty guidZadanie, and gE selects the non-empty-guid
            // phases inside them; the counts of gE in the old and new documents are compared.
            string gZ = "EtapHarmonogramu" + ExistAndFilled(guidZadanieAttrName),
                gE = gZ + "/Etap" + ExistAndFilled(guidAttrName);

            // sprawdź czy istnieją gdyż to zdarzyło się w jakiejś wersji Generatora
            // warunek na Etap18 spowodował, że dodawanie i usuwanie etapu działało 
            // poprawnie - wszystkie guidy utrzymiwane

            XmlNodeList nxOld = oldXmlDoc.Harmonogram.SelectNodes(gE);
            int countEtap18 = xmlDoc.Harmonogram.SelectNodes(gE).Count;

            // Restoration runs only when the new document has fewer such phases; an equal or
            // larger count leaves it alone.
            if (countEtap18 < nxOld.Count)
            {
                XmlNodeList nlZadaniaOld = oldXmlDoc.Harmonogram.SelectNodes(gZ);      // stare zadania harmonogramu

                // For each old group, the task's guided phases are cleared in the new document and
                // rebuilt one by one from the old copies, so the new order follows the old order.
                foreach (XmlNode nEH in nlZadaniaOld)
                {
                    string guidZ = nEH.SelectSingleNode(guidZadanieAttrName).Value;
                    // Calls go through GWASession.CurrentEngine.Methods, so the session engine's
                    // overrides are the ones used.
                    GWASession.CurrentEngine.Methods.DeleteAllPhasesForTask2(xmlDoc, guidZ);

                    // The first predicate is true for every Etap because of 1=1; selection depends
                    // only on the guid being present and non-empty.
                    foreach (XmlNode oE in nEH.SelectNodes("Etap[@add='1' or 1=1][" + guidAttrName + " and not(" + guidAttrName + "='')]" + ExistAndFilled(guidAttrName)))
                    {
                        // szukaj guida zadania w oE, pełny XPath = "../@guidZadanie"?
                        guidZ = oE.ParentNode.SelectSingleNode(guidZadanieAttrName).Value;

                        int guidEHidx = System.Xml.XmlConvert.ToInt32(oE.ParentNode.CreateNavigator().Evaluate("count(preceding-sibling::EtapHarmonogramu)+1").ToString());

                        string guidEH_New = xmlDoc.Harmonogram.SelectSingleNode("EtapHarmonogramu[" + guidEHidx + "]").SelectSingleNode(guidZadanieAttrName).Value;

                        string etapOpis = oE.SelectSingleNode("Opis/@val").Value;

                        // Re-adds the phase with its old Opis text; AddPhaseToTask places it after
                        // the previously restored phase with the same guid.
                        GWASession.CurrentEngine.Methods.AddPhaseToTask(xmlDoc, guidZ, etapOpis, string.Empty);
                    }
                }

                // próba odtworzenia powinna wyrzucić wyjątek gdy sprawcą dodawania lub usuwania etapu jest
                // egzotyczne przesunięcie zadania, takie co kończy się na JeżeliZadanieRozpoczeteTo/Zakonczone
                nxOld = oldXmlDoc.Harmonogram.SelectNodes(gE);
                // Recounts after restoring, and any mismatch that remains raises an exception.
                countEtap18 = xmlDoc.Harmonogram.SelectNodes(gE).Count;

                if ((countEtap18 != nxOld.Count))
                    throw new Exception("Ilość etapów nie jest zgodna przed i po resizingu!");

            }
        }

        // odnowienie guidZadania dla etapów zadania
        public virtual void ResetGuidsForPhases(XmlDocClass xmlDoc, string TaskGuid)
        {
            // Selects the guid attributes of all phases in groups that have add='1' and
            // guidZadanie equal to T, then sets each to T, so those phases carry the task's guid.
            string ss = "EtapHarmonogramu" + add1const + ExistAndEqualQ(guidZadanieAttrName, TaskGuid) + "/Etap/" + guidAttrName;

            XmlSet(xmlDoc.Harmonogram.SelectNodes(ss), TaskGuid);
        }

        public virtual bool IloscZnakowCzesc3CheckTable34()
        {
            return true;
        }

        ///Zwraca nowy GWA.GWAGuid oznaczający guid dodanego zadania

        public virtual GWAGuid DodajZadanie(string _txtAdd, int _rows, XmlDocClass _xmlDoc, GWAGuid guid)
        {
            return DodajZadanie(_txtAdd, _rows, _xmlDoc, guid.ToString());
        }

        public virtual GWAGuid DodajZadanie(string _txtAdd, int _rows, XmlDocClass _xmlDoc, string strGuid)
        {
            string sGuid = strGuid;

            // Overloads funnel into the abstract ref version. The engine may change the guid
            // string, and the returned GWAGuid wraps whatever value it holds afterwards.
            DodajZadanie(_txtAdd, _rows, _xmlDoc, ref sGuid);

            return new GWAGuid(sGuid);
        }

        public virtual void DodajZadanie(string _txtAdd, int _rows, XmlDocClass _xmlDoc)
        {
            // Creates a fresh guid for the task; the resulting GWAGuid is discarded.
            DodajZadanie(_txtAdd, _rows, _xmlDoc, GWAGuid.CreateGuid());
        }

        public virtual bool IsReadOnly(XmlDocClass xmlDoc)
        {
            return xmlDoc.IsReadOnly;
        }

        ///<summary>
        ///Konstruuje domyślną listę parametrów XSLT
        ///</summary>

        public virtual XsltArgumentList GetDefaultArgumentList()
        {
            // Parameters are added with an empty namespace URI, so stylesheet parameters must be
            // declared without a namespace to receive them.
            XsltArgumentList args = new XsltArgumentList();

            string picDir = GWASession.CurrentEngine.GrafikaDir;
            string picURL = GWASession.CurrentEngine.GrafikaURL;

            args.AddParam("PicturePath", "", picDir);

            // NDW sessions point CommonResourcePath at ~/Common_NDW and other sessions at
            // ~/Common, both turned into application-absolute paths.
            if (GWASession.NDW)
            {
                args.AddParam("CommonResourcePath", "", VirtualPathUtility.ToAbsolute("~/Common_NDW"));
            }
            else
            {
                args.AddParam("CommonResourcePath", "", VirtualPathUtility.ToAbsolute("~/Common"));
            }

            args.AddParam("PictureURL", "", picURL);
            args.AddParam("GenVersion", "", GWAApp.GetEngineVersion());

            // Offline builds also pass HeaderMsg, an HTML notice carrying the engine version.
            if (GWAApp.isOffline)
            {
                string HeaderMsg =
                    string.Format(@"
<center><font size='2' face='Arial' color='black'>
Przed złożeniem wniosku wypełnionego w GWA-Edytor beneficjent jest zobligowany 
do wczytania pliku XML (skompresowanego do formatu ZIP_POKL lub ZIP) z danymi do GWA 
dostępnego przez Internet (www.generatorwnioskow.efs.gov.pl) w celu dokonania 
ostatecznej walidacji danych, zapisu i wygenerowania pliku PDF.
</BR><p>
Wniosek utworzony przy użyciu wersji {0}.</p><br/>
</font></center>", GWAApp.GetEngineVersion());

                args.AddParam("HeaderMsg", "", HeaderMsg);
            }

            return args;
        }

        public virtual void LoadXml(XmlDocClass xmlDoc, string upgradedVersion)
        {

        }


        public string UpdateCheckSum(XmlDocClass xmlDocWniosek)
        {
            // Stores the checksum in the document's SumaKontrolnaVal and returns the same value
            // through the chained assignment.
            return xmlDocWniosek.SumaKontrolnaVal = ComputeCheckSum(xmlDocWniosek);
        }

        // Jeśli wartość węzła node jest pusta lub nie jest liczbą, wpisuje 0

        public void replaceEmptyToZero(string node, XmlDocClass doc)
        {
            // XmlDocGetInt yields 0 for an empty, missing or non-integer val, so all of these are
            // rewritten as "0": "", "abc" and "12.5" become "0", while "12" is left untouched. The
            // node itself must exist.
            int tmp = XmlDocGetInt(node, doc);

            if (tmp == 0)
                XmlDocSetInt(node, tmp, doc);
        }

        /// <summary>
        /// The XPath is evaluated from the root element and must match an element.
        /// </summary>
        public void XmlDocSetInt(string node, int value, XmlDocClass doc)
        {
            ((XmlElement)doc.DocumentElement.SelectSingleNode(node)).SetAttribute("val", value.ToString());
        }

        public int XmlDocGetInt(string node, XmlDocClass doc)
        {
            // A missing val attribute gives an empty string, which TryParse rejects.
            XmlElement xmlElemenet = (XmlElement)doc.DocumentElement.SelectSingleNode(node);
            String temporary = xmlElemenet.GetAttribute("val");

            int result;

            // The TryParse result is ignored. On failure result is 0, so a stored 0 and an
            // unparsable value look the same to callers.
            int.TryParse(temporary, out result);

            return result;
        }

        protected string addZero(string str)
        {
            return str;
        }

        [ClientVisibleMethod]
        public virtual double WyliczKosztyOgolem(XmlDocClass _xmlDoc)
        {
            return 0;
        }

        [ClientVisibleMethod]
        public virtual double WalidacjaKosztyOgolem(XmlDocClass _xmlDoc)
        {
            return 0;
        }




        /// <summary>
        /// Registers the three repairs and activates those whose names appear in classNames;
        /// unknown names are ignored. Dictionary.Add throws on a repeated key, so this must run
        /// only once per instance.
        /// </summary>
        public void initFix(string[] classNames)
        {
            this.fixClasses.Add("NaNFix",new NaNFix());
            this.fixClasses.Add("RemoveCommentsFix",new RemoveCommentsFix());
            this.fixClasses.Add("CommaFix",new CommaFix());

            foreach (string className in classNames)
            {
                if (this.fixClasses.ContainsKey(className))
                {
                    this.fixClasses[className].isActive = true;
                }
            }
        }


        /// <summary>
        /// needFix is evaluated first for each registered repair, and a repair is listed only if it
        /// is also active and permitted through apply. For example, with NaNFix and CommaFix
        /// matching, the message ends with their two texts joined by ", " and then the checksum
        /// warning.
        /// </summary>
        public bool isFixNeeded(XmlDocClass xmlDoc, ref string message)
        {
            message = "Dokument wymaga następujących poprawek: \n";

            bool retVal = false;
            List<FixClass> fixClassesNeeded = new List<FixClass>() ;
            foreach (KeyValuePair<string, FixClass> fixClass in this.fixClasses)
            {
                // apply starts false, so nothing is reported until EnableFixing has run.
                if (fixClass.Value.needFix(xmlDoc) && fixClass.Value.isActive && fixClass.Value.apply)
                {
                    retVal = true;
                    message += fixClass.Value.getErrorMessage() + ", ";
                    fixClassesNeeded.Add(fixClass.Value);
                }
            }
            // Comment removal alone is not reported, although its text still stays in the message.
            if (fixClassesNeeded.Count == 1 && fixClassesNeeded[0] is RemoveCommentsFix)
            {
                retVal = false;
            }
            if (retVal)
            {
                // Drops the trailing ", " left by the loop.
                message = message.Substring(0, message.Length - 2);
                message += ". Wiąże się to ze zmianą sumy kontrolnej.";
            }

            return retVal;
        }

        [ClientVisibleMethod]
        public void Fix(XmlDocClass xmlDoc)
        {
           // Runs every active repair whether or not needFix or apply holds, then clears apply so
           // isFixNeeded stops reporting that repair until EnableFixing is called again.
           foreach (KeyValuePair<string, FixClass> fixClass in this.fixClasses)
            {
                if (fixClass.Value.isActive)
                {
                    fixClass.Value.Fix(xmlDoc);
                    fixClass.Value.apply = false;
                }
            }
        }

        [ClientVisibleMethod]
        public void RemoveFixing(XmlDocClass xmlDoc)
        {
            this.setFixingEnable(false);
        }

        [ClientVisibleMethod]
        public void EnableFixing(XmlDocClass xmlDoc)
        {
            this.setFixingEnable(true);
        }

        private void setFixingEnable(bool b)
        {
            // Sets apply on every registered repair, active or not; isActive is untouched.
            foreach (KeyValuePair<string, FixClass> fixClass in this.fixClasses)
            {
                fixClass.Value.apply = b;
            }
        }

        /// <summary>
        /// Default no-op hooks; an engine overrides the ones it supports.
        /// </summary>
        public virtual void DodajPodzadanie(string _txtAdd, int position, int csvType, XmlDocClass _xmlDoc){}
        public virtual void UsunPodzadanie(string _txtAdd, int position, XmlDocClass _xmlDoc) { }
        public virtual void DodajWskaznik(string _txtAdd, int position, XmlDocClass _xmlDoc) { }
        public virtual void UsunWskaznik(string _txtAdd, int position, XmlDocClass _xmlDoc) { }
        public virtual void DodajCel(string _txtAdd, int position, XmlDocClass _xmlDoc) { }
        public virtual void UsunCel(string _txtAdd, int position, XmlDocClass _xmlDoc) { }
        public virtual void ZminienWyswietlanie(string _txtAdd, string newValue, XmlDocClass _xmlDoc) { }
        public virtual void DodajCeleZadania(string _txtAdd, int position, XmlDocClass _xmlDoc) { }
        public virtual void UsunCeleZadania(string _txtAdd, int position, XmlDocClass _xmlDoc) { }
        public virtual void DodajZadanieCharakterystyka(string _txtAdd, int position, XmlDocClass _xmlDoc) { }
        public virtual void UsunZadanieCharakterystyka(string _txtAdd, int position, XmlDocClass _xmlDoc) { }
        public virtual void DodajCelRyzyka(string _txtAdd, int position, XmlDocClass _xmlDoc) { }
        public virtual void UsunCelRyzyka(string _txtAdd, int position, XmlDocClass _xmlDoc) { }
        public virtual void DodajSytuacjeRyzyka(string _txtAdd, int position, XmlDocClass _xmlDoc) { }
        public virtual void UsunSytuacjeRyzyka(string _txtAdd, int position, XmlDocClass _xmlDoc) { }
        public virtual void DodajCelProjektu(string _txtAdd, int position, XmlDocClass _xmlDoc) { }
        public virtual void UsunCelProjektu(string _txtAdd, int position, XmlDocClass _xmlDoc) { }
        public virtual void ZmianaNumeruINazwyDzialania(XmlDocClass _xmlDoc) { }
        public virtual void ZmianaProjektuInowacyjnego(XmlDocClass xmlDoc, bool is2mln) { }
        public virtual void WyliczWartoscWskaznikowOgolem(XmlDocClass _xmlDoc) { }
    }
}
