using System.Runtime.Serialization;
using DM2ContentIndexingMsg;

namespace Pelvevel.InfoRetrieval
{
    /// <summary>
    /// Result items and processing info one engine returned for a query.
    /// </summary>
    [DataContract]
    public class ResponsePerEngine
    {
        [DataMember]
        public GResultItems resultItems { get; set; }

        [DataMember]
        public GProcessingInfo proccessingInfo { get; set; }
    }
}
