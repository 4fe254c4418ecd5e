using System.Collections.Generic;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using org.apache.solr.SolrSharp.Configuration;
using org.apache.solr.SolrSharp.Query.Highlights;

namespace org.apache.solr.SolrSharp.Query
{
    /// <summary>
    /// Assembles one Solr request: the handler URL (SOLR_SEARCH), the form-encoded parameter
    /// string (QueryUrl) and, for update requests, a body and its content type.
    /// </summary>
    public class QueryBuilder
    {
        #region Constants

        /// <summary>
        /// The main query parameter.
        /// </summary>
        public const string SOLR_PARAM_QUERY = "q";
        /// <summary>
        /// The filter query parameter.
        /// </summary>
        public const string SOLR_PARAM_QUERY_FILTER = "fq";
        /// <summary>
        /// The sort parameter.
        /// </summary>
        public const string SOLR_PARAM_SORT = "sort";
        /// <summary>
        /// The field list parameter.
        /// </summary>
        public const string SOLR_PARAM_FIELD_LIST = "fl";
        /// <summary>
        /// The page size parameter.
        /// </summary>
        public const string SOLR_PARAM_ROWS = "rows";
        /// <summary>
        /// The start offset parameter.
        /// </summary>
        public const string SOLR_PARAM_STARTAT = "start";

        /// <summary>
        /// Handler number -> request path under the core URL. The numbers are those the layers
        /// pass: literals, DM2SolrQueryConstants.RequestHandlers and HandlerType.CHND_*. A number
        /// not listed (CHND_INVALID = -1 among them) goes to select.
        /// </summary>
        private static readonly Dictionary<int, string> handlerPaths = new Dictionary<int, string>
        {
            { 0, "select" },                // default, HandlerType.CHND_SELECT
            { 1, "rss" },                   // RSS feed
            { 2, "browse" },                // RequestHandlers.browse
            { 3, "update" },                // update
            { 4, "indexer" },               // insert / delete
            { 5, "updater" },               // updater (D365, Teams)
            { 6, "update/commit" },         // RequestHandlers.commit
            { 7, "dbrowse" },               // RequestHandlers.dbrowse
            { 8, "populate" },              // RequestHandlers.populate
            { 9, "deleter" },               // deleter (D365, Teams)
            { 10, "statementsearch" },      // RequestHandlers.statementsearch
            { 14, "admin/cores" },          // core admin
            { 15, "stream" },               // streaming expressions
            { 19, "import" },               // index import
            { 22, "searchupdate" },         // search and update documents
            { 30, "cvupdate" },             // HandlerType.CHND_UPDATE
            { 31, "cvupdate/v2" },          // HandlerType.CHND_UPDATE_V2
            { 32, "cvdelete" },             // HandlerType.CHND_WRITE_DELETE
            { 33, "contentindex" },         // HandlerType.CHND_UPDATE_CONTENTINDEX
            { 34, "contentindex/v2" },      // HandlerType.CHND_UPDATE_CONTENTINDEX_V2
            { 35, "pruneversions" },        // HandlerType.CHND_PRUNEVERSIONS
            { 36, "pruneversions/v2" },     // HandlerType.CHND_PRUNEVERSIONS_V2
            { 37, "pruneversions/v3" },     // HandlerType.CHND_PRUNEVERSIONS_V3
            { 38, "transaction" },          // HandlerType.CHND_APPEND_TO_TRANSACTION
            { 39, "transaction/v2" },       // HandlerType.CHND_APPEND_TO_TRANSACTION_V2
            { 40, "taillog" },              // HandlerType.CHND_TAIL_LOG
        };

        private const int DEFAULT_HANDLER = 0;
        private const string DEFAULT_PATH = "select";

        #endregion

        private readonly List<Query> filters = new List<Query>();
        private readonly List<Sort> sorts = new List<Sort>();
        private readonly List<Facet> facets = new List<Facet>();
        private readonly List<KeyValuePair<string, string>> searchParameters = new List<KeyValuePair<string, string>>();
        private JObject jsonFacet;
        private HighlightParameterCollection highlightParameters;

        /// <summary>
        /// The parameter string built by SetQueryUrl.
        /// </summary>
        protected string _queryurl;

        #region Constructors

        /// <summary>
        /// A search request (select handler).
        /// </summary>
        public QueryBuilder(SolrSearcher solrSearcher)
            : this(solrSearcher, DEFAULT_HANDLER)
        {
        }

