using CvDNXManagedLogger;
using Pelvevel.InfoRetrieval;
using DM2WebLib;
using org.apache.solr.SolrSharp.Configuration;
using org.apache.solr.SolrSharp.Query;
using org.apache.solr.SolrSharp.Query.Parameters;
using SolrIRPlugin.SolrQuery;
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web;

namespace SolrIRPlugin
{
    public partial class SolrQueryLayer : Pelvevel.InfoRetrieval.IQueryLayer
    {
        /// <summary>
        /// Facet values that should be populated by default.
        /// </summary>
        protected virtual void PopulateDefaultFacetFields()
        {
            // A null list means the "FacetChoice" registry is unset; an empty list is not null, so
            // it takes the registry branch and adds no default facets.
            string[] facetNames = GetRegistrySpecifiedFacets();
            if (null == facetNames)
            {
                // "FacetChoice" registry not set, fall back to exisiting behavior

                if (enableFileSearch)
                {
                    // The logged short names are for display only; the SetFacetData calls below
                    // decide what is actually requested.
                    logger.DebugLvl("SolrQueryLayer::PopulateDefaultFacetFields", ALLogLevels.DEBUG2, "File search enabled. Going to add only the following facets in query : [{0},{1},{2},{3},{4}]",
                        "mtm", "szkb", "ext_name",
                        "clid", "datatype");

                    SetFacetData("MODIFIEDTIME", null);
                    SetFacetData("SIZEINKB", null);
                    SetFacetData("EXT_NAME", null);
                    SetFacetData("CLIENTID", null);
                    SetFacetData("DATA_TYPE", null);
                }
                else if (enableEmailSearch)
                {
                    logger.DebugLvl("SolrQueryLayer::PopulateDefaultFacetFields", ALLogLevels.DEBUG2, "Email search enabled. Going to add only the following facets in query : [{0},{1},{2},{3},{4},{5},{6}]",
                       "mtm", "szkb",
                        "from_string", "clid",
                        "hasattach", "cvownerdisp", "folder_string");

                    // NOTE: Update "FileSystemOnlyFacets" and/or "EmailOnlyFacets" in SolrQueryLayer constants as necessary

                    SetFacetData("MODIFIEDTIME", null);
                    SetFacetData("SIZEINKB", null);
                    SetFacetData("EMAIL_FROM_STRING", null);
                    SetFacetData("CLIENTID", null);
                    SetFacetData("HAS_ATTACHMENT", null);
                    SetFacetData("CUSTODIAN", null);
                    SetFacetData("FOLDER_PATH", null);
                }
                else
                {
                    logger.DebugLvl("SolrQueryLayer::PopulateDefaultFacetFields", ALLogLevels.DEBUG2, "Going to add the following DEFAULT facets in query : [{0},{1},{2},{3},{4},{5},{6},{7},{8}]",
                        "mtm", "szkb", "ext_name", "from_string",
                        "clid", "hasattach", "datatype",
                        "cvownerdisp", "folder_string");

                    SetFacetData("MODIFIEDTIME", null);
                    SetFacetData("SIZEINKB", null);
                    SetFacetData("EXT_NAME", null);
                    SetFacetData("EMAIL_FROM_STRING", null);
                    SetFacetData("CLIENTID", null);
                    SetFacetData("HAS_ATTACHMENT", null);
                    SetFacetData("DATA_TYPE", null);
                    SetFacetData("CUSTODIAN", null);
                    SetFacetData("FOLDER_PATH", null);
                }
            }
            else
            {
                // "FacetChoice" registry set - ignoring "EnableFileSearch/EnableEmailSearch" if present

                if (enableFileSearch || enableEmailSearch)
                {
                    // NOTE: We don't support additional categorized Registries (example: "FileSystemFacetsChoice" registry)
                    // as of now so not handling "facetName" specific overrides in "GetDefaultSolrFieldNameOrNull" function

                    logger.DebugLvl("SolrQueryLayer::PopulateDefaultFacetFields", ALLogLevels.DEBUG2, "Ignoring EnableFileSearch/EnableEmailSearch since \"sFacetChoice\" registry has list of desired facets mentioned");
                }

                foreach (var facetName in facetNames)
                {
                    var facetFieldNameOrNull = GetDefaultSolrFieldNameOrNull(facetName);

                    // Registry names that have no Solr field mapping are skipped silently rather
                    // than failing the query.
                    if (null != facetFieldNameOrNull)
                    {
                        SetFacetData(facetFieldNameOrNull, null);
                    }
                }
            }
        }

        public string BuildFinalQueryWithFilters(string queryString)
        {
            // The builder starts from the current query filters; SetFacetQuery then adds the facet
            // selections as further filters before they are read back below.
            var builder = new DM2SolrQueryBuilder(solrSearcher, queryString, queryFilters);

            SetFacetQuery(builder);

            // Build the final query using Solr query's. Because these query's would have been decoded, these would contain
            // whitespaces
            // Construct a query using provided Solr Query Expressions and return as string.
            List<string> queries = new List<string> { queryString };

            // Filters are URL-decoded because the builder stores them encoded; after decoding they
            // may contain spaces and are ANDed with the original query.
            foreach (Query filter in builder.QueryFilters)
            {
                // Build url decoded queries
                queries.Add(HttpUtility.UrlDecode(filter.ToString()));
            }

            return BuildQuery(queries, QueryOperator.AND);
        }

