/*
 * Defines serializable data types: questions with clickable actions, uploaded files kept on disk,
 * and a repository that holds the latest file and renders its download link. UsersFile writes its
 * bytes to a temp file when it is built. The repository deletes those files when a new upload
 * replaces them.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Text;

namespace GWA
{
    [Serializable]
    public class QuestionAction
    {
        public string Text;
        public string Command;
        public string ToolTip;

        public QuestionAction(string Text, string command)
        {
            this.Text = Text;
            this.Command = command;
        }
        /// <summary>
        /// Chains to the two-argument constructor and then sets the tooltip.
        /// </summary>
        public QuestionAction(string Text, string command, string ToolTip)
            : this(Text, command)
        {
            this.ToolTip = ToolTip;
        }
    }
    [Serializable]
    public class Question
    {
        public string q;
        public List<QuestionAction> actions = new List<QuestionAction>();

        public Question(string q)
        {
            this.q = q;
        }
    }
    [Serializable]
    public class UsersFile
    {
        public Int64 FileSize;
        public string FileName;
        public string RealFileName;
        public DateTime CreationDate;

        /// <summary>
        /// The bytes go straight to a temp file named by GWAApp.GetTempFileName. Only the path and
        /// size stay in the object. A null content throws at LongLength.
        /// </summary>
        public UsersFile(string fn, byte[] content)
        {
            this.FileName = fn;
            this.FileSize = content.LongLength;
            string tfn = GWAApp.GetTempFileName();
            System.IO.File.WriteAllBytes(tfn, content);
            this.RealFileName = tfn;
            this.CreationDate = DateTime.Now;
        }
        /// <summary>
        /// Reads the whole temp file back. This fails once AddFile has deleted it for a newer
        /// upload.
        /// </summary>
        public byte[] GetContent()
        {
            return System.IO.File.ReadAllBytes(this.RealFileName);
        }
    }

    [Serializable]
    public class UsersFileRepository
    {
        /// <summary>
        /// The repository keeps one file at a time. Older entries' temp files are deleted and the
        /// list is cleared before the new file is added.
        /// </summary>
        public void AddFile(UsersFile uf)
        {
            foreach (UsersFile old in this.Files)
                System.IO.File.Delete(old.RealFileName);
            this.Files.Clear();
            this.Files.Add(uf);
        }
        public string PrintFiles()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in this.Files)
            {
                // The href points to DownloadManager.aspx with the user-facing file name as query.
                // It is URL-path-encoded, then attribute-encoded, while the link text is
                // HTML-encoded. This needs HttpContext.Current, so it only works inside a request.
                sb.AppendFormat("Kliknij by pobrać plik: <a class='{0}' href='{1}' target='_blank'>{2}</a>", "linkDownload", HttpUtility.HtmlAttributeEncode(HttpContext.Current.Server.UrlPathEncode("DownloadManager.aspx?" + item.FileName)), HttpUtility.HtmlEncode(item.FileName));
            }
            return sb.ToString();
        }
        public List<UsersFile> Files = new List<UsersFile>();
    }
}
