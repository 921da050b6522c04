/*
 * Code-behind for a page with an empty load handler, so everything it shows comes from its markup.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace GWA.Pages
{
	public class PolitykaPrywatnosci : System.Web.UI.Page
	{
		protected HtmlForm form1;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
