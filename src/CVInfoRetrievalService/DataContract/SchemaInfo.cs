using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CVInfoRetrievalService.DataContract
{
    /// <summary>
    /// Schema of a collection as loaded by the searcher, in the shape of a schema edit request
    /// (the operation type of each entry is NONE).
    /// </summary>
    [DataContract]
    public class SchemaInfo
    {
        [DataMember]
        public string uniqueKey { get; set; }

        [DataMember]
        public string defaultSearchField { get; set; }

        [DataMember]
        public List<FieldRequestWrapper> fieldObjects { get; set; }

        [DataMember]
        public List<FieldRequestWrapper> dynamicFieldObjects { get; set; }

        [DataMember]
        public List<CopyFieldRequestWrapper> copyFieldObjects { get; set; }
    }

    /// <summary>
    /// Configuration of a collection as loaded by the searcher, in the shape of a config edit
    /// request (the operation type of each entry is NONE).
    /// </summary>
    [DataContract]
    public class ConfigInfo
    {
        [DataMember]
        public List<ComponentRequestWrapper> componentRequest { get; set; }

        [DataMember]
        public List<PropertyRequestWrapper> propertiesRequest { get; set; }
    }
}
