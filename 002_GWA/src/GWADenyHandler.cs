/*
 * Handler factory that serves a request with the compiled page of the same file name in ~/Pages.
 * Before that it stores the lower-cased requested file name in context.Items["fileName"].
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
public class GWADenyHandler : IHttpHandlerFactory
{
	public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
	{
		string filename = Path.GetFileName(pathTranslated);
		context.Items["fileName"] = Path.GetFileName(url).ToLower();
		return PageParser.GetCompiledPageInstance(url, context.Server.MapPath("~/Pages/" + filename), context);
	}

	public void ReleaseHandler(IHttpHandler handler)
	{
	}
}
