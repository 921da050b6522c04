/*
 * Diagnostic HTTP handler that copies the raw request, headers included, to a temporary file, then
 * reads and deletes it. It then writes a short HTML page reporting whether the client is still
 * connected. IsReusable lets ASP.NET share one instance.
 */
using System.IO;
using System.Security.Cryptography;
using System.Web;
using GWA.Engine;
namespace GWA.Diagnostics
{
	public class MyHandler : IHttpHandler
	{

		#region IHttpHandler Members
		public void ProcessRequest(HttpContext Context)
		{
			string fullpath = Path.GetTempFileName();
			Context.Request.SaveAs(fullpath,true);
			byte[] BodyBytes = File.ReadAllBytes(fullpath);
			File.Delete(fullpath);
			Context.Response.Write("<H3> HEADERS </H3>");
			Context.Response.Write("<HR align=left width= 260></BR>");
			bool conn = Context.Response.IsClientConnected;
			string strConn = conn.ToString();
			Context.Response.Write("</BR>Client connection status : " + strConn);
		}
		public bool IsReusable
		{
			get
			{
				return true;
			}
		} 
			#endregion
	} 
}
