using System.Runtime.Serialization;

namespace Pelvevel.InfoRetrieval
{
    /// <summary>
    /// One bin (value) of a facet. IRFacetBinComparer treats two bins as equal when their ID, Name
    /// or a set friendlyName match and hashes them by ToString(); ToString() is therefore left as the
    /// type name, so every bin has the same hash.
    /// </summary>
    [DataContract]
    public class IRFacetBin
    {
        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string friendlyName { get; set; }
    }
}
