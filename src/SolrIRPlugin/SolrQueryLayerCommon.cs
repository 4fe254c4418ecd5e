/*
 * Adapts the shared Solr query layer to the v2 schema by translating field names. When
 * Isv2schema() is true, client names are looked up in PrivateIndexProfileMap, and search-facing
 * names are turned into the schema's searchable variants. Otherwise, or when the map has no entry,
 * each method defers to the base class. Extra parameters are split: the routing key is set here
 * and every other pair goes to the base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvevel.InfoRetrieval;
using Pelvevel.InfoRetrieval.Constants;
using DM2ContentIndexingMsg;
using SolrIRPlugin.SolrQuery;
using SolrIRPlugin.SolrResults;

namespace SolrIRPlugin
{
    public class SolrQueryLayerCommon : SolrQueryLayer
    {

        //These fields are for v2 schema.
        internal Dictionary<string, string> PrivateIndexProfileMap = new Dictionary<string, string>();

        public SolrQueryLayerCommon() : base()
        {
        }



        /// <summary>
        /// Pairs are handled one at a time in input order. A null sequence adds nothing.
        /// </summary>
        protected internal override void HandleExtraParameters(DM2SolrQueryBuilder queryBuilder, IEnumerable<KeyValuePair<string, string>> extraParams)
        {
            if (extraParams != null)
            {
                foreach (KeyValuePair<string, string> keyValuePair in extraParams)
                {
                    Pelvevel.InfoRetrieval.Constants.EdgeExtendedParams eResult = Pelvevel.InfoRetrieval.Constants.EdgeExtendedParams.edge_param_unknown;
                    // Matching is case-sensitive, and numeric strings also parse. On failure
                    // TryParse resets eResult to the enum's zero value, overwriting the initial
                    // assignment.
                    Enum.TryParse(keyValuePair.Key, out eResult);
                    if (eResult == Pelvevel.InfoRetrieval.Constants.EdgeExtendedParams.routingkey)
                    {
                        this.SetRoutingKey(queryBuilder, keyValuePair.Value);
                    }
                    else
                    {
                        // Passes only this non-routingkey entry to the base.
                        base.HandleExtraParameters(queryBuilder, new[] { keyValuePair });
                    }
                }
            }
        }

        protected internal override string GetValueFromIndexProfileMap(string key)
        {
            string result = null;
            if (Isv2schema() && PrivateIndexProfileMap != null && PrivateIndexProfileMap.ContainsKey(key))
            {
                result = PrivateIndexProfileMap[key];
            }
            else
            {
                result = base.GetValueFromIndexProfileMap(key);
            }
            return result;
        }

        /// <summary>
        /// Exact-match requests keep the base name. Other v2 requests get the searchable variant
        /// when a schema is loaded.
        /// </summary>
        protected override string GetQueryFieldName(string field, bool exactMatch = false)
        {
            string fName = base.GetQueryFieldName(field, exactMatch);
            if (Isv2schema() && !exactMatch && solrSearcher != null && solrSearcher.SolrSchema != null)
            {
                fName = solrSearcher.SolrSchema.GetSearchAbleFieldName(fName);
            }

            return fName;
        }

        protected internal override string GetDefaultSolrFieldName(string fieldName, bool searchMode)
        {
            string fName = fieldName;
            // Under v2 the base method is skipped. The name goes through the profile map, which
            // falls back to the base lookup for unknown keys, and in search mode it is then made
            // searchable.
            if (Isv2schema())
            {
                fName = GetValueFromIndexProfileMap(fieldName);
                if (searchMode && solrSearcher != null && solrSearcher.SolrSchema != null)
                {
                    fName = solrSearcher.SolrSchema.GetSearchAbleFieldName(fName);
                }
            }
            else
            {
                fName = base.GetDefaultSolrFieldName(fieldName, searchMode);
            }


            return fName;
        }

        protected internal override string GetFacetQueryFieldName(string s)
        {
            if (Isv2schema() && solrSearcher != null && solrSearcher.SolrSchema != null)
            {
                return solrSearcher.SolrSchema.GetSearchAbleFieldName(s);
            }
            else
            {
                return base.GetFacetQueryFieldName(s);
            }
        }

        protected internal override string GetClientFieldName(string solrFieldName)
        {
            string fName = null;
            if (Isv2schema())
            {
                // When no value matches, FirstOrDefault yields a default pair with a null Key,
                // which the check below sends to the base. If several keys share a value, the
                // first in enumeration order wins.
                fName = PrivateIndexProfileMap.Where(x => x.Value == solrFieldName).FirstOrDefault().Key;
                if (string.IsNullOrWhiteSpace(fName))
                {
                    fName = base.GetClientFieldName(solrFieldName);
                }
            }
            else
            {
                fName = base.GetClientFieldName(solrFieldName);
            }

            return fName;
        }

    }
}
