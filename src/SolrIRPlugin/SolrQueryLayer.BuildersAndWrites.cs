/*
 * Turns search items and caller input into Solr field maps, query strings, filter queries and XML
 * update or delete bodies, and sends writes to Solr. GetIndexingNameValues flattens a result item
 * into indexed field names and values through IndexItemPropsBuilder. Every BuildQuery overload
 * ends in the list overload, which joins sub-queries with an AND or OR operator. The filter
 * builders add to the shared queryFilters list, and Insert, UpdateDocuments and DeleteDocuments
 * hand that list to every request they build. Initialize(hosts) stores the hosts and starts the
 * engines, and DeleteDocumentsFromAllCores reads those hosts.
 */
using org.apache.solr.SolrSharp.Query.Parameters;
using System;
using System.Collections.Generic;
using SolrIRPlugin.SolrResults;
using org.apache.solr.SolrSharp.Configuration;
using org.apache.solr.SolrSharp.Query;
using SolrIRPlugin.SolrQuery;
using DM2WebLib;
using System.Text;
using DM2ContentIndexingMsg;
using DM2WebLib.Utils;
using Pelvevel.InfoRetrieval;
using System.Linq;
using databrowseMsg;


namespace SolrIRPlugin
{
    public partial class SolrQueryLayer : IQueryLayer
    {
        /// <summary>
        /// Maps one result item to index field names and values, using indexProfileMap to resolve
        /// field names. Common fields are always passed to the builder. The e-mail block runs only
        /// when both appSpecific and eMail are set. CLOUDID and ITEM_ADDED_TIME are added only when
        /// positive. The result is whatever the builder collected in NamesValues.
        /// </summary>
        public Dictionary<string, string> GetIndexingNameValues(GResultItem item)
        {
            if (null == item)
            {
                throw new ArgumentNullException(nameof(item));
            }

            // One builder collects every pair, so this method returns a single dictionary.
            var builder = new IndexItemPropsBuilder(indexProfileMap);

            // Trim is called on documentId directly, so it must not be null. A value such as " 123
            // " is stored as "123".
            builder.InsertFieldValue("CONTENTID", item.documentId.Trim());
            builder.InsertFieldValue("AFILEID", item.aFileId);
            builder.InsertFieldValue("AFILELENGTH", item.aFileLength);
            builder.InsertFieldValue("AFILEOFFSET", item.aFileOffset);
            builder.InsertFieldValue("COMMCELLNO", item.commcellNo);
            // The cast to long picks the numeric overload of InsertFieldValue for the data type.
            builder.InsertFieldValue("DATA_TYPE", (long)item.dataType);
            builder.InsertFieldValue("CV_TURBO_GUID", item.turboGuid);
            builder.InsertFieldValue("FAST_VIEWSOURCEURL", item.viewsourceurl);
            builder.InsertFieldValue("APPTYPE", item.appType);
            builder.InsertFieldValue("APPID", item.appId);
            builder.InsertFieldValue("CLIENTID", item.clientId);
            builder.InsertFieldValue("SIZEINKB", item.sizeKB);
            // The four time fields go through InsertDateValue rather than InsertFieldValue, so the
            // builder formats them as dates.
            builder.InsertDateValue("MODIFIEDTIME", item.modifiedTime);
            builder.InsertDateValue("FILE_ACCESSEDTIME", item.accessTime);
            builder.InsertDateValue("BACKUPENDTIME", item.backupEndTime);
            builder.InsertDateValue("BACKUPTIME", item.backupTime);
            builder.InsertFieldValue("JOBID", item.jobId);
            builder.InsertFieldValue("CIJOBID", item.ciJobId);
            builder.InsertFieldValue("ERRNO", item.pushError);
            builder.InsertFieldValue("FAST_MIME", item.MIMEType);
            builder.InsertFieldValue("docvector", item.docVector);
            // The same folder path is written under two names, FILE_FOLDER and FOLDER, so queries
            // on either field find the item.
            builder.InsertFieldValue("FILE_FOLDER", item.folderPath);
            builder.InsertFieldValue("FOLDER", item.folderPath);

            //Email Specific values
            if (item.appSpecific != null && item.appSpecific.eMail != null)
            {
                // Sender, recipients, CC and BCC are each written twice: once to the EMAIL_ field
                // and once to the matching _DISPLAY field.
                builder.InsertFieldValue("EMAIL_FROM", item.appSpecific.eMail.from);
                builder.InsertFieldValue("EMAIL_SMTPFROM", item.appSpecific.eMail.smtpFrom);
                builder.InsertFieldValue("FROM_DISPLAY", item.appSpecific.eMail.from);
                builder.InsertFieldValue("EMAIL_TO", item.appSpecific.eMail.to);
                builder.InsertFieldValue("EMAIL_SMTPTO", item.appSpecific.eMail.smtpTo);
                builder.InsertFieldValue("TO_DISPLAY", item.appSpecific.eMail.to);
                builder.InsertFieldValue("EMAIL_CC", item.appSpecific.eMail.cc);
                builder.InsertFieldValue("CC_DISPLAY", item.appSpecific.eMail.cc);
                builder.InsertFieldValue("EMAIL_SMTPCC", item.appSpecific.eMail.smtpCC);
                builder.InsertFieldValue("EMAIL_SUBJECT", item.appSpecific.eMail.subject);
                builder.InsertFieldValue("EMAIL_ATTACHMENTS", item.appSpecific.eMail.attachments);
                // The comparison is exact and case-sensitive. Only a specialFlag of "HasAttach"
                // gives "true"; null, "hasattach" or any other value gives "false".
                builder.InsertFieldValue("HAS_ATTACHMENT", item.appSpecific.eMail.specialFlag == "HasAttach" ? "true" : "false");
                builder.InsertFieldValue("EMAIL_ATTACHMENTNAME", item.appSpecific.eMail.attachmentName);
                builder.InsertFieldValue("EMAIL_BCC", item.appSpecific.eMail.bcc);
                builder.InsertFieldValue("BCC_DISPLAY", item.appSpecific.eMail.bcc);
                builder.InsertFieldValue("EMAIL_SMTPBCC", item.appSpecific.eMail.smtpBCC);
                // The mailbox is stored under CUSTODIAN. suggestionFacetFieldToQueryField maps
                // that facet name to CUSTODIAN_NAME for queries.
                builder.InsertFieldValue("CUSTODIAN", item.appSpecific.eMail.mailBox);
                builder.InsertFieldValue("LINKS", item.appSpecific.eMail.links);
                builder.InsertFieldValue("EMAIL_ATTACHEDTO", item.appSpecific.eMail.attachedTo);
                builder.InsertFieldValue("EMAIL_HEADER", item.appSpecific.eMail.header);
                builder.InsertFieldValue("EMAIL_CONVINDEX", item.appSpecific.eMail.convid);
                builder.InsertFieldValue("EMAIL_CONVTOPIC", item.appSpecific.eMail.convtopic);
                builder.InsertFieldValue("EMAIL_MSGFLAGS", item.appSpecific.eMail.messageFlags);
                builder.InsertFieldValue("EMAIL_CATEGORY", item.appSpecific.eMail.category);
                builder.InsertFieldValue("EMAIL_IMPORTANCE", item.appSpecific.eMail.importance);
            }

            // A cloudId of 0 or less leaves the CLOUDID field out entirely instead of storing 0.
            if (item.cloudId > 0)
            {
                builder.InsertFieldValue("CLOUDID", item.cloudId);
            }
            // An itemAddedTime of 0 or less leaves ITEM_ADDED_TIME out of the map.
            if (item.itemAddedTime > 0)
            {
                builder.InsertFieldValue("ITEM_ADDED_TIME", item.itemAddedTime);
            }
            return builder.NamesValues;
        }

