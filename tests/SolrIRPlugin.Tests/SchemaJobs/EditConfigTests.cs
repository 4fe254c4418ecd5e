using System.Collections.Generic;
using System.Linq;
using CVInfoRetrievalService.DataContract;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.SchemaJobs
{
    /// <summary>
    /// Config reads and edits through IQueryLayer in cloud mode.
    /// </summary>
    [Collection("solr")]
    public class EditConfigTests
    {
        /// <summary>
        /// The fixture is injected by xUnit through the "solr" collection.
        /// </summary>
        private readonly SolrStandInFixture solr;

        public EditConfigTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void AddedComponentsAndPropertiesAreInTheConfigTheNextInitializeLoads()
        {
            string core = solr.NewCoreUrl();

            // ConnectCloud is borrowed from EditSchemaTests because config operations are refused
            // unless the host is marked as cloud.
            SchemaOperationResponse response = EditSchemaTests.ConnectCloud(core).EditConfig(new ConfigRequestWrapper
            {
                componentRequest = new List<ComponentRequestWrapper>
                {
                    Component(ConfigComponentName.SEARCHCOMPONENT, ApiOperationType.ADD, "{\"name\":\"suggest\",\"class\":\"solr.SuggestComponent\"}"),
                    Component(ConfigComponentName.REQUESTHANDLER, ApiOperationType.ADD, "{\"name\":\"/suggest\",\"class\":\"solr.SearchHandler\"}")
                },
                propertiesRequest = new List<PropertyRequestWrapper>
                {
                    Property(ApiOperationType.ADD, "owner", "legal"),
                    Property(ApiOperationType.ADD, "region", "emea")
                }
            });

            Assert.Null(response.error);
            // A new layer is initialized for the read, so the check covers what a later Initialize
            // loads.
            ConfigInfo config = EditSchemaTests.ConnectCloud(core).GetSolrConfig();
            // Component values are JSON text, so the name is parsed out. Ordinal sorting makes the
            // check independent of return order, and "/suggest" sorts first because '/' comes
            // before 's'.
            Assert.Equal(new[] { "/suggest", "suggest" }, config.componentRequest.Select(c => (string)Newtonsoft.Json.Linq.JObject.Parse(c.componentValue)["name"]).OrderBy(n => n, System.StringComparer.Ordinal));
            Assert.Equal(ConfigComponentName.SEARCHCOMPONENT, config.componentRequest.Single(c => c.componentValue.Contains("SuggestComponent")).componentName);
            // Properties are expected back in the order they were added.
            Assert.Equal(new[] { "owner=legal", "region=emea" }, config.propertiesRequest.Select(p => p.propertyName + "=" + p.propertyValue));
        }

        [Fact]
        public void UpdateAndUnsetApplyAndARefusedEditComesBackAsError()
        {
            string core = solr.NewCoreUrl();
            IQueryLayer layer = EditSchemaTests.ConnectCloud(core);
            // Seeds one component and two properties; this call's result is not checked.
            layer.EditConfig(new ConfigRequestWrapper
            {
                componentRequest = new List<ComponentRequestWrapper> { Component(ConfigComponentName.SEARCHCOMPONENT, ApiOperationType.ADD, "{\"name\":\"suggest\",\"class\":\"a\"}") },
                propertiesRequest = new List<PropertyRequestWrapper> { Property(ApiOperationType.ADD, "owner", "legal"), Property(ApiOperationType.ADD, "region", "emea") }
            });

            // An UPDATE replaces the whole component value, and a property DELETE needs no value.
            SchemaOperationResponse updated = layer.EditConfig(new ConfigRequestWrapper
            {
                componentRequest = new List<ComponentRequestWrapper> { Component(ConfigComponentName.SEARCHCOMPONENT, ApiOperationType.UPDATE, "{\"name\":\"suggest\",\"class\":\"b\"}") },
                propertiesRequest = new List<PropertyRequestWrapper> { Property(ApiOperationType.UPDATE, "owner", "audit"), Property(ApiOperationType.DELETE, "region", null) }
            });
            // Both operations target a handler and a property that do not exist.
            SchemaOperationResponse refused = layer.EditConfig(new ConfigRequestWrapper
            {
                componentRequest = new List<ComponentRequestWrapper> { Component(ConfigComponentName.REQUESTHANDLER, ApiOperationType.UPDATE, "{\"name\":\"/missing\",\"class\":\"c\"}") },
                propertiesRequest = new List<PropertyRequestWrapper> { Property(ApiOperationType.DELETE, "nosuchproperty", null) }
            });
            // A component value that is not JSON.
            SchemaOperationResponse notJson = layer.EditConfig(new ConfigRequestWrapper
            {
                componentRequest = new List<ComponentRequestWrapper> { Component(ConfigComponentName.REQUESTHANDLER, ApiOperationType.ADD, "name=/broken") }
            });

            Assert.Null(updated.error);
            ConfigInfo config = EditSchemaTests.ConnectCloud(core).GetSolrConfig();
            // Only the updated component remains, with class "b" in place of "a".
            Assert.Equal("{\"name\":\"suggest\",\"class\":\"b\"}", config.componentRequest.Single().componentValue);
            Assert.Equal("owner=audit", config.propertiesRequest.Select(p => p.propertyName + "=" + p.propertyValue).Single());
            // A refused edit returns code 12605 with one message per failed operation in custom,
            // in request order.
            Assert.Equal(12605, refused.error.errorCode);
            Assert.Equal(2, refused.custom.Count);
            Assert.Contains("/missing", refused.custom[0]);
            Assert.Contains("nosuchproperty", refused.custom[1]);
            // The non-JSON value is reported with a different code, 12608.
            Assert.Equal(12608, notJson.error.errorCode);
        }

        private static ComponentRequestWrapper Component(ConfigComponentName name, ApiOperationType operation, string value)
        {
            return new ComponentRequestWrapper { componentName = name, operationType = operation, componentValue = value };
        }

        private static PropertyRequestWrapper Property(ApiOperationType operation, string name, string value)
        {
            // Every property built here is USER_DEFINED.
            return new PropertyRequestWrapper { propertyType = ConfigPropertyType.USER_DEFINED, operationType = operation, propertyName = name, propertyValue = value };
        }
    }
}
