/*
 * Loads and holds the engine's process-wide state. A single lazily created instance carries the
 * application directories and the per-version generator definitions, while static members hold
 * paths, the combined client script and helper methods. Startup runs InitializeApp, which reads
 * appSettings and then calls InitGWA. InitGWA prepares the dynamic work and temp folders, reads or
 * creates the instance GUID, writes the combined script and finally parses the generators config
 * into EngineDefinition objects with their XML documents and XSL transforms. Later calls use the
 * static helpers to build export file names, run transforms, read plain or .enc files and pack
 * output as ZIP archives, and most of them resolve paths through HttpContext.Current.
 */
using System;
using System.Web;
using System.Web.Configuration;
using System.Xml.Xsl;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Reflection;
using Microsoft.Win32;
using System.Text;
using GWA.Engine;
using ICSharpCode.SharpZipLib.Zip;
using System.Diagnostics;
using System.Collections.Specialized;
using System.Configuration;
using System.Security.Cryptography;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using GWA.KSI;
using GWA;

/// <summary>
/// Singleton klasa, reprezentujaca  silnik
/// </summary>
public sealed class GWAApp
{
/// <summary>
/// StringWriter reports UTF-16 as its Encoding. This subclass reports the encoding passed in
/// instead, so output that writes an XML declaration through it, such as the XSLT output in
/// DoTransform, declares that encoding.
/// </summary>
public class StringWriterWithEncoding : StringWriter
{
    private Encoding encoding;

    public StringWriterWithEncoding(StringBuilder builder, Encoding encoding) : base(builder)
    {
        this.encoding = encoding;
    }

