using System.Runtime.Serialization;

namespace Pelvevel.InfoRetrieval
{
    /// <summary>
    /// A facet of a query refinement. IRQueryFacetComparer treats two facets as equal when their
    /// ID, Name or FriendlyName match and hashes them by ToString(); ToString() is therefore left
    /// as the type name, so every facet has the same hash and the "any field matches" equality
    /// stays consistent.
    /// </summary>
    [DataContract]
    public class IRQueryFacet
    {
        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string FriendlyName { get; set; }
    }
}
