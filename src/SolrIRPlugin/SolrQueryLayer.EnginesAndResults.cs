/*
 * Connects the query layer to its list of Solr hosts and turns raw Solr search results into the
 * response messages returned to clients. Initialization first decides whether the host list mixes
 * schema types and moves a host that matches the current layer to the front, then builds the
 * engine from that first host. The multi-host variant instead pings every host and records the
 * failures in pingFailedSolrHosts. Field-name helpers translate between client and Solr names
 * through indexProfileMap, adding per-language variants where settings or schema allow. Result
 * builders fill spellcheck suggestions, facet values and statistics, and they consume the shared
 * selectedFacets and statsQueryMap state, so each result set should be processed once.
 */
using org.apache.solr.SolrSharp.Configuration;
using org.apache.solr.SolrSharp.Query;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CommonMsg = CvEntitiesMsg;
using DM2WebLib;
using DM2WebLib.Utils;

namespace SolrIRPlugin
{
    using System.Linq;

    public partial class SolrQueryLayer : Pelvevel.InfoRetrieval.IQueryLayer
    {

        /// <summary>
        /// Make sure that server at index 0 is of Current Query Layer type
        /// </summary>   
        protected void EnsureServerOrderForMixedSchema()
        {
            // With a null host list nothing happens. Otherwise the first host whose schema type
            // matches this layer's type is moved to index 0, and the other hosts keep their
            // relative order.
            if (hosts != null)
            {
                int iHostIndex = -1;
                // The first branch covers a v2 layer whose first host is not v2, and it searches
                // for the first v2 host. The second branch covers a non-v2 layer whose first host
                // is v2, and it searches for the first non-v2 host. If the first host already
                // matches, neither branch runs and the index stays -1.
                if (Isv2schema() && hosts[0]?.SchemaVersion != 2)
                {
                    iHostIndex = hosts.FindIndex(h => h.SchemaVersion == 2);
                }
                else if (!Isv2schema() && hosts[0].SchemaVersion == 2)
                {
                    iHostIndex = hosts.FindIndex(h => h.SchemaVersion != 2);
                }

                // An index of -1 means no matching host exists, and 0 would mean it is already in
                // front, so only a positive index moves anything. Example: a v2 layer with hosts
                // [A v1, B v2, C v2] finds index 1 and ends with [B, A, C].
                if (iHostIndex > 0)
                {
                    logger.DebugLvl("SolrQueryLayer:EnsureServerOrderForMixedSchema", 2, $"Server at [{iHostIndex}] is inserted at the beginning to make sure that 1st host entry matches the current query layer type [V2Schema: {Isv2schema()}]");
                    logger.DebugLvl("SolrQueryLayer:EnsureServerOrderForMixedSchema", 10, "Before reorder [" + string.Join(";", hosts.Select(h => h.URL)) + "]");
                    // Removing and then inserting at 0 moves each host that was ahead of the
                    // chosen one back by one place. Hosts after its old position keep their
                    // indexes.
                    var host = hosts[iHostIndex];
                    hosts.RemoveAt(iHostIndex);
                    hosts.Insert(0, host);
                    logger.DebugLvl("SolrQueryLayer:EnsureServerOrderForMixedSchema", 10, "After reorder [" + string.Join(";", hosts.Select(h => h.URL)) + "]");
                }
                
            }
        }

        //Make sure, connectivity is available with all of the possible solr nodes or fail
        protected bool InitializeSolrEngine()
        {
            // The engine is initialized against hosts[0] only, so the order chosen just below
            // decides which node it is built from. With a null host list the method returns false
            // without throwing.
            bool result = false;
            try
            {
                if (hosts != null)
                {
                    // The list counts as mixed when at least one host is v2 or cloud and at least
                    // one host is neither. Example: [v1 standalone, v2 standalone] is mixed. [v2
                    // standalone, v1 cloud] is not, because neither host is both non-v2 and
                    // non-cloud.
                    isMixedSchema =
                        hosts.Any(h => h.SchemaVersion == 2 || h.IsCloud) &&
                        hosts.Any(h => h.SchemaVersion != 2 && !h.IsCloud);

                    // Reordering runs only for a mixed list. A list whose hosts are all
                    // v2-or-cloud, or all neither, keeps its order.
                    if (isMixedSchema)
                    {
                        EnsureServerOrderForMixedSchema();
                    }
                    result = InitializeSolrEngine(hosts[0]);
                }
            }
            catch (Pelvevel.InfoRetrieval.SolrSchemaIncorrectException ex)
            {
                // A schema mismatch is logged and rethrown as an initialization-failed exception
                // that carries the hosts failing the ping, so callers get that exception type with
                // the host list attached.
                logger.logException("SolrQueryLayer::InitializeSolrEngine", ex);
                string message = string.Format("Solr engine:[{0}] Schema incorrect exception : {1}", hosts[0].URL, ex.Message);
                logger.Error("SolrQueryLayer::InitializeSolrEngine", message);
                throw new Pelvevel.InfoRetrieval.SolrServerInitializationFailedException(GetPingFailSolrHosts());
            }
            catch (Pelvevel.InfoRetrieval.SearchServerException ex)
            {
                // A server exception is given the ping-failed hosts and rethrown with a bare
                // throw, which keeps its original stack trace.
                logger.Error("SolrQueryLayer::InitializeSolrEngine", "Unable to reach the Solr admin node:[{0}] error:[{1}]", hosts[0].URL, ex.Message);
                ex.AddFailedSolrHostname(GetPingFailSolrHosts());
                throw;
            }
            catch (Exception ex)
            {
                // Any other error is replaced by a SearchServerException that lists the
                // ping-failed hosts. The original exception survives only in the logged text.
                result = false;
                logger.Error("SolrQueryLayer::InitializeSolrEngine", "Failed to initialize the SOLR engine : [{0}], error:[{1}]", hosts[0].URL, ex.ToString());
                throw new Pelvevel.InfoRetrieval.SearchServerException(GetPingFailSolrHosts());
            }
            return result;
        }

