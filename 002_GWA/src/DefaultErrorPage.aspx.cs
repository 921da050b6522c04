using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

/// <summary>
/// Zarządza wyswietlaniem ogólnego komunikatu w razie wystąpienia błędu w aplikacji.  
/// </summary>
public class DefaultErrorPage : System.Web.UI.Page
{
	protected HtmlHead head;
	protected HtmlForm form;
	protected Label labPageError;

	/// <summary>
	/// No code runs on load, so labPageError keeps its declared content.
	/// </summary>
	protected void Page_Load(object sender, System.EventArgs e)
	{
    }
}
