using System;
using System.Collections.Generic;
using System.Linq;

using Pelvevel.InfoRetrieval;
using CvEntitiesMsg;
using databrowseMsg;
using Pelvevel.Utils;
namespace SolrIRPlugin
{
    /// <summary>
    /// Solr specific query layer
    /// </summary>
    public partial class SolrQueryLayer : Pelvevel.InfoRetrieval.IQueryLayer
    {
        /// <summary>
        /// Copies JSON facet stats from the search result into the response. Does nothing unless
        /// the result carries a JSON facet block; every registered StatsInfo is then overwritten
        /// with the top-level totals before per-key results are applied.
        /// </summary>
        protected void PopulateJSONStatsResults(DM2ContentIndexingMsg.CVSearchResp response, SolrResults.DM2SolrSearchResults solrResults)
        {
            if (solrResults.JSONFacetResult != null)
            {
                if (response.facetResults == null)
                {
                    response.facetResults = new FacetResults();
                    response.facetResults.facetResult = new List<FacetInfo>();
                }

                foreach (StatsInfo info in StatInfoContainer.Values)
                {
                    // Top-level totals are the default for every StatsInfo; a matching per-key
                    // facet below replaces them.
                    info.statistics = new Stats { count = (long)solrResults.JSONFacetResult.Count, sum = solrResults.JSONFacetResult.Sum, mean = solrResults.JSONFacetResult.Average, max = solrResults.JSONFacetResult.Max };
                }

                if (statParamContainer != null && statParamContainer.Count > 0 && solrResults.JSONFacetResult.Facets != null) // parse the response
                {
                    foreach (KeyValuePair<string, List<SolrResults.JSONFacetResponseField>> respFields in solrResults.JSONFacetResult.Facets)
                    {
                        if (statParamContainer.ContainsKey(respFields.Key))
                        {
                            // dynamic lets one variable hold either a StatsGroup or a StatsInfo,
                            // so member access is resolved at run time and a missing member fails
                            // only then.
                            dynamic statObj = statParamContainer[respFields.Key];
                            // now figure out the type of the stats object
                            if (statObj is StatsGroup)
                            {
                                // When minCountStats is set, only the first bucket is read, which
                                // assumes the response has at least one bucket for this key; an
                                // empty list throws here.
                                if (statObj.minCountStats != null) // initialize
                                {
                                    statObj.minCountStats.minCountDuplicateCount = respFields.Value[0].Count;
                                    statObj.minCountStats.minCountDuplicateSum = respFields.Value[0].Sum;
                                }
                                else
                                {
                                    // Replacing the list rather than appending keeps a repeated
                                    // parse from accumulating duplicate items.
                                    statObj.groupItem = new List<GroupItem>();
                                    foreach (SolrResults.JSONFacetResponseField eachSubFacet in respFields.Value)
                                    {
                                        PopulateEachStat(statObj, eachSubFacet);
                                    }

                                    // The group's total is the bucket count of the whole JSON
                                    // facet result, not the number of items added above.
                                    statObj.totalCount = solrResults.JSONFacetResult.NumBuckets;
                                }

                            }
                            else // this is statsInfo
                            {
                                statObj = statParamContainer[respFields.Key];

                                // Each bucket overwrites statistics and statsGroup, so with
                                // several buckets only the last one survives.
                                foreach (SolrResults.JSONFacetResponseField eachSubFacet in respFields.Value)
                                {
                                    // populate the basic stat facet
                                    statObj.statistics = new Stats { count = (long)eachSubFacet.Count, sum = eachSubFacet.Sum, mean = eachSubFacet.Average, max = eachSubFacet.Max };

                                    // now do the stuff like statsGroup
                                    if (eachSubFacet.Facets != null && eachSubFacet.Count > 0)
                                    {
                                        statObj.statsGroup = new List<StatsGroup>();

                                        foreach (KeyValuePair<string, List<SolrResults.JSONFacetResponseField>> respFields2 in eachSubFacet.Facets)
                                        {
                                            StatsGroup statGroup = new StatsGroup();
                                            // Throws KeyNotFoundException if the response carries
                                            // a sub-facet key that was never registered in
                                            // StatGroupContainer.
                                            statGroup.groupName = StatGroupContainer[respFields2.Key];
                                            statGroup.groupItem = new List<GroupItem>();

                                            statObj.statsGroup.Add(statGroup);

                                            foreach (SolrResults.JSONFacetResponseField eachSubFacet2 in respFields2.Value)
                                            {
                                                PopulateEachStat(statGroup, eachSubFacet2);
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }

                // Rebuilt from StatInfoContainer so the response lists every registered stat,
                // including those with no matching key in the result.
                response.facetResults.statsResult = new List<StatsInfo>();
                foreach (StatsInfo respFacetinfo in StatInfoContainer.Values)
                {
                    response.facetResults.statsResult.Add(respFacetinfo);
                }
            }
        }


        /// <summary>
        /// Adds one GroupItem for a facet bucket, resolving a display name for client id groups and
        /// copying any extra response fields.
        /// </summary>
        private static void PopulateEachStat(StatsGroup statGroup, SolrResults.JSONFacetResponseField eachSubFacet)
        {
            string groupItemDisplayName = string.Empty;
            //get the proper display name for each facet item name defaulting to the name itself. 
            switch (statGroup.groupName)
            {
                // Client id buckets are shown by client name; any other group shows the raw bucket
                // name.
                case "CLIENTID":
                case "clid":
                    if (!string.IsNullOrEmpty(eachSubFacet.Name))
                    {
                        // The name must parse as Int32; the cast to uint means a negative id wraps
                        // to a large value. An empty name leaves the display name empty.
                        groupItemDisplayName = DM2WebLib.Utils.ClientNameUtil.getClientName((uint)Convert.ToInt32(eachSubFacet.Name));
                    }
                    break;
                default:
                    groupItemDisplayName = eachSubFacet.Name;
                    break;
            }

            // Stays null, not empty, when the bucket has no extra fields.
            List<NameValue> responseFields = null;
            if (eachSubFacet.ResponseFields != null)
            {
                responseFields = new List<NameValue>();
                foreach (KeyValuePair<string, string> item in eachSubFacet.ResponseFields)
                {
                    responseFields.Add(new NameValue() { name = item.Key, value = item.Value });
                }
            }

            statGroup.groupItem.Add(new GroupItem
            {
                groupItemName = eachSubFacet.Name,
                groupItemDisplayName = groupItemDisplayName,
                statistics = new Stats { count = (long)eachSubFacet.Count, sum = eachSubFacet.Sum, mean = eachSubFacet.Average, max = eachSubFacet.Max, additionalResponse = responseFields }
            });
        }

        /// <summary>
        /// Values with a wildcard are left unquoted so the wildcard still matches; anything else is
        /// quoted as an exact phrase, e.g. abc becomes "abc".
        /// </summary>
        public string ConvertToFacetValue(string fieldValue)
        {
            if (fieldValue.Contains("*"))
            {
                return fieldValue;
            }
            else
            {
                return "\"" + fieldValue + "\"";
            }
        }

        /// <summary>
        /// Check if a specified facetInfo is a query or a term Facet
        /// </summary>
        /// <param name="facetInfo"></param>
        /// <returns></returns>
        bool IsQueryFacet(FacetInfo facetInfo)
        {
            // A facet counts as a query facet if any string, date or range parameter is given;
            // otherwise it is a term facet.
            return facetInfo.stringParameter?.Count > 0 || facetInfo.dateParameter?.Count > 0 || facetInfo.rangeParameter?.Count > 0;
        }

        /// <summary>
        /// Registers a top-level facet under a numbered prefix such as Facet1, Facet2, so response
        /// keys can be mapped back to the request name.
        /// </summary>
        void BuildFacet(FacetInfo facetInfo)
        {
            string prefix = "Facet" + ++facetIndex;
            FacetReqResp facetRespInfo = new FacetReqResp() { reqName = facetInfo.name };
            facetReqRespMap[prefix] = facetRespInfo;

            facetInfoContainer[facetInfo.name] = facetInfo;

            // Query facets come back as one entry per parameter, keyed prefix_1, prefix_2, and are
            // added individually; a term facet is added as one block under the prefix.
            Dictionary<string, object> facetQueries = BuildFacet(prefix, facetInfo, facetRespInfo);
            if (IsQueryFacet(facetInfo))
            {
                foreach (KeyValuePair<string, object> queryFacet in facetQueries)
                {
                    facetStructure.AddFields(queryFacet.Key, queryFacet.Value as Dictionary<string, object>);
                }
            }
            else
            {
                facetStructure.AddFields(prefix, facetQueries);
            }
        }

        /// <summary>
        /// Builds the nested facet map for every sub-facet and records which request each nested
        /// response key belongs to.
        /// </summary>
        Dictionary<string, object> BuildSubFacetInfo(FacetInfo facetInfo, FacetReqResp reqRespInfo)
        {
            Dictionary<string, object> sfMap = new Dictionary<string, object>();

            int subfacetIndex = 0;
            facetInfo.advOptions?.subFacets?.ForEach(sf =>
            {
                string prefix = "subFacet" + ++subfacetIndex;
                FacetReqResp subreqrespinfo = new FacetReqResp() { reqName = sf.name };

                // the facet actual request, will be built
                if (IsQueryFacet(sf))
                {
                    // Query keys are merged into the map alongside entries built for earlier
                    // sub-facets in the same loop.
                    Dictionary<string, object> queryMap = BuildFacet(prefix, sf, subreqrespinfo);

                    foreach(KeyValuePair<string, object> item in queryMap)
                    {
                        sfMap[item.Key] = item.Value;
                        // Every query key from this sub-facet maps to the same request info.
                        reqRespInfo.subFacetInfo[item.Key] = subreqrespinfo;
                    }
                }
                else
                {
                    sfMap[prefix] = BuildFacet(prefix, sf, subreqrespinfo);
                    reqRespInfo.subFacetInfo[prefix] = subreqrespinfo;
                }
                
            });

            return sfMap;
        }

        /// <summary>
        /// Using the passed Prefix and FacetInfo create the appropriate facet structures for the JSON facet queries & subfacet queries if required
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="facetInfo"></param>
        /// <returns></returns>
        Dictionary<string, object> BuildMainQueryFacet(string prefix, FacetInfo facetInfo, FacetReqResp reqRespInfo)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            // Called before the sub-facets are built, so filters and parameter mappings for the
            // parent are registered first.
            List<Dictionary<string, object>> queryFacetStructureList = BuildQueryFacet(prefix, facetInfo, reqRespInfo);

            int queryFacetIndex = 0;

            Dictionary<string, object> SubFacetInfo = new Dictionary<string, object>();
            
            // Build sub facet info
            if (facetInfo.advOptions?.subFacets?.Count > 0)
            {
                SubFacetInfo = BuildSubFacetInfo(facetInfo, reqRespInfo);
            }

            foreach (Dictionary<string, object> queryFacetStructure in queryFacetStructureList)
            {
                Dictionary<string, object> facetInfoQueryObj = new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> kvp in queryFacetStructure)
                {
                    facetInfoQueryObj[kvp.Key] = kvp.Value;
                }

                if(SubFacetInfo?.Count > 0)
                {
                    // Sub-facets are rebuilt for every parameter instead of reusing SubFacetInfo,
                    // so each query facet gets its own map and the request mappings are rewritten
                    // each time.
                    facetInfoQueryObj["facet"] = BuildSubFacetInfo(facetInfo, reqRespInfo);
                }

                // Numbering starts at 1 and follows the same order as the parameter counter in
                // BuildQueryFacet, so prefix_N here and in facetParamContainer name the same
                // parameter.
                result[$"{prefix}_{++queryFacetIndex}"] = facetInfoQueryObj;

                reqRespInfo.reqName = facetInfo.name;


            }
            return result;
        }

        /// <summary>
        /// Build a map which can be serialized to JSON and represents either the query facet or the term facet structure.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="facetInfo"></param>
        /// <returns></returns>
        Dictionary<string, object> BuildFacet(string name, FacetInfo facetInfo, FacetReqResp reqRespInfo)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();

            // query facet map
            if (IsQueryFacet(facetInfo))
            {
                result = BuildMainQueryFacet(name, facetInfo, reqRespInfo);
            }
            else
            {
                result =  BuildTermFacetMap(name, facetInfo);
                if (facetInfo.advOptions?.subFacets?.Count > 0)
                {
                    result["facet"] = BuildSubFacetInfo(facetInfo, reqRespInfo);
                }
            }

            return result;

        }

        /// <summary>
        /// Build a map which can be serialized to JSON and represents the Term facet structure.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="facetInfo"></param>
        /// <returns></returns>
        public Dictionary<string, object> BuildTermFacetMap(string name, FacetInfo facetInfo)
        {
            // A count of zero means no limit was requested, so five buckets are returned by
            // default.
            long fieldCount = facetInfo.count == 0 ? 5 : facetInfo.count;
            Dictionary<string, object> termFacet = BuildTermMap(facetInfo.name, fieldCount, facetInfo.offset, 1);
            Dictionary<string, string> map = new Dictionary<string, string>();

            // Excluding the facet's own tag keeps the counts for this field from being narrowed by
            // its own selection.
            map.Add("excludeTags", facetInfo.name);
            termFacet.Add("domain", map);
            return termFacet;
        }

        /// <summary>
        /// Build the Facet query object. For instance,  a JSON FACET query looks like this
        /// {
        ///     clientId: "q=*:*&fq=clientId:222",
        ///     clientId_2: "q=*:*&fq=clientId:5",
        ///     facet: {
        ///         clientId: "{! ex=clientId}clientId:222",
        ///         sub1: {
        ///             terms: {
        ///                 excludeTags: "clientId", 
        ///                 field: "clientId" 
        ///             }
        /// },
        ///      offset: 25
        ///   }
        /// }
        /// 
        /// The above example / the below sub-routine adds to the "facet" json element in the above query only. The part that
        /// adds to the facet query(not v2, not q ... only facet part) is the "BuildQueryFacet"
        /// 
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="facetInfo"></param>
        /// <returns></returns>
        private List<Dictionary<string, object>> BuildQueryFacet(string prefix, FacetInfo facetInfo, FacetReqResp reqRespInfo)
        {
            List<Dictionary<string, object>> subFacetsList = new List<Dictionary<string, object>>();
            if (facetInfo.stringParameter != null && facetInfo.stringParameter.Count > 0)
            {
                // need to make sure the facet data is added to the container so it can be used in the response generation
                List<string> facetFilterQueries = new List<string>();
                int paramCounter = 0;
                foreach (StringParameter item in facetInfo.stringParameter)
                {
                    // Each value becomes its own query so counts are reported per value even when
                    // it is not selected.
                    string query = BuildQuery(GetFacetQueryFieldName(facetInfo.name), ConvertToFacetValue(item.name), QueryOperator.OR);
                    // Only selected values narrow the results; unselected ones are still counted.
                    if (item.selected)
                    {
                        // Add the query only if the item is selected.
                        facetFilterQueries.Add(query);
                    }

                    // Add the query response mapping so we know what query is associated with this item.
                    reqRespInfo.facetParamContainer[$"{prefix}_{++paramCounter}"] = item;
                    // Key prefix_N in facetParamContainer and the Nth entry here both refer to the
                    // same parameter, since both follow loop order.
                    subFacetsList.Add(BuildQuerySubFacet(facetInfo, query));
                }

                // Build the cumulative query which will be used to create the filters.
                if (facetFilterQueries != null && facetFilterQueries.Count > 0)
                {
                    // now update the filters
                    AddFacetFilters(facetInfo.name, BuildQuery(facetFilterQueries, QueryOperator.OR));
                }
            }
            else if (facetInfo.dateParameter != null && facetInfo.dateParameter.Count > 0)
            {
                List<string> dateFacetQueries = new List<string>();

                int dateParamCounter = 0;
                foreach (DateParameter paramItem in facetInfo.dateParameter)
                {
                    // Unix start and end times are formatted before being used as range bounds.
                    string query = BuildRangeQuery(facetInfo.name, GetFormattedTimeFromUnixTime(paramItem.startUnixDate.ToString()), GetFormattedTimeFromUnixTime(paramItem.endUnixDate.ToString()));
                    if (paramItem.selected)
                    {
                        dateFacetQueries.Add(query);
                    }

                    reqRespInfo.facetParamContainer[$"{prefix}_{++dateParamCounter}"] = paramItem;
                    subFacetsList.Add(BuildQuerySubFacet(facetInfo, query));
                    // A gap of zero is filled with the whole span in days, e.g. a start and end 7
                    // days apart give 7.
                    if (paramItem.gapInDays == 0)
                    {
                        paramItem.gapInDays = (Helpers.UnixTimeToDateTime(paramItem.endUnixDate) - Helpers.UnixTimeToDateTime(paramItem.startUnixDate)).Days;
                    }
                }

                if (dateFacetQueries != null && dateFacetQueries.Count > 0)
                {
                    // now update the filters
                    AddFacetFilters(facetInfo.name, BuildQuery(dateFacetQueries, QueryOperator.OR));
                }
            }
            else if(facetInfo.rangeParameter != null && facetInfo.rangeParameter.Count > 0)
            {
                List<string> rangeFacetQueries = new List<string>();

                int rangeParamCounter = 0;
                foreach (RangeParameter paramItem in facetInfo.rangeParameter)
                {
                    // The two trailing flags set how each end of the range is bounded; the date
                    // branch uses the defaults.
                    string query = BuildRangeQuery(facetInfo.name, paramItem.start.ToString(), paramItem.end.ToString(), false, true);
                    if (paramItem.selected)
                    {
                        rangeFacetQueries.Add(query);
                    }

                    reqRespInfo.facetParamContainer[$"{prefix}_{++rangeParamCounter}"] = paramItem;
                    subFacetsList.Add(BuildQuerySubFacet(facetInfo, query));
                }

                if (rangeFacetQueries != null && rangeFacetQueries.Count > 0)
                {
                    // now update the filters
                    AddFacetFilters(facetInfo.name, BuildQuery(rangeFacetQueries, QueryOperator.OR));
                }
            }
            else
            {
                // term facet : simply initialize the data map
                SetFacetData(facetInfo.name, facetInfo);
            }

            return subFacetsList;
        }

        /// <summary>
        /// Build a query object which can be serialized to JSON corresponding to the passed Query
        /// This will give a JSON facet query like 
        /// q={!ex=clientId}clientId:222, 
        /// </summary>
        /// <param name="facetInfo"></param>
        /// <param name="query"></param>
        /// <returns></returns>
        Dictionary<string, object> BuildQuerySubFacet(FacetInfo facetInfo, string query,bool addFilter = false)
        {
            // Produces one query facet entry; the domain exclusion below makes its count ignore
            // the filter this same facet applies.
            Dictionary<string, object> v2Obj = BuildQueryMap(query);

            // build the "ex" element
            Dictionary<string, string> map = new Dictionary<string, string>();
            map.Add("excludeTags", facetInfo.name); 

            v2Obj.Add("domain", map); // exclude the same facet from the facet response
          
            // Off by default because BuildQueryFacet adds one combined OR filter for all selected
            // values instead of one filter per query.
            if (addFilter)
            {
                AddFacetFilters(facetInfo.name, query);
            }

            return v2Obj;
        }

    }
}
