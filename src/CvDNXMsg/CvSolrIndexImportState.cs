using DM2ContentIndexingMsg;

namespace CvDNXMsg
{
    /// <summary>
    /// State of an index import, as Solr's import handler reports it (XML, see XmlManagedMsg.XMLDecoder).
    /// </summary>
    public class CvSolrIndexImportState
    {
        /// <summary>Token of the import job.</summary>
        public string importToken { get; set; }
        /// <summary>Number of documents to import.</summary>
        public long totalDocs { get; set; }
        /// <summary>Number of documents imported.</summary>
        public long succeededDocs { get; set; }
        /// <summary>Number of documents that failed.</summary>
        public long failedDocs { get; set; }
        /// <summary>State of the job.</summary>
        public SEJobState importJobState { get; set; }
        /// <summary>Error of the job; null or code 0 when there is none.</summary>
        public Error error { get; set; }
    }
}
