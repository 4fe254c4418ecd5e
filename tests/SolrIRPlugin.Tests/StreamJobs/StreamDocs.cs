using System.Collections.Generic;
using System.Linq;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Streaming.StreamResults;
using SolrIRPlugin.Tests.Support;

namespace SolrIRPlugin.Tests.StreamJobs
{
    /// <summary>
    /// A layer on a fresh core holding five mails, four of them matching the query "report":
    /// sizes c=7, b=15, d=40, a=120; client 2 holds a and d (160 KB), client 3 holds b and c (22 KB).
    /// </summary>
    internal static class StreamDocs
    {
        /// <summary>
        /// Connects a layer as the host does, after setting the stream reader limits the host
        /// assigns at start (ConfigParams reads 0 until then).
        /// </summary>
        public static SolrQueryLayer Connect(SolrStandInFixture solr)
        {
            ConfigParams.StreamReader.MaxResponseInMemory = 4;
            ConfigParams.StreamReader.MaxDocumentsPerResponse = 100;
            SolrQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl());
            Docs.Add(layer,
                Mail("a", "Quarterly report", "120", "2"),
                Mail("b", "Annual report", "15", "3"),
                Mail("c", "Holiday report", "7", "3"),
                Mail("d", "Travel report", "40", "2"),
                Mail("e", "Lunch menu", "9", "4"));
            return layer;
        }

        public static string Query(IQueryLayer layer)
        {
            return layer.BuildQuery("EMAIL_SUBJECT", "report");
        }

        /// <summary>
        /// Reads every batch of a started reader until ReadNext gives null.
        /// </summary>
        public static List<CVSearchResp> ReadAll(object stream)
        {
            SolrSearchResponseStreamReader reader = (SolrSearchResponseStreamReader)stream;
            reader.BeginRead();
            List<CVSearchResp> batches = new List<CVSearchResp>();
            CVSearchResp batch;
            while ((batch = reader.ReadNext()) != null)
            {
                batches.Add(batch);
            }
            return batches;
        }

        /// <summary>
        /// The document ids of the batches, in order.
        /// </summary>
        public static string Ids(IEnumerable<CVSearchResp> batches)
        {
            return string.Join(",", batches.Where(b => b.searchResult?.resultItem != null).SelectMany(b => b.searchResult.resultItem).Select(i => i.documentId));
        }

        /// <summary>
        /// The groups of the first statistics of the batches as "value=sum", in order.
        /// </summary>
        public static string Groups(IEnumerable<CVSearchResp> batches)
        {
            return string.Join(",", batches.Where(b => b.facetResults?.statsResult != null)
                .SelectMany(b => b.facetResults.statsResult)
                .Where(s => s.statsGroup != null)
                .SelectMany(s => s.statsGroup.SelectMany(g => g.groupItem))
                .Select(i => i.groupItemName + "=" + i.statistics.sum));
        }

        private static Dictionary<string, string> Mail(string id, string subject, string sizeKB, string clientId)
        {
            return new Dictionary<string, string> { { "CONTENTID", id }, { "EMAIL_SUBJECT", subject }, { "SIZEINKB", sizeKB }, { "CLIENTID", clientId } };
        }
    }
}
