/*
 * Code-behind for an admin page that declares a form and a Literal control; its Page_Load handler
 * is empty, so loading runs no code here.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace GWA.Admin
{
    public class SessionInfo : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Literal Literal1;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

    }
}
