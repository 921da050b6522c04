/*
 * Parses an XmlDocument as an XSD schema. Any validation event raised while reading, even a
 * warning, throws an exception saying the schema file is invalid.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using GWA.Engine;
public static class SchemaUtils
{

	public static XmlSchema LoadSchema(XmlDocument schema)
	{
		XmlSchema wniosekSchema = XmlSchema.Read(new System.IO.StringReader(schema.OuterXml), delegate(object eventSender, ValidationEventArgs args) {
			throw new Exception("Plik Schema XSD jest nieprawidłowy");
		});
		return wniosekSchema;
	}

}