        /// <summary>
        /// A request to the handler of that number.
        /// </summary>
        public QueryBuilder(SolrSearcher solrSearcher, int queryHandlerType)
        {
            SolrSearcher = solrSearcher;
            QueryHandlerType = queryHandlerType;
            Query = new Query();
            Rows = 10;
            Page = 1;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The searcher of the core the request goes to.
        /// </summary>
        public SolrSearcher SolrSearcher { get; private set; }

        /// <summary>
        /// The main query (q).
        /// </summary>
        public Query Query { get; set; }

        /// <summary>
        /// The filters (fq) in the order added.
        /// </summary>
        public Query[] QueryFilters
        {
            get { return filters.ToArray(); }
        }

        /// <summary>
        /// The explicit sorts in the order added.
        /// </summary>
        public Sort[] Sorts
        {
            get { return sorts.ToArray(); }
        }

        /// <summary>
        /// Page size (rows); 10 until set.
        /// </summary>
        public int Rows { get; set; }

        /// <summary>
        /// 1-based page; start = (Page - 1) * Rows unless Offset is set.
        /// </summary>
        public int Page { get; set; }

        /// <summary>
        /// Explicit start offset; used when non-zero, or always with CustomPaging.
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// When true, start is Offset.
        /// </summary>
        public bool CustomPaging { get; set; }

        /// <summary>
        /// When false (default), relevance (score desc) is sorted on before the explicit sorts.
        /// </summary>
        public bool DisableSortByScore { get; set; }

        /// <summary>
        /// Adds debugQuery=true.
        /// </summary>
        public bool IsDebugEnabled { get; set; }

        /// <summary>
        /// Whether shards that fail may be left out of the result.
        /// </summary>
        public bool IsPartialResultAllowed { get; set; }

        /// <summary>
        /// The handler number given to the constructor.
        /// </summary>
        public int QueryHandlerType { get; private set; }

        /// <summary>
        /// HTTP timeout of the request in milliseconds; 0 means the client default.
        /// </summary>
        public int TimeoutInMS { get; set; }

        /// <summary>
        /// The request URL: the core URL plus the handler's path.
        /// </summary>
        public string SOLR_SEARCH
        {
            get
            {
                string path;
                if (!handlerPaths.TryGetValue(QueryHandlerType, out path))
                {
                    path = DEFAULT_PATH;
                }
                return SolrSearcher.CombineUrl(SolrSearcher.SOLR, path);
            }
        }

        /// <summary>
        /// The whole parameter string, form-encoded, without a leading '?'; rebuilt on every read.
        /// </summary>
        public string QueryUrl
        {
            get
            {
                SetQueryUrl();
                return _queryurl;
            }
        }

        /// <summary>
        /// The same parameters as a GET query string (for logs); rebuilt on every read.
        /// </summary>
        public string QueryForGETMethod
        {
            get
            {
                SetQueryUrl();
                return _queryurl;
            }
        }

        /// <summary>
        /// Request body (update requests); null when the parameters are the body.
        /// </summary>
        public string Body { get; private set; }

        /// <summary>
        /// Content type of Body, e.g. application/xml.
        /// </summary>
        public string BodyFormat { get; private set; }

        /// <summary>
        /// Parameters appended verbatim after all others (starting with '&amp;'); none here.
        /// </summary>
        public virtual string ExtendedParameters
        {
            get { return string.Empty; }
        }

        #endregion

        #region Request content

        /// <summary>
        /// Adds a filter (fq).
        /// </summary>
        public void AddFilter(Query filter)
        {
            filters.Add(filter);
        }

        /// <summary>
        /// Adds a sort after the ones added before.
        /// </summary>
        public void AddSort(Sort sort)
        {
            sorts.Add(sort);
        }

        /// <summary>
        /// Adds a facet; its UrlParameters go into the request.
        /// </summary>
        public virtual void AddFacet(Facet facet)
        {
            facets.Add(facet);
        }

        /// <summary>
        /// Adds a JSON facet object; objects added later are merged into the earlier ones (later
        /// keys win) and sent as one json.facet.
        /// </summary>
        public void AddJSONFacet(string json)
        {
            JObject facet = JObject.Parse(json);
            if (jsonFacet == null)
            {
                jsonFacet = facet;
            }
            else
            {
                jsonFacet.Merge(facet, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
            }
        }

        /// <summary>
        /// Adds a request parameter (repeatable); the value is URL-encoded when sent.
        /// </summary>
        public void AddSearchParameter(string name, string value)
        {
            searchParameters.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// Sets the highlighting request.
        /// </summary>
        public void AddHighlightParameterCollection(HighlightParameterCollection collection)
        {
            highlightParameters = collection;
        }

        /// <summary>
        /// The highlighting request set last (its parameters may still be changed), or null.
        /// </summary>
        public HighlightParameterCollection GetHighlightParameterCollection()
        {
            return highlightParameters;
        }

        /// <summary>
        /// Sets the request body and its content type; the parameters then travel in the URL.
        /// </summary>
        public void SetBody(string body, string contentType)
        {
            Body = body;
            BodyFormat = contentType;
        }

        #endregion

        #region Building

        /// <summary>
        /// The q text.
        /// </summary>
        protected virtual string GetQueryString()
        {
            return Query.ToString();
        }

        /// <summary>
        /// Builds _queryurl: q, fq, start, rows, sort, facets, json.facet, highlighting, the added
        /// parameters, debugQuery, then ExtendedParameters verbatim.
        /// </summary>
        protected virtual void SetQueryUrl()
        {
            List<string> parts = new List<string>();

            string query = GetQueryString();
            if (!string.IsNullOrEmpty(query))
            {
                parts.Add(SOLR_PARAM_QUERY + "=" + HttpUtility.UrlEncode(query));
            }
            // Filter texts were encoded when their builders were made; only the prefix is encoded.
            foreach (Query filter in filters)
            {
                parts.Add(SOLR_PARAM_QUERY_FILTER + "=" + HttpUtility.UrlEncode(filter.FunctionQuery) + filter.ToString());
            }

            int start = CustomPaging || Offset > 0 ? Offset : (Page - 1) * Rows;
            parts.Add(SOLR_PARAM_STARTAT + "=" + start);
            parts.Add(SOLR_PARAM_ROWS + "=" + Rows);

            List<string> sortClauses = sorts.Select(s => s.ToString()).ToList();
            if (!DisableSortByScore)
            {
                sortClauses.Insert(0, new Sort("score", SortOrder.Descending).ToString());
            }
            if (sortClauses.Count > 0)
            {
                parts.Add(SOLR_PARAM_SORT + "=" + string.Join(",", sortClauses));
            }

            parts.AddRange(facets.Select(f => f.UrlParameters).Where(p => !string.IsNullOrEmpty(p)));
            if (jsonFacet != null)
            {
                parts.Add("json.facet=" + HttpUtility.UrlEncode(jsonFacet.ToString(Formatting.None)));
            }
            AddHighlightParts(parts);

            parts.AddRange(searchParameters.Select(p => p.Key + "=" + HttpUtility.UrlEncode(p.Value)));
            if (IsDebugEnabled)
            {
                parts.Add("debugQuery=true");
            }

            _queryurl = string.Join("&", parts) + ExtendedParameters;
        }

        /// <summary>
        /// hl=true, hl.fl and the per-field markup, snippets and merge options of the fields the
        /// schema knows.
        /// </summary>
        private void AddHighlightParts(List<string> parts)
        {
            if (highlightParameters == null)
            {
                return;
            }
            HighlightParameter[] fields = highlightParameters.HighlightParameters.Where(h => h.SolrField != null).ToArray();
            if (fields.Length == 0)
            {
                return;
            }
            parts.Add("hl=true");
            parts.Add("hl.fl=" + HttpUtility.UrlEncode(string.Join(",", fields.Select(h => h.SolrField.Name))));
            foreach (HighlightParameter field in fields)
            {
                string prefix = "f." + field.SolrField.Name + ".hl.";
                if (field.SimplePreText != null)
                {
                    parts.Add(prefix + "simple.pre=" + HttpUtility.UrlEncode(field.SimplePreText));
                }
                if (field.SimplePostText != null)
                {
                    parts.Add(prefix + "simple.post=" + HttpUtility.UrlEncode(field.SimplePostText));
                }
                if (field.Snippets > 0)
                {
                    parts.Add(prefix + "snippets=" + field.Snippets);
                }
                if (field.MergeContiguous)
                {
                    parts.Add(prefix + "mergeContiguous=true");
                }
            }
        }

        #endregion
    }
}
