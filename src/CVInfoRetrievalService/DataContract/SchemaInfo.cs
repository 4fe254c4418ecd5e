using System.Runtime.Serialization;

namespace CVInfoRetrievalService.DataContract
{
    /// <summary>
    /// Schema of a collection as loaded by the searcher, in the shape of a schema edit request
    /// (the operation type of each entry is NONE).
    /// </summary>
    [DataContract]
    public class SchemaInfo : SchemaRequestWrapper
    {
        [DataMember]
        public string uniqueKey { get; set; }

        [DataMember]
        public string defaultSearchField { get; set; }
    }

    /// <summary>
    /// Configuration of a collection as loaded by the searcher, in the shape of a config edit
    /// request (the operation type of each entry is NONE).
    /// </summary>
    [DataContract]
    public class ConfigInfo : ConfigRequestWrapper
    {
    }
}
