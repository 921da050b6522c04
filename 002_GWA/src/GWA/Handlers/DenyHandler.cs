/*
 * HTTP handler that answers any request with a fixed message saying the file type is not served.
 */
using System.Web;
namespace GWA.Handlers
{
	public class DenyHandler : IHttpHandler
	{

		public void ProcessRequest(HttpContext Context)
		{
			Context.Response.Write("<H3> This type of file is not served. </H3>");
		}
		public bool IsReusable
		{
			get
			{
				return true;
			}
		}
	}
}
