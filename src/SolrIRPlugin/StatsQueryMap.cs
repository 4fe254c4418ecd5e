/*
 * Pairs a stats parameter object with the stats query string it belongs to.
 */
namespace SolrIRPlugin
{
    class StatsQueryMap
    {
        public object statsParam;
        public string statsQuery;
        public StatsQueryMap(object queryParam, string query)
        {
            statsParam = queryParam;
            statsQuery = query;
        }
    }
}
