/*
 * Turns Solr JSON facet output into the facet results of a search response.
 * PopulateJSONFacetResults matches each top-level bucket list to a request entry in
 * facetReqRespMap, by exact key or by prefix, and passes it with the FacetInfo found in
 * facetInfoContainer to PopulateFacetResults. That method writes bucket counts into existing
 * parameters found through GetFacetParameter, or appends new string parameters. It recurses into
 * nested buckets after CopySubFacetsToFacetParam gives each parameter its own copies of the
 * requested sub-facets. Every FacetInfo in facetInfoContainer is then cleaned and added to the
 * response, so the FacetInfo objects are changed in place.
 */
using System;
using System.Collections.Generic;
using Pelvevel.InfoRetrieval;
using System.Linq;
using DM2WebLib;

namespace SolrIRPlugin
{
    public partial class SolrQueryLayer : IQueryLayer
    {
        /// <summary>
        /// Searches the subFacet list of the same kind as param (string, date or range) for an
        /// entry the matching comparer field calls equal. If one is found, that list entry is
        /// returned, so a later count write lands on the object held by subFacet. Otherwise, or for
        /// any other type, param itself is returned.
        /// </summary>
        protected dynamic GetFacetParameter(dynamic param, databrowseMsg.FacetInfo subFacet)
        {
            if (param is databrowseMsg.StringParameter)
            {
                var index = subFacet.stringParameter.FindIndex(sp => stringParameterComparer.Equals(sp, param));
                if (index != -1)
                {
                    param = subFacet.stringParameter[index];
                }
            }
            else if (param is databrowseMsg.DateParameter)
            {
                var index = subFacet.dateParameter.FindIndex(dp => dateParameterComparer.Equals(dp, param));
                if (index != -1)
                {
                    param = subFacet.dateParameter[index];
                }
            }
            else if (param is databrowseMsg.RangeParameter)
            {
                var index = subFacet.rangeParameter.FindIndex(rp => rangeParameterComparer.Equals(rp, param));
                if (index != -1)
                {
                    param = subFacet.rangeParameter[index];
                }
            }
            return param;
        }


        /// <summary>
        /// For each sub-facet requested in subFacet.advOptions.subFacets, builds a new FacetInfo
        /// with the same count, name, offset and advOptions reference, plus new copies of its
        /// string parameters, and appends it to subParam.subFacets. Date and range parameters are
        /// not copied. Because the objects are new, nested counts written for one parameter do not
        /// reach another.
        /// </summary>
        protected void CopySubFacetsToFacetParam(dynamic subParam, databrowseMsg.FacetInfo subFacet)
        {
            subFacet.advOptions?.subFacets?.ForEach(sf =>
            {
                // The list is created only inside the loop, so a parameter whose facet requests no
                // sub-facets keeps a null subFacets.
                subParam.subFacets = subParam.subFacets ?? new List<databrowseMsg.FacetInfo>();
                databrowseMsg.FacetInfo fi = new databrowseMsg.FacetInfo
                {
                    count = sf.count,
                    name = sf.name,
                    offset = sf.offset,
                    advOptions = sf.advOptions
                };

                sf.stringParameter?.ForEach(sfsp =>
                {
                    fi.stringParameter = fi.stringParameter ?? new List<databrowseMsg.StringParameter>();
                    fi.stringParameter.Add(new databrowseMsg.StringParameter
                    {
                        count = sfsp.count,
                        custom = sfsp.custom,
                        displayName = sfsp.displayName,
                        minCount = sfsp.minCount,
                        name = sfsp.name,
                        selected = sfsp.selected
                    });
                });
                subParam.subFacets.Add(fi);
            });
        }

