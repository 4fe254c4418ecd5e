using System.Runtime.Serialization;

namespace Pelvevel.InfoRetrieval
{
    /// <summary>
    /// One search context (engine) of a search container, with the processing info and query
    /// refinement the container hands to it.
    /// </summary>
    [DataContract]
    public class IRContextInfo
    {
        [DataMember]
        public string Identifier { get; set; }

        [DataMember]
        public QueryProcessingInfo ProcessingInfo { get; set; }

        [DataMember]
        public IRQueryRefinement QueryModifications { get; set; }
    }
}