        private Dictionary<string, string> _statAliasNames = new Dictionary<string, string>();
        /// <summary>
        /// Lists the value types that count as exportable: bool, string, 16-, 32- and 64-bit
        /// integers, float, double and DateTime.
        /// </summary>
        private List<Type> allowedExportTypes = new List<Type>()
        {
            typeof(bool), typeof(string), typeof(Int16), typeof(Int32), typeof(Int64), typeof(float), typeof(double), typeof(DateTime),
        };
        /// <summary>
        /// Maps a suggestion facet field to the field used for querying. For example, a suggestion
        /// picked from EMAIL_FROM_STRING is searched on FROM_DISPLAY.
        /// </summary>
        protected Dictionary<string, string> suggestionFacetFieldToQueryField = new Dictionary<string, string>()
        {
            {"EMAIL_FROM_STRING", "FROM_DISPLAY"},
            {"FOLDER_PATH", "FOLDER"},
            {"CUSTODIAN", "CUSTODIAN_NAME"}
        };

        protected int defaultFacetCount = 4;
        protected bool excludeFiltersForFaceting = true;
        protected EvDebugDM2Wrapper logger = LogUtil.getLogger();
        protected Dictionary<string, List<string>> extendedParameters = new Dictionary<string, List<string>>();
        /// <summary>
        /// BuildQueryFilter and the methods built on it append filters here. Insert,
        /// UpdateDocuments and DeleteDocuments pass this list to each builder they create. No
        /// method here removes entries.
        /// </summary>
        protected List<Query> queryFilters = new List<Query>();
        protected List<string> pingFailedSolrHosts = new List<string>();
        private int queryLogLevel = 1;
        private JsonStructure facetStructure = new JsonStructure();
        private Dictionary<string, FacetInfo> facetInfoContainer = new Dictionary<string, FacetInfo>();
        private Dictionary<string, FacetReqResp> facetReqRespMap = new Dictionary<string, FacetReqResp>();
        private StringParameterComparer stringParameterComparer = new StringParameterComparer();
        private DateParameterComparer dateParameterComparer = new DateParameterComparer();
        private RangeParameterComparer rangeParameterComparer = new RangeParameterComparer();
        private Dictionary<string, StatsInfo> StatInfoContainer = new Dictionary<string, StatsInfo>();
        private Dictionary<string, string> StatGroupContainer = new Dictionary<string, string>();
        private Dictionary<string, object> statParamContainer = new Dictionary<string, object>();

        /// <summary>
        /// Public flag that starts as true.
        /// </summary>
        public bool ReturnTotalHits = true;

        // Empty Constructor so that we can instantiate WebApi	
        public SolrQueryLayer()
        {
            // 600000 ms is ten minutes.
            QueryTimeoutInMS = 600000;
            this.ValidateFields = true;
            // Read once at construction. Initialize(hosts) uses it to choose between starting
            // several engines and starting a single one.
            IsPartialResultsAllowd = dmConf.IsPartialResultAllowedInAnalytics();
        }

        /// <summary>
        /// The order matters. Data structures are reset first, then hosts are stored and the
        /// engines are started. Default facet fields load only if startup succeeded and both facet
        /// flags are set. UpdateDynamicFieldsInIndexProfile runs even when startup failed. The
        /// return value is the startup result.
        /// </summary>
        public virtual bool Initialize(List<HostInfo> hosts)
        {
            InitializeDataStructures(true);
            this.hosts = hosts;

            bool initialize = IsPartialResultsAllowd ? InitializeSolrEngines() : InitializeSolrEngine();
            if (initialize && EnableFacetQuery && EnableDefaultFacets)
            {
                PopulateDefaultFacetFields();
            }
            UpdateDynamicFieldsInIndexProfile();
            return initialize;
        }

