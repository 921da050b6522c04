/*
 * Converts an HTML string to PDF bytes by running the external htmldoc tool. RenderPDF writes the
 * HTML to a temporary file in Windows-1250 and runs htmldoc on it with a matching charset and
 * print-only permissions. It waits for htmldoc to exit, then reads the output file. Both temporary
 * files are deleted whether or not this succeeds.
 */
using System;
using System.Diagnostics;
using System.IO;
using GWA.Engine;
namespace GWA
{
	public class PDFRenderer
	{
		private static readonly string htmldocexe = "htmldoc.exe";
		private string SourceHTML;
		private byte[] PDFContent;
		/// <summary>
		/// Rysuje
		/// </summary>
		/// <param name="SourceHTML">krotkie sformatowane w HTML</param>
		public PDFRenderer(string SourceHTML)
		{
			this.SourceHTML = SourceHTML;
		}

		public string PathToExe
		{
			// Resolves the configured directory to a physical path; RenderPDF itself starts the
			// exe from GWAApp.Instance.htmlDocDir.
			get { return GWAApp.ResolvePhysicalPath(Path.Combine(GWA.Properties.Settings.Default.HtmlDocDir, htmldocexe)); }
		}

		public byte[] RenderPDF()
		{
			string outname = GWAApp.GetTempFileName() + ".pdf";

			string Dokument = GWAApp.GetTempFileName() + ".html";
			try {
				// The charset passed to htmldoc below must match this encoding, or Polish letters
				// are misread.
				byte[] bytes = System.Text.Encoding.GetEncoding("Windows-1250").GetBytes(SourceHTML);

				File.WriteAllBytes(Dokument, bytes);
                                
				Process process = new Process();
				process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                                process.StartInfo.FileName = Path.Combine(GWAApp.Instance.htmlDocDir, htmldocexe);
                                process.StartInfo.Arguments = (" --datadir \"" + GWAApp.Instance.htmlDocDir.TrimEnd(Path.DirectorySeparatorChar) + "\" --webpage --charset cp-1250 ") + "--permissions print,no-annotate,no-copy,no-modify  --owner-password OWNER_PASSWORD_PLACEHOLDER " + " -f \"" + outname + "\"" + "    \"" + Dokument + "\"";

				process.Start();
				process.WaitForExit();
				process.Close();
				process.Dispose();
				PDFContent = File.ReadAllBytes(outname);

            } catch (Exception e) {
                throw e;
            } finally {
                if (File.Exists(Dokument))
                {
                    File.Delete(Dokument);
                }
                if (File.Exists(outname))
                {
                    File.Delete(outname);
                }
            }

                return PDFContent;
		}
	}
}
