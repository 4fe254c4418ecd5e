/*
 * Registers facet and stats requests on the instance, sends index changes (insert, populate,
 * commit, delete, version pruning), and runs searches against Solr. Facet and stats registrations
 * live in instance dictionaries (facets, facetsAdditionalInfo, statsRequests, _statAliasNames),
 * and the search paths call SetFacetQuery and SetStatsQuery on each new builder. Every request
 * follows the same shape: a DM2SolrQueryBuilder is created for a handler, Set* helpers and extra
 * parameters are applied, and the request is sent either by constructing DM2SolrSearchResults with
 * the builder or by DM2SolrSearcher.GetResultFromPost. Several search paths also turn
 * EnableSpellCheck and EnableHighlighting off on the instance, and those settings stay off for
 * later calls.
 */
using Pelvevel.InfoRetrieval;
using Pelvevel.InfoRetrieval.Constants;
using DM2ContentIndexingMsg;
using DM2WebLib;
using org.apache.solr.SolrSharp.Configuration;
using org.apache.solr.SolrSharp.Query;
using SolrIRPlugin.SolrQuery;
using SolrIRPlugin.SolrResults;
using SolrIRPlugin.Streaming.StreamResults;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;

namespace SolrIRPlugin
{
    public partial class SolrQueryLayer : IQueryLayer
    {
        #region Public Functions

        /// <summary>
        /// Delete specified versions.
        /// </summary>
        /// <param name="query">Query to select versions to be deleted.</param>
        /// <param name="extraParams">Additional Query parameters.</param>
        /// <returns>Will return deleted doc count</returns>
        public CVSearchResp DeleteVersions(string query, IEnumerable<KeyValuePair<string, string>> extraParams)
        {
            string methodName = "SolrQueryLayerCetralIndex:DeleteVersions";

            // The PruneVersions handler is resolved through GetHanlderType, and the timeout comes
            // from dmConf rather than QueryTimeoutInMS. Extra parameters are applied before the
            // builder is logged, so the logged URL matches what is sent.
            DM2SolrQueryBuilder queryBuilder = new DM2SolrQueryBuilder(solrSearcher, query, queryFilters, GetHanlderType(SolrOperationType.PruneVersions));

            queryBuilder.TimeoutInMS = dmConf.getTimeoutInMS();
            HandleExtraParameters(queryBuilder, extraParams);

            logger.DebugLvl(methodName, 3, "Submitting DeleteVersions query:[{0}?{1}]", queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod);
            // Constructing the results object with the builder is what sends the request; nothing
            // else triggers it before CreateSearchResponse reads the results.
            DM2SolrSearchResults searchResults = new DM2SolrSearchResults(queryBuilder);

            return CreateSearchResponse(queryBuilder, searchResults);
        }

        public void AddFacet(string fieldName, object parameter)
        {
            // The list for a field is created on first use. Every call appends, so the same
            // parameter added twice appears twice, and a null parameter is appended as well,
            // unlike in the paged overload below.
            if (!facets.ContainsKey(fieldName))
                facets[fieldName] = new List<object>();

            facets[fieldName].Add(parameter);
        }

        public void AddFacet(string fieldName, object parameter, int offset, int count)
        {
            // A count of zero means "use the default", so AddFacet("f", p, 0, 0) stores offset 0
            // and count defaultFacetCount.
            if (count == 0)
                count = defaultFacetCount;

            if (!facets.ContainsKey(fieldName))
                facets[fieldName] = new List<object>();

            // Paging info is stored only on the first registration of a field. A later call such
            // as AddFacet("f", p, 20, 5) after AddFacet("f", p, 0, 10) keeps offset 0 and count
            // 10.
            if (!facetsAdditionalInfo.ContainsKey(fieldName))
            {
                FacetAdditionalInfo fInfo = new FacetAdditionalInfo(offset, count);
                facetsAdditionalInfo.Add(fieldName, fInfo);
            }

            // Passing null registers the field with an empty parameter list without adding an
            // entry, which this overload allows and the two-argument one does not.
            if (parameter != null)
                facets[fieldName].Add(parameter);
        }

        public void AddFacet(string fieldName, object parameter, int offset, int count, int identity)
        {
            AddFacet(fieldName, parameter, offset, count);
            // Relies on the call above having created the facetsAdditionalInfo entry. The identity
            // is overwritten on every call, even when offset and count were kept from an earlier
            // registration.
            facetsAdditionalInfo[fieldName].identity = (databrowseMsg.FacetIdentity)identity;
        }

        public virtual void AddFacet(databrowseMsg.FacetInfo facetInfo)
        {
            // Only the JSON facet path is handled here. When the schema version is too old or
            // EnableJSONFacets is off, the facet is silently not added.
            if (IsJSONFacetSupported() && EnableJSONFacets)
            {
                AddJSONFacet(facetInfo);
            }
        }

        public void RemoveFacet(string field)
        {
            // Only the parameter list is dropped; the facetsAdditionalInfo entry stays, so
            // re-adding the field later keeps its earlier offset, count and identity.
            if (facets.ContainsKey(field))
                facets.Remove(field);
        }

