/*
 * Requests facets and statistics alongside searches over the shared SearchDocs data and checks the
 * counts, sums and buckets that come back. Facet and stats requests are registered on a layer
 * before Execute and removed with RemoveFacet and RemoveStats. Separate layers keep differing
 * facet settings apart. Selected values, custom and bucketed ranges, dates, a default date facet
 * and JSON facets with sub-facets are covered, and JSON facets only return data when
 * EnableJSONFacets is set.
 */
using System.Collections.Generic;
using System.Linq;
using databrowseMsg;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.SearchJobs
{
    /// <summary>
    /// Facet counts and statistics computed from the stored documents come back with a search.
    /// </summary>
    [Collection("solr")]
    public class FacetAndStatsTests
    {
        /// <summary>
        /// Injected by xUnit through the "solr" collection.
        /// </summary>
        private readonly SolrStandInFixture solr;

        public FacetAndStatsTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void FacetCountsAndStatisticsComeBackWithTheSearch()
        {
            IQueryLayer layer = SearchDocs.Connect(solr);
            layer.EnableFacetQuery = true;
            // Sums SIZEINKB overall and per CLIENTID value.
            StatsInfo size = new StatsInfo { statsField = "SIZEINKB", statsGroup = new List<StatsGroup> { new StatsGroup { groupName = "CLIENTID" } } };
            layer.AddFacet("CLIENTID", null);
            layer.AddStats(size);

            CVSearchResp response = layer.Execute("*:*", 10, 0);
            // Removing the facet and stats on the same layer means the next search returns
            // neither.
            layer.RemoveFacet("CLIENTID");
            layer.RemoveStats(size);
            CVSearchResp plain = layer.Execute("*:*", 10, 0);

            FacetInfo clients = Assert.Single(response.facetResults.facetResult);
            Assert.Equal("CLIENTID", clients.name);
            // Buckets are ordered by count, highest first: client 3 has two documents and client 2
            // has one.
            Assert.Equal(new[] { "3:2", "2:1" }, clients.stringParameter.Select(p => p.name + ":" + p.count));
            StatsInfo stats = Assert.Single(response.facetResults.statsResult);
            // Overall sum 142 is client 2's 120 plus client 3's 22.
            Assert.Equal(142, stats.statistics.sum);
            Assert.Equal(120, stats.statistics.max);
            Assert.Equal(new[] { "2:120", "3:22" }, stats.statsGroup.Single().groupItem.Select(g => g.groupItemName + ":" + g.statistics.sum));
            // facetResults itself may be null, hence the null-conditional access.
            Assert.Null(plain.facetResults?.facetResult);
            Assert.Null(plain.facetResults?.statsResult);
        }

        [Fact]
        public void SelectedValuesFilterButKeepTheOtherCountsAndCustomRangesIncludeTheirEnd()
        {
            // Three layers, so each facet setting is tested on its own.
            IQueryLayer selected = SearchDocs.Connect(solr);
            IQueryLayer custom = SearchDocs.Connect(solr);
            IQueryLayer bucket = SearchDocs.Connect(solr);
            selected.EnableFacetQuery = custom.EnableFacetQuery = bucket.EnableFacetQuery = true;
            // A selected value filters the hits to client 3 (b, c), yet the bucket list still
            // shows client 2, marked unselected.
            selected.AddFacet("CLIENTID", new StringParameter { name = "3", selected = true });
            // Custom range 10 to 120 matches a (120) and b (15) but not c (7), so the end is
            // included.
            custom.AddFacet("SIZEINKB", new RangeParameter { start = 10, end = 120, custom = true });
            // The same bounds without custom match only b, so 120 falls outside a non-custom
            // bucket.
            bucket.AddFacet("SIZEINKB", new RangeParameter { start = 10, end = 120 });

            CVSearchResp selectedResponse = selected.Execute("*:*", 10, 0);
            CVSearchResp customResponse = custom.Execute("*:*", 10, 0);

            Assert.Equal("b,c", SearchDocs.Ids(selectedResponse));
            Assert.Equal(new[] { "3:2:True", "2:1:False" }, selectedResponse.facetResults.facetResult.Single().stringParameter.Select(p => p.name + ":" + p.count + ":" + p.selected));
            Assert.Equal("a,b", SearchDocs.Ids(customResponse));
            RangeParameter range = customResponse.facetResults.facetResult.Single().rangeParameter.Single(r => r.custom);
            Assert.Equal(new long[] { 10, 120, 2 }, new[] { range.start, range.end, range.count });
            Assert.Equal("b", SearchDocs.Hits(bucket, "*:*"));
        }

        [Fact]
        public void ADateFacetCountsTheDocumentsInItsRange()
        {
            IQueryLayer layer = SearchDocs.Connect(solr);
            layer.EnableFacetQuery = true;
            // Documents a and b fall within these Unix-second bounds and c does not; both bounds
            // come back unchanged with count 2.
            layer.AddFacet("MODIFIEDTIME", new DateParameter { startUnixDate = 1672531200, endUnixDate = 1735689599, custom = true });

            CVSearchResp response = layer.Execute("*:*", 10, 0);

            Assert.Equal("a,b", SearchDocs.Ids(response));
            DateParameter range = response.facetResults.facetResult.Single().dateParameter.Single(d => d.custom);
            Assert.Equal(new long[] { 1672531200, 1735689599, 2 }, new[] { range.startUnixDate, range.endUnixDate, range.count });
        }

        [Fact]
        public void TodaysItemsCountInTheNewestModifiedTimeBucketAndNegativeStatisticsParse()
        {
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl());
            // A single document on a fresh core, modified now in UTC, with a negative size.
            Docs.Add(layer, new Dictionary<string, string> { { "CONTENTID", "t" }, { "SIZEINKB", "-30" }, { "MODIFIEDTIME", System.DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'") } });
            layer.EnableFacetQuery = true;
            // Given in different casing from MODIFIEDTIME, with no parameter, and still yields
            // date buckets. The newest bucket, with a one-day gap, holds today's document.
            layer.AddFacet("ModifiedTime", null);
            layer.AddStats(new StatsInfo { statsField = "SIZEINKB" });

            CVSearchResp response = layer.Execute("*:*", 10, 0);

            Assert.Contains(response.facetResults.facetResult.Single().dateParameter, d => d.gapInDays == 1 && d.count == 1);
            // The negative value is read back as the minimum, -30.
            Assert.Equal(-30, response.facetResults.statsResult.Single().statistics.min);
        }

        [Fact]
        public void JsonFacetsAndStatsNeedEnableJsonFacets()
        {
            IQueryLayer json = SearchDocs.Connect(solr);
            IQueryLayer classic = SearchDocs.Connect(solr);
            json.EnableFacetQuery = classic.EnableFacetQuery = true;
            json.EnableJSONFacets = true;
            // Each CLIENTID bucket gets DATA_TYPE counts and EXT_NAME counts restricted to "pdf".
            json.AddFacet(new FacetInfo { name = "CLIENTID", count = 5, advOptions = new FacetInfoAdvOptions { subFacets = new List<FacetInfo>
            {
                new FacetInfo { name = "DATA_TYPE", count = 5 },
                new FacetInfo { name = "EXT_NAME", stringParameter = new List<StringParameter> { new StringParameter { name = "pdf" } } }
            } } });
            json.AddStats(new StatsInfo { statsField = "SIZEINKB" });
            // The classic layer lacks EnableJSONFacets, and the last assertion expects it to get
            // no facet results.
            classic.AddFacet(new FacetInfo { name = "CLIENTID", count = 5 });

            CVSearchResp response = json.Execute("*:*", 10, 0);

            Assert.Equal(new[] { "3:2", "2:1" }, response.facetResults.facetResult.Single().stringParameter.Select(p => p.name + ":" + p.count));
            List<FacetInfo> inClient3 = response.facetResults.facetResult.Single().stringParameter[0].subFacets;
            // In client 3 (b and c), DATA_TYPE values 1 and 2 occur once each, and one document is
            // a pdf.
            Assert.Equal(new[] { "DATA_TYPE 1:1 2:1", "EXT_NAME pdf:1" }, inClient3.Select(f => f.name + string.Concat(f.stringParameter.Select(p => " " + p.name + ":" + p.count))));
            Assert.Equal(142, response.facetResults.statsResult.Single().statistics.sum);
            Assert.Null(classic.Execute("*:*", 10, 0).facetResults?.facetResult);
        }
    }
}
