/*
 * Edits an application document held as XML in the session. Page_PreLoad loads or creates the
 * document and, on a postback, writes the posted field values into it through UpdateXml; Page_Load
 * runs the command named in the hidden txtAddMod field, and button handlers raise the cmd flags.
 * Page_PreRender then validates, recalculates, renders the active tab through XSLT and saves the
 * document back to the session. The request's document lives in _xmlDoc and is also published as
 * GWASession.CurrentXmlDoc, which the engine methods reached through
 * GWASession.CurrentEngine.Methods read and change. A sequence GUID, rotated after each accepted
 * request, keeps values posted from a stale form out of the document.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml;
using System.Xml.Schema;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.IO;
using GWA.Debug;
using System.Text;
using GWA;
using System.Globalization;
using System.Threading;
using GWA.Engine;
using System.Reflection;
using GWA.Engine.Adapters;
using ICSharpCode.SharpZipLib.Zip;
using System.Drawing;
using ContextSensitiveHelp.Pages.UserControls;

public partial class Generator : System.Web.UI.Page, ICallbackEventHandler
{
    /// <summary>
    /// Upload limit in bytes, checked against FileBytes.Length by both btnWyslij_Click and
    /// btnImportuj_Click; the messages divide it by 1024, so the user sees 500 kB.
    /// </summary>
    private  const int maxfilesize = 512000;
    /// <summary>
    /// Names of the hidden form fields ASP.NET posts to carry the postback target and argument;
    /// Page_Load compares Request.Form[EVENTTARGET] with "logout", "txtAdd" and "btnSprawdz" to
    /// choose what to do.
    /// </summary>
    public const string EVENTTARGET = "__EVENTTARGET";
    public const string EVENTARGUMENT = "__EVENTARGUMENT";
    /// <summary>
    /// Assigned to Form.Enctype at the end of every postback branch in Page_Load, so the next post
    /// is url-encoded; ProcessCurrentRequest parses the raw body itself only for non-multipart
    /// requests.
    /// </summary>
    private const string APP_URL_ENCODED = "application/x-www-form-urlencoded";

    // Zakładki
    private const string ZAKLADKA_STRONA_TYTULOWA = "divTableTitle";
    /// <summary>
    /// Each tab constant is the id of a client div and is also a value of hfActiveDiv;
    /// RenderFormBody maps it to a stylesheet and passes it to XSLT as the "mode" parameter, and
    /// validation errors name one of them in their inDiv attribute.
    /// </summary>
    private const string ZAKLADKA_INFORMACJEOPROJEKCE = "divTableInformacjeOProjekcie";
    private const string ZAKLADKA_BENEFICJENT = "divTableBeneficjent";
    private const string ZAKLADKA_CHARAKTERYSTYKA_PROJEKTU = "divTableCharakterystykaProjektu";
    private const string ZAKLADKA_OSWIADCZENIE = "divTableOswiadczenia";
    private const string ZAKLADKA_SZCZEGOLOWY_BUDZET = "divTableSzczegolowyBudzetProjektu";
    private const string ZAKLADKA_BUDZET = "divTableBudzetProjektu";
    private const string ZAKLADKA_HARMONOGRAM = "divTableHarmonogramRealizacjiProjektu";
    private const string ZAKLADKA_KSI = "divTableKSIFormat";

    #region pola tabel
    /// <summary>
    /// zakładka niejawna - pokazuje panel wczytywania plików
    /// </summary>
    private const string ZAKLADKA_UPLOAD_PANEL = "uploadPanel";
    /// <summary>
    /// zakładka niejawna - pokazuje panel importu w formacie. CSV
    /// </summary>
    private const string ZAKLADKA_CSV_IMPORT_PANEL = "csvImportPanel";

    #endregion

    /// <summary>
    /// Absolute application root from VirtualPathUtility, with any "//" collapsed to "/".
    /// </summary>
    public string vp = (VirtualPathUtility.ToAbsolute("~") ?? string.Empty + "/").Replace("//", "/");  // virtual path

    /// <summary>
    /// Application singleton; Page_Load reads App.DefaultVersion from it when the NowyDokument
    /// command resets the engine.
    /// </summary>
    private GWAApp App = GWAApp.Instance;

    /// <summary>
    /// Per-request command flags. Page_Load command cases and button handlers set them, and
    /// Page_PreRender acts on them: cmdRenderPDF also forces cmdRenderHTML and triggers
    /// RenderPDFFile, cmdValidate runs CheckValidationRules, cmdCalculate runs PrzeliczWniosek.
    /// They start false on every request because the page object is rebuilt.
    /// </summary>
    private bool cmdRenderXML = false;
    private bool cmdRenderHTML = false;
    private bool cmdRenderPDF = false;
    private bool cmdRenderCSV = false;
    private bool cmdValidate = false;
    /// <summary>
    /// Starts true; CallClientVisibleMethod sets it false when the WyliczKosztyOgolem check asks
    /// the user to confirm. UpdateXml runs in Page_PreLoad, before Page_Load, so the
    /// WyliczanieBudzetu case later in the same request already sees the flag and skips
    /// recalculation.
    /// </summary>
    private bool calculateBudget = true;
    private bool cmdCalculate = false;
    /// <summary>
    /// Set only by Sprawdz. CheckValidationRules uses it to switch hfActiveDiv to the tab of the
    /// first error and keep the hfBlad message; when false, the error markers are cleared and only
    /// the error list is kept.
    /// </summary>
    private bool cmdShowValidationError = false;
    /// <summary>
    /// Guard for UpdateXml, which throws if called a second time in one request, so posted values
    /// can never be applied twice.
    /// </summary>
    private bool XmlUpdated = false;


    /// <summary>
    /// Wnioske nie został przywrócony z sesji - utworzono nowy wniosek 
    /// </summary>
    public bool PageRestored = false;
    
    /// <summary>
    /// Walidacja przebiegnie prawidłowo jeżeli system dopuszcza niezgodności w sumach wydatków
    /// </summary>
    public bool PozwalajNaNiezgodnaSume = true;

    /// <summary>
    /// Nie zabezpieczone prawidłowo żądanie, wymuszona modyfikacja parametrów żądania
    /// </summary>
    public bool InvalidRequest = false;

    /// <summary>
    /// Managed makes onZapiszPDF register a download link and Page_PreRender build the PDF through
    /// RenderPDFFile; with Plain neither happens.
    /// </summary>
    public enum DownloadModes { Managed, Plain }

    /// <summary>
    /// Sposób sposób wysyłania plików do klienta
    /// </summary>
    public DownloadModes DownloadMode = DownloadModes.Managed;

    /// <summary>
    /// Shortcut to the method set of the session's current engine. It is looked up on every access,
    /// so a later change of GWASession.CurrentEngine (upload, upgrade, NowyDokument) takes effect
    /// at once.
    /// </summary>
    private GWA.Engine.EngineMethodsBaseClass Methods
    {
        get
        {
            return GWASession.CurrentEngine.Methods;
        }
    }

    /// <summary>
    /// Returned by ParseDate when neither accepted format matches, so callers compare against this
    /// value instead of catching exceptions.
    /// </summary>
    public readonly DateTime UnknownDate = DateTime.MinValue;

    /// <summary>
    /// Logger wyzwalany przez mechanizm debugujący (log w sesji + ui)
    /// </summary>
    public GWA.Engine.Logger Log { get { return GWASession.Log; } }

    /// <summary>
    /// Wniosek dla bieżącej sesji w procesie edycji
    /// </summary>
    public XmlDocClass SessionXml { get { return _sessionXml; } set { _sessionXml = value; } }
    /// <summary>
    /// Backing field of SessionXml; the document this request edits is held separately in _xmlDoc.
    /// </summary>
    private XmlDocClass _sessionXml = null;
    /// <summary>
    /// Wniosek dla bieżącej requestu. Różni się od SessionXml - jest modyfikowany przez mechanizm pobierania danych i klonowany do SessionXml
    /// tylko podczas działań zmieniających xml.
    /// </summary>
    public XmlDocClass xmlDoc { get { return _xmlDoc; } }
    /// <summary>
    /// Zmienna prywatna używana tylko przez własciwośc xmlDoc
    /// </summary>
    private XmlDocClass _xmlDoc = null;
    /// <summary>
    /// Becomes true after _LoadSessionXml has run; a second load in the same request throws.
    /// </summary>
    public bool XmlLoaded { get { return _xmlLoaded; } }
    private bool _xmlLoaded = false;

    /// <summary>
    /// Loads the document saved by the previous request and makes it the request's working copy. It
    /// is called once per request from Page_PreLoad, on both the postback and the restore path; the
    /// exception on a second call prevents posted changes already applied to _xmlDoc from being
    /// discarded by a reload.
    /// </summary>
    private void _LoadSessionXml()
    {
        if (!XmlLoaded)
        {
            hfIsNew.Value = "Old";
            _xmlDoc = XmlDocClass.LoadFromSession(true);

            // Publishes the same instance in the session so engine methods that read
            // GWASession.CurrentXmlDoc act on the document this page edits.
            GWASession.CurrentXmlDoc = _xmlDoc;

            // Rebuilds the document's cached node list after loading, before any command or posted
            // value touches it.
            xmlDoc.RefreshNodeList();

            _xmlLoaded = true;
        }
        else
            throw new Exception("_LoadSessionXml must be called once!");
    }

    /// <summary>
    /// Starts a blank document with the current engine. Callers must set GWASession.CurrentEngine
    /// first: Page_PreLoad sets the default generator for a new session and NowyDokument picks the
    /// default version. It is also the fallback after a failed upload or upgrade, so it clears
    /// every session value tied to a previously loaded file.
    /// </summary>
    public void CreateNewSessionXml()
    {

        // Signature data saved by RemoveEpuapSignature belongs to the last loaded file and would
        // otherwise stay attached to the new document.
        GWASession.SigningNode = null;
        GWASession.SigningMessage = null;
        

            // The new document takes its structure from the engine, so its version is the engine's
            // version.
            _xmlDoc = new XmlDocClass(GWASession.CurrentEngine);

            // Genetykujemy nowy Guid dla wniosku
            ((XmlElement)xmlDoc.Wniosek.SelectSingleNode("NumerWersji")).SetAttribute("guid", Guid.NewGuid().ToString());
            ((XmlElement)xmlDoc.Wniosek.SelectSingleNode("NumerWersji")).SetAttribute("rev", GWAApp.GetEngineVersionCode());

     double version = 0;
            // The version text uses "." while parsing follows the current culture, so the dot is
            // swapped for the culture's decimal separator first; under a culture using ",", "6.4"
            // becomes "6,4" and parses as 6.4. Unparseable text just skips the date.
            if (double.TryParse(xmlDoc.WersjaWnioskuVal.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), out version))
            {
                // From version 6.4 on, DataWplynieciaWniosku is filled with today's date as
                // dd.MM.yyyy.
                if (version >= 6.4)
                    ((XmlElement)xmlDoc.Wniosek.SelectSingleNode("Oswiadczenie/DataWplynieciaWniosku")).SetAttribute("val", DateTime.Now.Date.ToString("dd.MM.yyyy"));
            }

            // Zatwierdzamy wniosek w sesji 

            GWASession.CurrentXmlDoc = _xmlDoc;

            // Dictionaries are added after the document is published in the session.
            xmlDoc.DodajSlowniki();
        
        // Tells the client the document was created in this request rather than restored ("Old").
        hfIsNew.Value = "New";

        GWASession.FileName = null;
        // FileName was just set to null and null concatenates as empty, so the hidden field holds
        // only the XML extension.
        hfNazwaPliku.Value = GWASession.FileName + GWAUrlHandler.XmlExt;

        // A blank document has nothing to repair, so any fixing state the engine keeps for it is
        // cleared.
        GWASession.CurrentEngine.Methods.RemoveFixing(_xmlDoc);
    }

    /// <summary>
    /// W PreLoad - mechanizmy działające przed załadowaniem danych z ViewState (zmiany dokonane tutaj zostaną nadpisane)
    /// </summary>
    public void Page_PreLoad(Object sender, EventArgs e)
    {
        // Runs before ViewState and posted control values are loaded. It decides which document
        // this request works on and, for postbacks, applies the posted values before Page_Load
        // runs commands on them.
        GWA.GWADebug.LogFile.Append("GWA Page_PreLoad");
        // Engine code can reach this page through the session while the request runs.
        GWASession.GenerPage = this;

        // Page_PreRender writes the session's current sequence GUID into hfSequenceID and rotates
        // it after every accepted request, so a form rendered before the last rotation posts an
        // old value. A missing field counts as an empty string. A mismatch marks the request
        // invalid: UpdateXml then ignores posted values and Page_Load skips commands.
        string sequenceValue = Request.Form[hfSequenceID.ID] ?? string.Empty;
        if (sequenceValue != GWASession.SequenceGUID)
        {
            //pokazujemy, że ten request nie będzie brał wartości z przeglądarki
            InvalidRequest = true;
        }

        // First GET of the page: either a fresh session or a reload within an existing one.
        if (!this.IsPostBack)
        {

            // A fresh session has no saved document, so the client address is recorded, the
            // default generator becomes the engine, and a blank document is built.
            if (Session.IsNewSession)
            {
                GWA.GWADebug.LogFile.Append("New XML");


                GWASession.AuthenticateData = Request.UserHostAddress;
                GWASession.CurrentEngine = GWAApp.Instance.DefaultGenerator;

                // Jeżeli przychodzi nowa sesja - należy utworzyć nowy dokument (bez tego nie chodzi)
                CreateNewSessionXml();
            }
            else // przywracamy z sesji
            {
                // Same session, new GET: the document saved by the last request is reused and the
                // user is told it was restored.
                _LoadSessionXml();

                //pokazujemy, że ten request nie będzie brał wartości z przeglądarki.
                PageRestored = true;

                //uzupełniamy log
                Log.AddMessage(new ErrorMessage(GWA.Resource1.ResourceManager.GetString("__PAHE_RESTORED__")));
            }
            // Every GET opens on the title tab.
            hfActiveDiv.Value = ZAKLADKA_STRONA_TYTULOWA;
        }
        else
        {
            // Postback: load the saved document, then apply the posted field values; the order
            // matters because UpdateXml writes into xmlDoc.
            _LoadSessionXml();

            UpdateXml();
        }

        GWA.GWADebug.LogFile.Append("---END GWA Page_PreLoad");

    }


    #region context help
    /// <summary>
    /// Registers a client function CallBackHelp(arg, context) that starts an ASP.NET client
    /// callback; the server answers in RaiseCallbackEvent and GetCallbackResult, and the client
    /// handler JavaScriptCallBackHelp receives the text.
    /// </summary>
    public void ContextHelpInit()
    {
        string cbReference = string.Empty;
        string cbScript = string.Empty;

        cbReference = this.Page.ClientScript.GetCallbackEventReference(this, "arg", "JavaScriptCallBackHelp", "context");
        cbScript =
            String.Format("function CallBackHelp(arg, context) {{ {0}; }} ",
                            cbReference);

        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(),
                                                       "CallBackHelp",
                                                       cbScript, true);
    }
    #endregion
    /// <summary>
    /// Główna metoda przetwarzania działań użytkownika na dokumencie
    /// </summary>
    public void Page_Load(Object sender, EventArgs e)
    {
        ///////////////////////////////////////////////////////////////////////////
        // Kontrolki zawsze ukryte 
        ///////////////////////////////////////////////////////////////////////////
        PanelInfo.Visible = false;
        // These command fields and buttons are hidden with CSS rather than Visible=false, so they
        // are still rendered and posted; client script fills them and triggers them to send
        // commands.
        txtAdd.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
        txtAddCol.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
        txtAddMod.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
        txtNumRows.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
        btnWygeneruj.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
        btnOtworz.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
        btnZapiszXml.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
        btnZapiszSignedXml.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
        btnCsv.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
        btnSprawdz.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
        btnPodglad.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
        uploadPanel.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
        csvImportPanel.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "none");
        // The error-object marker is reset on every request; validation or a command sets it again
        // when needed.
        hfBladObjekt.Value = string.Empty;

        // ustwiamy widoczność przycisków linku NDW
        if (GWASession.CurrentEngine.ShowNDWLink)
        {
            // When the engine offers the NDW link, exactly one of the two buttons shows, depending
            // on the GWASession.NDW flag the click handlers toggle.
            NDW_LinkButton.Visible = !GWASession.NDW;
            NDWBack_LinkButton.Visible = GWASession.NDW;
        }
        else
        {
            NDW_LinkButton.Visible = false;
            NDWBack_LinkButton.Visible = false;
        }

        //////////////////////////////////////////////////////////////////////////

        PanelInfo.Controls.Clear();

        // Only the offline build pads the version label with non-breaking spaces.
        if (GWAApp.isOffline)
            pubVersion.Text = "&nbsp;wersja publikacji: &nbsp;" + GWAApp.GetEngineVersion();
        else
            pubVersion.Text = "wersja publikacji: " + GWAApp.GetEngineVersion();

        GWA.GWADebug.LogFile.Append("GWA Page_Load");

        //Kontekstowa pomoc
        ContextHelpInit();
        // ASP.NET client callbacks post __CALLBACKPARAM; their answer comes from
        // RaiseCallbackEvent, not from the command handling below.
        if (Request["__CALLBACKPARAM"] != null)
        {
            if (Request["__CALLBACKPARAM"].ToString().Substring(0, 3) != "Help")
                return;
        }

        // Session timeout in minutes, passed to the client through a hidden field.
        hfTimeout.Value = Session.Timeout.ToString();

        // For a stale form UpdateXml already skipped the posted values; here commands are skipped
        // too and the title tab is shown, so the saved document is re-rendered unchanged.
        if (InvalidRequest)
        {
            hfActiveDiv.Value = ZAKLADKA_STRONA_TYTULOWA;
            GWA.GWADebug.LogFile.Append("---Invalid request END GWA Page_Load");
            return;
        }

        // An empty tab value falls back to the engine's default section.
        if (String.IsNullOrEmpty(hfActiveDiv.Value))
        {
            hfActiveDiv.Value = GWASession.CurrentEngine.DefaultSection.SectionID;
        }

        if (IsPostBack) // zapobieganie podwójnemu wolaniu PostBack, który już nastąpił
        {
            // Logout is sent as a postback whose target is "logout"; Server.Transfer hands the
            // request to wyloguj.aspx.
            if (Request.Form[EVENTTARGET] == "logout")
            {
                Server.Transfer("wyloguj.aspx");
            }
            // Ustawienie atrybutu lub dodanie nowego elementu
            else if (Request.Form[EVENTTARGET] == "txtAdd" && txtNumRows.Text == "command")
            {
                // Generic attribute setter: txtAdd holds an XPath relative to the document
                // element, txtAddCol an attribute name and txtAddMod its value, and the "command"
                // marker in txtNumRows selects this branch. For each matching node the attribute
                // is created if missing, then set; for example xpath "Wniosek/X", name "v", value
                // "1" gives every X the attribute v="1".
                string xpath = txtAdd.Text;
                string attributeName = txtAddCol.Text;
                string attributeValue = txtAddMod.Text;

                XmlNodeList nodes = xmlDoc.DocumentElement.SelectNodes(xpath);
                foreach (XmlNode node in nodes)
                {
                    XmlAttribute at = node.Attributes[attributeName] ?? node.Attributes.Append(xmlDoc.CreateAttribute(attributeName));
                    at.Value = attributeValue;
                }
                txtNumRows.Text = String.Empty;
            }
            // Dodanie nowego wiersza
            else if
            (
                Request.Form[EVENTTARGET] == "txtAdd" || txtAddMod.Text.StartsWith("Date")
                || Request.Form[EVENTTARGET] == "btnSprawdz"
            )
            {
                // On the KSI tab the document is converted on every command; the first visit also
                // clears the error list and the client copy of it.
                if (hfActiveDiv.Value == ZAKLADKA_KSI)
                {
                    // OnKSIPage records that the user is on the KSI tab; Page_PreRender resets it
                    // when another tab is shown, so the next visit clears again.
                    if (!GWASession.OnKSIPage)
                    {
                        GWASession.OnKSIPage = true;
                        xmlDoc.ClearList();
                        hfErrorList.Value = "";
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "clearInfoWin", "$('hfErrorList').value = '';", true);
                    }

                    GWASession.CurrentEngine.ksiConverter.convert(xmlDoc);
                }

                // The validation itself runs later in Page_PreRender, because btnSprawdz_Click
                // sets cmdValidate.
                if (Request.Form[EVENTTARGET] == "btnSprawdz")
                {
                    PrzeliczWniosek(); // policz wniosek zanim będzie sprawdzany
                }


                // txtAddMod names the command. In most cases txtAdd carries an XPath or a 1-based
                // position, txtAddCol a guid or element name, and txtNumRows a count or position.
                // All four are cleared after the switch so the next postback does not repeat the
                // command.
                switch (txtAddMod.Text)
                {


                    case "Row":
                        // Row insertion is delegated to the engine with the XPath and the count as
                        // text.
                        GWASession.CurrentEngine.Methods.Row(xmlDoc, txtAdd.Text, txtNumRows.Text);
                        break;
                    // Usunięcie pierwszego (lub kolejnego) nie odziedziczonego elementu dla elementu wskazanego txtAdd.Text
                    case "Usun":

                        // txtNumRows is a 1-based XPath position and non-numeric text throws
                        // FormatException. For example txtAdd "Wniosek/A/B" with "2" removes the
                        // first node matching "Wniosek/A/B[position()=2]"; if nothing matches, the
                        // command does nothing.
                        int i = Convert.ToInt32(txtNumRows.Text);
                        XmlNode xN = xmlDoc.DocumentElement.SelectSingleNode(txtAdd.Text + "[position()=" + i.ToString() + "]");
                        if (xN != null)
                        {
                            XmlNode xNv = xN.ParentNode;
                            xNv.RemoveChild(xN);
                        }
                        break;

                    // Usunięcie elementu o podanym Guid
                    case "UsunGuid":

                        string guidUsun = txtNumRows.Text;
                        // Removes every node at the txtAdd path whose guid equals txtNumRows. They
                        // are removed from the parent of the first match, so all matches must
                        // share that parent; RemoveChild throws for a node that is not its child.
                        XmlNodeList xNusun = xmlDoc.DocumentElement.SelectNodes(txtAdd.Text + "[@guid='" + guidUsun + "']");
                        if (xNusun != null)
                        {
                            if (xNusun.Count > 0)
                            {
                                XmlNode xNp = xNusun[0].ParentNode;
                                int length = xNusun.Count;
                                // Walks from the last match back to the first.
                                for (int k = length - 1; k > -1; k--)
                                {
                                    XmlNode xn = xNusun[k];

                                    if (xNusun[k] != null && xn != null)
                                    {

                                        xNp.RemoveChild(xn);
                                    }
                                }
                                // For rows of the detailed budget the engine's UsunZadanie is also
                                // given the guid, so it can act on the other parts of the document
                                // tied to that guid.
                                if (txtAdd.Text == "Wniosek/SzczegolowyBudzetProjektu/Kategoria")
                                {
                                    Methods.UsunZadanie(xmlDoc, guidUsun);
                                }
                            }

                        }
                        break;
                    // Usunięcie osoby personelu o podanym Guid personelu
                    case "UsunGuidPersonel":

                        // Same removal as UsunGuid, but matching the guidPersonel attribute; again
                        // all matches must share the first match's parent.
                        string guidUsunPersonel = txtNumRows.Text;
                        XmlNodeList xNusunPersonel = xmlDoc.DocumentElement.SelectNodes(txtAdd.Text + "[@guidPersonel='" + guidUsunPersonel + "']");
                        if (xNusunPersonel != null)
                        {
                            if (xNusunPersonel.Count > 0)
                            {
                                XmlNode xNp = xNusunPersonel[0].ParentNode;
                                int length = xNusunPersonel.Count;
                                for (int k = length - 1; k > -1; k--)
                                {
                                    XmlNode xn = xNusunPersonel[k];

                                    if (xNusunPersonel[k] != null)
                                    {
                                        xNp.RemoveChild(xn);
                                    }
                                }
                            }
                        }
                        break;

                    // Dodanie nowych wierszy dla harmonogramu realizacji (unikalne Guid w harmonogramie)
                    case "RowHarmonogram":

                        // Clones the first numRH nodes at the txtAdd path, so at least that many
                        // must exist. One new guid in "N" format (32 hex digits, no dashes) is
                        // shared by every clone and by those of its children that already have
                        // guid or guidPersonel attributes.
                        Guid newGuidRH = Guid.NewGuid();
                        string guidRH = newGuidRH.ToString("N");
                        int numRH = Convert.ToInt32(txtNumRows.Text);
                        XmlNodeList nodesRH = xmlDoc.DocumentElement.SelectNodes(txtAdd.Text);

                        for (int h = 0; h < numRH; h++)
                        {
                            //pobranie wezla do sklonoowania
                            XmlNode NodeH = nodesRH[h].Clone();

                            ///////////////////////////////////////////////////////
                            //Set guid attribute - dodanie z dziedziczenia brak dodania technicznego
                            ///////////////////////////////////////////////////////
                            bool IsGuidAtributeExist = false;
                            // The clone's guid is replaced only when it already has one; no guid
                            // attribute is added.
                            foreach (XmlAttribute at in NodeH.Attributes)
                            {
                                if (at.Name == "guid") IsGuidAtributeExist = true;

                            }
                            if (IsGuidAtributeExist)
                                ((XmlElement)NodeH).SetAttribute("guid", guidRH);

                            // Traced through the two statements: a clone whose break is "3" ends
                            // with break "1", any other value becomes "0".
                            if (((XmlElement)NodeH).GetAttribute("break") != "3") ((XmlElement)NodeH).SetAttribute("break", "0");
                            ///////////////////////////////////////////////////////
                            //Set guidAlpha
                            ///////////////////////////////////////////////////////
                            else if (((XmlElement)NodeH).GetAttribute("break") != "2") ((XmlElement)NodeH).SetAttribute("break", "1");
                            ///////////////////////////////////////////////////////
                            // Set guid for children nodes - configurable for difrent cases

                            if (NodeH.ChildNodes != null)
                            {
                                // Children are cast to XmlElement, so the cloned rows must contain
                                // only element children down to the third level.
                                foreach (XmlNode node1 in NodeH.ChildNodes)
                                {

                                    bool IsGuidAtributeExist2 = false;
                                    bool IsGuidPersonelAtributeExist2 = false;
                                    foreach (XmlAttribute at in node1.Attributes)
                                    {
                                        if (at.Name == "guid") IsGuidAtributeExist2 = true;
                                        if (at.Name == "guidPersonel") IsGuidPersonelAtributeExist2 = true;

                                    }
                                    if (IsGuidAtributeExist2)
                                    {
                                        ((XmlElement)node1).SetAttribute("guid", guidRH);

                                    }
                                    if (IsGuidPersonelAtributeExist2)
                                    {
                                        ((XmlElement)node1).SetAttribute("guidPersonel", guidRH);
                                    }

                                    // Descendants down to the third level get break "0" unless
                                    // they are "3".
                                    if (((XmlElement)node1).GetAttribute("break") != "3") ((XmlElement)node1).SetAttribute("break", "0");

                                    foreach (XmlNode node2 in node1.ChildNodes)
                                    {
                                        if (((XmlElement)node2).GetAttribute("break") != "3") ((XmlElement)node2).SetAttribute("break", "0");

                                        foreach (XmlNode node3 in node2.ChildNodes)
                                        {
                                            if (((XmlElement)node3).GetAttribute("break") != "3") ((XmlElement)node3).SetAttribute("break", "0");

                                        }
                                    }

                                }
                            }

                            //wstawienie node po odpowiednim wezle
                            XmlNode nodeParentRH = xmlDoc.DocumentElement.SelectSingleNode(txtAdd.Text).ParentNode;
                            // Each clone goes after the last node at the path with add='1'; the
                            // list is queried again on every pass, so a clone that itself carries
                            // add='1' becomes the anchor for the next one. With no add='1' node
                            // the index -1 has no item to insert after.
                            XmlNodeList nodesAddRH = xmlDoc.DocumentElement.SelectNodes(txtAdd.Text + "[@add='1']");
                            XmlNode nodebeforeRH = nodesAddRH[nodesAddRH.Count - 1];
                            nodeParentRH.InsertAfter(NodeH, nodebeforeRH);

                        }

                        //SET BREAK 1 dla oryginalnego wiersza!
                        for (int i0 = 0; i0 < numRH; i0++)
                        {
                            XmlNode nodeOriginalRH = nodesRH[i0];
                            if (((XmlElement)nodeOriginalRH).GetAttribute("break") != "3" && ((XmlElement)nodeOriginalRH).GetAttribute("break") != "1") ((XmlElement)nodeOriginalRH).SetAttribute("break", "1");

                            if (nodeOriginalRH.ChildNodes != null)
                            {

                                foreach (XmlNode node1 in nodeOriginalRH.ChildNodes)
                                {
                                    if (((XmlElement)node1).GetAttribute("break") != "3" && ((XmlElement)node1).GetAttribute("break") != "1") ((XmlElement)node1).SetAttribute("break", "1");

                                    foreach (XmlNode node2 in node1.ChildNodes)
                                    {
                                        if (((XmlElement)node2).GetAttribute("break") != "3" && ((XmlElement)node2).GetAttribute("break") != "1") ((XmlElement)node2).SetAttribute("break", "1");

                                        foreach (XmlNode node3 in node2.ChildNodes)
                                        {
                                            if (((XmlElement)node3).GetAttribute("break") != "3" && ((XmlElement)node3).GetAttribute("break") != "1") ((XmlElement)node3).SetAttribute("break", "1");

                                        }
                                    }

                                }
                            }
                        }
                        break;
                    // Dodanie nowych wierszy dla licznych tabel w budżecie - bez dodawania Atrybutu guid => Kolejny wiersz dodany dlaporzedniego Guida
                    case "Guid":

                        // Budget table rows with guid txtAddCol. The loop starts at j = 1, so
                        // numCol 3 clones the second and third matching rows and inserts two
                        // copies; fewer than numCol matches leaves nodesCol[j] without an item.
                        int numCol = Convert.ToInt32(txtNumRows.Text);
                        XmlNodeList nodesCol = xmlDoc.DocumentElement.SelectNodes(txtAdd.Text + "[@guid='" + txtAddCol.Text + "']");

                        for (int j = 1; j < numCol; j++)
                        {
                            XmlNode NodeC = nodesCol[j].Clone();

                            ((XmlElement)NodeC).SetAttribute("guid", txtAddCol.Text);

                            // On the clone, a val that is not empty, "0.00" or "0" is cleared, and
                            // break "1" becomes "0"; the same rules apply to children and to the
                            // third level.
                            if
                            (
                                ((XmlElement)NodeC).GetAttribute("val") != String.Empty && ((XmlElement)NodeC).GetAttribute("val") != "0.00"
                                && ((XmlElement)NodeC).GetAttribute("val") != "0"
                            )
                            {
                                ((XmlElement)NodeC).SetAttribute("val", "");
                            }
                            if (((XmlElement)NodeC).GetAttribute("break") == "1") ((XmlElement)NodeC).SetAttribute("break", "0");

                            /////
                            // Set guid for children nodes - configurable for difrent cases

                            if (NodeC.ChildNodes != null)
                            {
                                foreach (XmlNode node1 in NodeC.ChildNodes)
                                {

                                    if
                                    (
                                         ((XmlElement)node1).GetAttribute("val") != String.Empty && ((XmlElement)node1).GetAttribute("val") != "0.00"
                                         && ((XmlElement)node1).GetAttribute("val") != "0"
                                    )
                                    {
                                        ((XmlElement)node1).SetAttribute("val", "");
                                    }
                                    if (((XmlElement)node1).GetAttribute("break") == "1") ((XmlElement)node1).SetAttribute("break", "0");

                                    foreach (XmlNode node2 in node1.ChildNodes)
                                    {
                                        if
                                        (
                                            ((XmlElement)node2).GetAttribute("val") != String.Empty && ((XmlElement)node2).GetAttribute("val") != "0.00"
                                            && ((XmlElement)node2).GetAttribute("val") != "0"
                                        )
                                        {
                                            // Third-level value reset: an integer is written as
                                            // "0" and is then overwritten by the decimal test,
                                            // because "12" also parses as a double, giving "0.00";
                                            // non-numeric text becomes empty. A non-zero numeric
                                            // value therefore ends as "0.00".
                                            string val = ((XmlElement)node2).GetAttribute("val");
                                            double d = 0;
                                            int n = 0;

                                            if (Int32.TryParse(val, out n))
                                            {
                                                ((XmlElement)node2).SetAttribute("val", "0");
                                            }
                                            if (Double.TryParse(val.Replace(".", ","), out d))
                                            {
                                                ((XmlElement)node2).SetAttribute("val", "0.00");
                                            }
                                            else
                                            {
                                                ((XmlElement)node2).SetAttribute("val", "");
                                            }

                                        }

                                        // Any element named Ilosc in the clone is set to "0"
                                        // regardless of its previous value.
                                        if (node2.Name == "Ilosc")
                                        {
                                            ((XmlElement)node2).SetAttribute("val", "0");

                                        }

                                        if (((XmlElement)node2).GetAttribute("break") == "1") ((XmlElement)node2).SetAttribute("break", "0");


                                        foreach (XmlNode node3 in node2.ChildNodes)
                                        {
                                            if
                                            (
                                                ((XmlElement)node3).GetAttribute("val") != String.Empty && ((XmlElement)node3).GetAttribute("val") != "0.00"
                                                && ((XmlElement)node3).GetAttribute("val") != "0"
                                            )
                                            {
                                                ((XmlElement)node3).SetAttribute("val", "");
                                            }
                                            if (((XmlElement)node3).GetAttribute("break") == "1") ((XmlElement)node3).SetAttribute("break", "0");

                                        }
                                    }
                                }
                            }
                            ////

                            XmlNode nodeParentCol = xmlDoc.DocumentElement.SelectSingleNode(txtAdd.Text).ParentNode;
                            // The clone is inserted after the last row with add='1' and the same
                            // guid, keeping rows of one guid together.
                            XmlNodeList nodesAddCol = xmlDoc.DocumentElement.SelectNodes(txtAdd.Text + "[@add='1' and @guid='" + txtAddCol.Text + "' ]");
                            XmlNode nodebeforeCol = nodesAddCol[nodesAddCol.Count - 1];
                            nodeParentCol.InsertAfter(NodeC, nodebeforeCol);

                        }

                        break;

                    // Dodanie kolejnego wiersza do zadania harmonogramu i przypisanego do niego Harmonogram osoby
                    case "GuidHarmonogram":

                        // A new phase for the task identified by txtAddCol; txtNumRows is passed
                        // to the engine as the count.
                        Methods.AddPhaseToTask(xmlDoc, txtAddCol.Text, String.Empty, txtNumRows.Text);

                        break;

                    // Dodanie nowego wiersza dla harmonogramu osoby
                    case "GuidHarmonogramOsoba":
                        // The loop runs once with r = 3, so the template is the fourth node
                        // matching txtAdd and at least four must exist. It gets guidPersonel from
                        // txtAddCol, and break "0" on itself and three levels of descendants
                        // unless break is "3".
                        Convert.ToInt32(txtNumRows.Text);
                        XmlNodeList nodesHO = xmlDoc.DocumentElement.SelectNodes(txtAdd.Text);

                        for (int r = 3; r < 4; r++)
                        {
                            XmlNode NodeHO = nodesHO[r].Clone();

                            ((XmlElement)NodeHO).SetAttribute("guidPersonel", txtAddCol.Text);
                            if (((XmlElement)NodeHO).GetAttribute("break") != "3") ((XmlElement)NodeHO).SetAttribute("break", "0");

                            // Set guid for children nodes - configurable for difrent cases

                            if (NodeHO.ChildNodes != null)
                            {
                                foreach (XmlNode node in NodeHO.ChildNodes)
                                {
                                    if (((XmlElement)node).GetAttribute("break") != "3") ((XmlElement)node).SetAttribute("break", "0");

                                    foreach (XmlNode node2 in node.ChildNodes)
                                    {
                                        if (((XmlElement)node2).GetAttribute("break") != "3") ((XmlElement)node2).SetAttribute("break", "0");

                                        foreach (XmlNode node3 in node2.ChildNodes)
                                        {
                                            if (((XmlElement)node3).GetAttribute("break") != "3") ((XmlElement)node3).SetAttribute("break", "0");

                                        }

                                    }

                                }
                            }
                            // The parent and anchor both come from rows with add='1' and the given
                            // guidPersonel, so at least one such row must exist.
                            XmlNode nodeParentHO = xmlDoc.DocumentElement.SelectSingleNode(txtAdd.Text + "[@add='1' and @guidPersonel='" + txtAddCol.Text + "' ]").ParentNode;
                            XmlNodeList nodesAddHO = xmlDoc.DocumentElement.SelectNodes(txtAdd.Text + "[@add='1' and @guidPersonel='" + txtAddCol.Text + "' ]");
                            XmlNode nodebeforeHO = nodesAddHO[nodesAddHO.Count - 1];
                            // The inserted node is a copy of the anchor row, keeping its
                            // attributes, with the template's inner XML and the guidPersonel set
                            // again; it goes right after the anchor.
                            XmlElement newnodeHO = (XmlElement) nodebeforeHO.Clone();
                            newnodeHO.InnerXml =NodeHO.InnerXml;
                            newnodeHO.SetAttribute("guidPersonel", txtAddCol.Text);
                            nodeParentHO.InsertAfter(newnodeHO, nodebeforeHO);


                        }
                        break;
                    // Dodanie nowych pustych kolumn do szczegolowego budzetu wielu zadań
                    case "Col":
                        // For every row at txtAdd a new child named txtAddCol with val "0" is
                        // added after the row's last child of that name; it also gets break "1"
                        // when the row has break "1", so it follows the row's break state.
                        XmlNodeList nodesAllRows = xmlDoc.DocumentElement.SelectNodes(txtAdd.Text);
                        foreach (XmlNode njj in nodesAllRows)
                        {
                            //tworzymy rok
                            XmlElement newNodeInserted = xmlDoc.CreateElement(txtAddCol.Text);
                            newNodeInserted.SetAttribute("val", "0");
                            if (((XmlElement)njj).GetAttribute("break") == "1")
                                newNodeInserted.SetAttribute("break", "1");

                            XmlNodeList nodesRok = njj.SelectNodes(txtAddCol.Text);
                            XmlNode nodebeforeRok = nodesRok[nodesRok.Count - 1];
                            njj.InsertAfter(newNodeInserted, nodebeforeRok);
                        }
                        break;

                    // The remaining cases delegate to private helpers, most of which read their
                    // positions from the hidden text fields and call the engine.
                    case "AllRows":
                        DodajZadania(xmlDoc);
                        break;

                    // Wiosentowanie nowej pustej kategorii w szczegolowym budzecie w zadaniu/podzadaniu
                    case "AddCategoryRow":
                        AddCategoryRow(xmlDoc);
                        break;
                    case "RemoveCategoryRow":
                        RemoveCategoryRow(xmlDoc);
                        break;
                    case "KosztyPosrednieValueChanged":
                        // Boolean.Parse accepts "True" or "False" in any case; any other text in
                        // txtAddCol throws FormatException.
                        KosztyPosrednieValueChanged(xmlDoc, Boolean.Parse(txtAddCol.Text));
                        break;
                    case "UsunKomponentemPonadnarodowym":
                        UsunKomponentemPonadnarodowym(xmlDoc);
                        break;
                    case "KosztyPosrednieValueChanged_OdblokujObjetePomocaPubliczna":
                        // All csvType 6 rows are dropped and the engine rebuilds the group from
                        // position 0 with type 6.
                        XmlNodeList nodesKategoriaPodzadanieBudzetSzcz = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='6']");
                        foreach (XmlNode item in nodesKategoriaPodzadanieBudzetSzcz)
                            item.ParentNode.RemoveChild(item);
                        Methods.DodajPodzadanie("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='6']", 0, 6, xmlDoc);
                        break;
                    case "KosztyPosrednieValueChanged_UsunObjetePomocaPubliczna":
                        // Per year, the "w tym objęte pomocą publiczną" amount is subtracted from
                        // the public-aid row and then zeroed. The two lists are paired by index,
                        // so the aid row needs at least as many Rok/Suma nodes. For example aid
                        // 1000.00 and "w tym" 200.00 give aid 800 and "w tym" 0.00. Values are
                        // parsed after "." becomes ",", and results are written with the current
                        // culture's format.
                        XmlNode razemNodeXmlDoc = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='Wydatki objęte pomocą publiczną i pomoc <i>de minimis</i>']/Razem");
                        XmlNodeList pomocNodesList = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='Wydatki objęte pomocą publiczną i pomoc <i>de minimis</i>']/Rok/Suma");
                        XmlNodeList wTymObjetePomocaPubliczna = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='w tym objęte pomocą publiczną']/Rok/Suma");
                        for (int i2 = 0; i2 < wTymObjetePomocaPubliczna.Count; i2++)
                        {
                            decimal w = Decimal.Parse(wTymObjetePomocaPubliczna[i2].Attributes["val"].Value.Replace(".", ","));
                            decimal ch = Decimal.Parse(pomocNodesList[i2].Attributes["val"].Value.Replace(".", ","));
                            decimal f = ch - w;
                            wTymObjetePomocaPubliczna[i2].Attributes["val"].Value = "0.00";
                            pomocNodesList[i2].Attributes["val"].Value = f.ToString();
                        }
                        // The year sums are selected again after the update, and their total
                        // becomes the row's Razem.
                        pomocNodesList = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='Wydatki objęte pomocą publiczną i pomoc <i>de minimis</i>']/Rok/Suma");

                        decimal ht = 0;
                        foreach (XmlNode item in pomocNodesList)
                        {
                            ht += Decimal.Parse(item.Attributes["val"].Value.Replace(".", ","));
                        }
                        razemNodeXmlDoc.Attributes["val"].Value = ht.ToString();

                        // Every ZaliczycDoPomocyPublicznej flag is set to "N".
                        XmlNodeList nodesZaliczycDoPomocyPublicznej = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/ZaliczycDoPomocyPublicznej");
                        foreach (XmlNode item in nodesZaliczycDoPomocyPublicznej)
                            item.Attributes["val"].Value = "N";

                        // The lump-sum indirect cost of the csvType 5 row is reset; SetAttribute
                        // on a null node throws if that row is missing.
                        XmlElement xml = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='5' and Kategoria[@val='Koszty pośrednie rozliczane ryczałtem']]/KosztyPosrednie");
                        xml.SetAttribute("val", "0.00");

                        pomocNodesList = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='6']");
                        foreach (XmlNode item in pomocNodesList)
                        {
                            item.ParentNode.RemoveChild(item);
                        }
                        // The csvType 6 group is rebuilt from scratch, and each new row's first
                        // two children are filled with "--Nie dotyczy--" and "-".
                        Methods.DodajPodzadanie("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='6']", 0, 6, xmlDoc);
                        pomocNodesList = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='6']");
                        foreach (XmlNode item in pomocNodesList)
                        {
                            item.ChildNodes[0].Attributes["val"].Value = "--Nie dotyczy--";
                            item.ChildNodes[1].Attributes["val"].Value = "-";
                        }

                        break;
                    // Same year-by-year subtraction, Razem total and "N" flags as above, without
                    // touching the indirect costs or the csvType 6 rows.
                    case "UsunObjetePomocaPubliczna":
                        //zapamietujemy sumy wiersza wydatki z pomocą publiczną
                        //aby poźniej odjąć z cały wiersz 'w tym objete pomocą publiczną'
                        razemNodeXmlDoc = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='Wydatki objęte pomocą publiczną i pomoc <i>de minimis</i>']/Razem");
                        pomocNodesList = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='Wydatki objęte pomocą publiczną i pomoc <i>de minimis</i>']/Rok/Suma");
                        wTymObjetePomocaPubliczna = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='w tym objęte pomocą publiczną']/Rok/Suma");
                        for (int i2 = 0; i2 < wTymObjetePomocaPubliczna.Count; i2++)
                        {
                            decimal w = Decimal.Parse(wTymObjetePomocaPubliczna[i2].Attributes["val"].Value.Replace(".", ","));
                            decimal ch = Decimal.Parse(pomocNodesList[i2].Attributes["val"].Value.Replace(".", ","));
                            decimal f = ch - w;
                            wTymObjetePomocaPubliczna[i2].Attributes["val"].Value = "0.00";
                            pomocNodesList[i2].Attributes["val"].Value = f.ToString();
                        }
                        pomocNodesList = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='Wydatki objęte pomocą publiczną i pomoc <i>de minimis</i>']/Rok/Suma");

                        ht = 0;
                        foreach (XmlNode item in pomocNodesList)
                        {
                            ht += Decimal.Parse(item.Attributes["val"].Value.Replace(".", ","));
                        }
                        razemNodeXmlDoc.Attributes["val"].Value = ht.ToString();
                        nodesZaliczycDoPomocyPublicznej = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/ZaliczycDoPomocyPublicznej");
                        foreach (XmlNode item in nodesZaliczycDoPomocyPublicznej)
                            item.Attributes["val"].Value = "N";
                        break;
                    // Sets every ZaliczycDoPomocyPublicznej flag to "T", then per year replaces
                    // the old "w tym" amount with the indirect-cost amount: aid = aid - old "w
                    // tym" + KP. For example aid 1000, "w tym" 200, KP 300 give aid 1100 and "w
                    // tym" 300. The loop runs over the KP year list, so the other two lists need
                    // at least as many entries.
                    case "WyliczObjetePomocaPubliczna":
                        XmlNodeList nodesZal = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/ZaliczycDoPomocyPublicznej");
                        foreach (XmlNode node in nodesZal)
                            node.Attributes["val"].Value = "T";
                        XmlNode razemNode = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='Wydatki objęte pomocą publiczną i pomoc <i>de minimis</i>']/Razem");
                        XmlNodeList pomocNodes = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='Wydatki objęte pomocą publiczną i pomoc <i>de minimis</i>']/Rok/Suma");
                        XmlNodeList kpNodes = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='KOSZTY POŚREDNIE (4.1.2)']/Rok/Suma");
                        XmlNodeList tKpNodes = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='w tym objęte pomocą publiczną']/Rok/Suma");
                        for (int i2 = 0; i2 < kpNodes.Count; i2++)
                        {
                            decimal tkp = Decimal.Parse(tKpNodes[i2].Attributes["val"].Value.Replace(".", ","));
                            decimal pomoc = Decimal.Parse(pomocNodes[i2].Attributes["val"].Value.Replace(".", ","));
                            decimal kp = Decimal.Parse(kpNodes[i2].Attributes["val"].Value.Replace(".", ","));
                            decimal zg = pomoc - tkp + kp;
                            tKpNodes[i2].Attributes["val"].Value = kpNodes[i2].Attributes["val"].Value;
                            pomocNodes[i2].Attributes["val"].Value = zg.ToString();
                        }

                        // Razem of the aid row becomes the total of the updated years.
                        pomocNodes = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='Wydatki objęte pomocą publiczną i pomoc <i>de minimis</i>']/Rok/Suma");

                        decimal suma = 0;
                        foreach (XmlNode item in pomocNodes)
                        {
                            suma += Decimal.Parse(item.Attributes["val"].Value.Replace(".", ","));
                        }
                        razemNode.Attributes["val"].Value = suma.ToString();

                        break;

                    case "DodajWskaznik":
                        // "T" targets the CelProjektu with czyCelGlowny='T', "N" the others; the
                        // helpers build the XPath from it.
                        DodajWskaznik(xmlDoc, "T");
                        break;
                    case "DodajWskaznikSzczeg":
                        DodajWskaznik(xmlDoc, "N");
                        break;
                    case "UsunWskaznik":
                        UsunWskaznik(xmlDoc, "T");
                        break;
                    case "UsunWskaznikSzczeg":
                        UsunWskaznik(xmlDoc, "N");
                        break;
                    case "DodajCel":
                        DodajCel(xmlDoc);
                        break;
                    case "UsunCel":
                        UsunCel(xmlDoc);
                        break;
                    case "ZmienWyswietlanieCelow":
                        ZminienWyswietlanie(xmlDoc);
                        break;
                    case "DodajZadanieCharakterystyka":
                        DodajZadanieCharakterystyka(xmlDoc);
                        break;
                    case "UsunZadanieCharakterystyka":
                        UsunZadanieCharakterystyka(xmlDoc);
                        break;
                    case "DodajCeleZadania":
                        DodajCeleZadania(xmlDoc);
                        break;
                    case "UsunCeleZadania":
                        UsunCeleZadania(xmlDoc);
                        break;
                    case "DodajCelRyzyka":
                        DodajCelRyzyka(xmlDoc);
                        break;
                    case "UsunCelRyzyka":
                        UsunCelRyzyka(xmlDoc);
                        break;
                    case "DodajSytuacjeRyzyka":
                        DodajSytuacjeRyzyka(xmlDoc);
                        break;
                    case "UsunSytuacjeRyzyka":
                        UsunSytuacjeRyzyka(xmlDoc);
                        break;
                    case "DodajCelProjektu":
                        DodajCelProjektu(xmlDoc);
                        break;
                    case "UsunCelProjektu":
                        UsunCelProjektu(xmlDoc);
                        break;
                    // Wybrano95 first resets the PonadNarodowe component and then lets the engine
                    // adjust the action number and name.
                    case "Wybrano95":
                        UsunKomponentemPonadnarodowym(xmlDoc);
                        ZmianaNumeruINazwyDzialania(xmlDoc);
                        break;
                    // Field values were already applied by UpdateXml in Page_PreLoad; these cases
                    // only clear the error-object marker.
                    case "WyliczanieWskaznikow":
                        hfBladObjekt.Value = string.Empty;
                        break;
                    case "WyliczanieBudzetu":
                        // Skipped when CallClientVisibleMethod stopped this request to ask the
                        // user to confirm the recalculation.
                        if (calculateBudget)
                        {
                            GWASession.CurrentEngine.Methods.przeliczanieSzczegolowyBudzet(xmlDoc);
                            GWASession.CurrentEngine.Methods.przeliczeniaBudzetu(xmlDoc);
                            hfBladObjekt.Value = string.Empty;
                        }
                        break;
                    // Runs both budget recalculations with no confirmation check.
                    case "WyliczanieSzczegolowegoBudzetu":
                        {
                            GWASession.CurrentEngine.Methods.przeliczanieSzczegolowyBudzet(xmlDoc);
                            GWASession.CurrentEngine.Methods.przeliczeniaBudzetu(xmlDoc);
                            hfBladObjekt.Value = string.Empty;
                        }

                        break;
                    case "WyliczanieCharakterystyki":
                        hfBladObjekt.Value = string.Empty;
                        break;
                    case "NowyDokument":
                        {
                            // The engine is switched to the default version before
                            // CreateNewSessionXml, which builds the blank document from the
                            // current engine; the title tab, error list and marker are then reset.
                            GWASession.CurrentEngine = GWAApp.Instance.Generators[App.DefaultVersion];
                            hfNazwaPliku.Value = String.Empty;
                            CreateNewSessionXml();
                            hfActiveDiv.Value = ZAKLADKA_STRONA_TYTULOWA;

                            ClearValidationErrorList();
                            hfBladObjekt.Value = string.Empty;
                            GWASession.CurrentEngine.Methods.RemoveFixing(_xmlDoc);
                        }


                        break;

                    case "Date":
                        // The Date commands regenerate the budget and schedule tables from the
                        // document's dates; the plain variant also fills the year headers, while
                        // the others set the output and validation flags handled in
                        // Page_PreRender.
                        GWASession.CurrentEngine.Methods.GenerowanieBudzetowIHarmonogramu(xmlDoc);
                        hfBlad.Value = string.Empty;
                        GWASession.CurrentEngine.Methods.uzupelnijNaglowikiLat_Budzet(xmlDoc);
                        break;

                    case "DatePodglad":

                        GWASession.CurrentEngine.Methods.GenerowanieBudzetowIHarmonogramu(xmlDoc);

                        cmdRenderHTML = true;
                        hfBladObjekt.Value = string.Empty;
                        hfBlad.Value = string.Empty;
                        hfActiveDiv.Value = ZAKLADKA_INFORMACJEOPROJEKCE;
                        uploadPanel.Visible = false;
                        csvImportPanel.Visible = false;

                        break;

                    case "DateZapisz":

                        GWASession.CurrentEngine.Methods.GenerowanieBudzetowIHarmonogramu(xmlDoc);

                        // DateZapisz asks for a PDF and validation; Page_PreRender turns
                        // cmdRenderPDF into cmdRenderHTML as well.
                        cmdRenderPDF = true;
                        cmdValidate = true;
                        hfBladObjekt.Value = String.Empty;
                        hfBlad.Value = string.Empty;
                        hfActiveDiv.Value = ZAKLADKA_INFORMACJEOPROJEKCE;
                        uploadPanel.Visible = false;
                        csvImportPanel.Visible = false;
                        break;

                    case "DateZapiszXml":

                        GWASession.CurrentEngine.Methods.GenerowanieBudzetowIHarmonogramu(xmlDoc);

                        cmdValidate = true;
                        cmdRenderXML = true;
                        hfBladObjekt.Value = string.Empty;
                        hfBlad.Value = string.Empty;
                        hfActiveDiv.Value = ZAKLADKA_INFORMACJEOPROJEKCE;
                        uploadPanel.Visible = false;
                        csvImportPanel.Visible = false;

                        break;


                    case "DateEksport":
                        GWASession.CurrentEngine.Methods.GenerowanieBudzetowIHarmonogramu(xmlDoc);

                        // DateEksport asks for validation and CSV output.
                        cmdValidate = true;
                        cmdRenderCSV = true;
                        hfActiveDiv.Value = ZAKLADKA_INFORMACJEOPROJEKCE;
                        hfBladObjekt.Value = String.Empty;
                        break;

                    // An empty command clears the document's error list and the row and error
                    // markers.
                    case "":
                        xmlDoc.ClearList();
                        hfObjectRow.Value = string.Empty;
                        hfBladObjekt.Value = string.Empty;
                        break;

                    // zmiana typu projektu na innowacyjny lub nie
                    case "ZmianaProjektuInowacyjnego":
                        // The total is read from the budget node of version "7.5" documents or
                        // from the detailed-budget total for every other version, then compared
                        // with 2000000: 2000000.00 marks the project innovative, 1999999.99 does
                        // not. Parsing swaps "." for ",", and a missing node throws
                        // NullReferenceException.
                        double sum = 0;
                        string optionValue = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/NumerWersji").Attributes.GetNamedItem("val").Value;

                        if (optionValue == "7.5")
                        {
                            sum = Double.Parse(_xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria[Kategoria/@val='4.3 Wnioskowane dofinansowanie (4.1 – 4.2)']/Ogolem").Attributes["val"].Value.Replace(".", ","));
                        }
                        else
                        {
                            sum = Double.Parse(xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='KOSZTY OGÓŁEM (4.1)']/Razem").Attributes["val"].Value.Replace(".", ","));
                        }
                        bool isInovative = sum >= 2000000;
                        GWASession.CurrentEngine.Methods.ZmianaProjektuInowacyjnego(xmlDoc, isInovative);
                        break;

                    default:
                        break;

                }
            }

            // Rows are renumbered after every postback command, so num attributes follow additions
            // and removals.
            numPodzadania(xmlDoc);

            // update xml document do nowszej wersji
            GWA.Engine.EngineDefinition engineDef = GWAApp.Instance.Generators[xmlDoc.WersjaWnioskuVal];
            int code = engineDef.Methods.SynchroWithDetailedBudget(xmlDoc);
            if (code == -1)
            {
                throw new Exception();
            }

            // wyczyszczenie części pól
            txtNumRows.Text = txtAddCol.Text = txtAddMod.Text = txtAdd.Text = String.Empty;

            // The upload and CSV import panels are pseudo-tabs: when hfActiveDiv names one, that
            // panel is shown, otherwise both are hidden.
            if (hfActiveDiv.Value == ZAKLADKA_UPLOAD_PANEL)
            {
                Form.Enctype = APP_URL_ENCODED;
                uploadPanel.Visible = true;
                uploadPanel.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "static");
            }
            else if (hfActiveDiv.Value == ZAKLADKA_CSV_IMPORT_PANEL)
            {
                Form.Enctype = APP_URL_ENCODED;
                csvImportPanel.Visible = true;
                csvImportPanel.Attributes.CssStyle.Add(HtmlTextWriterStyle.Display, "static");
            }
            else
            {
                Form.Enctype = APP_URL_ENCODED;
                uploadPanel.Visible = false;
                csvImportPanel.Visible = false;
            }
        }
        GWA.GWADebug.LogFile.Append("---END GWA Page_Load");
    }

    /// <summary>
    /// Renderuje treść dokumentu przy użyciu schematu i s
    /// </summary>
    /// <returns></returns>
    public string RenderFormBody()
    {
        // Produces the HTML for the active tab. It is called from Page_PreRender after commands,
        // validation and calculation, so it shows their results.
        GWA.GWADebug.LogFile.Append("prepare to render");

        //przeliczenie ID
        xmlDoc.XmlRefreshIds(true);


        // The active tab is passed to the stylesheet as "mode".
        XsltArgumentList arg = GWASession.CurrentEngine.Methods.GetDefaultArgumentList();
        arg.AddParam("mode", "", hfActiveDiv.Value);

        XslCompiledTransform xslt = null;
        // Unlike the TryParse calls elsewhere, double.Parse throws for an unparseable version.
        // From 6.4 on each tab has its own stylesheet; a tab value not in the switch leaves xslt
        // null.
        double version = double.Parse(xmlDoc.WersjaWnioskuVal.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
        if (version >= 6.4)
            switch (hfActiveDiv.Value)
            {
                case ZAKLADKA_BENEFICJENT:
                    xslt = GWASession.CurrentEngine.xslBeneficiary;
                    break;
                case ZAKLADKA_BUDZET:
                    xslt = GWASession.CurrentEngine.xslBudget;
                    break;
                case ZAKLADKA_CHARAKTERYSTYKA_PROJEKTU:
                    // The characteristic tab first runs
                    // InsertReservedCharactersInCustomDropDownLists over its drop-down values.
                    InsertReservedCharactersInCustomDropDownLists(_xmlDoc);
                    xslt = GWASession.CurrentEngine.xslCharacteristic;
                    break;
                case ZAKLADKA_HARMONOGRAM:
                    xslt = GWASession.CurrentEngine.xslSchedule;
                    break;
                case ZAKLADKA_UPLOAD_PANEL:
                case ZAKLADKA_STRONA_TYTULOWA:
                case ZAKLADKA_INFORMACJEOPROJEKCE:
                case ZAKLADKA_CSV_IMPORT_PANEL:
                    xslt = GWASession.CurrentEngine.xslProjectInfo;
                    break;
                case ZAKLADKA_KSI:
                    xslt = GWASession.CurrentEngine.xslKSI;
                    break;
                case ZAKLADKA_OSWIADCZENIE:
                    xslt = GWASession.CurrentEngine.xslStatement;
                    break;
                case ZAKLADKA_SZCZEGOLOWY_BUDZET:
                    xslt = GWASession.CurrentEngine.xslDetailBudget;
                    break;
            }
        else
            xslt = GWASession.CurrentEngine.xslEdit;

        StringBuilder sb = new StringBuilder();
        GWA.GWADebug.LogFile.Append("rendering...");
        // Transformacja dokumentu XML
        using (StringWriter sr = new StringWriter(sb))
        {
            // Out-of-memory is reported to the user. Any other exception is written to the debug
            // file and shown to the user only in the offline build, and rendering continues with
            // whatever text was written.
            try
            {
                GWA.GWADebug.LogFile.Append("bef xslt...");
                xslt.Transform(xmlDoc, arg, sr);
                GWA.GWADebug.LogFile.Append("aft xslt...");
                sr.Close();
            }
            catch (OutOfMemoryException oe)
            {
                this.Log.AddErrorMessage("Za malo pamieci operacyjnej potrzebnej do wyrenderowania strony");
                GWA.GWADebug.LogFile.Append(oe.ToString());
            }
            catch (Exception ex)
            {
                GWA.GWADebug.LogFile.Append(ex.ToString());
                if (GWAApp.isOffline)
                {
                    String message = "Wystapil problem podczas renderowania. ";
                    this.Log.AddErrorMessage(message);
                }
            }
        }
        GWA.GWADebug.LogFile.Append("1 xslt done");
        // Trailing spaces are trimmed. With KSI shown, an ending of quote plus CRLF loses those
        // three characters and gains "\n": `abc"\r\n` becomes `abc\n`.
        string renderedBody = sb.ToString().TrimEnd(' ');
        string endPattern = "\"\r\n";
        if (renderedBody.EndsWith(endPattern) && GWASession.ShowKSI)
        {
            renderedBody = renderedBody.Substring(0, renderedBody.Length - 3) + "\n";
        }

        // The output is parsed back into XML so input elements can be edited as nodes; the
        // transform must therefore produce well-formed markup.
        XmlDocClass xmlDocRes = new XmlDocClass(renderedBody, true);
        // Korekta selektorów dla ajaxa
        XmlNodeList selektory = xmlDocRes.SelectNodes("//input|//select|//textarea");
        foreach (XmlElement item in selektory)
        {
            if (!item.HasAttribute("onchange")) item.Attributes.Append(xmlDocRes.CreateAttribute("onchange"));
            item.SetAttribute("onchange", GWA.Engine.GWAClientScripts.GenericOnChangeScript + item.GetAttribute("onchange"));
            if (!item.HasAttribute("onkeyup")) item.Attributes.Append(xmlDocRes.CreateAttribute("onkeyup"));
            item.SetAttribute("onkeyup", GWA.Engine.GWAClientScripts.GenericOnChangeScript + item.GetAttribute("onkeyup"));
        }


        Trace.Write("Rendering finisched");
        GWA.GWADebug.LogFile.Append("end rendering");

        // The root wrapper, the xs namespace declaration and the NEW_CHECKSUM_ALGHORITM marker are
        // stripped from the serialized result.
        return xmlDocRes.InnerXml.Replace("<root>", "").Replace("xmlns:xs=\"http://tempuri.org/gwaxslt.xsd\"", "").Replace("</root>", "").Replace("NEW_CHECKSUM_ALGHORITM", "");

    }

    /// <summary>
    /// Renderowanie paneli dialogowych,  ustawienie elementu któremu musi zostać nadany focus
    /// </summary>
    public void RenderQuestionPanel()
    {
        // Draws the pending question kept in GWASession.Question. It stays in the session across
        // requests until a client action clears it; the two actions set in Page_PreRender call
        // InvokeMethod('ClearQuestion') first.
        if (GWASession.Question != null)
        {
            ControlCollection controls = PanelInfo.Controls;

            controls.Add(new LiteralControl("<div style='text-align:center; background-color:#ffe863;'>"));

            GWA.Question question = (GWA.Question)GWASession.Question;
            Literal ltQuestion = new Literal();
            ltQuestion.Text = question.q;

            PanelInfo.HorizontalAlign = HorizontalAlign.Left;

            PanelInfo.BackColor = System.Drawing.Color.AliceBlue;


            controls.Add(new LiteralControl("<h3>"));
            controls.Add(ltQuestion);
            controls.Add(new LiteralControl("</h3><BR/>"));

            // Each action becomes a button whose client click runs the action's script, then
            // doPost(), then returns false so the browser does not submit the form itself;
            // ViewState is off because the buttons are rebuilt on every render.
            foreach (GWA.QuestionAction action in question.actions)
            {
                Button b = new Button();
                b.Text = action.Text;
                b.EnableViewState = false;
                b.OnClientClick = action.Command + ";  doPost(); return false;";
                b.Width = 100;
                controls.Add(b);
                controls.Add(new LiteralControl("&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;"));

            }
            controls.Add(new LiteralControl("</div>"));

        }
    }

    /// <summary>
    /// Renderowanie paneli informacyjnych
    /// </summary>
    public void RenderInfoPanel()
    {
        // Log messages go in at index 0; Page_PreRender inserts later items at index 0 too, so
        // those appear above the log text.
        if (!Log.IsEmpty)
        {
            PanelInfo.Controls.AddAt(0, (new LiteralControl(this.Log.PrintMessages())));
        }
    }

    /// <summary>
    /// Checks a copy of the document against the engine's schema and adds any message to the log;
    /// the document itself is not changed.
    /// </summary>
    public void ValidateXmlBySchema()
    {
        VALMELORXmlValidator validator = new VALMELORXmlValidator();
        XmlSchema schemat = GWASession.CurrentEngine.Schema;
        XmlDocument tempXmlDoc = new XmlDocument();
        // No external resolver is used when the copy is parsed.
        tempXmlDoc.XmlResolver = null;
        tempXmlDoc.LoadXml(xmlDoc.OuterXml);
        // Setting xmlns on an already-loaded element does not move its nodes into that namespace,
        // so the copy is serialized and parsed again; after the reload every unprefixed element
        // belongs to the schema's target namespace.
        tempXmlDoc.DocumentElement.SetAttribute("xmlns", "http://www.w3.org/2000/xmlns/", schemat.TargetNamespace);
        tempXmlDoc.LoadXml(tempXmlDoc.OuterXml);
        if (!validator.ValidateXml(tempXmlDoc, schemat))
        {
            this.Log.AddMessage(validator.ErrorMessage);
        }
    }
    /// <summary>
    /// W Pre_Render - wykonanie czynności po zakończeniu działania mechanizmów, tuż przed wyrenderowaniem.
    /// </summary>
    public void Page_PreRender(Object sender, EventArgs e)
    {
        // Last processing step before output. Handlers have set their flags by now; here the
        // document is checked, recalculated, validated, rendered and saved, and the panels and
        // scripts are set up. The order matters: rendering follows validation so errors show, and
        // saving follows rendering and PDF creation.
        GWA.GWADebug.LogFile.Append("---BEGIN GWA PreRender");

        // jeżeli wymagana poprawa - zadanie pytania
        string errorMessage = "Dokument wymaga następujących poprawek: \n";
        // isFixNeeded appends its findings to errorMessage through the ref parameter; if any are
        // found, a YES/NO question is queued whose actions run the engine's Fix or RemoveFixing
        // from the client.
        if (GWASession.CurrentEngine.Methods.isFixNeeded(xmlDoc, ref errorMessage))
        {
            GWASession.Question = new GWA.Question(errorMessage + "Wykonać poprawki?")
            {
                actions =
                    {
                       new GWA.QuestionAction("TAK", "InvokeMethod('ClearQuestion'); InvokeMethod('Fix'); "),
                       new GWA.QuestionAction("NIE", "InvokeMethod('ClearQuestion'); InvokeMethod('RemoveFixing'); "),
                   }
            };
        }


        // KSI
        if (ShowDownloadLink)
        {
            hfActiveDiv.Value = ZAKLADKA_STRONA_TYTULOWA;
        }
        // Leaving the KSI tab clears the error list and the client copy, matching the clearing
        // done when the tab is entered.
        if (GWASession.OnKSIPage == true && hfActiveDiv.Value != ZAKLADKA_KSI)
        {
            GWASession.OnKSIPage = false;
            xmlDoc.ClearList();
            ScriptManager.RegisterStartupScript(this, this.GetType(), "clearInfoWinKSI", "$('hfErrorList').value = '';", true);
        }

        #region XML Validation by xsd
        // Schema validation runs only when the application setting enables it, and only adds log
        // messages.
        if (GWAApp.UseSchemas.Enabled)
            ValidateXmlBySchema();
        #endregion

        // A PDF request also needs the HTML render.
        cmdRenderHTML |= cmdRenderPDF;


        // The save, preview and export buttons set cmdCalculate, so the document is recalculated
        // before it is validated and rendered.
        if (cmdCalculate)
            PrzeliczWniosek();

        ///////////////////////////////////////////////////////////////////////////
        // Alerty
        ///////////////////////////////////////////////////////////////////////////
        {
            bool hasErrors = false;

            // Validation runs only when BeforeValidation returns Valid; ShowPartnerzyPytanie
            // instead opens the partner panel, whose buttons set the v attribute of CzyPartnerzy.
            if (cmdValidate)
            {
                GWA.Engine.EngineMethodsBaseClass.BeforeValidationReturnCodes code = GWASession.CurrentEngine.Methods.BeforeValidation();

                if (code == EngineMethodsBaseClass.BeforeValidationReturnCodes.Valid)
                {
                    // walidacja
                    CheckValidationRules(xmlDoc);
                    // hasErrors counts only in KSI-only mode with KSI shown, and is true when
                    // ListaBledow exists and has children; it decides whether the red warning is
                    // added next to the download link.
                    hasErrors = xmlDoc.onlyKSI && GWASession.ShowKSI
                        && xmlDoc.DocumentElement.SelectSingleNode("ListaBledow") != null
                        && xmlDoc.DocumentElement.SelectSingleNode("ListaBledow").ChildNodes.Count > 0;
                }
                else if (code == EngineMethodsBaseClass.BeforeValidationReturnCodes.ShowPartnerzyPytanie)
                {
                    // pokaz pytanie
                    PanelPartnerzyBrakDanych.Visible = true;
                }
            }
            else
            {
                // Without validation the error list is cleared and the checksum is refreshed.
                xmlDoc.ClearList();
                xmlDoc.UpdateCheckSum();

            }
            {
                // ajax prerender



                Literal l = ScriptManager.GetCurrent(Page).IsInAsyncPostBack ? RawXml : OffFormXml;
                // A partial (async) postback writes the body into RawXml, a full page load into
                // OffFormXml.
                l.Text = RenderFormBody();

                // zapisanie to pliku pdf
                if (DownloadMode == DownloadModes.Managed && cmdRenderPDF)
                {
                    // The PDF is built after rendering but before the document is saved and
                    // _xmlDoc cleared, because RenderPDFFile reads _xmlDoc.
                    RenderPDFFile();
                }
                RenderQuestionPanel();

                // Sprawdzamy czy ržadanie jest oznaczone jako prawidłowe i generujemy nastepn GUID sekwencji
                if (!InvalidRequest) GWASession.GenerateNextSequenceGUID();
                // Only an accepted request rotates the GUID; after a rejected one the page carries
                // the unchanged session GUID, so its next post is accepted.
                hfSequenceID.Value = GWASession.SequenceGUID;

                // zapisanie dokumentu do sesji
                xmlDoc.SaveSessionXml();
                // After the save, the request's reference is dropped; anything later in this
                // request that reads xmlDoc gets null.
                _xmlDoc = null;
                ///
                /// Panele informacyjne
                RenderInfoPanel();

                // The welcome message is added only on the first request of a session.
                if (Session.IsNewSession)
                {
                    PanelInfo.Controls.AddAt(0, (new LiteralControl(GWA.Properties.Settings.Default.FirstLoadMessage)));
                }

                // The warning goes in first and the link is inserted above it, so the link shows
                // on top.
                if (ShowDownloadLink)
                {
                    if (hasErrors) PanelInfo.Controls.AddAt(0, (new LiteralControl("<br/><font color='red'>Wniosek zawiera błędy. Użyj przycisku Sprawdź aby je wyeliminować.</font>")));
                    PanelInfo.Controls.AddAt(0, (new LiteralControl(String.Format("Kliknij by pobrać plik: <a class='{0}' href='{1}' target='_blank'>{2}</a>", "linkDownload", downloadUrl, downloadUrl))));

                }

                // Files waiting in the session repository, such as the PDF from RenderPDFFile, are
                // listed at the very top.
                if (GWASession.FileRepostory.Files.Count > 0)
                {
                    PanelInfo.Controls.AddAt(0, (new LiteralControl(GWASession.FileRepostory.PrintFiles())));
                }

                // Ukrywanie panelu informacyjnego jeżeli nie jest wypełniony
                PanelInfo.Visible = PanelInfo.Controls.Count > 0;

                //Walidacja
                RenderValidationErrorList();

                // On startup the client reads the id stored in the element with id 'Focus' and
                // focuses that control if it exists.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "SetControlFocus",
                     "<script type='text/javascript' language='javascript'>" +
                        "// <![CDATA[\n" +
                        "var fc = document.getElementById('Focus'); " +
                        "if(fc && fc.value.length>0) " +
                        "{var c = document.getElementById(fc.value);" +
                        "if(c) c.focus();}\n" +
                        "// ]]>" +
                    "</script>", false);
            }
        }
        GWA.GWADebug.LogFile.Append("---END GWA PreRender");
    }

    /// <summary>
    /// Wywołuje metodę walidacji wniosku
    /// </summary>
    public void Sprawdz()
    {
        // Shared by the Sprawdz button path: validation runs in Page_PreRender, and the user is
        // taken to the first error's tab.
        cmdShowValidationError = true;
        cmdValidate = true;
        uploadPanel.Visible = false;
        csvImportPanel.Visible = false;
    }

    /// <summary>
    /// Metoda przetwarza zapisaną w formacie '2010-08-25' datę do standardu '09.08.2010'
    /// </summary>
    /// <returns></returns>
    public DateTime ParseDate(string date)
    {
        // Accepts "yyyy-MM-dd" or "dd.MM.yyyy" with literal separators; anything else, including
        // null or empty text, yields UnknownDate.
        DateTime result;
        if (!DateTime.TryParseExact(date, new string[] { "yyyy-MM-dd", "dd.MM.yyyy" },
                                    null, DateTimeStyles.None, out result))
        {
            return UnknownDate; // pusty element, lub błąd konwersji
        }
        return result;
    }


    /// <summary>
    /// Runs an engine method on request from the client. The method must be a public method of the
    /// engine's method class marked with ClientVisibleMethodAttribute; an unknown name or an
    /// unmarked method throws ArgumentException.
    /// </summary>
    private void CallClientVisibleMethod(string MethodName, string Parameters)
    {
        //logika wywołania metod po stronie serwera
        Parameters = Parameters.Trim();
        // Arguments are '#'-separated after trimming. Params has as many slots as pieces: slot 0
        // is the document and the remaining slots take every piece but the last. For "a#b#" the
        // pieces are "a", "b", "", so the call receives (xmlDoc, "a", "b"). The method's parameter
        // count must match or Invoke throws.
        string[] p = Parameters.Split('#');

        MethodInfo m = GWASession.CurrentEngine.Methods.GetType().GetMethod(MethodName);
        if (m == null)
            throw new ArgumentException("Brak metody: " + MethodName);

        object[] attrs = m.GetCustomAttributes(typeof(GWA.Engine.ClientVisibleMethodAttribute), false);
        if (attrs.Length > 0)
        {
            object[] Params = new object[p.Length];
            Params[0] = xmlDoc;
            for (int i = 0; i < p.Length - 1; i++)
                Params[i + 1] = p[i];

            // Budget-total check. The stored total comes from the detailed budget (version "6.4")
            // or the summary budget (version "7.5"); other versions keep 0. Because &&
            // short-circuits, the method itself is invoked only when the version matches and the
            // stored total is at least 2000000.
            if (MethodName == "WyliczKosztyOgolem")
            {
                double sum = 0;
                string optionValue = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/NumerWersji").Attributes.GetNamedItem("val").Value;

                if (optionValue == "6.4")
                {
                    sum = double.Parse(xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='KOSZTY OGÓŁEM (4.1)']/Razem").Attributes["val"].Value.Replace(".", ","));
                }
                else if (optionValue == "7.5")
                {
                    sum = double.Parse(_xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria[Kategoria/@val='4.3 Wnioskowane dofinansowanie (4.1 – 4.2)']/Ogolem").Attributes["val"].Value.Replace(".", ","));
                }

                // If the stored total is at least 2000000, the recalculated one is below it and
                // ProjektInnowacyjny is not "T", the request stops to ask the user; for example
                // 2100000 recalculated to 1900000 with "N". calculateBudget=false makes Page_Load
                // skip WyliczanieBudzetu in this same request.
                if (optionValue == "6.4" && sum >= 2000000
                    && (double)m.Invoke(GWASession.CurrentEngine.Methods, Params) < 2000000
                    && GWASession.CurrentXmlDoc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/ProjektInnowacyjny").Attributes["val"].Value != "T")
                {
                    calculateBudget = false;
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "przeliczenieSzczegolowegoBudzetu", "potwierdzeniePrzeliczeniaSzczegolowegoBudzetu();", true);
                    return;
                }
                else if (optionValue == "7.5" && sum >= 2000000
                    && (double)m.Invoke(GWASession.CurrentEngine.Methods, Params) < 2000000
                    && GWASession.CurrentXmlDoc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/ProjektInnowacyjny").Attributes["val"].Value != "T")
                {
                    calculateBudget = false;
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "przeliczenieSzczegolowegoBudzetu", "potwierdzeniePrzeliczeniaSzczegolowegoBudzetu();", true);
                    return;
                }
                else
                {
                    // kontynuacja
                    calculateBudget = true;
                    // Otherwise the engine's PrzeliczWniosek runs with the same argument array.
                    m = GWASession.CurrentEngine.Methods.GetType().GetMethod("PrzeliczWniosek");
                    m.Invoke(GWASession.CurrentEngine.Methods, Params);
                }

            }
            else if (MethodName == "WalidacjaKosztyOgolem")
            {
                // walidacja
                string dzialanie = GWASession.CurrentXmlDoc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/NumerINazwaDzialania").Attributes["val"].Value;
                // The first argument piece names the calling control and is echoed back to the
                // client script. It is read before the length check, so the posted value must
                // contain at least one '#': "$5#" gives ref_id "$5".
                string ref_id = Params[1] != null ? Params[1].ToString() : "N"; //eksportujemy id wywołującego

                //usuwamy id
                if (Params.Length > 1)
                {
                    // The array is rebuilt one slot shorter with only the document filled, so the
                    // method receives the document and nulls.
                    Params = new object[p.Length - 1];
                    Params[0] = xmlDoc;
                }

                // Only for actions whose text starts with 6.3, 7.3 or 9.5 is the method invoked; a
                // result above 50000 makes the client confirm, every other case goes straight to
                // the client's calculateBudget with the same id.
                if
                (
                    (dzialanie.IndexOf("6.3") == 0 || dzialanie.IndexOf("7.3") == 0 || dzialanie.IndexOf("9.5") == 0)
                    &&
                    (double)m.Invoke(GWASession.CurrentEngine.Methods, Params) > 50000.00
                )
                {
                    string val = String.Format("confirmValidation63_73_95('{0}');", ref_id);
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "przeliczenieSzczegolowegoBudzetu", val, true);
                    return;
                }
                else
                {
                    string val = String.Format("calculateBudget('{0}');", ref_id);
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "przeliczenieSzczegolowegoBudzetu", val, true);
                    return;
                }

            }
            else m.Invoke(GWASession.CurrentEngine.Methods, Params);
        }
        else
            throw new ArgumentException("Metody nie wolno wywoływać zdalnie: " + MethodName);
    }
    /// <summary>
    /// Pobiera zawartość $_POST bezpośrednio z HTML, dekoduje i zwraca u NameValueCollection
    /// </summary>
    /// <returns></returns>
    private NameValueCollection ProcessRequestBody(string ContentString, NameValueCollection FormCollection)
    {
        // Parses a url-encoded body into the given collection. Pairs without '=' are dropped; for
        // each pair only the text between the first and second '=' is kept as the value, and keys
        // and values are URL-decoded.
        if (FormCollection == null) FormCollection = new NameValueCollection();
        string[] params1 = ContentString.Split('&');
        if (ContentString.Trim() != "")
            for (int i = 0; i < params1.Length; i++)
            {
                string[] param = params1[i].Split('=');
                //przetwarzamy tylko poprawne wartości
                if (param.Length > 1)
                {
                    param[0] = HttpUtility.UrlDecode(param[0]);
                    param[1] = HttpUtility.UrlDecode(param[1]);
                    //obsługa w przypadku korzystania klient stan-kierownik (ajax zagnieżdżony w postbacku)
                    if (param[0] == "hfPostBackData")
                    {
                        // A hfPostBackData field carries a whole nested form; its pairs are parsed
                        // into the same collection, and the field itself is also added.
                        FormCollection = ProcessRequestBody(param[1], FormCollection);
                    }

                    // NameValueCollection.Add keeps repeated keys, so "a=1&a=2" makes form["a"]
                    // return "1,2".
                    FormCollection.Add(param[0], param[1]);
                }
            }

        return FormCollection;

    }

    public NameValueCollection myForm = null;
    /// <summary>
    /// Builds the request's form once and caches it in myForm. Multipart requests use Request.Form;
    /// all others have the raw body read and parsed by ProcessRequestBody, which also unpacks the
    /// nested hfPostBackData fields.
    /// </summary>
    private NameValueCollection ProcessCurrentRequest()
    {

        if (myForm == null)
        {


            if (Request.ContentType.ToLower().Contains("multipart"))
                myForm = Request.Form;
            else
            {
                Byte[] requestContent = Request.BinaryRead(Request.TotalBytes);

                // The body is decoded with the request's content encoding before splitting.
                string ContentString = Request.ContentEncoding.GetString(requestContent);

                myForm = ProcessRequestBody(ContentString, new NameValueCollection());


            }
        }

        return myForm;
    }




    #region Updaty GUI z kontrolkami Xml


    /// <summary>
    /// Uaktualnia xmlDoc na podstawie requesta dostarczonego w request.form
    /// </summary>
    private void UpdateXml(XmlDocClass xmlDoc)
    {

        // Applies every posted field to the document. Posted names carry a prefix telling how to
        // find the target node.
        if (XmlUpdated) throw new Exception("UpdateXml must be called only once!");
        XmlUpdated = true;

        // For a stale form the guard flag is still set, but nothing is applied.
        if (InvalidRequest) return;
        string val = null;
        List<KeyValuePair<string, string>> call = new List<KeyValuePair<string, string>>();

        NameValueCollection form = ProcessCurrentRequest();

        try
        {
            /////////////////////////////////////////////////////////////////////////////
            // przetworzenie nazw parametrów zgodnie z formatem wywołan.

            const string prefix_CallMethod = "@@";
            // The checks below test "@@" before "@" and "##" before "#", because each longer
            // prefix starts with the shorter one.
            const string prefix_SetDocumentNode = "@";
            const string prefix_SetNodeId = "$";
            const string prefix_SetMultiNode = "##";
            const string prefix_SetSingleNode = "#";

            val = null;




            foreach (String s in form.AllKeys)
            {
                if (s != null)
                {
                    val = form[s];

                    // Obsługa wywołań z gwa.js
                    if (s.StartsWith(prefix_CallMethod))
                    {
                        // "@@" calls run at once, in the order the keys were posted, so they may
                        // see only part of the posted values.
                        CallClientVisibleMethod(s.Substring(2), val);
                    }

                    else if (s.StartsWith(prefix_SetDocumentNode))
                    {
                        // "@" calls are queued and run after the loop, once every posted value in
                        // this request has been written.
                        call.Add(new KeyValuePair<string, string>(s.Substring(1), val));
                    }

                    else if (s.StartsWith(prefix_SetNodeId))
                    {
                        // "$" keys are element ids; the whole key, prefix included, is used for
                        // the lookup.
                        SetValueByID(xmlDoc, s, val);
                    }
                    else if (s.StartsWith(prefix_SetMultiNode))
                    {

                        string xpath = s.Substring(2);
                        // "##" applies the value to every node the XPath matches below the
                        // document element; for example "##Wniosek/X/Y" sets val on every Y.
                        XmlNodeList xnl = xmlDoc.DocumentElement.SelectNodes(xpath);

                        foreach (XmlElement xe in xnl)
                        {
                            SetNodeValue(xe, val);
                        }
                    }
                    else if (s.StartsWith(prefix_SetSingleNode))
                    {
                        string xpath = s.Substring(1);

                        // "#" sets a single node; an XPath that matches nothing makes SetNodeValue
                        // throw, which is logged below as critical and rethrown.
                        XmlNode xn = xmlDoc.DocumentElement.SelectSingleNode(xpath);
                        SetNodeValue(xn, val);
                    }
                }

            }
            //update zakładki z oświadczeniem
            GWASession.CurrentEngine.Methods.Calculate_ProjectCharacteristics(xmlDoc);
        }
        catch (Exception ex)
        {
            // Any failure is logged as critical before the exception is rethrown, ending the
            // request.
            this.Log.AddCriticalError(ex);
            throw ex;
        }
        // Wywołania GWAClientVisibleMethods
        foreach (var item in call)
        {
            CallClientVisibleMethod(item.Key, item.Value);
        }
    }

    private void SetNodeValue(XmlNode node, string val)
    {
        // Writes a posted value into the node's val attribute. The node's full path decides
        // whether the numeric check applies.
        string name = GetNodeFullName(node);

        // Every line ending is normalized to CRLF through a temporary marker: "a\nb\rc" becomes
        // "a\r\nb\r\nc", and an existing "\r\n" stays one break.
        string newval = val.Replace("\r\n", "&2~\t").Replace("\n", "&2~\t").Replace("\r", "&2~\t").Replace("&2~\t", "\r\n");

        if
        (
            name == "Wniosek/SzczegolowyBudzetProjektu/Kategoria/Rok/CenaJednostkowa"
            || name == "Wniosek/SzczegolowyBudzetProjektu/Kategoria/Rok/Lacznie"
            || name == "Wniosek/SzczegolowyBudzetProjektu/Kategoria/Rok/Ilosc"
            || name == "Wniosek/SzczegolowyBudzetProjektu/Kategoria/Razem"
            || name == "Wniosek/SzczegolowyBudzetProjektu/Kategoria/Rok/Suma"
            || name == "Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria/Rok" || name == "Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria/Ogolem"
            || name == "Wniosek/BudzetProjektu/KosztNaUczestnika"
        )
        {

            // For budget amount fields only: spaces are removed and "," and "." are reduced to
            // ","; if the result does not parse as a double in the current culture, "0.00" is
            // stored instead.
            string nvw = newval.Replace(" ", ""); // eliminacja spacji

            nvw = nvw.Replace(",", "."); // analiza bez separatorów dziesiętnych

            // The check does not rewrite a valid entry; "1 234,5" passes and is stored as typed,
            // while "abc" is stored as "0.00".
            string nvs = nvw.Replace(".", ",");

            double porownanie;

            //Jezeli wprwadzony ciąg znaków nie jest konwertowalny na 'double'
            if (!Double.TryParse(nvs, out porownanie))
            {
                //zamaina wartości wstawionej, niepoprawnej na 0.00
                newval = "0.00";
            }

        }



        ((XmlElement)node).SetAttribute("val", newval.Trim());
    }

    private void SetValueByID(XmlDocClass xmlDoc, string Key, string val)
    {
        // Finds the element anywhere under Wniosek whose id equals the key, such as "$10"; a
        // missing element makes SetNodeValue throw.
        XmlNode n = xmlDoc.Wniosek.SelectSingleNode(".//*[@id='" + Key + "']");

        SetNodeValue(n, val);
    }

    /// <summary>
    /// Uaktualnia xmlDoc na podstawie requesta dostarczonego w request.form
    /// </summary>
    private void UpdateXml()
    {
        UpdateXml(xmlDoc);

    }

    /// <summary>
    /// Zwraca pełną nazwę xpath  wezła bez indeksów po wszytkich poziomach, np. Wniosek/Charakterystyka/Problem
    /// </summary>
    /// <param name="node">wezeł referencyjny, który ma mieć wyliczoną nazwę</param>
    /// <returns></returns>
    private string GetNodeFullName(XmlNode node)
    {
        // Builds the path from the node's ancestors without indexes, stopping at an element named
        // Dokumenty or at a node without a parent. Under Dokumenty, a Problem element in
        // Charakterystyka in Wniosek gives "Wniosek/Charakterystyka/Problem"; SetNodeValue
        // compares this string against its list of numeric fields.
        if (node.ParentNode != null && node.ParentNode.Name != "Dokumenty")
            return GetNodeFullName(node.ParentNode) + "/" + node.Name;
        else return node.Name;
    }

    #endregion

    #region Waldiacja dokumentu


    /// <summary>
    /// Zwraca wyartość atrybutu z noda xmlowego jeżeli takowy ia
    /// </summary>
    /// <param name="node"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    private string GetNodeAttribute(XmlNode node, string name)
    {
        // Missing attributes read as an empty string, so the validation code can compare with ""
        // instead of testing for null.
        if (node.Attributes[name] != null)
        {
            return node.Attributes[name].Value;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Zwraca wyartość atrybutu z noda xmlowego jeżeli takowy ia; w przeciwnym przypadku zwraca zadaną wartość.
    /// </summary>
    /// <param name="node"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    private string GetNodeAttribute(XmlNode node, string name, string defaultVal)
    {
        // Same lookup, with the caller's default for a missing attribute.
        if (node.Attributes[name] != null)
        {
            return node.Attributes[name].Value;
        }
        else
        {
            return defaultVal;
        }
    }

    public String RemoveRestrictedCharacters(String inputString)
    {
        // Escapes the five XML special characters, "&" first so the entities added later are not
        // escaped again: `a<b & "c"` becomes `a&lt;b &amp; &quot;c&quot;`. The duplicate checks
        // escape both the document values and the searched value, so an apostrophe cannot end the
        // quoted XPath literal.
        inputString = inputString.Replace("&", "&amp;");
        inputString = inputString.Replace("<", "&lt;");
        inputString = inputString.Replace(">", "&gt;");
        inputString = inputString.Replace("\"", "&quot;");
        inputString = inputString.Replace("'", "&#39;");

        return inputString;
    }
    public String InsertRestrictedCharacters(String inputString)
    {
        // Turns the five entities produced by RemoveRestrictedCharacters back into their
        // characters.
        inputString = inputString.Replace("&amp;", "&");
        inputString = inputString.Replace("&lt;", "<");
        inputString = inputString.Replace("&gt;", ">");
        inputString = inputString.Replace("&quot;", "\"");
        inputString = inputString.Replace("&#39;", "'");

        return inputString;
    }


    /// <summary>
    /// Funkcja przepisuje wartości w dropdownlist  w poniższych miejscach
    /// Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektuWskaznik
    /// Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy
    /// Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie/CeleSzczegolowe/CelSzczegolowy
    /// Wniosek/KlasyfikacjaProjektu/OddzialywaniaProjektu/OddzialywanieProjektu/OczekiwanyEfekt
    /// </summary>
    /// <param name="xmlDoc">xmldoc na którym pracujemy</param>
    public void RemoveReservedCharactersFromCustomDropDownLists(XmlDocClass xmlDoc)
    {
        // The visited node sets are the indicators of the main goal, non-template risk goals, the
        // goals in each task, the non-template expected effects and the Normal risk goals. Each
        // selected node must have a val attribute, or .Value throws.
        XmlNodeList nodesLists = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektu[@czyCelGlowny='T']/SzczegolyCelu/Wskaznik");
        foreach (XmlNode node in nodesLists)
        {
            string msg = node.Attributes["val"].Value;
            if (msg != null)
            {
                node.Attributes["val"].Value = msg;
            }
        }

        nodesLists = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy[@rodzaj!='Template']");
        foreach (XmlNode node in nodesLists)
        {
            string msg = node.Attributes["val"].Value;
            if (msg != null)
            {
                node.Attributes["val"].Value = msg;
            }
        }

        nodesLists = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie/CeleSzczegolowe/CelSzczegolowy");
        foreach (XmlNode node in nodesLists)
        {
            string msg = node.Attributes["val"].Value;
            if (msg != null)
            {
                node.Attributes["val"].Value = msg;
            }
        }

        nodesLists = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/OddzialywaniaProjektu/OddzialywanieProjektu[@rodzaj!='Template']/OczekiwanyEfekt");
        foreach (XmlNode node in nodesLists)
        {
            string msg = node.Attributes["val"].Value;
            if (msg != null)
            {
                node.Attributes["val"].Value = msg;
            }
        }

        nodesLists = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy[@rodzaj='Normal']");
        foreach (XmlNode node in nodesLists)
        {
            string msg = node.Attributes["val"].Value;
            if (msg != null)
            {
                node.Attributes["val"].Value = msg;
            }
        }
    }


    /// <summary>
    /// Funkcja przepisuje wartości w dropdownlist  w poniższych miejscach
    /// Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektuWskaznik
    /// Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy
    /// Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie/CeleSzczegolowe/CelSzczegolowy
    /// Wniosek/KlasyfikacjaProjektu/OddzialywaniaProjektu/OddzialywanieProjektu/OczekiwanyEfekt
    /// </summary>
    /// <param name="xmlDoc">xmldoc na którym pracujemy</param>
    public void InsertReservedCharactersInCustomDropDownLists(XmlDocClass xmlDoc)
    {
        // Visits the same five node sets as RemoveReservedCharactersFromCustomDropDownLists;
        // RenderFormBody calls it before rendering the characteristic tab. Each selected node
        // needs a val attribute.
        XmlNodeList nodesLists = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektu[@czyCelGlowny='T']/SzczegolyCelu/Wskaznik");
        foreach (XmlNode node in nodesLists)
        {
            string msg = node.Attributes["val"].Value;
            if (msg != null)
            {
                node.Attributes["val"].Value = msg;
            }
        }

        nodesLists = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy[@rodzaj!='Template']");
        foreach (XmlNode node in nodesLists)
        {
            string msg = node.Attributes["val"].Value;
            if (msg != null)
            {
                node.Attributes["val"].Value = msg;
            }
        }

        nodesLists = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie/CeleSzczegolowe/CelSzczegolowy");
        foreach (XmlNode node in nodesLists)
        {
            string msg = node.Attributes["val"].Value;
            if (msg != null)
            {
                node.Attributes["val"].Value = msg;
            }
        }

        nodesLists = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/OddzialywaniaProjektu/OddzialywanieProjektu[@rodzaj!='Template']/OczekiwanyEfekt");
        foreach (XmlNode node in nodesLists)
        {
            string msg = node.Attributes["val"].Value;
            if (msg != null)
            {
                node.Attributes["val"].Value = msg;
            }
        }



        nodesLists = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy[@rodzaj='Normal']");
        foreach (XmlNode node in nodesLists)
        {
            string msg = node.Attributes["val"].Value;
            if (msg != null)
            {
                node.Attributes["val"].Value = msg;
            }
        }
    }


    /// <summary>
    /// Runs the engine's SnTValidation rules and adds a Blad element to ListaBledow for each
    /// failure. Each rule gives up to eleven XPath lists, a rule XPath, and text for the error.
    /// </summary>
    private void MyValidation(XmlDocClass xmlDoc)
    {
        XmlElement errors = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("ListaBledow");

        XmlDocument Walidacje = GWASession.CurrentEngine.Walidacje;
        XmlNodeList mOldWals = Walidacje.DocumentElement.SelectNodes("SnTValidation");

        foreach (XmlNode nd in mOldWals)
        {
            // Rule choice traced through both conditions: in normal mode only rules without
            // ksi="true" run; in KSI-only mode with KSI shown only rules whose ksi is set and is
            // not "false" run.
            if (!(GetNodeAttribute(nd, "ksi") == "true") || xmlDoc.onlyKSI && GWASession.ShowKSI)
            {
                if (!(GetNodeAttribute(nd, "ksi") == "") && !(GetNodeAttribute(nd, "ksi") == "false") || !xmlDoc.onlyKSI || !GWASession.ShowKSI)
                {

                    List<XmlNodeList> xmlNodesLists = new List<XmlNodeList>();
                    string @rule = GetNodeAttribute(nd, "rule");
                    GetNodeAttribute(nd, "destinationID"); // niewykorzystana wartość
                    string @fieldDescription = GetNodeAttribute(nd, "fieldDescription");
                    string @field = GetNodeAttribute(nd, "field");
                    string @errorDescription = GetNodeAttribute(nd, "errorDescription");
                    string @inDiv = GetNodeAttribute(nd, "inDiv");
                    GetNodeAttribute(nd, "type"); // niewykorzystana wartość
                    string @applyWhenExists = GetNodeAttribute(nd, "applyWhenExists");

                    // Node lists come from nodes1 to nodes11, with "nodes" accepted in place of
                    // nodes1; the first missing one ends the list. A rule with no lists cannot be
                    // checked, since xmlNodesLists[0] is read below.
                    for (int i = 1; i < 12; i++)
                    {
                        string nodes = GetNodeAttribute(nd, "nodes" + i.ToString());
                        if (nodes == String.Empty && i == 1) nodes = GetNodeAttribute(nd, "nodes");
                        if (nodes != String.Empty)
                        {
                            // When the project has the supranational component, some filters are
                            // removed from the queries so the rules also cover the rows they would
                            // otherwise skip; the ProjektZKomponentemPonadnarodowym node must
                            // exist.
                            if (xmlDoc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/ProjektZKomponentemPonadnarodowym").Attributes["val"].Value == "T")
                            {
                                if (fieldDescription == "3.3 Zadania (Szczegółowy opis)" || fieldDescription == "3.3 Zadania (Cele szczegółowe)")
                                {
                                    nodes = nodes.Replace("and @rodzaj!='PonadNarodowe' ", "");
                                }

                                if (errorDescription == "Nazwa zadania/kategorii wydatków nie może pozostać pusta"
                                    || errorDescription == "Jednostka miary nie może być pusta")
                                {
                                    nodes = nodes.Replace(" and @guid!='10000000000000000000000000000000'", "");
                                }
                            }
                            xmlNodesLists.Add(xmlDoc.DocumentElement.SelectNodes(nodes));
                        }
                        else break;
                    }

                    // applyWhenExists, if given, must match at least one node or the rule is
                    // skipped.
                    if (applyWhenExists == String.Empty || xmlDoc.DocumentElement.SelectNodes(applyWhenExists).Count != 0)
                    {
                        XmlElement tempTestXmlRozdzielony = xmlDoc.CreateElement("root");

                        // Lists are paired by index: for each item i of the first list, the i-th
                        // node of every list is cloned under a temporary root, and the rule XPath
                        // is evaluated from that root. For example a rule
                        // "CelSzczegolowy[@val!='']" fails for row i when its cloned
                        // CelSzczegolowy is empty.
                        for (int i = 0; i < xmlNodesLists[0].Count; i++)
                        {
                            tempTestXmlRozdzielony.RemoveAll();
                            for (int j = 0; j < xmlNodesLists.Count; j++)
                            {

                                if (xmlNodesLists[j][i] != null)
                                {
                                    tempTestXmlRozdzielony.AppendChild(xmlNodesLists[j][i].Clone());
                                }
                                else if (fieldDescription.StartsWith("3.1.3 Cele szczegółowe projektu (") && xmlNodesLists[j][0] != null)
                                {
                                    tempTestXmlRozdzielony.AppendChild(xmlNodesLists[j][0].Clone());
                                }
                            }

                            if (@rule == "FormatDaty")
                            {
                                // FormatDaty checks the first node of nodes1 directly in the
                                // document: two digits, '.' or '-', two digits, '.' or '-', then a
                                // four-digit year starting 19 or 20; each separator is chosen on
                                // its own. The same value is tested for every i.
                                string node1 = GetNodeAttribute(nd, "nodes1");
                                string dateString = xmlDoc.SelectSingleNode("Dokumenty/" + node1 + "/@val").Value;
                                Regex regex = new Regex(@"^\d\d[\.-]\d\d[\.-](19|20)\d\d$");
                                if (!regex.IsMatch(dateString))
                                {
                                    XmlElement error = xmlDoc.CreateElement("Blad");
                                    errors.AppendChild(error);
                                    error.SetAttribute("opisBledu", errorDescription);

                                    // The error names the failing field by its id when it has one,
                                    // also expanding its sections, otherwise by the rule's field
                                    // attribute, otherwise by the node's full path.
                                    if (((XmlElement)xmlNodesLists[0][i]).HasAttribute("id"))
                                    {
                                        error.SetAttribute("nazwaObjektu", GetNodeAttribute(xmlNodesLists[0][i], "id"));
                                        ExpandRelatedNodes(xmlDoc, GetNodeAttribute(xmlNodesLists[0][i], "id"));
                                    }
                                    else if (field != String.Empty)
                                        error.SetAttribute("nazwaObjektu", field);
                                    else
                                        error.SetAttribute("nazwaObjektu", GetNodeFullName(xmlNodesLists[0][i]));
                                    error.SetAttribute("pozycja", String.Empty);
                                    error.SetAttribute("id", String.Empty);
                                    error.SetAttribute("inDiv", inDiv);
                                    error.SetAttribute("opisPola", fieldDescription);

                                }

                            }
                            else if (tempTestXmlRozdzielony.SelectNodes(rule).Count == 0)
                            {
                                // These rule names select nothing under the temporary root, so
                                // they always arrive here; && binds before ||, so each name is
                                // paired with its own duplicate check and an error is added only
                                // when that check finds a duplicate.
                                if (rule == "CelProjektu_wlasnaFunkcjaSprawdzajaca" && !CzyWystepujaDuplikatyWskaznikowCeluGlownego(xmlDoc, xmlNodesLists[0])
                                    ||
                                     rule == "Zadania_wlasnaFunkcjaSprawdzajaca" && !CzyWystepujeDuplikatyCeleWZadaniu(xmlDoc)
                                    || rule == "Ryzyko_wlasnaFunkcjaSprawdzajaca" && !CzyWystepujaDuplikatyCeluWRyzyku(xmlDoc, xmlNodesLists[0])
                                    || rule == "OczekiwanyEfekt_wlasnaFunkcjaSprawdzajaca" && !CzyWystepujaDuplikatyOczekiwanegoEfektuWOddzialywaniu(xmlDoc, xmlNodesLists[0]))
                                {
                                    //nie robimy nic
                                    continue;
                                }

                                //obsługa walidacji dla sumy wskaznika 2 lub sumy budżetu < = 2 000 000
                                if (rule == "CelSzczegolowy[@val!='']" || rule == "Sytuacja[@val!='']"
                                    || rule == "SposobIdentyfikacji[@val!='']" || rule == "Zapobieganie[@val!='']"
                                    || rule == "Minimalizowanie[@val!='']")
                                {
                                    // For the risk-table rules the budget total is read per
                                    // version: the detailed total for "6.4", the summary budget
                                    // for "7.5", "8.6" and "8.7", and 0 otherwise. Below 2000000
                                    // with ProjektInnowacyjny "N", rules whose description starts
                                    // with "3.4 Ryzyko nieosiągnięcia założeń projektu (" add no
                                    // error.
                                    double sum = 0;
                                    string optionValue = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/NumerWersji").Attributes.GetNamedItem("val").Value;

                                    if (optionValue == "6.4")
                                    {
                                        sum = double.Parse(xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@val='KOSZTY OGÓŁEM (4.1)']/Razem").Attributes["val"].Value.Replace(".", ","));
                                    }
                                    else if (optionValue == "7.5" || optionValue == "8.6" || optionValue == "8.7")
                                    {
                                        sum = double.Parse(_xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria[Kategoria/@val='4.3 Wnioskowane dofinansowanie (4.1 – 4.2)']/Ogolem").Attributes["val"].Value.Replace(".", ","));
                                    }
                                    if (sum < 2000000 && GWASession.CurrentXmlDoc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/ProjektInnowacyjny").Attributes["val"].Value == "N"
                                        && fieldDescription.StartsWith("3.4 Ryzyko nieosiągnięcia założeń projektu ("))
                                    {
                                        continue;
                                    }
                                }

                                // tworzymy wyjątek walidacyjny
                                XmlElement error = xmlDoc.CreateElement("Blad");
                                errors.AppendChild(error);
                                error.SetAttribute("opisBledu", errorDescription);

                                // For "3.2.1" descriptions the error points at the first K, M or O
                                // child, chosen by which letter the description contains, checked
                                // in that order; otherwise at the row itself, whose sections are
                                // also expanded.
                                if (((XmlElement)xmlNodesLists[0][i]).HasAttribute("id"))
                                {
                                    // particular exception for errors 6.3, 9.5, e.t.c
                                    if (fieldDescription.StartsWith("3.2.1") && fieldDescription.Contains("K"))
                                    {
                                        error.SetAttribute("nazwaObjektu", GetNodeAttribute(xmlNodesLists[0][i].SelectNodes("K")[0], "id"));
                                    }
                                    else if (fieldDescription.StartsWith("3.2.1") && fieldDescription.Contains("M"))
                                    {
                                        error.SetAttribute("nazwaObjektu", GetNodeAttribute(xmlNodesLists[0][i].SelectNodes("M")[0], "id"));
                                    }
                                    else if (fieldDescription.StartsWith("3.2.1") && fieldDescription.Contains("O"))
                                    {
                                        error.SetAttribute("nazwaObjektu", GetNodeAttribute(xmlNodesLists[0][i].SelectNodes("O")[0], "id"));
                                    }
                                    else
                                    {
                                        error.SetAttribute("nazwaObjektu", GetNodeAttribute(xmlNodesLists[0][i], "id"));
                                        ExpandRelatedNodes(xmlDoc, GetNodeAttribute(xmlNodesLists[0][i], "id"));
                                    }
                                }
                                else if (field != String.Empty)
                                    error.SetAttribute("nazwaObjektu", field);
                                else
                                    error.SetAttribute("nazwaObjektu", GetNodeFullName(xmlNodesLists[0][i]));
                                error.SetAttribute("pozycja", String.Empty);
                                error.SetAttribute("id", String.Empty);
                                error.SetAttribute("inDiv", inDiv);
                                error.SetAttribute("opisPola", fieldDescription);
                            }
                        }
                    }
                }
            }
        }
    }


    // weryfikacja powierzchni projektu 
    private void AreaValidation(XmlDocClass xmlDocWniosek)
    {

        // Place checks over Wniosek/DaneProjektu/Miejsce, writing into the page document's
        // ListaBledow; CheckValidationRules passes that same document. Each Miejsce needs
        // Wojewodztwo, Powiat and Gmina children with val attributes.
        XmlElement errors = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("ListaBledow");
        XmlDocument myClone = xmlDoc.Clone();

        XmlNodeList miejsca = myClone.DocumentElement.SelectNodes("Wniosek/DaneProjektu/Miejsce");

        List<XmlNode> miejscaError1 = new List<XmlNode>();

        foreach (XmlNode miejsce in miejsca)
        {
            XmlNode wojewodztwo = miejsce.SelectSingleNode("Wojewodztwo");
            XmlNode powiat = miejsce.SelectSingleNode("Powiat");
            XmlNode gmina = miejsce.SelectSingleNode("Gmina");

            #region walidacja 1
            // Only places with a Wojewodztwo are compared, and only when there are at least two
            // places; each is compared with every other place.
            if (wojewodztwo.Attributes["val"].Value != "" && !miejscaError1.Contains(miejsce) && miejsca.Count > 1)
            {
                miejscaError1.Add(miejsce);
                foreach (XmlNode item in miejsca)
                {
                    // ten sam node
                    if (item == miejsce)
                    {
                        continue;
                    }
                    // ____________________ id w tym samym województwie
                    if (wojewodztwo.Attributes["val"].Value == item.SelectSingleNode("Wojewodztwo").Attributes["val"].Value)
                    {
                        if (powiat.Attributes["val"].Value != item.SelectSingleNode("Powiat").Attributes["val"].Value)
                        {
                            // _______________________ inny powiat
                            if (powiat.Attributes["val"].Value == "" || item.SelectSingleNode("Powiat").Attributes["val"].Value == "")
                            {
                                XmlElement error = xmlDocWniosek.CreateElement("Blad");
                                errors.AppendChild(error);
                                error.SetAttribute("opisBledu", "Jeżeli projekt jest realizowany na terenie całego województwa nie może być jednocześnie realizowany na szczeblu powiatu.");
                                error.SetAttribute("nazwaObjektu", "$10");
                                error.SetAttribute("pozycja", string.Empty);
                                error.SetAttribute("id", string.Empty);
                                error.SetAttribute("inDiv", ZAKLADKA_INFORMACJEOPROJEKCE);
                                error.SetAttribute("opisPola", "1.9 Obszar realizacji projektu");
                            }
                        }

                        // Same Wojewodztwo and Powiat, different Gmina, one of them empty gives
                        // the matching error one level down.
                        if (powiat.Attributes["val"].Value == item.SelectSingleNode("Powiat").Attributes["val"].Value && gmina.Attributes["val"].Value != item.SelectSingleNode("Gmina").Attributes["val"].Value)
                        {
                            if (gmina.Attributes["val"].Value == "" || item.SelectSingleNode("Gmina").Attributes["val"].Value == "")
                            {
                                XmlElement error = xmlDocWniosek.CreateElement("Blad");
                                errors.AppendChild(error);
                                error.SetAttribute("opisBledu", "Jeżeli projekt jest realizowany na terenie całego powiatu nie może być jednocześnie realizowany na szczeblu gminy.");
                                error.SetAttribute("nazwaObjektu", "$10");
                                error.SetAttribute("pozycja", string.Empty);
                                error.SetAttribute("id", string.Empty);
                                error.SetAttribute("inDiv", ZAKLADKA_INFORMACJEOPROJEKCE);
                                error.SetAttribute("opisPola", "1.9 Obszar realizacji projektu");
                            }
                        }
                    }
                }
            }
            #endregion

        }
    }

    /// <summary>
    /// Metoda sprawdza czy zaw. duplikaty w tabeli wskaźników (3.1.1) dla celu głównego
    /// </summary>
    /// <param name="xmlDoc"></param>
    /// <param name="nodesLists"></param>
    /// <returns></returns>
    bool CzyWystepujaDuplikatyWskaznikowCeluGlownego(XmlDocClass xmlDoc, XmlNodeList nodesLists)
    {
        // Escapes the main-goal indicator values in a copy, then, for each node in the given list,
        // counts copy nodes with the same escaped value; more than one means a duplicate. Two
        // indicators "A'B" both become "A&#39;B", the query finds 2 and the method returns true.
        // Empty values are compared like any other.
        XmlDocument myClone = xmlDoc.Clone();
        XmlNodeList nodesLists2 = myClone.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektu[@czyCelGlowny='T']/SzczegolyCelu/Wskaznik");

        foreach (XmlNode node in nodesLists2)
        {
            string msg = node.Attributes["val"].Value;
            if (msg != null)
            {
                node.Attributes["val"].Value = RemoveRestrictedCharacters(msg);
            }
        }
        foreach (XmlNode node in nodesLists)
        {
            var val = RemoveRestrictedCharacters(node.Attributes["val"].Value);
            if (myClone.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektu[@czyCelGlowny='T']/SzczegolyCelu/Wskaznik[@val='" + val + "']").Count > 1)
            {
                return true;
            }
        }
        return false;
    }

    // metoda sprawdza czy ma w tabeli zadań duplikaty celów szczegółowych (3.3)
    bool CzyWystepujeDuplikatyCeleWZadaniu(XmlDocClass xmlDoc)
    {
        // Compares goals only within the same task: for each selected goal, siblings with equal
        // escaped values are counted. Template, PonadNarodowe and ZarzadzanieProjektem tasks are
        // left out.
        XmlDocument myClone = xmlDoc.Clone();
        XmlNodeList nodesLists2 = myClone.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj!='Template' and @rodzaj!='PonadNarodowe' and @rodzaj!='ZarzadzanieProjektem']/CeleSzczegolowe/CelSzczegolowy");
        foreach (XmlNode node in nodesLists2)
        {
            string msg = node.Attributes["val"].Value;
            if (msg != null)
            {
                node.Attributes["val"].Value = RemoveRestrictedCharacters(msg);
            }
        }
        foreach (XmlNode node in nodesLists2)
        {
            if (node.ParentNode.SelectNodes("CelSzczegolowy[@val='" + node.Attributes["val"].Value + "']").Count > 1)
            {
                return true;
            }
        }
        return false;
    }


    // metoda sprawdza czy naliczono duplikaty w tabeli ryzyka (3.4)

    bool CzyWystepujaDuplikatyCeluWRyzyku(XmlDocClass xmlDoc, XmlNodeList nodesLists)
    {
        // Duplicate test over the non-template risk goals, with values escaped in a copy as in the
        // main-goal check.
        XmlDocument myClone = xmlDoc.Clone();
        XmlNodeList nodesLists2 = myClone.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy[@rodzaj!='Template']");
        foreach (XmlNode node in nodesLists2)
        {
            string msg = node.Attributes["val"].Value;
            if (msg != null)
            {
                node.Attributes["val"].Value = RemoveRestrictedCharacters(msg);
            }
        }
        foreach (XmlNode node in nodesLists)
        {
            var val = RemoveRestrictedCharacters(node.Attributes["val"].Value);
            if (myClone.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy[@rodzaj!='Template' and @val='" + val + "']").Count > 1)
            {
                return true;
            }
        }
        return false;
    }



    // metoda sprawdza czy naliczono duplikaty w tabeli oddziaływania (3.5)
    bool CzyWystepujaDuplikatyOczekiwanegoEfektuWOddzialywaniu(XmlDocClass xmlDoc, XmlNodeList nodesLists)
    {
        // Duplicate test over the expected effects of non-template rows, done the same way.
        XmlDocument myClone = xmlDoc.Clone();
        XmlNodeList nodesLists2 = myClone.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/OddzialywaniaProjektu/OddzialywanieProjektu[@rodzaj!='Template']/OczekiwanyEfekt");
        foreach (XmlNode node in nodesLists2)
        {
            string msg = node.Attributes["val"].Value;
            if (msg != null)
            {
                node.Attributes["val"].Value = RemoveRestrictedCharacters(msg);
            }
        }
        foreach (XmlNode node in nodesLists)
        {
            var val = RemoveRestrictedCharacters(node.Attributes["val"].Value);
            if (myClone.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/OddzialywaniaProjektu/OddzialywanieProjektu[@rodzaj!='Template']/OczekiwanyEfekt[@val='" + val + "']").Count > 1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Zaznacza na czerwono pole, w którym znaleziono błąd, poszukuje wystąpień vieldów o zadanym id, zaznaczając liść i wszystkich przodków.
    /// </summary>
    /// <param name="xmlDoc"></param>
    /// <param name="idval"></param>
    private void ExpandRelatedNodes(XmlDocClass xmlDoc, string idval)
    {
        // Sets v="1" and viewMode="Y" on the element with that id and on every ancestor that has
        // these attributes; v is the same attribute rozwinZadania sets to 1 and ZwinZadania sets
        // to 0.
        String query = String.Format("//*[@id='{0}']/ancestor-or-self::*[@v]/@v", idval);
        XmlNodeList SiblingNodes = xmlDoc.SelectNodes(query);

        foreach (XmlNode item in SiblingNodes)
        {
            item.Value = "1";
        }
        {
            query = String.Format("//*[@id='{0}']/ancestor-or-self::*[@viewMode]/@viewMode", idval);
            SiblingNodes = xmlDoc.SelectNodes(query);

            foreach (XmlNode item in SiblingNodes)
            {
                item.Value = "Y";
            }
        }
    }

    /// <summary>
    /// Metoda rozwijająca zadania w celu żeby sprawdzić poprawnośc danych 
    /// </summary>
    /// <param name="xmlDoc">xmlDoc</param>
    private void rozwinZadania(XmlDocClass xmlDoc)
    {
        // Sets v="1" on every detailed-budget category that has a non-empty guid.
        XmlNodeList zadania = xmlDoc.Wniosek.SelectNodes("SzczegolowyBudzetProjektu/Kategoria[(@guid) and string-length(@guid)>0]");

        foreach (XmlNode item in zadania)
        {
            XmlElement z = (XmlElement)item;
            z.SetAttribute("v", "1");
        }
    }



    /// <summary>
    /// Sprawdza zgodność złożonego wniosku z zasadami walidacji,
    /// jeżeli dokument jest czysty (nie zawiera błędów) ustawia atrybut val="T"
    ///
    /// w przeciwynm przypadku ustawia atrybut val="F"
    /// </summary>
    /// <param name="xmlDoc">xmlDoc</param>
    public void CheckValidationRules(XmlDocClass xmlDoc)
    {

        // Counts errors found by the wal rules and gives each one its number as id; the other
        // error sources leave id empty.
        int blad = 0;

        rozwinZadania(xmlDoc); // rozwinięcie zadań przed przeliczeniami!

        // wyczyszczenie ListaBlędów jeżeli ona zawiera jakieś dane
        XmlElement errors = null;
        // ListaBledow is emptied (RemoveAll also drops its attributes) or created, so each run
        // starts from nothing. Place errors are added first, then SnTValidation errors, then wal
        // errors, and the first child becomes the error shown to the user.
        if (xmlDoc.DocumentElement.SelectNodes("ListaBledow").Count > 0)
        {
            errors = (XmlElement)xmlDoc.DocumentElement.SelectNodes("ListaBledow")[0];
            errors.RemoveAll();
        }
        // nie ma lisity błędów - tworzymy ją
        else
        {
            errors = xmlDoc.CreateElement("ListaBledow");
            xmlDoc.DocumentElement.AppendChild(errors);
        }

        //Weryfikacja powierzchni projektu 
        AreaValidation(xmlDoc);

        //Wywolanie metod obslugujych logike walidacji
        MyValidation(xmlDoc);
        //Sprawdzamy i uaktualnaimy liste bledow

        XmlDocument mNewWals = (XmlDocument)GWASession.CurrentEngine.Walidacje.Clone();

        // wal rules compare values under every parent node. part1 and part2 are ';'-separated
        // XPaths relative to the parent, and war names the check. Each rule must have all the
        // attributes read here, or .Value on a missing one throws.
        XmlNodeList mNewWal = mNewWals.DocumentElement.SelectNodes("wal");
        foreach (XmlNode item in mNewWal)
        {
            string part1 = item.Attributes["part1"].Value;
            string part2 = item.Attributes["part2"].Value;
            string parents = item.Attributes["parent"].Value;
            string val = item.Attributes["val"].Value;
            item.Attributes["id"].Value.ToString();
            string alertBledu = item.Attributes["alertBledu"].Value;
            item.Attributes["alertPoprawnosci"].Value.ToString();
            string inDiv = item.Attributes["inDiv"].Value;
            string opisPola = item.Attributes["opisPola"].Value;
            item.Attributes["field"].Value.ToString();
            string[] Xpart1 = part1.Split(';');
            string[] Xpart2 = part2.Split(';');

            double wartPowiel = 0.0;
            double wartWal = 0.0;
            double pomDouble = 0;
            int pomInt = 0;
            string txtRuleValue = string.Empty;
            string packageId = String.Empty;

            if (!string.IsNullOrEmpty(val))
            {
                if (!Double.TryParse(val.Replace(".", ","), out pomDouble))
                {
                    pomDouble = 0.0;
                }

                if (!Int32.TryParse(val.Replace(".", ","), out pomInt))
                {
                    pomInt = 0;
                }
            }

            // Parents with break set to anything but "0" are skipped; the same filter applies to
            // each part's nodes.
            XmlNodeList parentsNodesLists = xmlDoc.DocumentElement.SelectNodes(parents + "[not(@break) or @break='0']");
            foreach (XmlNode node in parentsNodesLists)
            {
                wartPowiel = 0.0;
                wartWal = 0.0;
                packageId = String.Empty;
                // The Pozycja value, when present, becomes the error's pozycja.
                if (node.SelectNodes("Pozycja").Count > 0)
                    packageId = ((XmlElement)node.SelectSingleNode("Pozycja")).GetAttribute("val");

                int index = 0;
                // For each part1 path: several matches are summed as numbers, a single match is
                // taken as text. txtRuleValue ends as the text the date and NIP checks test; a
                // path with no match sets it to empty, and index counts empty paths too.
                foreach (String item1 in Xpart1)
                {
                    if (!string.IsNullOrEmpty(item1))
                    {
                        XmlNodeList nodeTempL = node.SelectNodes(item1 + "[not(@break) or @break='0']");  // 0=ignored
                        string itemRuleValue = String.Empty;

                        if (nodeTempL.Count > 1)
                        {
                            List<object> otherList = new List<object>();

                            foreach (XmlNode item2 in nodeTempL)
                            {
                                otherList.Add(item2.Attributes["val"].Value);
                            }

                            double sum = 0;
                            foreach (var item2 in otherList)
                            {
                                sum += Convert.ToDouble(item2.ToString().Replace(".", ","));
                            }
                            itemRuleValue = sum.ToString();
                        }
                        else if (nodeTempL.Count == 1)
                        {
                            string strTemp = node.SelectNodes(item1)[0].Attributes["val"].Value;
                            double SingletxtRuleValue = 0;

                            if (Double.TryParse(strTemp.Replace(".", ","), out SingletxtRuleValue))
                            {
                                wartPowiel = SingletxtRuleValue;
                            }

                            txtRuleValue = strTemp;
                            itemRuleValue = strTemp;
                        }

                        if (!string.IsNullOrEmpty(itemRuleValue))
                        {
                            double tempRuleValue = 0;
                            if (Double.TryParse(itemRuleValue.Replace(".", ","), out tempRuleValue))
                            {
                                wartPowiel += tempRuleValue;
                            }

                            if (index == 0)
                            {
                                txtRuleValue = itemRuleValue;
                            }
                        }
                        else
                        {
                            txtRuleValue = itemRuleValue;
                        }
                    }
                    index++;
                }
                foreach (String item1 in Xpart2)
                {
                    if (!string.IsNullOrEmpty(item1))
                    {
                        XmlNodeList nodeTempL = node.SelectNodes(item1 + "[not(@break) or @break='0']");

                        string txtRuleValue2 = string.Empty;

                        if (nodeTempL.Count > 1)
                        {
                            List<object> otherList = new List<object>();

                            foreach (XmlNode item2 in nodeTempL)
                            {
                                otherList.Add(item2.Attributes["val"].Value);
                            }

                            double sum2 = 0;
                            foreach (var item2 in otherList)
                            {
                                sum2 += Convert.ToDouble(item2.ToString().Replace(".", ","));
                            }
                            txtRuleValue2 = sum2.ToString();
                        }
                        else if (nodeTempL.Count == 1)
                        {
                            txtRuleValue2 = node.SelectNodes(item1)[0].Attributes["val"].Value;
                        }

                        if (!string.IsNullOrEmpty(txtRuleValue2))
                            wartWal += Convert.ToDouble(txtRuleValue2.Replace(".", ","));
                    }
                }
                // Only the four listed checks produce errors; any other war value adds nothing.
                switch (item.Attributes["war"].Value)
                {
                    case "formatDaty":
                        DateTime result;
                        // Exact dd.MM.yyyy; a value that fails this, including an empty one, is an
                        // error.
                        if (!DateTime.TryParseExact(txtRuleValue, "dd.MM.yyyy", null, DateTimeStyles.None, out result))
                        {
                            XmlElement error = xmlDoc.CreateElement("Blad");
                            errors.AppendChild(error);
                            error.SetAttribute("opisBledu", alertBledu);
                            error.SetAttribute("nazwaObjektu", parents + "/" + part1);
                            error.SetAttribute("pozycja", packageId);
                            error.SetAttribute("id", blad.ToString());
                            error.SetAttribute("inDiv", inDiv);
                            error.SetAttribute("opisPola", opisPola);
                            blad++;
                        }
                        break;
                    case "nip":
                        // NIP is checked only when PolskiNip is "T"; dashes are removed before
                        // Weryfikacja.NIP tests the value.
                        if ((((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/Beneficjent/PolskiNip")).GetAttribute("val") == "T") && (!Weryfikacja.NIP(txtRuleValue.Replace("-", ""))))
                        {
                            XmlElement error = xmlDoc.CreateElement("Blad");
                            errors.AppendChild(error);
                            error.SetAttribute("opisBledu", alertBledu);
                            error.SetAttribute("nazwaObjektu", parents + "/" + part1);
                            error.SetAttribute("pozycja", packageId);
                            error.SetAttribute("id", blad.ToString());
                            error.SetAttribute("inDiv", inDiv);
                            error.SetAttribute("opisPola", opisPola);
                            blad++;
                        }
                        break;
                    case "IloscZnakowCzesc3":
                        // The engine's text-length checks do not depend on the current node, so a
                        // failure is reported once for each parent node.
                        bool valid = GWASession.CurrentEngine.Methods.IloscZnakowCzesc3Check();
                        if (!valid)
                        {
                            XmlElement error = xmlDoc.CreateElement("Blad");
                            errors.AppendChild(error);
                            error.SetAttribute("opisBledu", alertBledu);
                            error.SetAttribute("nazwaObjektu", parents);
                            error.SetAttribute("pozycja", packageId);
                            error.SetAttribute("id", blad.ToString());
                            error.SetAttribute("inDiv", inDiv);
                            error.SetAttribute("opisPola", opisPola);
                            blad++;
                        }
                        break;

                    case "IloscZnakowCzesc3Table34":
                        bool check = GWASession.CurrentEngine.Methods.IloscZnakowCzesc3CheckTable34();
                        if (!check)
                        {
                            XmlElement error = xmlDoc.CreateElement("Blad");
                            errors.AppendChild(error);
                            error.SetAttribute("opisBledu", alertBledu);
                            error.SetAttribute("nazwaObjektu", parents);
                            error.SetAttribute("pozycja", packageId);
                            error.SetAttribute("id", blad.ToString());
                            error.SetAttribute("inDiv", inDiv);
                            error.SetAttribute("opisPola", opisPola);
                            blad++;
                        }
                        break;

                }
            }
        }


        // The first error drives the hidden fields: hfBladObjekt names the object, hfBlad holds
        // "Pole:" + field description + "<br/>" + message, and hfInDiv holds the tab.
        if (errors.ChildNodes != null && errors.ChildNodes.Count > 0)
        {
            hfBladObjekt.Value = ((XmlElement)errors.ChildNodes[0]).GetAttribute("nazwaObjektu");
            hfBlad.Value = "Pole:" + ((XmlElement)errors.ChildNodes[0]).GetAttribute("opisPola") + "<br/>" + ((XmlElement)errors.ChildNodes[0]).GetAttribute("opisBledu");
            hfInDiv.Value = (((XmlElement)errors.ChildNodes[0]).GetAttribute("inDiv"));

            // Only the Sprawdz path moves the user to the first error's tab; other callers clear
            // the markers and keep just the list.
            if (cmdShowValidationError)
            {
                hfActiveDiv.Value = (((XmlElement)errors.ChildNodes[0]).GetAttribute("inDiv"));
            }
            else
            {
                hfBladObjekt.Value = string.Empty;
                hfBlad.Value = string.Empty;
            }

            ClearValidationErrorList();
            // The list is the field description of every error, each followed by "<br/>".
            StringBuilder sb = new StringBuilder();
            foreach (XmlNode item in errors.ChildNodes)
            {
                XmlElement itm = (XmlElement)item;

                sb.Append(itm.GetAttribute("opisPola") + "<br/>");

            }

            SetValidationErrorList(sb.ToString());

            ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/Czysty")).SetAttribute("val", "0");
            xmlDoc.UpdateCheckSum();
        }
        else
        {
            // "OK" is shown only when the user pressed Sprawdz; otherwise the marker stays empty.
            if (SprawdzWcisniety)
            {
                hfBladObjekt.Value = "OK";
            }
            else
            {
                hfBladObjekt.Value = string.Empty;
            }
            hfBlad.Value = string.Empty;
            SetValidationErrorList("OK");

            ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/Czysty")).SetAttribute("val", "1");
            hfSumaKontrolna.Value = xmlDoc.UpdateCheckSum();
        }
    }
    #endregion

    #region Obsługa przycisków na stronie
    /// <summary>
    /// Przycisk do pobierania podglądu rejestru do formatu PDF.
    /// </summary>
    public void RegisterDownloadUrl(string src)
    {
        // Makes Page_PreRender show the download link on the title tab. For a rejected request, a
        // new name with the same extension as the last one sent is replaced by that earlier name,
        // and lastsentfilename is updated to the result.
        ShowDownloadLink = true;
        downloadUrl = src;
        if (InvalidRequest)
        {
            string extnew = System.IO.Path.GetExtension(src);
            string extold = System.IO.Path.GetExtension(GWASession.lastsentfilename);
            if (extnew == extold)
                src = GWASession.lastsentfilename;


            GWASession.lastsentfilename = src;

        }

    }
    /// <summary>
    /// ShowDownloadLink and downloadUrl carry the link from a button handler to Page_PreRender;
    /// SprawdzWcisniety is set only by onSprawdz; workXmlDoc must be assigned before XmlDocGetInt
    /// or XmlDocSetInt is used.
    /// </summary>
    private bool ShowDownloadLink = false;
    private String downloadUrl;
    private bool SprawdzWcisniety = false;
    public XmlDocClass workXmlDoc;

    protected void btnWygeneruj_Click(object sender, EventArgs e)
    {

        // Clearing both KSI flags makes the output cover the whole application.
        xmlDoc.addKSI = false;
        xmlDoc.onlyKSI = false;
        onZapiszPDF();
    }

    public void onZapiszPDF()
    {
        // The PDF is requested only when BeforeValidation returns Valid; it is built in
        // Page_PreRender, and in Managed mode a link to the file name with the PDF extension is
        // registered here.
        GWA.Engine.EngineMethodsBaseClass.BeforeValidationReturnCodes code = GWASession.CurrentEngine.Methods.BeforeValidation();

        if (code == EngineMethodsBaseClass.BeforeValidationReturnCodes.Valid)
        {
            //ustawienie flag dla wygenerowania PDF
            cmdRenderPDF = true;
            if (DownloadMode == DownloadModes.Managed)
            {
                RegisterDownloadUrl(GWAApp.GetFileName() + GWAUrlHandler.PdfExt);
            }
        }

        //walidacja jest zawsze robiona:
        cmdValidate = true;
        //czyszczenie wskazań na potencjalnie zle pola przy wywolaniu walidacji
        cmdShowValidationError = false;
        //zmienna sterujaca obliczeniami
        cmdCalculate = true;
        //czyszczenie komunikatów błędów
        hfBladObjekt.Value = string.Empty;
        //czyszczenie komunikatów błędów
        hfBlad.Value = string.Empty;
        //wyłączenie wczytywania
        uploadPanel.Visible = false;
        csvImportPanel.Visible = false;
    }

    protected void btnZapiszXml_Click(object sender, EventArgs e)
    {
        // Clearing the KSI flags here means onZapiszXML picks the zipped XML extension.
        xmlDoc.addKSI = false;
        xmlDoc.onlyKSI = false;
        onZapiszXML();
    }


    public void onZapiszXML()
    {
        GWA.Engine.EngineMethodsBaseClass.BeforeValidationReturnCodes code = GWASession.CurrentEngine.Methods.BeforeValidation();

        if (code == EngineMethodsBaseClass.BeforeValidationReturnCodes.Valid)
        {
            cmdRenderXML = true;

            // The file name extension follows onlyKSI: the KSI extension when set, the zipped XML
            // one otherwise.
            string downloadName = GWAApp.GetFileName() + (xmlDoc.onlyKSI ? GWAUrlHandler.KSIExt : GWAUrlHandler.ZippedXmlExt);
            RegisterDownloadUrl(downloadName);

        }

        //walidacja jest zawsze robiona:
        cmdValidate = true;
        //czyszczenie wskazań na potencjalnie zle pola przy wywolaniu walidacji
        cmdShowValidationError = false;
        //zmienna sterujaca obliczeniami
        cmdCalculate = true;
        //czyszczenie komunikatów błędów
        hfBladObjekt.Value = string.Empty;
        //czyszczenie komunikatów błędów
        hfBlad.Value = string.Empty;
        //wyłączenie wczytywania
        uploadPanel.Visible = false;
        csvImportPanel.Visible = false;
    }

    protected void btnZapiszSignedXml_Click(object sender, EventArgs e)
    {
        xmlDoc.addKSI = false;
        xmlDoc.onlyKSI = false;

        // Same gate and flags as the plain XML save, but the link points to PobierzSignedXML.aspx.
        GWA.Engine.EngineMethodsBaseClass.BeforeValidationReturnCodes code = GWASession.CurrentEngine.Methods.BeforeValidation();

        if (code == EngineMethodsBaseClass.BeforeValidationReturnCodes.Valid)
        {
            cmdRenderXML = true;
            RegisterDownloadUrl("PobierzSignedXML.aspx");

        }

        //walidacja jest zawsze robiona:
        cmdValidate = true;
        //czyszczenie wskazań na potencjalnie zle pola przy wywolaniu walidacji
        cmdShowValidationError = false;
        //zmienna sterujaca obliczeniami
        cmdCalculate = true;
        //czyszczenie komunikatów błędów
        hfBladObjekt.Value = string.Empty;
        //czyszczenie komunikatów błędów
        hfBlad.Value = string.Empty;
        //wyłączenie wczytywania
        uploadPanel.Visible = false;
        csvImportPanel.Visible = false;
    }


    /// <summary>
    /// Przycisk do pobierania wniosku do formatu KSI.
    /// Nie implementowane
    /// </summary>
    protected void btnKSI_Click(object sender, EventArgs e)
    {
        
    }

    protected void btnPodglad_Click(object sender, EventArgs e)
    {
        xmlDoc.addKSI = false;
        xmlDoc.onlyKSI = false;
        // When BeforeValidation returns Valid, a startup script opens Podglad.aspx in a new
        // window; hfBlad is not cleared on this path.
        GWA.Engine.EngineMethodsBaseClass.BeforeValidationReturnCodes code = GWASession.CurrentEngine.Methods.BeforeValidation();

        if (code == EngineMethodsBaseClass.BeforeValidationReturnCodes.Valid)
        {
            //ustawienie flagi dla renderu HTML
            cmdRenderHTML = true;
            //wygenerowanie strony Podglad.aspx
            ScriptManager.RegisterStartupScript(this, this.GetType(), "startup", "window.open('Podglad.aspx');", true);
        }

        //walidacja jest zawsze robiona:
        cmdValidate = true;
        //czyszczenie wskazań na potencjalnie zle pola przy wywolaniu walidacji
        cmdShowValidationError = false;
        //zmienna sterujaca obliczeniami
        cmdCalculate = true;
        //czyszczenie komunikatów błędów
        hfBladObjekt.Value = string.Empty;
        //wyłączenie wczytywania
        uploadPanel.Visible = false;
        csvImportPanel.Visible = false;
    }


    protected void btnCsv_Click(object sender, EventArgs e)
    {
        xmlDoc.addKSI = false;
        xmlDoc.onlyKSI = false;
        GWA.Engine.EngineMethodsBaseClass.BeforeValidationReturnCodes code = GWASession.CurrentEngine.Methods.BeforeValidation();

        if (code == EngineMethodsBaseClass.BeforeValidationReturnCodes.Valid)
        {
            //ustawienie flagi dla renderu CSV
            cmdRenderCSV = true;
            //adres
            string ext = "";
            // double.Parse throws for an unparseable version; from 6.4 on the export is a zip,
            // earlier versions get a plain CSV.
            double optionValue = double.Parse(GWASession.CurrentXmlDoc.WersjaWnioskuVal.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));

            if (optionValue >= 6.4)
            {
                ext = GWAUrlHandler.ZipExt;
            }
            else
            {
                ext = GWAUrlHandler.CsvExt;
            }

            RegisterDownloadUrl(GWAApp.GetFileName() + ext);
        }

        //walidacja jest zawsze robiona:
        cmdValidate = true;
        //czyszczenie wskazań na potencjalnie zle pola przy wywolaniu walidacji
        cmdShowValidationError = false;
        //zmienna sterujaca obliczeniami
        cmdCalculate = true;
        //czyszczenie komunikatów błędów
        hfBladObjekt.Value = string.Empty;
        //czyszczenie komunikatów błędów
        hfBlad.Value = string.Empty;
        //wyłączenie wczytywania
        uploadPanel.Visible = false;
        csvImportPanel.Visible = false;
    }

    protected void btnSprawdz_Click(object sender, EventArgs e)
    {
        // Leaving KSI mode and clearing OnKSIPage means the next visit to the KSI tab clears the
        // error list again.
        xmlDoc.onlyKSI = false;
        xmlDoc.addKSI = false;
        GWASession.OnKSIPage = false;
        onSprawdz();
    }

    /// <summary>
    /// Metoda do wykonania walidacji poprawności wniosku
    /// </summary>
    public void onSprawdz()
    {
        // SprawdzWcisniety makes a clean validation report "OK"; Sprawdz turns on validation with
        // the jump to the first error.
        SprawdzWcisniety = true;
        hfBladObjekt.Value = string.Empty;
        Sprawdz();
    }

    protected void btnOtworz_Click(object sender, EventArgs e)
    {
    }

    private bool VerifyXmlSignature(string xmlContent)
    {
        // No external resolver is used, and whitespace is preserved because the signature digest
        // covers the exact text.
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.XmlResolver = null;
        xmlDocument.PreserveWhitespace = true;
        xmlDocument.LoadXml(xmlContent);

        SignedXml epuap2Signature = new SignedXml(xmlDocument);

        // A document without a Signature element passes; when there are several, only the first is
        // checked, with the key from its KeyInfo.
        XmlNodeList nodeList = xmlDocument.GetElementsByTagName("Signature");
        if (nodeList.Count > 0)
        {
            epuap2Signature.LoadXml((XmlElement)nodeList[0]);
            return epuap2Signature.CheckSignature();
        }

        return true;
    }

    protected void btnWyslij_Click(object sender, EventArgs e)
    {


        // Loads an uploaded application. The file is saved to a temporary path, tried first as a
        // zip and then as plain XML, verified, stripped of signatures, upgraded if its version
        // needs it, and becomes the request's document. Every return inside the try still runs the
        // finally that deletes the temporary file.
        string fileName = fuPlikXml.FileName;
        String tmp = null;
        bool isOldFormat = false;

        // sprawdzenie wielkości pliku wniosku
        if (fuPlikXml.FileBytes.Length > maxfilesize)
        {
            // Files over the limit are refused with a message suggesting a zip; the document is
            // not changed.
            Log.AddMessage(new ErrorMessage(string.Format("Plik jest zbyt duży ({0} kB), upewnij się czy jest to prawidłowy plik wniosku.</BR>\r\n" +
                                                   "Dopuszczalna wielkość pliku wynosi: {1} kB </BR>\r\n" +
                                                   "Aby wczytać ten wniosek prześlij go w postaci spakowanej (.zip)."
                                                 , fuPlikXml.FileBytes.Length / 1024, (maxfilesize / 1024))));
            return;
        }

        if (fuPlikXml.FileBytes.Length > 0)
        {
            tmp = GWAApp.GetTempFileName();
            fuPlikXml.SaveAs(tmp);
            try
            {
                // obsługa plikow zip zarówne starych jak i nowych z podpisem edaps
                XmlDocClass xmlDocOut = null;
                bool isXmlFile = false;
                bool isZipFile = false;
                using (ZipInputStream s = new ZipInputStream(File.OpenRead(tmp)))
                {
                    try
                    {
                        ZipEntry theEntry;
                        // The first entry whose name ends with the XML extension is used; its
                        // signature must verify, and its ePUAP and remaining Signature elements
                        // are removed before the name loses its extension. A file that is not a
                        // zip raises ZipException and is read as plain text below.
                        while ((theEntry = s.GetNextEntry()) != null)
                        {
                            string localName = Path.GetFileName(theEntry.Name);
                            if (localName.ToLower().EndsWith(GWAUrlHandler.XmlExt))
                            {
                                using (StreamReader reader = new StreamReader(s))
                                {
                                    string content = reader.ReadToEnd();
                                    try
                                    {
                                        bool verificationResult = VerifyXmlSignature(content);
                                        if (verificationResult == false)
                                        {
                                            Log.AddMessage(new ErrorMessage("Nie można wczytać wniosku. Niepoprawny rezultat walidacji podpisu cyfrowego."));
                                            return;
                                        }

                                        xmlDocOut = new XmlDocClass(content);
                                        RemoveEpuapSignature(xmlDocOut);
                                        XmlNodeList nodeList = xmlDocOut.GetElementsByTagName("Signature");
                                        if (nodeList.Count > 0)
                                            nodeList[0].ParentNode.RemoveChild(nodeList[0]);

                                        isXmlFile = true;
                                        fileName = Path.GetFileNameWithoutExtension(fileName);
                                        break;
                                    }
                                    catch (Exception)
                                    {

                                    }
                                }
                            }
                        }
                    }
                    catch (ICSharpCode.SharpZipLib.Zip.ZipException)
                    {
                        isZipFile = false;
                    }

                    s.Close();
                }

                if (!isXmlFile)
                {
                    if (isZipFile)
                    {
                        // file is not zip file
                        throw new System.ArgumentException("Nie znaleziono prawidłowego pliku XML w archiwum ZIP.");
                    }
                }

                // Not found in a zip: the whole file is read as text. A PDF is refused with an
                // explanation; the InvalidDataException is caught below, which adds a second
                // message and starts a blank document.
                if (!isXmlFile)
                {
                    // file is not xml document

                    string copy = File.ReadAllText(tmp);
                    if (copy.StartsWith("%PDF"))
                    {
                        Log.AddMessage(new ErrorMessage(@"Podany plik jest plikiem PDF - ten plik jest wydrukiem i nie można go edytować.
                            Wskaż prawidłowy plik do edycji (.xml.zip lub .xml lub .zip_pokl)"));

                        throw new InvalidDataException("Podany plik jest plikiem PDF");
                    }
                  
                    // Plain XML gets the same signature check and signature removal as a zip
                    // entry.
                    bool verificationResult = VerifyXmlSignature(copy);
                    if (verificationResult == false)
                    {
                        Log.AddMessage(new ErrorMessage("Nie można wczytać wniosku. Niepoprawny rezultat walidacji podpisu cyfrowego."));
                        return;
                    }
                  
                  

                    xmlDocOut = new XmlDocClass(copy);
                    RemoveEpuapSignature(xmlDocOut);

                    XmlNodeList nodeList = xmlDocOut.GetElementsByTagName("Signature");
                    if (nodeList.Count > 0)
                        nodeList[0].ParentNode.RemoveChild(nodeList[0]);
                }
                // Only versions with a registered generator can be loaded; others are refused with
                // a message.
                if (GWAApp.Instance.Generators.ContainsKey(xmlDocOut.WersjaWnioskuVal))
                {
                    var engineDef = GWAApp.Instance.Generators[xmlDocOut.WersjaWnioskuVal];

                    // The engine for the file's own version may flag repairs; Page_PreRender later
                    // asks the user through isFixNeeded.
                    engineDef.Methods.EnableFixing(xmlDocOut);


                    string val = engineDef.Methods.ComputeCheckSum(xmlDocOut);
                  

                    double version = 0;
                    // Files below 6.4 always go through the upgrade loop with their own engine;
                    // newer ones do when their engine needs an upgrade or they are not the default
                    // version.
                    if (double.TryParse(xmlDocOut.WersjaWnioskuVal.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), out version)
                        && version < 6.4)
                    {
                        GWASession.CurrentEngine = GWAApp.Instance.Generators[xmlDocOut.WersjaWnioskuVal];
                        if (version < 8.7)
                            isOldFormat = true;
                    }
                    else
                      if (engineDef.PotrzebnyUpgrade != String.Empty || xmlDocOut.WersjaWnioskuVal != GWAApp.Instance.DefaultVersion)
                    {
                        // update aktualnego wniosku
                        GWASession.CurrentEngine = GWAApp.Instance.Generators[xmlDocOut.WersjaWnioskuVal];
                        isOldFormat = true;
                    }

                    // The original version is remembered only when an upgrade happens, and is
                    // passed to LoadXml.
                    string actualVersion = isOldFormat ? xmlDocOut.WersjaWnioskuVal : String.Empty;

                    // sprawdzenie czy należy i ewentualnie uaktualnić wniosek
                    _xmlDoc = xmlDocOut;
                    // Each pass upgrades _xmlDoc one step through UpgradeXml, which uses and then
                    // replaces the session engine. The loop ends once the result parses as 5.3 or
                    // later; below that, it continues while the new version's engine still needs
                    // an upgrade or is not the default.
                    while (isOldFormat)
                    {
                        UpgradeXml(false);
                        xmlDocOut = xmlDoc;

                        version = 0;
                        if (
                            double.TryParse(xmlDocOut.WersjaWnioskuVal.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), out version)
                            && version >= 5.3)
                        {
                            break;
                        }

                        var engineDef2 = GWAApp.Instance.Generators[xmlDocOut.WersjaWnioskuVal];
                        if (engineDef2.PotrzebnyUpgrade != String.Empty || xmlDocOut.WersjaWnioskuVal != GWAApp.Instance.DefaultVersion)
                        {

                            GWASession.CurrentEngine = GWAApp.Instance.Generators[xmlDocOut.WersjaWnioskuVal];
                            isOldFormat = true;
                        }
                        else
                            isOldFormat = false;
                    }


                    // The final engine matches the final version; the name, cleaning and the
                    // engine's LoadXml finish the load, and _xmlDoc becomes what Page_PreRender
                    // saves.
                    GWASession.CurrentEngine = GWAApp.Instance.Generators[xmlDocOut.WersjaWnioskuVal];

                    //zachowanie nazwy pliku i zwrocenie informacji dla usera
                    GWASession.SetFileName(fileName);
                    xmlDocOut.Clean(true, true);
                    GWASession.CurrentEngine.Methods.LoadXml(xmlDocOut, actualVersion);
                    _xmlDoc = xmlDocOut;
                }
                else
                {
                    Log.AddMessage(new ErrorMessage("Nie można wczytać wniosku w wersji: " + xmlDocOut.WersjaWnioskuVal + ". Brak generatora dla tej wersji"));

                    return;
                }
            }
            catch (System.Exception)
            {
                // Any failure in loading, signature handling or upgrading leaves a message and a
                // blank document.
                Log.AddMessage(new ErrorMessage("Wczytanie pliku nie było możliwe"));
                CreateNewSessionXml();
            }
            finally
            {
                if (tmp != null)
                {
                    try
                    {
                        System.IO.File.Delete(tmp);
                    }
                    catch (Exception) { }
                }
            }
        }

        //zwinięcie wszystkich zadań
        ZwinZadania(_xmlDoc.Wniosek.SelectNodes("HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu"));
        // Collapsing runs after every path that does not return, including the failure fallback:
        // schedule stages, detailed-budget tasks except csvType 6, and the listed summary-budget
        // categories get v="0".
        ZwinZadania(_xmlDoc.Wniosek.SelectNodes("SzczegolowyBudzetProjektu/Kategoria[(@guid) and string-length(@guid)>0 and @csvType!=6]"));
        ZwinZadania(_xmlDoc.Wniosek.SelectNodes("BudzetProjektu/KategoriaWydatku/Kategoria[Kategoria/@desc='Zadanie' or Kategoria/@desc='PonadNarodowe' or Kategoria/@desc='ZarzadzanieProjektem' or Kategoria/@desc='KosztyPersonelu']"));
    }

    /// <summary>
    /// Usuwa z wniosku podpisy ePUAP i zapamiętuje je w sesji
    /// </summary>
    /// <param name="xmlDoc"></param>
    protected void RemoveEpuapSignature(XmlDocClass xmlDoc)
    {
        // Collects every ds:Signature, records a readable summary and the raw XML in the session,
        // and removes the signatures from the document. The session values are reset first, so a
        // file without signatures leaves them empty.
        GWASession.SigningNode = null;
        GWASession.SigningMessage = "";
        GWASession.ChecksumWasChanged = false;
        try
        {
            XmlNamespaceManager man = new XmlNamespaceManager(xmlDoc.NameTable);
            man.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");

            XmlNodeList NodeSignature = xmlDoc.Wniosek.SelectNodes("//ds:Signature", man);

            string signatureCode = "";
            string signatureVerification = "";
            if (NodeSignature != null)
            {
                try
                {
                    int i = 1;
                    foreach (System.Xml.XmlNode itemSignature in NodeSignature)
                    {
                        // Issuer, time and signer are read through fixed child positions of the
                        // ds:Object structure; a different layout throws, the inner catch stops
                        // the loop, and the signatures collected so far are still stored.
                        string IssuerCertificateName = itemSignature.SelectSingleNode("//ds:X509IssuerName", man).InnerText;
                        string TimeOfSignature = itemSignature.SelectSingleNode("//ds:Object", man).ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText;
                        string WhoSigned = string.Format("{0} {1}", itemSignature.SelectSingleNode("//ds:Object", man).ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[3].ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText, itemSignature.SelectSingleNode("//ds:Object", man).ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[3].ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[0].ChildNodes[1].InnerText);
                        signatureVerification += string.Format("<br/>Podpis nr.: {0} <br/>Osoba wystawiająca: {1}, Instytucja/instytucje wystawiające: {2}, Data wystawienia podpisu: {3} <br/>", i, WhoSigned, IssuerCertificateName, TimeOfSignature);
                        signatureCode += itemSignature.OuterXml;

                        // Each signature is removed from the parent of Wniosek, so it must be a
                        // direct child of that parent.
                        xmlDoc.Wniosek.ParentNode.RemoveChild(itemSignature);

                        i++;
                    }
                }
                catch { }

                GWASession.SigningNode = signatureCode;
                GWASession.SigningMessage = signatureVerification;

            }
            // The document is cleaned after the signatures are removed; any exception in this
            // method is swallowed so loading goes on.
            xmlDoc.Clean(true);
        }
        catch (Exception)
        {
        }
    }
    /// <summary>
    /// Obsługa wczytywania wniosku w formacie csv..
    /// </summary>
    protected void btnImportuj_Click(object sender, EventArgs e)
    {
        // Imports budget values from a CSV file or from a zip containing one. The content is
        // decoded as Windows-1250 and handed to CsvManager; on success the detailed budget tab is
        // shown.
        string errorMsg = string.Empty;

        // sprawdzenie wielkości pliku
        if (csvFileUpload.FileBytes.Length > maxfilesize)
        {
            errorMsg = "Plik jest zbyt duży ({0} kB), upewnij się czy jest to prawidłowy plik.</BR>Dopuszczalna wielkość pliku wynosi: {1} kB </BR>" +
                "Aby wczytać ten plik prześlij go w postaci spakowanej (.zip).";
            Log.AddMessage(new ErrorMessage(string.Format(errorMsg, csvFileUpload.FileBytes.Length / 1024, (maxfilesize / 1024))));
            return;
        }

        if (csvFileUpload.FileBytes.Length > 0)
        {
            string tmpPath = null;
            {
                try
                {
                    tmpPath = GWAApp.GetTempFileName();
                    csvFileUpload.SaveAs(tmpPath);
                    byte[] bytes = null;
                    if (csvFileUpload.FileName.ToLower().EndsWith(GWAUrlHandler.CsvExt)) // obsługa csv
                    {
                        bytes = File.ReadAllBytes(tmpPath);
                    }

                    else
                        if (csvFileUpload.FileName.ToLower().EndsWith(GWAUrlHandler.ZipExt))
                    {   // obsługa zip
                        // Every entry ending in the CSV extension is read in turn, so with two CSV
                        // entries the second one's bytes are used.
                        using (ZipInputStream s = new ZipInputStream(File.OpenRead(tmpPath)))
                        {

                            ZipEntry theEntry;
                            while ((theEntry = s.GetNextEntry()) != null)
                            {

                                if (theEntry.Name.ToLower().EndsWith(GWAUrlHandler.CsvExt))
                                {
                                    using (MemoryStream entry = new MemoryStream())
                                    {
                                        s.CopyTo(entry);
                                        bytes = entry.ToArray();
                                    }
                                }
                            }
                            s.Close();
                        }
                    }
                    else // zły format pliku
                    {
                        errorMsg = "Niepoprawny format pliku.";
                        Log.AddMessage(new ErrorMessage(string.Format(errorMsg, csvFileUpload.FileBytes.Length / 1024, (maxfilesize / 1024))));
                        return;
                    }
                    // CsvManager.RenderXML receives only the text; the page's document is
                    // registered as GWASession.CurrentXmlDoc just before it.
                    GWASession.CurrentXmlDoc = _xmlDoc;
                    if (bytes != null)
                    {
                        var csvContent = Encoding.GetEncoding("Windows-1250").GetString(bytes);

                        CsvManager mng = new CsvManager();
                        // A false result carries a message in errorMsg, and the import stops
                        // before the tab changes.
                        if (!mng.RenderXML(csvContent, out errorMsg))
                        {
                            Log.AddMessage(new ErrorMessage(errorMsg));
                            return;
                        }
                        csvImportPanel.Visible = false;
                        hfActiveDiv.Value = ZAKLADKA_SZCZEGOLOWY_BUDZET;
                        GWASession.Log.AddMessage(new InfoMessage("Zaimportowano wartości budżetu z pliku csv."));
                    }
                }
                catch (Exception ex)
                {
                    errorMsg = String.Format("Wczytanie pliku nie było możliwe.</br> Treść błędu: {0}</br> Proszę wczytać poprawny plik *.csv lub *.zip.", ex.Message);
                    Log.AddMessage(new ErrorMessage(errorMsg));

                }
                finally
                {
                    if (tmpPath != null)
                    {
                        try
                        {
                            System.IO.File.Delete(tmpPath);
                        }
                        catch (Exception) { }
                    }
                }
            }
        }
        else // pusty plik
        {
            errorMsg = "Plik jest pusty.</br> Proszę wczytać poprawny plik *.csv.";
            Log.AddMessage(new ErrorMessage(string.Format(errorMsg, csvFileUpload.FileBytes.Length / 1024, (maxfilesize / 1024))));
            return;
        }

        //zwinięcie wszystkich zadań
        ZwinZadania(_xmlDoc.Wniosek.SelectNodes("SzczegolowyBudzetProjektu/Kategoria[(@guid) and string-length(@guid)>0 and @csvType!=6]"));
    }

    private void ZwinZadania(XmlNodeList zadania)
    {
        // v="0" is the collapsed state that rozwinZadania and ExpandRelatedNodes undo.
        foreach (XmlNode item in zadania)
        {
            XmlElement z = (XmlElement)item;
            z.SetAttribute("v", "0");
        }
    }

    /// <summary>
    /// Metoda upgradująca xmlDoc do poprawnej postaci lub powoduje błąd wczytywania dokumentu
    /// </summary>
    public void UpgradeXml(bool loadXML)
    {
        // upgrade wersji do poprawnej
        try
        {
            // Moves xmlDoc one version step forward. The update file comes from the document's
            // version and its engine's PotrzebnyUpgrade; with no file the user is told the
            // document stays in its current version.
            var engineDef = GWAApp.Instance.Generators[xmlDoc.WersjaWnioskuVal];
            var updateFile = GWAApp.Instance.GetUpdateFileName(xmlDoc.WersjaWnioskuVal, engineDef.PotrzebnyUpgrade);
            String lastVersion = xmlDoc.WersjaWnioskuVal;

            if (updateFile != String.Empty)
            {
                XsltArgumentList arg = GWASession.CurrentEngine.Methods.GetDefaultArgumentList();
                // The stylesheet is the current session engine's, so callers set that engine to
                // the document's version first, as btnWyslij_Click does.
                XslCompiledTransform xslt = GWASession.CurrentEngine.xslUpgrade;

                StringBuilder sb = new StringBuilder();
                using (StringWriter sr = new GWAApp.StringWriterWithEncoding(sb, Encoding.UTF8))
                {
                    // Transformacja do najnowszej wersji dokumentu XML
                    xslt.Transform(xmlDoc, arg, sr);
                    sr.Close();
                }

                // The result is parsed, kept in GWASession.XmlString and parsed again from there,
                // and the engine of the new version becomes current.
                XmlDocClass tempTresult = new XmlDocClass(sb.ToString());
                GWASession.XmlString = tempTresult.InnerXml;

                XmlDocClass xmlDoc2 = new XmlDocClass(GWASession.XmlString);
                var eng = GWAApp.Instance.Generators[xmlDoc2.WersjaWnioskuVal];
                GWASession.CurrentEngine = eng;
                xmlDoc2.CurrGen = eng;
                xmlDoc2.RefreshNodeList();
                _xmlDoc = xmlDoc2;
                // A structure watcher and dictionaries carried over from the parsed document are
                // removed before use.
                if (_xmlDoc.StructureWatcherRegistered) _xmlDoc.UnregisterWatcher();
                if (_xmlDoc.SlownikiDodane) _xmlDoc.UsunSlowniki();
               

                xmlDoc.RefreshNodeList();
                // LoadXml runs only when loadXML is true; btnWyslij_Click passes false and calls
                // LoadXml itself after the last step.
                if (loadXML) GWASession.CurrentEngine.Methods.LoadXml(xmlDoc, lastVersion);
                _xmlDoc = xmlDoc;
                GWASession.CurrentEngine.Methods.Upgrade_UzupelnijKategorie(xmlDoc);
            }
            else
            {
                Log.AddErrorMessage(String.Format("Nie można uaktualnić wniosku z wersji {0} do obecnie obowiązującej wersji. Wniosek będzie edytowany w wersji {0}.", lastVersion));
            }
        }
        catch (Exception exc)
        {
            // Any failure is logged as critical, the user is told, and a blank document replaces
            // the one being upgraded.
            GWASession.Log.AddMessage(new GWA.Engine.CriticalErrorMessage(exc.ToString()));
            Log.AddMessage("Konwersja pliku nie powiodła się.");
            CreateNewSessionXml();
        }
    }
    /// <summary>
    /// metoda specjalna do obsługi pola ks. poś. rozl. ryczałtem
    /// </summary>
    /// <param name="xmlDoc"></param>
    /// <param name="isChecked"></param>
    private void KosztyPosrednieValueChanged(XmlDocClass xmlDoc, bool isChecked)
    {
        // Checked: every csvType 6 row is removed. Unchecked: the group is rebuilt from position 0
        // and the lump-sum indirect cost of the csvType 5 row is reset to 0.00; that row must
        // exist.
        if (isChecked)
        {
            XmlNodeList nodesKategoriaPodzadanieBudzetSzcz = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='6']");
            foreach (XmlNode item in nodesKategoriaPodzadanieBudzetSzcz)
                item.ParentNode.RemoveChild(item);
        }
        else
        {
            Methods.DodajPodzadanie("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='6']", 0, 6, xmlDoc);
            XmlElement xml = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='5' and Kategoria[@val='Koszty pośrednie rozliczane ryczałtem']]/KosztyPosrednie");
            xml.SetAttribute("val", "0.00");
        }
    }



    /// <summary>
    /// metoda specjalna do obsługi pola ks. poz. rozl. ryczałtem
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void UsunKomponentemPonadnarodowym(XmlDocClass xmlDoc)
    {



        // Resets the PonadNarodowe component across the document: its task description and goals,
        // the detailed-budget rows with the fixed guid used here, the summary-budget row and the
        // schedule stages with that guid. Each single-node lookup must match, or setting the value
        // throws.
        XmlNode xN = null; // do użytku prywatnego

        ///////////////////
        // PODZADANIE NA POZIOMIE ZARZĄDZANIA PROJEKTEM
        xN = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj='PonadNarodowe']/OpisSzczegolowy");
        xN.Attributes["val"].Value = "";

        // The first goal is emptied and every later one removed, leaving one blank goal.
        xN = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj='PonadNarodowe']/CeleSzczegolowe/CelSzczegolowy[position()=1]");
        xN.Attributes["val"].Value = "";

        ///////////////////  Usunięcie celów projektu tworzonch po wybraniu ich z  listy rozwijanej
        XmlNodeList xNL = xmlDoc.DocumentElement.SelectNodes("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj='PonadNarodowe']/CeleSzczegolowe/CelSzczegolowy[position()>1]");
        foreach (XmlNode item in xNL)
            item.ParentNode.RemoveChild(item);

        ///////////////////////////////////
        // PODZADANIE CSV CSV_NODE_GUID '10000000000000000000000000000000'
        xN = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='5' and @guid='10000000000000000000000000000000']/Razem");
        // The csvType 5 row for that guid loses its total and position, and each year's Suma
        // becomes 0.00.
        xN.Attributes["val"].Value = "";

        xN = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='5' and @guid='10000000000000000000000000000000']/Pozycja");
        xN.Attributes["val"].Value = "";

        xNL = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='5' and @guid='10000000000000000000000000000000']/Rok");
        foreach (XmlNode item in xNL)
        {
            item.SelectSingleNode("Suma").Attributes["val"].Value = "0.00";
        }
        /////////////////////

        xN = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='2' and @guid='10000000000000000000000000000000']/Kategoria")[0];
        xN.Attributes["val"].Value = "";


        xN = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='2' and @guid='10000000000000000000000000000000']/CrossFinancing")[0];
        xN.Attributes["val"].Value = "N";

        xN = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='2' and @guid='10000000000000000000000000000000']/PomocPubliczna")[0];
        xN.Attributes["val"].Value = "N";

        xN = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='2' and @guid='10000000000000000000000000000000']/StawkaJednostkowa")[0];
        xN.Attributes["val"].Value = "N";

        xN = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='2' and @guid='10000000000000000000000000000000']/ZadaniaZlecone")[0];
        xN.Attributes["val"].Value = "N";

        xN = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='2' and @guid='10000000000000000000000000000000']/JednostkaMiary")[0];
        xN.Attributes["val"].Value = "";

        xNL = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='2' and @guid='10000000000000000000000000000000'][position()=1]/Rok");
        foreach (XmlNode item in xNL)
        {
            item.SelectSingleNode("Ilosc").Attributes["val"].Value = "0";
            item.SelectSingleNode("CenaJednostkowa").Attributes["val"].Value = "0.00";
            item.SelectSingleNode("Lacznie").Attributes["val"].Value = "0.00";
        }

        xNL = xmlDoc.DocumentElement.SelectNodes("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='2' and @guid='10000000000000000000000000000000'][position()>1]");
        foreach (XmlNode item in xNL)
            item.ParentNode.RemoveChild(item);



        ///////////////////////////////////
        // literalka kategoria budżetu
        xN = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria[./Kategoria/@desc='PonadNarodowe']/Rok");
        xN.Attributes["val"].Value = "0,00";

        xN = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria[./Kategoria/@desc='PonadNarodowe']/Ogolem");
        xN.Attributes["val"].Value = "0,00";

        xN = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria[./Kategoria/@desc='PonadNarodowe']/Pozycja");
        xN.Attributes["val"].Value = "";

        //////////////////////  Usunięcie elementu Harmonogram 2 poprzez ustawienie atrybutów val na wartość puste i usunięcie elementów Etap
        xNL = xmlDoc.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[@guidZadanie='10000000000000000000000000000000']/Etap[position()=1]/Rok");
        foreach (XmlNode item in xNL)
        {
            XmlNodeList xNL2 = item.SelectNodes("Okres");
            foreach (XmlNode item2 in xNL2)
            {
                item2.Attributes["val"].Value = "N";
            }
        }

        xN = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[@guidZadanie='10000000000000000000000000000000']/Etap[position()=2]/Opis");
        xN.Attributes["val"].Value = "";

        xNL = xmlDoc.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[@guidZadanie='10000000000000000000000000000000']/Etap[position()=2]/Rok");
        foreach (XmlNode item in xNL)
        {
            XmlNodeList xNL2 = item.SelectNodes("Okres");
            foreach (XmlNode item2 in xNL2)
            {
                item2.Attributes["val"].Value = "N";
            }
        }

        xNL = xmlDoc.DocumentElement.SelectNodes("Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[@guidZadanie='10000000000000000000000000000000']/Etap[position()>2]");
        foreach (XmlNode item in xNL)
            item.ParentNode.RemoveChild(item);
    }

    /// <summary>
    /// metoda specjalna do obsługi przycisku dodaj zadania
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void DodajZadania(XmlDocClass xmlDoc)
    {
        GWASession.CurrentEngine.Methods.DodajZadania(xmlDoc);
    }


    /// <summary>
    /// metoda specjalna do obsługi przycisku dodaj kategorie w szczegółowym budżecie
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void AddCategoryRow(XmlDocClass xmlDoc)
    {
        // new Guid throws FormatException unless txtAddCol holds a valid guid. txtNumRows is
        // 1-based and becomes 0-based, so "3" gives 2; non-numeric text leaves 0. The fixed guid
        // compared here sends the row to the csvType 6 group, every other guid to csvType 2.
        var actual = new Guid(txtAddCol.Text).ToString("N");
        int pos = 0;
        if (Int32.TryParse(txtNumRows.Text, out pos))
            pos--;

        if (txtAddCol.Text == "30000000000000000000000000000000")//podzadanie koszty personelu (tym objęte pomocą publiczną)
        {
            GWASession.CurrentEngine.Methods.DodajPodzadanie("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='6']", pos, 6, xmlDoc);
        }
        else
        {
            GWASession.CurrentEngine.Methods.DodajPodzadanie("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='2' and @guid!='']", pos, 2, xmlDoc);
        }
    }

    /// <summary>
    /// metoda specjalna do obsługi przycisku usun kategorię w szczegółowym tabeli wydatków
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void RemoveCategoryRow(XmlDocClass xmlDoc)
    {
        // Same guid check, position conversion and group choice as AddCategoryRow, for removal.
        var actual = new Guid(txtAddCol.Text).ToString("N");

        int pos = 0;
        if (Int32.TryParse(txtNumRows.Text, out pos))
            pos--;

        if (txtAddCol.Text == "30000000000000000000000000000000")//podzadanie koszty personelu (tym objęte pomocą publiczną)
        {
            GWASession.CurrentEngine.Methods.UsunPodzadanie("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='6' and @guid!='']", pos, xmlDoc);
        }
        else
        {
            GWASession.CurrentEngine.Methods.UsunPodzadanie("Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='2' and @guid!='']", pos, xmlDoc);
        }
    }



    /// <summary>
    /// Metoda dodająca wskaznik do celu głównego/zadania (3.1.1)
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void DodajWskaznik(XmlDocClass xmlDoc, string czyCelGlowny)
    {
        // txtAdd is the goal's 1-based position (1 if not numeric) and txtNumRows the indicator's,
        // made 0-based. For example txtAdd "2" with the flag "T" targets
        // CelProjektu[@czyCelGlowny='T'][2].
        int pos = 0;

        if (!Int32.TryParse(txtAdd.Text, out pos))
            pos = 1;

        int pos2 = 0;
        if (Int32.TryParse(txtNumRows.Text, out pos2))
            pos2--;

        GWASession.CurrentEngine.Methods.DodajWskaznik("Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektu[@czyCelGlowny='" + czyCelGlowny + "'][" + pos + "]", pos2, xmlDoc);
    }



    /// <summary>
    /// Metoda usuwa wskaźnik z celu gównego/zadania (3.1.1)
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void UsunWskaznik(XmlDocClass xmlDoc, string czyCelGlowny)
    {
        // Same goal and indicator positions as DodajWskaznik, for removal.
        int pos = 0;
        if (!Int32.TryParse(txtAdd.Text, out pos))
            pos = 1;

        int pos2 = 0;
        if (Int32.TryParse(txtNumRows.Text, out pos2))
            pos2--;

        GWASession.CurrentEngine.Methods.UsunWskaznik("Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektu[@czyCelGlowny='" + czyCelGlowny + "'][" + pos + "]", pos2, xmlDoc);
    }
    /// <summary>
    /// Metoda dodaje cel do zadania (3.1.1)
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void DodajCel(XmlDocClass xmlDoc)
    {
        // txtNumRows is the 1-based goal position (1 if not numeric), used both in the XPath and
        // as the engine's pos: "3" gives CelProjektu[@czyCelGlowny='N'][3] and pos 3.
        int pos = 0;
        if (!Int32.TryParse(txtNumRows.Text, out pos))
            pos = 1;
        GWASession.CurrentEngine.Methods.DodajCel("Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektu[@czyCelGlowny='N'][" + pos + "]", pos, xmlDoc);
    }

    /// <summary>
    /// Metoda usuwa cel w zadaniu (3.1.1)
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void UsunCel(XmlDocClass xmlDoc)
    {
        int pos = 0;
        if (!Int32.TryParse(txtNumRows.Text, out pos))
            pos = 1;

        GWASession.CurrentEngine.Methods.UsunCel("Wniosek/KlasyfikacjaProjektu/CeleProjektu/CelProjektu[@czyCelGlowny='N'][" + pos + "]", pos, xmlDoc);
    }

    /// <summary>
    /// Metoda zmienia wyświetlanie w zadaniach (3.3)
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void ZminienWyswietlanie(XmlDocClass xmlDoc)
    {
        // "All" applies the display mode in txtNumRows to every non-template task; otherwise
        // txtAdd picks one task by 1-based position.
        if (txtAdd.Text == "All")
        {
            GWASession.CurrentEngine.Methods.ZminienWyswietlanie("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj!='Template']/CeleSzczegolowe", txtNumRows.Text, xmlDoc);
            return;
        }
        int pos;
        if (!Int32.TryParse(txtAdd.Text, out pos))
            pos = 1;

        GWASession.CurrentEngine.Methods.ZminienWyswietlanie("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj!='Template'][" + pos + "]/CeleSzczegolowe", txtNumRows.Text, xmlDoc);
    }

    /// <summary>
    /// Metoda usuwa Cel szczegóły w zadaniu (3.3)
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void UsunCeleZadania(XmlDocClass xmlDoc)
    {
        // txtAdd picks the task and txtNumRows the goal in it, both 1-based with 1 as default; the
        // goal position is also passed on as pos.
        int pos;
        if (!Int32.TryParse(txtNumRows.Text, out pos))
            pos = 1;
        int pos2;
        if (!Int32.TryParse(txtAdd.Text, out pos2))
            pos2 = 1;

        GWASession.CurrentEngine.Methods.UsunCeleZadania("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj!='Template'][" + pos2 + "]/CeleSzczegolowe/CelSzczegolowy[" + pos + "]", pos, xmlDoc);
    }

    /// <summary>
    /// Metoda dodaje Cel szczegóły w zadaniu (3.3)
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void DodajCeleZadania(XmlDocClass xmlDoc)
    {
        int pos;
        if (!Int32.TryParse(txtNumRows.Text, out pos))
            pos = 1;
        int pos2;
        if (!Int32.TryParse(txtAdd.Text, out pos2))
            pos2 = 1;

        GWASession.CurrentEngine.Methods.DodajCeleZadania("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj!='Template'][" + pos2 + "]/CeleSzczegolowe/CelSzczegolowy[" + pos + "]", pos, xmlDoc);
    }

    /// <summary>
    /// Metoda usuwa zadanie w charakterystyce projektu (3.3)
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void UsunZadanieCharakterystyka(XmlDocClass xmlDoc)
    {
        // Task position from txtNumRows, 1-based, default 1, used in the XPath and as pos.
        int pos;
        if (!Int32.TryParse(txtNumRows.Text, out pos))
            pos = 1;

        GWASession.CurrentEngine.Methods.UsunZadanieCharakterystyka("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj!='Template'][" + pos + "]", pos, xmlDoc);
    }

    /// <summary>
    /// Metoda dodaje zadanie w charakterystyce projektu (3.3)
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void DodajZadanieCharakterystyka(XmlDocClass xmlDoc)
    {
        int pos;
        if (!Int32.TryParse(txtNumRows.Text, out pos))
            pos = 1;

        GWASession.CurrentEngine.Methods.DodajZadanieCharakterystyka("Wniosek/KlasyfikacjaProjektu/Zadania/Zadanie[@rodzaj!='Template'][" + pos + "]", pos, xmlDoc);
    }

    /// <summary>
    /// Metoda dodaje cel w Ryzyku (3.4)
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void DodajCelRyzyka(XmlDocClass xmlDoc)
    {
        // Position among Normal risk goals, 1-based, default 1.
        int pos;
        if (!Int32.TryParse(txtNumRows.Text, out pos))
            pos = 1;

        GWASession.CurrentEngine.Methods.DodajCelRyzyka("Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy[@rodzaj='Normal'][" + pos + "]", pos, xmlDoc);
    }

    /// <summary>
    /// Metoda usuwa cel w Ryzyku (3.4)
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void UsunCelRyzyka(XmlDocClass xmlDoc)
    {
        // Removal goes through the engine's UsunZadanieCharakterystyka with the risk-goal path.
        int pos;
        if (!Int32.TryParse(txtNumRows.Text, out pos))
            pos = 1;

            GWASession.CurrentEngine.Methods.UsunZadanieCharakterystyka("Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy[@rodzaj='Normal'][" + pos + "]", pos, xmlDoc);
    }

    /// <summary>
    /// Metoda dodaje ryzyko w tabeli ryzyka (3.4)
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void DodajSytuacjeRyzyka(XmlDocClass xmlDoc)
    {
        // txtAdd picks the risk goal and txtNumRows the situation in it, both 1-based with 1 as
        // default.
        int pos;
        if (!Int32.TryParse(txtNumRows.Text, out pos))
            pos = 1;
        int pos2;
        if (!Int32.TryParse(txtAdd.Text, out pos2))
            pos2 = 1;

        GWASession.CurrentEngine.Methods.DodajSytuacjeRyzyka("Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy[@rodzaj='Normal'][" + pos2 + "]/SytuacjeRyzyka/Sytuacja[" + pos + "]", pos, xmlDoc);
    }

    /// <summary>
    /// Metoda usuwa ryzyko w tabeli ryzyka (3.4)
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void UsunSytuacjeRyzyka(XmlDocClass xmlDoc)
    {
        int pos;
        if (!Int32.TryParse(txtNumRows.Text, out pos))
            pos = 1;
        int pos2;
        if (!Int32.TryParse(txtAdd.Text, out pos2))
            pos2 = 1;

        GWASession.CurrentEngine.Methods.UsunSytuacjeRyzyka("Wniosek/KlasyfikacjaProjektu/Ryzyko/CelSzczegolowy[@rodzaj='Normal'][" + pos2 + "]/SytuacjeRyzyka/Sytuacja[" + pos + "]", pos, xmlDoc);
    }

    /// <summary>
    /// Metoda dodaje cel w tabeli oddziaływania (3.5)
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void DodajCelProjektu(XmlDocClass xmlDoc)
    {
        // Position among Normal rows of the impact table, 1-based, default 1.
        int pos;
        if (!Int32.TryParse(txtNumRows.Text, out pos))
            pos = 1;

        GWASession.CurrentEngine.Methods.DodajCelProjektu("Wniosek/KlasyfikacjaProjektu/OddzialywaniaProjektu/OddzialywanieProjektu[@rodzaj='Normal'][" + pos + "]", pos, xmlDoc);
    }

    /// <summary>
    /// Metoda usuwa cel w tabeli oddziaływania (3.5)
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void UsunCelProjektu(XmlDocClass xmlDoc)
    {
        int pos;
        if (!Int32.TryParse(txtNumRows.Text, out pos))
            pos = 1;

        GWASession.CurrentEngine.Methods.UsunCelProjektu("Wniosek/KlasyfikacjaProjektu/OddzialywaniaProjektu/OddzialywanieProjektu[@rodzaj='Normal'][" + pos + "]", pos, xmlDoc);
    }

    /// <summary>
    /// Metoda zmienia numer i nazwę działania w koszty ogólem (xmlDoc.sectionA2 (w JS), xmlDoc.WyliczanieBudzetu (w JS) )
    /// </summary>
    /// <param name="xmlDoc"></param>
    private void ZmianaNumeruINazwyDzialania(XmlDocClass xmlDoc)
    {
        GWASession.CurrentEngine.Methods.ZmianaNumeruINazwyDzialania(xmlDoc);
    }

    /// <summary>
    /// Delegates the indicator total calculation to the engine.
    /// </summary>
    private void WyliczWartoscWskaznikowOgolem(XmlDocClass xmlDoc)
    {
        GWASession.CurrentEngine.Methods.WyliczWartoscWskaznikowOgolem(xmlDoc);
    }

    /// <summary>
    /// Metoda przelicza wartości wniosku
    /// </summary>
    private void PrzeliczWniosek()
    {
        // Recalculation is done by the engine on the request's document.
        GWASession.CurrentEngine.Methods.PrzeliczWniosek(xmlDoc);
    }

    #region obsługa popup partnerzy
    protected void btnPartnerzyRezygnuj_Click(object sender, EventArgs e)
    {
        try
        {
            // Records the answer as v="T" on CzyPartnerzy and closes the panel; a missing node
            // leaves the panel open with an error label.
            XmlElement vv = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/Beneficjent/CzyPartnerzy");
            vv.SetAttribute("v", "T");
           
            PanelPartnerzyBrakDanych.Visible = false;
        }
        catch (Exception)
        {
            errorLabel.Text = "Zapisanie odpowiedzi nie powiodło się";
        }
    }

    /// <summary>
    /// Cancel only closes the panel; nothing is written.
    /// </summary>
    protected void btnPartnerzyRezygnujAnuluj_Click(object sender, EventArgs e)
    {
        PanelPartnerzyBrakDanych.Visible = false;
    }

    protected void btnPartnerzyNieRezygnuj_Click(object sender, EventArgs e)
    {
        try
        {
            // Records v="N" on CzyPartnerzy, with the same error handling.
            XmlElement vv = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//Wniosek/Beneficjent/CzyPartnerzy");
            vv.SetAttribute("v", "N");

            PanelPartnerzyBrakDanych.Visible = false;
        }
        catch (Exception)
        {
            errorLabel.Text = "Zapisanie odpowiedzi nie powiodło się";
        }
    }
    #endregion

    /// <summary>
    /// Wrapper dla XmlDoc obsługujący konwersję danych XML na int
    /// </summary>
    public int XmlDocGetInt(String node)
    {
        // Reads val from workXmlDoc; empty or non-numeric text gives 0 because a failed TryParse
        // leaves the output 0, and a missing node throws.
        String Val = ((XmlElement)workXmlDoc.DocumentElement.SelectSingleNode(node)).GetAttribute("val");
        int ret;
        int.TryParse(Val, out ret);

        return ret;
    }
    /// <summary>
    /// Wrapper dla workXmlDoc obsługujący konwersję danych XML na int
    /// </summary>
    /// <param name="node"></param>
    /// <param name="value"></param>
    public void XmlDocSetInt(String node, int value)
    {
        ((XmlElement)workXmlDoc.DocumentElement.SelectSingleNode(node)).SetAttribute("val", value.ToString());
    }

    /// <summary>
    /// Writes "0" when the value reads as 0, so "" and "abc" become "0" while "5" is left as it is.
    /// </summary>
    public void replaceEmptyToZero(String node)
    {
        int val = XmlDocGetInt(node);
        if (val == 0)
            XmlDocSetInt(node, val);
    }
    #endregion

    #region Context sensitive help
    /// <summary>
    /// Metoda pobiera odpowiednia pomoc kontekstową w zależności od tego pod którą kontrolką mamy wuwołanie pomocy
    /// </summary>
    /// <param name="strContext">parametr podany z JavaScriptCallBackHelp </param>
    /// <returns></returns>
    protected string LoadContextHelp(string strContext)
    {
        try
        {
            // Looks up Element[@id=context] in the engine's help document and returns "pomoc#"
            // plus its inner XML, or "not found".
            var doc = GWASession.CurrentEngine.PomocKontekstowa;

            var node = doc.DocumentElement.SelectSingleNode("Element[@id='" + strContext + "']");
            // if node was not found then return common part
            var res = "not found";
            if (node != null)
            {
                res = "pomoc#" + node.InnerXml;
            }

            return res;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// ASP.NET calls RaiseCallbackEvent first and then this method, so it returns the text stored
    /// there.
    /// </summary>
    public string GetCallbackResult()
    {
        return strCallBackResult;
    }

    private string strCallBackResult = null;

    public void RaiseCallbackEvent(string strEventArgument)
    {
        try
        {
            // "Help" is cut from the argument, so "Help12" looks up id "12"; any other argument is
            // looked up with an empty id. Errors are written straight into the callback response.
            if (strEventArgument.StartsWith("Help"))
                strCallBackResult = LoadContextHelp(strEventArgument.Remove(0, 4));
            else
                strCallBackResult = LoadContextHelp(string.Empty);
        }
        catch (Exception exc)
        {
            Response.Write(exc.ToString());
        }
    }
    #endregion


    /// <summary>
    /// Numbers rows from 1 in a num attribute, in document order, restarting for each table.
    /// position() in these predicates counts all Kategoria (or stage) siblings, not just the
    /// filtered ones: if children 3 to 5 of SzczegolowyBudzetProjektu are csvType 2, they get num
    /// 1, 2, 3.
    /// </summary>
    public void numPodzadania(GWA.XmlDocClass xmlDoc)
    {
        int lp = 1;

        XmlNodeList cols = xmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='2' and position()>2]");
        foreach (XmlElement col in cols)
        {
            col.SetAttribute("num", (lp).ToString());
            lp++;
        }

        lp = 1;
        cols = xmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Kategoria[@csvType='6' and position()>2]");
        foreach (XmlElement col in cols)
        {
            col.SetAttribute("num", (lp).ToString());
            lp++;
        }

        lp = 1;
        // Summary-budget categories of the three kinds are numbered after the first Kategoria
        // child.
        cols = xmlDoc.DocumentElement.SelectNodes("//Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria[(Kategoria/@desc='Zadanie' or Kategoria/@desc='PonadNarodowe' or Kategoria/@desc='ZarzadzanieProjektem') and position()>1]");
        foreach (XmlElement col in cols)
        {
            col.SetAttribute("num", (lp).ToString());
            lp++;
        }

        lp = 1;
        XmlNodeList colsd = null;

        double version = 0;
        // Schedules from version 6.4 start numbering after the third EtapHarmonogramu, older ones
        // after the second; only the first Etap of each is numbered.
        if (double.TryParse(xmlDoc.WersjaWnioskuVal.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), out version)
            && version >= 6.4)
        {
            colsd = xmlDoc.DocumentElement.SelectNodes("//Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[position()>3]/Etap[position()=1]");
        }
        else
        {
            colsd = xmlDoc.DocumentElement.SelectNodes("//Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[position()>2]/Etap[position()=1]");
        }
        foreach (XmlElement col in colsd)
        {
            col.SetAttribute("num", (lp).ToString());
            lp++;
        }

        lp = 1;
        cols = xmlDoc.DocumentElement.SelectNodes("//Wniosek/SzczegolowyBudzetProjektu/Kategoria[Kategoria/@desc='Zadanie' and position()>2]");
        foreach (XmlElement col in cols)
        {
            col.SetAttribute("num", (lp).ToString());
            lp++;
        }
    }

    public void RenderPDFFile()
    {
        // Renders the PDF from a cleaned copy of _xmlDoc, so it must run before Page_PreRender
        // clears _xmlDoc. Serialized line breaks "&#xD;&#xA;" become the escaped text "&lt;br&gt;"
        // before the copy is parsed again and transformed with xslPDF.
        XmlDocClass myclone = this._xmlDoc.Clone();
        myclone.Clean(false);
        string xml = myclone.OuterXml.Replace("&#xD;&#xA;", "&lt;br&gt;");
        XsltArgumentList arg = GWASession.CurrentEngine.Methods.GetDefaultArgumentList();
        XslCompiledTransform xslt = GWASession.CurrentEngine.xslPDF;
        XmlDocClass xmlDocRes = new XmlDocClass(xml);

        StringBuilder sb = new StringBuilder();
        // Transformacja dokumentu XML
        using (StringWriter sr = new StringWriter(sb))
        {
            xslt.Transform(xmlDocRes, arg, sr);
            sr.Close();
        }
        // wstrzyknięcie wygenerowanego xhtml do generatora raportu pdf

        string result = sb.ToString();

        // The XHTML from the transform goes to PDFRenderer, and the bytes are stored in the
        // session's file repository under the file name with the PDF extension; Page_PreRender
        // lists repository files in the info panel.
        GWA.PDFRenderer generator = new PDFRenderer(result);

        byte[] filedata = generator.RenderPDF();



        string clientDownloadName = GWAApp.GetFileName() + GWAUrlHandler.PdfExt;

        GWA.UsersFile uf = new UsersFile(clientDownloadName, filedata);

        GWASession.FileRepostory.AddFile(uf);
    }

    #region Validation Error List
    /// <summary>
    /// Wypełnia listę błędów
    /// </summary>
    /// <param name="p"></param>
    internal void SetValidationErrorList(string p)
    {
        // The list is kept in the session so RenderValidationErrorList can restore the hidden
        // field on later requests.
        GWASession.ValidationErrorList = p;
        hfErrorList.Value = GWASession.ValidationErrorList;
    }


    /// <summary>
    /// czyści listę błędów
    /// </summary>
    internal void ClearValidationErrorList()
    {
        //Wyzerowanie sumy kontrolnej
        hfSumaKontrolna.Value = string.Empty;
        // Clears the list in the session and in the hidden field; the checksum field is emptied as
        // well.
        GWASession.ValidationErrorList = string.Empty;
        hfErrorList.Value = GWASession.ValidationErrorList;
    }

    /// <summary>
    /// Renderuje liste błędów walidacyjnych
    /// </summary>
    internal void RenderValidationErrorList()
    {
        // Runs on every Page_PreRender, so the client always gets the list currently stored in the
        // session.
        hfErrorList.Value = GWASession.ValidationErrorList;
    }
    #endregion

    protected void NDW_LinkButton_Click(object sender, EventArgs e)
    {
        // Sets GWASession.NDW and swaps the two link buttons; Page_Load restores the same
        // visibility from the flag on later requests.
        GWASession.NDW = true;
        NDW_LinkButton.Visible = false;
        NDWBack_LinkButton.Visible = true;
    }
    protected void NDWBack_LinkButton_Click(object sender, EventArgs e)
    {
        // Clears GWASession.NDW and swaps the buttons back.
        GWASession.NDW = false;
        NDW_LinkButton.Visible = true;
        NDWBack_LinkButton.Visible = false;
    }
}
