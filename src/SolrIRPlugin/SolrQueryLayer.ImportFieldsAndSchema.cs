/*
 * Builds and submits remote-import requests, escapes and quotes query values for Lucene syntax,
 * resets per-query state, deletes cores and reads or edits the schema and config of a cloud
 * collection. ImportIndex feeds a DM2SolrImportQueryBuilder with this layer's query filters, with
 * update properties and with the import parameters, all renamed from client to server field names
 * through GetDefaultSolrFieldName, then turns the import result into a CVImportIndexResp.
 * EditSchema and EditConfig gather JSON operations from the searcher's schema or config object,
 * post them as one JSON body and report failures in a SchemaOperationResponse instead of throwing.
 * The graph-query methods store a DM2GraphQueryParameter in the shared graphQueryParameter field,
 * and many properties hold search settings, several of them read from the shared
 * extendedParameters dictionary.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using CVInfoRetrievalService.DataContract;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using DM2WebLib;
using Pelvevel.InfoRetrieval.Constants;
using org.apache.solr.SolrSharp.Configuration;
using org.apache.solr.SolrSharp.Query;
using org.apache.solr.SolrSharp.Configuration.Schema;
using XmlManagedMsg;
using SolrIRPlugin.SolrQuery;
using SolrIRPlugin.SolrResults;
using DM2WebLib.Utils;
using ErrorMessageFramework.ErrorCode;

namespace SolrIRPlugin
{
    public partial class SolrQueryLayer : IQueryLayer
    {
        /// <summary>
        /// Never returns null: a missing import result becomes a Failed response. The query filters
        /// must be complete before the builder is created, because the builder receives the
        /// queryFilters list when it is constructed.
        /// </summary>
        public virtual CVImportIndexResp ImportIndex(string mainQuery, IEnumerable<KeyValuePair<string, string>> updateProperties, IEnumerable<KeyValuePair<ImportIndexParams, object>> importParams)
        {
            // Filters of a Solr source layer are appended to whatever this layer already holds, so
            // the import runs with both sets of filters.
            if (SourceQueryLayer is SolrQueryLayer srcSolrLayer)
            {
                srcSolrLayer.queryFilters.ForEach(f => this.queryFilters.Add(f));
            }

            // The value 19 is passed to the builder unchanged.
            DM2SolrQueryBuilder queryBuilder = new DM2SolrImportQueryBuilder(solrSearcher, mainQuery, queryFilters, 19);
            // Update properties go in before the import parameters; both only add entries to the
            // same builder.
            SetImportUpdateProperties((DM2SolrImportQueryBuilder)queryBuilder, updateProperties);
            // Item1 is the operation type, Unknown if none was given, and Item2 is the maximum run
            // time in seconds, 0 if none was given.
            Tuple<ImportIndexOpType, UInt64> paramsResult = HandleImportIndexParameters((DM2SolrImportQueryBuilder)queryBuilder, importParams);

            int dbgTrace = 1;
            // A Check operation logs its request at level 10 rather than 1.
            if (paramsResult.Item1 == ImportIndexOpType.Check)
            {
                dbgTrace = 10;
            }
            logger.DebugLvl("SolrQueryLayer:ImportIndex", dbgTrace, paramsResult.Item2, $"Submitting ImportIndex {paramsResult.Item1} query:[{((DM2SolrImportQueryBuilder)queryBuilder).SOLR_SEARCH}?{((DM2SolrImportQueryBuilder)queryBuilder).QueryForGETMethod}] " + $"with body:[{((DM2SolrImportQueryBuilder)queryBuilder).Body}]");

            // The import result is created from the fully built builder, and its ImportIndexResp
            // is read straight after.
            DM2SolrImportResults importResults = new DM2SolrImportResults((DM2SolrImportQueryBuilder)queryBuilder);
            
              
            
            CVImportIndexResp response = null;
            // With no reply at all the job is reported as Failed with error code 1003 and a fixed
            // message.
            if (importResults.ImportIndexResp == null)
            {
                response = new CVImportIndexResp
                {
                    importJobStatus = SEJobState.Failed,
                    error = new Error
                    {
                        errLogMessage = "NULL response received from ImportIndex query ",
                        errorCode = 1003
                    }
                };
                    
            }
            else
            {
                // Missing counts become 0 and a missing state becomes Failed. An error whose code
                // is 0 is dropped, and a null error stays null.
                response = new CVImportIndexResp
                {
                    importJobToken = importResults.ImportIndexResp?.importToken,
                    totalItemsToImport = importResults.ImportIndexResp?.totalDocs ?? 0,
                    itemsImportedSoFar = importResults.ImportIndexResp?.succeededDocs ?? 0,
                    importJobStatus = importResults.ImportIndexResp?.importJobState ?? SEJobState.Failed,
                    error = (importResults.ImportIndexResp?.error?.errorCode != 0) ? importResults.ImportIndexResp.error : null,
                    itemsFailedToImport = importResults.ImportIndexResp?.failedDocs ?? 0
                };
              
            }

            // The reply log level is chosen here: the six listed states always log at 1, and any
            // other state logs at 5 when there is no error or its code is 0, else at 1.
            switch (response.importJobStatus)
            {
                    case SEJobState.Failed:
                    case SEJobState.Timeout:
                    case SEJobState.Unknown:
                    case SEJobState.Error:
                    case SEJobState.Indexed:
                    case SEJobState.Pending:
                    dbgTrace=1;
                    break;
                default:
                    dbgTrace= (response.error?.errorCode??0)==0?5:1;
                    break;
            }
            
            string responseLog = string.Empty;
            // The response is serialized only when it will show at level 1 or the logger is
            // verbose; otherwise an empty string is logged in its place.
            if (dbgTrace == 1 || logger.IsVerbose)
            {
                responseLog = XMLEncoder.encodeForLogging(response);
            }
            logger.DebugLvl("SolrQueryLayer:ImportIndex", dbgTrace, "ImportIndex {0} response {1} ", 
                paramsResult.Item1, responseLog);
            return response;
        }

        /// <summary>
        /// Property mapping to client side property is supported. for example mapping contentid to id etc.
        /// This method converts a merge property format that contains client side property names to contain server side property names
        /// e.g: "{contentid}~{IndexedDocType}" may get converted to "{id}~{IndexedDocType_t}"
        /// </summary>
        protected string ConvertMergeFormattedString(string value)
        {
            // Finds each {name} in turn. For "{contentid}~{IndexedDocType}" (length 28) the first
            // pass reads contentid from 0 to 10, the second reads IndexedDocType from 12 to 27,
            // and the loop stops because pos 27 is not below 27.
            int pos = 0;
            try
            {
                // A dictionary, so a name that appears more than once is mapped only once.
                Dictionary<string, string> fieldMap = new Dictionary<string, string>();
                do
                {
                    int start = value.IndexOf('{', pos);
                    if (start < 0)
                    {
                        break;
                    }
                    int end = value.IndexOf('}', start);
                    string fieldName = value.Substring(start + 1, end - start - 1);
                    // Names are mapped with searchMode false.
                    fieldMap[fieldName] = GetDefaultSolrFieldName(fieldName, false);
                    pos = end;
                }
                while (pos < value.Length - 1);

                foreach (var mappedField in fieldMap)
                {
                    // Each collected name is replaced wherever it occurs in the string. The braces
                    // and any text between placeholders are kept.
                    value = value.Replace(mappedField.Key, mappedField.Value);
                }
            }
            catch (Exception ex)
            {
                // On any exception the string is returned as it stood at that point. A null input
                // is logged and returned as null.
                logger.logException("SolrQueryLayer:ConvertMergeFormattedString", ex);
            }
            return value;
        }

        /// <summary>
        /// Converts pelvevel import index params to solr remote import parameters via the import query builder
        /// </summary>
        internal protected Tuple<ImportIndexOpType, UInt64> HandleImportIndexParameters(DM2SolrImportQueryBuilder queryBuilder, IEnumerable<KeyValuePair<ImportIndexParams, object>> importParams)
        {
            // These defaults are returned when importParams is null or lacks the matching entries.
            ImportIndexOpType result = ImportIndexOpType.Unknown;
            UInt64 maxTimeToRunInSec = 0;
            // Every import request uses edismax parsing on the remote side, whatever parameters
            // follow.
            queryBuilder.AddSearchParameter("remotesolr.defType", "edismax");
            // The sampling rate is read from the source layer, not from this one, and is sent only
            // when above 0.
            if (SourceQueryLayer?.SamplingRate > 0)
            {
                queryBuilder.AddDynamicImportParameter("remotesolr.errorrate", SourceQueryLayer.SamplingRate.ToString());
            }

            if (importParams != null)
            {
                // Entries are applied in order, so a later OperationType or MaxTimeToRunInSec
                // overrides an earlier one.
                foreach (var option in importParams)
                {
                    switch (option.Key)
                    {
                        // The raw value is sent to Solr, and the upper-cased text is parsed into
                        // the returned operation type. A value that does not parse throws out of
                        // this method.
                        case ImportIndexParams.OperationType:
                            queryBuilder.AddImportParameter(option.Key, Convert.ToString(option.Value));
                            result = (ImportIndexOpType)Enum.Parse(typeof(ImportIndexOpType), option.Value.ToString().ToUpper());

                            break;
                        // Kept only for the return value; it is not added to the request.
                        case ImportIndexParams.MaxTimeToRunInSec:
                            maxTimeToRunInSec = Convert.ToUInt64(option.Value);
                            break;
                        // The value is used only when it is a List<string>; any other type is
                        // ignored without notice.
                        case ImportIndexParams.SkipMergeFieldList:
                            (option.Value as List<string>)?.ForEach(val => queryBuilder.AddSkipMergeField(GetDefaultSolrFieldName(val, false)));
                            break;
                        // Exclude fields are mapped with the source layer's field map, so that
                        // layer is required; without it the whole call fails with
                        // QUERY_CONSTRUCT_FAILED.
                        case ImportIndexParams.SkipExcludeFieldList:
                            if (SourceQueryLayer == null)
                            {
                                throw new CustomException(ErrorCodeConstants.SEARCH_ERROR_CODES.QUERY_CONSTRUCT_FAILED, "SourceQueryLayer is empty.Cannot form excludedFields list without source querylayer information");
                            }
                            (option.Value as List<string>)?.ForEach(val => queryBuilder.AddExlcudeField(SourceQueryLayer.GetDefaultSolrFieldName(val)));
                            break;
                        // The value must be a Dictionary<string, string>. Keys are mapped in
                        // search mode, and values are merge templates whose {name} placeholders
                        // are renamed by ConvertMergeFormattedString.
                        case ImportIndexParams.CustomMergeFieldList:
                            foreach (var mergeField in (option.Value as Dictionary<string, string>))
                            {
                                String value = ConvertMergeFormattedString(mergeField.Value);
                                queryBuilder.AddCustomMergeField(GetDefaultSolrFieldName(mergeField.Key), value);
                            }
                            break;
                        // The id field name is mapped with searchMode false before it is sent.
                        case ImportIndexParams.IdField:
                            queryBuilder.AddImportParameter(option.Key, GetDefaultSolrFieldName(Convert.ToString(option.Value), false));
                            break;
                        // Any other parameter is sent under its own key with its value converted
                        // to a string.
                        default:
                            queryBuilder.AddImportParameter(option.Key, Convert.ToString(option.Value));
                            break;
                    }


                }
            }
            return Tuple.Create(result, maxTimeToRunInSec);
        }

        /// <summary>
        /// A null sequence adds nothing. Keys are mapped with searchMode false, and values are sent
        /// unchanged.
        /// </summary>
        protected void SetImportUpdateProperties(DM2SolrImportQueryBuilder queryBuilder, IEnumerable<KeyValuePair<string, string>> literalProperties)
        {
            if (literalProperties != null)
            {
                foreach (var prop in literalProperties)
                {
                    queryBuilder.AddUpdateProperty(GetDefaultSolrFieldName(prop.Key, false), prop.Value);
                }
            }
        }

        /// <summary>
        /// Returns null in this class; the method is virtual, so a derived layer can supply the
        /// response.
        /// </summary>
        public virtual DM2ContentIndexingMsg.CVDownloadCenterResp CreateDCSearchResponse(DM2SolrQueryBuilder queryBuilder, DM2SolrSearchResults solrResults)
        {
            return null;
        }

        /// <summary>
        /// A static lookup in indexProfileMap; when the map is null or has no entry, the name is
        /// returned unchanged.
        /// </summary>
        public static string GetServerFieldName(string clientField)
        {
            string serverField = clientField;
            if (indexProfileMap != null && indexProfileMap.ContainsKey(clientField))
            {
                serverField = indexProfileMap[clientField];
            }

            return serverField;
        }

        /// <summary>
        /// The public form always maps in search mode.
        /// </summary>
        public string GetDefaultSolrFieldName(string fieldName)
        {
            return GetDefaultSolrFieldName(fieldName, true);
        }

        /// <summary>
        /// This base version ignores searchMode and only reads the index profile map; overrides may
        /// treat the two modes differently.
        /// </summary>
        internal protected virtual string GetDefaultSolrFieldName(string fieldName, bool searchMode)
        {
            return GetValueFromIndexProfileMap(fieldName);
        }

        /// <summary>
        /// Falls back to string when the schema has no such field, so callers always get a type.
        /// </summary>
        protected Type GetSolrFieldType(string clientField)
        {
            string serverField = GetDefaultSolrFieldName(clientField);
            SolrField sf = solrSearcher.SolrSchema.GetSolrField(serverField);
            Type t = typeof(string);
            if (sf != null)
            {
                t = sf.Type;
            }
            logger.DebugLvl("GetSolrFieldType", 5, "{0} is of type {1}", serverField, t);
            return t;
        }

        public void setFacetDefaultMethods(Dictionary<string, string> defaultFacetMethods)
        {
           // Keeps the caller's dictionary itself and replaces any earlier one.
           facetMethodFieldInfo = defaultFacetMethods;
        }

        public string ProcessStringParameterPhrase(string fieldValue)
        {
            // Uses the layer's EscapeSpecialCharacters setting.
            return ProcessStringParameterPhrase(fieldValue, this.EscapeSpecialCharacters);
        }
        protected string ProcessStringParameterPhrase(string fieldValue, bool escapeSpecialChars)
        {
            String processedValue = fieldValue;
            if (escapeSpecialChars)
            {
                processedValue = EscapeLuceneSpecialCharacters(processedValue);
            }
            else
            {
                // Without full escaping only backslashes are doubled, so C:\dir becomes C:\\dir
                // and other Lucene syntax passes through.
                processedValue = processedValue.Replace(@"\", @"\\");
            }

            char[] wildcardChars = { '*', '?' };
            // A value already starting with a quote is left unquoted. Otherwise it is quoted when
            // it has no wildcard, or a space once wildcards are escaped, so a plain term like abc
            // becomes "abc", while ab* stays bare so the wildcard still works.
            if (!processedValue.StartsWith("\""))
            {
                if ((escapeSpecialChars && processedValue.Contains(@" ")) || processedValue.IndexOfAny(wildcardChars) < 0)
                {                   
                    processedValue = '"' + processedValue + '"';
                }
            }
            
            // To search for a term containing spaces and a wild card, Lucene wants
            // each space in the term to be escaped with a backslash
            if (processedValue.Contains(@" ") && processedValue.IndexOfAny(wildcardChars) >= 0)
            {
                processedValue = processedValue.Replace(@" ", @"\ ");
            }
            return processedValue;

        }
        
        public string EscapeLuceneSpecialCharacters(string fieldValue)
        {
            // Enclosing quotes are stripped before escaping. A bare "" (length 2) is kept, so both
            // its quotes get escaped.
            if(fieldValue.StartsWith("\"") && fieldValue.EndsWith("\"") && fieldValue.Length > 2)
            {
                fieldValue = fieldValue.Substring(1, fieldValue.Length - 2);
            }
            // Implementation of string.replace() is much slower than processing a char at a time, hence escaping them manually

            // Characters to escape
            char[] specialChars = { '+', '-', '&', '|', '!', '(', ')', '{', '}', '[', ']', '^', '"', '~', '*', '?', ':', '\\' };
            // Counting first lets the escaped string be filled into one array of exactly the right
            // size.
            int specialCharsNum = fieldValue.Count(x => specialChars.Contains(x));

            if(specialCharsNum > 0)
            {
                int pos = fieldValue.Length - 1;
                // Example for a+b: length 3 plus one special character gives 4 slots. b goes to
                // slot 3, + to slot 2 with a backslash in slot 1, and a to slot 0, giving a\+b.
                int newPos = pos + specialCharsNum;
                char[] chars = new char[newPos + 1];
                while(pos >= 0) // process from end of string to the beginning, pos decremented at end
                {
                    chars[newPos--] = fieldValue[pos]; // new position decremented at start, while chars is read once
                    if (specialChars.Contains(fieldValue[pos--]))
                    {
                        chars[newPos--] = '\\';  // backslash inserted *before* the special character
                    }
                }
                fieldValue = new string(chars);
            }

            /**
             * Empty spaces in the search value -need to quote it for solr to treat it as 
             * *string against a field.
             * 
             **/
            if (fieldValue.Contains(" ") && !fieldValue.StartsWith("\"") && !fieldValue.EndsWith("\""))
            {
                fieldValue = string.Format("\"{0}\"", fieldValue);
            }

            return fieldValue;
        }
        
        /// <summary>
        /// Empties the per-query collections and then gives several of them fresh instances. Anyone
        /// still holding an old instance sees it emptied.
        /// </summary>
        public virtual void InitializeDataStructures(bool initHosts = true)
        {

            if (this.customFacets != null)
            {
                this.customFacets.Clear();
            }
            if (this.facetData != null)
            {
                this.facetData.Clear();
            }

            if (this.facets != null)
            {
                this.facets.Clear();
            }
            if (this.searchParams != null)
            {
                this.searchParams.Clear();
            }

            if (this.selectedFacets != null)
            {
                this.selectedFacets.Clear();
            }

            if (this.customFacets != null)
            {
                this.customFacets.Clear();
            }
            // Hosts are kept when initHosts is false.
            if (initHosts && this.hosts != null)
            {
                this.hosts.Clear();
            }
            // These three collections are only cleared, never recreated; if null they stay null.
            if (this.solrFieldNames != null)
            {
                this.solrFieldNames.Clear();
            }
            if (this.clientFieldNames != null)
            {
                this.clientFieldNames.Clear();
            }

            if (this.queryFilters != null)
            {
                this.queryFilters.Clear();
            }


            // Recreated even when they were null, so these are always usable after the call.
            this.facets = new Dictionary<string, List<object>>();
            this.facetsAdditionalInfo = new Dictionary<string, FacetAdditionalInfo>();
            this.searchParams = new Dictionary<string, string>();
            this.facetData = new Dictionary<string, object>();
            this.selectedFacets = new Dictionary<string, List<string>>();
            this.customFacets = new Dictionary<string, List<string>>();

            // JSON facet structures are reset last, after the plain facet state.
            this.InitializeJSONFacetDataStrctures();
        }
        
          /// <summary>
        /// Delete a core
        /// </summary>
        public virtual bool DeleteCore(string coreName, bool deleteIndex, bool deleteDataDirectory)
        {
            bool result = false;
            // Booleans are lower-cased because bool.ToString gives True or False. Deleting core c1
            // with true and false gives
            // api/admin/cores/unload/c1/?deleteInstance=true&deleteDataDir=false.
            string servlet = string.Format("api/admin/cores/unload/{0}/?deleteInstance={1}&deleteDataDir={2}", coreName, deleteIndex.ToString().ToLower(), deleteDataDirectory.ToString().ToLower());
            // The value 14 is passed to the builder unchanged.
            DM2SolrQueryBuilder queryBuilder = new DM2SolrQueryBuilder(this.solrSearcher, 14);
            DM2SolrSearchResults solrResults = new DM2SolrSearchResults();
            string responseData = string.Empty;
            try
            {
                responseData = solrResults.ExecuteHandler(queryBuilder, servlet);
                // Only HTTP 200 counts as success; any exception is logged and leaves the result
                // false.
                result = (solrResults.Status == (int)HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                this.logger.logException("SolrQueryLayer:DeleteCore", ex);
            }
            // Success logs at level 4 and failure at level 1, both with the raw response and
            // status.
            logger.DebugLvl("SolrQueryLayer:DeleteCore", result ? 4 : 1,
              "Response string: [{0}], status code: [{1}]",
              responseData, solrResults.Status);

            return result;
        }

        /// <summary>
        /// Gets schema for collection or index
        /// </summary>
        public virtual SchemaInfo GetSchema()
        {
            // Outside cloud mode this throws rather than returning null.
            if (!IsCloudMode)
            {
                throw new NotSupportedException("Schema retrieval is supported only for cloud mode");
            }
            SchemaInfo schemaInfo = null;
            if (solrSearcher != null && solrSearcher.SolrSchema != null)
            {
                // Returns the schema information the searcher already holds; no request is made
                // here.
                schemaInfo = solrSearcher.SolrSchema.CustomSchemaInfo;
            }
            else
            {
                // A missing searcher or schema is logged as an error and gives a null result.
                DM2WebLib.Utils.LogUtil.getLogger().Error("GetSchema", "Either schema or solrschema is null");
            }


            return schemaInfo;
        }

        public virtual ConfigInfo GetSolrConfig()
        {
            // Same cloud-only rule as GetSchema.
            if (!IsCloudMode)
            {
                throw new NotSupportedException("SolrConfig retrieval is supported only for cloud mode");
            }
            ConfigInfo configInfo = null;
            // A missing searcher or config object is logged and gives a null result.
            if (solrSearcher != null && solrSearcher.SolrConfig != null)
            {
                configInfo = solrSearcher.SolrConfig.CustomConfigInfo;
            }
            else
            {
                DM2WebLib.Utils.LogUtil.getLogger().Error("GetSolrConfig", "Either schema or solrConfig is null");
            }

            return configInfo;
        }

        /// <summary>
        /// Updates schema for a collection or index
        /// </summary>
        public virtual SchemaOperationResponse EditSchema(SchemaRequestWrapper schemarequest)
        {
            // Throws outside cloud mode. Every later failure is reported in the response's error
            // instead of thrown.
            if (!IsCloudMode)
            {
                throw new NotSupportedException("Edit schema operation is not supported for stand alone mode");
            }
            
            string logHdr = "SolrCloudQueryLayer:EditSchema";
            SchemaOperationResponse editSchemaResponse = new SchemaOperationResponse();
            try
            {

                List<Newtonsoft.Json.Linq.JProperty> schemaOperationList = new List<Newtonsoft.Json.Linq.JProperty>();

                // A null request, or one with nothing usable, leaves the list empty: no request is
                // posted and the response comes back with no error.
                if (schemarequest != null)
                {
                    // build schema request for normal fields
                    if (schemarequest.fieldObjects != null && schemarequest.fieldObjects.Count > 0)
                    {
                        foreach (FieldRequestWrapper field in schemarequest.fieldObjects)
                        {
                            if (!string.IsNullOrWhiteSpace(field.fieldName))
                            {
                                // Static fields are built with false and dynamic fields below with
                                // true, both in the request's language.
                                List<Newtonsoft.Json.Linq.JProperty> properties = solrSearcher.SolrSchema.BuildFieldRequest(field, false, schemarequest.indexServerLanguage);
                                if (properties != null && properties.Any())
                                {
                                    schemaOperationList.AddRange(properties);
                                }
                            }
                            else
                            {
                                // Entries with a blank name are skipped with a log line; the other
                                // entries still go ahead.
                                LogUtil.getLogger().DebugLvl(logHdr, 2, "FieldName object is empty");
                            }
                        }
                    }
                    // build schema request for dynamic fields
                    if (schemarequest.dynamicFieldObjects != null && schemarequest.dynamicFieldObjects.Count > 0)
                    {
                        foreach (FieldRequestWrapper field in schemarequest.dynamicFieldObjects)
                        {
                            if (!string.IsNullOrWhiteSpace(field.fieldName))
                            {
                                List<Newtonsoft.Json.Linq.JProperty> properties = solrSearcher.SolrSchema.BuildFieldRequest(field, true, schemarequest.indexServerLanguage);
                                if (properties != null && properties.Any())
                                {
                                    schemaOperationList.AddRange(properties);
                                }
                            }
                            else
                            {
                                LogUtil.getLogger().DebugLvl(logHdr, 2, "FieldName object is empty");
                            }
                        }
                    }

                    // check for copy field
                    if (schemarequest.copyFieldObjects != null && schemarequest.copyFieldObjects.Any())
                    {
                        foreach (var copyField in schemarequest.copyFieldObjects)
                        {
                            // A copy field needs a source name, checked here with IsNullOrEmpty;
                            // field names above use IsNullOrWhiteSpace.
                            if (!string.IsNullOrEmpty(copyField.sourceFieldName))
                            {
                                List<Newtonsoft.Json.Linq.JProperty> properties = solrSearcher.SolrSchema.BuildCopyFieldRule(copyField);
                                if (properties != null && properties.Any())
                                {
                                    schemaOperationList.AddRange(properties);
                                }
                            }
                            else
                            {
                                LogUtil.getLogger().DebugLvl(logHdr, 2, "CopyField: SourceFieldName  is empty");
                            }
                        }
                    }
                }



                // Format it into json for http Post
                if (schemaOperationList != null && schemaOperationList.Count > 0)
                {
                    // All operations go into one JSON object: property texts A and B become {A,B}.
                    // The doubled braces are literal braces in string.Format.
                    string jsonData = string.Format("{{{0}}}", string.Join(",",
                           schemaOperationList.Select(item => item.ToString()).ToArray()));

                    // post to http
                    string schemaurl = org.apache.solr.SolrSharp.Configuration.SolrSearcher.CombineUrl(solrServerURL, "schema");
                    // Posted to the collection's schema path with the configured timeout, logging
                    // both request and response.
                    HttpUtil.HttpResp response = DM2WebLib.HttpUtil.HttpPostString(new DM2WebLib.HttpUtil.HttpReq { bodyData = jsonData, contentType = "application/json", inputUrl = schemaurl, logReq = true, logResp = true, timeOut = dmConf.getTimeoutInMS() });


                    // Any status other than 200 becomes SCHEMA_EDIT_FAILED carrying the status
                    // code, and the request body is logged.
                    if (response.statusCode != System.Net.HttpStatusCode.OK)
                    {
                        LogUtil.getLogger().DebugLvl(logHdr, 1, "Exception happened during post, response [{0}] for request [{1}]",
                                                        response.responseString, jsonData);
                        editSchemaResponse.error = new ErrorObj
                        {
                            errorCode = ErrorCodeConstants.INDEXING_ERROR_CODES.SCHEMA_EDIT_FAILED,
                            errorMsg = string.Format("Error occured during schema operation with http code [{0}]", response.statusCode)
                        };
                    }
                    else
                    {
                        LogUtil.getLogger().DebugLvl(logHdr, 5, "Response [{0}] ", response.responseString);
                        // A 200 reply can still carry errors in its body, so it is handed to
                        // GetSchemaError together with the response by reference.
                        GetSchemaError(response.responseString, ref editSchemaResponse);
                       
                    }

                }
            }
            catch (Exception e)
            {
                // Exceptions, such as a null schema object, are logged and turned into
                // SCHEMA_EDIT_FAILED with the exception message.
                LogUtil.getLogger().logException(logHdr, e);
                editSchemaResponse.error = new ErrorObj
                {
                    errorCode = ErrorCodeConstants.INDEXING_ERROR_CODES.SCHEMA_EDIT_FAILED,
                    errorMsg = string.Format("Error during scheme operation with error message [{0}]", e.Message)
                };

            }

            return editSchemaResponse;
        }


        /// <summary>
        /// Both field names are required, otherwise this logs and throws; on success it always
        /// returns true. It replaces any graph parameter stored by an earlier call.
        /// </summary>
        protected bool AddGraphQueryParameterInternal(string fromField, string toField, string matchQuery, bool returnRoot = true, int maxDepth = -1, string traversalFilter = "", bool useParameterReference = false)
        { 
            if (string.IsNullOrEmpty(fromField) || string.IsNullOrEmpty(toField))
            {
                logger.DebugLvl("AddGraphQueryParameterInternal", 1, "Missing from or to field in graph query");
                throw new Exception("Missing from or to field in graph query");
            }
            
            // The field names are mapped in search mode before they are stored.
            graphQueryParameter = new DM2GraphQueryParameter(GetDefaultSolrFieldName(fromField), GetDefaultSolrFieldName(toField), matchQuery);
            graphQueryParameter.ReturnRoot = returnRoot;
            // Zero or any negative depth is stored as -1.
            graphQueryParameter.MaxDepth = maxDepth > 0 ? maxDepth : -1;
            if (!string.IsNullOrEmpty(traversalFilter))
            {
                // An empty filter is not set, leaving the parameter's own default.
                graphQueryParameter.TraversalFilter = traversalFilter;
            }
            graphQueryParameter.UseParameterReference = useParameterReference;
            if (!string.IsNullOrEmpty(matchQuery))
            {
                // A filter is built only for a non-empty match query; with an empty one the
                // parameter is stored but no filter is added.
                BuildQueryFilter(matchQuery, graphQueryParameter.ToString());
            }
            return true;
        }

        public bool AddGraphQueryParameter(string fromField, string toField, string matchQuery, bool returnRoot = true)
        {
            // The defaults apply here: depth -1, no traversal filter and no parameter reference.
            return AddGraphQueryParameterInternal(fromField, toField, matchQuery, returnRoot);
        }

        public bool AddGraphQueryParameter(string fromField, string toField, string matchQuery, bool returnRoot, int maxDepth)
        {
            return AddGraphQueryParameterInternal(fromField, toField, matchQuery, returnRoot, maxDepth);
        }

        
        public bool AddGraphQueryParameter(string fromField, string toField, string matchQuery, bool returnRoot, int maxDepth, string traversalFilter, bool useParameterReference)
        {
            return AddGraphQueryParameterInternal(fromField, toField, matchQuery, returnRoot, maxDepth, traversalFilter, useParameterReference);
        }

        public string BuildGraphQueryParameter(string fromField, string toField, string matchQuery, bool returnRoot, string traversalFilter)
        {
            // Returns the parameter text without storing it or adding a filter. The field names
            // are not checked, and IncludeMatchQuery is set to true.
            return new DM2GraphQueryParameter(GetDefaultSolrFieldName(fromField), GetDefaultSolrFieldName(toField), matchQuery)
            {
                ReturnRoot = returnRoot,
                TraversalFilter = traversalFilter,
                IncludeMatchQuery = true
            }.ToString();
        }

        /// <summary>
        /// Updates config for a collection
        /// </summary>
        public virtual SchemaOperationResponse EditConfig(ConfigRequestWrapper configrequest)
        {
            // Same cloud-only rule and error handling as EditSchema, using SOLRCONFIG_EDIT_FAILED.
            if (!IsCloudMode)
            {
                throw new NotSupportedException("Edit config operation is not supported for stand alone mode");
            }
            
            string logHdr = "SolrCloudQueryLayer:EditConfig";
            SchemaOperationResponse editConfigResponse = new SchemaOperationResponse();
            try
            {

                List<Newtonsoft.Json.Linq.JProperty> configOperationList = new List<Newtonsoft.Json.Linq.JProperty>();

                if (configrequest != null)
                {
                    // build config request component requests
                    if (configrequest.componentRequest != null && configrequest.componentRequest.Any())
                    {
                        foreach (ComponentRequestWrapper component in configrequest.componentRequest)
                        {
                            // A component that yields null adds nothing to the request.
                            Newtonsoft.Json.Linq.JProperty componentProperty = solrSearcher.SolrConfig.BuildComponentRequest(component);
                            if (componentProperty != null)
                            {
                                configOperationList.Add(componentProperty);
                            }
                        }
                    }

                    //Build properties for user config SOLR-2797
                    if (configrequest.propertiesRequest != null && configrequest.propertiesRequest.Any())
                    {
                        foreach (PropertyRequestWrapper property in configrequest.propertiesRequest)
                        {
                            // Properties are added after all components, so they follow them in
                            // the posted JSON.
                            Newtonsoft.Json.Linq.JProperty propertyRequest = solrSearcher.SolrConfig.BuildPropertyRequest(property);
                            if (propertyRequest != null)
                            {
                                configOperationList.Add(propertyRequest);
                            }
                        }
                    }
                }
                    



                // Format it into json for http Post
                if (configOperationList != null && configOperationList.Count > 0)
                {
                    // Joined into one JSON object the same way as in EditSchema.
                    string jsonData = string.Format("{{{0}}}", string.Join(",",
                           configOperationList.Select(item => item.ToString()).ToArray()));

                    // post to http
                    string configurl = org.apache.solr.SolrSharp.Configuration.SolrSearcher.CombineUrl(solrServerURL, "config");
                    // Posted to the collection's config path rather than its schema path.
                    HttpUtil.HttpResp response = DM2WebLib.HttpUtil.HttpPostString(new DM2WebLib.HttpUtil.HttpReq { bodyData = jsonData, contentType = "application/json", inputUrl = configurl, logReq = true, logResp = true, timeOut = dmConf.getTimeoutInMS() });


                    if (response.statusCode != System.Net.HttpStatusCode.OK)
                    {
                        LogUtil.getLogger().DebugLvl(logHdr, 1, "Exception happened during post, response [{0}] for request [{1}]",
                                                        response.responseString, jsonData);
                        // Unlike EditSchema, this error message also includes the response body.
                        editConfigResponse.error = new ErrorObj
                        {
                            errorCode = ErrorCodeConstants.INDEXING_ERROR_CODES.SOLRCONFIG_EDIT_FAILED,
                            errorMsg = string.Format("Error during solr config operation with http code [{0}] and response [{1}]", response.statusCode, response.responseString)
                        };
                    }
                    else
                    {
                        LogUtil.getLogger().DebugLvl(logHdr, 5, "Response [{0}] ", response.responseString);
                        // The same response type and parser are reused for config replies.
                        GetSchemaError(response.responseString, ref editConfigResponse);

                    }

                }
            }
            catch (Exception e)
            {
                LogUtil.getLogger().logException(logHdr, e);
                editConfigResponse.error = new ErrorObj
                {
                    errorCode = ErrorCodeConstants.INDEXING_ERROR_CODES.SOLRCONFIG_EDIT_FAILED,
                    errorMsg = string.Format("Error during solr config operation with error message [{0}]", e.Message)
                };

            }

            return editConfigResponse;
        }

        public string getFieldForExtendedParam(string paramName)
        {
            string field = null;
            // Only the first value of the parameter's list is treated as a field name.
            List<string> paramValue = ExtendedSearchParameters.ContainsKey(paramName) ? ExtendedSearchParameters[paramName] : null;
            string paramField = paramValue != null && paramValue.Count > 0 ?  paramValue[0] : null;
            if (!string.IsNullOrEmpty(paramField))
            {
                // A null result is logged as not valid in the schema.
                field = GetDefaultSolrFieldNameOrNull(paramField);
                if (field != null)
                {
                    logger.DebugLvl("SolrQueryLayer:getExtendedParam", 5,
                          "Found valid field [{0}] for parameter: [{1}]", field, paramField);
                }
                else
                {
                    logger.DebugLvl("SolrQueryLayer:getExtendedParam", 1,
                          "Field [{0}] for param [{1}] is invalid as per schema.",paramField, paramName);
                }
            }
            // Null when the parameter is missing, its list is empty, its first value is empty, or
            // the field is not valid.
            return field;
        }


        protected bool IsExtendedSearchParameterSet(ExtendedParams param, bool defaultValue = false)
        {
            if (this.ExtendedSearchParameters.ContainsKey(param.ToString()))
            {
                // True when any value equals True, ignoring case. A present parameter without such
                // a value gives false even when defaultValue is true; for example, false with a
                // default of true gives false.
                return this.ExtendedSearchParameters[param.ToString()].Contains(Boolean.TrueString, StringComparer.OrdinalIgnoreCase);
            }
            return defaultValue;
        }

        /// <summary>
        /// The import path reads this value from the source layer and sends it only when it is
        /// above 0.
        /// </summary>
        public int SamplingRate { get; set; }

        public int SortStyle { get; set; }

        public int QueryTimeoutInMS { get; set; }

        public List<String> Languages { get; set; }

        public HashSet<string> LocalizedFields { get; set; }

        public bool EnableSynonymSearch { get; set; }

        public bool EnableSimilaritySearch { get; set; }

        public bool EnableLemmatization { get; set; }

        public bool EnableHighlighting { get; set; }

        public bool EnableConversationView { get; set; }

        public bool EnableSpellCheck { get; set; }

        public bool ReturnOnlyDynamicProps { get; set; }

        public bool EnableFacetQuery { get; set; }

        public List<string> DisableFilterQueryForFacetList { get; set; }

        public bool EnableDefaultFacets { get; set; }

        public Dictionary<string, string> GroupingParameter { get; set; }

        public bool CustomPageSize { get; set; }

        /// <summary>
        /// Backed by the queryLogLevel field, so both always hold the same value.
        /// </summary>
        public int QueryLogLevel { get { return this.queryLogLevel; } set { this.queryLogLevel = value; } }

        public bool IsNonWindowsSystem { get; set; }

        public bool CacheSolrFilters { get; set; }

        public Dictionary<string, int> SortFields { get; set; }

        /// <summary>
        /// Exposes the dictionary itself, so callers can change its entries; there is no setter.
        /// </summary>
        public Dictionary<string, List<string>> ExtendedSearchParameters
        {
            get
            {
                return extendedParameters;
            }
        }

        public List<string> Fields { get; set; }

        public bool IsResponseHeaderDisabled
        {
            get
            {
                if (ExtendedSearchParameters.ContainsKey(ExtendedParams.DisableResponseHeader.ToString()))
                {
                    // Matches only the exact text True, case-sensitive, unlike
                    // IsExtendedSearchParameterSet.
                    if (ExtendedSearchParameters[ExtendedParams.DisableResponseHeader.ToString()].Contains(Boolean.TrueString))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public List<string> GetAdditionalFacetFields
        {
            get
            {
                if (ExtendedSearchParameters.ContainsKey(ExtendedParams.GetAdditionalFacetFields.ToString()))
                {
                    // Returns the stored list itself, or null when the parameter is absent.
                    return ExtendedSearchParameters[ExtendedParams.GetAdditionalFacetFields.ToString()];
                }
                return null;
            }
        }

        /// <summary>
        /// The default used by the one-argument ProcessStringParameterPhrase.
        /// </summary>
        public bool EscapeSpecialCharacters { get; set; }

        public bool ValidateFields { get; set; }

        public bool EnableJoinQuery { get; set; }

        public List<HostInfo> JoinServers { get; set; }

        /// <summary>
        /// Only this class can assign the list.
        /// </summary>
        public List<string> PrimaryKeys { get; private set; }

    }
}
