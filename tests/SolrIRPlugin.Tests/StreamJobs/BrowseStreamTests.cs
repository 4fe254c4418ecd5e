/*
 * Tests the streaming path, where Browse and searches with useStreamingAPI run as streaming
 * expressions over the StreamDocs core. Results come back either as a
 * SolrSearchResponseStreamReader handing out CVSearchResp batches, or as a raw CVStream. The
 * reader must be started with BeginRead before ReadNext, and a null from ReadNext marks the end.
 * Batch size comes from streamItemsPerBatch and the page size, set against the static
 * ConfigParams.StreamReader limits, so a test that changes a limit puts it back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using databrowseMsg;
using DM2ContentIndexingMsg;
using DM2WebLib;
using DM2WebLib.DM2Cache;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Streaming.StreamResults;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.StreamJobs
{
    /// <summary>
    /// Through IQueryLayer: a browse and a search with useStreamingAPI run as streaming
    /// expressions; the reader gives the tuples back as CVSearchResp batches.
    /// </summary>
    [Collection("solr")]
    public class BrowseStreamTests
    {
        private readonly SolrStandInFixture solr;

        public BrowseStreamTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void BrowseGivesTheCountTupleThenTheSortedDocuments()
        {
            SolrQueryLayer layer = StreamDocs.Connect(solr);
            layer.Fields = new List<string> { "CONTENTID", "SIZEINKB", "CLIENTID" };
            // A sort value of 0 gives ascending size: c (7), b (15), d (40), a (120). e is absent
            // because it does not match "report".
            layer.SortFields = new Dictionary<string, int> { { "SIZEINKB", 0 } };

            // StreamingReturnType picks the result shape, and each Execute runs the Browse again.
            layer.StreamingReturnType = StreamReturnType.CVSEARCH_RESPONSE_READER;
            List<CVSearchResp> batches = StreamDocs.ReadAll(layer.Execute(SearchType.Browse, StreamDocs.Query(layer), 10, 0));
            layer.StreamingReturnType = StreamReturnType.RAW_STREAM;
            CVStream raw = (CVStream)layer.Execute(SearchType.Browse, StreamDocs.Query(layer), 10, 0);

            CVSearchResp first = Assert.Single(batches);
            // The count tuple sets totalHits to 4 on the single batch.
            Assert.Equal(4, first.proccessingInfo.totalHits);
            Assert.Equal("c,b,d,a", StreamDocs.Ids(batches));
            Assert.Equal(120, first.searchResult.resultItem.Last().sizeKB);
            Assert.Equal(2, first.searchResult.resultItem.Last().clientId);
            string reply = new StreamReader(raw).ReadToEnd();
            // In the raw reply the numFound tuple comes before the first document, and an EOF
            // tuple ends the stream.
            Assert.True(reply.IndexOf("\"numFound\":4") < reply.IndexOf("\"contentid\":\"c\""), reply);
            Assert.Contains("\"EOF\":true", reply);
        }

        [Fact]
        public void ExecuteWithTheStreamingApiGivesTheFirstPageAndCachesTheReader()
        {
            SolrQueryLayer layer = StreamDocs.Connect(solr);
            layer.Fields = new List<string> { "CONTENTID", "SIZEINKB" };
            layer.SortFields = new Dictionary<string, int> { { "SIZEINKB", 0 } };
            layer.ExtendedSearchParameters["useStreamingAPI"] = new List<string> { "True" };
            // With 3 items per batch and 4 matches, the first page holds c,b,d, and the reader's
            // next batch holds a.
            layer.ExtendedSearchParameters["streamItemsPerBatch"] = new List<string> { "3" };

            CVSearchResp first = layer.Execute(StreamDocs.Query(layer), 10, 0);
            // The reader stays cached under "StreamResultsId_" plus the response's
            // streamResultsId, which is how later pages are read.
            SolrSearchResponseStreamReader reader = (SolrSearchResponseStreamReader)CacheImpl.Get("StreamResultsId_" + first.streamResultsId, CacheImpl.CacheEntity.SearchResponseStream.ToString());
            CVSearchResp second = reader.ReadNext();

            Assert.Equal(4, first.proccessingInfo.totalHits);
            Assert.Equal("c,b,d", StreamDocs.Ids(new[] { first }));
            Assert.Equal("a", StreamDocs.Ids(new[] { second }));
            Assert.Equal(4, second.proccessingInfo.totalHits);
            // Once the reader is drained, ReadNext gives null and EndOfStream turns true.
            Assert.Null(reader.ReadNext());
            Assert.True(reader.EndOfStream);
        }

        [Fact]
        public void ReaderBatchesFollowThePageSizeWhenTheBatchSizeIsNotBelowTheMaximum()
        {
            SolrQueryLayer layer = StreamDocs.Connect(solr);
            // MaxDocumentsPerResponse is static, so the finally block restores the value
            // StreamDocs.Connect sets, keeping other tests unaffected.
            ConfigParams.StreamReader.MaxDocumentsPerResponse = 3;
            try
            {
                layer.Fields = new List<string> { "CONTENTID" };
                layer.SortFields = new Dictionary<string, int> { { "SIZEINKB", 0 } };
                layer.ExtendedSearchParameters["useStreamingAPI"] = new List<string> { "True" };
                layer.ExtendedSearchParameters["streamItemsPerBatch"] = new List<string> { "3" };

                // The batch size 3 is not below the maximum of 3, so the page size 2 decides, and
                // the first page is c,b.
                CVSearchResp first = layer.Execute(StreamDocs.Query(layer), 2, 0);

                Assert.Equal("c,b", StreamDocs.Ids(new[] { first }));
            }
            finally
            {
                ConfigParams.StreamReader.MaxDocumentsPerResponse = 100;
            }
        }

        [Theory]
        [InlineData("facet")]
        [InlineData("rollup")]
        [InlineData("innerJoin")]
        public void StatisticsOfABrowseComeBackAsGroupsWithTheOverallSum(string expression)
        {
            SolrQueryLayer layer = StreamDocs.Connect(solr);
            layer.Fields = new List<string> { "CONTENTID", "SIZEINKB", "CLIENTID" };
            layer.SortFields = new Dictionary<string, int> { { "SIZEINKB", 0 } };
            layer.StreamingReturnType = StreamReturnType.CVSEARCH_RESPONSE_READER;
            layer.AddStats(new StatsInfo
            {
                statsField = "SIZEINKB",
                responseFields = new List<string> { "sum" },
                statsGroup = new List<StatsGroup> { new StatsGroup { groupName = "CLIENTID" } }
            });
            // rollup runs when HighCardinalFields is True, innerJoin when stat export is on, and
            // facet otherwise. The raw query shows which expression ran.
            layer.ExtendedSearchParameters["HighCardinalFields"] = new List<string> { (expression == "rollup").ToString() };
            layer.EnableStatExport = (expression == "innerJoin");

            List<CVSearchResp> batches = StreamDocs.ReadAll(layer.Execute(SearchType.Browse, StreamDocs.Query(layer), 10, 0));

            Assert.Contains(expression + "(", Assert.Single(batches).rawQuery);
            StatsInfo stats = Assert.Single(batches[0].facetResults.statsResult);
            Assert.Equal("SIZEINKB", stats.statsField);
            // Sums over the four matches are 120+15+7+40 = 182 overall, 120+40 = 160 for client 2,
            // and 15+7 = 22 for client 3. Distinct drops any repeated group entries.
            Assert.Equal(182, stats.statistics.sum);
            Assert.Equal(new[] { "2=160", "3=22" }, StreamDocs.Groups(batches).Split(',').Distinct());
        }

        [Fact]
        public void GroupedBrowseGivesTheTopDocumentOfEachGroup()
        {
            SolrQueryLayer layer = StreamDocs.Connect(solr);
            layer.Fields = new List<string> { "CONTENTID", "SIZEINKB", "CLIENTID" };
            layer.SortFields = new Dictionary<string, int> { { "SIZEINKB", 0 } };
            layer.StreamingReturnType = StreamReturnType.CVSEARCH_RESPONSE_READER;
            // This keeps one document per client, the largest by SIZEINKB: b (15) for client 3 and
            // a (120) for client 2. It runs through a reduce expression, while totalHits still
            // counts all four matches.
            layer.GroupingParameter = new Dictionary<string, string>
            {
                { "GROUP_RESULTS_BY", "CLIENTID" }, { "SORT_GROUPS_BY", "SIZEINKB" }, { "SORT_ORDER_GROUPS_BY", "desc" }, { "GROUP_LIMIT", "1" }
            };

            List<CVSearchResp> batches = StreamDocs.ReadAll(layer.Execute(SearchType.Browse, StreamDocs.Query(layer), 10, 0));

            Assert.Contains("reduce(", batches[0].rawQuery);
            Assert.Equal(4, batches[0].proccessingInfo.totalHits);
            Assert.Equal("b,a", StreamDocs.Ids(batches));
        }
    }
}