        private bool IsJSONFacetSupported()
        {
            // True when the schema version is equal to or newer than SOLR_VERSION_WITH_JSON_FACET,
            // using Version ordering (major, minor, build, revision).
            return solrSearcher.SolrSchema.SchemaVersion.CompareTo(new Version(SOLR_VERSION_WITH_JSON_FACET)) >= 0;
        }

        public virtual void AddStats(databrowseMsg.StatsInfo statInfo)
        {
            // On the JSON path the legacy stats holders below are not touched at all.
            if (IsJSONFacetSupported() && EnableJSONFacets)
            {
                AddJSONStats(statInfo);
                return;
            }

            // Holders are keyed by the mapped Solr field name, and with client field mapping on,
            // _statAliasNames records Solr name back to client name so results can be reported
            // under the caller's names.
            string statsFieldName = GetDefaultSolrFieldName(statInfo.statsField, false);
            if (enableClientFieldMapping)
            {
                _statAliasNames[statsFieldName] = statInfo.statsField;
            }

            StatsRequestHolder holder = null;
            // One holder per stats field: repeated AddStats calls for the same field merge into
            // the existing holder instead of creating a second request.
            if (statsRequests == null) statsRequests = new Dictionary<string, StatsRequestHolder>();

            if (statsRequests.ContainsKey(statsFieldName))
            {
                holder = statsRequests[statsFieldName];
            }
            else
            {
                holder = new StatsRequestHolder();
                holder.statsField = statsFieldName;
                statsRequests.Add(statsFieldName, holder);
            }

            if (statInfo.responseFields != null && statInfo.responseFields.Count > 0)
            {
                //Check for supported solr stats response fields and add them to responseFields
                var sortFields = statInfo.responseFields.Distinct().Intersect(Enum.GetNames(typeof(databrowseMsg.StatsSortField))).ToArray();
                var additionalStatsFields = statInfo.responseFields.Distinct().Except(sortFields)?.Select(x => GetDefaultSolrFieldName(x, false)).ToArray();

                if (enableClientFieldMapping)
                {
                    //Add aliases for reverse mapping
                    statInfo.responseFields.ForEach(f =>
                    {
                        _statAliasNames[GetDefaultSolrFieldName(f, false)] = f;
                    });
                }

                if (sortFields != null && sortFields.Length > 0)
                {
                    // Built-in statistics replace any responseFields string left by an earlier
                    // call for the same field rather than merging with it.
                    holder.responseFields = string.Join(",", sortFields);
                }

                if (additionalStatsFields != null && additionalStatsFields.Length > 0)
                {
                    // Add additional user specified stats. Setup a collection and in solr request builder that will convert to json request
                    holder.additionalResponseFields = additionalStatsFields;
                    // Additional stats are appended after the built-in ones. With built-ins A and
                    // B and extra field x mapped to x_s, the result is "A,B,x_s". If no built-ins
                    // were set on this or an earlier call, string.Format renders the null as empty
                    // and the string starts with a comma.
                    holder.responseFields = string.Format("{0},{1}", holder.responseFields, string.Join(",", additionalStatsFields));
                }
            }

            if (statInfo.statsGroup != null && statInfo.statsGroup.Count > 0)
            {
                // Each group becomes a facet under this stats field. Repeated calls append again,
                // so adding the same group twice sends it twice.
                if (holder.statsFacet == null)
                    holder.statsFacet = new List<StatsFacetRequestHolder>();

                foreach (var sg in statInfo.statsGroup)
                {
                    var groupField = GetDefaultSolrFieldName(sg.groupName, false);
                    if (enableClientFieldMapping)
                    {
                        _statAliasNames[groupField] = sg.groupName;
                    }

                    // Group name is mapped to its Solr field; sort field, sort style, count,
                    // offset and minimum count are passed through unchanged.
                    holder.statsFacet.Add(new StatsFacetRequestHolder(groupField, sg.sortField, sg.sortStyle, sg.count, sg.offset, sg.minCount));
                }
            }

            // processing stats parameters
            // range parameter handling. Use parameters based on type of range parameter
            if (statInfo.rangeParameter != null && statInfo.rangeParameter.Count > 0)
            {
                // Range, date and string parameters all go into the single statsParam list, in
                // that order, and accumulate across calls for the same field.
                if (holder.statsParam == null)
                    holder.statsParam = new List<object>();

                holder.statsParam.AddRange(statInfo.rangeParameter);
            }

            // date parameter handling.
            if (statInfo.dateParameter != null && statInfo.dateParameter.Count > 0)
            {
                if (holder.statsParam == null)
                    holder.statsParam = new List<object>();

                holder.statsParam.AddRange(statInfo.dateParameter);
            }

            // string parameter handling.
            if (statInfo.stringParameter != null && statInfo.stringParameter.Count > 0)
            {
                if (holder.statsParam == null)
                    holder.statsParam = new List<object>();

                holder.statsParam.AddRange(statInfo.stringParameter);
            }
        }

        public void RemoveStats(databrowseMsg.StatsInfo statInfo)
        {
            if (statsRequests != null)
            {
                // Removes only the holder keyed by the mapped field name. Alias entries in
                // _statAliasNames stay, and nothing happens when no stats were ever added.
                string statsFieldName = GetDefaultSolrFieldName(statInfo.statsField);
                if (statsRequests.ContainsKey(statsFieldName))
                {
                    statsRequests.Remove(statsFieldName);
                }
            }
        }



