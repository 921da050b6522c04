/*
 * Download page that exports the current application form. Page_Load parses the form version and,
 * for 6.4 or newer, sends a zip holding the form XML and a budget CSV. Older versions get the CSV
 * alone. Each result is stored in the session with SaveRenderedFile and then written as an
 * attachment.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using GWA;
using ICSharpCode.SharpZipLib.Zip;

public class PobierzCSV : System.Web.UI.Page
{

	protected void Page_Load(object sender, EventArgs e)
	{
		GWASession.Assert();
		// The dot becomes the culture's decimal separator first, so "6.4" parses as 6.4 under
		// pl-PL.
		double version = double.Parse(GWASession.CurrentXmlDoc.WersjaWnioskuVal.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
		// zgodnosc z poprzednimi silnikami
		if (version >= 6.4) {
			PobierzCSV64();
			return;
		}
		PobierzCSV53();
	}

	private void PobierzCSV64()
	{
		GWASession.Assert();
		string FileName = GWAApp.GetFileName() + GWAUrlHandler.ZipExt;
		string xmlFileName = "wniosek";
		byte[] XmlBytes = GetXmlBytes(ref xmlFileName);
		string csvFileName = "budzet.csv";
		byte[] csvBytes = GetCsvBytes();

		byte[] ZipBytes = GWAApp.SaveAsZip(XmlBytes, xmlFileName, csvBytes, csvFileName);
		GWASession.SaveRenderedFile(FileName, ZipBytes);

		Response.Clear();
		Response.AddHeader("Content-Type", "binary/octet-stream");
		Response.AddHeader("Content-Disposition", string.Format("attachment; filename={0}; size={1}", Server.UrlEncode(FileName), ZipBytes.Length));
		Response.Flush();
		Response.BinaryWrite(ZipBytes);
		Response.Flush();
	}

	private void PobierzCSV53()
	{
		GWASession.Assert();
		string FileName = GWAApp.GetFileName() + GWAUrlHandler.CsvExt;

		XmlDocClass ExportDocument = XmlDocClass.LoadFromSession(false);
		ExportDocument.Clean(false);

		byte[] bytes = GetCsvBytes();
		GWASession.SaveRenderedFile(FileName, bytes);

		Response.Clear();
		Response.AddHeader("Content-Type", "binary/octet-stream");
		Response.AddHeader("Content-Disposition", string.Format("attachment; filename={0}; size={1}", Server.UrlEncode(FileName), bytes.Length));
		Response.Flush();
		Response.BinaryWrite(bytes);
		Response.Flush();
	}

	private byte[] GetXmlBytes(ref string xmlFileName)
	{
		var ExportDocument = XmlDocClass.LoadFromSession(false);
		ExportDocument.Clean(false);

		GWASession.CurrentEngine.Methods.UpdateCheckSum(ExportDocument);

		// KSIInfo is kept only when the document asks for it and the session shows KSI; otherwise
		// it is removed.
		if (!ExportDocument.addKSI || !GWASession.ShowKSI) {
		    var ksiinfo = ExportDocument.Wniosek.SelectSingleNode("KSIInfo");
		    if (ksiinfo != null) {
                ExportDocument.Wniosek.RemoveChild(ksiinfo);
            }
		}

		XmlDocument expDocument = ExportDocument;
		bool onlyKSI = ExportDocument.onlyKSI;
		string PreXML = "<Dokumenty>";

		// In KSI-only mode the export holds only the KSI part and is not zipped. Its Dokumenty
		// root carries the local system ID and today's date at midnight.
		if (onlyKSI) {
			expDocument = ExportDocument.getPureKSI();
            xmlFileName = xmlFileName + GWAUrlHandler.KSIExt;
            PreXML = "<Dokumenty xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " + 
					 "idSystemuLokalnego=\"" + GWASession.CurrentEngine.KSIIDSystemuLokalnego + "\" " +
					 "dataUtworzenia=\"" + DateTime.Now.ToString("yyyy'-'MM'-'dd'T'00':'00':'00") + "\">";
		}


		// Only the inner XML of the document element is reused, so the document's own root is
		// replaced by the Dokumenty wrapper.
		string XMLContents = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + PreXML + expDocument.DocumentElement.InnerXml + "</Dokumenty>";

		byte[] CompressedBytes = System.Text.Encoding.UTF8.GetBytes(XMLContents);

		// xmlFileName is a ref parameter so the caller gets the entry name. "wniosek" becomes
		// "wniosek.zip_pokl" around an inner "wniosek.xml", or "wniosek_ksi.xml" in KSI-only mode.
		if (!onlyKSI) {
			CompressedBytes = GWAApp.SaveAsZip(CompressedBytes, xmlFileName + GWAUrlHandler.XmlExt);
			xmlFileName = xmlFileName + GWAUrlHandler.ZippedXmlExt;
		}
       
		return CompressedBytes;
	}


	private byte[] GetCsvBytes()
	{
		string CSVContents = GWASession.CurrentEngine.Methods.RenderCSV();
		return System.Text.Encoding.GetEncoding("Windows-1250").GetBytes(CSVContents);
	}

}
