/*
 * An XmlDocument subclass that holds one application form, the engine that interprets it and some
 * editing state. The working copy lives in the session: LoadFromSession clones it, callers edit
 * the clone, and SaveSessionXml puts it back. Form fields are elements with a val attribute, and
 * XmlRefreshIds numbers them $1, $2 and so on. A watcher on inserted or removed elements drops the
 * cached field list, so the next numbering sees the new structure. Clean strips these generated
 * ids, the attached dictionaries and the error list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using GWA.Engine;

namespace GWA
{
    /// <summary>
    /// Dokument wniosku (korzeń Dokumenty: Wniosek, SumaKontrolna, ListaBledow, Slowniki) wraz ze stanem edycji.
    /// </summary>
    public class XmlDocClass : XmlDocument
    {
        /// <summary>
        /// Period dates are accepted either as year-month-day with dashes or as day.month.year with
        /// dots; any other text makes DataOd or DataDo null.
        /// </summary>
        private static readonly string[] FormatyDat = new string[] { "yyyy-MM-dd", "dd.MM.yyyy" };
        /// <summary>
        /// Marks ids generated here: Clean removes only ids starting with it, and RefreshNodeList
        /// numbers only elements that have no id or one of these, so other id attributes are left
        /// alone.
        /// </summary>
        private const string IdPrefix = "$";

        /// <summary>
        /// Null means CurrGen falls back to the engine held in the session.
        /// </summary>
        private EngineDefinition currGen = null;
        /// <summary>
        /// Cached field list for XmlRefreshIds; null means it must be rebuilt before numbering.
        /// </summary>
        private List<XmlElement> nodeList = null;
        private bool structureWatcherRegistered = false;

        public DateTime? LastDataOd;
        public DateTime? LastDataDo;
        /// <summary>
        /// Zapis samej części KSI (pobieranie _ksi.xml, PDF i walidacja KSI).
        /// </summary>
        public bool onlyKSI;
        /// <summary>
        /// Dołączenie węzła KSIInfo do zapisywanego wniosku.
        /// </summary>
        public bool addKSI;

        public XmlDocClass(string xml)
        {
            LoadXml(xml);
        }

        public XmlDocClass(string xml, bool preserveWhitespace)
        {
            // Must be set before LoadXml, because whitespace is kept or dropped while parsing.
            PreserveWhitespace = preserveWhitespace;
            LoadXml(xml);
        }

        public XmlDocClass(XmlDocument source)
        {
            // Only the root element is imported, so anything outside it, such as the XML
            // declaration or top-level comments, is not copied, and neither is PreserveWhitespace.
            AppendChild(ImportNode(source.DocumentElement, true));
            // Editing state is taken over only from another XmlDocClass; nodeList and the watcher
            // are not, so a copy starts with no cached fields and no change tracking.
            XmlDocClass doc = source as XmlDocClass;
            if (doc != null)
            {
                currGen = doc.currGen;
                LastDataOd = doc.LastDataOd;
                LastDataDo = doc.LastDataDo;
                onlyKSI = doc.onlyKSI;
                addKSI = doc.addKSI;
            }
        }

        public XmlDocClass(EngineDefinition engine)
            : this(engine.EmptyXml)
        {
            // Binding the engine here keeps CurrGen from falling back to the session's engine.
            currGen = engine;
        }

        /// <summary>
        /// Kopia wniosku zapisanego w sesji; z watcher=true dokument jest edytowany w bieżącym żądaniu.
        /// </summary>
        public static XmlDocClass LoadFromSession(bool watcher)
        {
            GWASession.Assert();
            // Assert runs first so an ended session redirects before the stored document is read;
            // the stored document is cloned, so edits leave it unchanged until SaveSessionXml
            // replaces it.
            XmlDocClass doc = GWASession.CurrentXmlDoc.Clone();
            // Only a copy that will be edited needs the watcher, because inserted or removed
            // elements can make its field numbering stale.
            if (watcher)
                doc.RegisterWatcher();
            return doc;
        }

        public void SaveSessionXml()
        {
            // Stores this instance, not a clone, so later edits to it also show in the session.
            GWASession.CurrentXmlDoc = this;
        }

        public new XmlDocClass Clone()
        {
            return new XmlDocClass(this);
        }

        public new XmlNodeList this[string xpath]
        {
            // XPath is evaluated from the root element, so doc["Wniosek"] finds the Wniosek child
            // of Dokumenty.
            get { return DocumentElement.SelectNodes(xpath); }
        }

        public EngineDefinition CurrGen
        {
            // An engine bound to the document wins; otherwise the session's engine is used, which
            // needs a live request.
            get { return currGen ?? GWASession.CurrentEngine; }
            set { currGen = value; }
        }

        public XmlNode Wniosek
        {
            get { return DocumentElement.SelectSingleNode("Wniosek"); }
        }

        public XmlNode Harmonogram
        {
            get { return DocumentElement.SelectSingleNode("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram"); }
        }

        public XmlNode Slowniki
        {
            get { return DocumentElement.SelectSingleNode("Slowniki"); }
        }

        public string WersjaWnioskuVal
        {
            // Wniosek/NumerWersji must exist; if it has no val attribute the result is the empty
            // string.
            get { return ((XmlElement)DocumentElement.SelectSingleNode("Wniosek/NumerWersji")).GetAttribute("val"); }
        }

        public string SumaKontrolnaVal
        {
            get
            {
                XmlNode suma = DocumentElement.SelectSingleNode("SumaKontrolna");
                return suma == null ? string.Empty : suma.InnerText;
            }
            set
            {
                XmlNode suma = DocumentElement.SelectSingleNode("SumaKontrolna");
                if (suma == null)
                    suma = DocumentElement.AppendChild(CreateElement("SumaKontrolna"));
                suma.InnerText = value;
            }
        }

        public string ProjectTitle
        {
            get
            {
                XmlElement tytul = (XmlElement)DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/TytulProjektu");
                return tytul == null ? string.Empty : tytul.GetAttribute("val");
            }
        }

        public DateTime? DataOd
        {
            get { return DataOkresu("DataOd"); }
        }

        public DateTime? DataDo
        {
            get { return DataOkresu("DataDo"); }
        }

        private DateTime? DataOkresu(string nazwa)
        {
            XmlElement data = (XmlElement)DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/OkresRealizacjiProjektu/" + nazwa);
            DateTime wynik;
            // A missing element, a missing val attribute or text in any other format gives null
            // instead of an exception.
            if (data != null && DateTime.TryParseExact(data.GetAttribute("val"), FormatyDat, CultureInfo.InvariantCulture, DateTimeStyles.None, out wynik))
                return wynik;
            return null;
        }

        public bool SlownikiDodane
        {
            get { return Slowniki != null; }
        }

        /// <summary>
        /// Dołącza słowniki generatora wniosku (Dokumenty/Slowniki), zastępując dotychczasowe.
        /// </summary>
        public void DodajSlowniki()
        {
            // Removing first means repeated calls do not add further copies of the dictionaries.
            UsunSlowniki();
            if (CurrGen.Slowniki != null)
                DocumentElement.AppendChild(ImportNode(CurrGen.Slowniki.DocumentElement, true));
        }

        public void UsunSlowniki()
        {
            XmlNode slowniki = Slowniki;
            if (slowniki != null)
                DocumentElement.RemoveChild(slowniki);
        }

        /// <summary>
        /// Usuwa z dokumentu elementy robocze: identyfikatory pól, słowniki i listę błędów.
        /// </summary>
        public void Clean(bool usunSlowniki)
        {
            Clean(usunSlowniki, true);
        }

        public void Clean(bool usunSlowniki, bool usunListeBledow)
        {
            // The query covers the whole document, Slowniki included, but removes only ids with
            // the generated prefix.
            foreach (XmlAttribute id in SelectNodes("//@id[starts-with(., '" + IdPrefix + "')]"))
                id.OwnerElement.RemoveAttribute("id");
            if (usunSlowniki)
                UsunSlowniki();
            XmlNode lista = DocumentElement.SelectSingleNode("ListaBledow");
            // Clean(bool) passes true here, so only the two-argument form can keep the error list.
            if (usunListeBledow && lista != null)
                DocumentElement.RemoveChild(lista);
        }

        /// <summary>
        /// Czyści listę błędów walidacji.
        /// </summary>
        public void ClearList()
        {
            XmlNode lista = DocumentElement.SelectSingleNode("ListaBledow");
            // RemoveAll empties the element, its attributes included, but keeps it in place,
            // unlike Clean, which removes ListaBledow itself.
            if (lista != null)
                lista.RemoveAll();
        }

        public string UpdateCheckSum()
        {
            return CurrGen.Methods.UpdateCheckSum(this);
        }

        public XmlDocument getPureKSI()
        {
            return CurrGen.ksiConverter.toPureKSI(this);
        }

        /// <summary>
        /// Ustawia generator właściwy dla wersji wniosku jako bieżący.
        /// </summary>
        public void SelectProperEngine()
        {
            // The engine is bound both to this document and to the session, so documents without
            // their own engine fall back to the same one.
            currGen = GWAApp.Instance.Generators[WersjaWnioskuVal];
            GWASession.CurrentEngine = currGen;
        }

        /// <summary>
        /// Lista pól wniosku (elementy z atrybutem val), które dostają identyfikatory formularza.
        /// </summary>
        public void RefreshNodeList()
        {
            nodeList = new List<XmlElement>();
            // Elements are collected in document order, which fixes their numbers; val elements
            // under Wniosek that carry an id without the prefix are left out and keep that id.
            foreach (XmlElement pole in DocumentElement.SelectNodes("Wniosek//*[@val][not(@id) or starts-with(@id, '" + IdPrefix + "')]"))
                nodeList.Add(pole);
        }

        /// <summary>
        /// Nadaje polom identyfikatory $1, $2... po których formularz odsyła wartości; wszystkie=true
        /// przelicza listę pól od nowa.
        /// </summary>
        public void XmlRefreshIds(bool wszystkie)
        {
            // The cached list is reused unless a full refresh is asked for or the watcher dropped
            // it after a structural change; without a watcher, a newly added field is missed until
            // XmlRefreshIds(true).
            if (wszystkie || nodeList == null)
                RefreshNodeList();
            // Numbering restarts at 1 on every call, so a field keeps its id only while the list
            // stays the same: after a field with val is inserted before it and the list is
            // rebuilt, $5 becomes $6.
            int nr = 1;
            foreach (XmlElement pole in nodeList)
                pole.SetAttribute("id", IdPrefix + (nr++));
        }

        public bool StructureWatcherRegistered
        {
            get { return structureWatcherRegistered; }
        }

        private void RegisterWatcher()
        {
            NodeInserted += StructureChanged;
            NodeRemoved += StructureChanged;
            structureWatcherRegistered = true;
        }

        /// <summary>
        /// Removing handlers that were never added does nothing, so this is harmless on a document
        /// loaded without the watcher.
        /// </summary>
        public void UnregisterWatcher()
        {
            NodeInserted -= StructureChanged;
            NodeRemoved -= StructureChanged;
            structureWatcherRegistered = false;
        }

        private void StructureChanged(object sender, XmlNodeChangedEventArgs e)
        {
            // Setting ids or values also raises insert events for attribute and text nodes;
            // ignoring them keeps XmlRefreshIds from dropping the list it is numbering.
            if (e.Node.NodeType == XmlNodeType.Element)
                nodeList = null;
        }
    }
}