        public CVSearchResp InsertDocuments(string insertString, bool commit, bool addVersion, int handlerType)
        {
            string methodName = "SolrQueryLayer:InsertDocuments";

            // The query string is empty because the documents travel in the XML body, and the
            // handler type comes from the caller.
            DM2SolrQueryBuilder queryBuilder = new DM2SolrQueryBuilder(solrSearcher, string.Empty, queryFilters, handlerType);
            queryBuilder.TimeoutInMS = QueryTimeoutInMS;

            // A null or whitespace-only insertString sends the request with no body.
            if (!string.IsNullOrWhiteSpace(insertString))
            {
                queryBuilder.SetBody(insertString, "application/xml");
            }
            if (commit)
            {
                // A soft commit is requested with the value "true" so the inserted documents
                // become visible once the call returns.
                queryBuilder.AddSearchParameter("softCommit", true.ToString().ToLower());
            }

            logger.DebugLvl(methodName, 3, "Submitting Insert query:[{0}?{1}] with body [{2}]", queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod, queryBuilder.Body);
            // The parameterless constructor does not send anything; ExecuteAction sends the
            // builder's request and sets Status.
            DM2SolrSearchResults searchResults = new DM2SolrSearchResults();

            searchResults.ExecuteAction(queryBuilder);

            DM2ContentIndexingMsg.CVSearchResp result = new DM2ContentIndexingMsg.CVSearchResp();
            result.engineid = engineID;
            result.rawQuery = string.Empty;

            // Any status other than eSrchSucceeded yields a response with a single error whose
            // errorCode is the raw status and no processing info.
            if (searchResults.Status != (int)DM2ContentIndexingMsg.CVSearchResult.ESearchStatus.eSrchSucceeded)
            {
                result.errList = new List<Error>();
                Error errObj = new Error { errLogMessage = "Failed to insert items", errorCode = searchResults.Status };
                result.errList.Add(errObj);
                return result;
            }

            // On success only request metadata is returned (engine id, page size, offset and final
            // URL), with no result documents.
            result.proccessingInfo = new GProcessingInfo();
            result.proccessingInfo.searchRequestId = engineID;
            result.proccessingInfo.pageSize = queryBuilder.Rows;
            result.proccessingInfo.fromResultOffset = queryBuilder.Offset;
            result.proccessingInfo.queryString = queryBuilder.QueryUrl;
            return result;
        }

        public CVSearchResp InsertDocuments(string selectionQuery, IEnumerable<KeyValuePair<string, string>> extraParams, int handlerType)
        {
            // Only the populate handler is supported; any other handler type returns null without
            // sending anything.
            if (handlerType == (int)DM2SolrQueryConstants.RequestHandlers.populate)
            {
                List<string> returnFieldsList = new List<string>();
                DM2SolrQueryBuilder queryBuilder = new DM2SolrQueryBuilder(solrSearcher, selectionQuery, queryFilters, handlerType);
                queryBuilder.TimeoutInMS = QueryTimeoutInMS;
                // The keys rows, page and start are matched case-insensitively and set the
                // builder's paging directly. Their values must parse as integers or Int32.Parse
                // throws. Any other key is passed through verbatim as a search parameter.
                foreach (var param in extraParams)
                {
                    if (param.Key.ToLower() == "rows")
                    {
                        queryBuilder.Rows = Int32.Parse(param.Value);
                    }

                    else if (param.Key.ToLower() == "page")
                    {
                        queryBuilder.Page = Int32.Parse(param.Value);
                    }
                    else if (param.Key.ToLower() == "start")
                    {
                        queryBuilder.Offset = Int32.Parse(param.Value);
                    }
                    else
                    {
                        queryBuilder.AddSearchParameter(param.Key, param.Value);
                    }
                }

                // Score sorting is turned off before SetSortingParameters runs, so the order comes
                // only from the configured sort fields.
                queryBuilder.DisableSortByScore = true;
                SetSortingParameters(queryBuilder);
                logger.Error("SolrQueryLayer:InsertDocuments", "Submitting populate query:[{0}?{1}]", queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod);
                // Sending happens in the results constructor, and CreateSearchResponse builds the
                // returned response from it.
                DM2SolrSearchResults searchResults = new DM2SolrSearchResults(queryBuilder);
                return CreateSearchResponse(queryBuilder, searchResults);
            }
            return null;
        }

        public CVSearchResp Commit()
        {
            List<string> returnFieldsList = new List<string>();
            // Uses the commit handler with no query text or filters; the only parameter is
            // commit=true.
            DM2SolrQueryBuilder queryBuilder = new DM2SolrQueryBuilder(solrSearcher, (int)DM2SolrQueryConstants.RequestHandlers.commit);
            queryBuilder.AddSearchParameter("commit", true.ToString().ToLower());
            logger.Error("SolrQueryLayer:Commit", "Submitting populate query:[{0}?{1}]", queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod);
            DM2SolrSearchResults searchResults = new DM2SolrSearchResults(queryBuilder);
            return CreateSearchResponse(queryBuilder, searchResults);
        }

