/*
 * Builds Solr facet and stats requests for SolrQueryLayer in two forms: classic facet parameters
 * added to a DM2SolrQueryBuilder, and a JSON facet document built up in facetStructure. The file
 * also holds shared helpers: a handler-type mapping, extra request parameters, a host health
 * probe, schema error parsing, XML escaping and field transformation strings. Several properties
 * read flags from ExtendedSearchParameters to decide what a search includes. The JSON path needs
 * InitializeJSONFacetDataStrctures first, then any AddJSONFacet and AddJSONStats calls, and then
 * SetJSONStatsQuery or SetJSONFacetQuery, each of which does its work at most once until the flags
 * are reset. Keys in the JSON structure come from the shared facetIndex counter, and the
 * containers map each key back to the group or parameter that produced it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using CVInfoRetrievalService.DataContract;
using Pelvevel.InfoRetrieval;
using Pelvevel.InfoRetrieval.Constants;
using Pelvevel.Utils;
using Newtonsoft.Json.Linq;
using org.apache.solr.SolrSharp.Configuration;
using DM2WebLib;
using databrowseMsg;
using SolrIRPlugin.SolrQuery;
using org.apache.solr.SolrSharp.Query;
using org.apache.solr.SolrSharp;
using ErrorMessageFramework.ErrorCode;
namespace SolrIRPlugin
{
    public partial class SolrQueryLayer : IQueryLayer
    {
        /// <summary>
        /// common methods
        /// </summary>
        #region common methods
        protected virtual void SetFacetParameters(DM2SolrQueryBuilder queryBuilder, bool findAny = false)
        {
            // Nothing is added when facets is null or empty, so a query with no requested facets
            // carries no facet parameters at all.
            if (facets != null && facets.Keys != null && facets.Keys.Count > 0)
            {
                // A facet with no field is added once, before any per-field facet, whenever at
                // least one facet name is present.
                Facet facet = new DM2SolrFacet();
                queryBuilder.AddFacet(facet);

                foreach (string facetName in facets.Keys)
                {
                    // Each facet name maps to a list of parameters, and every parameter becomes
                    // its own facet on every Solr field the name resolves to. For example, one
                    // name with two parameters that maps to three fields adds six facets.
                    foreach (object facetParam in facets[facetName])
                    {
                        // A null result from GetSolrFieldName means the name has no Solr field,
                        // and that parameter is skipped without an error.
                        List<string> solrFieldNames = GetSolrFieldName(facetName);
                        if (solrFieldNames != null)
                        {
                            foreach (string solrField in solrFieldNames)
                            {
                                // A null parameter asks for a plain field facet with builder
                                // defaults: no prefix, no limit and no range.
                                if (facetParam == null)
                                {
                                    Facet facetData = new DM2SolrFacet(solrField);
                                    queryBuilder.AddFacet(facetData);
                                }
                                else if (facetParam.GetType() == typeof(RangeParameter))
                                {
                                    DM2SolrRangeFacet facetData = new DM2SolrRangeFacet(solrField);
                                    RangeParameter rangeParam = (RangeParameter)facetParam;

                                    // Range bounds and gap are passed to the facet as their
                                    // ToString text, with no conversion of units.
                                    facetData.RangeStart = rangeParam.start.ToString();
                                    facetData.RangeEnd = rangeParam.end.ToString();
                                    facetData.RangeGap = rangeParam.gap.ToString();

                                    queryBuilder.AddFacet(facetData);
                                }

                                else if (facetParam.GetType() == typeof(DateParameter))
                                {
                                    DM2SolrDateTimeFacet facetData = new DM2SolrDateTimeFacet(solrField);
                                    DateParameter dateParam = (DateParameter)facetParam;

                                    // The client sends Unix times, and Solr needs formatted date
                                    // strings, so both ends are converted. The day count becomes a
                                    // Solr date gap through CreateDateGapString.
                                    facetData.StartDateTime = GetFormattedTimeFromUnixTime(dateParam.startUnixDate.ToString());
                                    facetData.EndDateTime = GetFormattedTimeFromUnixTime(dateParam.endUnixDate.ToString());

                                    facetData.DateTimeGap = CreateDateGapString(dateParam.gapInDays);

                                    queryBuilder.AddFacet(facetData);
                                }
                                else if (facetParam.GetType() == typeof(StringParameter))
                                {
                                    DM2SolrFacet facetData = new DM2SolrFacet(solrField);
                                    facetData.MinCount = ((StringParameter)facetParam).minCount;
                                    // Without findAny, the text is a prefix on the facet values.
                                    // With findAny, the text may match anywhere: an OR query on
                                    // the suggestion field is added as a filter for this Solr
                                    // field instead, and no prefix is set.
                                    if (!findAny)
                                    {
                                        facetData.Prefix = ((StringParameter)facetParam).name;
                                    }
                                    else
                                    {
                                        string searchableField = GetSuggestionQueryField(facetName);
                                        string query = BuildQuery(searchableField, ((StringParameter)facetParam).name, QueryOperator.OR, false, false);

                                        CreateFacetFilter(solrField, queryBuilder, new List<string>() { query });
                                    }
                                    // The MinDF and Enumerate method settings are the same as in
                                    // the plain string branch. Enumerate is chosen only outside
                                    // cloud mode, so cloud searches keep the builder's default
                                    // method.
                                    facetData.MinDF = 10000;

                                    if (!IsCloudMode)
                                    {
                                        facetData.Method = DM2SolrFacet.MethodType.Enumerate;
                                    }

                                    // The client count, which may be a wider numeric type, is
                                    // narrowed to int for the facet limit. A value above int range
                                    // would not fit.
                                    facetData.Limit = (int)((StringParameter)facetParam).count;
                                    facetData.AddQuery("_val_:score");

                                    queryBuilder.AddFacet(facetData);
                                }
                                else if (facetParam.GetType() == typeof(string))
                                {
                                    DM2SolrFacet facetData = new DM2SolrFacet(solrField);
                                    facetData.MinCount = 1;

                                    if (!findAny)
                                    {
                                        facetData.Prefix = (string)facetParam;
                                    }
                                    else
                                    {
                                        string searchableField = GetSuggestionQueryField(facetName);
                                        string query = BuildQuery(searchableField, (string)facetParam, QueryOperator.OR, false, false);

                                        CreateFacetFilter(solrField, queryBuilder, new List<string>() { query });
                                    }

                                    facetData.MinDF = 10000;

                                    if (!IsCloudMode)
                                    {
                                        facetData.Method = DM2SolrFacet.MethodType.Enumerate;
                                    }

                                    facetData.AddQuery("_val_:score");

                                    queryBuilder.AddFacet(facetData);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps an operation to a handler number: Insert and Delete give 4, Update gives 3, and any
        /// other operation gives 0.
        /// </summary>
        protected virtual int GetHanlderType(SolrOperationType type)
        {
            int retVal = 0;
            switch (type)
            {
                case SolrOperationType.Insert: retVal = 4; break;
                case SolrOperationType.Delete: retVal = 4; break;
                case SolrOperationType.Update: retVal = 3; break;
                default: break;
            }

            return retVal;
        }

        /// <summary>
        /// method to provide core specific parameters to be added to the querybuilder
        /// </summary>
        /// <param name="queryBuilder"></param>
        /// <param name="extraParams"></param>
        internal protected virtual void HandleExtraParameters(DM2SolrQueryBuilder queryBuilder, IEnumerable<KeyValuePair<string, string>> extraParams)
        {
            // A null sequence is allowed and adds nothing. Each pair is matched to an
            // EdgeExtendedParams member by its key name, and keys that resolve to members not
            // listed below are ignored.
            if (extraParams != null)
            {
                foreach (KeyValuePair<string, string> kvp in extraParams)
                {
                    EdgeExtendedParams edgeParam = EdgeExtendedParams.none;
                    Enum.TryParse<EdgeExtendedParams>(kvp.Key, out edgeParam);
                    switch (edgeParam)
                    {
                        case EdgeExtendedParams.disableQueryLog:
                            bool logQueries = false;
                            // A value that is not "true" or "false" fails to parse and leaves
                            // false, so the builder's DisableQueryLog is then set to false.
                            bool.TryParse(kvp.Value, out logQueries);
                            queryBuilder.DisableQueryLog = logQueries;
                            break;
                        case EdgeExtendedParams.datasourceFlag:
                            int dsFlag = 0;
                            int.TryParse(kvp.Value, out dsFlag);
                            // Zero, negative and unparsable flags all end up at or below zero, and
                            // then no fm.ds parameter is sent.
                            if (dsFlag > 0)
                            {
                                queryBuilder.AddSearchParameter("fm.ds", dsFlag.ToString().ToLower());
                            }
                            break;
                        case EdgeExtendedParams.datasourceName:
                            if (!string.IsNullOrEmpty(kvp.Value))
                            {
                                queryBuilder.AddSearchParameter("fm.dsname", kvp.Value);
                            }
                            break;
                        case EdgeExtendedParams.datasourceTypeName:
                            if (!string.IsNullOrEmpty(kvp.Value))
                            {
                                queryBuilder.AddSearchParameter("fm.dstypename", kvp.Value);
                            }
                            break;
                        case EdgeExtendedParams.enableExactSearch:
                            bool supportExactSearch = false;
                            // Unlike the other entries, enableExactSearch is always sent once its
                            // key is present, as "True" or "False". An unparsable value is sent as
                            // "False".
                            bool.TryParse(kvp.Value, out supportExactSearch);
                            queryBuilder.AddSearchParameter("enableExactSearch", supportExactSearch.ToString());
                            break;
                        default: break;
                    }
                }
            }
        }

        /// <summary>
        /// The base layer adds no extra field names and returns null. Derived layers may override
        /// this to return more names.
        /// </summary>
        internal protected virtual List<string> GetAdditionalSolrFieldNames(string inputFieldName)
        {
            return null;
        }

        /// <summary>
        /// Checks each configured host and returns the upper-cased names of hosts that failed,
        /// without duplicates. Returns null rather than an empty list when none fail.
        /// </summary>
        protected List<string> GetPingFailSolrHosts()
        {
            List<string> hostFailedList = null;

            string url = "";
            HttpStatusCode status = HttpStatusCode.Found;
            foreach (HostInfo host in hosts)
            {
                // The status is reset for each host, so a failure on one host cannot mark the next
                // one as failed.
                status = HttpStatusCode.Found;

                // Hosts with an empty Host value are skipped silently and are never reported as
                // failed.
                if (!String.IsNullOrEmpty(host.Host))
                {
                    // A Context value builds the URL from host, port and context. Without a
                    // Context, the stored URL is used, and a host with neither is logged and
                    // skipped.
                    if (!String.IsNullOrEmpty(host.Context))
                    {
                        url = String.Format("Http://{0}:{1}/{2}", host.Host, host.Port, host.Context);
                    }
                    else if (String.IsNullOrEmpty(host.URL))
                    {
                        logger.Error("SolrQueryLayer::GetPingFailSolrHosts", "Unexpected host engine encountered from db");
                        continue;
                    }
                    else
                    {
                        url = host.URL;
                    }

                    try
                    {
                        // Creating the searcher is the probe itself; the object is not used
                        // afterwards. Only the two exception types caught below mark a host as
                        // failed. Any other exception propagates out of the method, and the
                        // finally block leaves the list unchanged because the status is still
                        // Found.
                        SolrSearcher searcher = new SolrSearcher(url, Mode.Read, IsCloudMode, false, false);
                    }
                    catch (SolrSchemaIncorrectException e)
                    {
                        status = HttpStatusCode.NotFound;
                        logger.Error("SolrQueryLayer::GetPingFailSolrHosts", "Schema incorrect for solr server:[{0}] ErrorMsg:[{1}]", url, e.Message);
                    }
                    catch (SearchServerException e)
                    {
                        status = HttpStatusCode.NotFound;
                        logger.Error("SolrQueryLayer::GetPingFailSolrHosts", "Unable to reach the Solr server:[{0}] ErrorMsg:[{1}]", url, e.Message);
                    }
                    finally
                    {
                        if (status == HttpStatusCode.NotFound)
                        {
                            if (hostFailedList == null)
                            {
                                hostFailedList = new List<string>();
                            }

                            // Names are upper-cased before the duplicate check, so "solr1" and
                            // "SOLR1" on different ports count as one failed host.
                            string hostHealth = host.Host.ToUpper();
                            if (!hostFailedList.Contains(hostHealth))
                            {
                                hostFailedList.Add(hostHealth);
                            }
                        }
                    }
                }
            }

            return hostFailedList;
        }
        #endregion

        /// <summary>
        /// Query Tool Info method
        /// </summary>
        #region Query Tool Info methods
        public EvDebugDM2Wrapper QueryLogger { get { return logger; } set { logger = value; } }
        #endregion

        /// <summary>
        /// Properties
        /// </summary>
        #region Properties
        public bool IsPartialResultsAllowd { get; set; }

        /// <summary>
        /// The list is built on first access and cached in highlightFields. The adminSearch check
        /// therefore runs only once, and a later change to extendedParameters does not add or
        /// remove BCC_ADMIN_DISPLAY.
        /// </summary>
        protected virtual string[] HighlightingFields
        {
            get
            {
                if (highlightFields == null)
                {
                    List<string> fields = new List<string>() { "FILE_NAME", "FOLDER", "FAST_URL",
                                                               "EMAIL_SMTPFROM", "EMAIL_SMTPTO", "EMAIL_SMTPCC",
                                                               "FROM_DISPLAY", "TO_DISPLAY", "CC_DISPLAY",
                                                               "BCC_DISPLAY", "EMAIL_SUBJECT" };
                    if(extendedParameters.ContainsKey(ExtendedParams.adminSearch.ToString()))
                    {
                        fields.Add("BCC_ADMIN_DISPLAY");
                    }
                    highlightFields = fields.ToArray();
                }

                return highlightFields;
            }
        }
        #endregion

        #region search object properties

        protected bool enableOverallStats
        {
            get
            {
                // Returns true when any noRecordStats value is "True". Otherwise it returns false
                // when some value is "False", and true when the key is missing or holds neither
                // string. The comparison is case-sensitive, as List.Contains is, so "true" in
                // lower case counts as neither.
                if (ExtendedSearchParameters.ContainsKey(ExtendedParams.noRecordStats.ToString()))
                {
                    List<string> values = ExtendedSearchParameters[ExtendedParams.noRecordStats.ToString()];
                    if (values.Contains(bool.TrueString))
                        return true;
                }

                if (ExtendedSearchParameters.ContainsKey(ExtendedParams.noRecordStats.ToString()))
                {
                    List<string> values = ExtendedSearchParameters[ExtendedParams.noRecordStats.ToString()];
                    if (values.Contains(bool.FalseString))
                        return false;
                }

                return true;
            }
        }

        protected bool enableFileSearch
        {
            get
            {
                // True only when a searchFileData value equals "True" exactly. A missing key or
                // any other value gives false.
                if (ExtendedSearchParameters.ContainsKey(ExtendedParams.searchFileData.ToString()))
                {
                    List<string> values = ExtendedSearchParameters[ExtendedParams.searchFileData.ToString()];
                    if (values.Contains(bool.TrueString))
                        return true;
                }
                return false;
            }
        }
        protected bool enableEmailSearch
        {
            get
            {
                // True only when a searchEmailData value equals "True" exactly. A missing key or
                // any other value gives false.
                if (ExtendedSearchParameters.ContainsKey(ExtendedParams.searchEmailData.ToString()))
                {
                    List<string> values = ExtendedSearchParameters[ExtendedParams.searchEmailData.ToString()];
                    if (values.Contains(bool.TrueString))
                        return true;
                }
                return false;
            }
        }
        protected bool enableDuplicateFilesStats
        {
            get
            {
                // True only when a duplicateFileStats value equals "True" exactly. Every other
                // case, including an explicit "False", returns false.
                if (ExtendedSearchParameters.ContainsKey(ExtendedParams.duplicateFileStats.ToString()))
                {
                    List<string> values = ExtendedSearchParameters[ExtendedParams.duplicateFileStats.ToString()];
                    if (values.Contains(bool.TrueString))
                        return true;
                }

                if (ExtendedSearchParameters.ContainsKey(ExtendedParams.duplicateFileStats.ToString()))
                {
                    List<string> values = ExtendedSearchParameters[ExtendedParams.duplicateFileStats.ToString()];
                    if (values.Contains(bool.FalseString))
                        return false;
                }

                return false;
            }
        }

        protected bool enableClientFieldMapping
        {
            get { return IsExtendedSearchParameterSet(ExtendedParams.enableClientFieldMapping, false); }
        }

        protected bool useStreamingAPI
        {
            get { return IsExtendedSearchParameterSet(ExtendedParams.useStreamingAPI, false); }
        }

        protected int StreamItemsPerBatch
        {
            get {
                if (ExtendedSearchParameters.ContainsKey(ExtendedParams.streamItemsPerBatch.ToString()))
                {
                    // Only the first value is read. A missing list entry gives null, which
                    // Convert.ToInt32 turns into 0. Non-numeric text throws a FormatException, and
                    // a missing key returns 0.
                    return Convert.ToInt32(ExtendedSearchParameters[ExtendedParams.streamItemsPerBatch.ToString()].FirstOrDefault());
                }
                return 0;

            }
        }

        protected bool HighCardinalFields
        {
            get { return IsExtendedSearchParameterSet(ExtendedParams.HighCardinalFields, false); }
        }

        private bool computeFolderSize
        {
            // Only the presence of the COMPUTE_FOLDER_SIZE key matters; its values are never read.
            get { if (ExtendedSearchParameters.ContainsKey(ExtendedParams.COMPUTE_FOLDER_SIZE.ToString()))
                    { return true; }
                return false;}
        }
        private string EncodeStringInCDATA(string value, bool replaceXMLControlChars = false)
        {
            return Pelvevel.Utils.Helpers.EncodeStringInCDATA(value, replaceXMLControlChars);
        }

        private string EscapeXMLSpecialCharacters(string value)
        {
            StringBuilder sb = new StringBuilder(value);
            // The ampersand must be replaced first; otherwise the ampersands of the entities added
            // later would be escaped again. For example, "a<b&c" becomes "a&lt;b&amp;c".
            return sb.Replace("&", "&amp;") .Replace("'", "&apos;") .Replace("\"", "&quot;").Replace("<", "&lt;") .Replace(">", "&gt;").ToString();
        }

        /// <summary>
        /// Builds a transformer expression for the fields in the comma-separated list that this
        /// layer knows. It returns an empty string when none of them match.
        /// </summary>
        private string GetTransformationSubQuery(string commaSeparatedFields, TransFormationType type, string firstTransformValue, string secondTransformValue)
        {
            string response = string.Empty;
            char[] delimiter = { ',' };
            // Entries are split on commas without trimming, so "a, b" looks up " b" with its
            // leading space.
            string[] fieldArray = commaSeparatedFields.Split(delimiter);

            // A field can match in two ways: by its given name, which is then mapped to its
            // default Solr name, or by its default Solr name matching directly. Intersect removes
            // duplicates within each set, but a field that matches both ways appears twice.
            List<string> fieldList = (from fl in (Fields.Intersect(fieldArray))
                                      select GetDefaultSolrFieldName(fl)).ToList();

            fieldList.AddRange((from fl in (Fields.Intersect(from f in fieldArray select GetDefaultSolrFieldName(f))) select fl).ToList());

            if (fieldList.Count > 0)
            {
                
                string transformType = string.Empty;

                string firstTransVal = string.Empty;
                // Two literal values apply only to IntegerToYesNo and Replace. ComputeFolderSize
                // takes no values, and any other type leaves transformType empty.
                switch (type)
                {
                    case TransFormationType.IntegerToYesNo:
                        {
                            firstTransVal = string.Format("true='{0}' false='{1}'", firstTransformValue, secondTransformValue);
                            transformType = "bool";
                        }
                        break;
                    case TransFormationType.Replace:
                        {
                            firstTransVal = string.Format("first='{0}' with='{1}'", firstTransformValue, secondTransformValue);
                            transformType = "replace";
                        }
                        break;
                    case TransFormationType.ComputeFolderSize:
                        transformType = "computeFolderSize";
                        break;
                }
                // For example, Replace on fields A and B with "x" and "y" gives "[replace
                // fields=A,B first='x' with='y']". ComputeFolderSize gives "[computeFolderSize
                // fields=A,B ]" with a trailing space.
                response = string.Format("[{0} fields={1} {2}]", transformType, String.Join(",", fieldList), firstTransVal);
            }

            return response;
        }

        private string[] GetRegistrySpecifiedFacets()
        {
            // Reads the configured facet list from the registry as one comma-separated string.
            string facetString = dmConf.GetFacetsFromRegistry();

            String sFacetValue = facetString;
            string[] solrFacetFields = null;

            // An empty or missing setting returns null, not an empty array. Entries are trimmed,
            // and an empty entry such as the one in "a,,b" stays as an empty string.
            if (!string.IsNullOrEmpty(sFacetValue))
            {
                solrFacetFields = sFacetValue.Split(',').Select(sfacet => sfacet.Trim()).ToArray();
                
                logger.DebugLvl("SolrQueryLayer::GetRegistrySpecifiedFacets", 4, String.Format("{0} Registry driven facets : Key [{1}] Value[{2}]", 
                    "SolrQueryLayer::GetRegistrySpecifiedFacets", "sFacetChoice", String.Join(",", solrFacetFields)));
            }

            return solrFacetFields;
        }

        /// <summary>
        /// Handles two response shapes. In the first, the top-level "errors" array holds objects
        /// that carry their own "errorMessages" arrays. In the second, the top-level
        /// "errorMessages" array holds such objects. Every message is flattened into
        /// schError.custom, and a SCHEMA_EDIT_FAILED error is set.
        /// </summary>
        private void GetSchemaError(string response, ref SchemaOperationResponse schError)
        {
            // Invalid JSON makes JObject.Parse throw. A key that is present but not an array makes
            // the JArray cast throw.
            JObject schemaResponse = JObject.Parse(response);
            if (schemaResponse["errors"] != null)
            {
                // Items without an "errorMessages" entry are dropped. An "errors" array whose
                // items carry no messages still sets the error code, with an empty custom list.
                schError.custom = (from item in ((JArray)schemaResponse["errors"]).Where(item => item["errorMessages"] != null)
                                   from msg in ((JArray)item["errorMessages"]).ToObject<List<string>>()
                                   select msg).ToList();

                schError.error = new ErrorObj() { errorCode = ErrorCodeConstants.INDEXING_ERROR_CODES.SCHEMA_EDIT_FAILED, errorMsg = "Error during config operation." };
            }
            else if (schemaResponse["errorMessages"] != null)
            {
                schError.custom = (from item in ((JArray)schemaResponse["errorMessages"]).Where(item => item["errorMessages"] != null)
                                   from msg in ((JArray)item["errorMessages"]).ToObject<List<string>>()
                                   select msg).ToList();

                schError.error = new ErrorObj() { errorCode = ErrorCodeConstants.INDEXING_ERROR_CODES.SCHEMA_EDIT_FAILED, errorMsg = "Error during config operation." };
            }
        }
        #endregion

        #region JSON Query components

        /// <summary>
        /// Resets the JSON facet state for a new request and must run before the AddJSON and
        /// SetJSON methods, which write into these containers. facetIndex is not reset here, so the
        /// generated key numbers continue from earlier requests.
        /// </summary>
        protected void InitializeJSONFacetDataStrctures()
        {
            populatedFacet = false;
            populatedStat = false;
            facetInfoContainer = new Dictionary<string, FacetInfo>();
            facetReqRespMap = new Dictionary<string, FacetReqResp>();
            StatInfoContainer = new Dictionary<string, StatsInfo>();
            StatGroupContainer = new Dictionary<string, string>();
            statParamContainer = new Dictionary<string, object>();

            facetStructure = new JsonStructure();
        }

        public void AddJSONFacet(FacetInfo facetInfo)
        {
            // Query facets are turned into JSON right away through BuildFacet. Any other facet is
            // stored by name through SetFacetData.
            if (IsQueryFacet(facetInfo))
            {
                BuildFacet(facetInfo);
            }
            else
            {
                SetFacetData(facetInfo.name, facetInfo);
            }
        }

        public void AddJSONStats(StatsInfo statInfo)
        {
            // Each date, range and string parameter becomes its own query facet under a new key.
            // statParamContainer records which parameter produced that key.
            if (statInfo.dateParameter != null)
            {
                foreach (StatsDateParameter dateParam in statInfo.dateParameter)
                {
                    Dictionary<string, object> dictionary = BuildQueryMap(BuildRangeQuery(dateParam.displayName,
                        GetFormattedTimeFromUnixTime(dateParam.startUnixDate.ToString()), GetFormattedTimeFromUnixTime(dateParam.endUnixDate.ToString())));
                    // The gap is the whole number of days between end and start, with partial days
                    // cut off. A span of 7 days and 23 hours gives 7.
                    dateParam.gapInDays = (Helpers.UnixTimeToDateTime(dateParam.endUnixDate) - Helpers.UnixTimeToDateTime(dateParam.startUnixDate)).Days;
                    statParamContainer[CreateStatFacets(statInfo, dictionary)] = dateParam;
                }
            }

            if (statInfo.rangeParameter != null)
            {
                foreach (StatsRangeParameter rangeParam in statInfo.rangeParameter)
                {
                    Dictionary<string, object> dictionary = BuildQueryMap(BuildRangeQuery(rangeParam.displayName,
                        rangeParam.start.ToString(), rangeParam.end.ToString()));
                    statParamContainer[CreateStatFacets(statInfo, dictionary)] = rangeParam;
                }
            }

            if (statInfo.stringParameter != null)
            {
                foreach (StatsStringParameter stringParam in statInfo.stringParameter)
                {
                    // String parameters become a term query on the display name, with the value
                    // converted by ConvertToFacetValue.
                    Dictionary<string, object> dictionary = BuildQueryMap(BuildQuery(stringParam.displayName, ConvertToFacetValue(stringParam.name)));
                    statParamContainer[CreateStatFacets(statInfo, dictionary)] = stringParam;
                }
            }

            List<StatsGroup> statsGroup = new List<StatsGroup>();
            if (statInfo.statsGroup != null)
            {
                foreach (StatsGroup group in statInfo.statsGroup)
                {
                    if (!this.enableDuplicateFilesStats)
                    {
                        // A minCount of 0 is raised to 1, so empty buckets are never requested for
                        // top-level groups.
                        long minCount = group.minCount == 0 ? 1 : group.minCount;
                        // Each group becomes a terms facet on the group field, with the stats
                        // attributes nested under "facet". The new key is mapped both to the group
                        // name and to the group itself.
                        Dictionary<string, object> termMap = BuildTermMap(group.groupName, group.count, group.offset, minCount, group.sortField, group.sortStyle);
                        termMap["facet"] = GetStatQueryAttribute(statInfo.statsField, statInfo.responseFields);

                        string key = "Facet" + (++facetIndex);
                        facetStructure.AddFields(key, termMap);
                        StatGroupContainer[key] = group.groupName;
                        statParamContainer[key] = group;
                    }
                    else
                    {
                        // When duplicateFileStats is set, an all-buckets facet is used instead.
                        // The key is mapped to a fresh StatsGroup whose minCountStats starts
                        // empty, not to the client's group.
                        long minCount = group.minCount == 0 ? 1 : group.minCount;
                        Dictionary<string, object> termMap = BuildAllBucket(group.groupName, group.count, group.offset, minCount, group.sortField, group.sortStyle);
                        termMap["facet"] = GetStatQueryAttribute(statInfo.statsField, statInfo.responseFields);

                        string key = "Facet" + (++facetIndex);
                        facetStructure.AddFields(key, termMap);
                        StatGroupContainer[key] = group.groupName;
                        StatsGroup statGroup = new StatsGroup();
                        statGroup.minCountStats = new Stats(); 
                        
                        statParamContainer[key] = statGroup;
                        // New groups are collected and appended after the loop, because adding to
                        // statInfo.statsGroup while enumerating it would throw.
                        statsGroup.Add(statGroup);
                    }
                }

                if (statsGroup != null && statsGroup.Count > 0)
                {
                    statInfo.statsGroup.AddRange(statsGroup);
                }
            }

            // Stats are stored by field name, so a later StatsInfo for the same field replaces the
            // earlier one.
            StatInfoContainer[statInfo.statsField] = statInfo;
        }

        /// <summary>
        /// Adds one stats query facet under a new key and nests a terms facet for each group inside
        /// it, each with the same stats attributes. Here group.minCount is used unchanged, so 0
        /// stays 0.
        /// </summary>
        private string CreateStatFacets(StatsInfo statInfo, Dictionary<string, object> statMap)
        {
            // The outer key takes its number before the nested keys do. If facetIndex is 3, the
            // outer key is "Facet4" and two groups get "Facet5" and "Facet6".
            string key = "Facet" + (++facetIndex);
            Dictionary<string, object> statParam = GetStatQueryAttribute(statInfo.statsField, statInfo.responseFields);

            if (statInfo.statsGroup != null)
            {
                foreach (StatsGroup group in statInfo.statsGroup)
                {
                    Dictionary<string, object> termMap = BuildTermMap(group.groupName, group.count, group.offset, group.minCount, group.sortField, group.sortStyle);
                    termMap["facet"] = GetStatQueryAttribute(statInfo.statsField, statInfo.responseFields);

                    string termKey = "Facet" + (++facetIndex);
                    statParam[termKey] = termMap;

                    // Nested term keys are mapped to their group names but are not added to
                    // statParamContainer.
                    StatGroupContainer[termKey] = group.groupName;
                }
            }

            statMap["facet"] = statParam;
            facetStructure.AddFields(key, statMap);

            return key;
        }

        protected void SetJSONStatsQuery(DM2SolrQueryBuilder queryBuilder)
        {
            // populatedStat makes this run once per initialisation. A repeated call does not add
            // the stats fields or the facet JSON again.
            if (!populatedStat)
            {
                // Overall stats add top-level stat attributes for every stats field, which sit
                // next to the per-bucket facets already in facetStructure.
                if (this.enableOverallStats)
                {
                    foreach (string statsField in StatInfoContainer.Keys)
                    {
                        foreach (KeyValuePair<string, object> field in GetStatQueryAttribute(statsField, null))
                        {
                            facetStructure.AddFields(field.Key, field.Value.ToString());
                        }
                    }
                }
                populatedStat = true;
                // The whole structure is passed, including any facets added by AddJSONFacet or
                // AddJSONStats, whatever the value of EnableFacetQuery.
                queryBuilder.AddJSONFacet(facetStructure.ToString());
            }
        }

        protected void SetJSONFacetQuery(DM2SolrQueryBuilder queryBuilder)
        {
            if (!populatedFacet)
            {
                List<string> facetFieldsExceptions = null;
                // A missing key leaves facetFieldsExceptions null, and then no field is excluded.
                // Exceptions are matched against the client field name, not the Solr name.
                ExtendedSearchParameters.TryGetValue(ExtendedParams.facetfieldsexceptions.ToString(), out facetFieldsExceptions);

                foreach (string facetField in facetData.Keys)
                {
                    string fieldName = GetClientFieldName(facetField);
                    if (facetFieldsExceptions == null || !facetFieldsExceptions.Contains(fieldName))
                    {
                        FacetInfo facetInfo = null;

                        string facetFieldName = GetDefaultSolrFieldName(facetField);

                        // The field's default Solr name decides the bucket layout: date fields get
                        // fixed time windows, size fields get fixed size bands, and every other
                        // field gets a terms facet.
                        switch (facetFieldName)
                        {
                            case "dicom_date_val_contentdate":
                            case "mtm":
                            case "accesstime":
                            case "mtmround":
                            case "ModifiedTime":
                                // All windows end relative to today at midnight. They cover all of
                                // yesterday up to 23:59:59, the last 7 days including today, the
                                // last 30 days, and the last 365 days, plus a last bucket for
                                // everything from the minimum Unix time up to 365 days before the
                                // end of today.
                                facetInfo = new FacetInfo { name = fieldName, dateParameter = new List<DateParameter>() { 
                                    BuildDateParameter(DateTime.Today.AddDays(-1), DateTime.Today.AddSeconds(-1)),
                                    BuildDateParameter(DateTime.Today.AddDays(-6), DateTime.Today.AddDays(1).AddSeconds(-1)),
                                    BuildDateParameter(DateTime.Today.Date.AddDays(-29), DateTime.Today.AddDays(1).AddSeconds(-1)),
                                    BuildDateParameter(DateTime.Today.AddDays(-364), DateTime.Today.AddDays(1).AddSeconds(-1)),
                                    BuildDateParameter(Helpers.MinimumUnixTime(), DateTime.Today.AddDays(1).AddSeconds(-1).AddDays(-365))}
                                };
                                break;

                            case "szkbround1":
                            case "szkb":
                            case "Size":
                                // The bands start at 1024 * 1024 = 1,048,576 units, giving 0 to
                                // 1,048,576, then up to 5,242,880, then up to 10,485,760, and from
                                // there to maxSizeKB.
                                long sizeInKB = 1024 * 1024;
                                facetInfo = new FacetInfo { name = fieldName, rangeParameter = new List<RangeParameter>() { 
                                    BuildRangeParameter(0, sizeInKB), BuildRangeParameter(sizeInKB, 5 * sizeInKB), 
                                    BuildRangeParameter(5 * sizeInKB, 10 * sizeInKB),BuildRangeParameter(10 * sizeInKB, maxSizeKB)}
                                };
                                break;

                            default:
                                // A terms facet returns 5 buckets from offset 0 unless the stored
                                // entry is a FacetInfo. In that case its count, offset and any
                                // advanced options are used.
                                int count = 5;
                                int offset = 0;
                                FacetInfoAdvOptions advOptions = null;
                                if (facetData[facetField] != null)
                                {
                                    if (facetData[facetField] is FacetInfo)
                                    {
                                        FacetInfo clientFacetInfo = (FacetInfo)facetData[facetField];
                                        count = clientFacetInfo.count;
                                        offset = clientFacetInfo.offset;

                                        if (clientFacetInfo.advOptions != null)
                                        {
                                            advOptions = clientFacetInfo.advOptions;
                                        }
                                    }
                                }

                                BuildFacet(new FacetInfo { name = fieldName, offset = offset, count = count, advOptions = advOptions });
                                break;
                        }

                        if (facetInfo != null)
                        {
                            BuildFacet(facetInfo);
                        }
                    }
                }

                // The JSON is passed to the builder only when EnableFacetQuery is true. The flag
                // is still set afterwards, so a later call in the same request adds nothing even
                // if EnableFacetQuery has changed.
                if (EnableFacetQuery == true)
                {
                    queryBuilder.AddJSONFacet(facetStructure.ToString());
                }

                populatedFacet = true;
            }
        }
        #endregion
    }
}
