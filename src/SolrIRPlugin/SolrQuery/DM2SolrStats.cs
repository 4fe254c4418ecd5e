/*
 * Turns one stats request into Solr URL parameters: either a per-field block with response fields,
 * sub-facets and stats queries, or, for an instance built without arguments, the switches that
 * turn stats and pagination on. UrlParameters rebuilds the result on each read. It clears its
 * working collections, fills a key-to-values map through AddToStatsParam and a list of
 * preformatted sort pairs through AddToStatsSortParam, then URL-encodes the map values and joins
 * all pairs with '&'. Two static flags hold settings shared by every instance; only the
 * overall-stats flag changes the output, and only for the parameterless form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Pelvevel.InfoRetrieval.Constants;
using org.apache.solr.SolrSharp.Query;

namespace SolrIRPlugin.SolrQuery
{
    public class DM2SolrStats
    {
        #region Variable Declarations
        protected string _statsField;
        protected string _responseFields;
        protected List<StatsFacetRequestHolder> _statsFacet = null;
        private List<string> _statsQuery = null;
        /// <summary>
        /// Static, so a single value set through EnableOverallStats is read by every instance.
        /// </summary>
        private static bool _enableOverallStats = false;
        private static bool _enableDuplicateFilesStats = false;

        private static readonly string SOLR_STATS = "stats";
        private static readonly string OVERALL_STATS = "stats.query.overallstats";
        private static readonly string SOLR_STATS_FIELD = "stats.field";
        private static readonly string SOLR_STATS_FACET = "stats.facet";
        private static readonly string SOLR_STATS_QUERY = "stats.query";
        private static readonly string SOLR_STATS_RESPONSE_FIELDS = "stats.fl";
        private static readonly string SOLR_STATS_PAGINATION = "stats.pagination";
        private enum StatsParameter
        {
            Stats,
            ResponseFields,
            StatsPagination,
            Field,
            Facet,
            Query
        };

        private static readonly string SOLR_STATS_QUERY_SORTFIELD = "sortfield";
        private static readonly string SOLR_STATS_QUERY_LIMIT = "limit";
        private static readonly string SOLR_STATS_QUERY_MINCOUNT = "mincount";
        private static readonly string SOLR_STATS_QUERY_OFFSET = "offset";

        private Dictionary<string, List<string>> _statsParams = new Dictionary<string, List<string>>();
        private List<string> _statsSortParams = new List<string>();

        /// <summary>
        /// True only for the parameterless constructor; chooses between the enable-switch output
        /// and the per-field output.
        /// </summary>
        private bool _emptyStat = true;
        #endregion

        #region Class Constructors
        public DM2SolrStats()
        {
            _emptyStat = true;
        }

        public DM2SolrStats(string fieldname,
                            string responseFields,
                            List<StatsFacetRequestHolder> facets,
                            List<string> statsQuery)
        {
            this._emptyStat = false;
            this._statsField = fieldname;
            this._responseFields = responseFields;
            this._statsFacet = facets;
            this._statsQuery = statsQuery;
        }
        #endregion

        public static void EnableOverallStats(bool overallStats)
        {
            _enableOverallStats = overallStats;
        }

        public static bool OverallStats
        {
            get { return _enableOverallStats; }
        }

        public static bool DuplicateFilesStats
        {
            get { return _enableDuplicateFilesStats; }
        }

        public static void EnableDuplicateFilesStats(bool duplicateFilesStats)
        {
            _enableDuplicateFilesStats = duplicateFilesStats;
        }

        private string EnableStats
        {
            get
            {
                return SOLR_STATS + '=' + "true";
            }
        }

        public virtual string GetUrlParams()
        {
            return UrlParameters;
        }

        public string Field { get { return this._statsField; } set { this._statsField = value; } }

        public string ResponseFields { get { return this._responseFields; } set { this._responseFields = value; } }

        public List<StatsFacetRequestHolder> SubFacets { get { return _statsFacet; } }

        private string UrlParameterKey(StatsParameter eParam)
        {
            string strkey = "";
            switch (eParam)
            {
                case StatsParameter.Stats:
                    strkey = SOLR_STATS;
                    break;
                case StatsParameter.StatsPagination:
                    strkey = SOLR_STATS_PAGINATION;
                    break;
                case StatsParameter.Field:
                    strkey = SOLR_STATS_FIELD;
                    break;
                case StatsParameter.Facet:
                    // Facet and query keys are scoped to the field, for example f.size.stats.facet
                    // for Field size, while the other keys are global.
                    strkey = UrlParamFieldPreset + SOLR_STATS_FACET;
                    break;
                case StatsParameter.Query:
                    strkey = UrlParamFieldPreset + SOLR_STATS_QUERY;
                    break;
                case StatsParameter.ResponseFields:
                    strkey = SOLR_STATS_RESPONSE_FIELDS;
                    break;
            }

            return strkey;
        }

        private string UrlParamFieldPreset
        {
            get
            {
                // Without a field the scope prefix is empty, so the keys fall back to plain
                // stats.facet and stats.query.
                if (String.IsNullOrEmpty(Field))
                {
                    return "";
                }
                else
                {
                    return "f." + Field + '.';
                }
            }
        }

        public string UrlParameters
        {
            get
            {
                // Clearing first makes each read return the same text instead of piling up values
                // from earlier reads.
                _statsParams.Clear();
                _statsSortParams.Clear();
                // The enable switches are written only for a parameterless instance whose Field is
                // still empty; if Field is set afterwards, neither branch runs and the result is
                // an empty string.
                if (string.IsNullOrEmpty(Field) && this._emptyStat)
                {
                    AddToStatsParam(SOLR_STATS, "true");
                    AddToStatsParam(SOLR_STATS_PAGINATION, "true");

                    if (_enableOverallStats)
                    {
                        AddToStatsParam(OVERALL_STATS, "true");
                    }
                }

                if (!this._emptyStat)
                {
                    if (!string.IsNullOrEmpty(Field))
                    {
                        AddToStatsParam(UrlParameterKey(StatsParameter.Field), Field);
                    }

                    if (!string.IsNullOrEmpty(ResponseFields))
                    {
                        AddToStatsParam(UrlParameterKey(StatsParameter.ResponseFields), ResponseFields);
                    }

                    if (_statsFacet != null && _statsFacet.Count > 0)
                    {
                        foreach (StatsFacetRequestHolder statsFacetReq in _statsFacet)
                        {
                            AddToStatsParam(UrlParameterKey(StatsParameter.Facet), statsFacetReq.FacetField);

                            if (!string.IsNullOrEmpty(statsFacetReq.SortField))
                            {
                                // Only asc or Ascending, in any letter case, choose ascending
                                // order; any other style, including null, sorts descending.
                                SortOrder sortOrder = (string.Compare(statsFacetReq.SortStyle, "asc", true) == 0 || string.Compare(statsFacetReq.SortStyle, "Ascending", true) == 0) ? SortOrder.Ascending : SortOrder.Descending;
                                Sort sort = new Sort(statsFacetReq.SortField, sortOrder);
                                // Example: Field size with facet owner gives the key
                                // f.size.stats.facet.owner.sortfield.
                                string innerKey = UrlParameterKey(StatsParameter.Facet) + "." + statsFacetReq.FacetField + "." + SOLR_STATS_QUERY_SORTFIELD;

                                AddToStatsSortParam(innerKey, sort.ToString());
                            }


                            // Limit and offset are written together, so a limit of zero or less
                            // also drops the offset. Example: Field size, facet owner, limit 10,
                            // offset 20 give f.size.stats.facet.owner.limit=10 and
                            // f.size.stats.facet.owner.offset=20.
                            if (statsFacetReq.Limit > 0)
                            {
                                string innerKey = UrlParameterKey(StatsParameter.Facet) + "." + statsFacetReq.FacetField + "." + SOLR_STATS_QUERY_LIMIT;
                                AddToStatsParam(innerKey, statsFacetReq.Limit.ToString());

                                innerKey = UrlParameterKey(StatsParameter.Facet) + "." + statsFacetReq.FacetField + "." + SOLR_STATS_QUERY_OFFSET;
                                AddToStatsParam(innerKey, statsFacetReq.Offset.ToString());
                            }

                            if (statsFacetReq.MinCount > 0)
                            {
                                string innerKey = UrlParameterKey(StatsParameter.Facet) + "." + statsFacetReq.FacetField + "." + SOLR_STATS_QUERY_MINCOUNT;
                                AddToStatsParam(innerKey, statsFacetReq.MinCount.ToString());
                            }

                        }
                    }
                    if (_statsQuery != null && _statsQuery.Count > 0)
                    {
                        foreach (string statsQuery in _statsQuery)
                        {
                            AddToStatsParam(UrlParameterKey(StatsParameter.Query), statsQuery);
                        }

                    }
                }
                List<string> tempStatsParams = new List<string>();
                foreach (KeyValuePair<string, List<string>> pair in _statsParams)
                {
                    foreach (string value in pair.Value)
                    {
                        // Values are URL-encoded here but keys are not; a repeated key produces
                        // one pair per value.
                        tempStatsParams.Add(pair.Key + '=' + HttpUtility.UrlEncode(value));
                    }
                }

                if (_statsSortParams != null && _statsSortParams.Count > 0)
                {
                    // Sort pairs come after all map pairs and are not URL-encoded, because
                    // AddToStatsSortParam has already formatted them.
                    tempStatsParams.AddRange(_statsSortParams);
                }

                string statParams = string.Empty;

                if (tempStatsParams.Count > 0)
                {
                    statParams = String.Join("&", tempStatsParams.ToArray());
                }

                // Empty string when nothing was added; DM2SolrQueryBuilder still puts an '&' in
                // front of whatever is returned.
                return statParams;
            }
        }

        /// <summary>
        /// Groups values under their key, so a repeated key such as several facets keeps every
        /// value instead of overwriting the earlier ones.
        /// </summary>
        protected void AddToStatsParam(string key, string value)
        {
            if (!_statsParams.ContainsKey(key))
            {
                _statsParams.Add(key, new List<string>());
            }
            _statsParams[key].Add(value);
        }

        protected void AddToStatsSortParam(string key, string value)
        {
            if (_statsSortParams == null)
            {
                _statsSortParams = new List<string>();
            }
            _statsSortParams.Add(string.Format("{0}={1}", key, value));
        }
    }
}
