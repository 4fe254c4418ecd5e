/*
 * Tests that filters, graph and location settings, field lists, sort order, paging, grouping and
 * extended parameters set on an IQueryLayer shape the later searches on the three-document core
 * from SearchDocs. Each layer keeps its settings across its own searches until Initialize() clears
 * them. Every test connects fresh layers through the shared "solr" fixture, so settings on one
 * layer never reach another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DM2ContentIndexingMsg;
using org.apache.solr.SolrSharp.Query;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.SearchJobs
{
    /// <summary>
    /// Filters and settings kept on the layer shape every later search.
    /// </summary>
    [Collection("solr")]
    public class FilterAndSettingTests
    {
        private readonly SolrStandInFixture solr;

        public FilterAndSettingTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void RegisteredFiltersNarrowEveryLaterSearchUntilInitialize()
        {
            IQueryLayer layer = SearchDocs.Connect(solr);

            // Filters add up. Client 3 keeps b and c, and then the range from 10 upward with no
            // upper bound drops c (7 KB), which leaves b (15 KB).
            layer.BuildQueryFilter(layer.BuildQuery("CLIENTID", "3"));
            Assert.Equal("b,c", SearchDocs.Hits(layer, "*:*"));
            layer.BuildQueryFilter(layer.BuildRangeQuery("SIZEINKB", "10", null), "{!cache=false}");
            Assert.Equal("b", SearchDocs.Hits(layer, "*:*"));
            // Initialize() with no hosts drops the registered filters. The post-filter builder
            // returns the clause with CLIENTID mapped to clid, and the URL carries it under a
            // {!cvpostfilter} fq, encoded with lowercase hex.
            layer.Initialize();
            Assert.Equal("(clid:2)", layer.BuildPostQueryFilter("CLIENTID", new List<string> { "2" }, QueryOperator.OR));
            Assert.Equal("a", SearchDocs.Hits(layer, "*:*"));
            Assert.Contains("fq=%7b!cvpostfilter%7d(clid%3a2)", layer.GetSearchUrl("*:*", 10, 0));
            layer.Initialize();
            // A raw clause string can also be registered as the post filter directly.
            layer.BuildPostQueryFilter("clid:3");
            Assert.Equal("b,c", SearchDocs.Hits(layer, "*:*"));
            layer.Initialize();
            // Collapsing on clid keeps the largest SIZEINKB per client: a (120) for client 2, and
            // b (15, over c's 7) for client 3.
            Assert.Equal("{!collapse field=clid sort='szkb desc'}", layer.BuildCollapseQueryFilter("CLIENTID", "SIZEINKB desc"));
            Assert.Equal("a,b", SearchDocs.Hits(layer, "*:*"));
        }

        [Fact]
        public void GraphAndLocationSettingsApplyToTheSearch()
        {
            IQueryLayer children = SearchDocs.Connect(solr);
            IQueryLayer rooted = SearchDocs.Connect(solr);
            IQueryLayer nearParis = SearchDocs.Connect(solr);

            // children starts from a and follows PARENT_GUID to CONTENTID without the root, which
            // reaches b (parent a) and c (parent b). rooted keeps the root and stops at depth 1,
            // giving a and b, and it switches the request to the lucene parser.
            Assert.True(children.AddGraphQueryParameter("PARENT_GUID", "CONTENTID", "contentid:a", false));
            Assert.True(rooted.AddGraphQueryParameter("PARENT_GUID", "CONTENTID", "", true, 1));
            // Of the three locations, only a (48.85,2.35) lies within the 100 distance of this
            // point.
            nearParis.SetLocationParameters("GEO_LOCATION", "48.8", "2.3", 100);

            Assert.Equal("b,c", SearchDocs.Hits(children, "*:*"));
            Assert.Equal("a,b", SearchDocs.Hits(rooted, "contentid:a"));
            Assert.Contains("defType=lucene", rooted.GetSearchUrl("contentid:a", 10, 0));
            Assert.Equal("a", SearchDocs.Hits(nearParis, "*:*"));
            // An empty from-field makes AddGraphQueryParameter throw a plain Exception instead of
            // returning false.
            Assert.Throws<Exception>(() => children.AddGraphQueryParameter("", "CONTENTID", "contentid:a", true));
        }

        [Fact]
        public void FieldsSortFieldsAndPagingShapeTheItems()
        {
            IQueryLayer layer = SearchDocs.Connect(solr);
            layer.Fields = new List<string> { "CONTENTID", "SIZEINKB" };
            // Descending SIZEINKB orders the documents a (120), b (15), c (7). A page of 2 from 0
            // gives a,b, and from 2 gives c alone, while totalHits still reads 3.
            layer.SortFields = new Dictionary<string, int> { { "SIZEINKB", (int)SortOrder.Descending } };

            CVSearchResp firstPage = layer.Execute("*:*", 2, 0);
            CVSearchResp secondPage = layer.Execute("*:*", 2, 2);

            Assert.Equal(new[] { "a", "b" }, firstPage.searchResult.resultItem.Select(i => i.documentId));
            Assert.Equal("c", Assert.Single(secondPage.searchResult.resultItem).documentId);
            Assert.Equal(3, secondPage.proccessingInfo.totalHits);
            Assert.Equal(120, firstPage.searchResult.resultItem[0].sizeKB);
            // EMAIL_SUBJECT is not in Fields, so the subject comes back null.
            Assert.Null(firstPage.searchResult.resultItem[0].appSpecific?.eMail?.subject);
        }

        [Fact]
        public void GroupingCountsGroupsAndExtendedParametersReachTheRequest()
        {
            IQueryLayer layer = SearchDocs.Connect(solr);

            layer.GroupingParameter = new Dictionary<string, string> { { "GROUP_RESULTS_BY", "CLIENTID" } };
            // Grouping by client counts groups, not documents, so clients 2 and 3 give 2.
            Assert.Equal(2, layer.Execute("*:*", 10, 0).proccessingInfo.totalHits);
            layer.GroupingParameter["GROUP_FLAT_RESULTS"] = "true";
            // Flat grouping returns one document per client.
            Assert.Equal("a,b", SearchDocs.Hits(layer, "*:*"));
            layer.GroupingParameter = null;
            // Grouping is cleared first. dataTypeKey 2 then keeps only c, and the routing key
            // reaches the URL lowercased with a trailing "!".
            layer.ExtendedSearchParameters["dataTypeKey"] = new List<string> { "2" };
            layer.ExtendedSearchParameters["routingKey"] = new List<string> { "Tenant" };
            Assert.Equal("c", SearchDocs.Hits(layer, "*:*"));
            Assert.Contains("_route_=tenant!", layer.GetSearchUrl("*:*", 10, 0));
        }
    }
}
