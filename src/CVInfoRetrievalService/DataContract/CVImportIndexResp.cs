using System.Runtime.Serialization;
using DM2ContentIndexingMsg;

namespace CVInfoRetrievalService.DataContract
{
    /// <summary>
    /// State of an index import job as reported by the engine.
    /// </summary>
    [DataContract]
    public class CVImportIndexResp
    {
        /// <summary>
        /// Token of the import job, to ask for its state later.
        /// </summary>
        [DataMember]
        public string importJobToken { get; set; }

        [DataMember]
        public long totalItemsToImport { get; set; }

        [DataMember]
        public long itemsImportedSoFar { get; set; }

        [DataMember]
        public long itemsFailedToImport { get; set; }

        [DataMember]
        public SEJobState importJobStatus { get; set; }

        /// <summary>
        /// Null when the job reported no error.
        /// </summary>
        [DataMember]
        public Error error { get; set; }
    }
}
