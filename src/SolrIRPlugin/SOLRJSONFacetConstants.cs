namespace SolrIRPlugin
{
    /// <summary>
    /// Key names used in Solr JSON Facet API requests and responses: stats functions, facet types
    /// and bucket options.
    /// </summary>
    public class SOLRJSONFacetConstants
    {
        //For Stats
        public const string STATS_SUM = "sum";
        public const string STATS_AVERAGE = "avg";
        public const string STATS_MAX = "max";
        public const string RESPONSE_FIELD = "responsefield";

        //Facet constants
        public const string FACET_TYPE = "type";
        public const string TERM_FACET = "terms";
        public const string QUERY_FACET = "query";
        public const string QUERY_PARAMETER = "q";
        public const string FACET_PARAMETER = "facet";
        public const string FIELD_PARAMETER = "field";
        public const string FACET_MIN_COUNT = "mincount"; //Don't return facets for which the count is less than this.
        public const string FACET_NUM_BUCKETS = "numBuckets"; // To get the number of buckets available for particular field
        public const string FACET_LIMIT = "limit"; //Limit the number of buckets to return per each request.
        public const string FACET_SORT = "sort"; //Sorted on the count.
        /// <summary>
        /// Counts buckets, not pages. With limit 10, the third page starts at offset 20.
        /// </summary>
        public const string FACET_START = "offset"; //Start set of buckets to be returned. Multiples of the limit.
        public const string FACET_COUNT = "count"; //Number of matches for that bucket value
        public const string FACET_VAL = "val"; // The bucket value
        public const string FACET_TITLE_PREFIX = "Facet";
        public const string ALL_BUCKETS = "filterAllBuckets"; // To store the counts of all buckets
        public const string FACET_BUCKETS = "buckets"; // To store the counts of all buckets
        public const string SUB_FACET_TITLE_PREFIX = "subFacet";
    }
}
