/*
 * Page that downloads the first file in the session's repository as an attachment, using its
 * stored name and size. With an empty repository it returns without writing anything.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using GWA;

public class DownloadManager : System.Web.UI.Page
{
	protected void Page_Load(object sender, EventArgs e)
	{
		GWASession.Assert();
		if (GWASession.FileRepostory.Files.Count == 0) {
		    return;
		}
		UsersFile file = GWASession.FileRepostory.Files[0];
		string fname = file.FileName;
		Response.Clear();
		Response.AddHeader("Content-Type", "binary/octet-stream");
		Response.AddHeader("Content-Length", file.FileSize.ToString());
		// UrlPathEncode writes spaces as %20, while UrlEncode on the other download pages writes
		// them as +.
		Response.AddHeader("Content-Disposition", string.Format("attachment; filename={0}; size={1}", Server.UrlPathEncode(fname), file.FileSize));
		Response.Flush();
		Response.BinaryWrite(file.GetContent());
		Response.Flush();
	}
}
