/*
 * Defines repairs for a loaded XmlDocClass document. Each FixClass pairs a needFix check with a
 * Fix that edits the document in place and returns the same object, plus a message describing the
 * problem. CommaFix and NaNFix walk the Kategoria children of the SzczegolowyBudzetProjektu and
 * BudzetProjektu sections under Wniosek and rewrite the val attribute of selected elements.
 * RemoveCommentsFix strips comment nodes from the whole tree. The isActive and apply flags hold no
 * logic here; callers set them to decide which repairs are reported and run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GWA.Defs.FixMethods
{
    /// <summary>
    /// Base for the repairs. needFix only inspects the document, Fix mutates the passed document
    /// and returns it, and getErrorMessage gives the text joined into the summary of needed
    /// repairs. CommaFix, NaNFix and RemoveCommentsFix keep no per-document state beyond these
    /// flags, so one instance can be reused across documents.
    /// </summary>
    public abstract class FixClass
    {
        /// <summary>
        /// Marks the repair as enabled; while it is true, Fix runs this repair.
        /// </summary>
        protected bool _isActive;
        /// <summary>
        /// Permission flag that starts false, so the repair is not reported as needed until
        /// something sets it true; it is cleared again after the repair is applied.
        /// </summary>
        protected bool _apply;

        public bool isActive { 
            get { return _isActive; } 
            set { _isActive = value;} 
        }

        public bool apply
        {
            get { return _apply; }
            set { _apply = value; }
        }

        public abstract XmlDocClass Fix(XmlDocClass xmlDoc);

        public abstract bool needFix(XmlDocClass xmlDoc);

        public abstract string getErrorMessage();
    }

    public class CommaFix : FixClass
    {
        protected static readonly string szczegolowyBudzetXPath = "//Wniosek/SzczegolowyBudzetProjektu";
        protected static readonly string budzetProjektuXPath = "//Wniosek/BudzetProjektu";
        /// <summary>
        /// Every comma in a val is replaced with a dot, not only the first: "12,50" becomes "12.50"
        /// and "1,234,5" becomes "1.234.5".
        /// </summary>
        protected static readonly string Substring = ",";
        protected static readonly string DefaultValue = ".";
        /// <summary>
        /// Paths relative to each Kategoria element of the detailed budget. "Rok/Suma" matches
        /// every Suma under every Rok child, so one path can touch many elements.
        /// </summary>
        protected static readonly string[] sb_XPathsToValidate = new string[] { "Rok/Suma", "Razem", "Rok/Ilosc", "Rok/CenaJednostkowa", "Rok/Lacznie" };
        /// <summary>
        /// For the project budget, the values sit directly on the Rok and Ogolem elements of each
        /// Kategoria.
        /// </summary>
        protected static readonly string[] b_XPathsToValidate = new string[] { "Rok", "Ogolem" };
        /// <summary>
        /// Repairs both sections independently and skips a missing one, so a document with neither
        /// section is returned unchanged.
        /// </summary>
        public override XmlDocClass Fix(XmlDocClass xmlDoc)
        {
            XmlElement xmlNode = (XmlElement)xmlDoc.SelectSingleNode(szczegolowyBudzetXPath);

            if (xmlNode != null)
            {
                this.fixCommas(xmlNode, sb_XPathsToValidate);
            }

            XmlElement bXmlNode = (XmlElement)xmlDoc.SelectSingleNode(budzetProjektuXPath);

            if (bXmlNode != null)
            {
                this.fixCommas(bXmlNode, b_XPathsToValidate);
            }

            return xmlDoc;
        }

        /// <summary>
        /// Checks the detailed budget when it exists, and the project budget only when it does not.
        /// Returns false when neither section is present.
        /// </summary>
        public override bool needFix(XmlDocClass xmlDoc)
        {
            XmlElement xmlNode = (XmlElement)xmlDoc.SelectSingleNode(szczegolowyBudzetXPath);
            if (xmlNode != null)
            {
                return this.checkDoc(xmlNode, sb_XPathsToValidate);
            }
             
            XmlElement bXmlNode = (XmlElement)xmlDoc.SelectSingleNode(budzetProjektuXPath);

            if( bXmlNode != null)
            {
                return this.checkDoc(bXmlNode, b_XPathsToValidate);
            }

            return false;
        }


        /// <summary>
        /// Only direct Kategoria children of the given section are visited; within each, every
        /// element selected by each path is examined.
        /// </summary>
        private void fixCommas(XmlElement element, string[] paths)
        {
            var kategoriNodes = element.SelectNodes("Kategoria");
            foreach (XmlNode kategoriNode in kategoriNodes)
            {
                XmlElement kategoriElement = (XmlElement)kategoriNode;
                foreach (string path in paths)
                {
                    XmlNodeList valNodes = kategoriElement.SelectNodes(path);
                    foreach(XmlNode valNode in valNodes)
                    {
                        // Comment nodes are excluded before the cast to XmlElement. An element
                        // without val yields an empty string from GetAttribute, which contains no
                        // comma and is left alone.
                        if (! (valNode is XmlComment) && ((XmlElement)valNode).GetAttribute("val").Contains(Substring) )
                        {
                            ((XmlElement)valNode).SetAttribute("val", ((XmlElement)valNode).GetAttribute("val").Replace(Substring, DefaultValue));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same selection as fixCommas and returns true at the first val holding a comma,
        /// so it answers whether fixCommas would change anything.
        /// </summary>
        private bool checkDoc(XmlElement element, string[] paths)
        {
            var kategoriNodes = element.SelectNodes("Kategoria");
            foreach (XmlNode kategoriNode in kategoriNodes)
            {
                XmlElement kategoriElement = (XmlElement)kategoriNode;
                foreach (string path in paths)
                {
                    XmlNodeList valNodes = kategoriElement.SelectNodes(path);
                    foreach (XmlNode valNode in valNodes)
                    {
                        if (!(valNode is XmlComment) && ((XmlElement)valNode).GetAttribute("val").Contains(Substring))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        public override string getErrorMessage() 
        {
            return "w polach liczbowych znajdują się wartości w nieprawidłowym formacie"; 
        }
    }

    /// <summary>
    /// Same traversal and section rules as CommaFix, but a val is replaced only when it compares
    /// equal to "NaN": "NaN" becomes "0", while "12NaN" or an empty val stays as it is.
    /// </summary>
    public class NaNFix : FixClass
    {
        protected static readonly string szczegolowyBudzetXPath = "//Wniosek/SzczegolowyBudzetProjektu";
        protected static readonly string budzetProjektuXPath = "//Wniosek/BudzetProjektu";
        protected static readonly string NaN_String = "NaN";
        protected static readonly string DefaultValue = "0";
        protected static readonly string[] sb_XPathsToValidate = new string[] {"Rok/Suma", "Razem", "Rok/Ilosc", "Rok/CenaJednostkowa", "Rok/Lacznie"};
        protected static readonly string[] b_XPathsToValidate = new string[] {"Rok","Ogolem"};
        public override XmlDocClass Fix(XmlDocClass xmlDoc)
        {
            XmlElement xmlNode = (XmlElement)xmlDoc.SelectSingleNode(szczegolowyBudzetXPath);

            if (xmlNode != null)
            {
                this.removeNaN(xmlNode, sb_XPathsToValidate);
            }

            XmlElement bXmlNode = (XmlElement)xmlDoc.SelectSingleNode(budzetProjektuXPath);

            if (bXmlNode != null)
            {
                this.removeNaN(bXmlNode, b_XPathsToValidate);
            }

            return xmlDoc;
        }

        /// <summary>
        /// Same precedence as CommaFix.needFix: the detailed budget wins when present, and false is
        /// returned when neither section exists.
        /// </summary>
        public override bool needFix(XmlDocClass xmlDoc)
        {
            XmlElement xmlNode = (XmlElement)xmlDoc.SelectSingleNode(szczegolowyBudzetXPath);
            if (xmlNode != null)
            {
                return this.checkDoc(xmlNode, sb_XPathsToValidate);
            }

            XmlElement bXmlNode = (XmlElement)xmlDoc.SelectSingleNode(budzetProjektuXPath);

            if (bXmlNode != null)
            {
                return this.checkDoc(bXmlNode, b_XPathsToValidate);
            }

            return false;
        }

        
        private void removeNaN(XmlElement element, string[] paths)
        {
            var kategoriNodes = element.SelectNodes("Kategoria");
            foreach (XmlNode kategoriNode in kategoriNodes)
            {
                XmlElement kategoriElement = (XmlElement)kategoriNode;
                foreach (string path in paths)
                {
                    XmlNodeList valNodes = kategoriElement.SelectNodes(path);
                    foreach (XmlNode valNode in valNodes)
                    {
                        // CompareTo returns 0 only for an equal string, so partial matches are
                        // kept; comments are skipped before the cast.
                        if (!(valNode is XmlComment) && ((XmlElement)valNode).GetAttribute("val").CompareTo(NaN_String) == 0)
                        {
                            ((XmlElement)valNode).SetAttribute("val", DefaultValue);
                        }
                    }
                }
            }
        }

        private bool checkDoc(XmlElement element, string[] paths)
        {
            var kategoriNodes = element.SelectNodes("Kategoria");
            foreach (XmlNode kategoriNode in kategoriNodes)
            {
                XmlElement kategoriElement = (XmlElement)kategoriNode;
                foreach (string path in paths)
                {
                    XmlNodeList valNodes = kategoriElement.SelectNodes(path);
                    foreach (XmlNode valNode in valNodes)
                    {
                        if (!(valNode is XmlComment) && ((XmlElement)valNode).GetAttribute("val").CompareTo(NaN_String) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public override string getErrorMessage() { return "w polach liczbowych znajdują się wartości NaN"; }
    }

    /// <summary>
    /// Removes every XmlComment node anywhere in the document; needFix reports true when at least
    /// one exists.
    /// </summary>
    public class RemoveCommentsFix : FixClass
    {
        public override XmlDocClass Fix(XmlDocClass xmlDoc)
        {
            // Starts at the document itself, so comments before or after the root element are
            // removed too.
            this.removeComments(xmlDoc, xmlDoc);

            return xmlDoc;
        }


        public override bool needFix(XmlDocClass xmlDoc)
        {
            return this.containsComments(xmlDoc);
        }

        protected void removeComments(XmlNode xmlNode, XmlNode parent)
        {
            // Comments are gathered first and removed afterwards, because removing children while
            // enumerating ChildNodes would alter the list being walked and skip nodes.
            List<XmlNode> xmlNodes = new List<XmlNode>();

            foreach (XmlNode child in xmlNode.ChildNodes)
            {
                if ((child is XmlComment))
                {
                    xmlNodes.Add(child);
                }
            }

            foreach (XmlNode xml in xmlNodes)
            {
                xmlNode.RemoveChild(xml); 
            }

            // Recursion runs on the children left after removal, so every depth is cleaned.
            foreach (XmlNode child in xmlNode.ChildNodes)
            {
                this.removeComments(child, xmlNode);
            }

        }

        /// <summary>
        /// Walks the whole subtree without stopping early; the OR accumulates, so a single comment
        /// anywhere makes the result true.
        /// </summary>
        private bool containsComments(XmlNode xmlNode)
        {
            bool returnValue = false;
            // A comment node counts by itself, and its children are not visited.
            if ((xmlNode is XmlComment))
            {
                returnValue = true;
            }
            else
            {
                foreach (XmlNode child in xmlNode.ChildNodes)
                {
                    returnValue |= containsComments(child);
                }
            }           

            return returnValue;
        }

        public override string getErrorMessage() { return "dokument XML zawiera zbędne komentarze"; }
    }
}
