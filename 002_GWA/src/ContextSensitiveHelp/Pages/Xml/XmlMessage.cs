/*
 * Static lookup over one help XmlDocument shared by the whole process and set through Xml, for
 * example by CacheManager. Entries are item elements directly under the root, matched by id or by
 * context. Each title or message element holds one attribute per language, picked by name.
 * GetMessageEntry returns empty title and message when either piece is missing. Every lookup reads
 * DocumentElement, so Xml must be set first.
 */
using System.Xml;

namespace ContextSensitiveHelp.Pages.Xml
{
	public struct MessageEntry
	{
		public string Reference;
		public string Message;
		public string Title;

		public MessageEntry(string strReference, string strMessage, string strTitle)
		{
			Reference = strReference;
			Message = strMessage;
			Title = strTitle;
		}
	}

	public class XmlMessage
	{

		private static string strXmlFilePath;
		private static XmlDocument objDocument;

		public static MessageEntry GetMessageEntry(string strReference, string lang)
		{
			// Example: reference "x1" with lang "pl" reads the pl attribute of the title child of
			// the item whose id is x1.
			XmlAttribute attTitle = GetAttribute("item[@id='" + strReference + "']/title", lang);
			if (attTitle == null) {
				return new MessageEntry(strReference, string.Empty, string.Empty);
			}

			XmlAttribute attMessage = GetAttribute("item[@id='" + strReference + "']/message", lang);
			if (attMessage == null) {
				return new MessageEntry(strReference, string.Empty, string.Empty);
			}

			return new MessageEntry(strReference, attMessage.InnerText, attTitle.InnerText);
		}

		public static XmlNodeList GetContextHelp(string strContext)
		{
			return GetNodes("/help/item[@context='" + strContext + "']");
		}

		public static XmlNodeList GetNodes(string strXPath)
		{
			XmlElement objRoot = objDocument.DocumentElement;
			return objRoot.SelectNodes(strXPath);
		}

		public static XmlAttribute GetAttribute(string strXPath, string lang)
		{
			XmlElement objRoot = objDocument.DocumentElement;
			XmlNode objNode = objRoot.SelectSingleNode(strXPath);
			if (objNode == null) {
				return null;
			}

			return objNode.Attributes[lang];
		}

		public static string XmlFile {
			get { return strXmlFilePath; }
			set { strXmlFilePath = value; }
		}

		public static XmlDocument Xml {
			get { return objDocument; }
			set { objDocument = value; }
		}
	}

}
