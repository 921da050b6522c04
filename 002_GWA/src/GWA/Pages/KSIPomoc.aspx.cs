/*
 * Page that sends the current engine's KSI help data to the browser as a PDF attachment after
 * GWASession.Assert. The length header and the body both come from the same KSIHelpData array, and
 * the response ends right after.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using GWA;

namespace GWA.Pages
{
	public class KSIPomoc : System.Web.UI.Page
	{
		protected HtmlForm form1;

		protected void Page_Load(object sender, EventArgs e)
		{
			GWASession.Assert();
			Response.Clear();
			Response.AddHeader("Content-Disposition", "attachment; filename=KSIPomoc.pdf");
			Response.AddHeader("Content-Type", "application/pdf");
			Response.AddHeader("Content-length", GWASession.CurrentEngine.KSIHelpData.Length.ToString());
			Response.Flush();
			Response.BinaryWrite(GWASession.CurrentEngine.KSIHelpData);
			Response.End();
		}
	}
}