        public int DeleteDocuments(string updateString, int handlerType)
        {
            // The XML in updateString is the body, and commit=true makes the deletion visible once
            // the call returns.
            DM2SolrQueryBuilder queryBuilder = new DM2SolrQueryBuilder(solrSearcher, string.Empty, queryFilters, handlerType);
            queryBuilder.SetBody(updateString, "application/xml");
            queryBuilder.AddSearchParameter("commit", true.ToString().ToLower());
            logger.DebugLvl("SolrQueryLayer:DeleteDocuments", (int)DM2SolrQueryConstants.LogLevel.SolrNormal, "Submitting update query:[{0}?{1}] with body [{2}]", queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod, queryBuilder.Body);
            DM2SolrSearchResults searchResults = new DM2SolrSearchResults(queryBuilder);
            // Returns the Rows value reported by the results object rather than a full response,
            // so errors are not surfaced here beyond what that value shows.
            return searchResults.Rows;
        }

        private string GetLogIdentifier()
        {
            // Reads the LogIdentifier extended parameter and uses only its first value.
            var logIdentifierKey = ExtendedParams.LogIdentifier.ToString();
            var list = ExtendedSearchParameters.ContainsKey(logIdentifierKey) ? ExtendedSearchParameters[logIdentifierKey] : null;
            if (list != null && list.Count > 0)
            {
                return list[0];
            }

            // The returned text sits between "Submitting" and "query" in the Execute log message,
            // so this single space keeps the two words apart when no identifier is set.
            return " ";
        }

        public virtual CVSearchResp Execute(string queryString, uint pagesize, ulong offset)
        {
            CVSearchResp resp = null;
            try
            {
                // With streaming on, the query is run through the Browse path of the typed
                // Execute, which returns the result of ExecuteStream; the cast expects a
                // SolrSearchResponseStreamReader.
                if (useStreamingAPI)
                {
                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    logger.DebugLvl("SolrQueryLayer::Execute", (int)EventLogLevel.Informational, "Execute query using stream API started");
                    // Must be set before the typed Execute call so the stream produces
                    // CVSearchResp-shaped output.
                    StreamingReturnType = StreamReturnType.CVSEARCH_RESPONSE_READER;
                    SolrSearchResponseStreamReader searchStreamReader = Execute(SearchType.Browse, queryString, pagesize, offset) as SolrSearchResponseStreamReader;
                    logger.DebugLvl("SolrQueryLayer::Execute", (int)EventLogLevel.Informational, "Stream Query executed. Reading 1st set of CVSearchResp from stream result");
                    // The reader is sized with the caller's page size and StreamItemsPerBatch,
                    // then only the first page is read here; later pages come from the cached
                    // reader.
                    searchStreamReader.SetSize((int)pagesize, StreamItemsPerBatch);
                    searchStreamReader.BeginRead();
                    resp = searchStreamReader.ReadNext();
                    sw.Stop();
                    if (resp != null)
                    {
                        logger.DebugLvl("SolrQueryLayer::Execute", (int)DM2SolrQueryConstants.LogLevel.SolrAltVerbose, "Adding SolrSearchResponseStreamReader to cache for further reading");
                        // The reader is cached under the response's streamResultsId only when a
                        // first page was produced, so callers can continue reading with that id.
                        SolrQueryHelper.AddSolrStreamToCache(resp.streamResultsId, searchStreamReader);
                    }

                    logger.DebugLvl("SolrQueryLayer::Execute", (int)EventLogLevel.Informational,
                    "Execute query using stream API completed. Time taken [{0}] ms.  Results are cached using id {1}:",
                    sw.ElapsedMilliseconds, resp?.queryId);
                }
                else
                {
                    // The steps run in a fixed order: paging, search parameters, multi-node,
                    // facets, stats, then extended parameters. CreateQueryBuilderForExecution
                    // repeats the same order, so the two build the same query.
                    DM2SolrQueryBuilder queryBuilder = new DM2SolrQueryBuilder(solrSearcher, queryString, queryFilters);

                    SetPagingParameters(queryBuilder, pagesize, offset);
                    SetSearchParameters(queryBuilder);
                    SetMultiNodeParameters(queryBuilder);
                    SetFacetQuery(queryBuilder);
                    SetStatsQuery(queryBuilder);
                    SetExtendedParameters(queryBuilder);
                    logger.DebugLvl("SolrQueryLayer::Execute", QueryLogLevel, "Submitting{2}query:[{0}?{1}]", queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod, GetLogIdentifier());
                    DM2SolrSearchResults searchResults = new DM2SolrSearchResults(queryBuilder);
                    resp = CreateSearchResponse(queryBuilder, searchResults);

                    // When partial results are allowed and some hosts failed their ping, the
                    // response still returns but carries one extra error whose message is the
                    // comma-joined host list. A response is created if CreateSearchResponse
                    // returned none.
                    if (IsPartialResultsAllowd && pingFailedSolrHosts != null && pingFailedSolrHosts.Count > 0)
                    {
                        Error err = new Error();
                        err.errLogMessage = string.Join(",", pingFailedSolrHosts);
                        logger.DebugLvl("SolrQueryLayer::Execute", QueryLogLevel, "PingFailedSolrHosts [{0}]", pingFailedSolrHosts);
                        err.errorCode = (int)Pelvevel.InfoRetrieval.Constants.ErrorConstants.InterConstants.PingFailedForSolrHost;
                        if (resp == null)
                        {
                            resp = new CVSearchResp();
                        }
                        if (resp.errList == null)
                        {
                            resp.errList = new List<Error>();
                        }
                        resp.errList.Add(err);
                    }
                }
            }
            catch (SocketException ex)
            {
                logger.Error("SolrQueryLayer::Execute", "Server(s) not reachable for query:[{0}]", queryString);
                logger.logException("SolrQueryLayer::Execute", ex);
                // Socket failures are not rethrown as-is: they become a SearchServerException
                // carrying the hosts that failed their ping.
                throw new SearchServerException(GetPingFailSolrHosts());
            }
            catch (SearchServerTimeoutException ex)
            {
                // Timeouts are logged with the query and rethrown unchanged so callers can tell
                // them apart from other failures.
                logger.Error("SolrQueryLayer::Execute", "Search timed out while executing the query:[{0}]", queryString);
                logger.logException("SolrQueryLayer::Execute", ex);
                throw;
            }
            catch (Exception ex)
            {
                logger.Error("SolrQueryLayer::Execute", "Exception while executing the query:[{0}]", queryString);
                logger.logException("SolrQueryLayer::Execute", ex);
                throw;
            }

            return resp;
        }

