using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using GWA;

public class KSIGenerator : System.Web.UI.Page
{
	protected HtmlForm form1;

	protected void Page_Load(object sender, System.EventArgs e)
	{
		// A new session has no engine yet; the generator it is transferred to starts with the default one.
		if (((GWASession.CurrentEngine ?? GWAApp.Instance.DefaultGenerator).ksiConverter != null)) {
		    // Set only when a converter exists and never cleared here, so an earlier true stays.
		    GWASession.ShowKSI = true;
		}
		Server.Transfer("~/generator.aspx");
	}
}
