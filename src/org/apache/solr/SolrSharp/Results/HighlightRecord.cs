using System.Xml;

namespace org.apache.solr.SolrSharp.Results
{
    /// <summary>
    /// The highlighting of one document: its unique key and the lst holding one arr of fragments
    /// per field.
    /// </summary>
    public class HighlightRecord
    {
        /// <summary>
        /// The highlighting lst of the document with that key.
        /// </summary>
        public HighlightRecord(string recordId, XmlNode recordNode)
        {
            RecordId = recordId;
            XNodeRecord = recordNode;
        }

        /// <summary>
        /// The document's unique key.
        /// </summary>
        public string RecordId { get; private set; }

        /// <summary>
        /// The lst element; its children are named after the fields.
        /// </summary>
        public XmlNode XNodeRecord { get; private set; }
    }
}