        public string GetSearchUrl(string queryString, uint pagesize, ulong offset, bool cacheQueryBuilder = false, string cacheKey = "")
        {
            // Builds the request exactly as the non-streaming Execute would and returns its URL
            // without sending it, optionally caching the builder.
            return CreateQueryBuilderForExecution(queryString, pagesize, offset, cacheQueryBuilder, cacheKey).QueryUrl;
        }

        public DM2SolrQueryBuilder CreateQueryBuilderForExecution(string queryString, uint pagesize, ulong offset, bool cacheQueryBuilder = false, string queryBuilderCacheKey = "")
        {
            DM2SolrQueryBuilder queryBuilder = new DM2SolrQueryBuilder(solrSearcher, queryString, queryFilters);

            SetPagingParameters(queryBuilder, pagesize, offset);
            SetSearchParameters(queryBuilder);
            SetMultiNodeParameters(queryBuilder);
            SetFacetQuery(queryBuilder);
            SetStatsQuery(queryBuilder);
            SetExtendedParameters(queryBuilder);

            // The builder is cached only when asked to and a non-empty key is given; it is stored
            // under the QueryBuilderForDisplayExport entity.
            if (cacheQueryBuilder && !string.IsNullOrEmpty(queryBuilderCacheKey))
            {
                // add to cache
                DM2WebLib.DM2Cache.CacheImpl.Add(queryBuilderCacheKey, queryBuilder, DM2WebLib.DM2Cache.CacheImpl.CacheEntity.QueryBuilderForDisplayExport);
            }

            return queryBuilder;
        }

        public Dictionary<string, string> GetExportMap()
        {
            // The key is the one GetSolrFieldForExport stores the map under. The cast returns null
            // if nothing is cached under that key.
            return (Dictionary<string, string>)DM2WebLib.DM2Cache.CacheImpl.Get($"SOLR_Export_Field_{solrServerURL}");
        }

        protected object SearchSuggestion(String queryString, bool findAny = false)
        {
            object sug = null;
            // Suggestions come from facet counts: the browse handler with zero rows, and spell
            // check and highlighting switched off on the instance, where they stay off after this
            // call.
            DM2SolrQueryBuilder queryBuilder = new DM2SolrQueryBuilder(solrSearcher, queryString, queryFilters, (int)DM2SolrQueryConstants.RequestHandlers.browse);
            EnableSpellCheck = false;
            EnableHighlighting = false;
            SetFacetParameters(queryBuilder, findAny);
            AddFields(queryBuilder);
            SetPagingParameters(queryBuilder, 0, 0);
            SetMultiNodeParameters(queryBuilder);
            SetCommonSearchParameters(queryBuilder);

            if (logger.GetLogLevel() >= (int)DM2SolrQueryConstants.LogLevel.SolrVerbose)
            {
                logger.DebugLvl("SolrQueryLayer::SearchSuggestion", (int)DM2SolrQueryConstants.LogLevel.SolrVerbose,
                                "Suggestions Submit query:[{0}?{1}]", queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod);
            }
            DM2SolrSearchResults searchResults = new DM2SolrSearchResults(queryBuilder);

