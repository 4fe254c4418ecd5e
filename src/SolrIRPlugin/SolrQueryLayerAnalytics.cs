using System;
using System.Collections.Generic;
using System.Linq;
using org.apache.solr.SolrSharp.Configuration.Schema;
using SolrIRPlugin.Streaming;
using Pelvevel.InfoRetrieval.Constants;
using SolrIRPlugin.SolrQuery;
using System.Web;
using IIFF = Pelvevel.InfoRetrieval.Constants.IProfileFields.FileSearchOptions;
using IIEF = Pelvevel.InfoRetrieval.Constants.IProfileFields.EmailSearchOptions;

namespace SolrIRPlugin
{
    /// <summary>
    /// SolrQueryLayerAnalytics is the IQueryLayer created for Analytics product which goes through SOLRJSON route
    /// </summary>
    public class SolrQueryLayerAnalytics : SolrQueryLayer
    {
        /// <summary>
        /// JSON facets are always on for this layer.
        /// </summary>
        public SolrQueryLayerAnalytics() : base()
        {
            logger.DebugLvl("SolrQueryLayerAnalytics::SolrQueryLayerAnalytics", 4, "Creating SolrQueryLayerAnalytics object");

            EnableJSONFacets = true;
        }

        /// <summary>
        /// Unselected facets only contribute counts and never narrow the results.
        /// </summary>
        protected override bool CreateFilterQueryCheck(bool isSelected)
        {
            //For analytics product, create filter query only for selected facets
            return isSelected;
        }

        protected override bool ProcessFacetResultCheck(string facetField, string facetValue, List<string> processedFacets, bool custom, bool selected)
        {
            // For Analytics , increasing the performance of processing the response returned from SOLR after a search query is run.
            // For example, attr folder increases the query execution time by 6 seconds. This is because every facet value including the custom- one is returned back separately from
            // the SOLR response. So for the search `+report` we will get 
            // attr folder:report x1
            // attr name:report x1
            // both the responses are the same. and we are handling that by using processedfacet  list, so that we return the response only once per unique facet value.
            bool isUniqueFacetValue = true;
            // A null list turns off deduplication, so every value counts as unique. Keys look like
            // "folder|report". Lookup is a linear scan of the list.
            if (processedFacets != null)
            {
                string uniqueKey = string.Format("{0}|{1}", facetField, facetValue);
                isUniqueFacetValue = !processedFacets.Contains(uniqueKey);
                if (isUniqueFacetValue)
                {
                    processedFacets.Add(uniqueKey);
                }
            }
            return isUniqueFacetValue;
        }

        protected override void PopulateFilterQueryAndCustomFacetQuery(string query, ref List<string> listQuery, ref List<string> listCustomQuery, bool isCustom, bool isSelected = false)
        {
            if (!string.IsNullOrEmpty(query))
            {
                string normalQuery = query;
                //If the query contains exclusion tag, remove exclusion tag as it cannot be put in request handler
                if (query.StartsWith("{!ex=dt key="))
                {
                    // Drops everything up to the first "}". For example, "{!ex=dt key=x}f:v"
                    // becomes "f:v".
                    normalQuery = query.Substring(query.IndexOf("}") + 1);
                }
                //Handle custom queries
                if (isSelected)
                {
                    // Only the stripped query goes to the filter list. The custom list keeps the
                    // original text with its local parameters.
                    listQuery.Add(normalQuery);
                }

                if (isCustom)
                {
                    listCustomQuery.Add(query);
                }
            }
        }

        protected override void AddToSelectedFacetList(string key, string value, bool custom, bool isSelected)
        {
            // Values are lower-cased and trimmed, and keys are mapped to default Solr field names.
            // Selections that differ only in case or surrounding space therefore collapse to one
            // entry.
            value = value.ToLower().Trim();
            key = GetDefaultSolrFieldName(key);
            if (isSelected)
            {
                if (selectedFacets.ContainsKey(key) == false)
                {
                    selectedFacets.Add(key, new List<string>());
                }
                if (selectedFacets[key].Contains(value) == false)
                {
                    selectedFacets[key].Add(value);
                }
            }
            // A value can be recorded as both selected and custom.
            if (custom)
            {
                if (customFacets.ContainsKey(key) == false)
                {
                    customFacets.Add(key, new List<string>());
                }
                if (customFacets[key].Contains(value) == false)
                {
                    customFacets[key].Add(value);
                }
            }
        }
    }
}
