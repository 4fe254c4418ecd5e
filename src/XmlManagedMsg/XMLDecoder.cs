using System.IO;
using System.Xml.Serialization;

namespace XmlManagedMsg
{
    /// <summary>
    /// Reads a message object from XML written in the form XMLEncoder writes.
    /// </summary>
    public static class XMLDecoder
    {
        /// <summary>
        /// Returns a new T read from the XML text. The target only names the type (it may be null)
        /// and is not changed.
        /// </summary>
        public static T ReadXml<T>(string xml, T target)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
