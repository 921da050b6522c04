using System;
using System.Xml;
using System.Xml.Xsl;
namespace GWA.Engine
{
    /// <summary>
    /// Precompiles XSL transforms containing GWA Editor extension functions
    /// from transform containing 'gwa:fn' attributes/elements
    /// to transform containing embedded C# functions code
    /// </summary>
    public class GWAXslPrecompiler
    {
        /// <summary>
        /// Transform that rewrites gwa:fn markup into embedded C# code. It is loaded once per
        /// instance from the Precompiler.xsl application path.
        /// </summary>
        XslCompiledTransform prep;
        string EditorTransform = @"~\Engine\Editor\Precompiler.xsl";
        /// <summary>
        /// Initializes a new instance of the <see cref="GWAXslPrecompiler"/> class.
        /// </summary>
        public GWAXslPrecompiler()
        {
            prep = GWAApp.LoadTransform(GWAApp.ResolvePhysicalPath(EditorTransform));
        }
        /// <summary>
        /// Precompiles the specified <paramref name="xsldoc">XSL document.</paramref>
        /// </summary>
        /// <param name="xsldoc">The xsldoc.</param>
        /// <param name="result">The result.</param>
        /// <returns>XslCompiledTransform</returns>
        public XslCompiledTransform Precompile(XmlDocument xsldoc, XslCompiledTransform result)
        {
            string xcode = GWAApp.DoTransform(prep, xsldoc);
            // A supplied XslCompiledTransform is reloaded and returned, and a new one is created
            // only when null is passed.
            if(result == null) result = new XslCompiledTransform();
            result.Load(GWAApp.CreateXmlReaderFromString(xcode));
            return result;
        }
        /// <summary>
        /// Precompiles the specified <paramref name="xsldoc">XSL document</paramref> and returns code of the embedded C# functions.
        /// </summary>
        /// <param name="xsldoc">The xsldoc.</param>
        /// <returns>System.String containing C# code</returns>
        public string Precompile(XmlDocument xsldoc)
        {
            return GWAApp.DoTransform(prep, xsldoc);
        }
        /// <summary>
        /// Precompiles the specified sourcefile and stores the result in destfile.
        /// </summary>
        /// <param name="sourcefile">The sourcefile.</param>
        /// <param name="destfile">The destfile.</param>
        /// <returns>System.String with C# code</returns>
        public string Precompile(string sourcefile, string destfile)
        {
            XmlDocument xdoc=new XmlDocument();
            xdoc.Load(GWAApp.CreateXmlReader(sourcefile));
            string xcode = Precompile(xdoc);
            System.IO.File.WriteAllText(destfile, xcode);
            return xcode;
        }
    }
}
