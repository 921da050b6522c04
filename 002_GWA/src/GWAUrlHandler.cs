/*
 * Handler factory that routes requests by file name. URLs containing "superscript" get a
 * SuperScriptHandler. Names ending in the download extensions go to the PobierzPDF, PobierzXML or
 * PobierzCSV pages in ~/Pages. Any other name is compiled from ~/Pages if a page of that name
 * exists, else from the requested path, with DefaultErrorPage as the fallback. Every request
 * except superscript ones stores the lower-cased file name in context.Items["fileName"] for the
 * target page.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using GWA.GWADebug;
using GWA.Handlers;
public class GWAUrlHandler : IHttpHandlerFactory
{
    /// <summary>
    /// The file name is lower-cased before EndsWith checks against these, so they must stay
    /// lower-case.
    /// </summary>
    public static readonly string ZippedXmlExt = ".zip_pokl";
    public static readonly string PdfExt = ".pdf";
    public static readonly string XmlExt = ".xml";
    public static readonly string CsvExt = ".csv";
    public static readonly string KSIExt = "_ksi.xml";
    public static readonly string ZipExt = ".zip";


	/// <summary>
	/// Handles requests made for aspx pages. 
	/// Redirects requests for these extensions to PdfRenderer page that handles generating and downloading pdf files
	/// </summary>
	public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
	{
		string debugm = "REQ: " + requestType + " " + url + " " + pathTranslated;
		if (url.ToLower().Contains("superscript")) {
			LogFile.Append("HANDLER SUPERSCIPT: got it: " + debugm);
			return new SuperScriptHandler();
		}
		context.Items["fileName"] = Path.GetFileName(url).ToLower();
		string filename = Path.GetFileName(pathTranslated).Trim().ToLower();
		if (filename.EndsWith(PdfExt)) {
			return PageParser.GetCompiledPageInstance(VirtualPathUtility.ToAbsolute("~/Pages/PobierzPDF.aspx"), context.Server.MapPath("~/Pages/PobierzPDF.aspx"), context);
		}
		if (filename.EndsWith(ZippedXmlExt)) {
			return PageParser.GetCompiledPageInstance(VirtualPathUtility.ToAbsolute("~/Pages/PobierzXML.aspx"), context.Server.MapPath("~/Pages/PobierzXML.aspx"), context);
		}
		// Checked after ZippedXmlExt and before CsvExt and ZipExt. "x_ksi.xml" goes to PobierzXML,
		// while a plain ".xml" name falls through to the page lookup.
		if (filename.EndsWith(KSIExt)) {
			//pobieranie XMLa ze skrotem wiadomosci do zew.systemu KSI
			return PageParser.GetCompiledPageInstance(VirtualPathUtility.ToAbsolute("~/Pages/PobierzXML.aspx"), context.Server.MapPath("~/Pages/PobierzXML.aspx"), context);
		}
		if (filename.EndsWith(CsvExt) || filename.EndsWith(ZipExt)) {
			return PageParser.GetCompiledPageInstance(VirtualPathUtility.ToAbsolute("~/Pages/PobierzCSV.aspx"), context.Server.MapPath("~/Pages/PobierzCSV.aspx"), context);
		}

		IHttpHandler handler = null;
		// Only the file name is kept, so a request for /a/b/Foo.aspx looks for ~/Pages/foo.aspx.
		string pagePath = context.Server.MapPath("~/Pages/" + filename);
		if (File.Exists(pagePath)) {
			handler = PageParser.GetCompiledPageInstance(VirtualPathUtility.ToAbsolute("~/Pages/" + filename), context.Server.MapPath("~/Pages/" + filename), context);
		} else if (File.Exists(pathTranslated)) {
			LogFile.Append("HANDLER: try ADMIN starting: "  + debugm);
			handler = PageParser.GetCompiledPageInstance(url, pathTranslated, context);
		    LogFile.Append("HANDLER: got it: " + debugm);
		} else
		{
            LogFile.Append("HANDLER: file not exist: "  + debugm);
		}

		if (handler == null) {
			handler = PageParser.GetCompiledPageInstance(VirtualPathUtility.ToAbsolute("~/Pages/Error/DefaultErrorPage.aspx"), context.Server.MapPath("~/Pages/Error/DefaultErrorPage.aspx"), context);
		}
		return handler;
	}

	public void ReleaseHandler(IHttpHandler handler)
	{
	}
}
