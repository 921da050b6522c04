/*
 * Web user control that lists help entries as rows of a table inside a container element. Each
 * ContextHelpText call appends one row showing a field name, with its help text as the hover
 * title. Clicking the row calls the page script setFocus with that name. Adding any row makes the
 * container visible.
 */
using System;
using System.Web;
using System.Web.UI.HtmlControls;
using ContextSensitiveHelp.Pages.Common;
using ContextSensitiveHelp.Pages.Xml;
using GWA;
namespace ContextSensitiveHelp.Pages.UserControls
{
	public class HelpControl : System.Web.UI.UserControl
	{
		protected System.Web.UI.HtmlControls.HtmlGenericControl csh_Container;
		protected System.Web.UI.HtmlControls.HtmlTable HelpTextTable;
		protected System.Web.UI.HtmlControls.HtmlTableCell csh_Content;
		protected System.Web.UI.HtmlControls.HtmlGenericControl csh_Title;
		protected System.Web.UI.HtmlControls.HtmlGenericControl csh_Description;

		public bool IsVisible {
			get { return this.csh_Container.Visible; }
			set { this.csh_Container.Visible = value; }
		}



		protected void Page_Load(object sender, System.EventArgs e)
		{
		}


		public void ContextHelpText(string sFieldName, string sHelpText)
		{
			HtmlTableRow objRow = new HtmlTableRow();
			HtmlTableCell objCell = new HtmlTableCell();
			objCell.InnerText = sFieldName;
			objCell.Attributes["title"] = sHelpText;
			objRow.Attributes["onclick"] = "javascript:setFocus('" + sFieldName + "');";
			objRow.Cells.Add(objCell);
			this.HelpTextTable.Rows.Add(objRow);
			this.csh_Container.Visible = true;
		}
	}
}
