/*
 * Extends the Solr query layer for job reporting data with three more facets: job id, error number
 * and a 'cistate' facet. The 'cistate' facet is made of three query facets, one for each label:
 * Success, Failure and Skipped. Each matches the CISTATE values configured in
 * ExtendedSearchParameters for its label. ConvertToValue turns a selected label back into that
 * same query text when a filter is built. PopulateFacetParam lists the returned label counts
 * without the base class's display handling.
 */
using System;
using System.Collections.Generic;
using Pelvevel.InfoRetrieval;
using Pelvevel.InfoRetrieval.Constants;
using Pelvevel.Utils;
using databrowseMsg;

namespace SolrIRPlugin
{
    public class SolrQueryLayerReporting : SolrQueryLayer
     
    {
        /// <summary>
        /// These labels serve both as query facet keys and as the values ConvertToValue recognises.
        /// Comparisons against them are case-sensitive.
        /// </summary>
        const string ciStateSuccess = "Success";
        const string ciStateFailure = "Failure";
        const string ciStateSkipped = "Skipped";

        public SolrQueryLayerReporting()
        { 
            logger.DebugLvl("SolrQueryLayerReporting::SolrQueryLayerReporting", dbgLvlVerbose, string.Format("Creating SolrQueryLayerReporting object"));
        }


        protected override void PopulateDefaultFacetFields()
        {
            // The base defaults are kept, and the three reporting fields are added after them.
            base.PopulateDefaultFacetFields();
            SetFacetData("cistate", null);
            SetFacetData("errno", null);
            SetFacetData("jid", null);
        }

        /// <summary>
        /// Based on the field name, creates the solr facet request using query-builder.
        /// </summary>
        /// <param name="s">
        /// Field name.
        /// </param>
        /// <param name="queryBuilder">
        /// The query builder.
        /// </param>
        protected override void CreateFacetRequest(string s, SolrQuery.DM2SolrQueryBuilder queryBuilder)
        {
            string key = string.Empty;
            // Only a selected field gets the {!ex=...} exclusion tag here, built from its first
            // two characters. Unlike the browse layer, no disable list is consulted.
            if (selectedFacets.ContainsKey(s))
            {
                key = string.Format("{{!ex={0}}}", s.Substring(0, 2));
            }
            string propName = GetClientFieldName(s);

            switch (s)
            {

                case "jid":
                case "errno":


                    SolrQuery.DM2SolrFacet facet = new SolrQuery.DM2SolrFacet(s, key);
                    facet.MinCount = 0;
                    // Below is neccessary to sort in descending order of count
                    facet.AddQuery("_val_:score");
                    // Without paging info under the client field name, the facet is limited to
                    // defaultFacetCount.
                    if (this.facetsAdditionalInfo.ContainsKey(propName))
                    {
                        facet.Offset = this.facetsAdditionalInfo[propName].offset;
                        facet.Limit = this.facetsAdditionalInfo[propName].count;
                    }
                    else
                    {
                        facet.Limit = defaultFacetCount;
                    }
                                        
                    queryBuilder.AddFacet(facet);
                    break;
                case "cistate":
                    // Each query facet has the form '{!ex=dt key=cistate:Success}' followed by an
                    // OR of the configured CISTATE values. Its count therefore comes back under
                    // the key 'cistate:Success' and ignores filters tagged 'dt'.
                    string successQuery = string.Format("{{!ex=dt key={0}:{1}}}", "cistate", ciStateSuccess) + BuildQuery("CISTATE", this.ExtendedSearchParameters[Pelvevel.InfoRetrieval.Constants.ExtendedParams.TERM_SUCCESSFUL_CI.ToString()], QueryOperator.OR,false,false);
                    string failureQuery = string.Format("{{!ex=dt key={0}:{1}}}", "cistate", ciStateFailure) + BuildQuery("CISTATE", this.ExtendedSearchParameters[Pelvevel.InfoRetrieval.Constants.ExtendedParams.TERM_FAILED_CI.ToString()], QueryOperator.OR, false, false);
                    string skippedQuery = string.Format("{{!ex=dt key={0}:{1}}}", "cistate", ciStateSkipped) + BuildQuery("CISTATE", this.ExtendedSearchParameters[Pelvevel.InfoRetrieval.Constants.ExtendedParams.TERM_SKIPPED_CI.ToString()], QueryOperator.OR, false, false);
                    List<string> qryList = new List<string>();
                    qryList.Add(successQuery);
                    qryList.Add(failureQuery);
                    qryList.Add(skippedQuery);
                    this.AddQueryFacet(queryBuilder, qryList);
                    break;
                default:
                    // Fields not handled here, including the base defaults, fall back to the base
                    // request.
                    base.CreateFacetRequest(s, queryBuilder);
                    break;
            }
        }

        protected override void PopulateFacetParam(string resultName, databrowseMsg.FacetInfo facetInfo, KeyValuePair<string, int> facet, bool selected, bool custom, bool dispNameRequired= false, bool dropFacetKeyEscapeChars = false)
        {
            // State counts are added as plain parameters that carry the returned key and count
            // along with the selected and custom flags. The display-name and escape-character
            // options are not applied to them.
            if (resultName == "cistate")
            {
                if (facetInfo.stringParameter == null)
                    facetInfo.stringParameter = new List<databrowseMsg.StringParameter>();
                databrowseMsg.StringParameter p = new databrowseMsg.StringParameter();
                p.name = facet.Key;
                p.count = facet.Value;
                p.selected = selected;
                p.custom = custom;
                facetInfo.stringParameter.Add(p);
            }
            else
            {
                base.PopulateFacetParam(resultName, facetInfo, facet, selected, custom, dispNameRequired, dropFacetKeyEscapeChars);
            }
        }
        
        protected override string ConvertToValue(string fieldName, string value)
        {
            // result starts as the untrimmed input, so an unrecognised CISTATE label is returned
            // with any quotes still in place.
            string result = value;
            if (fieldName == "CISTATE")
            {
                // Quotes are removed only for the comparison. A matched label is replaced by the
                // same query text as its facet, but built on the field name 'cistate'.
                value = value.Trim('"');
                if (string.Equals(value, ciStateSuccess))
                {
                    result = string.Format("{{!ex=dt key={0}:{1}}}", "cistate", ciStateSuccess) + BuildQuery("cistate", this.ExtendedSearchParameters[Pelvevel.InfoRetrieval.Constants.ExtendedParams.TERM_SUCCESSFUL_CI.ToString()], QueryOperator.OR,false,false);
                }
                else if (string.Equals(value, ciStateFailure))
                {
                    result = string.Format("{{!ex=dt key={0}:{1}}}", "cistate", ciStateFailure) + BuildQuery("cistate", this.ExtendedSearchParameters[Pelvevel.InfoRetrieval.Constants.ExtendedParams.TERM_FAILED_CI.ToString()], QueryOperator.OR, false, false);
                }
                else if (string.Equals(value, ciStateSkipped))
                {
                    result = string.Format("{{!ex=dt key={0}:{1}}}", "cistate", ciStateSkipped) + BuildQuery("cistate", this.ExtendedSearchParameters[Pelvevel.InfoRetrieval.Constants.ExtendedParams.TERM_SKIPPED_CI.ToString()], QueryOperator.OR, false, false);
                }
            }
            else
            {
                result = base.ConvertToValue(fieldName, value);
            }
            return result;
        }
        public override void InitializeDataStructures(bool initHosts = true)
        {
            base.InitializeDataStructures(initHosts);
        }
    }
}
