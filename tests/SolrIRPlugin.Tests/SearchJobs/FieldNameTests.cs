using System;
using System.Collections.Generic;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.SearchJobs
{
    /// <summary>
    /// Client field names translate to index field names and back.
    /// </summary>
    [Collection("solr")]
    public class FieldNameTests
    {
        /// <summary>
        /// Injected by xUnit through the "solr" collection.
        /// </summary>
        private readonly SolrStandInFixture solr;

        public FieldNameTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void AnItemStoredUnderItsIndexingNamesComesBackFromASearch()
        {
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl());
            // The padded id " d1 " comes back from the search as "d1".
            GResultItem budget = new GResultItem
            {
                documentId = " d1 ", sizeKB = 42, clientId = 5, modifiedTime = 1700000000,
                appSpecific = new GAppSpecificResult { eMail = new GEMailResult { subject = "Budget plan", from = "ann" } }
            };
            GResultItem memo = new GResultItem { documentId = "d2", sizeKB = 3, clientId = 6, cloudId = 9 };

            // The returned dictionary is keyed by index field name, as the "mtm" lookup below
            // shows.
            Dictionary<string, string> budgetFields = layer.GetIndexingNameValues(budget);
            Docs.Add(layer, budgetFields, layer.GetIndexingNameValues(memo));
            // Only the budget item has client 5, so a single item matches.
            CVSearchResp response = layer.Execute(layer.BuildQuery("CLIENTID", "5"), 10, 0);

            Assert.Equal("conv", layer.GetDefaultSolrFieldName("EMAIL_SUBJECT"));
            // The instance and static lookups give the same name.
            Assert.Equal("conv", SolrQueryLayer.GetServerFieldName("EMAIL_SUBJECT"));
            // The Unix time 1700000000 is stored as this UTC text.
            Assert.Equal("2023-11-14T22:13:20Z", budgetFields["mtm"]);
            GResultItem found = Assert.Single(response.searchResult.resultItem);
            Assert.Equal("d1", found.documentId);
            Assert.Equal(42, found.sizeKB);
            Assert.Equal(1700000000, found.modifiedTime);
            Assert.Equal("Budget plan", found.appSpecific.eMail.subject);
            Assert.Equal("ann", found.appSpecific.eMail.from);
        }

        [Fact]
        public void UnknownNamesPassThroughACloudIdIsWrittenOnlyWhenSetAndANullItemIsRejected()
        {
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl());

            // A name with no mapping is returned unchanged.
            Assert.Equal("my_custom_s", layer.GetDefaultSolrFieldName("my_custom_s"));
            Assert.Equal("9", layer.GetIndexingNameValues(new GResultItem { documentId = "x", cloudId = 9 })["cloudid"]);
            // An item with no cloudId gets no cloudid key at all.
            Assert.DoesNotContain("cloudid", layer.GetIndexingNameValues(new GResultItem { documentId = "y" }).Keys);
            // A null item throws instead of returning an empty dictionary.
            Assert.Throws<ArgumentNullException>(() => layer.GetIndexingNameValues(null));
        }
    }
}
