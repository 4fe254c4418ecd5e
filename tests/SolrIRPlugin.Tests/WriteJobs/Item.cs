using System.Collections.Generic;
using System.Linq;
using DM2ContentIndexingMsg;

namespace SolrIRPlugin.Tests.WriteJobs
{
    /// <summary>
    /// Short forms for the write tests: a document as client field/value pairs, and the ids a search returned.
    /// </summary>
    internal static class Item
    {
        public static Dictionary<string, string> Of(params string[] pairs)
        {
            Dictionary<string, string> doc = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                doc[pairs[i]] = pairs[i + 1];
            }
            return doc;
        }

        public static string Ids(CVSearchResp response)
        {
            return string.Join(",", (response.searchResult?.resultItem ?? new List<GResultItem>()).Select(i => i.documentId).OrderBy(id => id));
        }
    }
}