        //Make sure, connectivity is present with all of the possible solr nodes atleast once
        protected bool InitializeSolrEngines()
        {
            // Pings every host and stores the failures, then tries to initialize the engine from
            // hosts that passed the ping while no searcher exists yet. It throws only when every
            // host fails the ping. A failure while initializing a single host is logged, and that
            // host is added to pingFailedSolrHosts instead.
            bool result = false;
            if (hosts != null)
            {
                // A null result and an empty list both let every host be tried below. The copy
                // into pingFailedSolrHosts treats null as empty.
                List<string> failedHosts = GetPingFailSolrHosts();
                // The hosts that fail the ping are kept for Execute to report.
                pingFailedSolrHosts = new List<string>(failedHosts ?? new List<string>());
                // When every host fails the ping there is nothing left to try, so the method
                // throws at once with the full list instead of returning false.
                if (failedHosts != null && (failedHosts.Count == hosts.Count))
                {
                    throw new Pelvevel.InfoRetrieval.SearchServerException(failedHosts);
                }

                //If solrSearcher is null or if there are hosts that have failed to ping then we want to try to reinitialize the solr engine
                foreach (var host in hosts)
                {
                    try
                    {
                        // The host is matched in its upper-cased form, the same form this method
                        // adds on failure. A listed host is never retried, because the else branch
                        // only runs when the list is null.
                        bool shouldInit = false;
                        
                        
                        //Just teh following check is not sufficient as hosts can be in a scenario where they have been re-ordered
                        //in that case we should not initialize for the host. That is why we also need to check if solr not is already present in failedhosts list 
                        if (failedHosts != null && !failedHosts.Contains(host.Host.ToUpper()))
                        {
                            if (solrSearcher == null)
                            {
                                //Host info is at a position where it can be used further to next hosts and it did not fail before
                                //So initing it
                                shouldInit = true;
                            }                            
                        }
                        else if (solrSearcher == null && failedHosts == null)
                        {
                            //Initing all hosts
                            shouldInit = true;
                        }

                        // Initialization is attempted only while solrSearcher is still null, so
                        // each pass of the loop re-checks it before trying the next host.
                        if (shouldInit)
                        {
                            InitializeSolrEngine(host);
                        }
                    }
                    catch (Pelvevel.InfoRetrieval.SolrSchemaIncorrectException ex)
                    {
                        logger.logException("SolrQueryLayer::InitializeSolrEngines", ex);
                        string message = string.Format("Solr engine:[{0}] Schema incorrect exception : {1}", host.URL, ex.Message);
                        logger.Error("SolrQueryLayer::InitializeSolrEngines", message);
                        // Each failure path adds the upper-cased host name and moves on to the
                        // next host, so one bad node does not stop the others from being tried.
                        pingFailedSolrHosts.Add(host.Host.ToUpper());
                    }
                    catch (Pelvevel.InfoRetrieval.SearchServerException ex)
                    {
                        logger.Error("SolrQueryLayer::InitializeSolrEngines", "Unable to reach the Solr admin node:[{0}] error:[{1}]", host.URL, ex.Message);
                        pingFailedSolrHosts.Add(host.Host.ToUpper());
                    }
                    catch (Exception ex)
                    {
                        result = false;
                        logger.Error("SolrQueryLayer::InitializeSolrEngines", "Failed to initialize the SOLR engine : [{0}], error:[{1}]", host.URL, ex.ToString());
                        pingFailedSolrHosts.Add(host.Host.ToUpper());
                    }
                }
            }

            // Success means at least one host is missing from pingFailedSolrHosts. Example: three
            // hosts, one failing the ping and one failing initialization, give a count of 2, not
            // 3, so the result is true.
            if (pingFailedSolrHosts.Count == hosts.Count)
            {
                logger.Error("SolrQueryLayer::InitializeSolrEngines", "All of the search engine nodes are offline.");
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns the mapped Solr name, or the input itself when the map has no entry for it.
        /// </summary>
        protected string GetDefaultSolrFieldNameOrNull(string fieldName)
        {
            return GetValueFromIndexProfileMap(fieldName);
        }

        /// <summary>
        /// Expands a client field name into the Solr field names to query. A localized field gets
        /// one name per configured language; any other field gets the single mapped name. Any
        /// additional names from the index profile map are added after these.
        /// </summary>
        protected List<string> GetSolrFieldName(string fieldName)
        {
            var fieldNames = new List<string>();
            var defaultFieldName = GetValueFromIndexProfileMap(fieldName);

            // A field gets language variants when it is in LocalizedFields (a null list admits
            // every field) and Languages is set. In addition, either field validation must be off,
            // or the loaded schema must define the mapped name plus Language_Suffix. With
            // validation on and no schema loaded, the field falls back to its single mapped name.
            if ((LocalizedFields == null || LocalizedFields.Contains(fieldName)) && (
                    (!ValidateFields && Languages != null)
                    ||
                    (solrSearcher != null && solrSearcher.SolrSchema != null &&
                     solrSearcher.SolrSchema.GetSolrField(defaultFieldName + Language_Suffix) != null && Languages != null)
                )
            )
            {
                // Each language adds exactly one entry. Example: mapped name content with
                // languages whose extensions are en and fr gives content_en and content_fr. A
                // language with an empty extension adds plain content, so two such languages add
                // it twice.
                foreach (var language in Languages)
                {
                    string languageExtension = DM2WebLib.dmConf.GetLanguageExtension(language);
                    string solrFieldName = string.Empty;
                    if (!string.IsNullOrEmpty(languageExtension))
                    {
                        solrFieldName = defaultFieldName + "_" + languageExtension;
                        fieldNames.Add(solrFieldName);
                    }
                    else
                    {
                        fieldNames.Add(defaultFieldName);
                    }
                }
            }
            else
            {
                fieldNames.Add(defaultFieldName);
            }

            //If additional fields are present in the indexprofule map then add them to the above fields list
            var additionalFields = this.GetAdditionalSolrFieldNames(fieldName);
            // Additional names are appended after the main ones. The null-conditional Count makes
            // a null list skip the append.
            if (additionalFields?.Count > 0)
            {
                fieldNames.AddRange(additionalFields);
            }

            return fieldNames;
        }

        /// <summary>
        /// Gets the corresponding solr field name for a given client field name from index profile map file
        /// If not found, returns the same field name as passed in the argument
        /// </summary> 
        protected internal virtual string GetValueFromIndexProfileMap(string key)
        {
            // The input is the fallback, so an unmapped name passes through unchanged and the miss
            // is only logged. A null map behaves like a map with no entries.
            string result = key;
            if ((indexProfileMap != null) && (indexProfileMap.ContainsKey(key) == true))
            {
                result = indexProfileMap[key];
            }
            else
            {
                logger.DebugLvl("SolrQueryLayer::GetValueFromIndexProfileMap", 2, "Could not find the field name:[{0}], this field will be used as specified in the input", key);
            }
            return result;
        }

        /// <summary>
        /// formats the unix time stamp to solr time stamp
        /// </summary>
        protected string GetFormattedTimeFromUnixTime(string unixTime)
        {
            // Converts the Unix time to a DateTime and then passes it through FormatTime, so the
            // output has the same Solr timestamp layout.
            DateTime dtValue = Pelvevel.Utils.Helpers.UnixTimeToDateTime(unixTime);
            return FormatTime(dtValue);
        }

        /// <summary>
        /// formats DateTime to solr time stamp
        /// </summary>
        protected string FormatTime(DateTime time)
        {
            // The s format gives yyyy-MM-ddTHH:mm:ss with no fractional seconds. A literal Z is
            // appended without converting the value, so the DateTime passed in is taken to be UTC
            // already.
            return time.ToString("s") + "Z";
        }

        /// <summary>
        /// Construct the ViewSourceURL by using clhost and solrport
        /// </summary>
        protected string GetViewSourceURL(string documentId)
        {
            // A null or empty document id returns an empty string. Otherwise the servlet address
            // uses the first host's name and port.
            string viewSourceURL = string.Empty;
            if (!string.IsNullOrEmpty(documentId))
            {
                viewSourceURL = string.Format("http://{0}:{1}/viewsourceservlet?docid={2}&juniper=query.ANY(*)&returntype=xml", hosts[0].Host, hosts[0].Port, documentId);

                // With more than one host, a nodes parameter lists every host, the first included,
                // as host:port/context joined by commas. Example: two hosts give
                // nodes=hostA:portA/contextA,hostB:portB/contextB.
                if (hosts.Count > 1)
                {
                    viewSourceURL += string.Format("&nodes={0}", string.Join(",", hosts.Select(server => string.Format("{0}:{1}/{2}", server.Host, server.Port, server.Context))));
                }
                logger.DebugLvl("SolrQueryLayer::GetViewSourceURL", 20, "View source URL Built: [{0}]", viewSourceURL);
            }

            return viewSourceURL;
        }

        //Returns the corresponding client field name for a given solr field name.
        //If not found, returns the same solr field name as passedin the argument
        protected internal virtual string GetClientFieldName(string solrFieldName)
        {
            // Looks up the argument among the map's values and returns the key at the same
            // position. The list named clientFieldNames holds the values and solrFieldNames holds
            // the keys. A name found in neither is returned unchanged.
            string clientFieldName = solrFieldName;
            // Both lists are built on first use and reused while non-empty, so later changes to
            // indexProfileMap are not seen until the lists are emptied. Pairing index i of the
            // values with index i of the keys relies on both being listed in the same order.
            if ((clientFieldNames?.Count ?? 0) == 0)
            {
                this.clientFieldNames = indexProfileMap.Values.ToList<string>();
            }
            if ((solrFieldNames?.Count ?? 0) == 0)
            {
                this.solrFieldNames = indexProfileMap.Keys.ToList<string>();
            }
            // IndexOf returns the first match, so when two keys share a value, the key listed
            // first wins.
            if (clientFieldNames.Contains(solrFieldName))
            {
                int index = clientFieldNames.IndexOf(solrFieldName);
                clientFieldName = solrFieldNames[index];
            }

            return clientFieldName;


        }

        /// <summary>
        /// Populates the SpellCheckResults based on the solr search result.
        /// </summary>
        protected void PopulateSpellcheckResults(DM2ContentIndexingMsg.CVSearchResp response, List<string> solrSpellcheckResults)
        {
            // keywordSuggestions is replaced with a fresh list on every call. Earlier suggestions
            // are dropped, and a null or empty input still leaves an empty list rather than null.
            response.keywordSuggestions = new List<DM2ContentIndexingMsg.KeywordSuggestion>();
            if ((solrSpellcheckResults != null) && (solrSpellcheckResults.Count > 0))
            {
                // All suggestions go into a single KeywordSuggestion with an empty original
                // string, in their input order.
                var keywordsuggestion = new DM2ContentIndexingMsg.KeywordSuggestion();
                keywordsuggestion.originalString = string.Empty;
                keywordsuggestion.suggestedStrings = new List<string>();
                foreach (string suggestion in solrSpellcheckResults)
                {
                    keywordsuggestion.suggestedStrings.Add(suggestion);
                }
                response.keywordSuggestions.Add(keywordsuggestion);
            }
        }

        /// <summary>
        /// Populates the Facet Results based on the solr search result.
        /// </summary>
        protected virtual void PopulateFacetResults(DM2ContentIndexingMsg.CVSearchResp response, SolrResults.DM2SolrSearchResults solrResults)
        {
            // facetMap merges every Solr facet that maps to the same response name into one
            // FacetInfo, keyed by that name. processedCustomFacets is shared by every
            // ProcessFacetResultCheck call made during this invocation.
            Dictionary<string, databrowseMsg.FacetInfo> facetMap = new Dictionary<string, databrowseMsg.FacetInfo>();
            List<string> processedCustomFacets = new List<string>();
            foreach (SolrResults.DM2SolrFacetResults solrFacet in solrResults.SolrFacetResults)
            {                
                if (solrFacet.Facets != null && solrFacet.Facets.Count > 0)
                {
                    // The response name keys the map and the custom and selected lookups. The raw
                    // Solr name still chooses the switch case below.
                    string facetName = this.GetFacetResponseFieldName(solrFacet.Name);
                    databrowseMsg.FacetInfo facetInfo;
                    if (!facetMap.ContainsKey(facetName))
                    {
                        facetInfo = new databrowseMsg.FacetInfo();
                        // The name is translated back through GetClientFieldName. Identity, offset
                        // and count from facetsAdditionalInfo are copied only when that translated
                        // name has an entry.
                        facetInfo.name = GetClientFieldName(facetName);
                        if (facetsAdditionalInfo.ContainsKey(facetInfo.name))
                        {
                            facetInfo.identity = facetsAdditionalInfo[facetInfo.name].identity;
                            facetInfo.offset = facetsAdditionalInfo[facetInfo.name].offset;
                            facetInfo.count = facetsAdditionalInfo[facetInfo.name].count;
                        }
                        facetMap.Add(facetName, facetInfo);
                    }
                    facetInfo = facetMap[facetName];

                    foreach (var facet in solrFacet.Facets)
                    {
                        bool selected = false;
                        bool custom = false;
                        // Values are lower-cased and trimmed before matching, so custom and
                        // selected entries only match when stored in that form.
                        string val = facet.Key.ToLower().Trim();
                        bool isCustanaFacetWithEscapeCharacter = false;
                        string desanitizedValue = this.DropEscapeCharacter(val);
                        if (customFacets.ContainsKey(facetName))
                        {
                            // A value counts as custom when it, or its form with escape characters
                            // dropped, is in the custom list. Because || short-circuits, the
                            // assignment runs only when the raw value misses. The escape flag is
                            // therefore true only when the de-escaped form alone matched.
                            if (customFacets[facetName].Contains(val) || (isCustanaFacetWithEscapeCharacter = customFacets[facetName].Contains(desanitizedValue)) == true)
                            {
                                custom = true;
                            }
                        }
                        logger.DebugLvl("SolrQueryLayer::PopulateFacetResults", 4, $"Attempting to match facet value in selectedFacets as [{facetName}:{val}]");
#pragma warning disable
                        // The same pattern marks a value as selected. When the raw value misses
                        // and this test runs, it assigns the escape flag again, replacing what the
                        // custom test left. The raw value is then removed, so a later occurrence
                        // is not matched by it again.
                        if (selectedFacets.ContainsKey(facetName) && (
                            selectedFacets[facetName].Contains(val) || 
                            (isCustanaFacetWithEscapeCharacter = selectedFacets[facetName].Contains(desanitizedValue)) == true)                            
                            )
                        {
                            selectedFacets[facetName].Remove(val);
                            selected = true;
                        }
#pragma warning restore
                        // A value is emitted only when ProcessFacetResultCheck allows it and
                        // either its count is positive or it is selected. A selected value with a
                        // zero count therefore still appears.
                        bool sendFacetResult = ProcessFacetResultCheck(facetName, val, processedCustomFacets, custom, selected);                       

                        if ((facet.Value > 0 || selected) && sendFacetResult)
                        {                        
                            switch (solrFacet.Name)
                            {

                                // Date keys must have the form start TO end. The start is the text
                                // before the first " TO ", and the end is the text after it,
                                // skipping its four characters. A key without " TO " makes IndexOf
                                // return -1, and Substring then throws.
                                case "mtm":
                                case "mtmround":
                                case "accesstime":
                                case "dicom_date_val_contentdate":
                                case "ModifiedTime":
                                case "ReceivedTime":
                                    if (facetInfo.dateParameter == null)
                                    {
                                        facetInfo.dateParameter = new List<databrowseMsg.DateParameter>();
                                    }

                                    string startDate = (facet.Key).Substring(0, (facet.Key).IndexOf(" TO "));
                                    string endDate = (facet.Key).Substring((facet.Key).IndexOf(" TO ") + 4);
                                    databrowseMsg.DateParameter dateFacetValue = new databrowseMsg.DateParameter();
                                    dateFacetValue.selected = selected;
                                    dateFacetValue.custom = custom;
                                    // Both ends are parsed, moved to UTC and stored as Unix times.
                                    // gapInDays keeps whole days only, so a span of 36 hours gives
                                    // 1.
                                    System.DateTime startDateTime = System.DateTime.Parse(startDate).ToUniversalTime();
                                    System.DateTime endDateTime = System.DateTime.Parse(endDate).ToUniversalTime();
                                    dateFacetValue.startUnixDate = Pelvevel.Utils.Helpers.DateTimeToUnixTime(startDateTime);
                                    dateFacetValue.endUnixDate = Pelvevel.Utils.Helpers.DateTimeToUnixTime(endDateTime);
                                    dateFacetValue.gapInDays = (endDateTime - startDateTime).Days;
                                    dateFacetValue.count = Convert.ToInt64(facet.Value);
                                    facetInfo.dateParameter.Add(dateFacetValue);
                                    break;

                                // Size ranges use the same start TO end layout, and both ends must
                                // be integer text for Convert.ToInt64. Example: 0 TO 1024 gives
                                // start 0 and end 1024.
                                case "szkbround1":
                                case "szkb":
                                case "Size":
                                    if (facetInfo.rangeParameter == null)
                                    {
                                        facetInfo.rangeParameter = new List<databrowseMsg.RangeParameter>();
                                    }
                                    string start = (facet.Key).Substring(0, (facet.Key).IndexOf(" TO "));
                                    string end = (facet.Key).Substring((facet.Key).IndexOf(" TO ") + 4);
                                    databrowseMsg.RangeParameter rangeFacetValue = new databrowseMsg.RangeParameter();
                                    rangeFacetValue.selected = selected;
                                    rangeFacetValue.custom = custom;
                                    rangeFacetValue.start = Convert.ToInt64(start);
                                    rangeFacetValue.end = Convert.ToInt64(end);
                                    rangeFacetValue.count = Convert.ToInt64(facet.Value);
                                    facetInfo.rangeParameter.Add(rangeFacetValue);
                                    break;

                                // Sender facets are reported under the fixed name
                                // EMAIL_FROM_STRING. The display name is the text before the first
                                // |, and the full key is kept as the name, so a key Name|address
                                // shows Name.
                                case "from_string":
                                case "from":
                                case "From":
                                case "FromDisplay":
                                        if (facetInfo.stringParameter == null)
                                        {
                                            facetInfo.stringParameter = new List<databrowseMsg.StringParameter>();
                                        }
                                        facetInfo.name = "EMAIL_FROM_STRING";
                                        databrowseMsg.StringParameter emailFromFacet = new databrowseMsg.StringParameter();
                                        emailFromFacet.selected = selected;
                                        emailFromFacet.custom = custom;
                                        string[] emailAttributes = facet.Key.Split('|');
                                        emailFromFacet.displayName = emailAttributes[0];
                                        emailFromFacet.name = facet.Key;
                                        emailFromFacet.count = Convert.ToInt64(facet.Value);
                                        // An unselected sender whose display name is in the custom
                                        // list is skipped. Here continue moves on to the next
                                        // facet value of the enclosing foreach. The string list
                                        // has already been created even if every value is skipped.
                                        if (!selected && customFacets.ContainsKey(facetName) && customFacets[facetName].Contains(emailFromFacet.displayName))
                                        {
                                            continue;
                                        }
                                        facetInfo.stringParameter.Add(emailFromFacet);
                                        break;

                                case "clid":
                                case "ClientId":
                                    if (facetInfo.stringParameter == null)
                                    {
                                        facetInfo.stringParameter = new List<databrowseMsg.StringParameter>();
                                    }
                                    databrowseMsg.StringParameter clid = new databrowseMsg.StringParameter();
                                    clid.selected = selected;
                                    clid.custom = custom;
                                    clid.name = facet.Key;
                                    // The key must be unsigned integer text. It is converted and
                                    // looked up to get the client's display name, while the raw
                                    // key stays as the name.
                                    clid.displayName = DM2WebLib.Utils.ClientNameUtil.getClientName(Convert.ToUInt32(facet.Key));
                                    clid.count = Convert.ToInt64(facet.Value);
                                    facetInfo.stringParameter.Add(clid);
                                    break;

                                case "cvownerdisp":
                                case "folder_string":
                                case "filefolder_sort":
                                case "OwnerName":
                                case "Folder":
                                    // Owner and folder facets go to PopulateFacetParam with true
                                    // as the sixth argument, while the default case passes false.
                                    // Both pass on the escape flag set by the matching above.
                                    this.PopulateFacetParam(solrFacet.Name, facetInfo, facet, selected, custom, true, isCustanaFacetWithEscapeCharacter);
                                    break;

                                case "tagGuid":
                                    if (facetInfo.stringParameter == null)
                                    {
                                        facetInfo.stringParameter = new List<databrowseMsg.StringParameter>();
                                    }
                                    databrowseMsg.StringParameter tagFacetValue = new databrowseMsg.StringParameter();
                                    tagFacetValue.selected = selected;
                                    tagFacetValue.custom = custom;
                                    tagFacetValue.name = facet.Key;
                                    // The raw key indexes TagNames directly. A null entry yields
                                    // an empty display name.
                                    DM2ContentIndexingMsg.Tag tag = DM2WebLib.Utils.TagNameUtil.TagNames[facet.Key];
                                    tagFacetValue.displayName = tag != null ? tag.fullName : string.Empty;
                                    tagFacetValue.count = Convert.ToInt64(facet.Value);
                                    facetInfo.stringParameter.Add(tagFacetValue);
                                    break;

                                case "topicTag_ss":
                                        if (facetInfo.stringParameter == null)
                                        {
                                            facetInfo.stringParameter = new List<databrowseMsg.StringParameter>();
                                        }
                                        // Topic tags follow the sender pattern: the fixed name
                                        // TOPIC_TAG, the display name taken before the first |,
                                        // and unselected custom values skipped by continue.
                                        facetInfo.name = "TOPIC_TAG";
                                        databrowseMsg.StringParameter topicTagFacet = new databrowseMsg.StringParameter();
                                        topicTagFacet.selected = selected;
                                        topicTagFacet.custom = custom;
                                        string[] topicAttributes = facet.Key.Split('|');
                                        topicTagFacet.displayName = topicAttributes[0];
                                        topicTagFacet.name = facet.Key;
                                        topicTagFacet.count = Convert.ToInt64(facet.Value);
                                        if (!selected && customFacets.ContainsKey(facetName) && customFacets[facetName].Contains(topicTagFacet.displayName))
                                        {
                                            continue;
                                        }
                                        facetInfo.stringParameter.Add(topicTagFacet);
                                    break;

                                default:
                                    this.PopulateFacetParam(solrFacet.Name, facetInfo, facet, selected, custom, false, isCustanaFacetWithEscapeCharacter);
                                    break;
                            }
                        }
                    }
                }
            }
            // selectedFacets is cleared after every facet is read, so selections apply to this one
            // result set only, and entries that matched nothing are dropped too.
            this.selectedFacets.Clear();
            // facetResults is created only when at least one facet was gathered. An existing one
            // is added to rather than replaced.
            if (facetMap.Keys.Count > 0)
            {
                if (response.facetResults == null)
                {
                    response.facetResults = new databrowseMsg.FacetResults();
                    response.facetResults.facetResult = new List<databrowseMsg.FacetInfo>();
                }
                foreach (var item in facetMap)
                {
                    // A FacetInfo with no string, range or date entries is left out. This happens
                    // when every value had a zero count or was filtered away.
                    if (
                        (item.Value.stringParameter != null && item.Value.stringParameter.Count > 0) ||
                        (item.Value.rangeParameter != null && item.Value.rangeParameter.Count > 0) ||
                        (item.Value.dateParameter != null && item.Value.dateParameter.Count > 0)
                      )
                    {
                        response.facetResults.facetResult.Add(item.Value);
                    }                    
                }
            }
        }

        protected virtual void PopulateStatsResults(DM2ContentIndexingMsg.CVSearchResp response, SolrResults.DM2SolrSearchResults solrResults)
        {
            // Makes sure the response containers exist and sets totalHits. It then converts each
            // stats result into a StatsInfo holding whole-field statistics, grouped sub-facet
            // statistics, and per-query statistics tied back to their range, date or string
            // parameters.
            if (response == null)
            {
                response = new DM2ContentIndexingMsg.CVSearchResp();
            }

            if (response.facetResults == null)
            {
                response.facetResults = new databrowseMsg.FacetResults();
            }

            if (response.facetResults.statsResult == null)
            {
                response.facetResults.statsResult = new List<databrowseMsg.StatsInfo>();
            }

            if (response.proccessingInfo == null)
            {
                response.proccessingInfo = new DM2ContentIndexingMsg.GProcessingInfo();
            }
            // totalHits is set before the stats loop, so it is filled even when no stats results
            // exist.
            response.proccessingInfo.totalHits = solrResults.TotalResults;

            if (solrResults != null && solrResults.SolrStatsResults != null && solrResults.SolrStatsResults.Count > 0)
            {
                foreach (var statsInfo in solrResults.SolrStatsResults)
                {

                    databrowseMsg.StatsInfo statsResult = new databrowseMsg.StatsInfo();
                    // The stats field is first turned into its client name. That client name is
                    // later passed to GetDefaultSolrFieldName to get the key into statsQueryMap.
                    statsResult.statsField = GetClientFieldName(statsInfo.FieldName);
                    if (statsInfo.Statistics != null)
                    {
                        statsResult.statistics = new databrowseMsg.Stats();
                        this.PopulateStatistics(statsResult.statistics, statsInfo.Statistics, solrResults.SolrStatsResultFields);
                    }

                    if (statsInfo.FacetStats != null && statsInfo.FacetStats.Count > 0)
                    {
                        statsResult.statsGroup = new List<databrowseMsg.StatsGroup>();
                        this.PopulateSubFacetStatistics(statsInfo.FacetStats, statsResult.statsGroup, solrResults.SolrStatsResultFields);
                    }

                    if (statsInfo.QueryStats != null && statsInfo.QueryStats.Count > 0)
                    {
                        //QueryStats query is the internal map information we had formed with proper key when we had build the query and is basically additional information about the type of query
                        //Range, date etc.                        
                        foreach (SolrResults.DM2QueryStats queryStat in statsInfo.QueryStats)
                        {
                            bool foundEntryForStatsQuery = false;
                            object statsQueryParam = null;
                            string defaultFieldName = GetDefaultSolrFieldName(statsResult.statsField);
                            if (statsQueryMap.ContainsKey(defaultFieldName))
                            {
                                foreach (StatsQueryMap statsQueryParameterList in statsQueryMap[defaultFieldName])
                                {
                                    // Queries are compared without regard to case. The matched
                                    // entry is removed, so entries sharing a query string are used
                                    // in order by successive results, and a repeat call finds
                                    // nothing left. The removal inside the foreach is followed at
                                    // once by break, so enumeration stops before the changed list
                                    // is read again.
                                    if (statsQueryParameterList.statsQuery.Equals(queryStat.Query, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        statsQueryParam = statsQueryParameterList.statsParam;
                                        foundEntryForStatsQuery = true;
                                        statsQueryMap[defaultFieldName].Remove(statsQueryParameterList);
                                        break;
                                    }
                                }
                            }

                            // A query result with no matching entry is dropped, because no
                            // parameter says where it belongs.
                            if (foundEntryForStatsQuery && statsQueryParam != null)
                            {
                                // Types are compared exactly with GetType, so only these three
                                // parameter types are recognised, and a derived type matches none
                                // of them.
                                if (statsQueryParam.GetType() == typeof(databrowseMsg.StatsRangeParameter))
                                {
                                    databrowseMsg.StatsRangeParameter rangeParameterStats = new databrowseMsg.StatsRangeParameter();
                                    rangeParameterStats.start = (statsQueryParam as databrowseMsg.StatsRangeParameter).start;
                                    rangeParameterStats.end = (statsQueryParam as databrowseMsg.StatsRangeParameter).end;
                                    // The gap is end minus start. For example, start 100 and end
                                    // 500 give 400.
                                    rangeParameterStats.gap = rangeParameterStats.end - rangeParameterStats.start;
                                    // Statistics are attached only when the query counted at least
                                    // one document. Grouped statistics are attached only when some
                                    // exist.
                                    if (queryStat.Statistics != null && queryStat.Statistics.count > 0)
                                    {
                                        rangeParameterStats.statistics = new databrowseMsg.Stats();
                                        this.PopulateStatistics(rangeParameterStats.statistics, queryStat.Statistics, solrResults.SolrStatsResultFields);
                                    }

                                    if (queryStat.FacetStats != null && queryStat.FacetStats.Count > 0)
                                    {
                                        rangeParameterStats.statsGroup = new List<databrowseMsg.StatsGroup>();
                                        this.PopulateSubFacetStatistics(queryStat.FacetStats, rangeParameterStats.statsGroup, solrResults.SolrStatsResultFields);
                                    }

                                    if (statsResult.rangeParameter == null)
                                    {
                                        statsResult.rangeParameter = new List<databrowseMsg.StatsRangeParameter>();
                                    }
                                    statsResult.rangeParameter.Add(rangeParameterStats);
                                }
                                else if (statsQueryParam.GetType() == typeof(databrowseMsg.StatsDateParameter))
                                {
                                    databrowseMsg.StatsDateParameter dateParameterStats = new databrowseMsg.StatsDateParameter();
                                    dateParameterStats.startUnixDate = (statsQueryParam as databrowseMsg.StatsDateParameter).startUnixDate;
                                    dateParameterStats.endUnixDate = (statsQueryParam as databrowseMsg.StatsDateParameter).endUnixDate;
                                    // Both Unix times are converted back to DateTime, and only
                                    // whole days of their difference are kept.
                                    dateParameterStats.gapInDays = (Pelvevel.Utils.Helpers.UnixTimeToDateTime(dateParameterStats.endUnixDate) - Pelvevel.Utils.Helpers.UnixTimeToDateTime (dateParameterStats.startUnixDate)).Days;
                                    if (queryStat.Statistics != null && queryStat.Statistics.count > 0)
                                    {
                                        dateParameterStats.statistics = new databrowseMsg.Stats();
                                        this.PopulateStatistics(dateParameterStats.statistics, queryStat.Statistics, solrResults.SolrStatsResultFields);
                                    }

                                    if (queryStat.FacetStats != null && queryStat.FacetStats.Count > 0)
                                    {
                                        dateParameterStats.statsGroup = new List<databrowseMsg.StatsGroup>();
                                        this.PopulateSubFacetStatistics(queryStat.FacetStats, dateParameterStats.statsGroup, solrResults.SolrStatsResultFields);
                                    }

                                    if (statsResult.dateParameter == null)
                                    {
                                        statsResult.dateParameter = new List<databrowseMsg.StatsDateParameter>();
                                    }
                                    statsResult.dateParameter.Add(dateParameterStats);
                                }
                                else if (statsQueryParam.GetType() == typeof(databrowseMsg.StatsStringParameter))
                                {
                                    databrowseMsg.StatsStringParameter stringParameterStats = new databrowseMsg.StatsStringParameter();
                                    stringParameterStats.name = (statsQueryParam as databrowseMsg.StatsStringParameter).name;
                                    if (queryStat.Statistics != null && queryStat.Statistics.count > 0)
                                    {
                                        stringParameterStats.statistics = new databrowseMsg.Stats();
                                        this.PopulateStatistics(stringParameterStats.statistics, queryStat.Statistics, solrResults.SolrStatsResultFields);
                                    }

                                    if (queryStat.FacetStats != null && queryStat.FacetStats.Count > 0)
                                    {
                                        stringParameterStats.statsGroup = new List<databrowseMsg.StatsGroup>();
                                        this.PopulateSubFacetStatistics(queryStat.FacetStats, stringParameterStats.statsGroup, solrResults.SolrStatsResultFields);
                                    }

                                    if (statsResult.stringParameter == null)
                                    {
                                        statsResult.stringParameter = new List<databrowseMsg.StatsStringParameter>();
                                    }
                                    statsResult.stringParameter.Add(stringParameterStats);
                                }
                            }
                        }
                    }

                    // Every stats result is added, even one with no statistics, groups or
                    // parameters.
                    response.facetResults.statsResult.Add(statsResult);
                }
            }
        }//End of populate stats results

        /// <summary>
        /// Copies each statistic only when resultFields is null or names it by its StatsSortField
        /// enum name. For example, a list holding only MIN and MAX leaves sum, count and the rest
        /// untouched on stats.
        /// </summary>
        protected void PopulateStatistics(databrowseMsg.Stats stats, SolrResults.DM2Statistics dm2stats, List<string> resultFields, bool minCountPresent=false)
        {
            if (resultFields == null || resultFields.Contains(databrowseMsg.StatsSortField.MIN.ToString()))
            {
                stats.min = dm2stats.min;
            }

            if (resultFields == null || resultFields.Contains(databrowseMsg.StatsSortField.MAX.ToString()))
            {
                stats.max = dm2stats.max;
            }

            if (resultFields == null || resultFields.Contains(databrowseMsg.StatsSortField.SUM.ToString()))
            {
                stats.sum = dm2stats.sum;
            }

            if (resultFields == null || resultFields.Contains(databrowseMsg.StatsSortField.COUNT.ToString()))
            {
                stats.count = dm2stats.count;
            }

            if (resultFields == null || resultFields.Contains(databrowseMsg.StatsSortField.MISSING.ToString()))
            {
                stats.missing = dm2stats.missing;
            }

            if (resultFields == null || resultFields.Contains(databrowseMsg.StatsSortField.SUMSQUARE.ToString()))
            {
                stats.sumOfSquares = dm2stats.sumOfSquares;
            }

            if (resultFields == null || resultFields.Contains(databrowseMsg.StatsSortField.MEAN.ToString()))
            {
                stats.mean = dm2stats.mean;
            }

            if (resultFields == null || resultFields.Contains(databrowseMsg.StatsSortField.STDDEV.ToString()))
            {
                stats.stddev = dm2stats.stdDev;
            }

            // The duplicate count and sum are copied only when minCountPresent is true.
            // PopulateSubFacetStatistics passes true for min-count statistics.
            if (minCountPresent)
            {
                stats.minCountDuplicateCount = dm2stats.duplicateCount;
                stats.minCountDuplicateSum = dm2stats.duplicateSum;
            }

            // Extra results become name-value pairs, with each name passed through
            // GetDefaultSolrFieldName. The list is created only when at least one extra result
            // exists.
            if (dm2stats.additionalResult != null && dm2stats.additionalResult.Count > 0)
            {
                stats.additionalResponse = new List<CommonMsg.NameValue>();
                foreach (var additionalParam in dm2stats.additionalResult)
                {
                    CommonMsg.NameValue nameVal = new CommonMsg.NameValue();
                    nameVal.name = this.GetDefaultSolrFieldName(additionalParam.Key);
                    nameVal.value = additionalParam.Value;
                    stats.additionalResponse.Add(nameVal);
                }
            }
        }

        /// <summary>
        /// Turns each facet's grouped statistics into a StatsGroup that carries paging counts,
        /// optional min-count statistics and one GroupItem per facet value, all filtered by the
        /// same resultFields.
        /// </summary>
        protected void PopulateSubFacetStatistics(List<SolrResults.DM2FacetStats> facetStats, List<databrowseMsg.StatsGroup> statsGroup, List<string> resultFields)
        {
            foreach (SolrResults.DM2FacetStats facetStat in facetStats)
            {
                databrowseMsg.StatsGroup stat = new databrowseMsg.StatsGroup();
                // The group name is mapped back through GetClientFieldName. Offset, total count
                // and count are copied as Solr reported them.
                stat.groupName = this.GetClientFieldName(facetStat.FacetName);
                stat.groupItem = new List<databrowseMsg.GroupItem>();
                stat.offset = facetStat.Offset;
                stat.totalCount = facetStat.TotalCount;
                stat.count = facetStat.Count;

                // Min-count statistics are included only for a positive MinCount. This is the only
                // call here that asks PopulateStatistics for the duplicate fields.
                if (facetStat.MinCount > 0)
                {
                    stat.minCount = facetStat.MinCount;
                    stat.minCountStats = new databrowseMsg.Stats();
                    this.PopulateStatistics(stat.minCountStats, facetStat.MinCountStats, resultFields, true);
                }

                foreach (var facetValue in facetStat.FacetResults)
                {
                    databrowseMsg.GroupItem groupItem = new databrowseMsg.GroupItem();
                    string fieldName = string.Empty;
                    // Client id groups show a client name looked up from the numeric key, which is
                    // converted to int and then to uint. An empty key leaves the display name
                    // empty. Other facets display the key itself, and the raw key is kept as
                    // groupItemName in both cases.
                    if (facetStat.FacetName == "clid")
                    {
                        if (!string.IsNullOrEmpty(facetValue.Key))
                        {
                            fieldName = DM2WebLib.Utils.ClientNameUtil.getClientName((uint)Convert.ToInt32(facetValue.Key));
                        }
                    }
                    else
                    {
                        fieldName = facetValue.Key;
                    }
                    groupItem.groupItemName = facetValue.Key;
                    groupItem.groupItemDisplayName = fieldName;
                    groupItem.statistics = new databrowseMsg.Stats();
                    this.PopulateStatistics(groupItem.statistics, facetValue.Value, resultFields);
                    stat.groupItem.Add(groupItem);
                }

                statsGroup.Add(stat);
            }
        }
    }
}
