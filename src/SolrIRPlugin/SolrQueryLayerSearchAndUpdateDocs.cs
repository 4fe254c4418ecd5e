/*
 * Prepares a search-and-update request. Extended parameters for row count, cursor paging, a raw
 * URL suffix and commit mode become builder settings, and any other parameter is passed to the
 * base handler. Update operations are sent to handler type 22 in place of the base choice.
 */
using SolrIRPlugin.SolrQuery;
using SolrIRPlugin.SolrResults;
using System;
using System.Collections.Generic;
using Constants = Pelvevel.InfoRetrieval.Constants;

namespace SolrIRPlugin
{
    public class SolrQueryLayerSearchAndUpdateDocs : SolrQueryLayer
    {
        protected internal override void HandleExtraParameters(DM2SolrQueryBuilder queryBuilder, IEnumerable<KeyValuePair<string, string>> extraParams)
        {
            if (extraParams != null)
            {
                foreach (KeyValuePair<string, string> keyValuePair in extraParams)
                {
                    Constants.EdgeExtendedParams eResult = Constants.EdgeExtendedParams.edge_param_unknown;
                    Enum.TryParse(keyValuePair.Key, out eResult);
                    switch (eResult)
                    {
                        case Constants.EdgeExtendedParams.updateRows:
                            int nowRows = 0;
                            // A missing or non-numeric value leaves nowRows at 0, so updateRows=0
                            // is still sent.
                            Int32.TryParse(keyValuePair.Value, out nowRows);
                            queryBuilder.AddSearchParameter("updateRows", nowRows.ToString());
                            break;
                        case Constants.EdgeExtendedParams.cursorMark:
                            queryBuilder.AddSearchParameter("cursorMark", keyValuePair.Value);
                            break;
                        case Constants.EdgeExtendedParams.appenduriparam:
                            // The value is kept whole on the builder rather than added as a search
                            // parameter.
                            queryBuilder.AppendUrlParam = keyValuePair.Value;
                            break;
                        case Constants.EdgeExtendedParams.commit:
                            bool doHardCommit = false;
                            // Boolean.TryParse accepts "true" in any letter case. Any other value,
                            // including an unparseable one, selects a soft commit, so exactly one
                            // of commit or softCommit is always added.
                            Boolean.TryParse(keyValuePair.Value, out doHardCommit);
                            if (doHardCommit)
                            {
                                // true.ToString() yields "True", hence ToLower to send "true".
                                queryBuilder.AddSearchParameter("commit", true.ToString().ToLower());
                            }
                            else
                            {
                                queryBuilder.AddSearchParameter("softCommit", true.ToString().ToLower());
                            }
                            break;
                        default:
                            // Only the current unrecognised pair goes to the base.
                            base.HandleExtraParameters(queryBuilder, new[] { keyValuePair });
                            break;
                    }
                }
            }
        }
        protected override int GetHanlderType(SolrOperationType type)
        {
            int handlerType = 0;
            if (type == SolrOperationType.Update)
            {
                handlerType = 22;
            }
            else
            {
                handlerType = base.GetHanlderType(type);
            }
            return handlerType;
        }
    }
}
