/*
 * Query layer for review-set Solr searches. It registers tagGuid and topicTag_ss facets ahead of
 * the base defaults. It builds the tagGuid facet as a terms facet over the user tags given in the
 * extended parameters. It reads tag history, content id and view-source URL from result documents.
 * It also adjusts search parameters for explicit sorts and query expansion. Each override hands
 * anything it does not handle to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Pelvevel.InfoRetrieval.Constants;
using SolrIRPlugin.SolrQuery;
using DM2ContentIndexingMsg;

namespace SolrIRPlugin
{
    public class SolrQueryLayerRSOLR : SolrQueryLayer
    {
        protected override void PopulateDefaultFacetFields()
        {

            // Set before base.PopulateDefaultFacetFields, so the two review facets are registered
            // ahead of the defaults.
            SetFacetData("tagGuid", null);
            SetFacetData("topicTag_ss", null);

            base.PopulateDefaultFacetFields();
        }

        protected override void CreateFacetRequest(string s, DM2SolrQueryBuilder queryBuilder)
        {

            // Example: UserTagToSearch holding a and b gives {!terms=a,b}. With the key absent,
            // the facet is skipped with a log entry; with a null or empty list, it is skipped
            // silently. Either way the method returns without reaching the base.
            string parameterValue = string.Empty;
            //It is an aggregate field
            if (s == "tagGuid")
            {
                if (ExtendedSearchParameters.ContainsKey(ExtendedParams.UserTagToSearch.ToString()))
                {
                    List<string> aggregateFields = ExtendedSearchParameters[ExtendedParams.UserTagToSearch.ToString()];
                    if (aggregateFields != null && aggregateFields.Any())
                    {
                        parameterValue = String.Format("{{!terms={0}}}", String.Join<string>(",", aggregateFields));
                        CreateDefaultFacetRequest(s.Substring(0, "tagGuid".Length), parameterValue, queryBuilder);
                    }
                }
                else
                {
                    logger.DebugLvl("CreateFacetRequest", 5, "UserTag is not populated. Skipping the Tagguid facet for review set");
                }
                return;
            }
            base.CreateFacetRequest(s, queryBuilder);
        }

        protected override bool PopulateGeneralItems(XmlNode childNode, string propName, string propValue, GResultItem resultItem)
        {
            // Starts true, so tagHistory, contentid and viewsourceurl report handled even when the
            // tag history is blank or fails to parse; only the default branch takes the base's
            // answer.
            bool catched = true;
            switch (propName)
            {               
                case "tagHistory":
                    if (String.IsNullOrWhiteSpace(propValue))
                        break;
                    var xdoc = new XmlDocument();
                    try
                    {
                        // Wrapping the inner XML in a HistoryList root lets several sibling
                        // elements parse as one document; a parse failure is logged with the
                        // content id and the item keeps no tag history.
                        xdoc.LoadXml(String.Format("{0}{1}{2}", "<HistoryList>", childNode.InnerXml, "</HistoryList>"));

                        #region Setup customProperties for taghistory
                        if (resultItem.customProperties == null)
                            resultItem.customProperties = new DM2ContentIndexingMsg.NameValueMaps();
                        
                        if(resultItem.customProperties.nameValues == null)
                            resultItem.customProperties.nameValues = new List<NameValueMap>();

                        NameValueMap customValueToAdd = new NameValueMap()
                        {
                            name = "TAGHISTORY",                            
                            values = new List<string>()
                        };
                        #endregion

                        // Every str element at any depth becomes one TAGHISTORY value, in document
                        // order; with none found no entry is added, though empty customProperties
                        // may already have been created.
                        var historyNodes = xdoc.SelectNodes("//str");

                        
                        
                        if (historyNodes != null && historyNodes.Count > 0)
                        {
                            foreach (XmlNode node in historyNodes)
                            {
                                customValueToAdd.values.Add(node.InnerText);
                            }
                            resultItem.customProperties.nameValues.Add(customValueToAdd);
                        }
                    }
                    catch(Exception e)
                    {
                        logger.Error("SolrQueryLayerRSOLR:PopulateGeneralItems", "Exception when evaluating tag history:[{0}] for contentid:[{1}]", e.Message, resultItem.documentId);
                    }
                    break;

                case "contentid":
                    resultItem.documentId = propValue;
                    break;
                case "viewsourceurl":
                    resultItem.viewsourceurl = propValue;
                    break;
                
                default:
                    catched = base.PopulateGeneralItems(childNode, propName, propValue, resultItem);
                    break;
            }
            return catched;
        }

        /// <summary>
        /// Sets search parameters
        /// </summary>
        /// <param name="queryBuilder"></param>
        protected override void SetSearchParameters(DM2SolrQueryBuilder queryBuilder)
        {
            base.SetSearchParameters(queryBuilder);
            // Explicit sorts, added by the base class from SortFields, turn off score sorting.
            if (queryBuilder.Sorts != null && queryBuilder.Sorts.Length > 0)
            {
                // Checked after base.SetSearchParameters, because the sorts only exist once the
                // base has added them.
                queryBuilder.DisableSortByScore = true;
            }
            if (ExtendedSearchParameters.ContainsKey(ExtendedParams.ExpandQuery.ToString()))
            {
                // Expansion is switched off only when the ExpandQuery list holds exactly the
                // string bool.ToString gives for false, "False"; any other values leave the
                // parameter unset.
                if (ExtendedSearchParameters[ExtendedParams.ExpandQuery.ToString()].Contains(false.ToString()))
                { 
                    queryBuilder.AddSearchParameter("expandquery", "false"); 
                }
            }  
        }
    }
}