        /// <summary>
        /// Fills subFacet from one list of Solr buckets; reqRespInfo is the request context for
        /// this nesting level.
        /// </summary>
        protected void PopulateFacetResults(string name, List<SolrResults.JSONFacetResponseField> subFacetsResponse, databrowseMsg.FacetInfo subFacet, FacetReqResp reqRespInfo)
        {
            foreach (var response in subFacetsResponse)
            {
                dynamic param = null;

                // When name is a key of facetParamContainer, every bucket resolves to the same
                // parameter and each writes its count to it.
                if (reqRespInfo.facetParamContainer.ContainsKey(name))
                {
                    param = GetFacetParameter(reqRespInfo.facetParamContainer[name], subFacet);
                    param.count = response.Count;
                }
                else
                {
                    // Example: bucket Name "pdf", Count 12 becomes a new string parameter {name
                    // "pdf", count 12} appended to subFacet.
                    param = new databrowseMsg.StringParameter
                    {
                        name = response.Name,
                        count = response.Count
                    };

                    subFacet.stringParameter = subFacet.stringParameter ?? new List<databrowseMsg.StringParameter>();
                    subFacet.stringParameter.Add(param);
                }

                // A null advOptions or subFacets gives null, which compares false with > 0, so no
                // nested work is done.
                if (subFacet.advOptions?.subFacets?.Count > 0)
                {
                    this.CopySubFacetsToFacetParam(param, subFacet);
                    List<databrowseMsg.FacetInfo> paramSubFacet = param.subFacets;
                    foreach (KeyValuePair<string, List<SolrResults.JSONFacetResponseField>> subRespField in response.Facets)
                    {
                        int index = -1;
                        // The nested response key must map to a sub-request whose reqName names
                        // one of the FacetInfo copies just attached to param. The recursion then
                        // uses that sub-request as context, so depth follows the nesting of the
                        // response.
                        if (reqRespInfo.subFacetInfo?.Count > 0 && reqRespInfo.subFacetInfo.ContainsKey(subRespField.Key))
                        {
                            index = paramSubFacet.FindIndex(f => f.name == reqRespInfo.subFacetInfo[subRespField.Key].reqName);
                        }
                        if (index != -1)
                        {
                            PopulateFacetResults(subRespField.Key, subRespField.Value, paramSubFacet[index],
                                reqRespInfo.subFacetInfo[subRespField.Key]);
                        }
                        else
                        {
                            // Nested buckets with no matching request are skipped with a debug log
                            // only.
                            logger.DebugLvl("PopulateSubFacetResults", 1, "Unable to find subfacet information for respnse " + subRespField.Key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when Solr returned no JSON facet result. Otherwise it creates facetResults
        /// if needed, so existing results are kept and appended to.
        /// </summary>
        protected void PopulateJSONFacetResults(DM2ContentIndexingMsg.CVSearchResp response, SolrResults.DM2SolrSearchResults solrResults)
        {
            if (solrResults.JSONFacetResult != null)
            {
                if (response.facetResults == null)
                {
                    response.facetResults = new databrowseMsg.FacetResults();
                    response.facetResults.facetResult = new List<databrowseMsg.FacetInfo>();
                }

                // Matching is skipped when there are no request mappings, but the cleanup loop
                // below still adds every FacetInfo in facetInfoContainer.
                if (facetReqRespMap?.Count > 0 && solrResults.JSONFacetResult.Facets != null)
                {
                    foreach (KeyValuePair<string, List<SolrResults.JSONFacetResponseField>> eachFacet in solrResults.JSONFacetResult.Facets)
                    {
                        FacetReqResp matchingFacet = null;
                        if (facetReqRespMap.ContainsKey(eachFacet.Key)){
                            matchingFacet = facetReqRespMap[eachFacet.Key];
                        } else if (facetReqRespMap.Keys.Any(k => eachFacet.Key.StartsWith(k)))
                        {
                            // Example: key "size_1" has no exact entry but starts with "size". The
                            // prefix before the first underscore is "size", and the first map key
                            // that "size" starts with is used. With no underscore, or one at
                            // position 0, the whole key is the prefix.
                            var index = eachFacet.Key.IndexOf('_');
                            string prefix = index > 0 ? eachFacet.Key.Substring(0, index) : eachFacet.Key;
                            var fakey = facetReqRespMap.Keys.Where(k => prefix.StartsWith(k))?.FirstOrDefault();
                            matchingFacet = !string.IsNullOrEmpty(fakey) && facetReqRespMap.ContainsKey(fakey) ? facetReqRespMap[fakey] : null;
                        }

                        // Buckets whose request name has no FacetInfo in facetInfoContainer are
                        // dropped.
                        if (matchingFacet != null && facetInfoContainer.ContainsKey(matchingFacet.reqName))
                        {
                            PopulateFacetResults(eachFacet.Key, eachFacet.Value, facetInfoContainer[matchingFacet.reqName],
                                matchingFacet);
                        }
                    }
                }

                foreach (var eachFacetInfo in this.facetInfoContainer.Values)
                {
                    // Client id facet values are numeric ids that get a display name.
                    // Convert.ToInt32 throws on a non-numeric name.
                    switch (eachFacetInfo.name)
                    {
                        case "CLIENTID":
                        case "clid":
                            if (eachFacetInfo.stringParameter != null)
                            {
                                foreach (var item in eachFacetInfo.stringParameter)
                                {
                                    if (!string.IsNullOrEmpty(item.name))
                                    {
                                        int clientId = Convert.ToInt32(item.name);
                                        item.displayName = DM2WebLib.Utils.ClientNameUtil.getClientName((uint)clientId);
                                    }
                                }
                            }
                            break;
                    }

                    // Request options are cleared before the FacetInfo is returned as a result.
                    eachFacetInfo.advOptions = null;

                    if (eachFacetInfo.stringParameter != null)
                    {
                        // Because && binds tighter than ||, an entry is removed when it has count
                        // 0 and is neither custom nor selected, or when it is unselected and a
                        // selected entry with the same name exists. Example: {"a", selected} and
                        // {"a", count 5} leave only the selected one. Distinct then drops
                        // remaining duplicates, keeping the first.
                        eachFacetInfo.stringParameter.RemoveAll(t => t.count == 0
                                                                     && t.custom == false
                                                                     && t.selected == false
                                                                     ||
                                                                     (t.selected == false &&
                                                                      eachFacetInfo.stringParameter.Find(
                                                                          t1 => t1.name == t.name && t1.selected) != null));
                        eachFacetInfo.stringParameter = eachFacetInfo.stringParameter.Distinct(new StringParameterComparer()).ToList();
                    }

                    if (eachFacetInfo.dateParameter != null)
                    {
                        // Same rule for dates, where sameness means equal start and end unix
                        // dates.
                        eachFacetInfo.dateParameter.RemoveAll(t => (t.count == 0
                                                                     && t.custom == false
                                                                     && t.selected == false) ||
                                                                     (t.selected == false &&
                                                                      eachFacetInfo.dateParameter.Find(
                                                                          t1 => t1.startUnixDate == t.startUnixDate 
                                                                          && t1.endUnixDate == t.endUnixDate 
                                                                          && t1.selected) != null));
                        eachFacetInfo.dateParameter = eachFacetInfo.dateParameter.Distinct(new DateParameterComparer()).ToList();
                    }

                    if (eachFacetInfo.rangeParameter != null)
                    {
                        // Same rule for ranges, where sameness means equal start and end.
                        eachFacetInfo.rangeParameter.RemoveAll(t => (t.count == 0
                                                                     && t.custom == false
                                                                     && t.selected == false) ||
                                                                     (t.selected == false &&
                                                                      eachFacetInfo.rangeParameter.Find(
                                                                          t1 => t1.start == t.start
                                                                          && t1.end == t.end
                                                                          && t1.selected) != null));
                        eachFacetInfo.rangeParameter = eachFacetInfo.rangeParameter.Distinct(new RangeParameterComparer()).ToList();
                    }

                    // Added even when no bucket matched it, in the enumeration order of
                    // facetInfoContainer.
                    response.facetResults.facetResult.Add(eachFacetInfo);
                }
            }
        }
    }
}
