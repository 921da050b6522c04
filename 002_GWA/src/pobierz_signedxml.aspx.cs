using System;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Xml;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

public partial class PobierzSignedXML : System.Web.UI.Page
{
    /// <summary>
    /// SaveZipped is never read; Page_Load always zips the signed file.
    /// </summary>
    private const bool SaveZipped = true;

    protected void Page_Load(object sender, EventArgs e)
    {
        GWASession.Assert();
        string FileName;
        FileName = GWAApp.GetFileName() + GWAUrlHandler.XmlExt;
        CspParameters cspParams = new CspParameters();
        // The named container persists the RSA key, so repeated downloads are signed with the same
        // key pair instead of a fresh one each time.
        cspParams.KeyContainerName = "XML_DSIG_RSA_KEY";
        RSACryptoServiceProvider rsaKey = new RSACryptoServiceProvider(cspParams);

        GWA.XmlDocClass x = GWA.XmlDocClass.LoadFromSession(false);
        // The checksum is recomputed before signing; changing the document after SignXml would
        // invalidate the signature.
        x.Clean(true);
        GWASession.CurrentEngine.Methods.UpdateCheckSum(x);
        // plik do wysłania generujemy jako utf-8
        string PortableDoc = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><Dokumenty>" + x.DocumentElement.InnerXml + "</Dokumenty>";
        XmlDocument XmlWithSignature = new XmlDocument();
        // Whitespace must be kept between signing and serialising, otherwise the canonicalised
        // content no longer matches the digest.
        XmlWithSignature.PreserveWhitespace = true;
        XmlWithSignature.Load(new StringReader(PortableDoc));
        SignXml(XmlWithSignature, rsaKey);

        // InnerXml of the signed root now ends with the Signature element, so rewrapping keeps it
        // inside Dokumenty.
        PortableDoc = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><Dokumenty>" + XmlWithSignature.DocumentElement.InnerXml + "</Dokumenty>";
        Byte[] arrFile = Encoding.UTF8.GetBytes(PortableDoc);
        arrFile = GWAApp.SaveAsZip(arrFile, FileName);
        FileName += GWAUrlHandler.ZippedXmlExt;
        Response.Clear();
        Response.AddHeader("Content-Type", "binary/octet-stream");
        Response.AddHeader("Content-Length", arrFile.Length.ToString());
        // The Content-Length header and the size parameter must both equal the zipped byte count,
        // not the XML length.
        Response.AddHeader("Content-Disposition", string.Format("attachment; filename={0}; size={1}",
           Server.UrlEncode(FileName), arrFile.Length));
        Response.Flush();
        Response.BinaryWrite(arrFile);
        Response.Flush();
    }

    // Sign an XML document and append the signature to it.

    public static void SignXml(XmlDocument Doc, RSA Key)
    {
        // Check arguments.
        if (Doc == null)
            throw new ArgumentException("Doc");
        if (Key == null)
            throw new ArgumentException("Key");

        // Create a SignedXml object.
        SignedXml signedXml = new SignedXml(Doc);

        // Add the key to the SignedXml document.
        signedXml.SigningKey = Key;

        // Create a reference to be signed.
        Reference reference = new Reference();
        // An empty Uri references the whole document, so every element under Dokumenty is covered
        // by the signature.
        reference.Uri = "";
        // Add an enveloped transformation to the reference.
        XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
        // The enveloped transform excludes the Signature element from its own digest; without it
        // verification of the appended signature would fail.
        reference.AddTransform(env);

        // Add the reference to the SignedXml object.
        signedXml.AddReference(reference);

        // Add an RSAKeyValue KeyInfo (optional; helps recipient find key to validate).
        KeyInfo keyInfo = new KeyInfo();
        // Only the public modulus and exponent are embedded, letting a recipient verify without a
        // separate key exchange.
        keyInfo.AddClause(new RSAKeyValue(Key));
        signedXml.KeyInfo = keyInfo;

        // Compute the signature.
        signedXml.ComputeSignature();

        // Get the XML representation of the signature and save
        // it to an XmlElement object.
        XmlElement xmlDigitalSignature = signedXml.GetXml();

        // Append the element to the XML document.
        Doc.DocumentElement.AppendChild(Doc.ImportNode(xmlDigitalSignature, true));

    }
}