        /// <summary>
        /// Only resets the data structures, passing false. Hosts and engines are left as they are.
        /// </summary>
        public virtual void Initialize()
        {
            InitializeDataStructures(false);
        }

        /// <summary>
        /// Stores the location parameter on the instance in _locationParameter instead of returning
        /// it. Compared with BuildLocationQuery, it passes an extra true to the constructor. The
        /// field name is mapped to its Solr name first.
        /// </summary>
        public void SetLocationParameters(string field, string lat, string lon, int diameter = 0, bool geoFilter = true)
        {
            _locationParameter = new LocationQueryParameter(GetDefaultSolrFieldName(field), lat, lon, diameter, geoFilter, true);
        }

        /// <summary>
        /// Builds Location Query for Solr Searches. If the last two parameters are not specified, will build a query of the form
        /// FieldName:[latitude, longitude] else a query of the form FieldName:[latitude, longitude] distance = xyz
        /// </summary>
        public string BuildLocationQuery(string field, string lat, string lon, int diameter = 0, bool geofilter = true)
        {
            // Builds a point query string without changing instance state. The field is mapped to
            // its Solr name first.
            LocationQueryParameter param = new LocationQueryParameter(GetDefaultSolrFieldName(field), lat, lon, diameter, geofilter);
            return param.ToString();
        }

        public string BuildLocationRangeQuery(string field, string minLat, string maxLat, string minLon, string maxLon)
        {
            // Bounding-box form: the field is mapped to its Solr name, and the minimum and maximum
            // latitude and longitude are passed as given.
            LocationQueryParameter param = new LocationQueryParameter(GetDefaultSolrFieldName(field), minLat, maxLat, minLon, maxLon);
            return param.ToString();
        }

