using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CVInfoRetrievalService.DataContract
{
    /// <summary>
    /// One schema edit request: the fields, dynamic fields and copy-field rules to send to the
    /// schema API in a single post.
    /// </summary>
    [DataContract]
    public class SchemaRequestWrapper
    {
        /// <summary>
        /// Plain fields to add, replace or delete.
        /// </summary>
        [DataMember]
        public List<FieldRequestWrapper> fieldObjects { get; set; }

        /// <summary>
        /// Dynamic fields (name patterns such as "*_s") to add, replace or delete.
        /// </summary>
        [DataMember]
        public List<FieldRequestWrapper> dynamicFieldObjects { get; set; }

        /// <summary>
        /// Copy-field rules to add or delete.
        /// </summary>
        [DataMember]
        public List<CopyFieldRequestWrapper> copyFieldObjects { get; set; }

        /// <summary>
        /// Language of the index server, handed to the field request builder with every field.
        /// </summary>
        [DataMember]
        public string indexServerLanguage { get; set; }
    }

    /// <summary>
    /// One field of a schema edit request. The option members follow the options of the schema
    /// field operations (SolrIRPlugin.SolrSharpBase.Configuration.BaseFieldObject.Option); a null
    /// option is left out of the request.
    /// </summary>
    [DataContract]
    public class FieldRequestWrapper
    {
        /// <summary>
        /// ADD, UPDATE (replace) or DELETE the field.
        /// </summary>
        [DataMember]
        public ApiOperationType operationType { get; set; }

        /// <summary>
        /// Field name, or the name pattern of a dynamic field.
        /// </summary>
        [DataMember]
        public string fieldName { get; set; }

        /// <summary>
        /// Name of the schema field type.
        /// </summary>
        [DataMember]
        public string fieldType { get; set; }

        /// <summary>
        /// Default value of the field.
        /// </summary>
        [DataMember]
        public string defaultValue { get; set; }

        [DataMember]
        public bool? indexed { get; set; }

        [DataMember]
        public bool? stored { get; set; }

        [DataMember]
        public bool? docValues { get; set; }

        [DataMember]
        public bool? multiValued { get; set; }

        [DataMember]
        public bool? required { get; set; }

        [DataMember]
        public bool? useDocValuesAsStored { get; set; }

        [DataMember]
        public bool? uniqueKey { get; set; }

        [DataMember]
        public bool? large { get; set; }
    }

    /// <summary>
    /// One copy-field rule of a schema edit request: the source field is copied into each
    /// destination field.
    /// </summary>
    [DataContract]
    public class CopyFieldRequestWrapper
    {
        /// <summary>
        /// ADD or DELETE the rule.
        /// </summary>
        [DataMember]
        public ApiOperationType operationType { get; set; }

        /// <summary>
        /// Source field of the rule; a rule without one is skipped.
        /// </summary>
        [DataMember]
        public string sourceFieldName { get; set; }

        /// <summary>
        /// Destination fields of the rule.
        /// </summary>
        [DataMember]
        public List<string> destinationFieldNames { get; set; }
    }
}
