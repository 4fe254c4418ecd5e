/*
 * Builds a Solr search request from two parts: a Query that holds the raw search terms plus any
 * filters, and a string of extra URL parameters gathered through the setter methods. BuildQuery
 * wraps the terms in a single raw parameter. ExtendedParameters assembles shard and collection
 * targets, more-like-this settings, the fl list with aliases and transformers, each stats block,
 * the response writer and its properties, location parameters and a caller-supplied tail, each
 * starting with '&'. GetQueryString places a graph query in front of the base query text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using org.apache.solr.SolrSharp.Configuration;
using org.apache.solr.SolrSharp.Query;
using org.apache.solr.SolrSharp.Query.Parameters;
using Pelvevel.InfoRetrieval.Constants;
using Pelvevel.Utils;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SolrIRPlugin.SolrQuery
{
    public class DM2SolrQueryBuilder : QueryBuilder
    {
        #region Variable Declarations

        public enum CSVWriterProperties
        {
            encapsulator,
            escape,
            separator,
            header,
            newline,
            nill,
        }

        /// <summary>
        /// The member's ToString is sent as the wt value, so json, csv and xml go out as written;
        /// none leaves out both wt and its properties.
        /// </summary>
        public enum QueryResponseWriter
        {
            none = 0,
            json,
            csv,
            xml
        }

        /// <summary>
        /// Stays null until SetResponseWriterType is called with a writer other than none; while it
        /// is null, SetResponseWriterProperty ignores its input even though the default writer is
        /// xml.
        /// </summary>
        private Dictionary<string, string> _responseWriterProperties = null;
        protected List<DM2SolrStats> _stats = new List<DM2SolrStats>();
        private QueryResponseWriter _responseWriter = QueryResponseWriter.xml;
        private DM2GraphQueryParameter graphQueryParameter;
        private DM2MoreLikeThisParameterCollection moreLikeThisParameters;
        /// <summary>
        /// Comma-joined field list built by AddFieldNames; it is null until the first name is
        /// added.
        /// </summary>
        protected StringBuilder fieldNames;
        private StringBuilder transformerRules;

        //Multinode
        private const string _multinodeParamName = "shards";
        private const string _multinodeParamInfo = "shards.info";
        private const string _multinodeParamTolerant = "shards.tolerant";
        private const string _collectionParamName = "collection";
        private List<string> _multinodeParameters = new List<string>(); // [ip:port/solr/core_name]
        private List<string> _collectionParameters = new List<string>();

        // Location Solr Query
        LocationQueryParameter _locationParameter;

        // Alias Solr Query
        private Dictionary<string, string> aliasFields = new Dictionary<string, string>();

        #endregion

        #region class constructors

        public DM2SolrQueryBuilder(SolrSearcher solrsearcher)
            : base(solrsearcher)
        {
            this.Query = new Query();
            this.DisableQueryLog = false;
        }

        public DM2SolrQueryBuilder(SolrSearcher solrSearcher, string searchterms, List<Query> queryFilters)
            : base(solrSearcher)
        {
            // queryFilters is enumerated directly, so it must not be null; the terms are wrapped
            // as given, without URL encoding.
            this.Query = BuildQuery(solrSearcher, searchterms);
            foreach (var queryFilter in queryFilters)
            {
                AddFilter(queryFilter);
            }
        }

        public DM2SolrQueryBuilder(SolrSearcher solrSearcher, string searchterms, List<Query> queryFilters, int HandlerType)
            : base(solrSearcher, HandlerType)
        {
            this.Query = BuildQuery(solrSearcher, searchterms);
            foreach (var queryFilter in queryFilters)
            {
                AddFilter(queryFilter);
            }
        }


        public DM2SolrQueryBuilder(SolrSearcher solrSearcher, string searchterms, bool urlEncode)
            : base(solrSearcher)
        {
            // Encoding happens before BuildQuery, so the Query holds the already encoded text.
            if (urlEncode)
                searchterms = HttpUtility.UrlEncode(searchterms);
            this.Query = BuildQuery(solrSearcher, searchterms);
        }

        public DM2SolrQueryBuilder(SolrSearcher solrsearcher, int queryHandlerType)
            : base(solrsearcher, queryHandlerType)
        {
            this.Query = new Query();
        }

        #endregion

        /// <summary>
        /// Prepends the graph query only when the graph has no MatchQuery. A traversal filter is
        /// registered as a separate search parameter only when UseParameterReference is true, and
        /// that registration is repeated on each call.
        /// </summary>
        protected override string GetQueryString()
        {
            StringBuilder sb = new StringBuilder();

            if (graphQueryParameter != null && string.IsNullOrEmpty(graphQueryParameter.MatchQuery))
            {
                sb.Append(graphQueryParameter.ToString());
                sb.Append(' ');
            }

            
            if (!string.IsNullOrEmpty(graphQueryParameter?.TraversalFilter))
            {
                if (graphQueryParameter?.UseParameterReference == true) // Use reference
                {
                    AddSearchParameter(DM2GraphQueryParameter.PARAM_REFERENCE_TRAVERSAL_FILTER, graphQueryParameter.TraversalFilter);
                }
            }

            sb.Append(base.GetQueryString());

            return sb.ToString();
        }

        public override string ExtendedParameters
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                

                // multinode parameters
                if (_multinodeParameters != null && _multinodeParameters.Count > 0)
                {
                    // Example: nodes host1:8983/solr/c1 and host2:8983/solr/c1 give
                    // &shards=host1:8983/solr/c1,host2:8983/solr/c1.
                    sb.Append(string.Format("&{0}={1}", _multinodeParamName, string.Join(",", _multinodeParameters)));
                    // shards.info and shards.tolerant are sent together, and only when shards are
                    // set and partial results are allowed.
                    if (this.IsPartialResultAllowed)
                    {
                        sb.Append(string.Format("&{0}={1}", _multinodeParamInfo, "true"));
                        sb.Append(string.Format("&{0}={1}", _multinodeParamTolerant, "true"));
                    }
                }

                if (_collectionParameters != null && _collectionParameters.Count > 0)
                {
                    sb.Append(string.Format("&{0}={1}", _collectionParamName, string.Join(",", _collectionParameters)));
                }

                if (moreLikeThisParameters != null && moreLikeThisParameters.Count > 0)
                {
                    sb.Append(string.Format("&{0}", moreLikeThisParameters.ToString()));
                }

                // fl and any transformer rules are written only when at least one field name was
                // added; rules on their own produce nothing.
                if (fieldNames != null && fieldNames.Length > 0)
                {
                    // When any alias is set, the fl list holds the aliases plus every plain field
                    // name added through AddFieldNames that is not already requested under an alias.
                    if (aliasFields?.Count > 0)
                    {
                        List<string> alias = new List<string>();
                        // Names are matched exactly as split. Example: fieldNames id,name,size
                        // with aliasFields {fileName: name} gives &fl=id,size,fileName:name.
                        foreach (string name in fieldNames.ToString().Split(','))
                        {
                            if (!this.aliasFields.ContainsValue(name))
                            {
                                alias.Add(name);
                            }
                        }
                        foreach (string idxName in this.aliasFields.Keys)
                        {
                            alias.Add($"{idxName}:{this.aliasFields[idxName]}");
                        }
                        sb.Append(String.Format("&fl={0}", String.Join(",", alias)));
                    }
                    else
                    {
                        sb.Append(String.Format("&fl={0}", fieldNames.ToString()));
                    }

                    if (transformerRules != null)
                    {
                        // Rules follow the fl list after a comma, so they are sent inside the same
                        // fl parameter.
                        sb.Append(String.Format(",{0}", transformerRules.ToString()));
                    }
                }

                if (_stats != null && _stats.Count > 0)
                {
                    foreach (DM2SolrStats stat in _stats)
                    {
                        sb.Append(string.Format("&{0}", stat.GetUrlParams()));
                    }
                }

                if (_responseWriter != QueryResponseWriter.none)
                {
                    // Example: writer csv with property separator set to ';' gives
                    // &wt=csv&csv.separator=;.
                    sb.Append(String.Format("&wt={0}", _responseWriter.ToString()));

                    if (_responseWriterProperties != null)
                    {
                        foreach (var k in _responseWriterProperties)
                        {
                            sb.Append(String.Format("&{0}.{1}={2}", _responseWriter.ToString(), k.Key, k.Value));
                        }
                    }
                }

                if (_locationParameter != null)
                {
                    sb.Append('&');
                    sb.Append(_locationParameter.ToString());
                }

                // AppendUrlParam is added last and verbatim; only the leading '&' is supplied
                // here.
                if (!String.IsNullOrEmpty(AppendUrlParam))
                {
                    sb.Append('&');
                    sb.Append(AppendUrlParam);
                }

                return sb.ToString();
            }
        }


        public void AddMoreLikeThisParameterCollection(DM2MoreLikeThisParameterCollection moreLikeThisParameters)
        {
            this.moreLikeThisParameters = moreLikeThisParameters;
        }

        public void AddGraphQueryParameter(DM2GraphQueryParameter graphParams)
        {
            this.graphQueryParameter = graphParams;
        }

        public void SetLocationParameters(LocationQueryParameter locationParams)
        {
            this._locationParameter = locationParams;
        }

        /// <summary>
        /// Keeps the order of calls; the argument is appended as is, so AddFieldNames("a,b") later
        /// splits into two fields.
        /// </summary>
        public void AddFieldNames(string s)
        {
            if (fieldNames == null)
            {
                fieldNames = new StringBuilder();
                fieldNames.Append(s);
            }
            else
            {
                fieldNames.AppendFormat(",{0}", s);
            }
        }

        /// <summary>
        /// Stored as alias to index field, so setting the same alias again replaces its index
        /// field; calls with a null or empty name on either side are ignored.
        /// </summary>
        public virtual void AddAliasNames(string indexField, string aliasField)
        {
            if (!String.IsNullOrEmpty(indexField) && !String.IsNullOrEmpty(aliasField))
            {
                this.aliasFields[aliasField] = indexField;
            }
        }

        /// <summary>
        /// Null or empty rules are skipped, so no stray comma enters the list.
        /// </summary>
        public void AddTransformationRule(string rule)
        {
            if (string.IsNullOrEmpty(rule))
            {
                return;
            }

            if (transformerRules == null)
            {
                transformerRules = new StringBuilder();
                transformerRules.Append(rule);
            }
            else
            {
                transformerRules.AppendFormat(",{0}", rule);
            }
        }
        public string GetTransformationRules()
        {
            string result = string.Empty;
            if (transformerRules != null)
            {
                result = transformerRules.ToString();
            }

            return result;
        }
        /// <summary>
        /// Needs at least one prior AddFieldNames call, because fieldNames is used without a null
        /// check; includeStatFields has no effect here.
        /// </summary>
        public virtual string[] GetFieldNamesToExport(bool includeStatFields = false)
        {
            return fieldNames.ToString().Split(',');
        }

        /// <summary>
        /// Also needs fieldNames to be set; rules are appended after a comma only when requested
        /// and when any exist.
        /// </summary>
        public string GetFieldNames(bool includeTransformationRules = false)
        {
            String result = fieldNames.ToString();
            if (includeTransformationRules == true && transformerRules != null)
            {
                result += String.Format(",{0}", transformerRules.ToString());
            }
            return result;
        }
        /// <summary>
        /// Wraps the terms in one raw parameter inside a collection named default, joined with OR;
        /// with a single parameter, the OR has nothing to combine.
        /// </summary>
        private Query BuildQuery(SolrSearcher solrSearcher, string searchterms)
        {
            RawQueryParameter queryParameter = new RawQueryParameter(searchterms);

            List<RawQueryParameter> rawQueryParameters = new List<RawQueryParameter>();
            rawQueryParameters.Add(queryParameter);

            RawQueryParameterCollection queryParameterCollection
                = new RawQueryParameterCollection("default", rawQueryParameters);

            Query query = new Query();
            query.AddQueryParameters(queryParameterCollection, ParameterJoin.OR);

            return query;
        }

        #region STATS
        public virtual void AddStats(DM2SolrStats stat)
        {
            this._stats.Add(stat);
        }

        /// <summary>
        /// Finds the first stats entry whose Field equals statsFieldName, then the first sub-facet
        /// on subFacetFieldName, both by exact case-sensitive match, and returns true only when
        /// both exist. The offset reaches the URL only when the limit is above zero, because
        /// DM2SolrStats otherwise omits both.
        /// </summary>
        public bool SetStatsFacetPagingParameters(string statsFieldName, string subFacetFieldName, long offset, int limit)
        {
            bool isParameterSet = false;
            DM2SolrStats stat = _stats.Where(statsField => string.Equals(statsField.Field, statsFieldName)).FirstOrDefault();
            if (stat != null)
            {
                if (stat.SubFacets != null)
                {
                    StatsFacetRequestHolder facet = stat.SubFacets.Where(x => string.Equals(x.FacetField, subFacetFieldName)).FirstOrDefault();

                    if (facet != null)
                    {
                        isParameterSet = true;
                        facet.Offset = offset;
                        facet.Limit = limit;
                    }
                }
            }

            return isParameterSet;
        }
        #endregion STATS

        #region RESPONSE WRITER
        public void SetResponseWriterType(QueryResponseWriter writer)
        {
            // Creates the property dictionary once; switching writers keeps existing properties,
            // which are then sent under the new writer's prefix.
            if (writer != QueryResponseWriter.none && _responseWriterProperties == null)
            {
                _responseWriterProperties = new Dictionary<string, string>();
            }

            this._responseWriter = writer;
        }

        public QueryResponseWriter GetResponseWriterType()
        {
            return this._responseWriter;
        }

        public void SetResponseWriterProperty(string propName, string propValue)
        {
            if (_responseWriter != QueryResponseWriter.none && _responseWriterProperties != null)
            {
                // Name and value are both lower-cased, so a later call whose name differs only in
                // case replaces the earlier one.
                _responseWriterProperties[propName.ToLower()] = propValue.ToLower();
            }
        }

        #endregion

        #region MULTINODE
        public void AddMultiNodeParameter(string node)
        {
            // Duplicate nodes are detected case-insensitively; null or empty names are ignored.
            if (!String.IsNullOrEmpty(node) && !_multinodeParameters.Contains(node, StringComparer.OrdinalIgnoreCase))
            {
                _multinodeParameters.Add(node);
            }
        }

        public void AddMultiNodeParameter(List<string> nodes)
        {
            if (nodes != null)
            {
                // Each incoming node is checked case-insensitively against the nodes already held.
                _multinodeParameters.AddRange(nodes.Where(node => !_multinodeParameters.Contains(node, StringComparer.OrdinalIgnoreCase)));
            }
        }

        /// <summary>
        /// Returns the live list, so any change the caller makes shows up in the shards parameter.
        /// </summary>
        public List<string> GetMultiNodeParameter()
        {
            return _multinodeParameters;
        }
        #endregion

        #region Collections

        public void AddCollectionParameter(string collection)
        {
            // Collection names are compared case-sensitively, unlike node addresses.
            if (!String.IsNullOrEmpty(collection) && !_collectionParameters.Contains(collection))
            {
                _collectionParameters.Add(collection);
            }
        }

        public void AddCollectionParameter(List<string> collections)
        {
            if (collections != null)
            {
                // Distinct removes repeats within the input before each name is checked against
                // the collections already held.
                _collectionParameters.AddRange(collections.Distinct().Where(col => !_collectionParameters.Contains(col)));
            }
        }

        #endregion
        public bool DisableQueryLog { get; set; }

        public bool HighCaridnalityFields
        {
            get;
            set;
        }

        /// <summary>
        /// Raw query-string text that ExtendedParameters adds verbatim at the end.
        /// </summary>
        public string AppendUrlParam
        {
            get;
            set;

        }
    }
}