            if (searchResults.SolrFacetResults != null)
            {
                // Both collections ignore case, so "Report" and "report" count as one term.
                Dictionary<string, int> searchSuggestions = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);
                HashSet<string> lstSuggestion = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                foreach (DM2SolrFacetResults facet in searchResults.SolrFacetResults)
                {
                    if (facet.Facets != null)
                    {
                        foreach (KeyValuePair<string, int> f in facet.Facets)
                        {
                            //We need this code only for suggested_OR search calls
                            if (!findAny)
                            {
                                // Without findAny, only distinct terms are kept and counts are
                                // dropped. The result is a List<string> rebuilt from the set after
                                // each term.
                                if (!lstSuggestion.Contains(f.Key))
                                {
                                    lstSuggestion.Add(f.Key);
                                }
                                sug = lstSuggestion.ToList();
                            }
                            //if findAnyParameter is set as true then we will be using the original behavior.
                            else
                            {
                                // With findAny, term to count is kept, and a later facet
                                // overwrites an earlier one's count. For "Report"=3 then
                                // "report"=5 the dictionary holds key "Report" with 5, while the
                                // list form would hold just "Report".
                                searchSuggestions[f.Key] = f.Value;
                                sug = searchSuggestions;
                            }
                        }
                    }
                }
            }
            // Null when Solr returned no facet results or no facet entries; otherwise a
            // List<string> or a Dictionary<string, int> depending on findAny.
            return sug;
        }

