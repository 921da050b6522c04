/*
 * Builds XPath predicate strings from attribute names and applies bulk edits to node lists; the
 * constants are the attribute paths and the add='1' filter reused by the schedule queries.
 */
using System.Xml;

public class XUtils
{
    public const string guidZadanieAttrName = "@guidZadanie";
    public const string guidAttrName = "@guid";
    public const string add1const = "[@add='1']";

    public static string ExistAndFilled(string n)
    {
        return string.Format("[{0} and not({0}='')]", n);
    }

    public static string ExistAndEqual(string n, string val)
    {
        return string.Format("[{0}][{0}={1}]", n, val);
    }

    public static string ExistAndEqualQ(string n, string val)
    {
        return ExistAndEqual(n, "'" + val + "'");
    }


    public static void RemoveNodes(XmlNodeList nl)
    {
        foreach (XmlNode xn in nl)
        {
            xn.ParentNode.RemoveChild(xn);
        }
    }

    public void XmlSet(XmlNodeList nl, string val)
    {
        foreach (XmlNode xn in nl)
        {
            xn.Value = val;
        }
    }

    public void XmlSetAttribute(XmlNodeList nl, string attributeName, string val)
    {
        foreach (XmlElement xn in nl)
        {
            xn.SetAttribute(attributeName, val);
        }
    }
}
