using System;
using System.Web;
using System.Web.Security;
using System.Xml;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

public partial class PobierzXML : System.Web.UI.Page
{
    private const bool SaveZipped = true;
    /// <summary>
    /// Wysyłanie bieżącego dokumentu do pobrania.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        GWASession.Assert();
        string FileName = GWAApp.GetFileName();
        GWA.XmlDocClass x = GWA.XmlDocClass.LoadFromSession(false);
        x.Clean(true);
        // Whitespace is dropped and text nodes merged before the checksum, so formatting
        // differences do not change it.
        x.PreserveWhitespace = false;

        x.Normalize();

        //Odczytujemy sumę kontrolną
        string sumaKontrolnaVal = x.SumaKontrolnaVal;

        //Aktualizujemy sume kontrolną
        GWASession.CurrentEngine.Methods.UpdateCheckSum(x);

        //Jeżeli dokument został otwarty już w nowszej wersji algorytmu to wstawiamy stałą kontrolną
        if (GWASession.ChecksumWasChanged)
        {
            // When the session switched checksum algorithms, a fixed marker replaces the computed
            // value so older readers do not compare against it.
            x.DocumentElement.SelectSingleNode("SumaKontrolna").InnerText = "NEW_CHECKSUM_ALGHORITM";
        }

        //Jeżeli książeczka nie ma być dołączona, usuwamy węzeł KSIInfo z wniosku
        if (!x.addKSI || !GWASession.ShowKSI)
        {
            // KSIInfo is kept only when the document asks for it and the session shows it; both
            // must be true.
            XmlNode ksi = x.Wniosek.SelectSingleNode("KSIInfo");
            if (ksi != null)
                x.Wniosek.RemoveChild(ksi);
        }

        XmlDocument doc = x;
        bool onlyKSI = x.onlyKSI;

        //String z którego zaczyna się tworzenie pliku
        string stringStart = "<Dokumenty>";

        if (onlyKSI)
        {

            //Zbieramy tylko dane KSI i zapisujemy do XmlDocument
            doc = x.getPureKSI();

            // A booklet-only download uses the KSI extension and is never zipped; see the check
            // below.
            FileName += GWAUrlHandler.KSIExt;

            //Nagłówek z identyfikatorem systemu lokalnego i datą utworzenia
            stringStart = "<Dokumenty xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"" +
                                   " idSystemuLokalnego=\"" + GWASession.CurrentEngine.KSIIDSystemuLokalnego + "\"" +
                                   " dataUtworzenia=\"" + DateTime.Now.ToString("yyyy'-'MM'-'dd'T'00':'00':'00") + "\">";
        }

        //Pobieramy innerXML z doc i wstawiamy na końcu tag </Dokumenty>
        string SigningNode = "";
        string portableDoc = "";

        if (!String.IsNullOrEmpty(GWASession.SigningNode))
        {
            // After a checksum algorithm change the stored signing node is left out, since it was
            // made over the old checksum.
            if (!GWASession.ChecksumWasChanged)
                SigningNode = GWASession.SigningNode;
            portableDoc = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + stringStart + doc.DocumentElement.InnerXml + SigningNode + "</Dokumenty>";

            //aby spowodowac, ze suma kontrolna jest usuwana w danych, gdyz zostaly podpisane
            x.DocumentElement.SelectSingleNode("SumaKontrolna").InnerText = "NEW_CHECKSUM_ALGHORITM";

        }
        else
        {
            //Normalny plik xml
            portableDoc = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + stringStart + doc.DocumentElement.InnerXml + "</Dokumenty>";
        }

        //inne kodowanie plików między komputerami nie wchodzi w grę
        var arrFile = System.Text.Encoding.UTF8.GetBytes(portableDoc);

        if (!onlyKSI)
        {
            // The entry inside the zip keeps the plain XML extension; only the outer file name
            // gets the zipped extension.
            arrFile = GWAApp.SaveAsZip(arrFile, FileName + GWAUrlHandler.XmlExt);
            FileName += GWAUrlHandler.ZippedXmlExt;
        }

        // The exact bytes sent are stored in the session before the response is written.
        GWASession.SaveRenderedFile(FileName, arrFile);

        Response.Clear();
        Response.AddHeader("Content-Type", "binary/octet-stream");
        Response.AddHeader("Content-Length", arrFile.Length.ToString());
        Response.AddHeader("Content-Disposition", string.Format("attachment; filename={0}; size={1}",
        Server.UrlEncode(FileName), arrFile.Length));
        Response.Flush();
        Response.BinaryWrite(arrFile);
        Response.Flush();
    }
}
