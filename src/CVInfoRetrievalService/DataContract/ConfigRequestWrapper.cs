using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CVInfoRetrievalService.DataContract
{
    /// <summary>
    /// One config edit request: the components and properties to send to the config API in a
    /// single post.
    /// </summary>
    [DataContract]
    public class ConfigRequestWrapper
    {
        [DataMember]
        public List<ComponentRequestWrapper> componentRequest { get; set; }

        [DataMember]
        public List<PropertyRequestWrapper> propertiesRequest { get; set; }
    }

    /// <summary>
    /// One component of a config edit request (a request handler, search component, ...).
    /// </summary>
    [DataContract]
    public class ComponentRequestWrapper
    {
        /// <summary>
        /// Kind of component; its name goes into the operation name, e.g. "ADD-SEARCHCOMPONENT".
        /// </summary>
        [DataMember]
        public ConfigComponentName componentName { get; set; }

        /// <summary>
        /// ADD, UPDATE or DELETE the component.
        /// </summary>
        [DataMember]
        public ApiOperationType operationType { get; set; }

        /// <summary>
        /// JSON object text of the component definition, sent as the operation's value.
        /// </summary>
        [DataMember]
        public string componentValue { get; set; }
    }

    /// <summary>
    /// One property of a config edit request.
    /// </summary>
    [DataContract]
    public class PropertyRequestWrapper
    {
        /// <summary>
        /// USER_DEFINED or DEFAULT property; picks the user-property or the property operation.
        /// </summary>
        [DataMember]
        public ConfigPropertyType propertyType { get; set; }

        /// <summary>
        /// ADD or UPDATE set the property, DELETE unsets it.
        /// </summary>
        [DataMember]
        public ApiOperationType operationType { get; set; }

        [DataMember]
        public string propertyName { get; set; }

        [DataMember]
        public string propertyValue { get; set; }
    }
}
