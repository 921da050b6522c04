/*
 * Writes the application-wide GWAApp.superScript text as the whole response body.
 */
using System.Web;

namespace GWA.Handlers
{
    public class SuperScriptHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext Context)
        {
            Context.Response.Write(GWAApp.superScript);
        }

        /// <summary>
        /// True means one handler instance may serve many requests, since it keeps no per-request
        /// state.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }
    }
}
