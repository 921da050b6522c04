/*
 * Validates an XmlDocument against an XSD schema and keeps every validation message as one HTML
 * string, each message followed by <br/>, readable through ErrorMessage until the next call.
 */
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace GWA.Engine.Adapters
{
    /// <summary>
    /// Sprawdza dokument względem schematu XSD i zachowuje opis błędów.
    /// </summary>
    public class VALMELORXmlValidator
    {
        private StringBuilder errors = new StringBuilder();

        public string ErrorMessage
        {
            get { return errors.ToString(); }
        }

        public bool ValidateXml(XmlDocument doc, XmlSchema schema)
        {
            // Clearing first makes each call report only its own errors, so one instance can
            // validate several documents.
            errors.Length = 0;
            doc.Schemas.Add(schema);
            doc.Validate(delegate(object sender, ValidationEventArgs e)
            {
                errors.Append(e.Message).Append("<br/>");
            });
            // Warnings also reach the handler, so a warning alone makes the result false.
            return errors.Length == 0;
        }
    }
}
