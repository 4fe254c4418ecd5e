/*
 * Shared names for stream building: the count(*) field, sort directions, metric names, and the
 * group and overall prefixes. DM2SolrStatsStream uses StandardMetricsFields to decide which
 * requested stats become metric calls and which stay plain response fields. StatMetricsMapping
 * lets GetActualStatString swap a special stat for a real metric.
 */
using databrowseMsg;
using System.Collections.Generic;

namespace SolrIRPlugin.Streaming
{
    public class StreamConstants
    {
        public static readonly string FACET_COUNT_FIELD = $"count(*)";
        public static readonly string SORT_ASC = "asc";
        public static readonly string SORT_DESC = "desc";
        /// <summary>
        /// Besides the five metric names, this list holds the DuplicateGroupCount enum name, so
        /// that stat is also treated as a metric.
        /// </summary>
        public static List<string> StandardMetricsFields = new List<string>() { StreamConstants.METRICS_AVG, StreamConstants.METRICS_COUNT, StreamConstants.METRICS_MAX,
                StreamConstants.METRICS_MIN, StreamConstants.METRICS_SUM, StatsSortField.DuplicateGroupCount.ToString() };

        /// <summary>
        /// For example, GetStatisticsString(DuplicateGroupCount, size) renders as avg(size) through
        /// this entry.
        /// </summary>
        public static Dictionary<string, string> StatMetricsMapping = new Dictionary<string, string>
        {
            //This is stats type for all duplicate file which is a special kind of facet.
            //Metric string must be the suffix of bucketed metric string
            {StatsSortField.DuplicateGroupCount.ToString(), "avg"}
        };

        /// <summary>
        /// Evaluates to "count(*) asc".
        /// </summary>
        public static readonly string MERGE_STREAM_SORT_FIELD = $"{FACET_COUNT_FIELD} {SORT_ASC}";
        public const string METRICS_SUM = "sum";
        public const string METRICS_AVG = "avg";
        public const string METRICS_MIN = "min";
        public const string METRICS_MAX = "max";
        public const string METRICS_COUNT = "count";

        public static readonly string DUPLICATE_GROUP_COUNT = "DuplicateGroupCount";
        public static readonly string OVERALL_STAT_PREFIX = "overall";
        public static readonly string GROUP_PROPERTY_NAME = "group";
    }
}
