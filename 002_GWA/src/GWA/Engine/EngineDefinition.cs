/*
 * Holds one engine's configuration and loaded resources as public fields: directories and URLs,
 * XML documents for validations, dictionaries and context help, a schema, compiled XSL transforms,
 * KSI data, a methods object and named sections. Apart from ShowNDWLink, which starts false, every
 * field keeps its default (null) until it is assigned. The only behaviour is CreateNewEmptyXml,
 * which hands out copies of the EmptyXml template.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using GWA.KSI;

namespace GWA.Engine
{
    public class EngineDefinition
    {
        public string WorkDir;
        public string GrafikaDir;
        public string GrafikaURL;
        public string WorkUrl;
        public string wersja;

        public GeneratorsCollection Generators;
        public Dictionary<string, string> UpdateFiles;

        public XmlDocument Walidacje;
        public XmlSchema Schema;
        public XmlDocument Slowniki;
        public XmlDocument PomocKontekstowa;


        public XmlDocument EmptyXml;
        public byte[] HelpData;
        public string HelpUrl;

        public string PotrzebnyUpgrade;

        public XmlDocument SchemaXml;

        public XslCompiledTransform xslEdit;
        public XslCompiledTransform xslProjectInfo;
        public XslCompiledTransform xslBeneficiary;
        public XslCompiledTransform xslCharacteristic;
        public XslCompiledTransform xslStatement;
        public XslCompiledTransform xslDetailBudget;
        public XslCompiledTransform xslBudget;
        public XslCompiledTransform xslSchedule;
        public XslCompiledTransform xslKSI;
        public XslCompiledTransform xslPreview;
        public XslCompiledTransform xslPDF;
        public XslCompiledTransform xslUpgrade;
        public XslCompiledTransform xslKSIUsunTransform;


        //Wszystko co związane z KSI
        public string KSIPustyWniosek;
        public XmlDocument KSISlowniki;
        public string KSIIDSystemuLokalnego;
        public XmlDocument KSIWalidacje;
        public byte[] KSIHelpData;
        public string KSIHelpUrl;

        public EngineMethodsBaseClass Methods;

        /// <summary>
        /// Sekcje silnika.
        /// </summary>
        public Dictionary<string, Section> Sections;

        /// <summary>
        /// Domyślna sekcja.
        /// </summary>
        public Section DefaultSection;

        public bool ShowNDWLink = false;

        public KSIConverter ksiConverter;

        /// <summary>
        /// Plain name and ID pair, used as the values of Sections and as DefaultSection.
        /// </summary>
        public class Section
        {
            public string SectionName;
            public string SectionID;
        }

        /// <summary>
        /// EmptyXml must be assigned first, or this throws NullReferenceException.
        /// XmlDocument.Clone is a deep copy, so callers can edit the result without changing the
        /// shared template.
        /// </summary>
        public XmlDocument CreateNewEmptyXml()
        {
            return (XmlDocument)EmptyXml.Clone();
        }
    }
}
