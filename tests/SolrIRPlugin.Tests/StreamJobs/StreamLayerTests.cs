/*
 * Exercises the streaming side of SolrQueryLayer on the documents that StreamDocs.Query matches: a
 * and d of client 2, and b and c of client 3. The tests cover source streams, decorators wrapped
 * around them, a stream built from the layer's own query state, error reporting and a graph walk.
 * Most tests set StreamingReturnType, so ExecuteStream returns a reader that StreamDocs.ReadAll
 * drains into CVSearchResp batches. The expected orders and sums follow from the sizes the
 * assertions imply: a is 120, d is 40, and b and c together are 22, with b the larger. A sort
 * direction of 0 is ascending and 1 is descending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Streaming;
using SolrIRPlugin.Streaming.StreamResults;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.StreamJobs
{
    /// <summary>
    /// Through IStreamLayer: streams created by CreateStream, built with BuildStream and
    /// AddStream, run by ExecuteStream and read back as CVSearchResp batches; a gatherNodes (GRAPH)
    /// stream walks from client ids to the content ids of their matching documents.
    /// </summary>
    [Collection("solr")]
    public class StreamLayerTests
    {
        private readonly SolrStandInFixture solr;

        public StreamLayerTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        /// <summary>
        /// Sorting by client, then by size, both ascending, gives d, a, c, b. ROWS and START page
        /// through that order, and the decorators below receive it as their input.
        /// </summary>
        private static IStreamLayer Search(SolrQueryLayer layer, string query)
        {
            return layer.CreateStream(StreamExpressionTypes.SEARCH)
                .BuildStream("QUERY", query)
                .BuildStream("FIELD_LIST", new List<string> { "CONTENTID", "SIZEINKB", "CLIENTID" })
                .BuildStream("SORT", new Dictionary<string, int> { { "CLIENTID", 0 }, { "SIZEINKB", 0 } });
        }

        [Fact]
        public void SourceStreamsGiveDocumentsBucketsAndMetrics()
        {
            SolrQueryLayer layer = StreamDocs.Connect(solr);
            layer.StreamingReturnType = StreamReturnType.CVSEARCH_RESPONSE_READER;
            string query = StreamDocs.Query(layer);

            // START 1 skips d, the first in that order, and ROWS 3 keeps the remaining a, c and b.
            List<CVSearchResp> page = StreamDocs.ReadAll(Search(layer, query).BuildStream("ROWS", 3).BuildStream("START", 1).ExecuteStream());
            // Buckets by clid carry their size sums, and sorting those sums ascending puts client
            // 3 (22) before client 2 (160). The first bucket's count(*) is 2, for b and c.
            List<CVSearchResp> buckets = StreamDocs.ReadAll(layer.CreateStream(StreamExpressionTypes.FACET)
                .BuildStream("QUERY", query).BuildStream("BUCKET", "clid").BuildStream("BUCKET_SORT", "sum(szkb) asc")
                .BuildStream("METRICS", "sum(szkb)").BuildStream("METRICS", "count(*)").ExecuteStream());
            // With no bucket field the metrics cover the whole query: 160 plus 22 gives 182, and
            // the largest size is a's 120.
            List<CVSearchResp> metrics = StreamDocs.ReadAll(layer.CreateStream(StreamExpressionTypes.STATS)
                .BuildStream("QUERY", query).BuildStream("METRICS", "sum(szkb)").BuildStream("METRICS", "max(szkb)").ExecuteStream());

            Assert.Equal("a,c,b", StreamDocs.Ids(page));
            Assert.Equal("3=22,2=160", StreamDocs.Groups(buckets));
            Assert.Equal(2, buckets[0].facetResults.statsResult[0].statsGroup[0].groupItem[0].statistics.count);
            databrowseMsg.Stats overall = Assert.Single(metrics[0].facetResults.statsResult).statistics;
            Assert.Equal(182, overall.sum);
            Assert.Equal(120, overall.max);
        }

        [Fact]
        public void DecoratorStreamsReshapeTheirSourceStreams()
        {
            SolrQueryLayer layer = StreamDocs.Connect(solr);
            layer.StreamingReturnType = StreamReturnType.CVSEARCH_RESPONSE_READER;
            string query = StreamDocs.Query(layer);

            // SIZEINKB 1 sorts descending: a at 120, d at 40, then b and c of client 3.
            string sorted = StreamDocs.Ids(StreamDocs.ReadAll(layer.CreateStream(StreamDecoratorTypes.SORT).AddStream(Search(layer, query))
                .BuildStream("SORT", new Dictionary<string, int> { { "SIZEINKB", 1 } }).ExecuteStream()));
            // Both sources already sort by client, and the merge keeps that order: d of client 2
            // comes before b of client 3.
            string merged = StreamDocs.Ids(StreamDocs.ReadAll(layer.CreateStream(StreamDecoratorTypes.MERGE)
                .AddStream(Search(layer, layer.BuildQuery("EMAIL_SUBJECT", "annual"))).AddStream(Search(layer, layer.BuildQuery("EMAIL_SUBJECT", "travel")))
                .BuildStream("SORT", new Dictionary<string, int> { { "CLIENTID", 0 } }).ExecuteStream()));
            // Inside each client group, sizes run descending and GROUP_LIMIT 1 keeps the first
            // one, so the largest of each client, a and b, remain.
            string topOfGroups = StreamDocs.Ids(StreamDocs.ReadAll(layer.CreateStream(StreamDecoratorTypes.GROUP).AddStream(Search(layer, query))
                .BuildStream("GROUP_BY", "CLIENTID").BuildStream("SORT_GROUP_BY", new Dictionary<string, int> { { "SIZEINKB", 1 } })
                .BuildStream("GROUP_LIMIT", 1).ExecuteStream()));
            // Given only a metric, the rollup sums all four documents, which matches the STATS
            // total of 182.
            List<CVSearchResp> rolledUp = StreamDocs.ReadAll(layer.CreateStream(StreamDecoratorTypes.ROLLUP).AddStream(Search(layer, query))
                .BuildStream("METRICS", "sum(szkb)").ExecuteStream());
            // Only CLIENTID is selected, and the clients keep the source order 2, 2, 3, 3.
            List<CVSearchResp> selected = StreamDocs.ReadAll(layer.CreateStream(StreamDecoratorTypes.SELECT).AddStream(Search(layer, query))
                .BuildStream("FIELD_LIST", new List<string> { "CLIENTID" }).ExecuteStream());
            // With both an ID and a COMPARE field given, the result here is the source order d, a,
            // c, b.
            string differing = StreamDocs.Ids(StreamDocs.ReadAll(layer.CreateStream(StreamDecoratorTypes.CVDIFF).AddStream(Search(layer, query))
                .BuildStream("ID", "CONTENTID").BuildStream("COMPARE", "CLIENTID").ExecuteStream()));

            Assert.Equal("a,d,b,c", sorted);
            Assert.Equal("d,b", merged);
            Assert.Equal("a,b", topOfGroups);
            Assert.Equal(182, rolledUp[0].facetResults.statsResult[0].statistics.sum);
            Assert.Equal(new[] { "2", "2", "3", "3" }, selected[0].searchResult.resultItem.Select(i => i.customProperties.nameValues.Single(n => n.name == "CLIENTID").value));
            Assert.Equal("d,a,c,b", differing);
        }

        [Fact]
        public void GetStreamRunsTheCurrentQueryState()
        {
            SolrQueryLayer layer = StreamDocs.Connect(solr);
            layer.StreamingReturnType = StreamReturnType.CVSEARCH_RESPONSE_READER;
            // GetStream builds its stream from the fields, sort and filter stored on the layer, so
            // they must be set before it is called.
            layer.Fields = new List<string> { "CONTENTID", "SIZEINKB" };
            layer.SortFields = new Dictionary<string, int> { { "SIZEINKB", 1 } };
            layer.BuildQueryFilter(layer.BuildQuery("CLIENTID", "2"));

            List<CVSearchResp> batches = StreamDocs.ReadAll(layer.GetStream(StreamDocs.Query(layer)).ExecuteStream());

            Assert.Equal("a,d", StreamDocs.Ids(batches));
            // Descending size puts a first; d follows with 40, one of the values the sums in the
            // other tests rest on.
            Assert.Equal(40, batches[0].searchResult.resultItem[1].sizeKB);
        }

        [Fact]
        public void StreamErrorsReachTheCaller()
        {
            SolrQueryLayer layer = StreamDocs.Connect(solr);
            layer.StreamingReturnType = StreamReturnType.CVSEARCH_RESPONSE_READER;
            IStreamLayer noQuery = layer.CreateStream(StreamExpressionTypes.SEARCH)
                .BuildStream("FIELD_LIST", new List<string> { "CONTENTID" })
                .BuildStream("SORT", new Dictionary<string, int> { { "CONTENTID", 0 } });

            // A missing query fails when the stream runs, not while it is built, and reaches the
            // caller as an exception.
            Exception missing = Assert.Throws<Exception>(() => noQuery.ExecuteStream());
            SolrQueryLayer unsorted = StreamDocs.Connect(solr);
            // Grouping is requested while this layer has no SortFields, and running the stream
            // reports that as invalid group input.
            unsorted.GroupingParameter = new Dictionary<string, string> { { "GROUP_RESULTS_BY", "CLIENTID" } };
            Exception noSort = Assert.Throws<Exception>(() => unsorted.GetStream(StreamDocs.Query(unsorted)).ExecuteStream());
            // A CVDIFF with only ID set fails inside the reader instead: no exception and no
            // batch, ReadNext gives null and EndOfStream stays false. A caller has to check
            // LastErrorMsg to tell this apart from an empty result.
            SolrSearchResponseStreamReader reader = (SolrSearchResponseStreamReader)layer.CreateStream(StreamDecoratorTypes.CVDIFF)
                .AddStream(Search(layer, StreamDocs.Query(layer))).BuildStream("ID", "CONTENTID").ExecuteStream();
            List<CVSearchResp> batches = StreamDocs.ReadAll(reader);

            Assert.Contains("Query string is missing", missing.Message);
            Assert.Contains("Invalid group input", noSort.Message);
            Assert.Empty(batches);
            Assert.Null(reader.ReadNext());
            Assert.False(reader.EndOfStream);
            Assert.Contains("cvdiff needs both id and compare fields", reader.LastErrorMsg);
        }

        [Fact]
        public void GatherNodesGivesTheWalkValuesAndTheNodesTheyReach()
        {
            SolrQueryLayer layer = StreamDocs.Connect(solr);
            layer.StreamingReturnType = StreamReturnType.CVSEARCH_RESPONSE_READER;
            GraphStream graph = (GraphStream)layer.CreateStream(StreamExpressionTypes.GRAPH);
            graph.WalkField = "clid";
            graph.WalkValues = new List<string> { "2", "4" };
            graph.Gather = "contentid";
            graph.FilterQueryString = new List<string> { StreamDocs.Query(layer) };
            // With both flags set, the result holds the walk values as level-0 nodes without
            // ancestors. The gathered content ids sit at level 1 along with the client they came
            // from.
            graph.EmitRoot = true;
            graph.TrackTraversal = true;

            List<CVSearchResp> batches = StreamDocs.ReadAll(graph.ExecuteStream());

            // Client 2 holds a and d; client 4 holds only e, which the filter "report" leaves out.
            IEnumerable<string> nodes = batches.Where(b => b.searchResult?.resultItem != null)
                .SelectMany(b => b.searchResult.resultItem)
                .Select(i => i.customProperties.nameValues.ToDictionary(n => n.name, n => n.values == null ? n.value : string.Join("|", n.values)))
                .Select(t => t["node"] + "@" + t["level"] + " " + t["field"] + " from " + t.GetValueOrDefault("ancestors"));
            Assert.Equal(new[] { "2@0 node from ", "4@0 node from ", "a@1 contentid from 2", "d@1 contentid from 2" }, nodes.OrderBy(n => n));
        }
    }
}