        protected void SetFacetData(string field, object value)
        {
            string fieldName = GetDefaultSolrFieldName(field, false);
            // The first registration of a field wins, so a later call with a value never replaces
            // an earlier null.
            if (!facetData.ContainsKey(fieldName))
            {
                facetData.Add(fieldName, value);
            }
        }

        /// <summary>
        /// Apply various facet requests appropriatley based on what facet kinds are requested for aggregation.
        /// Also create corresponding filter query
        /// </summary>
        /// <param name="queryBuilder"></param>
        protected virtual void SetFacetQuery(DM2SolrQueryBuilder queryBuilder)
        {
            // With JSON facets in use, none of the classic facet, filter or query-facet building
            // below runs.
            if (IsJSONFacetSupported() && EnableJSONFacets)
            {
                SetJSONFacetQuery(queryBuilder);
            }
            else
            {
                List<string> processedFacets = new List<string>();
                // processedFacets gathers the custom-facet queries and must outlive the loop,
                // because AddQueryFacet turns them into query facets at the end.
                if (facets != null && facets.Keys != null && facets.Keys.Count > 0)
                {
                    foreach (string s in facets.Keys)
                    {
                        //For File System facet, Ignore any email based facets
                        if (!enableFileSearch && enableEmailSearch &&
                            Pelvevel.InfoRetrieval.Constants.IProfileFields.FileSystemOnlyFacets.Any(f => string.Equals(f, s, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            logger.DebugLvl("SolrQueryLayer::SetFacetQuery", ALLogLevels.DEBUG3, $"Ignoring facet [{s}] as it is a file system facet and not applicable for current view");
                            continue;
                        }
                        else if (!enableEmailSearch && enableFileSearch &&
                            Pelvevel.InfoRetrieval.Constants.IProfileFields.EmailOnlyFacets.Any(f => string.Equals(f, s, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            logger.DebugLvl("SolrQueryLayer::SetFacetQuery", ALLogLevels.DEBUG3, $"Ignoring facet [{s}] as it is a email facet and not applicable for current request");
                            continue;
                        }

                        string queryFieldName = GetFacetQueryFieldName(s);

                        /* Build the query string for the facet field*/
                        List<string> listFilterQuery = new List<string>();
                        // A facet with no parameters still reaches CreateCustomFacetRequest below,
                        // but CreateFacetFilter adds no filter for an empty list.
                        if (facets[s].Count > 0)
                        {
                            /* Check each of the facet type and append to Solr query as needed*/
                            bool isCustom;
                            bool isSelected;
                            foreach (var parameter in facets[s])
                            {
                                // The flags are reset for each parameter, so a null parameter (a
                                // plain field facet) or a type that matches none of the branches
                                // adds nothing, because its query stays empty.
                                isCustom = isSelected = false;
                                var query = string.Empty;

                                // String parameter type (for Email protocol and title facets)
                                if (parameter?.GetType() == typeof(databrowseMsg.StringParameter))
                                {
                                    string stringParameterName = HttpUtility.HtmlDecode(((databrowseMsg.StringParameter)parameter).name);
                                    if (string.IsNullOrEmpty(stringParameterName))
                                    {
                                        // Values that are empty after HTML-decoding are skipped
                                        // entirely: they get no filter and are not recorded as
                                        // selected.
                                        continue;
                                    }

                                    isCustom = ((databrowseMsg.StringParameter)parameter).custom;
                                    isSelected = ((databrowseMsg.StringParameter)parameter).selected;
                                    // KEYWORDS is only recorded as selected and gets no filter
                                    // clause from this loop.
                                    if (s.Equals("KEYWORDS"))
                                    {
                                        AddToSelectedFacetList(s, stringParameterName, false, isSelected); // Keyword is non custom, so last param false
                                    }
                                    else
                                    {
                                        query = ConvertToValue(queryFieldName, ProcessStringParameterPhrase(stringParameterName, true));
                                        // Surrounding double quotes are trimmed so a phrase value
                                        // matches the plain facet value that Solr returns.
                                        AddToSelectedFacetList(s, stringParameterName.Trim(new char[] { '"' }), isCustom, isSelected);
                                    }
                                }

                                // Range parameter type
                                if (parameter?.GetType() == typeof(databrowseMsg.RangeParameter))
                                {
                                    isCustom = ((databrowseMsg.RangeParameter)parameter).custom;
                                    isSelected = ((databrowseMsg.RangeParameter)parameter).selected;

                                    // convert to string
                                    string start = ((databrowseMsg.RangeParameter)parameter).start.ToString();
                                    string end = ((databrowseMsg.RangeParameter)parameter).end.ToString();

                                    // Range bounds at long.MinValue or long.MaxValue mean
                                    // open-ended, so they become "*" in the Solr range; e.g.
                                    // start=long.MinValue, end=1024 gives [* TO 1024].
                                    if (start == long.MinValue.ToString())
                                    {
                                        start = "*";
                                    }

                                    if (end == long.MaxValue.ToString())
                                    {
                                        end = "*";
                                    }

                                    // Non-custom ranges pass !isCustom as the last flag, so
                                    // default range buckets and user-typed custom ranges are built
                                    // differently; the start/end strings here may already be "*".
                                    query = BuildRangeQuery(queryFieldName, start, end, false, !isCustom);
                                    // The selected-facet key is built from the same start/end
                                    // strings used in the query, including "*", so later lookups
                                    // must format ranges the same way.
                                    AddToSelectedFacetList(s, RangeQueryParameter.FormatString(start, end), isCustom, isSelected);
                                }

                                // Date parameter type
                                if (parameter?.GetType() == typeof(databrowseMsg.DateParameter))
                                {
                                    isCustom = ((databrowseMsg.DateParameter)parameter).custom;
                                    isSelected = ((databrowseMsg.DateParameter)parameter).selected;

                                    // convert to SOLR time string
                                    string formattedTime = GetFormattedTimeFromUnixTime(((databrowseMsg.DateParameter)parameter).startUnixDate.ToString());

                                    string endFormattedTime = GetFormattedTimeFromUnixTime(((databrowseMsg.DateParameter)parameter).endUnixDate.ToString());

                                    // Both date bounds come from Unix times, so neither end is
                                    // open like the "*" range bounds above.
                                    query = BuildRangeQuery(queryFieldName, formattedTime, endFormattedTime, false, false);
                                    AddToSelectedFacetList(s, RangeQueryParameter.FormatString(formattedTime, endFormattedTime), isCustom, isSelected);
                                }

                                // Each value adds one clause; the clauses for a field are later
                                // ORed into a single filter by CreateFacetFilter.
                                PopulateFilterQueryAndCustomFacetQuery(query, ref listFilterQuery, ref processedFacets, isCustom, isSelected);
                            }
                        }
                        // Do not create facet request for Suggestions on "Keyword" facet, as exclusion tags will fail if the facet has white spaces in its name, we are using "FULLTEXT" facet for suggestions.
                        if (!s.Equals("KEYWORDS"))
                        {
                            CreateCustomFacetRequest(s, queryBuilder, "SolrQueryLayer::SetFacetQuery");
                            CreateFacetFilter(s, queryBuilder, listFilterQuery);
                        }
                    }
                }
                
                if (EnableFacetQuery)
                {
                    // This is always required for facet contribution in Facet Query
                    Facet facets = new DM2SolrFacet();
                    queryBuilder.AddFacet(facets);

                    if (EnableDefaultFacets)
                    {
                        logger.DebugLvl("SolrQueryLayer::SetFacetQuery", ALLogLevels.DEBUG2, $"Default facets enabled");
                        AddDefaultFacetRequests(queryBuilder);
                    }
                    // Query facets for custom values are added after the defaults, using the list
                    // filled during the loop above.
                    AddQueryFacet(queryBuilder, processedFacets);
                }
            }
        }

        /// <summary>
        /// Builds the facet Query if no facets are selected or only wildcard facets are being build.
        /// </summary>
        /// <param name="field"></param>
        /// <param name="queryBuilder"></param>
        /// <param name="function"></param>
        protected void CreateCustomFacetRequest(string field, DM2SolrQueryBuilder queryBuilder, string function)
        {
            if (EnableFacetQuery)
            {
                // A request is made here only when the field is not a default facet or defaults
                // are off, so a field is not requested twice.
                if (!facetData.Keys.Contains(GetDefaultSolrFieldName(field, false)) || !EnableDefaultFacets)
                {
                    logger.DebugLvl(function, ALLogLevels.DEBUG2, $"Custom facet request OR Default facets disabled! [{GetDefaultSolrFieldName(field, false)}]");

                    // Create custom facet requests even if default facets are disabled.
                    // This happens only if dispFacets are explicitly sent.
                    CreateFacetRequest(GetDefaultSolrFieldName(field, false), queryBuilder);
                }
            }
        }

        /// <summary>
        /// Create a query that contains range query or query from the ranges passed as Start and End fields of IQueryParameter
        /// Create a custom filter query for UI so that we can show custom facets
        /// </summary>
        /// <param name="query"></param>
        /// <param name="listQuery"></param>
        /// <param name="listCustomQuery"></param>
        protected virtual void PopulateFilterQueryAndCustomFacetQuery(string query, ref List<string> listQuery, ref List<string> listCustomQuery, bool isCustom, bool isSelected = false)
        {
            if (!string.IsNullOrEmpty(query))
            {
                string filterQuery = query;
                // Custom facet queries may carry a "{!ex=dt key=...}" local-params prefix for the
                // facet request; the filter query needs only the part after the first "}", while
                // the custom list keeps the full prefixed string.
                if (query.StartsWith("{!ex=dt key="))
                {
                    // If the prefix has no "}", IndexOf returns -1 and Substring(0) keeps the
                    // whole query unchanged.
                    filterQuery = query.Substring(query.IndexOf("}") + 1);
                }

                listQuery.Add(filterQuery);

                // Only custom values are also sent back as query facets, so the response can
                // report counts for ranges the default buckets do not cover.
                if (isCustom)
                {
                    listCustomQuery.Add(query);
                }
            }
        }

        /// <summary>
        /// Create a new facet filter query based on facet query built from DM2 UI
        /// </summary>
        /// <param name="field"></param>
        /// <param name="queryBuilder"></param>
        /// <param name="listQuery"></param>
        protected void CreateFacetFilter(string field, DM2SolrQueryBuilder queryBuilder, List<string> listQuery)
        {
            if (listQuery.Count > 0)
            {
                // All values of one field are ORed, e.g. szkb ranges A and B give (A OR B);
                // different fields end up as separate filters, which are ANDed.
                string facetQuery = BuildQuery(listQuery, QueryOperator.OR);
                var facetBuilder = new DM2SolrQueryBuilder(solrSearcher, facetQuery, true);
                if (excludeFiltersForFaceting)
                {
                    // A facet that has a filter query should exclude that filter before trying to
                    // populate the facets.
                    // Then map facet query to filter exclusion tag.
                    facetBuilder.Query.FunctionQuery = String.Format("{{!tag={0}}}", GetDefaultSolrFieldName(field).Substring(0, 2));
                }
                // Fields listed in DisableFilterQueryForFacetList still get their facet query
                // built but are not applied as filters, so their selections do not narrow the
                // results.
                if(DisableFilterQueryForFacetList==null || !DisableFilterQueryForFacetList.Contains(field))
                {
                    // Add query as filter
                    queryBuilder.AddFilter(facetBuilder.Query);
                }               
            }
        }


        /// <summary>
        /// Create stats queries and set them on queryBuilder
        /// </summary>
        /// <param name="queryBuilder"></param>
        protected virtual void SetStatsQuery(DM2SolrQueryBuilder queryBuilder)
        {
            if (IsJSONFacetSupported() && EnableJSONFacets)
            {
                SetJSONStatsQuery(queryBuilder);
            }
            else
            {
                if (statsRequests != null && statsRequests.Count > 0)
                {
                    // Alias names are registered before any stats are added.
                    foreach (var fieldName in _statAliasNames.Keys)
                    {
                        queryBuilder.AddAliasNames(fieldName, _statAliasNames[fieldName]);
                    }

                    queryBuilder.HighCaridnalityFields = HighCardinalFields;
                    // An empty stats entry is added first, before the per-field entries.
                    DM2SolrStats stat = new DM2SolrStats();
                    queryBuilder.AddStats(stat);

                    foreach (KeyValuePair<string, StatsRequestHolder> entry in statsRequests)
                    {
                        List<string> statFieldNames = new List<string>();
                        List<StatsFacetRequestHolder> responseStatsFacetRequestHolder = new List<StatsFacetRequestHolder>();

                        /* Set stat faceting args as needed*/
                        if (entry.Value.statsFacet != null && entry.Value.statsFacet.Count > 0)
                        {
                            foreach (StatsFacetRequestHolder statFacetRequest in entry.Value.statsFacet)
                            {
                                responseStatsFacetRequestHolder.Add(new StatsFacetRequestHolder(GetDefaultSolrFieldName(statFacetRequest.FacetField, false), statFacetRequest.SortField, statFacetRequest.SortStyle, statFacetRequest.Limit, statFacetRequest.Offset, statFacetRequest.MinCount));
                            }
                        }
                        if (entry.Value.statsParam != null && entry.Value.statsParam.Count > 0)
                        {
                            // statsQueryMap is created lazily and shared across calls; it is never
                            // cleared here, so entries from earlier calls stay in it.
                            if (statsQueryMap == null)
                            {
                                statsQueryMap = new Dictionary<string, List<StatsQueryMap>>();
                            }

                            foreach (var param in entry.Value.statsParam)
                            {
                                string statQuery = string.Empty;
                                string displayName = string.Empty;
                                if (param.GetType() == typeof(databrowseMsg.StatsRangeParameter))
                                {
                                    databrowseMsg.StatsRangeParameter range = (databrowseMsg.StatsRangeParameter)param;
                                    // Without a display name, the range is built on the stats
                                    // field itself.
                                    displayName = string.IsNullOrEmpty(range.displayName) ? entry.Value.statsField : range.displayName;
                                    statQuery = BuildRangeQuery(displayName, range.start.ToString(), range.end.ToString(), false, false);
                                }
                                else if (param.GetType() == typeof(databrowseMsg.StatsDateParameter))
                                {
                                    databrowseMsg.StatsDateParameter date = (databrowseMsg.StatsDateParameter)param;
                                    displayName = string.IsNullOrEmpty(date.displayName) ? entry.Value.statsField : date.displayName;
                                    statQuery = BuildRangeQuery(displayName,
                                                                GetFormattedTimeFromUnixTime(date.startUnixDate.ToString()),
                                                                GetFormattedTimeFromUnixTime(date.endUnixDate.ToString()), false, false);
                                }
                                else if (param.GetType() == typeof(databrowseMsg.StatsStringParameter))
                                {
                                    databrowseMsg.StatsStringParameter statString = (databrowseMsg.StatsStringParameter)param;
                                    displayName = string.IsNullOrEmpty(statString.displayName) ? entry.Value.statsField : statString.displayName;
                                    string name = statString.name;
                                    if (!string.IsNullOrEmpty(name))
                                    {
                                        statQuery = ConvertToValue(displayName, name);
                                    }
                                }

                                if (!string.IsNullOrEmpty(statQuery))
                                {
                                    // statFieldNames is declared inside the per-entry loop, so
                                    // each entry carries only its own queries.
                                    statFieldNames.Add(statQuery);
                                    if (!statsQueryMap.ContainsKey(entry.Value.statsField))
                                    {
                                        statsQueryMap[entry.Value.statsField] = new List<StatsQueryMap>();
                                    }

                                    statsQueryMap[entry.Value.statsField].Add(new StatsQueryMap(param, statQuery));
                                }
                            }
                        }

                        /* Populate stat request to be sent as a part of query*/
                        DM2SolrStats str = new DM2SolrStats(GetDefaultSolrFieldName(entry.Key, false), entry.Value.responseFields, responseStatsFacetRequestHolder, statFieldNames);
                        queryBuilder.AddStats(str);
                    }

                    // These switches are static, so they apply to every DM2SolrStats instance and
                    // not only to this request.
                    DM2SolrStats.EnableOverallStats(enableOverallStats);
                    DM2SolrStats.EnableDuplicateFilesStats(enableDuplicateFilesStats);
                }
            }
        }

        /// <summary>
        /// Each backslash is removed and the character after it kept as is, e.g. a\:b becomes a:b
        /// and \\ becomes \; a trailing lone backslash is dropped.
        /// </summary>
        protected string DropEscapeCharacter(string escapedValue)
        {
            StringBuilder builder = new StringBuilder();
            int i = 0;
            while (i < escapedValue.Length)
            {
                if (escapedValue[i] == '\\')
                {
                    if (i + 1 < escapedValue.Length)
                    {
                        builder.Append(escapedValue[++i]);
                    }
                }
                else
                {
                    builder.Append(escapedValue[i]);
                }
                i++;
            }
            return builder.ToString();
        }

        protected virtual string ConvertToValue(string fieldName, string value)
        {
            return BuildQuery(fieldName, value, QueryOperator.OR, false, false);
        }

        protected virtual void PopulateFacetParam(string resultName,
                                                    databrowseMsg.FacetInfo facetInfo,
                                                    KeyValuePair<string, int> facet,
                                                    bool selected,
                                                    bool custom,
                                                    bool dispNameRequired = false,
                                                    bool dropFacetKeyEscapeChars = false)
        {
            // Initially browse refinement parameter child is a string parameter with
            // name and hit count.
            // We build a list out of all values and return as string

            if (facetInfo.stringParameter == null)
            {
                facetInfo.stringParameter = new List<databrowseMsg.StringParameter>();
            }

            databrowseMsg.StringParameter str = new databrowseMsg.StringParameter();
            str.selected = selected;
            str.custom = custom;
            // Escape characters are dropped only when asked, so names echoed back for filtering
            // keep their escaping by default.
            str.name = dropFacetKeyEscapeChars ? DropEscapeCharacter(facet.Key) : facet.Key;
            if (dispNameRequired)
            {
                // The display name is HTML-encoded from the name, which may already have had its
                // escapes removed.
                str.displayName = WebUtility.HtmlEncode(str.name);
            }
            str.count = facet.Value;
            facetInfo.stringParameter.Add(str);
        }

        /// <summary>
        /// Build the query facet by appending the facet query strings in queries
        /// </summary>
        /// <param name="queryBuilder"></param>
        /// <param name="queries"></param>
        protected virtual void AddQueryFacet(DM2SolrQueryBuilder queryBuilder, List<string> queries)
        {
            foreach(string query in queries)
            {
                var facet = new DM2SolrFacet(false);
                facet.AddQuery(query);
                queryBuilder.AddFacet(facet);
            }            
        }

        /// <summary>
        /// Constructs a query string for the specified field and values
        /// Use if the query uses facet for the same field and query operation for the same query
        /// </summary>
        /// <param name="field">Index field for which query is being constructed</param>
        /// <param name="parameterVals">Query parameter list for the field</param>
        /// <param name="fieldOp">The operator used for the query</param>
        /// <returns>A query string representation</returns>
        public string BuildQueryForFacetField(string field, List<databrowseMsg.StringParameter> parameterVals, QueryOperator fieldOp)
        {
            // Only selected parameters are used; with none selected, the list passed to BuildQuery
            // is empty.
            return BuildQuery(GetFacetQueryFieldName(field),
                              parameterVals.Where(x => x.selected).Select(x => ProcessStringParameterPhrase(x.name)).ToList(),
                              fieldOp, false, false);
        }

        /// <summary>
        /// In some cases the query field may be different from the facet field. This function
        /// returns the necessary query field for the corresponding facet name.
        /// </summary>
        /// <param name="s">The facet name(Need not be the C2 field name)</param>
        /// <returns></returns>
        protected internal virtual string GetFacetQueryFieldName(string s)
        {
            // Facet names map to different query fields; names not listed are used unchanged.
            string fieldName = s;
            switch (s)
            {
                case "EMAIL_FROM_STRING":
                    fieldName = "EMAIL_FROM";
                    break;
                case "CUSTODIAN":
                    fieldName = "CUSTODIAN_NAME";
                    break;
            }

            return fieldName;
        }


        /// <summary>
        /// In some cases the response field may be different from the facet field. This function
        /// returns the necessary response field for the corresponding facet name.
        /// </summary>
        /// <param name="s">The facet name(Need not be the C2 field name)</param>
        /// <returns></returns>
        protected virtual string GetFacetResponseFieldName(string s)
        {
            // Response names map back to the facet field names; names not listed are used
            // unchanged.
            string fieldName = s;
            switch (s)
            {
                case "from":
                    fieldName = "from_string";
                    break;
                case "cvownername":
                    fieldName = "cvownerdisp";
                    break;
            }

            return fieldName;
        }


        /// <summary>
        /// Default facets populated when none are specified
        /// </summary>
        /// <param name="queryBuilder"></param>
        protected virtual void AddDefaultFacetRequests(DM2SolrQueryBuilder queryBuilder)
        {
            foreach (string s in facetData.Keys)
            {
                CreateFacetRequest(s, queryBuilder);
            }
        }

        /// <summary>
        /// For each facet request build a corresponding solr facet query and include if
        /// any filter query exists
        /// </summary>
        /// <param name="queryBuilder"></param>
        protected virtual void CreateFacetRequest(string s, DM2SolrQueryBuilder queryBuilder)
        {
            string exludeTag = string.Empty;
            // A facet already used in a filter gets an exclude tag, so its own counts ignore that
            // filter and the other values stay visible for multi-select.
            if (selectedFacets.ContainsKey(s))
            {
                // Facet value corrosponding to the facet already in filter query,
                // So add exclude tag
                exludeTag = $"{{!ex={s.Substring(0, 2)}}}";
            }

            var clientFieldName = GetClientFieldName(s);
            List<string> list;
            ExtendedSearchParameters.TryGetValue(Pelvevel.InfoRetrieval.Constants.ExtendedParams.customFacets.ToString(), out list);
            // Facets the client asked for as custom facets get no default request here; their
            // buckets come only from the query facets added in AddQueryFacet.
            if (list == null || !list.Contains(clientFieldName))
            {
                switch(s)
                {
                    case "mtm":
                    case "ModifiedTime":
                    case "ReceivedTime":
                        {
                            var modTimeFacets = new DM2SolrFacet(false);
                            // Each bucket is a separate facet query on MODIFIEDTIME using the
                            // fixed DefaultFacetRange pairs, whatever name s arrived under.
                            modTimeFacets.AddQuery(exludeTag + BuildRangeQuery("MODIFIEDTIME",
                                FormatTime(DefaultFacetRange.MTM_RANGE1[0]), FormatTime(DefaultFacetRange.MTM_RANGE1[1]), false, false));
                            modTimeFacets.AddQuery(exludeTag + BuildRangeQuery("MODIFIEDTIME",
                                FormatTime(DefaultFacetRange.MTM_RANGE2[0]), FormatTime(DefaultFacetRange.MTM_RANGE2[1]), false, false));
                            modTimeFacets.AddQuery(exludeTag + BuildRangeQuery("MODIFIEDTIME",
                                FormatTime(DefaultFacetRange.MTM_RANGE3[0]), FormatTime(DefaultFacetRange.MTM_RANGE3[1]), false, false));
                            modTimeFacets.AddQuery(exludeTag + BuildRangeQuery("MODIFIEDTIME",
                                FormatTime(DefaultFacetRange.MTM_RANGE4[0]), FormatTime(DefaultFacetRange.MTM_RANGE4[1]), false, false));
                            modTimeFacets.AddQuery(exludeTag + BuildRangeQuery("MODIFIEDTIME",
                                FormatTime(DefaultFacetRange.MTM_RANGE5[0]), FormatTime(DefaultFacetRange.MTM_RANGE5[1]), false, false));
                            queryBuilder.AddFacet(modTimeFacets);
                            setFacetMehod(modTimeFacets, s);
                            break;
                        }
                    case "accesstime":
                    case "mtmround":
                    case "AccessTime":
                        {
                            // The buckets are relative to DateTime.Today, so results change at
                            // midnight and the buckets overlap: a file modified today counts in 1, 7,
                            // 30 and 365 days.
                            var accessTimeFacets = new DM2SolrFacet(false);
                            // < 1 day
                            accessTimeFacets.AddQuery(exludeTag + BuildRangeQuery(clientFieldName,
                                FormatTime(DateTime.Today.AddDays(-1)), FormatTime(DateTime.Today.AddDays(1).AddSeconds(-1)), false, false));

                            // < 7 days
                            accessTimeFacets.AddQuery(exludeTag + BuildRangeQuery(clientFieldName,
                                FormatTime(DateTime.Today.Date.AddDays(-6)), FormatTime(DateTime.Today.AddDays(1).AddSeconds(-1)), false, false));

                            // < 30 days
                            accessTimeFacets.AddQuery(exludeTag + BuildRangeQuery(clientFieldName,
                                FormatTime(DateTime.Today.Date.AddDays(-29)), FormatTime(DateTime.Today.AddDays(1).AddSeconds(-1)), false, false));

                            // < 365 days
                            accessTimeFacets.AddQuery(exludeTag + BuildRangeQuery(clientFieldName,
                                FormatTime(DateTime.Today.AddDays(-364)), FormatTime(DateTime.Today.AddDays(1).AddSeconds(-1)), false, false));

                            // > 365 days
                            accessTimeFacets.AddQuery(exludeTag + BuildRangeQuery(clientFieldName,
                                FormatTime(Pelvevel.Utils.Helpers.MinimumUnixTime()), FormatTime(DateTime.Today.AddDays(1).AddSeconds(-1).AddDays(-365)), false, false));

                            queryBuilder.AddFacet(accessTimeFacets);
                            setFacetMehod(accessTimeFacets, s);
                            break;
                        }
                    case "dicom_date_val_contentdate":
                        {
                            var contentTimeFacets = new DM2SolrFacet(false);
                            // Last 1 day
                            contentTimeFacets.AddQuery(exludeTag + BuildRangeQuery("CONTENT_DATE",
                                FormatTime(DateTime.Today.Date.AddDays(-1)), FormatTime(DateTime.Today), false, false));
                            // Last 1 week
                            contentTimeFacets.AddQuery(exludeTag + BuildRangeQuery("CONTENT_DATE",
                                FormatTime(DateTime.Today.Date.AddDays(-7)), FormatTime(DateTime.Today), false, false));
                            // Last 1 month
                            contentTimeFacets.AddQuery(exludeTag + BuildRangeQuery("CONTENT_DATE",
                                FormatTime(DateTime.Today.Date.AddDays(-30)), FormatTime(DateTime.Today), false, false));
                            // Last 1 yr
                            contentTimeFacets.AddQuery(exludeTag + BuildRangeQuery("CONTENT_DATE",
                                FormatTime(DateTime.Today.AddDays(-365)), FormatTime(DateTime.Today), false, false));

                            queryBuilder.AddFacet(contentTimeFacets);
                            setFacetMehod(contentTimeFacets, s);

                            break;
                        }
                    case "szkbround1":
                    case "szkb":
                    case "Size":
                    case "SizeRounded":
                        {
                            var sizeFacets = new DM2SolrFacet(false);
                            // The size bounds from DefaultFacetRange are passed as strings with
                            // the last flag true, unlike the time ranges.
                            sizeFacets.AddQuery(exludeTag + BuildRangeQuery(clientFieldName,
                                DefaultFacetRange.SIZE_RANGE1[0], DefaultFacetRange.SIZE_RANGE1[1], false, true));
                            sizeFacets.AddQuery(exludeTag + BuildRangeQuery(clientFieldName,
                                DefaultFacetRange.SIZE_RANGE2[0], DefaultFacetRange.SIZE_RANGE2[1], false, true));
                            sizeFacets.AddQuery(exludeTag + BuildRangeQuery(clientFieldName,
                                DefaultFacetRange.SIZE_RANGE3[0], DefaultFacetRange.SIZE_RANGE3[1], false, true));
                            sizeFacets.AddQuery(exludeTag + BuildRangeQuery(clientFieldName,
                                DefaultFacetRange.SIZE_RANGE4[0], DefaultFacetRange.SIZE_RANGE4[1], false, true));
                            queryBuilder.AddFacet(sizeFacets);
                            setFacetMehod(sizeFacets, s);
                            break;
                        }
                    default:
                        {
                            // Any other field becomes a plain value-count facet; the exclude tag
                            // is passed on as its function query.
                            CreateDefaultFacetRequest(s, exludeTag, queryBuilder);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// For each facet request build a corresponding solr facet query and include if
        /// any filter query exists
        /// </summary>
        /// <param name="queryBuilder"></param>
        protected void CreateDefaultFacetRequest(string s, string functionQuery, DM2SolrQueryBuilder queryBuilder)
        {
            var facetsQuery = new DM2SolrFacet(s, functionQuery);

            var clientFieldName = GetClientFieldName(s);
            // A MinCount of 1 keeps zero-hit values out of the facet list.
            facetsQuery.MinCount = 1;
            // The "_val_:score" query is added to every plain field facet.
            facetsQuery.AddQuery("_val_:score");


            if (this.facetsAdditionalInfo.ContainsKey(clientFieldName))
            {
                // Paging from facetsAdditionalInfo, keyed by the client field name, overrides
                // defaultFacetCount, so a client "load more" request can page one facet on its
                // own.
                facetsQuery.Offset = this.facetsAdditionalInfo[clientFieldName].offset;
                facetsQuery.Limit = this.facetsAdditionalInfo[clientFieldName].count;
            }
            else
            {
                facetsQuery.Limit = defaultFacetCount;
            }

            // Override with the value present in registry, if present.
            setFacetMehod(facetsQuery, s);
            queryBuilder.AddFacet(facetsQuery);
        }

        /// <summary>
        /// Sets the method for the facet based on the facetMethodFieldInfo values
        /// </summary>
        /// <param name="facet">The facet to be passed</param>
        /// <param name="fieldName">The name of the field</param>
        protected void setFacetMehod(DM2SolrFacet facet, string fieldName)
        {
            if (facet != null && this.facetMethodFieldInfo != null && this.facetMethodFieldInfo.ContainsKey(fieldName))
            {
                DM2SolrFacet.MethodType facetMethod = DM2SolrFacet.MethodType.Default;
                if (Enum.TryParse<DM2SolrFacet.MethodType>(this.facetMethodFieldInfo[fieldName], out facetMethod))
                {
                    // A registry value of Default, or one that fails to parse, leaves the facet's
                    // own method untouched.
                    if (facetMethod != DM2SolrFacet.MethodType.Default)
                        facet.Method = facetMethod;
                }
            }
        }

        /// <summary>
        /// Override to Plugin to manage facet checks before creating qury in Filter Query
        /// </summary>
        /// <param name="isSelected"></param>
        /// <returns></returns>
        protected virtual bool CreateFilterQueryCheck(bool isSelected)
        {
            return true;
        }

        /// <summary>
        /// give plugins an option to add addtional custom checks when adding to facets in SetFacetQuery(DM2SolrQueryBuilder)
        /// </summary>
        /// <param name="facetField"></param>
        /// <param name="facetValue"></param>
        /// <param name="processedFacets"></param>
        /// <param name="custom"></param>
        /// <param name="selected"></param>
        /// <returns></returns>
        protected virtual bool ProcessFacetResultCheck(string facetField, string facetValue, List<string> processedFacets, bool custom, bool selected)
        {
            bool addToFacets = true;
            // Custom values are reported only when selected; unselected custom and non-custom
            // values fall through to the checks below.
            if (custom && !selected)
            {
                addToFacets = false;
            }

            if (selected)
            {
                // A selected value is removed from selectedFacets once it is matched in the
                // results, so whatever is left afterwards is selections with no hits. The field
                // key must already be present or the indexer throws.
                selectedFacets[facetField].Remove(facetValue);
            }
            else if (custom)
            {
                addToFacets = false;
            }

            return addToFacets;
        }

        /// <summary>
        /// Store all selected faceting informations in an instance dictionary list property.
        /// This is used in SetFacetQuery function to build a UI specific filter query and send as part of 
        /// query request to Solr.
        /// 
        /// There can be additional business logic for communication through plugin.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        protected virtual void AddToSelectedFacetList(string key, string value, bool custom, bool isSelected)
        {
            // We often see white space and mixed casing in UI, deal with it
            // Also few facets require processing the strings to have no spaces.
            value = value.ToLower().Trim();
            // Keys are stored under the default Solr field name, which is the key
            // CreateFacetRequest and ProcessFacetResultCheck look up.
            key = GetDefaultSolrFieldName(key, false);

            // DM UI sends each facet parameter as separate string.
            // In Solr all facet values particularly except date filter have to be mentioned in a single string filter query.
            // So We store all those facets and their values in native DM2 language 
            // in a dictionary and use it later in SetFacetQuery
            if (!selectedFacets.ContainsKey(key))
            {
                selectedFacets.Add(key, new List<string>());
            }

            // The same value arriving twice from the UI is stored once, keeping the lists free of
            // duplicates.
            if (!selectedFacets[key].Contains(value))
            {
                logger.DebugLvl("SolrQueryLayer::AddToSelectedFacetList", ALLogLevels.DEBUG2, $"Adding facet refinement to selectedFacets list as [{key + ":" + value}]");
                selectedFacets[key].Add(value);
            }

            if (custom)
            {
                if (!customFacets.ContainsKey(key))
                {
                    customFacets.Add(key, new List<string>());
                }

                if (!customFacets[key].Contains(value))
                {
                    customFacets[key].Add(value);
                }
            }
        }

        protected string GetSuggestionQueryField(string facetField)
        {
            string queryField = facetField;
            if (suggestionFacetFieldToQueryField.ContainsKey(facetField))
            {
                queryField = suggestionFacetFieldToQueryField[facetField];
            }
            return queryField;
        }
    }
}
