/*
 * Builds the Solr request parameters for a search and turns the Solr reply into a CVSearchResp.
 * SetSearchParameters drives the request side: it applies the common settings first, then sorting,
 * spell check, facets, grouping and boosting, reading the ExtendedSearchParameters and
 * extendedParameters dictionaries and several instance flags. Field and sort names pass through
 * GetSortingFieldName and GetSolrFieldForExport, which map client names to schema names and, when
 * doc values are used, swap in copy fields the export API accepts, caching each swap per server
 * URL. InitializeSolrEngine must run first, because the other methods read solrSearcher, its
 * schema and solrServerURL. CreateSearchResponse then copies paging, timing, records, facets,
 * stats and spell check results into the response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using org.apache.solr.SolrSharp;
using org.apache.solr.SolrSharp.Configuration;
using org.apache.solr.SolrSharp.Configuration.Schema;
using org.apache.solr.SolrSharp.Query;
using org.apache.solr.SolrSharp.Query.Highlights;
using SolrIRPlugin.SolrQuery;
using SolrIRPlugin.SolrResults;
using DM2WebLib;
using Pelvevel.InfoRetrieval;
using Pelvevel.InfoRetrieval.Constants;
using DM2ContentIndexingMsg;

namespace SolrIRPlugin
{
	public partial class SolrQueryLayer :IQueryLayer
	{
        #region Protected Methods
        /// <summary>
        /// Adds one sort clause per entry in SortFields, in dictionary order, after resolving each
        /// key to a schema field name. The value is cast to SortOrder.
        /// </summary>
        protected virtual void SetSortingParameters(DM2SolrQueryBuilder queryBuilder)
        {
            string functionName = "SolrQueryLayer::SetSortingParameters";
            if (SortFields != null && SortFields.Count > 0)
            {
                foreach (var sortField in SortFields)
                {
                    logger.DebugLvl(functionName, 4, string.Format("Input Sorting field name: [{0}], style:[{1}]", sortField.Key, ((SortOrder)sortField.Value).ToString()));
                    string sortFieldName = GetSortingFieldName(queryBuilder, sortField.Key);
                    // A key that resolves to "rank", compared case-insensitively, adds no sort
                    // clause; every other name is passed to AddSort with its order.
                    if (string.Compare(sortFieldName, "rank", true) != 0)
                    {
                        logger.DebugLvl(functionName, 4, string.Format("Sorting field name used in query: {0}", sortFieldName));
                        queryBuilder.AddSort(new Sort(sortFieldName, (SortOrder)sortField.Value));
                    }
                }
            }
        }

        /// <summary>
        /// Sets the query parser, field list, graph query, debug flag, timeout and routing.
        /// SetSearchParameters calls it before any sort or feature parameters.
        /// </summary>
        protected virtual void SetCommonSearchParameters(DM2SolrQueryBuilder queryBuilder)
        {
            // edismax is used when there is no graph query or the graph query has a MatchQuery.
            // The lucene parser is chosen only for a graph query with an empty or null MatchQuery.
            if(graphQueryParameter == null || !String.IsNullOrEmpty(graphQueryParameter.MatchQuery))
                queryBuilder.AddSearchParameter("defType", "edismax");
            else if (String.IsNullOrEmpty(graphQueryParameter?.MatchQuery))
                queryBuilder.AddSearchParameter("defType", "lucene");

            //This parameter should be set only if fields needs to be replaced
            if (isReplaceFields)
            {
                queryBuilder.AddSearchParameter("replaceFieldNamesEnabled", "true");
            }

            // The field list and any transformation rules are added only when Fields has entries;
            // see AddFields.
            AddFields(queryBuilder);

            if (graphQueryParameter != null)
            {
                queryBuilder.AddGraphQueryParameter(graphQueryParameter);
            }

            queryBuilder.IsDebugEnabled = enableDebugQuery;
            queryBuilder.TimeoutInMS = QueryTimeoutInMS;

            //if custom routing is passed by DMEGO/other clients, use it in the search request
            if (ExtendedSearchParameters.ContainsKey(ExtendedParams.routingKey.ToString()))
            {
                // Only the first routing key value is used. A key with a null or empty list adds
                // no route.
                if (ExtendedSearchParameters[ExtendedParams.routingKey.ToString()]?.Count > 0)
                {
                    SetRoutingKey(queryBuilder, ExtendedSearchParameters[ExtendedParams.routingKey.ToString()][0]);
                }
            }
        }
        /// <summary>
        /// Main entry for building search parameters. The order matters: common parameters come
        /// first, the removePrefix DATA_TYPE sort is added ahead of the caller's sort fields, and
        /// later steps such as spell check read flags that earlier checks may change.
        /// </summary>
        protected virtual void SetSearchParameters(DM2SolrQueryBuilder queryBuilder)
        {
            string functionName = "SolrQueryLayer::SetSearchParameters";

            SetCommonSearchParameters(queryBuilder);

            if (ExtendedSearchParameters.ContainsKey(ExtendedParams.removePrefix.ToString()))
            {
                // Convert.ToBoolean accepts only "true" or "false" in any case and throws
                // FormatException on other text. Only the first value is read.
                bool removePrefix = Convert.ToBoolean(ExtendedSearchParameters[ExtendedParams.removePrefix.ToString()][0]);
                if (removePrefix)
                {
                    var sortOrder = SortOrder.Descending;
                    // DATA_TYPE is resolved the same way as any user sort field, so it may become
                    // a "_sort" or export copy field.
                    queryBuilder.AddSort(new Sort(GetSortingFieldName(queryBuilder, "DATA_TYPE"), sortOrder));
                }
            }

            SetSortingParameters(queryBuilder);

            // errorrate is sent only for a positive SamplingRate; zero or a negative rate leaves
            // it out.
            if (SamplingRate > 0)
                queryBuilder.AddSearchParameter("errorrate", SamplingRate.ToString());

            if (EnableSimilaritySearch)
            {
                // Similarity search switches the request handler to mlt and adds a single
                // more-like-this parameter on the "spell" field.
                queryBuilder.AddSearchParameter("qt", "mlt");
                DM2MoreLikeThisParameterCollection mltParams = new DM2MoreLikeThisParameterCollection();


                DM2MoreLikeThisParameter mlt = new DM2MoreLikeThisParameter("spell");
                mltParams.Add(mlt);

                queryBuilder.AddMoreLikeThisParameterCollection(mltParams);
            }

            if (_locationParameter != null)
            {
                queryBuilder.SetLocationParameters(_locationParameter);
            }

            if (EnableHighlighting)
            {
                SetHighlightingParameters(queryBuilder);
            }

            // Conversation view and metadata search both turn off score sorting on the builder;
            // conversation view also sends its own flag.
            if (EnableConversationView)
            {
                queryBuilder.DisableSortByScore = true;
                queryBuilder.AddSearchParameter("enableConversationView", "true");
            }

            if(IsExtendedSearchParameterSet(ExtendedParams.metadataSearch, false))
            {
                queryBuilder.DisableSortByScore = true;
            }
            
            if (ExtendedSearchParameters.ContainsKey(ExtendedParams.NoSort.ToString()))
            {
                queryBuilder.AddSearchParameter("nosort", "true");
            }

            if (ExtendedSearchParameters.ContainsKey(ExtendedParams.IsEnumerable.ToString()))
            {
                // List.Contains compares exactly, so only the string "True", which is what
                // true.ToString() gives, turns this on; "true" in lower case does not.
                if (ExtendedSearchParameters[ExtendedParams.IsEnumerable.ToString()].Contains(true.ToString()))
                    queryBuilder.AddSearchParameter("addversion", "true");
            }

            if (ExtendedSearchParameters.ContainsKey(ExtendedParams.ProjectedSizeReportKey.ToString()))
            {
                int quotaSearchKey;
                // The quota parameters are added only when the first value parses as an integer. A
                // non-numeric value is skipped without a log entry.
                if (int.TryParse(ExtendedSearchParameters[ExtendedParams.ProjectedSizeReportKey.ToString()][0], out quotaSearchKey))
                {
                    logger.DebugLvl(functionName, 5, "Adding quota=true and quota key [{0}] as search parameter.", new object[] { quotaSearchKey.ToString() });
                    queryBuilder.AddSearchParameter("quota", "true");
                    queryBuilder.AddSearchParameter("quota.key", quotaSearchKey.ToString());
                }
            }
            

            // Stays empty unless a spell check key value is found, and is sent as spellcheck.q.
            string spellCheckQuery = string.Empty;
            //Enable spell check & suggestion
            if (EnableSpellCheck && extendedParameters != null)
            {
                if (extendedParameters.ContainsKey(ExtendedParams.spellCheckKey.ToString()))
                {
                    if (extendedParameters[ExtendedParams.spellCheckKey.ToString()].Count > 0)
                    {
                        char[] specialChars = new char[] { '\\', '+', '-', '&', '|', '!', '(', ')', '{', '}', '[', ']', '^', '\'', '~', '?', ':', '_', '.', '@' };
                        spellCheckQuery = extendedParameters[ExtendedParams.spellCheckKey.ToString()][0];

                        // An empty query, or one with any listed character at a position after the
                        // first, clears EnableSpellCheck on the instance. CreateSearchResponse
                        // reads the same flag, so spell check results are then not populated
                        // either.
                        if (String.IsNullOrEmpty(spellCheckQuery) || spellCheckQuery.IndexOfAny(specialChars) > 0)
                        {
                            EnableSpellCheck = false;
                        }
                    }
                }
            }

            if (EnableSpellCheck)
            {
                queryBuilder.AddSearchParameter("spellcheck", "true");
                queryBuilder.AddSearchParameter("spellcheck.extendedResults", "true");
                queryBuilder.AddSearchParameter("spellcheck.collate", "true");
                // Each spell check setting is sent as a fixed string. Count and maxCollations are
                // both 10, and accuracy is 0.75.
                queryBuilder.AddSearchParameter("spellcheck.count", "10"); //default: 5
                queryBuilder.AddSearchParameter("spellcheck.maxCollations", "10");//default: 3
                queryBuilder.AddSearchParameter("spellcheck.onlyMorePopular", "true");//true
                queryBuilder.AddSearchParameter("spellcheck.accuracy", ".75");
                queryBuilder.AddSearchParameter("spellcheck.q", spellCheckQuery);
            }

            //Enable Query facets
            if (ExtendedSearchParameters.ContainsKey(ExtendedParams.QueryFacet.ToString()))
            {
                // Matched against the exact string "True", as with IsEnumerable. The altKey filter
                // is sent only when extendedParameters holds a non-empty QueryFacetFilter list,
                // and only its first value is used.
                if (ExtendedSearchParameters[ExtendedParams.QueryFacet.ToString()].Contains(true.ToString()))
                {
                    queryBuilder.AddSearchParameter("queryfacet", "on");
                    if (extendedParameters != null)
                    {
                        if (extendedParameters.ContainsKey(ExtendedParams.QueryFacetFilter.ToString()))
                        {
                            if (extendedParameters[ExtendedParams.QueryFacetFilter.ToString()].Count > 0)
                            {
                                string qfFilter = extendedParameters[ExtendedParams.QueryFacetFilter.ToString()][0];
                                queryBuilder.AddSearchParameter("altKey", qfFilter);
                            }
                        }
                    }
                }
            }


            // Grouping and then boost parameters are added after everything above.
            SetGroupingParameters(queryBuilder);
            SetSearchBoostParameters(queryBuilder);
            if (IsExtendedSearchParameterSet(ExtendedParams.excludeFacetFilter, false))
            {
                // false.ToString().ToLower() gives "false", so this sends exclude=false.
                queryBuilder.AddSearchParameter("exclude", false.ToString().ToLower());
            }
        }
        /// <summary>
        /// Appends "!" to the key unless it already ends with one, and sends the value lower-cased
        /// as _route_. For example, "TenantA" becomes "tenanta!".
        /// </summary>
        protected void SetRoutingKey(DM2SolrQueryBuilder queryBuilder, string key)
        {
            if (key != null)
            {
                if (!key.EndsWith("!"))
                    key = key + "!";
            }

            //this value is case sensitive
            queryBuilder.AddSearchParameter("_route_", key.ToLower());
        }
        /// <summary>
        /// Builds one highlight parameter for every Solr field that each name in HighlightingFields
        /// maps to. When the config has no HighlightText, no parameters are built.
        /// </summary>
        protected virtual void SetHighlightingParameters(DM2SolrQueryBuilder queryBuilder)
        {
            HighlightParameterCollection highlightParams = new HighlightParameterCollection();
            try
            {
                var highlightText = solrSearcher.SolrConfig.HighlightText;
                if (highlightText != null)
                {
                    foreach (string field in HighlightingFields)
                    {
                        List<string> solrFields = GetSolrFieldName(field);
                        if (solrFields != null)
                        {
                            foreach (string fieldName in solrFields)
                            {
                                HighlightParameter hp = new DM2HighlightParameter(solrSearcher.SolrSchema.GetSolrField(fieldName), highlightText.Item1, highlightText.Item2);
                                highlightParams.Add(hp);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the loop, is logged at level 1 and is not rethrown. The
                // collection built so far, possibly empty, is still added to the builder.
                logger.DebugLvl("SetHighlightingParameters", 1, ex.Message);
            }
            queryBuilder.AddHighlightParameterCollection(highlightParams);
        }
        /// <summary>
        /// Adds boosting and header options to the builder.
        /// </summary>
        protected virtual void SetSearchBoostParameters(DM2SolrQueryBuilder queryBuilder)
        {
            // searching in both fields if mixed version search
            // boost (ranking) favours the results matching against conversation field over the newer content field
            if (dmConf.AllowCustomRanking)
            {
                // Sends qf as "conv^2 <keyword field>^1", so the keyword field resolves through
                // GetDefaultSolrFieldName. For example, with a keyword field named content this
                // gives "conv^2 content^1".
                queryBuilder.AddSearchParameter("qf", String.Format("{0}^2 {1}^1", "conv", GetDefaultSolrFieldName("KEYWORD")));
            }

            if (IsResponseHeaderDisabled)
            {
                // omitHeader=true asks Solr to leave the response header out of its reply.
                queryBuilder.AddSearchParameter("omitHeader", "true");
            }

        }

        //might be visible for the search server; but won't be requested by DME code
        protected internal virtual string GetSortingFieldName(string sortField)
        {
            // Maps the name only in cloud mode or with the v2 schema. There the name is turned
            // into its client name and back to the default Solr name; a name with no client name
            // is returned unchanged.
            if(IsCloudMode || Isv2schema())
            {
                string clientFieldName = GetClientFieldName(sortField);
                if(!string.IsNullOrEmpty(clientFieldName))
                {
                    sortField = GetDefaultSolrFieldName(clientFieldName, false);
                }
            }

            return sortField;
        }
        /// <summary>
        /// Resolves a client sort key to the field Solr sorts on, in four steps: the ParamValueMap
        /// lookup, client-to-Solr mapping, a "&lt;name&gt;_sort" schema field if one exists, and
        /// the export substitution when doc values are used.
        /// </summary>
        protected internal virtual string GetSortingFieldName(DM2SolrQueryBuilder queryBuilder, string field)
        {
            string userSortField = field;
            string sortField = userSortField;

            // The out argument overwrites sortField with whatever GetValueFor returns, replacing
            // the copy of the input made above.
            ParamValueMap.GetValueFor(field, out sortField);
            sortField = GetSortingFieldName(sortField);

            // Falls back to the default Solr name when the lookups gave nothing or left the name
            // unchanged. For example, "SIZE" with no mapping becomes
            // GetDefaultSolrFieldName("SIZE").
            if (string.IsNullOrEmpty(sortField) || field == sortField)
            {
                sortField = GetDefaultSolrFieldName(field, false);
            }

            if (string.Compare(sortField, "rank", true) != 0)
            {
                // A schema field named with the "_sort" suffix, such as "size_sort" for "size", is
                // preferred when it exists. "rank" never gets the suffix.
                string sortFieldName = sortField + "_sort";
                SolrField schemaField = solrSearcher.SolrSchema.GetSolrField(sortFieldName);

                if (schemaField != null)
                    sortField = sortFieldName;
            }

            if(UseDocValues)
            {
                sortField = GetSolrFieldForExport(sortField);
            }


            return sortField;
        }

        /// <summary>
        /// Returns a field the export API can read. A field with doc values and an allowed type
        /// comes back unchanged. Otherwise it returns the first copy-field destination that has doc
        /// values and an allowed type, or throws when none exists.
        /// </summary>
        internal protected string GetSolrFieldForExport(string solrFieldName)
        {
            // The substitution map is shared through DM2Cache under a key per Solr server URL, so
            // every query layer that uses the same server reuses its results.
            string fieldCacheKey = string.Format("SOLR_Export_Field_{0}", solrServerURL);
            Dictionary<string, string> fieldMap = (Dictionary<string, string>)DM2WebLib.DM2Cache.CacheImpl.Get(fieldCacheKey);
            string solrField = solrFieldName;

            if (fieldMap == null)
            {
                fieldMap = new Dictionary<string, string>();
                DM2WebLib.DM2Cache.CacheImpl.Add(fieldCacheKey, fieldMap);
            }

            // Locking the shared dictionary keeps concurrent callers on the same server from
            // reading and writing the map at the same time.
            lock (fieldMap)
            {
                // Only substituted names are stored. Fields that already suit export, or are not
                // in the schema, are looked up in the schema again on every call.
                if (!fieldMap.ContainsKey(solrFieldName))
                {
                    SolrField schemaField = solrSearcher.SolrSchema.GetSolrField(solrFieldName);

                    if (schemaField != null && (!schemaField.IsDocValueEnabled || !allowedExportTypes.Any(t=> schemaField.Type == t)))
                    {
                        logger.DebugLvl("SolrQueryLayer:GetSolrFieldForExport", 2, "Field {0} cannot be used in export as it is of type {1} and usedocValues={2}",
                                                        schemaField.Name, schemaField.Type, schemaField.IsDocValueEnabled);

                        List<SolrCopyField> copyFieldList = solrSearcher.SolrSchema.SolrCopyFields.ToList();

                        //Get associated source field if destination field is passed
                        if (schemaField.IsCopied)
                        {
                            // Get the index for the destination field
                            int index = copyFieldList.FindIndex(cf => cf.DestinationField != null &&
                            string.Equals(cf.DestinationField.Name, schemaField.Name));

                            // Update the field to the source field
                            if (index != -1)
                            {
                                schemaField = copyFieldList[index].SourceField;
                            }
                        }

                        // get the copy fields where the source is current field
                        List<SolrCopyField> copyFieldsList = copyFieldList.FindAll(cf => cf.SourceField != null
                                                                        && string.Equals(cf.SourceField.Name, schemaField.Name));

                        // Each of the three checks narrows the candidate list further and throws
                        // when nothing is left. Callers such as AddFieldNames and
                        // GetSortingFieldName let the exception pass up.
                        if (copyFieldsList == null || copyFieldsList.Count == 0)
                        {
                            throw new Exception(string.Format("Field:{0} cannot be used in export. Failed to find any copy fields "
                                                                , schemaField.Name));
                        }

                        // get the copy fields with docValue enabled
                        List<SolrCopyField> copyFieldsWithDocValues = copyFieldsList.FindAll(f =>
                                        f.DestinationField != null && f.DestinationField.IsDocValueEnabled);

                        if (copyFieldsWithDocValues == null || copyFieldsWithDocValues.Count == 0)
                        {
                            throw new Exception(string.Format("Field:{0} cannot be used in export. Failed to find any copy fields with docValue enabled "
                                                                , schemaField.Name));
                        }

                        //Get the copy field whose type is allowed in export API
                        List<SolrCopyField> copyFields = copyFieldsWithDocValues.FindAll(f => allowedExportTypes.Any(t => t == f.DestinationField.Type));

                        if (copyFields == null || copyFields.Count == 0)
                        {
                            throw new Exception(string.Format("Field:{0} cannot be used in export. Failed to find any copy fields with docValue enabled and supported export types"
                                                           , schemaField.Name));
                        }

                        // When several copies qualify, the first in schema order is used.
                        solrField = copyFields[0].DestinationField.Name;

                        logger.DebugLvl("SolrQueryLayer:GetSolrFieldForExport", 2, "Using field {0} instead of {1} to use in export API",
                            solrField, solrFieldName);

                        fieldMap[solrFieldName] = solrField;
                    }
                }
                else
                {
                    solrField = fieldMap[solrFieldName];
                }
            }
            return solrField;
        }
        /// <summary>
        /// Adds each requested field to the field list under its Solr name, replaced by its export
        /// copy when doc values are on.
        /// </summary>
        protected virtual void AddFieldNames(DM2SolrQueryBuilder queryBuilder)
        {
            if (Fields != null && Fields.Count > 0)
            {
                foreach (string field in Fields)
                {
                    string nameInSolrSchema = GetDefaultSolrFieldName(field, false);

                    if (UseDocValues)
                    {
                        nameInSolrSchema = GetSolrFieldForExport(nameInSolrSchema);
                    }

                    queryBuilder.AddFieldNames(nameInSolrSchema);

                    // With client field mapping on, each Solr field is aliased back to the client
                    // name the caller asked for. The unique key is also aliased to itself, so it
                    // appears under both names.
                    if (enableClientFieldMapping)
                    {
                        if(nameInSolrSchema == solrSearcher.SolrSchema.UniqueKey)
                        {
                            queryBuilder.AddAliasNames(nameInSolrSchema, nameInSolrSchema);
                        }
                        queryBuilder.AddAliasNames(nameInSolrSchema, field);
                    }
                }
            }
        }
        /// <summary>
        /// AddFieldNames and AddTransformation run only when Fields has entries, so a query with no
        /// field list gets no transformation rules.
        /// </summary>
        protected virtual void AddFields(DM2SolrQueryBuilder queryBuilder)
        {
            if (Fields != null && Fields.Count > 0)
            {
                AddFieldNames(queryBuilder);
                AddTransformation(queryBuilder);
            }
        }
        /// <summary>
        /// Adds transformation rules for the builder, unless DisableTransformationRule is set.
        /// Rules are added in a fixed order: the indexed-message flag, the UNC prefix replacement,
        /// folder size, header concatenation and body compression.
        /// </summary>
        protected virtual void AddTransformation(DM2SolrQueryBuilder queryBuilder)
        {
            if (!DisableTransformationRule)
            {
                List<string> extendedParameterValues = null;
                string backupSourceFields = string.Join(",", "FOLDER", "FILE_FOLDER",
                    "FOLDER_PATH", "FILE_FOLDER_PATH", "CI_URL");
                // The first isIndexedMessage value is passed as the source of an IntegerToYesNo
                // rule with "Yes" and "No" as its outputs.
                if (extendedParameters.TryGetValue(ExtendedParams.isIndexedMessage.ToString(), out extendedParameterValues) && extendedParameterValues != null && extendedParameterValues.Count > 0)
                {
                    string usePartializedFolder = GetTransformationSubQuery(extendedParameterValues[0], TransFormationType.IntegerToYesNo, "Yes", "No");
                    queryBuilder.AddTransformationRule(usePartializedFolder);
                }

                if (!isReplaceFields)
                {
                    // Skipped when field names are being replaced. Otherwise the "UNC-NT_" prefix
                    // in the five folder and URL fields is replaced by a run of backslashes.
                    string removeUncFile = GetTransformationSubQuery(
                         backupSourceFields,
                         TransFormationType.Replace,
                         "UNC-NT_",
                         "\\\\\\\\\\\\\\\\");

                    queryBuilder.AddTransformationRule(removeUncFile);
                }

                if(computeFolderSize)
                {
                    string computeSizeQuery = GetTransformationSubQuery("SIZEINKB", TransFormationType.ComputeFolderSize, 
                        string.Empty, string.Empty);

                    queryBuilder.AddTransformationRule(computeSizeQuery);
                }

                if (IsExtendedSearchParameterSet(ExtendedParams.transformHeaders, false))
                {
                    // For mail items only (DATA_TYPE equal to DT_MAIL), FOLDER and EMAIL_SUBJECT
                    // are concatenated into FOLDER.
                    string condition = BuildQuery("DATA_TYPE", ((int)DataType.DT_MAIL).ToString(), QueryOperator.OR, false, false);
                    string concatSub = GetConcatTransformationSubQuery(new List<string> { "FOLDER", "EMAIL_SUBJECT" }, "FOLDER", condition);

                    queryBuilder.AddTransformationRule(concatSub);
                }

                if (IsExtendedSearchParameterSet(ExtendedParams.transformBody, false))
                {
                    string compressSub = GetCompressTransformationSubQuery("BODY");

                    queryBuilder.AddTransformationRule(compressSub);
                }
            }
        }

        /// <summary>
        /// Builds a concat rule string from the Solr names of the source fields. For example, with
        /// sources a and b, destination a and condition "DATA_TYPE:2", the result is [concat
        /// src="a,b" dest="a" condition="DATA_TYPE:2" ].
        /// </summary>
        private string GetConcatTransformationSubQuery(List<string> sourceFields, string destField, string condition)
        {
            List<string> mappedSourceFields= sourceFields.Select(fl => GetDefaultSolrFieldName(fl, false))?.ToList();
            string destinationField = GetDefaultSolrFieldName(destField, false);
            string concat = "concat";
            StringBuilder concatString = new StringBuilder();

            concatString.Append('[');
            concatString.Append(concat);
            concatString.AppendFormat(" src=\"{0}\" ", string.Join(",", mappedSourceFields));
            concatString.AppendFormat(" dest=\"{0}\" ", destinationField);
            // Trim removes all leading and trailing parentheses from the condition that BuildQuery
            // returns.
            concatString.AppendFormat(" condition=\"{0}\" ", condition.Trim('(', ')'));
            concatString.Append(" ]");

            return concatString.ToString();
        }
        /// <summary>
        /// Gives "[compress src=&lt;field&gt;]". For example, with body as the Solr name of BODY
        /// the result is "[compress src=body]".
        /// </summary>
        private string GetCompressTransformationSubQuery(string sourceField)
        {
            string compress = "compress";

            return string.Format("[{0} src={1}]", compress, GetDefaultSolrFieldName(sourceField, false));
        }
        #endregion

        #region Protected Properties
        /// <summary>
        /// Each flag changes how requests are built: DisableTransformationRule skips every rule in
        /// AddTransformation, and UseDocValues turns on the export field substitution in sorting
        /// and field lists.
        /// </summary>
        protected bool DisableTransformationRule { get; set; }
        protected bool MultiNodeSupport { get; set; }
        protected bool UseDocValues { get; set; }

        protected bool DisableSortByScore { get; set; }
        #endregion

        #region Protected Methods
        /// <summary>
        /// In cloud mode, the first host's collections are passed as the collection parameter.
        /// Otherwise, with two or more hosts, each host becomes a shard entry. A single non-cloud
        /// host adds neither.
        /// </summary>
        protected void SetMultiNodeParameters(DM2SolrQueryBuilder queryBuilder)
        {
            if (IsCloudMode)
            {
                //Add collection parameter
                if (hosts != null && hosts.Count > 0 && hosts[0].Collections!=null)
                {
                    logger.DebugLvl("SolrQueryLayer::SetMultiNodeParameters", 5, "Request for multi collection query");
                    queryBuilder.AddCollectionParameter(hosts[0].Collections);
                    logger.DebugLvl("SolrQueryLayer::SetMultiNodeParameters", 5, "Formed the multi-collection query successfully");
                }
            }
            else if (hosts != null && hosts.Count > 1)
            {
                logger.DebugLvl("SolrQueryLayer::SetMultiNodeParameters", 5, "Request for multi node query");

                foreach (HostInfo hinfo in hosts)
                {
                    if(hinfo!=null)
                    {
                        // A host with a Context is written as "host:port/context". Without one,
                        // its URL is used with the scheme removed.
                        if (!string.IsNullOrEmpty(hinfo.Context))
                        {
                            string host = string.Format("{0}:{1}/{2}", hinfo.Host, hinfo.Port, hinfo.Context);
                            queryBuilder.AddMultiNodeParameter(host);
                        }
                        else if (string.IsNullOrEmpty(hinfo.URL))
                        {
                            logger.Error("SolrQueryLayer::SetMultiNodeParameters", "Unexpected host engine encountered from db");
                        }
                        else
                        {
                            int skip = 0;
                            if (hinfo.URL.StartsWith("http://"))
                            {
                                skip = "http://".Length;
                            }
                            else if (hinfo.URL.StartsWith("https://"))
                            {
                                skip = "https://".Length;
                            }

                            if (skip > 0)
                            {
                                queryBuilder.AddMultiNodeParameter(hinfo.URL.Substring(skip));
                            }
                            else
                            {
                                logger.Error("SolrQueryLayer::SetMultiNodeParameters", "server URL is wrong:[{0}]", hinfo.URL);
                            }
                           
                        }
                    }
                }
                // The partial results setting applies to every shard, whichever form its host has.
                queryBuilder.IsPartialResultAllowed = IsPartialResultsAllowd;
                logger.DebugLvl("SolrQueryLayer::SetMultiNodeParameters", 5, "Formed the multi-node query successfully");
            }
        }
        /// <summary>
        /// Turns the dataTypeKey values into an OR query on DATA_TYPE and sends it as cvfq. For
        /// example, values 1 and 2 give a query that matches either type.
        /// </summary>
        protected void SetExtendedParameters(DM2SolrQueryBuilder queryBuilder)
        {

            if (extendedParameters.ContainsKey(ExtendedParams.dataTypeKey.ToString()))
            {
                if (extendedParameters[ExtendedParams.dataTypeKey.ToString()] != null)
                {
                    if (extendedParameters[ExtendedParams.dataTypeKey.ToString()].Count > 0)
                    {
                        string cvfq = BuildQuery("DATA_TYPE", extendedParameters[ExtendedParams.dataTypeKey.ToString()],
                            QueryOperator.OR, false, false);
                        queryBuilder.AddSearchParameter("cvfq", cvfq);
                    }
                }
            }
        }
        /// <summary>
        /// Splits a day count into Solr date-math steps, counting a year as 365 days and a month as
        /// 30. For example, 400 days gives 1 year, with 35 left over as 1 month and 5 days, so
        /// "+1YEARS+1MONTHS+5DAYS". Zero or a negative count gives an empty string.
        /// </summary>
        protected string CreateDateGapString(int gapInDays)
        {
            string lowgap = string.Empty;
            int totalgap = gapInDays;
            int numyears = totalgap / 365;
            int remdays = totalgap % 365;
            int nummonths = remdays / 30;
            int numdays = remdays % 30;
            if (numyears > 0)
            {
                lowgap += string.Format("+{0}YEARS", numyears);
            }
            if (nummonths > 0)
            {
                lowgap += string.Format("+{0}MONTHS", nummonths);
            }
            if (numdays > 0)
            {
                lowgap += string.Format("+{0}DAYS", numdays);
            }

            return lowgap;
        }
        /// <summary>
        /// Refreshes the KEYWORD and UNIQUE_KEY entries of indexProfileMap from the loaded schema,
        /// under indexProfileMapLock. It falls back to "content" and "contentid" when the searcher,
        /// schema or value is missing.
        /// </summary>
        protected void UpdateDynamicFieldsInIndexProfile()
        {
            lock (indexProfileMapLock)
            {

                // Update the default search field in the mapping attribute
                if (solrSearcher != null && solrSearcher.SolrSchema != null && !string.IsNullOrEmpty(solrSearcher.SolrSchema.DefaultSearchField))
                {
                    indexProfileMap["KEYWORD"] = solrSearcher.SolrSchema.DefaultSearchField;
                }
                else
                {
                    indexProfileMap["KEYWORD"] = "content";
                }

                // The list is created with "UNIQUE_KEY" only when it is null. The unique key names
                // below are appended on each call.
                if (PrimaryKeys == null)
                {
                    PrimaryKeys = new List<string>();
                    PrimaryKeys.Add("UNIQUE_KEY");
                }

                // Update the unique key in the mapping attribute
                if (solrSearcher != null && solrSearcher.SolrSchema != null && !string.IsNullOrEmpty(solrSearcher.SolrSchema.UniqueKey))
                {
                    indexProfileMap["UNIQUE_KEY"] = solrSearcher.SolrSchema.UniqueKey;
                    PrimaryKeys.Add(solrSearcher.SolrSchema.UniqueKey);
                    // Both the schema name and its client name are added, so either form counts as
                    // a primary key.
                    PrimaryKeys.Add(GetClientFieldName(solrSearcher.SolrSchema.UniqueKey));
                }
                else
                {
                    indexProfileMap["UNIQUE_KEY"] = "contentid";
                    PrimaryKeys.Add("contentid");
                    PrimaryKeys.Add("CONTENTID");
                }
            }
        }

        #endregion

        #region IQueryLayer Interface Implementation
        /// <summary>
        /// Copies paging, timing and result records into a new response, then facets, stats, spell
        /// check results and offline shard hosts. Any exception is logged and rethrown.
        /// </summary>
        public virtual DM2ContentIndexingMsg.CVSearchResp CreateSearchResponse(DM2SolrQueryBuilder queryBuilder, DM2SolrSearchResults solrResults)
        {
            DM2ContentIndexingMsg.CVSearchResp searchResp = new DM2ContentIndexingMsg.CVSearchResp();
            try
            {

                searchResp.engineid = engineID;
                searchResp.rawQuery = queryBuilder.QueryUrl;


                searchResp.proccessingInfo = new DM2ContentIndexingMsg.GProcessingInfo();
                searchResp.proccessingInfo.searchRequestId = engineID;
                searchResp.proccessingInfo.pageSize = queryBuilder.Rows;
                searchResp.proccessingInfo.fromResultOffset = queryBuilder.Offset;

                searchResp.proccessingInfo.queryString = queryBuilder.QueryUrl;
                searchResp.proccessingInfo.totalHits = solrResults.TotalResults;
                searchResp.proccessingInfo.totalSize = solrResults.TotalSize;
                // Solr reports the query time in milliseconds. For example, 250 ms is written as
                // "0.25".
                searchResp.proccessingInfo.timeTakenSeconds = (solrResults.QueryTime / 1000.0f).ToString();
                searchResp.proccessingInfo.updatedRows = solrResults.UpdatedRows;
                searchResp.proccessingInfo.nextCursorMark = solrResults.NextCursorMark;

                logger.DebugLvl("SolrQueryLayer::CreateSearchResponse", QueryLogLevel, "Total search results [{0}] retrieved in [{1}] ms", solrResults.TotalResults, solrResults.QueryTime);

                if (solrResults.TotalResults != 0 || solrResults.SearchRecords != null)
                {
                    searchResp.searchResult = new DM2ContentIndexingMsg.GResultItems();
                    searchResp.searchResult.resultItem = new List<DM2ContentIndexingMsg.GResultItem>();

                    for (int itr = 0; itr < solrResults.SearchRecords.Length; itr++)
                    {
                        XmlNode xmlSearchResult = (XmlNode)solrResults.SearchRecords[itr];
                        if (xmlSearchResult != null)
                        {
                            DM2ContentIndexingMsg.GResultItem searchResultItem = new DM2ContentIndexingMsg.GResultItem();

                            int clientId = 0;
                            //careful with DMEGO, there are multiple instances of SOLR engines registered and there is no routing logic
                            //to route query A to engine instance 1 and query B to engine instance 2. All queries will be executed by a
                            //single engine instance except for failover instances

                            if (Int32.TryParse(searchResp.engineid, out clientId))
                                searchResultItem.cloudId = clientId;
                            
                            PopulateResultItem(xmlSearchResult, searchResultItem);
                            searchResp.searchResult.resultItem.Add(searchResultItem);
                        }
                    }
                }

                if (EnableFacetQuery)
                {
                    if (solrResults.SolrFacetResults != null || solrResults.JSONFacetResult != null)
                    {
                        // JSON facets are used only when both the engine supports them and they
                        // are enabled. Otherwise the classic facet results are read. Stats below
                        // follow the same choice.
                        if (IsJSONFacetSupported() && EnableJSONFacets)
                        {
                            PopulateJSONFacetResults(searchResp, solrResults);
                        }
                        else
                        {
                            PopulateFacetResults(searchResp, solrResults);
                        }
                    }
                }

                if (solrResults.SolrStatsResults != null || solrResults.JSONFacetResult != null)
                {
                    if (IsJSONFacetSupported() && EnableJSONFacets)
                    {
                        PopulateJSONStatsResults(searchResp, solrResults);
                    }
                    else
                    {
                        PopulateStatsResults(searchResp, solrResults);
                    }
                }

                // EnableSpellCheck may have been cleared in SetSearchParameters, which skips this
                // step.
                if (EnableSpellCheck && solrResults.SolrSpellcheckResults != null)
                {
                    PopulateSpellcheckResults(searchResp, solrResults.SolrSpellcheckResults);
                }

                if (IsPartialResultsAllowd && solrResults.OfflineShardsList!=null && solrResults.OfflineShardsList.Count>0)
                {
                    foreach (string shardUrl in solrResults.OfflineShardsList)
                    {
                        // The host of each offline shard URL is upper-cased and added to
                        // pingFailedSolrHosts once, so repeated failures add no duplicates.
                        string host = new Uri(shardUrl).Host.ToUpper();
                        if (!pingFailedSolrHosts.Contains(host))
                        {
                            pingFailedSolrHosts.Add(host);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Error("SolrQueryLayer::CreateSearchResponse", "Exception while processing the search results:[{0}]", exception.Message);
                throw;
            }

            return searchResp;
        }

        /// <summary>
        /// Reads as isMixedSchema || (Isv2schema() &amp;&amp; enableReplaceFields set). A mixed
        /// schema alone is enough to turn replacement on.
        /// </summary>
        protected bool isReplaceFields
        {
            get
            {
                return isMixedSchema || Isv2schema() && IsExtendedSearchParameterSet(ExtendedParams.enableReplaceFields, false);
            }
        }

        /// <summary>
        /// Sets solrServerURL, cloud mode and solrSearcher for a host, and records its ID and name.
        /// It returns true, or throws when the host has neither a Context nor a URL.
        /// </summary>
        protected bool InitializeSolrEngine(Pelvevel.InfoRetrieval.HostInfo host)
        {
            bool engineRegistered = false;
            string solr_home = string.Empty;
            if (!string.IsNullOrEmpty(host.BaseContext))
            {
                solr_home = string.Format("Http://{0}:{1}/{2}", host.Host, host.Port, host.BaseContext); ;
            }
            if (!string.IsNullOrEmpty(host.Context))
            {
                // A Context overwrites any URL already set on the host with one built from host,
                // port and context.
                host.URL = string.Format("Http://{0}:{1}/{2}", host.Host, host.Port, host.Context);
            }
            else if (string.IsNullOrEmpty(host.URL))
            {
                string errorMessage = "Invalid host entry";
                logger.Error("SolrQueryLayer::InitializeSolrEngine", errorMessage);
                throw new Exception(errorMessage);
            }

            solrServerURL = host.URL;
            isSolrCloudMode = host.IsCloud;

            //Check whether the SolrSearcher object for the URL is cached or not
            string cacheKey = string.Empty;
            string entityKey = string.Empty;
            // The searcher cache is used only when a collegeCode value is present. The key is per
            // server URL, and the first collegeCode is the entity key.
            if (extendedParameters != null && extendedParameters.Count > 0)
            {
                if (extendedParameters.ContainsKey(ExtendedParams.collegeCode.ToString()))
                {
                    List<string> entityKeys = extendedParameters[ExtendedParams.collegeCode.ToString()];
                    if (entityKeys != null && entityKeys.Count > 0)
                    {
                        cacheKey = string.Format("SOLR_Searcher_{0}", solrServerURL);
                        entityKey = entityKeys[0];

                        solrSearcher = (SolrSearcher)DM2WebLib.DM2Cache.CacheImpl.Get(cacheKey, entityKey);

                        if (solrSearcher != null) engineRegistered = true;
                    }
                }
            }

            if (!engineRegistered)
            {
                // A new searcher is built on a cache miss or when no collegeCode was given. It is
                // stored in the cache only when an entity key exists.
                solrSearcher = new SolrSearcher(host.URL, Mode.Read, IsCloudMode, GetSchemaUsingLuke,Isv2schema());
                solrSearcher.SOLR_HOME = solr_home;
                engineRegistered = true;

                logger.DebugLvl("SolrQueryLayer::InitializeSolrEngine", 2, "Got the SolrSearcher object for URL: [{0}]", host.URL);

                //Store the SolrSearcher object in the cache
                if (!string.IsNullOrEmpty(entityKey))
                {
                    DM2WebLib.DM2Cache.CacheImpl.AddToCustomEntity(cacheKey, solrSearcher, entityKey);
                }
            }

            if (engineRegistered)
            {
                if (!string.IsNullOrEmpty(host.ID))
                {
                    engineID = host.ID;
                }

                if (!string.IsNullOrEmpty(host.Name))
                {
                    engineName = host.Name;
                }
            }

            return engineRegistered;
        }

        #endregion
    }
}
