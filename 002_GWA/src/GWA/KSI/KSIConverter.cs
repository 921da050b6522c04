/*
 * Base for converters of XmlDocClass documents. Subclasses convert a document in place and extract
 * a pure XmlDocument. addDictionary merges dictionary entries into the source's Slowniki node.
 */
using System.Xml;

namespace GWA.KSI
{
    public abstract class KSIConverter
    {

        public abstract void convert(XmlDocClass source);

        public abstract XmlDocument toPureKSI(XmlDocClass ksiXML);

        public void addDictionary(XmlDocClass source, XmlDocument dic)
        {
            XmlNode root = source.Slowniki;
            foreach (XmlNode node in dic.SelectSingleNode("Slowniki").ChildNodes)
            {
                // Only element names missing from Slowniki are copied. Existing entries win, and a
                // repeated name in dic is taken only the first time.
                if (root.SelectSingleNode(node.Name) == null)
                {
                    // The fragment belongs to the source document, because a node owned by another
                    // XmlDocument cannot be appended directly.
                    XmlDocumentFragment doc = source.CreateDocumentFragment();
                    doc.InnerXml = node.OuterXml;
                    root.AppendChild(doc);
                }
            }
        }
    }
}
