/*
 * Download page that renders the session's form as PDF. It loads and cleans the document, updates
 * its checksum and turns CRLF references into escaped br text. It then runs the engine's PDF XSLT
 * with the form and engine versions as parameters and passes the resulting HTML to PDFRenderer.
 * The bytes are saved in the session and sent as an attachment.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Xsl;
using System.Globalization;
using GWA;
using GWA.Engine;
using System.Text;
using System.IO;

public class PobierzPDF : System.Web.UI.Page
{

	protected void Page_Load(object sender, EventArgs e)
	{
		GWASession.Assert();
		var doc = GWA.XmlDocClass.LoadFromSession(false);
		doc.Clean(false, false);
		GWASession.CurrentEngine.Methods.UpdateCheckSum(doc);
		string xmlcont = doc.OuterXml;
		// The serialized form holds line breaks as "&#xD;&#xA;"; replacing them with "&lt;br&gt;"
		// makes the XSLT see the literal text "<br>".
		xmlcont = xmlcont.Replace("&#xD;&#xA;", "&lt;br&gt;");
		XsltArgumentList ArgsList = GWASession.CurrentEngine.Methods.GetDefaultArgumentList();
		// The dot becomes the culture's decimal separator so "6.4" parses as 6.4 under pl-PL.
		double version = double.Parse(doc.WersjaWnioskuVal.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
        ArgsList.AddParam("DocVersion", "", version);
        ArgsList.AddParam("PubVersion", "", GWAApp.GetEngineVersion() );

		XslCompiledTransform objXslt = GWASession.CurrentEngine.xslPDF;
		XmlDocClass objTemp = new XmlDocClass(xmlcont);

		StringBuilder strbuilder = new StringBuilder();

		using (StringWriter htmlwriter = new StringWriter(strbuilder)) {
			objXslt.Transform(objTemp, ArgsList, htmlwriter);
			htmlwriter.Close();
		}
        
		string basicHTML = strbuilder.ToString();
		PDFRenderer renderer = new PDFRenderer(basicHTML);
		byte[] OutputData = renderer.RenderPDF();


		string FileName = GWAApp.GetFileName() + GWAUrlHandler.PdfExt;
		GWASession.SaveRenderedFile(FileName, OutputData);


		Response.Clear();
		Response.AddHeader("Content-Type", "binary/octet-stream");
        Response.AddHeader("Content-Length", OutputData.Length.ToString());
        Response.AddHeader("Content-Disposition", string.Format("attachment; filename={0}; size={1}", Server.UrlEncode(FileName), OutputData.Length));
		Response.Flush();
        Response.BinaryWrite(OutputData);
		Response.Flush();
	}

}
