using System.Collections.Generic;
using System.Linq;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;

namespace SolrIRPlugin.Tests.SearchJobs
{
    /// <summary>
    /// The documents the search-job tests run against: three mails of two clients, the second and third
    /// linked to the one before by PARENT_GUID.
    /// </summary>
    internal static class SearchDocs
    {
        /// <summary>
        /// A layer connected to a fresh core holding the three documents a, b and c.
        /// </summary>
        public static SolrQueryLayer Connect(SolrStandInFixture solr)
        {
            SolrQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl());
            Docs.Add(layer,
                Doc("a", "Quarterly report", "120", "2", "2024-01-05T00:00:00Z", "48.85,2.35", "PDF", "1", null),
                Doc("b", "Annual report", "15", "3", "2023-06-01T00:00:00Z", "51.5,-0.12", "pdf", "1", "a"),
                Doc("c", "Holiday plans", "7", "3", "2020-01-01T00:00:00Z", "40.7,-74.0", "txt", "2", "b"));
            return layer;
        }

        /// <summary>
        /// The ids of the items a search returns, sorted and comma-joined.
        /// </summary>
        public static string Hits(IQueryLayer layer, string query)
        {
            return Ids(layer.Execute(query, 10, 0));
        }

        /// <summary>
        /// The ids of a response's items, sorted and comma-joined.
        /// </summary>
        public static string Ids(CVSearchResp response)
        {
            IEnumerable<GResultItem> items = response.searchResult?.resultItem ?? new List<GResultItem>();
            return string.Join(",", items.Select(i => i.documentId).OrderBy(id => id));
        }

        private static Dictionary<string, string> Doc(string id, string subject, string size, string client, string modified, string location, string extension, string dataType, string parent)
        {
            Dictionary<string, string> doc = new Dictionary<string, string>
            {
                { "CONTENTID", id }, { "EMAIL_SUBJECT", subject }, { "SIZEINKB", size }, { "CLIENTID", client }, { "MODIFIEDTIME", modified },
                { "GEO_LOCATION", location }, { "EXT_NAME", extension }, { "DATA_TYPE", dataType }
            };
            if (parent != null)
            {
                doc["PARENT_GUID"] = parent;
            }
            return doc;
        }
    }
}
