using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace XmlManagedMsg
{
    /// <summary>
    /// Writes a message object as XML: the root element is named after the class and each public
    /// member becomes a child element of the same name (System.Xml.Serialization rules).
    /// </summary>
    public static class XMLEncoder
    {
        /// <summary>
        /// Returns the XML text of the message, without XML declaration or namespace attributes.
        /// </summary>
        public static string encode(object msg)
        {
            XmlSerializerNamespaces noNamespaces = new XmlSerializerNamespaces();
            noNamespaces.Add(string.Empty, string.Empty);
            XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true };
            using (StringWriter text = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(text, settings))
                {
                    new XmlSerializer(msg.GetType()).Serialize(writer, msg, noNamespaces);
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// Returns the XML text of the message for a log line (the same text as encode).
        /// </summary>
        public static string encodeForLogging(object msg)
        {
            return encode(msg);
        }
    }
}