    public override Encoding Encoding
    {
        get { return encoding; }
    }
}

/// <summary>
/// Holds the singleton. The CLR runs the static initializer of instance once, when Nested is first
/// used, which happens on the first read of Instance.
/// </summary>
private class Nested
{
    internal static readonly GWAApp instance = new GWAApp();
}
/// <summary>
/// Timestamp pattern appended to export file names. It is 15 characters long, and
/// GetFileNameFromPath relies on that length to cut the stamp back off.
/// </summary>
const string fnFormat = "yyyy_MM_dd_HHmm";
/// <summary>
/// ValidChars and TransliteratedChars are matched by position, so both strings must stay the same length and
/// order. For example, 'ą' at some index in ValidChars maps to the 'a' at the same index in
/// TransliteratedChars.
/// </summary>
const string ValidChars = "[]()_. abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZąćęłńóśżźĄĆĘŁŃÓŚŻŹ0123456789";
/// <summary>
/// Characters missing from ValidChars have no mapping: TransliterateFileName turns them into '_',
/// while CleanFilename drops them.
/// </summary>
const string TransliteratedChars = "_____. abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZacelnoszzACELNOSZZ0123456789";

/// <summary>
/// The folder name is constant, so each start of the application reuses the same folder under the
/// system temp path, and PrepareTempDir wipes it.
/// </summary>
static string tempPath = "GWATemp-9D491983-8BEF-41d2-9E5F-3016625ADBD5";
public static string TempFolder = Path.Combine(Path.GetTempPath(), tempPath);
/// <summary>
/// Physical path of DynamicWorkUrl, set by PrepareWorkDir. WriteFileInWorkDir combines names with
/// it, so it must be set before any write.
/// </summary>
public static string DynamicWorkPhysicalFolder;

/// <summary>
/// URL of the combined client script file, set by RebuildSuperScript, with the content hash in its
/// file name.
/// </summary>
public static string SuperScriptUrl;
public GeneratorsCollection Generators;

/// <summary>
/// Key into Generators used by DefaultGenerator; it must match a Wersja value in the generators
/// config.
/// </summary>
public string DefaultVersion = GWA.Properties.Settings.Default.DefaultVersion;

/// <summary>
/// Both values come from appSettings and are null when the key is absent. LoadTransform treats a
/// null XslLoadMode like the empty string.
/// </summary>
public string TestMode = System.Configuration.ConfigurationManager.AppSettings["Test"];
public string XslLoadMode = System.Configuration.ConfigurationManager.AppSettings["XslLoadMode"];
/// <summary>
/// Read from or written to instanceguid.config by LoadInstanceGuid, so it stays the same across
/// restarts. GetEngineVersionCode shows a short hash of it.
/// </summary>
public static string InstanceGuid;
public string appDir;

// katalog, w ktorym są pliki tworzące silnik
public string workDir;
// katalog, w ktorym są dynamiczne pliki silnika
public string workDirUrl;
public string htmlDocDir;
public string versionNo;
public string buildNo;
public string timeout;
public bool schemaValidation;
public DateTime lastServerCheck;

public string HtmlMessage = "";
// ----------------------------------------------------------------------------------------------
public static string DynamicWorkUrl = System.Web.VirtualPathUtility.ToAbsolute(GWA.Properties.Settings.Default.WorkUrl);
public static string superScript;
internal static string SuperScriptTemplateName = "superscript_{0}.js";
/// <summary>
/// Set by RebuildSuperScript when the combined script could not be written to disk; in that case
/// superScript holds the only copy of the content.
/// </summary>
public static bool DirectServeSuperScript = false;

public static XmlDocument CreateXmlDocument(string xmlstring)
{
    XmlDocument doc = new XmlDocument();
    doc.LoadXml(xmlstring);
    return doc;
}
/// <summary>
/// Reads the whole file through LoadAllText before parsing, so .enc files are decrypted and
/// relative names resolve against appDir.
/// </summary>
public static XmlReader CreateXmlReader(string filename)
{
    string xmlstring = LoadAllText(filename);
    StringReader sr = new StringReader(xmlstring);
    XmlReader reader = XmlTextReader.Create(sr);
    return reader;
}

public static XmlReader CreateXmlReaderFromString(string content)
{
    return new XmlTextReader(new StringReader(content));
}
/// <summary>
/// Round-trips through OuterXml, so the reader sees a serialized copy rather than the live
/// document.
/// </summary>
public static XmlReader CreateXmlReader(XmlDocument xmlDoc)
{
    return CreateXmlReaderFromString(xmlDoc.OuterXml);
}

/// <summary>
/// Starts true. While it is true, LoadGenerators skips XSL precompilation and both engine version
/// strings get their editor suffix.
/// </summary>
public static bool isOffline = true;
/// <summary>
/// Wczytuje pliki konfiguracyjne poszczególnych wersji
/// </summary>
/// <returns></returns>
public static GeneratorsCollection LoadGenerators()
{
    // Builds one EngineDefinition per Wniosek element of the generators config, keyed by its
    // Wersja/@val. Each element must provide WorkDir, PustyWniosek, HelpUrl, Slowniki,
    // PomocKontekstowa, Walidacje, Schemat, SzablonPodgladu, SzablonPDF and KlasaBazowa. A missing
    // one makes .Value throw on a null node, which aborts the whole load.
    GWAXslPrecompiler precomp = new GWAXslPrecompiler();
    XmlDocument doc = new XmlDocument();
    doc.LoadXml(LoadAllText(ResolvePhysicalPath(GWA.Properties.Settings.Default.GeneratorsConfig)));
    GWA.GWADebug.LogFile.Append("Loaded generators");
    XmlNodeList wnioski = doc.DocumentElement.SelectNodes("Wniosek");
    GeneratorsCollection generators = new GeneratorsCollection();
    foreach (XmlNode wniosek in wnioski)
    {
        // Load generator
        EngineDefinition generator = new EngineDefinition();
        Dictionary<string, string> updateFiles = new Dictionary<string, string>();
        string filename;
        string verNo = wniosek.SelectSingleNode("Wersja/@val").Value;
        GWA.GWADebug.LogFile.Append("Loading generator " + verNo);
        // The generator is registered before its fields are filled. The collection holds this same
        // object, so the fields set below are visible through it.
        generators.Add(verNo, generator);

        // WorkDir may use the "~" prefix. The same value gives both the physical folder and its
        // URL, and grafika is taken as a fixed subfolder of each.
        generator.WorkDir = ResolvePhysicalPath(wniosek.SelectSingleNode("WorkDir/@val").Value);
        generator.WorkUrl = ResolveUrlPath(wniosek.SelectSingleNode("WorkDir/@val").Value);
        generator.GrafikaDir = Path.Combine(generator.WorkDir, "grafika");
        generator.GrafikaURL = VirtualPathUtility.Combine(VirtualPathUtility.AppendTrailingSlash(generator.WorkUrl), "grafika");
        // An absent PotrzebnyUpgrade element leaves an empty string rather than null.
        XmlNode n = wniosek.SelectSingleNode("PotrzebnyUpgrade");
        if (n == null)
        {
            generator.PotrzebnyUpgrade = string.Empty;
        }
        else
        {
            generator.PotrzebnyUpgrade = ResolvePhysicalPath(wniosek.SelectSingleNode("PotrzebnyUpgrade/@val").Value);
        }
        // Update file names
        XmlNodeList upgradeNodes = wniosek.SelectNodes("Upgrade");
        foreach (XmlNode upgradeNode in upgradeNodes)
        {
            // Maps each target version (the "to" attribute) to its upgrade file name, and
            // GetUpdateFileName reads this map. Two Upgrade elements with the same "to" make
            // Dictionary.Add throw.
            updateFiles.Add(((XmlElement)upgradeNode).GetAttribute("to"), ((XmlElement)upgradeNode).GetAttribute("filename"));
        }
        generator.UpdateFiles = updateFiles;

        // Changes the process-wide current directory to this version's folder, so after the loop
        // it points at the last generator's WorkDir.
        Directory.SetCurrentDirectory(generator.WorkDir);
        filename = wniosek.SelectSingleNode("PustyWniosek/@filename").Value;
        generator.EmptyXml = new XmlDocument();
        generator.EmptyXml.Load(CreateXmlReader(Path.Combine(generator.WorkDir, filename)));

        filename = wniosek.SelectSingleNode("HelpUrl/@filename").Value;
        // The help file name is joined with a backslash before resolving, and HelpData keeps the
        // raw bytes of the same file.
        generator.HelpUrl = ResolveUrlPath(generator.WorkUrl + "\\" + filename);
        generator.HelpData = File.ReadAllBytes(Path.Combine(generator.WorkDir, filename));

        filename = wniosek.SelectSingleNode("Slowniki/@filename").Value;
        generator.Slowniki = new XmlDocument();
        generator.Slowniki.Load(CreateXmlReader(Path.Combine(generator.WorkDir, filename)));


        filename = wniosek.SelectSingleNode("PomocKontekstowa/@filename").Value;
        generator.PomocKontekstowa = new XmlDocument();
        generator.PomocKontekstowa.Load(CreateXmlReader(Path.Combine(generator.WorkDir, filename)));


        filename = wniosek.SelectSingleNode("Walidacje/@filename").Value;
        generator.Walidacje = new XmlDocument();
        generator.Walidacje.Load(CreateXmlReader(Path.Combine(generator.WorkDir, filename)));


        filename = wniosek.SelectSingleNode("Schemat/@filename").Value;

        generator.SchemaXml = new XmlDocument();
        generator.SchemaXml.Load(CreateXmlReader(Path.Combine(generator.WorkDir, filename)));
        // The schema is built from the SchemaXml document just loaded, so the schema file is read
        // only once.
        generator.Schema = SchemaUtils.LoadSchema(generator.SchemaXml);

        string xslTemplate = string.Empty;
        // For the versions listed here the edit form is split into per-section templates, each
        // loaded from its name plus ".precompiled.xsl". Every other version uses a single
        // SzablonEdycji template stored in xslEdit, so a new split version must be added to this
        // condition.
        if (verNo == "6.4" || verNo == "7.5" || verNo == "8.6" || verNo == "8.7")
        {
            xslTemplate = wniosek.SelectSingleNode("SzablonEdycjiInformacjeProjekt/@filename").Value;
            filename = Path.Combine(generator.WorkDir, xslTemplate + ".precompiled.xsl");
            generator.xslProjectInfo = LoadTransform(filename);

            xslTemplate = wniosek.SelectSingleNode("SzablonEdycjiBeneficjent/@filename").Value;
            filename = Path.Combine(generator.WorkDir, xslTemplate + ".precompiled.xsl");
            generator.xslBeneficiary = LoadTransform(filename);

            xslTemplate = wniosek.SelectSingleNode("SzablonEdycjiCharakterystyka/@filename").Value;
            filename = Path.Combine(generator.WorkDir, xslTemplate + ".precompiled.xsl");
            generator.xslCharacteristic = LoadTransform(filename);

            xslTemplate = wniosek.SelectSingleNode("SzablonEdycjiOswiadczenie/@filename").Value;
            filename = Path.Combine(generator.WorkDir, xslTemplate + ".precompiled.xsl");
            generator.xslStatement = LoadTransform(filename);

            xslTemplate = wniosek.SelectSingleNode("SzablonEdycjiBudzet/@filename").Value;
            filename = Path.Combine(generator.WorkDir, xslTemplate + ".precompiled.xsl");
            generator.xslBudget = LoadTransform(filename);

            xslTemplate = wniosek.SelectSingleNode("SzablonEdycjiSzczegolowyBudzet/@filename").Value;
            filename = Path.Combine(generator.WorkDir, xslTemplate + ".precompiled.xsl");
            generator.xslDetailBudget = LoadTransform(filename);

            xslTemplate = wniosek.SelectSingleNode("SzablonEdycjiHarmonogram/@filename").Value;
            filename = Path.Combine(generator.WorkDir, xslTemplate + ".precompiled.xsl");
            generator.xslSchedule = LoadTransform(filename);

            xslTemplate = wniosek.SelectSingleNode("SzablonEdycjiKSI/@filename").Value;
            filename = Path.Combine(generator.WorkDir, xslTemplate + ".precompiled.xsl");
            generator.xslKSI = LoadTransform(filename);
        }
        else
        {
            xslTemplate = wniosek.SelectSingleNode("SzablonEdycji/@filename").Value;
            filename = Path.Combine(generator.WorkDir, xslTemplate + ".precompiled.xsl");
            generator.xslEdit = LoadTransform(filename);
        }

        // xslTemplate now holds the last template name read above: the KSI template for split
        // versions, or SzablonEdycji otherwise. Only that template is passed to the precompiler.
        filename = Path.Combine(generator.WorkDir, xslTemplate);

        // uruchamia prekompilator pliku XSL jesli wczytuje z pominieciem wczytywania z pliku binarnego
        if (!isOffline)
        {
			try 
			{
	            precomp.Precompile(filename, filename + ".precompiled.xsl");
			}
			catch (Exception e)
			{
				GWA.GWADebug.LogFile.Append(e.ToString());
			}
        }

        filename = Path.Combine(generator.WorkDir, wniosek.SelectSingleNode("SzablonPodgladu/@filename").Value);
        // LoadTransform returns null when neither the XSL source nor its compiled dll loads, so
        // xslPreview, xslPDF and the other transforms can be null.
        generator.xslPreview = LoadTransform(filename);


        filename = Path.Combine(generator.WorkDir, wniosek.SelectSingleNode("SzablonPDF/@filename").Value);
        generator.xslPDF = LoadTransform(filename);

        // Only the first Upgrade element supplies xslUpgrade, while the loop above records every
        // Upgrade element in UpdateFiles.
        XmlNode upgrade = wniosek.SelectSingleNode("Upgrade");
        if (upgrade != null)
        {
            filename = Path.Combine(generator.WorkDir, wniosek.SelectSingleNode("Upgrade/@filename").Value);
            generator.xslUpgrade = LoadTransform(filename);
        }


        string KSIConverterClass = "";
        XmlNode XmlSectionKSI = wniosek.SelectSingleNode("KSI");
        // The KSI block is optional, but when present all of its child entries are required. Its
        // converter class name is kept for the reflection step below.
        if (XmlSectionKSI != null)
        {
            filename = XmlSectionKSI.SelectSingleNode("TransformacjaValue/@filename").Value;
            generator.xslKSIUsunTransform = LoadTransform(Path.Combine(generator.WorkDir, filename));
            generator.KSIPustyWniosek = XmlSectionKSI.SelectSingleNode("PustyWniosek/@filename").Value;
            generator.KSISlowniki = new XmlDocument();
            generator.KSISlowniki.Load(CreateXmlReader(Path.Combine(generator.WorkDir, XmlSectionKSI.SelectSingleNode("Slowniki/@filename").Value)));
            KSIConverterClass = XmlSectionKSI.SelectSingleNode("Konwerter/@class").Value;
            generator.KSIIDSystemuLokalnego = XmlSectionKSI.SelectSingleNode("IDSystemuLokalnego/@id").Value;
            generator.KSIWalidacje = new XmlDocument();
            generator.KSIWalidacje.Load(CreateXmlReader(Path.Combine(generator.WorkDir, XmlSectionKSI.SelectSingleNode("Walidacje/@filename").Value)));
            filename = XmlSectionKSI.SelectSingleNode("HelpUrl/@filename").Value;
            generator.KSIHelpUrl = ResolveUrlPath(generator.WorkUrl + "\\" + filename);
            generator.KSIHelpData = File.ReadAllBytes(Path.Combine(generator.WorkDir, filename));
        }


        // The type name is looked up only in the executing assembly. An unknown name leaves
        // Methods null, and a type not derived from EngineMethodsBaseClass also gives null through
        // the as cast.
        string baseClass = wniosek.SelectSingleNode("KlasaBazowa/@class").Value;
        Assembly assembly = Assembly.GetExecutingAssembly();
        Type type = assembly.GetType(baseClass);
        if (type != null)
        {
            // CreateInstance with an empty argument array calls a parameterless constructor,
            // whether public or not.
            object methods = type.InvokeMember(null, BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.CreateInstance, null, null, new object[] { });

            generator.Methods = methods as EngineMethodsBaseClass;

        }


        if (KSIConverterClass.Length > 0)
        {
            Type KSItype = assembly.GetType(KSIConverterClass);
            if (KSItype != null)
            {
                object converter = KSItype.InvokeMember(null, BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.CreateInstance, null, null, new object[] { });
                generator.ksiConverter = converter as GWA.KSI.KSIConverter;

            }

        }
        generator.Sections = new Dictionary<string, EngineDefinition.Section>();
        // Only the first sekcje element is read. A duplicate SectionId makes Dictionary.Add throw,
        // and if several sections carry default='true' the last one wins.
        XmlNodeList sekcje = wniosek.SelectNodes("sekcje[1]/sekcja");
        foreach (XmlNode sekcja in sekcje)
        {
            EngineDefinition.Section section = new EngineDefinition.Section();

            section.SectionID = sekcja.SelectSingleNode("@SectionId").Value;
            section.SectionName = sekcja.SelectSingleNode("@SectionName").Value;
            if (sekcja.SelectSingleNode("@default[.='true']") != null)
            {
                generator.DefaultSection = section;
            }
            generator.Sections.Add(section.SectionID, section);
        }

        // initialize fixes
        {
            // Collects each fixClass name and hands the list to the version's methods object. A
            // Fix element therefore needs KlasaBazowa to name a type that was found, since initFix
            // is called on generator.Methods.
            XmlNode XmlFix = wniosek.SelectSingleNode("Fix");
            if (XmlFix != null)
            {
                XmlNodeList fixClasses = XmlFix.SelectNodes("fixClass");
                List<string> fixnames = new List<string>();
                foreach (XmlNode fixEntry in fixClasses)
                {
                    XmlElement xmlElement = (XmlElement)fixEntry;
                    string fixClassName = xmlElement.GetAttribute("name");
                    fixnames.Add(fixClassName);
                }
                generator.Methods.initFix(fixnames.ToArray());
            }
        }


        XmlElement xmlNdwLink = (XmlElement)wniosek.SelectSingleNode("LinkDlaNiedowidzacych");
        if (xmlNdwLink != null)
        {
            // Only the exact value "T" turns the link on; any other value, or a missing element,
            // turns it off.
            generator.ShowNDWLink = xmlNdwLink.GetAttribute("val") == "T";
        }
        else
        {
            generator.ShowNDWLink = false;
        }

    }
    return generators;
}
// ------------------------------------------------------------------------------------------------------
private enum Section
{
    /// <summary>
    /// Each member matches one pair of start and end comment markers in RemoveSection.
    /// </summary>
    ProjectInfo,
    Beneficiery,
    Characteristic,
    Statement,
    DetailBudged,
    Budged,
    Schedule
};

/// <summary>
/// Keeps one section of an XSL document by removing the marked blocks of the other six sections in
/// turn. Each removal works on the result of the previous one, so RemoveSection searches for its
/// markers again every time.
/// </summary>
private static string PrepareSection(Section section, string document)
{

    switch (section)
    {
        case Section.ProjectInfo:
            {
                document = RemoveSection(Section.Beneficiery, document);
                document = RemoveSection(Section.Characteristic, document);
                document = RemoveSection(Section.Statement, document);
                document = RemoveSection(Section.DetailBudged, document);
                document = RemoveSection(Section.Budged, document);
                document = RemoveSection(Section.Schedule, document);
                break;
            }
        case Section.Beneficiery:
            {
                document = RemoveSection(Section.ProjectInfo, document);
                document = RemoveSection(Section.Characteristic, document);
                document = RemoveSection(Section.Statement, document);
                document = RemoveSection(Section.DetailBudged, document);
                document = RemoveSection(Section.Budged, document);
                document = RemoveSection(Section.Schedule, document);
                break;
            }
        case Section.Characteristic:
            {
                document = RemoveSection(Section.ProjectInfo, document);
                document = RemoveSection(Section.Beneficiery, document);
                document = RemoveSection(Section.Statement, document);
                document = RemoveSection(Section.DetailBudged, document);
                document = RemoveSection(Section.Budged, document);
                document = RemoveSection(Section.Schedule, document);
                break;
            }
        case Section.Statement:
            {
                document = RemoveSection(Section.ProjectInfo, document);
                document = RemoveSection(Section.Beneficiery, document);
                document = RemoveSection(Section.Characteristic, document);
                document = RemoveSection(Section.DetailBudged, document);
                document = RemoveSection(Section.Budged, document);
                document = RemoveSection(Section.Schedule, document);
                break;
            }
        case Section.DetailBudged:
            {
                document = RemoveSection(Section.ProjectInfo, document);
                document = RemoveSection(Section.Beneficiery, document);
                document = RemoveSection(Section.Characteristic, document);
                document = RemoveSection(Section.Statement, document);
                document = RemoveSection(Section.Budged, document);
                document = RemoveSection(Section.Schedule, document);
                break;
            }
        case Section.Budged:
            {
                document = RemoveSection(Section.ProjectInfo, document);
                document = RemoveSection(Section.Beneficiery, document);
                document = RemoveSection(Section.Characteristic, document);
                document = RemoveSection(Section.Statement, document);
                document = RemoveSection(Section.DetailBudged, document);
                document = RemoveSection(Section.Schedule, document);
                break;
            }
        case Section.Schedule:
            {
                document = RemoveSection(Section.ProjectInfo, document);
                document = RemoveSection(Section.Beneficiery, document);
                document = RemoveSection(Section.Characteristic, document);
                document = RemoveSection(Section.Statement, document);
                document = RemoveSection(Section.DetailBudged, document);
                document = RemoveSection(Section.Budged, document);
                break;
            }
    }

    return document;
}

/// <summary>
/// Cuts out the text from the start marker of the given section through the end of its end marker,
/// using the first occurrence of each. Both markers must be present, with the start before the end.
/// Example: a start marker at index 100 and an end marker at index 500 with length 45 give rEnd
/// 545, so 445 characters are removed from index 100.
/// </summary>
private static string RemoveSection(Section section, string document)
{
    int rStart = 0;
    int rEnd = 0;
    string commentPoczatek = string.Empty;
    string commentKoniec = string.Empty;

    switch (section)
    {
        case Section.ProjectInfo:
            {
                commentPoczatek = "<xsl:comment>PoczatekSekcjiInformacjeOProjekcie</xsl:comment>";
                commentKoniec = "<xsl:comment>KoniecSekcjiInformacjeOProjekcie</xsl:comment>";
                break;
            }
        case Section.Beneficiery:
            {
                commentPoczatek = "<xsl:comment>PoczatekSekcjiBeneficjent</xsl:comment>";
                commentKoniec = "<xsl:comment>KoniecSekcjiBeneficjent</xsl:comment>";
                break;
            }
        case Section.Characteristic:
            {
                commentPoczatek = "<xsl:comment>PoczatekSekcjiCharakterystykaProjektu</xsl:comment>";
                commentKoniec = "<xsl:comment>KoniecSekcjiCharakterystykaProjektu</xsl:comment>";
                break;
            }
        case Section.Statement:
            {
                commentPoczatek = "<xsl:comment>PoczatekSekcjiOswiadczenie</xsl:comment>";
                commentKoniec = "<xsl:comment>KoniecSekcjiOswiadczenie</xsl:comment>";
                break;
            }
        case Section.DetailBudged:
            {
                commentPoczatek = "<xsl:comment>PoczatekSekcjiSzczegolowyBudzet</xsl:comment>";
                commentKoniec = "<xsl:comment>KoniecSekcjiSzczegolowyBudzet</xsl:comment>";
                break;
            }
        case Section.Budged:
            {
                commentPoczatek = "<xsl:comment>PoczatekSekcjiBudzetProjektu</xsl:comment>";
                commentKoniec = "<xsl:comment>KoniecSekcjiBudzetProjektu</xsl:comment>";
                break;
            }
        case Section.Schedule:
            {
                commentPoczatek = "<xsl:comment>PoczatekSekcjiHarmonogram</xsl:comment>";
                commentKoniec = "<xsl:comment>KoniecSekcjiHarmonogram</xsl:comment>";
                break;
            }
    }

    rEnd = document.IndexOf(commentKoniec) + commentKoniec.Length;
    rStart = document.IndexOf(commentPoczatek);
    int rLength = rEnd - rStart;

    document = document.Remove(rStart, rLength);

    return document;
}



/// <summary>
/// Overwrites htmlDocDir from the HtmlDocDir setting. When called through InitGWA, it replaces the
/// value InitializeApp took from appSettings or the registry.
/// </summary>
public static void InitHtmldoc()
{
    Instance.htmlDocDir = ResolvePhysicalPath(GWA.Properties.Settings.Default.HtmlDocDir);
}

/// <summary>
/// The order matters. PrepareWorkDir sets DynamicWorkPhysicalFolder, which RebuildSuperScript needs
/// to write its file, and both the script and the generators are read through LoadAllText, which
/// depends on appDir set by the caller.
/// </summary>
public static void InitGWA()
{
    PrepareWorkDir();
    PrepareTempDir();
    LoadInstanceGuid();
    RebuildSuperScript();
    InitHtmldoc();
    Instance.Generators = LoadGenerators();
}

/// <summary>
/// Application state of the current request's context; outside a request HttpContext.Current is
/// null and reading this throws.
/// </summary>
private System.Web.HttpApplicationState Application
{
    get { return System.Web.HttpContext.Current.Application; }
}

public static bool AppInitialized = false;

/// <summary>
/// Fills the singleton's directories and flags from appSettings and the request's application path,
/// then runs InitGWA. It needs an active request because it maps paths through HttpContext.Current.
/// An empty htmlDocDir stops startup with an exception, and other failures also surface as
/// exceptions, so true is the only value returned.
/// </summary>
public static bool InitializeApp()
{
    GWA.GWADebug.LogFile.Append("Initialize()");
    NameValueCollection config = System.Configuration.ConfigurationManager.AppSettings;
    string appUrl = System.Web.HttpContext.Current.Request.ApplicationPath;
    string appPhysicalDir = System.Web.HttpContext.Current.Request.MapPath(appUrl);
    Instance.appDir = appPhysicalDir;
    Instance.workDir = ResolvePhysicalPath(config["workDir"]);
    Instance.workDirUrl = ResolvePhysicalPath(config["workDirUrl"]);
    if (config["htmlDocDir"] != null)
    {
        Instance.htmlDocDir = ResolvePhysicalPath(config["htmlDocDir"]);
    }
    else
    {
        // Without an htmlDocDir setting, the folder comes from a registry value under
        // HKEY_LOCAL_MACHINE, with a trailing backslash added.
        Instance.htmlDocDir = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Easy Software Products\\HTMLDOC", "data", "") + "\\";
    }
    if (Instance.htmlDocDir == null || Instance.htmlDocDir == "")
    {
        throw new Exception("HTMLDoc jest nieprawidłowo skonfigurowany.");
    }
    Instance.versionNo = config["versionNo"];
    Instance.buildNo = config["buildNo"];
    // Only the exact string "1" turns schema validation on.
    Instance.schemaValidation = config["schemaValidation"] == "1";
    GWA.GWADebug.LogFile.Append("call initgwa");
    InitGWA();
    GWA.GWADebug.LogFile.Append("END Initialize()");
    return true;
}

/// <summary>
/// Maps each character by its index in ValidChars to the same index in TransliteratedChars and
/// turns characters not found into '_', so the length is kept. Example: "Łódź-1" becomes "Lodz_1".
/// The first entry '[' goes through the else branch, which yields the same '_' its mapping would.
/// </summary>
public static string TransliterateFileName(string fn)
{
    string fn2 = "";
    for (int i = 0; i < (fn.Length); i++)
    {
        int j = ValidChars.IndexOf(fn[i], 0);
        if (j > 0)
        {
            fn2 += TransliteratedChars[j];
        }
        else
        {
            fn2 += "_";
        }
    }
    return fn2;
}

/// <summary>
/// First drops every character not in ValidChars, then transliterates, trims and turns spaces into
/// underscores. Example: "Mój-projekt (2)!" loses '-' and '!', then transliterates to "Mojprojekt
/// _2_", and ends as "Mojprojekt__2_".
/// </summary>
public static string CleanFilename(string fn)
{
    string fn2 = "";
    for (int i = 0; i < (fn.Length); i++)
    {
        if (ValidChars.IndexOf(fn[i], 0) >= 0)
        {
            fn2 += (fn[i]);
        }
    }
    fn2 = TransliterateFileName(fn2);
    fn2 = fn2.Trim().Replace(' ', '_');
    return fn2;
}

/// <summary>
/// Stores the transliterated path in the page's hidden field, and its readable name without the
/// timestamp in the session.
/// </summary>
public static void SetFileName(string path)
{
    path = TransliterateFileName(path);
    GWASession.FileName = GetFileNameFromPath(path);
    GWASession.GenerPage.hfNazwaPliku.Value = path;
}

/// <summary>
/// Returns the bare name for display: it drops the extension, removes a trailing fnFormat stamp
/// when that stamp parses as a date, and turns underscores into spaces. Example:
/// "C:\dir\Moj_projekt_" followed by a valid stamp and ".xml" gives "Moj projekt". Names of 15
/// characters or fewer are never stripped.
/// </summary>
public static string GetFileNameFromPath(string path)
{
    path = path.Trim();
    if (path == String.Empty)
    {
        return String.Empty;
    }
    string fn = Path.GetFileNameWithoutExtension(path);
    if (fn.Length > fnFormat.Length)
    {
        // Dots in the stamp are turned into underscores before parsing, so a stamp written with
        // dots also matches.
        string exported_date = fn.Substring(fn.Length - fnFormat.Length, fnFormat.Length).Replace(".", "_");
        DateTime dt;
        if (DateTime.TryParseExact(exported_date, new string[] { fnFormat }, null, System.Globalization.DateTimeStyles.None, out dt))
        {
            fn = fn.Substring(0, fn.Length - fnFormat.Length);
        }
    }
    return fn.Replace("_", " ").Trim();
}

/// <summary>
/// Repeatedly strips one known ending (underscore, xml, zip_pokl, zip or a single digit, ignoring
/// case) until none matches. It then appends back only the digits removed after the last non-digit
/// ending. Example: "Plan12" loses "2" and "1", so numbers is "12" and the result is "Plan12". In
/// contrast, "Plan_7_xml" loses xml, '_', '7' and '_', and that final '_' clears numbers, giving
/// "Plan".
/// </summary>
public static string TruncateEndingFilename(string fn)
{
    string newfn = fn;
    string[] endings = { "_", "xml", "zip_pokl", "zip", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
    string numbers = string.Empty;
    bool pass;
    do
    {
        pass = false;
        foreach (string end in endings)
        {
            if (newfn.EndsWith(end, StringComparison.CurrentCultureIgnoreCase))
            {
                newfn = newfn.Substring(0, newfn.Length - end.Length);
                if (Char.IsNumber(end[0]))
                {
                    numbers = end[0] + numbers;
                }
                else
                {
                    numbers = string.Empty;
                }
                pass = true;
                break;
            }
        }
    } while (pass == true);
    newfn += numbers;
    return newfn;
}
/// <summary>
/// Builds the export base name from the name the user gave or, failing that, from the project
/// title, with "Wniosek" as the fallback. The name is cut to 100 characters, dots become
/// underscores, known endings are trimmed, and a stamp of the current local time in fnFormat is
/// appended. Example: the title "Nowy projekt.v2" gives "Nowy_projekt_v2_" followed by the stamp.
/// </summary>
public static string GetFileName()
{
    string fn;
    if (GWASession.FileNameProvided)
    {
        fn = CleanFilename(GWASession.FileName);
    }
    else
    {
        fn = CleanFilename(GWASession.CurrentXmlDoc.ProjectTitle);
        if (fn.Trim().Length == 0)
        {
            fn = "Wniosek";
        }
    }
    if (fn.Length > 100)
    {
        fn = fn.Substring(0, 100);
    }
    System.DateTime now = System.DateTime.Now;
    string when = now.ToString(fnFormat);
    fn = fn.Replace(".", "_");
    fn = TransliterateFileName(fn);
    fn = TruncateEndingFilename(fn);
    fn = fn + "_" + when;
    // Shortens runs of underscores left by the earlier steps; for example, a run of three becomes
    // one.
    fn = fn.Replace("____", "_").Replace("___", "_").Replace("__", "_").Replace("__", "_");
    if (fn.Trim().Length == 0)
    {
        fn = "Wniosek";
    }
    return fn;
}

/// <summary>
/// Deletes the whole temp folder with its contents and recreates it empty. Any error, such as a
/// file still in use, is swallowed, so startup goes on even if the cleanup did not complete.
/// </summary>
public static void PrepareTempDir()
{
    try
    {
        if (Directory.Exists(TempFolder))
        {
            Directory.Delete(TempFolder, true);
        }
        if (!Directory.Exists(TempFolder))
        {
            Directory.CreateDirectory(TempFolder);
        }
    }
    catch (Exception)
    {
    }
}
/// <summary>
/// Returns a random name inside TempFolder; the file itself is not created.
/// </summary>
public static string GetTempFileName()
{
    return Path.Combine(TempFolder, Path.GetRandomFileName());
}
/// <summary>
/// Runs the transform into a string whose XML declaration, if any, names UTF-8. Transform errors
/// are logged rather than thrown, so the caller gets whatever was written before the failure,
/// possibly an empty string.
/// </summary>
public static string DoTransform(XslCompiledTransform trans, XmlDocument xmlDoc)
{
    StringBuilder sb = new StringBuilder();

    using (TextWriter writer = new StringWriterWithEncoding(sb, Encoding.UTF8))
    {
        try
        {
            XsltArgumentList arguments = new XsltArgumentList();
            trans.Transform(xmlDoc, arguments, writer);
            writer.Close();
        }
        catch (Exception e)
        {
            GWA.GWADebug.LogFile.Append(e.ToString());
        }
    }
    return sb.ToString();
}

/// <summary>
/// Loads the string result into the given document, or into a new one when null is passed. An empty
/// or partial string from a failed transform makes LoadXml throw.
/// </summary>
public static XmlDocument DoTransform(XslCompiledTransform trans, XmlDocument xmlDoc, XmlDocument xmlDocresult)
{
    if (xmlDocresult == null)
    {
        xmlDocresult = new XmlDocument();
    }
    string s = DoTransform(trans, xmlDoc);
    xmlDocresult.LoadXml(s);
    return xmlDocresult;
}

/// <summary>
/// Chooses the load order from the XslLoadMode setting, ignoring case. A null, empty or "normal"
/// mode tries the XSL file first and then its compiled dll, while "compiled" tries the dll first.
/// Any other value tries neither, and the method returns null whenever nothing loaded.
/// </summary>
public static XslCompiledTransform LoadTransform(string filename)
{
    var mode = Instance.XslLoadMode;
    if (mode == null)
    {
        mode = string.Empty;
    }
    else
    {
        mode = mode.ToLower();
    }
    var enableDebug = false;
    XslCompiledTransform transf = new XslCompiledTransform(enableDebug);
    bool success = false;

    if (mode == "" || mode == "normal")
    {
        success = TryLoadTransformNormal(transf, filename);
        if (!success)
        {
            success = TryLoadTransformCompiled(transf, filename);
        }
    }
    else if (mode == "compiled")
    {
        success = TryLoadTransformCompiled(transf, filename);
        if (!success)
        {
            success = TryLoadTransformNormal(transf, filename);
        }
    }

    if (!success)
    {
        return null;
    }
    return transf;
}

/// <summary>
/// Loads with default XsltSettings, so unlike TryLoadTransformNormal it does not enable document()
/// or embedded scripts.
/// </summary>
public static XslCompiledTransform LoadTransformFromString(string content)
{
    XslCompiledTransform trans = new XslCompiledTransform();
    trans.Load(CreateXmlReaderFromString(content));
    return trans;
}

/// <summary>
/// Reads the XSL source through LoadAllText, so an .enc file is decrypted. XsltSettings(true, true)
/// enables the document() function and embedded scripts. Any failure is logged and reported as
/// false so LoadTransform can try the other form.
/// </summary>
private static bool TryLoadTransformNormal(XslCompiledTransform t, string filename)
{
    if (!FileExists(filename))
    {
        GWA.GWADebug.LogFile.Append(String.Format("LoadTransform: Mode={0}, File={1}: file NOT exists.", Instance.XslLoadMode, filename));
        return false;
    }

    try
    {
        t.Load(CreateXmlReader(filename), new XsltSettings(true, true), null);
        GWA.GWADebug.LogFile.Append(string.Format("LoadTransform: Mode={0}, File={1}: loaded.", Instance.XslLoadMode, filename));
        return true;
    }
    catch (Exception e)
    {
        GWA.GWADebug.LogFile.Append(string.Format("LoadTransform: Mode={0}, File={1}: failed with exception: {2}", Instance.XslLoadMode, filename, e.ToString()));
        return false;
    }
}

/// <summary>
/// Expects a dll named after the XSL file with ".compiled.dll" appended, containing a type named
/// Transform. The dll is read into memory as bytes and loaded from there, so the file is not held
/// open.
/// </summary>
private static bool TryLoadTransformCompiledInner(XslCompiledTransform t, string filename)
{
    string dllname = filename + ".compiled.dll";

    if (!File.Exists(dllname))
    {
        GWA.GWADebug.LogFile.Append(string.Format("LoadTransform: Mode={0}, File={1}, Dll={2}: dll NOT exists.", Instance.XslLoadMode, filename, dllname));
        return false;
    }

    try
    {
        t.Load(Assembly.Load(File.ReadAllBytes(dllname)).GetType("Transform"));
        GWA.GWADebug.LogFile.Append(string.Format("LoadTransform: Mode={0}, File={1}, Dll={2}: loaded.", Instance.XslLoadMode, filename, dllname));
        return true;
    }
    catch (Exception e)
    {
        GWA.GWADebug.LogFile.Append(string.Format("LoadTransform: Mode={0}, File={1}, Dll={2}: failed with exception: {3}.", Instance.XslLoadMode, filename, dllname, e.ToString()));
        return false;
    }
}

/// <summary>
/// Guards the inner loader so that any exception it lets through still ends as false, which keeps
/// the fallback in LoadTransform going.
/// </summary>
private static bool TryLoadTransformCompiled(XslCompiledTransform t, string filename)
{
    try
    {
        return TryLoadTransformCompiledInner(t, filename);
    }
    catch (Exception e)
    {
        string dllname = filename + ".compiled.dll";
        GWA.GWADebug.LogFile.Append(string.Format("LoadTransform: Mode={0}, File={1}, Dll={2}: failed INNER with exception: {3}.", Instance.XslLoadMode, filename, dllname, e.ToString()));
        return false;
    }
}

/// <summary>
/// Resolves relative names against appDir, as LoadAllText does, and counts an encrypted ".enc" copy
/// as present.
/// </summary>
public static bool FileExists(string filename)
{
    var dir = Instance.appDir;
    if (!Path.IsPathRooted(filename))
    {
        filename = Path.Combine(dir, filename);
    }

    return File.Exists(filename) || File.Exists(filename + ".enc");
}

/// <summary>
/// Prefers the plain file; only when it is missing and an ".enc" file exists is that file read and
/// decrypted. Relative names depend on appDir, which InitializeApp sets. If neither file exists,
/// the exception names both the resolved path and the path given.
/// </summary>
public static string LoadAllText(string filename)
{
    string originalFilename = filename;
    var dir = Instance.appDir;
    if (!Path.IsPathRooted(filename))
    {
        filename = Path.Combine(dir, filename);
    }
    if (!File.Exists(filename) && File.Exists(filename + ".enc"))
    {
        filename = filename + ".enc";
        return GWAEncryptor.Encryptor.Decrypt(File.ReadAllText(filename));
    }

    if (!File.Exists(filename))
    {
        throw new Exception("Brak pliku: " + filename + " org: " + originalFilename);
    }

    return File.ReadAllText(filename);
}

// ----------------------------------------
public static void PrepareWorkDir()
{
    // Maps the work URL to disk and creates the folder if needed. It must run before
    // RebuildSuperScript and any WriteFileInWorkDir call.
    DynamicWorkPhysicalFolder = System.Web.HttpContext.Current.Server.MapPath(DynamicWorkUrl);
    if (!Directory.Exists(DynamicWorkPhysicalFolder))
    {
        Directory.CreateDirectory(DynamicWorkPhysicalFolder);
    }
}

/// <summary>
/// Path.GetFileName drops any directory part, so writes always land directly in
/// DynamicWorkPhysicalFolder. Failures are logged and reported as false.
/// </summary>
public static bool WriteFileInWorkDir(string name, byte[] data)
{
    try
    {
        name = Path.GetFileName(name);
        name = Path.Combine(DynamicWorkPhysicalFolder, name);
        File.WriteAllBytes(name, data);
        return true;
    }
    catch (Exception e)
    {
        GWA.GWADebug.LogFile.Append("WriteFileWorkDir: " + e.ToString());
    }
    return false;
}
/// <summary>
/// Behaves like the byte overload; File.WriteAllText writes the string as UTF-8 without a byte
/// order mark.
/// </summary>
public static bool WriteFileInWorkDir(string name, string data)
{
    try
    {
        name = Path.GetFileName(name);
        name = Path.Combine(DynamicWorkPhysicalFolder, name);
        File.WriteAllText(name, data);
        return true;
    }
    catch (Exception e)
    {
        GWA.GWADebug.LogFile.Append("WriteFileWorkDir: " + e.ToString());
    }
    return false;
}

/// <summary>
/// Hashes the UTF-16 little-endian bytes of the string and returns 32 lowercase hex digits, each
/// byte padded to two characters.
/// </summary>
public static string FullMD5(string s)
{
    MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
    byte[] originalBytes = Encoding.Unicode.GetBytes(s);
    byte[] encodedBytes = md5.ComputeHash(originalBytes);
    string result = string.Empty;
    for (int i = 0; i < encodedBytes.Length; i++)
    {
        result += Convert.ToString(encodedBytes[i], 16).PadLeft(2, '0');
    }
    return result;
}

/// <summary>
/// Hashes the hex digest a second time and keeps the four characters starting at index 1, giving
/// four lowercase hex digits.
/// </summary>
public static string ShortMD5(string s)
{
    string res1 = FullMD5(s);
    return FullMD5(res1).Substring(1, 4);
}

/// <summary>
/// Replaces a leading prefix together with the one character after it, such as the '/' in "~/".
/// Example: ("~/data/a.xml", "~", "C:\app") takes Substring(2) = "data/a.xml", and Path.Combine
/// then yields "C:\app\data/a.xml". A path equal to the bare prefix makes Substring throw.
/// </summary>
public static string ReplaceStartingString(string path, string startingtext, string replacement)
{
    if (path.StartsWith(startingtext))
    {
        path = Path.Combine(replacement, path.Substring(startingtext.Length + 1));
    }
    return path;
}

/// <summary>
/// Substitutes the mapped path of "." for the current request for "~", then collapses doubled
/// backslashes into one. Paths without "~" only get the backslash cleanup.
/// </summary>
public static string ResolvePhysicalPath(string s)
{
    string mappedApp = System.Web.HttpContext.Current.Request.MapPath(".");
    return ReplaceStartingString(s, "~", mappedApp).Replace("\\\\", "\\");
}

/// <summary>
/// URL counterpart of ReplaceStartingString, joining the parts with VirtualPathUtility.Combine.
/// </summary>
public static string ReplaceStartingStringInUrl(string path, string startingtext, string replacement)
{
    if (path.StartsWith(startingtext))
    {
        path = VirtualPathUtility.Combine(replacement, path.Substring(startingtext.Length + 1));
    }
    return path;
}

/// <summary>
/// Absolute http and https URLs pass through unchanged. "~/..." is rebased onto AppRootUrl, and
/// other values come back trimmed but otherwise as given.
/// </summary>
public static string ResolveUrlPath(string s)
{
    s = s.Trim();
    if (s.StartsWith("http:", StringComparison.CurrentCultureIgnoreCase) || s.StartsWith("https:", StringComparison.CurrentCultureIgnoreCase))
    {
        return s;
    }
    string appUrl = System.Web.HttpContext.Current.Request.ApplicationPath;
    return ReplaceStartingStringInUrl(s, "~", AppRootUrl);
}

/// <summary>
/// Application root as a rooted virtual path that always ends in '/'.
/// </summary>
public static string AppRootUrl
{
    get { return VirtualPathUtility.AppendTrailingSlash(VirtualPathUtility.ToAbsolute("~")); }
}

public static string GetEngineVersion()
{
    Assembly execAss = Assembly.GetExecutingAssembly();
    AssemblyName an = execAss.GetName();
    Version ver = an.Version;
    string RetVal;
    RetVal = ver.ToString();
    RetVal = RetVal.Substring(0, RetVal.Length - 2);
    if (isOffline)
    {
        RetVal += ".Edytor";
    }
    return RetVal;
}

/// <summary>
/// Uses only the build number. Offline, it appends "E(", the four-character ShortMD5 of
/// InstanceGuid and ")", so build 3 gives "3E(" plus four hex digits plus ")". InstanceGuid must
/// already be loaded.
/// </summary>
public static string GetEngineVersionCode()
{
    Assembly execAss = Assembly.GetExecutingAssembly();
    AssemblyName an = execAss.GetName();
    Version ver = an.Version;
    string RetVal;
    RetVal = ver.Build.ToString();
    if (isOffline)
    {
        RetVal += "E(" + ShortMD5(InstanceGuid) + ")";
    }
    return RetVal;
}

/// <summary>
/// Keeps a per-installation GUID in instanceguid.config at the application root. An existing file
/// is read as it is; otherwise a new GUID is generated and written, and a failed write throws.
/// </summary>
public static void LoadInstanceGuid()
{
    string instanceconfigpath = System.Web.HttpContext.Current.Server.MapPath(VirtualPathUtility.ToAbsolute("~/instanceguid.config"));

    if (File.Exists(instanceconfigpath))
    {
        InstanceGuid = File.ReadAllText(instanceconfigpath);
    }
    else
    {
        InstanceGuid = Guid.NewGuid().ToString();
        File.WriteAllText(instanceconfigpath, InstanceGuid);
    }
}

/// <summary>
/// Builds an in-memory ZIP with one entry named fName, stamped with the current local time.
/// MemoryStream.ToArray still works after the stream is disposed, so the bytes can be taken outside
/// the using blocks.
/// </summary>
public static byte[] SaveAsZip(byte[] buff, string fName)
{
    MemoryStream stream;
    using (stream = new MemoryStream())
    {
        using (ZipOutputStream zipStream = new ZipOutputStream(stream))
        {
            ZipEntry entry = new ZipEntry(fName);
            entry.DateTime = DateTime.Now;
            entry.Size = buff.Length;

            zipStream.PutNextEntry(entry);
            zipStream.Write(buff, 0, buff.Length);

            zipStream.Finish();
            zipStream.Close();
        }
    }
    return stream.ToArray();
}

/// <summary>
/// Works like the single-entry form but writes two entries, the XML entry first and then the CSV
/// entry.
/// </summary>
public static byte[] SaveAsZip(byte[] csvBuff, string csvFileName, byte[] xmlBuff, string xmlFileName)
{
    MemoryStream stream;
    using (stream = new MemoryStream())
    {
        using (ZipOutputStream zipStream = new ZipOutputStream(stream))
        {
            ZipEntry entry = new ZipEntry(xmlFileName);
            entry.DateTime = DateTime.Now;
            entry.Size = xmlBuff.Length;
            zipStream.PutNextEntry(entry);
            zipStream.Write(xmlBuff, 0, xmlBuff.Length);
            entry = new ZipEntry(csvFileName);
            entry.DateTime = DateTime.Now;
            entry.Size = csvBuff.Length;
            zipStream.PutNextEntry(entry);
            zipStream.Write(csvBuff, 0, csvBuff.Length);

            zipStream.Finish();
            zipStream.Close();
        }
    }
    return stream.ToArray();
}

/// <summary>
/// Concatenates the listed client scripts in a fixed order, each framed by banner comments, and
/// ends with a line that marks the script as fully loaded. The file name carries the MD5 of the
/// content as uppercase hex, so any change to a script yields a new name and URL. An existing file
/// with that name is reused; otherwise the content is written, and DirectServeSuperScript is set
/// when the write fails.
/// </summary>
public static void RebuildSuperScript()
{
    //Rebuilding superscript

    string[] scripts =
    {
        @"./scripts/inputXsltScripts.js",
        @"./scripts/timeoutWatch.js",
        @"./scripts/ValidationFunctions.js",
        @"./scripts/PomocKontekstowa.js",
        @"./scripts/myControls.js",
        @"./scripts/pageCommon.js",
        @"./scripts/helpfunctions.js",
        @"./scripts/framework.js",
        @"./scripts/jscalendar/calendar.js",
        @"./scripts/jscalendar/lang/calendar-pl2.js",
        @"./scripts/jscalendar/calendar-setup.js"
    };

    StringBuilder sb = new StringBuilder();
    // The array order is kept in the output, so top-level code in a later script runs after the
    // earlier scripts.
    foreach (string scriptPath in scripts)
    {
        sb.AppendLine();
        sb.AppendLine("// **************************************** ");
        sb.AppendLine("// BEGIN JS FILE: " + scriptPath);
        sb.AppendLine("// **************************************** ");
        sb.AppendLine();
        // LoadAllText resolves these relative paths against appDir, so InitializeApp must have set
        // appDir before InitGWA calls this method.
        sb.Append(LoadAllText(scriptPath));
        sb.AppendLine();
        sb.AppendLine("// **************************************** ");
        sb.AppendLine("// ENF OF FILE: " + scriptPath);
        sb.AppendLine("// **************************************** ");
        sb.AppendLine();
        sb.AppendLine();
    }
    sb.AppendLine("window.document.SuperScriptFullyLoaded = true;");
    sb.AppendLine("// EOF ************************************ ");
    superScript = sb.ToString();

    // Calculate Hash
    MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
    byte[] scriptBytes = Encoding.Unicode.GetBytes(superScript);
    byte[] hashBytes = md5.ComputeHash(scriptBytes);
    string hashStr = string.Empty;
    for (int i = 0; i < hashBytes.Length; i++)
    {
        hashStr += hashBytes[i].ToString("X2");
    }

    string fileName = string.Format(SuperScriptTemplateName, hashStr);
    SuperScriptUrl = VirtualPathUtility.Combine(VirtualPathUtility.AppendTrailingSlash(DynamicWorkUrl), fileName);
    // real file exists?
    string fullFileName = System.Web.HttpContext.Current.Server.MapPath(SuperScriptUrl);
    // When the file already exists, the method returns without touching DirectServeSuperScript,
    // which keeps its previous value.
    if (File.Exists(fullFileName))
    {
        return;
    }

    DirectServeSuperScript = !WriteFileInWorkDir(fileName, superScript);
}
// ------------------------------------------------------------------------------------------------------

public static bool ClientScriptDebugMode
{
    get { return GWA.Properties.Settings.Default.ClientScriptDebugMode; }
}

public static bool DevelopmentMode
{
    get { return GWA.Properties.Settings.Default.DevelopmentMode; }
}

public static bool ShowVersionInfo
{
    get { return GWA.Properties.Settings.Default.ShowVersionInfo; }
}

public static string FooterLink
{
    // The setting is resolved on every read, so a "~/" link follows the current application root.
    get { return ResolveUrlPath(GWA.Properties.Settings.Default.FooterLink); }
}

public static string LogoutLink
{
    get { return ResolveUrlPath(GWA.Properties.Settings.Default.LogoutLink); }
}

/// <summary>
/// Reads the "UseSchemas" switch from the diagnostics section of the config file; it is off when
/// not configured.
/// </summary>
internal static BooleanSwitch UseSchemas = new System.Diagnostics.BooleanSwitch("UseSchemas", "Switch in config file");

//  PUBLIC METHODS -------------------------------------------------
private GWAApp()
{
}

/// <summary>
/// The only way to reach the singleton, since the constructor is private.
/// </summary>
public static GWAApp Instance
{
    get { return Nested.instance; }
}

/// <summary>
/// Response.Redirect with one argument ends the current response, so code after this call in the
/// same request does not run.
/// </summary>
public static void SessionEndRedirect()
{
    System.Web.HttpContext.Current.Response.Redirect(VirtualPathUtility.ToAbsolute("~/SessionEnd.aspx"));
}

public EngineDefinition DefaultGenerator
{
    // Looks up the generator for DefaultVersion, so LoadGenerators must already have run.
    get { return Generators[DefaultVersion]; }
}

public EngineDefinition GetGenerator(string Version)
{
    return Generators[Version];
}


/// <summary>
/// Returns the upgrade file recorded for the version pair, or an empty string when either version
/// is unknown. Example: for a version V with an Upgrade element to="X" filename="u.xsl", ("V", "X")
/// gives "u.xsl".
/// </summary>
public string GetUpdateFileName(string fromVersion, string toVersion)
{
    string updateFileName = string.Empty;
    if (Generators.ContainsKey(fromVersion) && Generators[fromVersion].UpdateFiles.ContainsKey(toVersion))
    {
        updateFileName = Generators[fromVersion].UpdateFiles[toVersion];
    }
    return updateFileName;
}
}
