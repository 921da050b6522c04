/*
 * Names a string-keyed dictionary of EngineDefinition objects, the type of Generators.
 */
using System.Collections.Generic;
using System.Xml.Xsl;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Web;

namespace GWA.Engine
{
    public class GeneratorsCollection : Dictionary<string, EngineDefinition>
    {
    }
}
