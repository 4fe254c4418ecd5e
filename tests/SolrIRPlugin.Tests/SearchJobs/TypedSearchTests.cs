/*
 * Tests the typed Execute overload, where each SearchType returns a different shape: a
 * CVSearchResp without items, a count string, a facet dictionary, a raw server reply as text, or a
 * suggestion list. Most layers come from SearchDocs. The raw test instead connects to an empty
 * core so that a host ID can be set before Initialize.
 */
using System.Collections.Generic;
using System.Linq;
using databrowseMsg;
using DM2ContentIndexingMsg;
using Newtonsoft.Json.Linq;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.SearchJobs
{
    /// <summary>
    /// Execute(SearchType, ...) gives counts, facet values, raw replies and suggestions.
    /// </summary>
    [Collection("solr")]
    public class TypedSearchTests
    {
        private readonly SolrStandInFixture solr;

        public TypedSearchTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void CountAndFacetTypesAnswerFromTheMatchingDocuments()
        {
            IQueryLayer layer = SearchDocs.Connect(solr);
            layer.AddFacet("CLIENTID", null);
            layer.AddStats(new StatsInfo { statsField = "SIZEINKB" });
            string reports = layer.BuildQuery("EMAIL_SUBJECT", "report");

            // "report" matches a (120) and b (15), so the SIZEINKB stats sum to 135, while the
            // count type returns no items.
            CVSearchResp count = (CVSearchResp)layer.Execute(SearchType.SearchCount, reports, 10, 0);

            Assert.Equal(135, count.facetResults.statsResult.Single().statistics.sum);
            Assert.Null(count.searchResult);
            // ResultCount returns the hit count as a string. FacetResult maps each client value to
            // its count among the matches.
            Assert.Equal("2", layer.Execute(SearchType.ResultCount, reports, 10, 0));
            Assert.Equal(new Dictionary<string, int> { { "2", 1 }, { "3", 1 } }, layer.Execute(SearchType.FacetResult, reports, 10, 0));
            // Both of these types return null for this query.
            Assert.Null(layer.Execute(SearchType.DataCrawler, reports, 10, 0));
            Assert.Null(layer.Execute(SearchType.UPDATEINDEX_DOCS, reports, 10, 0));
        }

        [Fact]
        public void RawTypesReturnTheServersReply()
        {
            HostInfo host = SolrStandInFixture.Host(solr.NewCoreUrl());
            // This ID shows up in the RSS reply after the preview URL prefix, in URL-encoded form.
            host.ID = "7";
            IQueryLayer layer = new SolrQueryLayer();
            Assert.True(layer.Initialize(new List<HostInfo> { host }));
            Docs.Add(layer, new Dictionary<string, string> { { "CONTENTID", "a" }, { "CLIENTID", "2" } }, new Dictionary<string, string> { { "CONTENTID", "b" }, { "CLIENTID", "3" } });
            layer.ExtendedSearchParameters["RSSPrevewUrlPrefix"] = new List<string> { "http://feed/?cloudId=" };
            layer.ExtendedSearchParameters["ExcludeArchiveFileIds"] = new List<string> { "11" };

            // The raw types return the server's reply as a string: JSON for Solr and AA, XML for
            // RSS and RestoreMetadata.
            JObject solrReply = JObject.Parse((string)layer.Execute(SearchType.Solr, "clid:3", 10, 0));
            JObject analyticsReply = JObject.Parse((string)layer.Execute(SearchType.AA, "*:*", 10, 0));
            string rss = (string)layer.Execute(SearchType.RSSFeed, "*:*", 10, 0);
            string restore = (string)layer.Execute(SearchType.RestoreMetadata, "clid:2", 10, 0);

            Assert.Equal("b", (string)solrReply["response"]["docs"].Single()["contentid"]);
            Assert.Equal(2, (int)analyticsReply["response"]["numFound"]);
            Assert.Contains("numFound=\"2\"", rss);
            Assert.Contains("cloudId%3d7", rss);
            Assert.Contains("numFound=\"1\"", restore);
            // The extended parameter reaches the request and is echoed, lowercased, in the reply's
            // parameter list.
            Assert.Contains("<str name=\"excludearchivefileids\">11</str>", restore);
        }

        [Fact]
        public void SuggestionsAreTheFacetValuesMergedWithoutRegardToCase()
        {
            IQueryLayer byPrefix = SearchDocs.Connect(solr);
            IQueryLayer byValue = SearchDocs.Connect(solr);
            // Both flags are switched on so the last assertion can show that the suggestion search
            // turns them off.
            byPrefix.EnableHighlighting = byPrefix.EnableSpellCheck = true;
            byPrefix.AddFacet("EXT_NAME", null);
            byPrefix.AddFacet("FILE_NAME", new StringParameter { name = "re", count = 10 });
            byValue.AddFacet("CLIENTID", new StringParameter { name = "3", count = 10, minCount = 1 });

            // The EXT_NAME values PDF and pdf merge into one entry that keeps PDF, placed ahead of
            // txt and the FILE_NAME prefix match "report".
            List<string> suggestions = (List<string>)byPrefix.Execute(SearchType.SearchSuggestion, "*:*", 10, 0);
            // The OR type returns value-to-count pairs: client 3 holds b and c, which gives 2.
            Dictionary<string, int> counts = (Dictionary<string, int>)byValue.Execute(SearchType.SearchSuggestion_OR, "*:*", 10, 0);

            Assert.Equal(new[] { "PDF", "txt", "report" }, suggestions);
            Assert.Equal(new Dictionary<string, int> { { "3", 2 } }, counts);
            Assert.False(byPrefix.EnableHighlighting || byPrefix.EnableSpellCheck);
        }
    }
}
