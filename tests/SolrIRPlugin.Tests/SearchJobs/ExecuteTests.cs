using System.Collections.Generic;
using System.Linq;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.SearchJobs
{
    /// <summary>
    /// A search through IQueryLayer.Execute returns the matching documents with their mapped properties,
    /// highlighted when asked.
    /// </summary>
    [Collection("solr")]
    public class ExecuteTests
    {
        /// <summary>
        /// Injected by xUnit through the "solr" collection.
        /// </summary>
        private readonly SolrStandInFixture solr;

        public ExecuteTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void ExecuteReturnsTheMatchingItemsWithTheirMappedProperties()
        {
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl());
            // Three documents on a fresh core; two of the subjects contain "report".
            Docs.Add(layer,
                new Dictionary<string, string> { { "CONTENTID", "a" }, { "EMAIL_SUBJECT", "Quarterly report" }, { "SIZEINKB", "120" }, { "CLIENTID", "2" } },
                new Dictionary<string, string> { { "CONTENTID", "b" }, { "EMAIL_SUBJECT", "Annual report" }, { "SIZEINKB", "15" }, { "CLIENTID", "3" } },
                new Dictionary<string, string> { { "CONTENTID", "c" }, { "EMAIL_SUBJECT", "Holiday plans" }, { "SIZEINKB", "7" }, { "CLIENTID", "3" } });

            CVSearchResp response = layer.Execute(layer.BuildQuery("EMAIL_SUBJECT", "report"), 10, 0);

            // "Holiday plans" does not match, so the total is 2.
            Assert.Equal(2, response.proccessingInfo.totalHits);
            GResultItem quarterly = response.searchResult.resultItem.Single(i => i.documentId == "a");
            Assert.Equal("Quarterly report", quarterly.appSpecific.eMail.subject);
            // The text values "120" and "2" come back as the numeric sizeKB and clientId.
            Assert.Equal(120, quarterly.sizeKB);
            Assert.Equal(2, quarterly.clientId);
        }

        [Fact]
        public void HighlightingMarksTheQueryTermsInTheHtmlFieldsOnly()
        {
            // Uses the shared SearchDocs data, where document "a" has the subject "Quarterly
            // report".
            IQueryLayer layer = SearchDocs.Connect(solr);
            layer.EnableHighlighting = true;
            GResultItem highlighted = layer.Execute(layer.BuildQuery("EMAIL_SUBJECT", "report"), 10, 0).searchResult.resultItem.Single(i => i.documentId == "a");
            // The flag is switched on the same layer and takes effect on the next Execute.
            layer.EnableHighlighting = false;
            GResultItem plain = layer.Execute(layer.BuildQuery("EMAIL_SUBJECT", "report"), 10, 0).searchResult.resultItem.Single(i => i.documentId == "a");

            // Markup appears only in subjectHTML, while subject stays plain.
            Assert.Equal("Quarterly <em>report</em>", highlighted.appSpecific.eMail.subjectHTML);
            Assert.Equal("Quarterly report", highlighted.appSpecific.eMail.subject);
            // Without highlighting, subjectHTML holds the plain text.
            Assert.Equal("Quarterly report", plain.appSpecific.eMail.subjectHTML);
        }
    }
}