        public virtual object Execute(DM2ContentIndexingMsg.SearchType type, string queryString, uint pagesize, ulong offset)
        {
            object result = null;
            bool isExecuteType = false;
            DM2SolrQueryBuilder queryBuilder = null;
            bool hasErrors = false;
            // logLevel and isExecuteType only matter to the finally block, which logs just for
            // execute-type searches.
            int logLevel = (int)DM2SolrQueryConstants.LogLevel.SolrVerbose;

            try
            {
                switch (type)
                {
                    case SearchType.Browse:
                        isExecuteType = true;
                        logLevel = (int)DM2SolrQueryConstants.LogLevel.Debug;
                        // The streaming result is returned directly, but the finally block still
                        // runs and logs the Browse query at Debug level with no builder, using the
                        // short message form.
                        return ExecuteStream(queryString, pagesize, offset);
                    case SearchType.SearchSuggestion:
                        result = SearchSuggestion(queryString);
                        break;
                    case SearchType.SearchSuggestion_OR:
                        result = SearchSuggestion(queryString, true);
                        break;
                    case SearchType.SearchCount:
                        {
                            // A count-and-stats request: zero rows, edismax parsing, and only the
                            // registered stats applied (no facets or extended parameters).
                            queryBuilder = new DM2SolrQueryBuilder(solrSearcher, queryString, queryFilters, (int)DM2SolrQueryConstants.RequestHandlers.browse);
                            EnableSpellCheck = false;
                            EnableHighlighting = false;
                            SetPagingParameters(queryBuilder, 0, 0);
                            SetMultiNodeParameters(queryBuilder);
                            queryBuilder.TimeoutInMS = QueryTimeoutInMS;
                            queryBuilder.AddSearchParameter("defType", "edismax");
                            SetStatsQuery(queryBuilder);
                            isExecuteType = false;
                            logger.DebugLvl("SolrQueryLayer::Execute", 1, "Submit stats query:[{0}?{1}]", queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod);
                            DM2SolrSearchResults searchResults = new DM2SolrSearchResults(queryBuilder);
                            CVSearchResp rawResult = new CVSearchResp();

                            // Only the stats portion of the results is copied into a fresh
                            // response; documents are not populated.
                            PopulateStatsResults(rawResult, searchResults);
                            result = rawResult;
                            break;
                        }
                    case SearchType.Solr:
                        {


                            // When the UniqueSortOperator extended parameter is set, the
                            // statementsearch handler is used instead of browse.
                            bool uniqueSortOperators = IsExtendedSearchParameterSet(ExtendedParams.UniqueSortOperator);

                            queryBuilder = new DM2SolrQueryBuilder(solrSearcher, queryString, queryFilters, uniqueSortOperators ? (int)DM2SolrQueryConstants.RequestHandlers.statementsearch : (int)DM2SolrQueryConstants.RequestHandlers.browse);
                            SetPagingParameters(queryBuilder, pagesize, offset);
                            SetSearchParameters(queryBuilder);
                            SetMultiNodeParameters(queryBuilder);
                            SetFacetQuery(queryBuilder);
                            SetExtendedParameters(queryBuilder);

                            // The JSON writer is selected because the raw response body from
                            // GetResultFromPost is returned to the caller as the result.
                            queryBuilder.SetResponseWriterType(DM2SolrQueryBuilder.QueryResponseWriter.json);

                            logger.DebugLvl("SolrQueryLayer::Execute", (int)DM2SolrQueryConstants.LogLevel.SolrVerbose, "Submit JSON query:[{0}?{1}]",
                                                           queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod);
                            result = DM2SolrSearcher.GetResultFromPost(queryBuilder.SOLR_SEARCH, queryBuilder.QueryUrl);
                            break;
                        }
                    case SearchType.AA:
                        {
                            // Math analytics queries get paging and search parameters but no
                            // multi-node, facet or extended settings, and they also use edismax
                            // and the JSON writer.
                            queryBuilder = new DM2SolrQueryBuilder(solrSearcher, queryString, queryFilters, (int)DM2SolrQueryConstants.RequestHandlers.browse);
                            EnableSpellCheck = false;
                            EnableHighlighting = false;
                            SetPagingParameters(queryBuilder, pagesize, offset);
                            SetSearchParameters(queryBuilder);


                            queryBuilder.TimeoutInMS = QueryTimeoutInMS;
                            queryBuilder.AddSearchParameter("defType", "edismax");
                            queryBuilder.SetResponseWriterType(DM2SolrQueryBuilder.QueryResponseWriter.json);

                            logger.DebugLvl("SolrQueryLayer::Execute", (int)DM2SolrQueryConstants.LogLevel.SolrAltVerbose, "Submit math analytics query:[{0}?{1}]",
                                                    queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod);
                            result = DM2SolrSearcher.GetResultFromPost(queryBuilder.SOLR_SEARCH, queryBuilder.QueryUrl);
                            break;
                        }
                    case SearchType.ResultCount:
                        {
                            queryBuilder = new DM2SolrQueryBuilder(solrSearcher, queryString, queryFilters, (int)DM2SolrQueryConstants.RequestHandlers.browse);
                            EnableSpellCheck = false;
                            EnableHighlighting = false;
                            SetPagingParameters(queryBuilder, pagesize, offset);
                            SetSearchParameters(queryBuilder);

                            SetMultiNodeParameters(queryBuilder);
                            SetFacetQuery(queryBuilder);
                            SetExtendedParameters(queryBuilder);

                            queryBuilder.AddSearchParameter("defType", "edismax");
                            queryBuilder.TimeoutInMS = QueryTimeoutInMS;
                            isExecuteType = false;
                            logger.Error("SolrQueryLayer::Execute", "Submit query:[{0}?{1}]", queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod);
                            DM2SolrSearchResults searchResults = new DM2SolrSearchResults(queryBuilder);
                            // Only the total hit count is returned, as a string.
                            result = searchResults.TotalResults.ToString();
                            break;
                        }
                    case SearchType.FacetResult:
                        {
                            // Counts from all facet fields are merged into one map; when two
                            // fields share a value, the later field's count wins.
                            Dictionary<string, int> searchFacets = new Dictionary<string, int>();
                            queryBuilder = new DM2SolrQueryBuilder(solrSearcher, queryString, queryFilters, (int)DM2SolrQueryConstants.RequestHandlers.browse);
                            SetFacetParameters(queryBuilder);
                            SetMultiNodeParameters(queryBuilder);
                            SetPagingParameters(queryBuilder, 0, 0);
                            SetCommonSearchParameters(queryBuilder);
                            queryBuilder.TimeoutInMS = QueryTimeoutInMS;
                            isExecuteType = false;
                            logger.DebugLvl("SolrQueryLayer::Execute", 1, "Submit query:{0}?{1}",
                                                queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod);
                            DM2SolrSearchResults searchResults = new DM2SolrSearchResults(queryBuilder);
                            if (searchResults.SolrFacetResults != null)
                            {
                                foreach (DM2SolrFacetResults facet in searchResults.SolrFacetResults)
                                {
                                    if (facet.Facets != null)
                                    {
                                        foreach (KeyValuePair<string, int> f in facet.Facets)
                                        {
                                            searchFacets[f.Key] = f.Value;
                                        }
                                    }
                                }
                                // The result stays null when Solr returned no facet results, and
                                // is an empty map when facets came back with no entries.
                                result = searchFacets;
                            }
                            break;
                        }
                    case SearchType.RSSFeed:
                        {
                            // The RSS request uses handler type 1 with grouping parameters and
                            // edismax parsing.
                            queryBuilder = new DM2SolrQueryBuilder(solrSearcher, queryString, queryFilters, 1);
                            EnableSpellCheck = false;
                            EnableHighlighting = false;

                            SetPagingParameters(queryBuilder, pagesize, offset);
                            SetGroupingParameters(queryBuilder);
                            queryBuilder.TimeoutInMS = QueryTimeoutInMS;
                            queryBuilder.AddSearchParameter("defType", "edismax");

                            SetMultiNodeParameters(queryBuilder);

                            string previewUrlPrefix = string.Empty;
                            if (ExtendedSearchParameters.ContainsKey(Pelvevel.InfoRetrieval.Constants.ExtendedParams.RSSPrevewUrlPrefix.ToString()))
                            {
                                List<string> paramValue = ExtendedSearchParameters[Pelvevel.InfoRetrieval.Constants.ExtendedParams.RSSPrevewUrlPrefix.ToString()];
                                if (paramValue != null && paramValue.Count > 0)
                                {
                                    // insert cloudId
                                    previewUrlPrefix = paramValue[0];

                                    // Every "cloudId=" in the prefix gets the first host's ID, or
                                    // "0" when there is no host or its ID is empty. For example,
                                    // "p?cloudId=&x=1" with host ID 7 becomes "p?cloudId=7&x=1"
                                    // before URL encoding.
                                    string tempCloudId = "0";

                                    if (hosts != null && hosts.Count > 0 && !string.IsNullOrEmpty(hosts[0].ID))
                                    {
                                        tempCloudId = hosts[0].ID;
                                    }

                                    previewUrlPrefix = previewUrlPrefix.Replace("cloudId=", "cloudId=" + tempCloudId);
                                    previewUrlPrefix = System.Web.HttpUtility.UrlEncode(previewUrlPrefix);
                                }
                            }

                            // set to parameters
                            queryBuilder.AddSearchParameter("previewUrlPrefix", previewUrlPrefix);

                            isExecuteType = false;

                            logger.DebugLvl("SolrQueryLayer::Execute", 1, "Submit RSSFeed query:[{0}?{1}]", queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod);
                            result = DM2SolrSearcher.GetResultFromPost(queryBuilder.SOLR_SEARCH, queryBuilder.QueryUrl);
                            break;
                        }
                    case SearchType.DataCrawler:
                        {
                            // The data crawler path builds the same query as the non-streaming
                            // Execute, including stats, but shapes the response with
                            // CreateDCSearchResponse.
                            queryBuilder = new DM2SolrQueryBuilder(solrSearcher, queryString, queryFilters);
                            SetPagingParameters(queryBuilder, pagesize, offset);
                            SetSearchParameters(queryBuilder);
                            SetMultiNodeParameters(queryBuilder);
                            SetFacetQuery(queryBuilder);
                            SetStatsQuery(queryBuilder);
                            SetExtendedParameters(queryBuilder);
                            isExecuteType = false;
                            logger.Error("SolrQueryLayer::Execute", "Submitting DC query:[{0}?{1}]", queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod);
                            DM2SolrSearchResults searchResults = new DM2SolrSearchResults(queryBuilder);
                            result = CreateDCSearchResponse(queryBuilder, searchResults);
                            break;
                        }
                    case SearchType.RestoreMetadata:
                        queryBuilder = new DM2SolrQueryBuilder(solrSearcher, queryString, queryFilters, (int)DM2SolrQueryConstants.RequestHandlers.dbrowse);
                        EnableSpellCheck = false;
                        EnableHighlighting = false;
                        // Only the first ExcludeArchiveFileIds value is used, and only when it is
                        // not blank; it is URL-encoded before being added.
                        if (ExtendedSearchParameters.ContainsKey(Pelvevel.InfoRetrieval.Constants.ExtendedParams.ExcludeArchiveFileIds.ToString()))
                        {
                            List<string> paramValue = ExtendedSearchParameters[Pelvevel.InfoRetrieval.Constants.ExtendedParams.ExcludeArchiveFileIds.ToString()];
                            if (paramValue != null && paramValue.Count > 0 && !string.IsNullOrWhiteSpace(paramValue[0]))
                            {
                                queryBuilder.AddSearchParameter("excludearchivefileids", System.Web.HttpUtility.UrlEncode(paramValue[0]));
                            }
                        }
                        queryBuilder.TimeoutInMS = QueryTimeoutInMS;

                        isExecuteType = false;

                        logger.Error("SolrQueryLayer::Execute", "Submitting query to get meta-data needed for restore:[{0}?{1}]", queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod);
                        // Unlike the other raw-post paths, this one passes the builder's timeout
                        // to GetResultFromPost.
                        result = DM2SolrSearcher.GetResultFromPost(queryBuilder.SOLR_SEARCH, queryBuilder.QueryUrl, queryBuilder.TimeoutInMS);
                        break;
                }
            }
            catch (SocketException ex)
            {
                // hasErrors is set only by the socket and timeout handlers. Other exceptions are
                // logged and rethrown without changing it.
                hasErrors = true;
                logger.Error("SolrQueryLayer::Execute", "Server(s) not reachable");
                logger.logException("SolrQueryLayer::Execute", ex);

                throw new SearchServerException(GetPingFailSolrHosts());
            }
            catch (SearchServerTimeoutException ex)
            {
                hasErrors = true;
                // Setting isExecuteType makes every timeout, whatever the search type, produce a
                // "failed" log line at Alert level in the finally block.
                isExecuteType = true;
                logger.Error("SolrQueryLayer::Execute", "Search timed out.");
                logger.logException("SolrQueryLayer::Execute", ex);
                throw;
            }
            catch (Exception ex)
            {
                logger.logException("SolrQueryLayer::Execute", ex);
                throw;
            }
            finally
            {
                // Runs on both success and failure. For a Browse query that times out, the line
                // reads "Query failed" at Alert; for a Browse query that succeeds, it reads "Query
                // completed" at Debug.
                if (isExecuteType)
                {
                    if (hasErrors)
                    {
                        logLevel = (int)DM2SolrQueryConstants.LogLevel.Alert;
                    }

                    string result_msg = hasErrors ? "failed" : "completed";

                    // The builder is null on the Browse path, which builds its query inside
                    // ExecuteStream, so only the raw query string and paging are logged then.
                    if (queryBuilder == null)
                    {
                        logger.DebugLvl("SolrQueryLayer::Execute", logLevel, string.Format("Query {0}: [{1}], search type={2}, page size={3} and offset={4}", result_msg, queryString, type.ToString(), pagesize, offset));
                    }
                    else
                    {
                        logger.DebugLvl("SolrQueryLayer::Execute", logLevel, string.Format("Query {0}:[{1}?{2}], search type={3} page size={4} and offset={5}", result_msg, queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod, type.ToString(), pagesize, offset));
                    }
                }
            }
            // Search types not handled by the switch fall through with a null result.
            return result;
        }
        #endregion

        public IQueryLayer SourceQueryLayer { get; set; }
    }
}
