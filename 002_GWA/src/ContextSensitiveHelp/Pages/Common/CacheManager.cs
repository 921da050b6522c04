/*
 * Keeps one parsed help-message XmlDocument in the ASP.NET application cache under "appMessages"
 * and hands it to XmlMessage.Xml. LoadMessages reuses the cached copy or else reparses
 * XmlMessage.XmlFile, which must be set first. The file dependency drops the cache entry when that
 * file changes, so the next load reads it again.
 */
using System.Web;
using System.Web.Caching;
using System.Xml;
using ContextSensitiveHelp.Pages.Xml;
using GWA;

namespace ContextSensitiveHelp.Pages.Common
{
	public class CacheManager
	{
		private System.Web.Caching.Cache objApplicationCache;
		/// <summary>
		/// Set only when this instance had to reload the file; it stays false when the cache
		/// already held the document.
		/// </summary>
		private bool blnRefreshed;
		public bool IsRefreshed {
			get {
				return blnRefreshed;
			}
			set { blnRefreshed = value; }
		}

		/// <summary>
		/// Caches the messages
		/// </summary>
		private XmlDocument RefreshMessages()
		{
			XmlDocument objDoc = new XmlDocument();
            objDoc.Load(XmlMessage.XmlFile);
			objApplicationCache.Insert("appMessages", objDoc, new System.Web.Caching.CacheDependency(XmlMessage.XmlFile));
			IsRefreshed = true;
			return objDoc;
		}

		public CacheManager(System.Web.Caching.Cache objCache)
		{
			objApplicationCache = objCache;
			IsRefreshed = false;
		}

		/// <summary>
		/// loads the Help text
		/// </summary>
		public void LoadMessages()
		{
            
			XmlDocument objDoc = (XmlDocument)objApplicationCache["appMessages"];
			if ((objDoc == null)) {
                objDoc = RefreshMessages();
			}
			XmlMessage.Xml = objDoc;
            
		}
	}

}