        /// <summary>
        /// Builds Solr Keyword Search Query By Combining the allowed fields set, keyWords and Operator op . 
        /// </summary>
        public string BuildQuery(List<string> querySubStrings, QueryOperator op)
        {
            string retVal = string.Empty;
            List<string> subQueryList = new List<string>();
            DM2RawQueryParameterCollection queryColl = null;
            try
            {
                if (querySubStrings != null && querySubStrings.Count > 0)
                {
                    List<RawQueryParameter> rawParameters = new List<RawQueryParameter>();
                    foreach (string querySubString in querySubStrings)
                    {
                        if (!string.IsNullOrEmpty(querySubString))
                        {
                            //See COMM-33640. Solr Cloud hangs with nested query with 1023 levels. 
                            if (rawParameters.Count == 1023)
                            {
                                queryColl = new DM2RawQueryParameterCollection("Default", rawParameters, (ParameterJoinEx)op);
                                subQueryList.Add(queryColl.ToString());
                                //reinitialize so that we dont have more than 1023 levels of nesting
                                rawParameters.Clear();
                            }
                            rawParameters.Add(new RawQueryParameter(querySubString));
                        }
                    }
                    // The last or only chunk. Without a flush, this collection alone is the
                    // result.
                    queryColl = new DM2RawQueryParameterCollection("Default", rawParameters, (ParameterJoinEx)op);
                    if (subQueryList.Count > 0)
                    {
                        subQueryList.Add(queryColl.ToString());
                        // The recursive call chunks again if there are more than 1023 chunk
                        // strings, so no single collection ever holds more than 1023 entries.
                        retVal = BuildQuery(subQueryList, op);
                    }
                    else
                    {
                        retVal = queryColl.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("SolrQueryLayer::BuildQuery", "Exception while building the SOLR query:[{0}]", ex.Message);
                // The error is logged, then rethrown with its original stack.
                throw;
            }
            return retVal;
        }

        /// <summary>
        /// Builds Solr Keyword Search Query By Combining the allowed fields set, keyWords and Operator op . 
        /// </summary>
        public string BuildQuery(string querySubString, QueryOperator op)
        {
            string retVal = string.Empty;
            try
            {

                List<string> subQueryList = new List<string>();
                subQueryList.Add(querySubString);
                retVal = BuildQuery(subQueryList, op);
            }
            catch (Exception ex)
            {
                logger.Error("SolrQueryLayer::BuildQuery",
                                        "Exception while building the SOLR query for query string:[{0}], exception:[{1}]",
                                         retVal, ex.Message);
                throw;
            }
            return retVal;
        }

        /// <summary>
        /// The base version returns the column unchanged and ignores exactMatch. BuildQuery calls
        /// it for every column, so a derived class can change the field each value is matched
        /// against.
        /// </summary>
        protected virtual string GetQueryFieldName(string field, bool exactMatch = false)
        {
            return field;
        }

        /// <summary>
        /// Builds Solr Keyword Search Query By Combining the allowed fields set, keyWords and Operator op . 
        /// </summary>
        public string BuildQuery(string fieldName,
                                 List<string> fieldValues,
                                 QueryOperator op,
                                 bool exactMatch = false,
                                 bool allowTermQuery = false)
        {
            // wildcard are always allowed in the search string
            bool allowWildcard = true;
            string retVal = string.Empty;
            try
            {
                if (fieldValues != null)
                {
                    // UpstreamFTS-42343: If it is a keyword query with only ENGLSIH selected, then need to wrap all keywords in parenthasis to help edismax stemming
                    if (fieldName == "KEYWORD" && (Languages != null && Languages.Count == 1 && Languages.Contains("ENGLISH") || (Languages == null || Languages.Count == 0)))
                    {
                        // Each value is wrapped in its own parentheses, so "red car" becomes "(red
                        // car)" before the values are joined with op.
                        fieldValues = fieldValues.Select(val => "(" + val + ")").ToList();
                        return BuildQuery(fieldValues, op);
                    }

                    // UpstreamFTS-68041: Not building string in way as mentioned in https://solr.apache.org/guide/6_6/query-screen.html#Query-Screen-Query-ParserDefaultOperator
                    // As it is not supported for our version of solr sharp as of now, so building it by joining fieldValues with ,                    
                    if (fieldValues.Count() > 0 && op == QueryOperator.OR && allowTermQuery && IsTermQueryNeeded(fieldName))
                    {
                        retVal = "{!terms f=" + GetDefaultSolrFieldName(fieldName) + "}" + string.Join(",", fieldValues);
                    }
                    else
                    {
                        //Build Query Sub string for each field value
                        List<string> subQueryList = new List<string>();
                        // Empty values are skipped. If GetSolrFieldName returns null, the value
                        // adds nothing. If it maps field F to columns A and B, values x and y with
                        // AND give (A:x OR B:x) AND (B:y OR B:y) in shape.
                        foreach (string fieldValue in fieldValues)
                        {
                            if (!string.IsNullOrEmpty(fieldValue))
                            {
                                List<QueryParameter> fieldParameters = new List<QueryParameter>();
                                //Get solr field name
                                List<string> fieldNames = GetSolrFieldName(fieldName);

                                if (fieldNames != null)
                                {
                                    //we have to use an extra bracket so that the field to value mapping works.
                                    //search for sharing => author:shawn OR titile:sharing is evalauted as (author:shawn OR title:sharing)

                                    //create key value pair for each field
                                    foreach (string column in fieldNames)
                                    {
                                        // NOTE: to DEBUG, always store to different list variable in
                                        // order to find the line where exception occurs
                                        // UPSTREAMFTS-29047
                                        DM2QueryParameter pair = new DM2QueryParameter(GetQueryFieldName(column, exactMatch),
                                                                   fieldValue,
                                                                   allowWildcard);

                                        fieldParameters.Add(pair);
                                    }

                                    // The columns inside one value are always joined with OR,
                                    // whatever op is. op only joins the groups of different
                                    // values.
                                    DM2SolrQueryParamterCollection queryCollection = new DM2SolrQueryParamterCollection("Default", fieldParameters, ParameterJoinEx.OR);
                                    //We need to Group All FieldNames with same fieldValue using OR.
                                    //If field Name provided is A B and C then Search should be (a:value OR b:value OR C:value)
                                    subQueryList.Add(queryCollection.ToString());
                                }
                            }
                        }
                        //We need to Group All FieldNames and Field Values with same using op.(AND or OR)
                        retVal = BuildQuery(subQueryList, op);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("SolrQueryLayer::BuildQuery",
                                        "Exception while building the SOLR query for field name:[{0}], exception:[{1}]",
                                         fieldName, ex.Message);
                throw;
            }
            return retVal;
        }

        /// <summary>
        /// Returns true only when the configuration reports term query support and the field is
        /// APPID or CLIENTID. A derived class can widen this set.
        /// </summary>
        protected virtual bool IsTermQueryNeeded(string fieldName)
        {
            bool isTermQueryNeeded = false;
            if (dmConf.IsTermQuerySupported())
            {
                if (fieldName == "APPID" || fieldName == "CLIENTID")
                {
                    isTermQueryNeeded = true;
                }
            }
            return isTermQueryNeeded;
        }

        /// <summary>
        /// Builds Solr Keyword Search Query By Combining the allowed field, keyWords and Operator op(OR ro AND) . 
        /// </summary>
        public string BuildQuery(string fieldName,
                                 string fieldValue,
                                 QueryOperator op = QueryOperator.AND,
                                 bool exactMatch = false,
                                 bool allowTermQuery = false)
        {
            string retVal = string.Empty;
            try
            {
                List<string> fieldValues = new List<string>();
                fieldValues.Add(fieldValue);
                retVal = BuildQuery(fieldName, fieldValues, op, exactMatch, allowTermQuery);
            }
            catch (Exception ex)
            {
                logger.Error("SolrQueryLayer::BuildQuery",
                                         "Exception while building the SOLR query for field name:[{0}] fieldValue:[{1}], exception:[{2}]",
                                          fieldName, fieldValue, ex.Message);
                throw;
            }
            return retVal;
        }

        /// <summary>
        /// Builds Range query Search Query By range query on given field. 
        /// </summary>
        public string BuildRangeQuery(string fieldName, string startValue, string endValue, bool exclusiveStart = false, bool exclusiveEnd = false)
        {
            string queryString = string.Empty;
            try
            {
                //First Check for * in the range. If start is not provided put it *. 
                //If end is not provided put it as *.
                if (string.IsNullOrEmpty(startValue)
                    || startValue == Int64.MinValue.ToString())
                {
                    startValue = "*";
                }
                // Together with the start check, a call with both ends open gives a range of * to
                // *, which matches every document that has the field.
                if (string.IsNullOrEmpty(endValue)
                    || endValue == Int64.MaxValue.ToString())
                {
                    endValue = "*";
                }

                //Get solr field name
                List<string> fieldNames = GetSolrFieldName(fieldName);

                if (fieldNames != null)
                {
                    List<string> subQueryList = new List<string>();
                    foreach (string column in fieldNames)
                    {
                        RangeQueryParameter temp = new RangeQueryParameter(column, startValue, endValue, exclusiveStart, exclusiveEnd);
                        // we need to use extra brackets so that the query term is evaluated corrently when parsed.
                        //Reason to use extra bracket is same as mentioned in BuildQuery function!.
                        subQueryList.Add(string.Format("({0})", temp.ToString()));
                    }
                    queryString = BuildQuery(subQueryList, QueryOperator.OR);
                }
            }
            catch (Exception ex)
            {
                logger.Error("SolrQueryLayer::BuildRangeQuery",
                                         "Exception while building the SOLR query for field name:[{0}], exception:[{1}]",
                                          fieldName, ex.Message);
                throw;

            }
            return queryString;
        }

        /// <summary>
        /// Build a FilterQuery and stores it to Global Query Filter List. 
        /// Query filters applied for entire queryLayer
        /// </summary>
        public virtual void BuildQueryFilter(string qFilter)
        {
            // The true argument builds the query as a filter query. When filter caching is off,
            // the local parameter {!cache=false} is attached. The filter stays in queryFilters and
            // applies to later requests built from that list.
            DM2SolrQueryBuilder builder = new DM2SolrQueryBuilder(this.solrSearcher, qFilter, true); // this is the filter query care full
            if (!CacheSolrFilters)
            {
                builder.Query.FunctionQuery = "{!cache=false}";
            }
            queryFilters.Add(builder.Query);
        }

        public virtual void BuildQueryFilter(string qFilter, string functionQuery)
        {
            DM2SolrQueryBuilder builder = new DM2SolrQueryBuilder(this.solrSearcher, qFilter, true); // this is the filter query care full
            if (!CacheSolrFilters)
            {
                builder.Query.FunctionQuery = "{!cache=false}";
            }
            builder.Query.FunctionQuery = functionQuery;
            queryFilters.Add(builder.Query);
        }

        /// <summary>
        /// Builds a plain field query with term queries turned off, registers it as a filter with
        /// the {!cvpostfilter} local parameter, and returns the query without that prefix.
        /// </summary>
        public virtual string BuildPostQueryFilter(string field, List<string> values, QueryOperator op)
        {
            string fq = this.BuildQuery(field, values, op, exactMatch: false, allowTermQuery: false);
            this.BuildQueryFilter(fq, "{!cvpostfilter}");
            return fq;
        }

        /// <summary>
        /// Registers the given string as a filter with the {!cvpostfilter} local parameter and
        /// returns it unchanged.
        /// </summary>
        public virtual string BuildPostQueryFilter(string queryString)
        {
            this.BuildQueryFilter(queryString, "{!cvpostfilter}");
            return queryString;
        }

        /// <summary>
        /// Builds a "{!collapse field=… sort='…' nullPolicy=…}" filter, registers it through
        /// BuildQueryFilter and returns it. collapseSortSpec must not be null, because its Length
        /// is read. An empty spec leaves out the sort clause.
        /// </summary>
        public virtual string BuildCollapseQueryFilter(string collapseFieldName, string collapseSortSpec, NullPolicy nullPolicy = NullPolicy.DEFAULT)
        {
            // This builder is never submitted. It only serves GetSortingFieldName when sort fields
            // are mapped.
            DM2SolrQueryBuilder builder = new DM2SolrQueryBuilder(this.solrSearcher);
            StringBuilder collapseFilter = new StringBuilder();
            collapseFilter.Append("{!collapse");
            collapseFilter.AppendFormat(" field={0}", GetDefaultSolrFieldName(collapseFieldName));
            if (collapseSortSpec.Length > 0)
            {
                string sortSpec = string.Empty;
                if (collapseSortSpec.Contains(","))
                {
                    // Each comma-separated entry must split into exactly two tokens on spaces, a
                    // field and a direction; other entries are dropped. "MODIFIEDTIME desc,
                    // SIZEINKB asc" keeps both entries, but "SIZEINKB asc " has a trailing space,
                    // gives three tokens and is dropped, since only TrimStart is applied.
                    string[] sortEntries = collapseSortSpec.Split(',');
                    StringBuilder sortBuilder = new StringBuilder();
                    foreach (string sortEntry in sortEntries)
                    {
                        string[] sortParts = sortEntry.TrimStart().Split(' ');
                        if (sortParts.Length == 2)
                        {
                            if (sortBuilder.Length > 0)
                            {
                                sortBuilder.Append(",");
                            }
                            sortBuilder.AppendFormat("{0} {1}", GetSortingFieldName(builder, sortParts[0]), sortParts[1]);
                        }
                    }
                    sortSpec = sortBuilder.ToString();
                }
                else
                {
                    // The single-entry form follows the same two-token rule. A malformed entry
                    // leaves sortSpec empty, so the output contains sort=''.
                    string[] sortParts = collapseSortSpec.TrimStart().Split(' ');
                    if (sortParts.Length == 2)
                    {
                        sortSpec = string.Format("{0} {1}", GetSortingFieldName(builder, sortParts[0]), sortParts[1]);
                    }
                }
                collapseFilter.AppendFormat(" sort='{0}'", sortSpec);
            }
            // DEFAULT leaves nullPolicy out, so Solr applies its own default. The other three
            // values are written in lower case.
            if (nullPolicy != NullPolicy.DEFAULT)
            {
                string nullPolicyStr = "";
                switch (nullPolicy)
                {
                    case NullPolicy.COLLAPSE:
                        nullPolicyStr = "collapse";
                        break;
                    case NullPolicy.EXPAND:
                        nullPolicyStr = "expand";
                        break;
                    case NullPolicy.IGNORE:
                        nullPolicyStr = "ignore";
                        break;
                }
                collapseFilter.AppendFormat(" nullPolicy={0}", nullPolicyStr);
            }
            collapseFilter.Append("}");
            BuildQueryFilter(collapseFilter.ToString());
            return collapseFilter.ToString();
        }

        /// <summary>
        /// Joins field fragments, such as those from BuildUpdateQuery(field, value), into one
        /// &lt;doc&gt; element. The fragments are not escaped again here.
        /// </summary>
        public string BuildUpdateQuery(List<string> values)
        {
            string str = string.Join("", values);
            return string.Format("<doc>{0}</doc>", str);
        }

        /// <summary>
        /// Returns false only for the exact, case-sensitive names "body" and "content". The result
        /// is passed to EncodeStringInCDATA as its second argument.
        /// </summary>
        protected virtual bool replaceXMLControlChars(string field)
        {
            bool retVal = true;
            if (String.Equals(field, "body") ||
                     String.Equals(field, "content"))
            {
                retVal = false;
            }
            return retVal;
        }

        public string BuildUpdateQuery(string field, string value)
        {
            // The field name is mapped with the second argument false, and the mapped name decides
            // whether control characters are replaced. Only the value is passed through
            // EncodeStringInCDATA.
            return string.Format("<field name=\"{0}\">{1}</field>", GetDefaultSolrFieldName(field, false), EncodeStringInCDATA(value, replaceXMLControlChars(GetDefaultSolrFieldName(field, false))));
        }

        public string BuildQueryPrefix(string typeValue, List<string> prefixKeys, List<string> prefixValues)
        {
            DM2LocalParameter propList = new DM2LocalParameter(typeValue, prefixKeys, prefixValues);
            return propList.ToString();
        }


        /// <summary>
        /// Function to build the recursive query.
        /// </summary>
        public virtual string BuildRecursiveUpdateQuery(List<string> values, string query, string subQuery, string updateCondition, string mainQueryFetchFieldName, string subQueryQFieldName,
                                                                 bool softCommit, bool incrementTicks)
        {
            string str = string.Join("", values);

            // query = (JIRAId:202396022 jid:1234) ----->  JIRAId:202396022 jid:1234
            char[] trimFirstLastChar = new char[] { '(', ')' };
            // Only parentheses that enclose the whole query are removed. For example,
            // ((a) OR (b)) becomes (a) OR (b), and (a) OR (b) stays as it is.
            query = System.Security.SecurityElement.Escape(StripEnclosingParenthesis(query, trimFirstLastChar));
            string jsonUpdateCond = string.Empty;
            string mainQueryFetchFiledNameTags = string.Empty;
            string subQueryQFieldNameTags = string.Empty;
            if (!string.IsNullOrEmpty(updateCondition))
            {
                // The condition is stripped and escaped in the same way as the main query, because
                // it is written inside an attribute value.
                updateCondition = System.Security.SecurityElement.Escape(StripEnclosingParenthesis(updateCondition, trimFirstLastChar));
                jsonUpdateCond = string.Format("<updateQuery condition=\"{0}\"/>", updateCondition);
            }

            // When softCommit is false there is no attribute; when it is true the attribute is
            // softCommit="true".
            string softCommitStr = (softCommit == false) ? string.Empty : string.Format(" softCommit=\"{0}\"", softCommit.ToString().ToLower());

            string jsonSubQuery = string.Empty;

            if (!string.IsNullOrWhiteSpace(subQuery))
            {
                // The sub-query is escaped, but its enclosing parentheses are not removed.
                jsonSubQuery = string.Format("<loopSubQuery>{0}</loopSubQuery>", System.Security.SecurityElement.Escape(subQuery));
            }

            if (!string.IsNullOrEmpty(mainQueryFetchFieldName))
            {
                mainQueryFetchFiledNameTags = string.Format("<mainQueryFetchField>{0}</mainQueryFetchField>", GetDefaultSolrFieldName(mainQueryFetchFieldName));
            }
            if (!string.IsNullOrEmpty(subQueryQFieldName))
            {
                subQueryQFieldNameTags = string.Format("<subQueryQField>{0}</subQueryQField>", GetDefaultSolrFieldName(subQueryQFieldName));
            }
            // The placeholders fix the element order: softCommit, fetch field, query field, loop
            // query, update condition, sub-query, then the fields.
            str = string.Format("<doc{0}>{1}{2}<loopDynamicQuery increaseTick=\"{3}\">{4}</loopDynamicQuery>{5}{6}{7}</doc>", softCommitStr, mainQueryFetchFiledNameTags, subQueryQFieldNameTags, incrementTicks.ToString().ToLower(), query, jsonUpdateCond, jsonSubQuery, str);
            return str;
        }

        /// <summary>
        /// Removes pairs of parentheses that enclose the whole text, so "((a))" gives "a" while
        /// "(a) OR (b)" is returned unchanged.
        /// </summary>
        protected static string StripEnclosingParenthesis(string text, char[] parenthesis)
        {
            while (text.Length >= 2 && text[0] == parenthesis[0] && text[text.Length - 1] == parenthesis[1])
            {
                int depth = 0;
                // The scan stops before the last character. If depth reaches zero there, the first
                // "(" closes early, as in "(a) OR (b)": depth 1 at index 0, then 0 at index 2, so
                // the text is returned unchanged. For "((a))" depth never reaches zero, so one
                // pair is stripped, leaving "(a)"; the loop then repeats and gives "a".
                for (int i = 0; i < text.Length - 1; i++)
                {
                    if (text[i] == parenthesis[0]) depth++;
                    else if (text[i] == parenthesis[1]) depth--;
                    if (depth == 0) return text;
                }
                text = text.Substring(1, text.Length - 2);
            }
            return text;
        }

        /// <summary>
        /// Passes empty strings for the update condition and both fetch-field names, so those tags
        /// are left out of the result.
        /// </summary>
        public string BuildRecursiveUpdateQuery(List<string> values, string query, string subQuery,
                                                                 bool softCommit, bool incrementTicks)
        {
            return BuildRecursiveUpdateQuery(values, query, subQuery, string.Empty, string.Empty, string.Empty, softCommit, incrementTicks);
        }

        /// <summary>
        /// Returns the XML query for a document to be inserted for atomic update. Is used in the scenario where we want to edit a specific field 
        /// without having to re-send the entire document. This requires stored="true" for all fields defined in the schema
        /// </summary>
        public string BuildAtomicUpdateQuery(string field, string value, string matchQuery, OperationType opType)
        {
            //Valid values are add set-add set inc
            string update = string.Empty;
            if (!string.IsNullOrEmpty(matchQuery))
            {
                update = "replace";
            }
            else
            {
                switch (opType)
                {
                    case OperationType.SETADD:
                        update = "set-add";
                        break;
                    case OperationType.ADD:
                        update = "add";
                        break;
                    case OperationType.SET:
                        update = "set";
                        break;
                    case OperationType.REMOVE:
                        update = "remove";
                        break;
                }
            }
            // An empty value adds the null attribute and writes no content. So a SET with "" gives
            // <field … update="set"  null="true"></field>.
            const string NULL_TRUE = " null=\"true\""; // space at the beginning is necessary
            string emptyValueString = string.IsNullOrEmpty(value) ? NULL_TRUE : string.Empty;

            string operationString = string.Format("<field name=\"{0}\" update=\"{1}\" {2}", GetDefaultSolrFieldName(field, false), update, emptyValueString);
            if (!string.IsNullOrWhiteSpace(matchQuery))
            {
                // The match query goes into an attribute, so its XML special characters are
                // escaped first.
                operationString = string.Format("{0} match=\"{1}\"", operationString, EscapeXMLSpecialCharacters(matchQuery));
            }
            // Non-empty values are CDATA-encoded. Control characters are replaced unless the
            // mapped field is body or content.
            operationString = string.Format("{0}>{1}</field>", operationString, string.IsNullOrEmpty(value) ? string.Empty : EncodeStringInCDATA(value, replaceXMLControlChars(GetDefaultSolrFieldName(field, false))));
            return operationString;
        }


        public string BuildAtomicUpdateQuery(string field, string value, string matchQuery, bool append)
        {
            // Append becomes SETADD only when there is a value. With append true and an empty
            // value, the call turns into a SET that carries the null attribute.
            var op = append && !string.IsNullOrEmpty(value) ? OperationType.SETADD : OperationType.SET;
            return BuildAtomicUpdateQuery(field, value, matchQuery, op);
        }

        /// <summary>
        /// Builds update query for rows inserted or updated as part of journal
        /// When we are storing as journal then infomodifieddate should not be changed
        /// </summary>
        public string BuildAtomicUpdateQuery(List<string> values, string query, bool softCommit, bool increaseTick)
        {
            string str = string.Join("", values);

            string softCommitStr = (softCommit == false) ? string.Empty : string.Format(" softCommit=\"{0}\"", softCommit.ToString().ToLower());
            string queryStr = string.Empty;

            if (!string.IsNullOrEmpty(query))
            {
                string increaseTickStr = increaseTick ? string.Empty : " increaseTick=\"false\"";
                queryStr = string.Format("<query{0}>{1}</query>", increaseTickStr, EncodeStringInCDATA(query, false));
            }

            str = string.Format("<doc{0}>{1}{2}</doc>", softCommitStr, queryStr, str);
            return str;
        }

        /// <summary>
        /// Wraps &lt;doc&gt; elements that are already built, such as those from
        /// BuildAtomicUpdateQuery, in one &lt;add&gt;.
        /// </summary>
        public string BuildFinalAtomicUpdateQuery(List<string> values)
        {
            string str = string.Join("", values);
            str = string.Format("<add>{0}</add>", str);
            return str;
        }

        /// <summary>
        /// Unlike the atomic variant, this places all fragments inside one &lt;doc&gt;, so the list
        /// must hold field elements for a single document.
        /// </summary>
        public string BuildFinalUpdateQuery(List<string> values)
        {
            string str = string.Join("", values);
            str = string.Format("<add><doc>{0}</doc></add>", str);
            return str;
        }

        /// <summary>
        /// Wraps a single prepared string, which may hold several &lt;doc&gt; elements, in
        /// &lt;add&gt;.
        /// </summary>
        public string BuildFinalUpdateQuery(string value)
        {
            return string.Format("<add>{0}</add>", value);
        }

        /// <summary>
        /// Builds delete query for deleting rows with given skey in given dbname
        /// Templates used to delete:
        /// <delete><query>_key:2114294833</query></delete>
        /// </summary>
        public string BuildFinalDeleteQuery(IEnumerable<string> selectionCriteria)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("<delete>");
            //construct the query filter
            foreach (string criterias in selectionCriteria)
            {
                builder.AppendFormat("<query>{0}</query>", criterias);
            }
            builder.Append("</delete>");
            return builder.ToString();
        }

        /// <summary>
        /// Shares Insert with SubmitTransaction. The only difference is the operation type, which
        /// selects the handler through GetHanlderType.
        /// </summary>
        public CVSearchResp InsertDocuments(string insertString, IEnumerable<KeyValuePair<string, string>> extraParams)
        {
            return Insert(insertString, extraParams, SolrOperationType.Insert);
        }

        public CVSearchResp SubmitTransaction(string insertString, IEnumerable<KeyValuePair<string, string>> extraParams)
        {
            return Insert(insertString, extraParams, SolrOperationType.Transaction);
        }

        /// <summary>
        /// The builder starts with an empty query, the shared queryFilters and the handler for
        /// opType, and uses the configured timeout. A body is set only for a non-blank string.
        /// DisableQueryLog is checked after the extra parameters are applied, and decides whether
        /// the body appears in the log.
        /// </summary>
        protected virtual CVSearchResp Insert(string insertString, IEnumerable<KeyValuePair<string, string>> extraParams, SolrOperationType opType)
        {
            string methodName = "SolrQueryLayer:Insert";
            DM2SolrQueryBuilder builder = new DM2SolrQueryBuilder(this.solrSearcher, string.Empty, this.queryFilters, GetHanlderType(opType));
            builder.TimeoutInMS = dmConf.getTimeoutInMS();
            if (!string.IsNullOrWhiteSpace(insertString))
            {
                builder.SetBody(insertString, "application/xml");
            }

            HandleExtraParameters(builder, extraParams);
            if (!builder.DisableQueryLog)
            {
                logger.DebugLvl(methodName, 3, "Submitting Insert query:[{0}?{1}] with body [{2}]",
                        builder.SOLR_SEARCH, builder.QueryForGETMethod, builder.Body);
            }
            else
            {
                logger.DebugLvl(methodName, 3, "Submitting Insert query:[{0}?{1}] ",
                        builder.SOLR_SEARCH, builder.QueryForGETMethod);
            }

            // The builder is wrapped in DM2SolrSearchResults, and CreateSearchResponse turns both
            // into the response returned.
            DM2SolrSearchResults allResults = new DM2SolrSearchResults(builder);
            return CreateSearchResponse(builder, allResults);
        }

        /// <summary>
        /// The update goes through the Update handler, and the body is always set, even when empty.
        /// Only the second timeout assignment takes effect: six times the configured value, so
        /// 60000 ms becomes 360000 ms.
        /// </summary>
        public CVSearchResp UpdateDocuments(string updateString, IEnumerable<KeyValuePair<string, string>> extraParams)
        {
            string methodName = "SolrQueryLayer:UpdateDocuments";
            DM2SolrQueryBuilder builder = new DM2SolrQueryBuilder(this.solrSearcher, string.Empty, this.queryFilters, GetHanlderType(SolrOperationType.Update));
            
            builder.TimeoutInMS = dmConf.getTimeoutInMS();
            builder.TimeoutInMS = 6 * dmConf.getTimeoutInMS();
            builder.SetBody(updateString, "application/xml");
            HandleExtraParameters(builder, extraParams);
            // There is no else branch, so nothing is logged for an update when DisableQueryLog is
            // set.
            if (!builder.DisableQueryLog)
            {
                logger.DebugLvl(methodName, 3, "Submitting update query:[{0}?{1}] with body [{2}]",
                     builder.SOLR_SEARCH, builder.QueryForGETMethod, builder.Body);
            }
            DM2SolrSearchResults allResults = new DM2SolrSearchResults(builder);
            return CreateSearchResponse(builder, allResults);
        }

        public CVSearchResp DeleteDocuments(string query, IEnumerable<KeyValuePair<string, string>> extraParams)
        {
            string methodName = "SolrQueryLayer:DeleteDocuments";
            // The query is inserted into the delete XML without escaping, so it must already be
            // valid element text.
            string deleteString = string.Format("<delete><query>{0}</query></delete>", query);
            DM2SolrQueryBuilder builder = new DM2SolrQueryBuilder(this.solrSearcher, string.Empty, this.queryFilters, GetHanlderType(SolrOperationType.Delete));
            builder.TimeoutInMS = dmConf.getTimeoutInMS();
            if (!string.IsNullOrWhiteSpace(deleteString))
            {
                builder.SetBody(deleteString, "application/xml");
            }
            HandleExtraParameters(builder, extraParams);
            // Unlike Insert and UpdateDocuments, the delete body is logged whatever
            // DisableQueryLog is.
            logger.DebugLvl(methodName, 3, "Submitting delete query:[{0}?{1}] with body [{2}]",
                    builder.SOLR_SEARCH, builder.QueryForGETMethod, builder.Body);

            DM2SolrSearchResults allResults = new DM2SolrSearchResults(builder);
            return CreateSearchResponse(builder, allResults);
        }

        /// <summary>
        /// Calls InitializeSolrEngine for each stored host, runs the same delete there, and adds up
        /// updatedRows and totalHits. A missing response or processing info counts as 0. An empty
        /// host list returns zero totals. hosts must have been set by Initialize(hosts), because a
        /// null list would throw.
        /// </summary>
        public CVSearchResp DeleteDocumentsFromAllCores(string query, IEnumerable<KeyValuePair<string, string>> extraParams)
        {
            CVSearchResp retVal = new CVSearchResp()
            {
                proccessingInfo = new GProcessingInfo()
            };

            foreach (HostInfo host in hosts)
            {
                // The engine is initialized for this host before DeleteDocuments runs, so each
                // delete goes through an engine initialized for its host.
                InitializeSolrEngine(host);
                var resp = DeleteDocuments(query, extraParams);
                retVal.proccessingInfo.updatedRows += resp?.proccessingInfo?.updatedRows ?? 0;
                retVal.proccessingInfo.totalHits += resp?.proccessingInfo?.totalHits ?? 0;
            }

            return retVal;
        }
    }
}
