using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CVInfoRetrievalService.DataContract;
using SolrIRPlugin.SolrSharpBase.Configuration;

namespace org.apache.solr.SolrSharp.Configuration
{
    /// <summary>
    /// The config of one core, read from the Config API reply ({"config":{...}}).
    /// </summary>
    public class SolrConfig
    {
        private const string HIGHLIGHT_PRE = "hl.simple.pre";
        private const string HIGHLIGHT_POST = "hl.simple.post";
        private const string USER_PROPERTIES = "userProps";

        private readonly JObject config;

        internal SolrConfig(JObject configReply)
        {
            config = (JObject)configReply["config"];
            JProperty pre = FindProperty(HIGHLIGHT_PRE);
            JProperty post = FindProperty(HIGHLIGHT_POST);
            if (pre != null && post != null)
            {
                HighlightText = new Tuple<string, string>((string)pre.Value, (string)post.Value);
            }
        }

        /// <summary>
        /// Highlight markup (hl.simple.pre, hl.simple.post) configured on the core; null when the
        /// config sets none.
        /// </summary>
        public Tuple<string, string> HighlightText { get; private set; }

        /// <summary>
        /// The config as the service's ConfigInfo: every component of the kinds ConfigComponentName
        /// names (requestHandler, searchComponent, ...) and every user property, as edit requests
        /// of operation type NONE.
        /// </summary>
        public ConfigInfo CustomConfigInfo
        {
            get
            {
                ConfigInfo info = new ConfigInfo
                {
                    componentRequest = new List<ComponentRequestWrapper>(),
                    propertiesRequest = new List<PropertyRequestWrapper>()
                };
                foreach (ConfigComponentName kind in Enum.GetValues(typeof(ConfigComponentName)))
                {
                    JObject components = config.Properties()
                        .Where(p => string.Equals(p.Name, kind.ToString(), StringComparison.OrdinalIgnoreCase))
                        .Select(p => p.Value as JObject)
                        .FirstOrDefault();
                    if (components != null)
                    {
                        info.componentRequest.AddRange(components.Properties().Select(c => new ComponentRequestWrapper
                        {
                            componentName = kind,
                            operationType = ApiOperationType.NONE,
                            componentValue = c.Value.ToString(Formatting.None)
                        }));
                    }
                }
                JObject userProperties = config[USER_PROPERTIES] as JObject;
                if (userProperties != null)
                {
                    info.propertiesRequest.AddRange(userProperties.Properties().Select(p => new PropertyRequestWrapper
                    {
                        propertyType = ConfigPropertyType.USER_DEFINED,
                        operationType = ApiOperationType.NONE,
                        propertyName = p.Name,
                        propertyValue = (string)p.Value
                    }));
                }
                return info;
            }
        }

        /// <summary>
        /// The Config API operation for a component request (ADD-/UPDATE-&lt;component&gt; with the
        /// request's JSON); null for other operation types.
        /// </summary>
        public JProperty BuildComponentRequest(ComponentRequestWrapper component)
        {
            if (component.operationType == ApiOperationType.ADD)
            {
                return new AddComponent(component.componentName, JObject.Parse(component.componentValue)).GetJson();
            }
            if (component.operationType == ApiOperationType.UPDATE)
            {
                return new UpdateComponent(component.componentName, JObject.Parse(component.componentValue)).GetJson();
            }
            return null;
        }

        /// <summary>
        /// The Config API operation for a property request: set-(user-)property for add and
        /// update, unset-(user-)property for delete; null otherwise.
        /// </summary>
        public JProperty BuildPropertyRequest(PropertyRequestWrapper property)
        {
            if (property.operationType == ApiOperationType.ADD || property.operationType == ApiOperationType.UPDATE)
            {
                return new SetPropertyType(property.propertyType) { Name = property.propertyName, Value = property.propertyValue }.GetJson();
            }
            if (property.operationType == ApiOperationType.DELETE)
            {
                return new UnSetPropertyType(property.propertyType) { Name = property.propertyName }.GetJson();
            }
            return null;
        }

        private JProperty FindProperty(string name)
        {
            return config.Descendants().OfType<JProperty>().FirstOrDefault(p => p.Name == name);
        }
    }
}
