using SolrIRPlugin.SolrQuery;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolrIRPlugin.Streaming
{
    /// <summary>
    /// Splits requested stats into metrics and plain response fields, and turns sub-facets into
    /// bucket definitions so one facet request can cover both.
    /// </summary>
    public class DM2SolrStatsStream
    {
        DM2SolrStats _baseStats;
        public class BucketInfo
        {
            public string GroupBy;
            public string Sort;
            public long Limit;
            public long MinCount;
        }

        /// <summary>
        /// Sets remove repeated stats listed in ResponseFields.
        /// </summary>
        public HashSet<string> AdditionallResponseFields = new HashSet<string>();
        public HashSet<string> Metrics = new HashSet<string>();
        /// <summary>
        /// Bucket name against group by 
        /// </summary>
        public Dictionary<string, BucketInfo> Buckets = new Dictionary<string, BucketInfo>();

        public static bool OverAllStats
        {
            get { return DM2SolrStats.OverallStats; }
        }

        public static bool DuplicateFilesStats
        {
            get { return DM2SolrStats.DuplicateFilesStats; }
        }

        public DM2SolrStatsStream(DM2SolrStats baseStat)
        {
            _baseStats = baseStat;
        }

        public string Field
        {
            get { return _baseStats.Field; }
        }

        /// <summary>
        /// Find the stats fields that are common in the stat fields
        /// for standard stream. 
        /// </summary>
        private Tuple<string, bool> GetMetricsField(string statType)
        {
            string fieldName = statType;
            bool isMetrics = false;
            if (StreamConstants.StandardMetricsFields.Contains(statType))
            {
                fieldName = StreamUtils.GetStatisticsString(statType, _baseStats.Field);
                isMetrics = true;
            }
            return Tuple.Create<string, bool>(fieldName, isMetrics);
        }
        /// <summary>
        /// Fill buckets from stats response fields and facet fields
        /// So that we can ask complete stats in one request call instead of two
        /// </summary>
        public void FillBucketsInfo()
        {
            // Count is default bucket and we do not want to use any specific response field like avg
            // In that case we wont use this method and will use the original stats* implementation
            if (_baseStats.ResponseFields != null)
            {
                string[] stats = _baseStats.ResponseFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string stat in stats)
                {
                    Tuple<string, bool> fieldType = GetMetricsField(stat);
                    if (fieldType.Item2)
                    {
                        Metrics.Add(fieldType.Item1);
                    }
                    else
                    {
                        AdditionallResponseFields.Add(fieldType.Item1);
                    }
                }
                //Add count metrics by default
                if (!Metrics.Any())
                    Metrics.Add(StreamConstants.FACET_COUNT_FIELD);
            }
            if (_baseStats.SubFacets != null && _baseStats.SubFacets.Count > 0)
            {
                foreach (StatsFacetRequestHolder subFacet in _baseStats.SubFacets)
                {
                    //Sort by count desc by default
                    string bucketSort = string.Empty;
                    string innerSortField = subFacet.SortField;
                    string innerSortOrder = subFacet.SortStyle;
                    if (string.IsNullOrEmpty(subFacet.SortField))
                    {
                        innerSortField = StreamConstants.FACET_COUNT_FIELD;
                        innerSortOrder = StreamConstants.SORT_DESC;
                    }
                    Tuple<string, bool> fieldType = GetMetricsField(innerSortField);
                    // Produces "metric+order", for example "count(*)+desc" when no sort field is
                    // given.
                    bucketSort = $"{fieldType.Item1}+{innerSortOrder}";

                    // Keyed by facet field, so a repeated facet field keeps only its last
                    // definition.
                    Buckets[subFacet.FacetField] = new BucketInfo()
                    {
                        GroupBy = subFacet.FacetField,
                        Limit = subFacet.Limit,
                        Sort = bucketSort,
                        MinCount = subFacet.MinCount
                    };
                }
            }

        }
    }

}
