using System;
using System.Collections.Generic;
using System.Linq;
using CVInfoRetrievalService.DataContract;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.SchemaJobs
{
    /// <summary>
    /// Schema reads and edits through IQueryLayer in cloud mode.
    /// </summary>
    [Collection("solr")]
    public class EditSchemaTests
    {
        /// <summary>
        /// Injected by xUnit through the "solr" collection.
        /// </summary>
        private readonly SolrStandInFixture solr;

        public EditSchemaTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void AddedFieldsAreInTheSchemaTheNextInitializeLoads()
        {
            string core = solr.NewCoreUrl();
            IQueryLayer layer = ConnectCloud(core);

            // One request carries all three kinds of edit.
            SchemaOperationResponse response = layer.EditSchema(new SchemaRequestWrapper
            {
                fieldObjects = new List<FieldRequestWrapper>
                {
                    new FieldRequestWrapper { operationType = ApiOperationType.ADD, fieldName = "project", fieldType = "string", stored = true },
                    new FieldRequestWrapper { operationType = ApiOperationType.ADD, fieldName = "budget", fieldType = "plong", stored = true, docValues = true }
                },
                dynamicFieldObjects = new List<FieldRequestWrapper>
                {
                    new FieldRequestWrapper { operationType = ApiOperationType.ADD, fieldName = "*_note", fieldType = "text_general", multiValued = true }
                },
                copyFieldObjects = new List<CopyFieldRequestWrapper>
                {
                    new CopyFieldRequestWrapper { operationType = ApiOperationType.ADD, sourceFieldName = "project", destinationFieldNames = new List<string> { "content", "spell" } }
                }
            });

            Assert.Null(response.error);
            SchemaInfo schema = ConnectCloud(core).GetSchema();
            // The uniqueKey comes from the core's existing schema; no edit here touches it.
            Assert.Equal("contentid", schema.uniqueKey);
            Assert.True(schema.fieldObjects.Single(f => f.fieldName == "project").stored);
            FieldRequestWrapper budget = schema.fieldObjects.Single(f => f.fieldName == "budget");
            Assert.Equal("plong", budget.fieldType);
            Assert.True(budget.docValues);
            // The request never set indexed, and it reads back false.
            Assert.False(budget.indexed);
            Assert.True(schema.dynamicFieldObjects.Single(f => f.fieldName == "*_note").multiValued);
            // Copy-field destinations come back in the order they were given.
            Assert.Equal(new[] { "content", "spell" }, schema.copyFieldObjects.Single(c => c.sourceFieldName == "project").destinationFieldNames);
        }

        [Fact]
        public void ReplaceAndDeleteOperationsOfEveryKindApplyInOneRequest()
        {
            string core = solr.NewCoreUrl();

            // Mixes UPDATE, ADD and DELETE operations across all three kinds in one request.
            SchemaOperationResponse response = ConnectCloud(core).EditSchema(new SchemaRequestWrapper
            {
                fieldObjects = new List<FieldRequestWrapper>
                {
                    new FieldRequestWrapper { operationType = ApiOperationType.UPDATE, fieldName = "teaser", fieldType = "string", defaultValue = "none", required = true },
                    new FieldRequestWrapper { operationType = ApiOperationType.ADD, fieldName = " ", fieldType = "string" },
                    new FieldRequestWrapper { operationType = ApiOperationType.DELETE, fieldName = "xheader" }
                },
                dynamicFieldObjects = new List<FieldRequestWrapper>
                {
                    new FieldRequestWrapper { operationType = ApiOperationType.UPDATE, fieldName = "*_b", fieldType = "string", stored = true },
                    new FieldRequestWrapper { operationType = ApiOperationType.DELETE, fieldName = "*_f" }
                },
                copyFieldObjects = new List<CopyFieldRequestWrapper>
                {
                    new CopyFieldRequestWrapper { operationType = ApiOperationType.DELETE, sourceFieldName = "conv", destinationFieldNames = new List<string> { "spell" } },
                    new CopyFieldRequestWrapper { operationType = ApiOperationType.ADD, sourceFieldName = "", destinationFieldNames = new List<string> { "spell" } }
                }
            });

            Assert.Null(response.error);
            SchemaInfo schema = ConnectCloud(core).GetSchema();
            // "teaser" already exists in a fresh core, since UPDATE succeeds on it here.
            FieldRequestWrapper teaser = schema.fieldObjects.Single(f => f.fieldName == "teaser");
            Assert.Equal(("string", "none", true, false), (teaser.fieldType, teaser.defaultValue, teaser.required, teaser.stored));
            Assert.DoesNotContain(schema.fieldObjects, f => f.fieldName == "xheader");
            FieldRequestWrapper flag = schema.dynamicFieldObjects.Single(f => f.fieldName == "*_b");
            Assert.Equal(("string", true), (flag.fieldType, flag.stored));
            Assert.DoesNotContain(schema.dynamicFieldObjects, f => f.fieldName == "*_f");
            Assert.Equal(new[] { "content", "conv_sort" }, schema.copyFieldObjects.Single(c => c.sourceFieldName == "conv").destinationFieldNames);
        }

        [Fact]
        public void ARefusedEditComesBackAsErrorWithTheServersMessages()
        {
            string core = solr.NewCoreUrl();

            SchemaOperationResponse response = ConnectCloud(core).EditSchema(new SchemaRequestWrapper
            {
                fieldObjects = new List<FieldRequestWrapper>
                {
                    new FieldRequestWrapper { operationType = ApiOperationType.ADD, fieldName = "project", fieldType = "nosuchtype" },
                    new FieldRequestWrapper { operationType = ApiOperationType.ADD, fieldName = "teaser", fieldType = "string" }
                }
            });

            // Both field additions fail, so custom holds two server messages in request order.
            // "teaser" fails because it already exists, as the UPDATE test above relies on.
            Assert.Equal(12605, response.error.errorCode);
            Assert.Equal(2, response.custom.Count);
            Assert.Contains("nosuchtype", response.custom[0]);
            Assert.Contains("teaser", response.custom[1]);
        }

        [Fact]
        public void SchemaAndConfigOperationsAreRefusedOutsideCloudMode()
        {
            // Connect leaves IsCloud unset, so this layer is not in cloud mode.
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl());

            Assert.Throws<NotSupportedException>(() => layer.GetSchema());
            Assert.Throws<NotSupportedException>(() => layer.GetSolrConfig());
            Assert.Throws<NotSupportedException>(() => layer.EditSchema(new SchemaRequestWrapper()));
            Assert.Throws<NotSupportedException>(() => layer.EditConfig(new ConfigRequestWrapper()));
        }

        /// <summary>
        /// Marks the host as cloud before Initialize, and asserts that Initialize succeeds so a
        /// failed connection shows up here rather than in a later call.
        /// </summary>
        internal static IQueryLayer ConnectCloud(string coreUrl)
        {
            HostInfo host = SolrStandInFixture.Host(coreUrl);
            host.IsCloud = true;
            IQueryLayer layer = new SolrQueryLayer();
            Assert.True(layer.Initialize(new List<HostInfo> { host }));
            return layer;
        }
    }
}
