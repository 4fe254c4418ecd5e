/*
 * Query layer for Exchange indices on edge. It turns on special-character escaping, maps only
 * insert, delete and update operations to handlers, and accepts a smaller set of extended
 * parameters than the edge file layer, adding UPDATE_ROWS. Unhandled keys go to
 * SolrQueryLayerCommon one pair at a time. Replies are fully parsed only for select and
 * content-index update handlers; every other handler reports just the row count.
 */
using Pelvevel.InfoRetrieval.Constants;
using DistributedIndexServer.ServeFragment;
using SolrIRPlugin.SolrQuery;
using SolrIRPlugin.SolrResults;
using System.Collections.Generic;
using DM2ContentIndexingMsg;

namespace SolrIRPlugin
{
    /// <summary>
    /// Class to manage Exchange indices query on edge.
    /// </summary>
    public class SolrQueryLayerExchangeIdx : SolrQueryLayerCommon
    {
        /// <summary>
        /// This runs for every Exchange layer, including the cloud subclasses that inherit this
        /// constructor.
        /// </summary>
        public SolrQueryLayerExchangeIdx()
        {
            this.EscapeSpecialCharacters = true;
        }

        /// <summary>
        /// Transaction, PruneVersions and any other type not listed give CHND_INVALID.
        /// </summary>
        protected override int GetHanlderType(SolrQueryLayer.SolrOperationType type) 
        {
            int handlerType = (int)HandlerType.CHND_INVALID;
            switch (type)
            {
                case SolrOperationType.Insert:
                    handlerType = (int)HandlerType.CHND_UPDATE_V2;
                    break;
                case SolrOperationType.Delete:
                    handlerType = (int)HandlerType.CHND_WRITE_DELETE;
                    break;
                case SolrOperationType.Update:
                    handlerType = (int)HandlerType.CHND_UPDATE_CONTENTINDEX_V2;
                    break;
            }

            return handlerType;
        }

        /// <summary>
        /// Extended solr params
        /// </summary>
        protected internal override void HandleExtraParameters(
            DM2SolrQueryBuilder queryBuilder, IEnumerable<KeyValuePair<string, string>> extraParams)
        {
            // Each TryParse below overwrites these locals, so an unparsable number becomes 0; for
            // example updateRows=x sends updateRows=0.
            bool addVersion = false;
            bool commitAction = false;
            int maxVersions = -1;
            int updateRows = 0;
            # region HandleExtraParameters
            if (extraParams != null)
            {
                foreach (var keyValuePair in extraParams)
                {
                    var extendedParamKey = EdgeExtendedParams.MAX_EXTENDED_PARAM;
                    System.Enum.TryParse(keyValuePair.Key, out extendedParamKey);
                    // Keys are matched case-sensitively against EdgeExtendedParams names, and only
                    // five of them are handled here.
                    switch (extendedParamKey)
                    {
                        case EdgeExtendedParams.ADD_VERSION:
                            bool.TryParse(keyValuePair.Value, out addVersion);
                            queryBuilder.AddSearchParameter("addversion", addVersion.ToString().ToLower());
                            break;
                        case EdgeExtendedParams.COMMIT_ACTION:
                            bool.TryParse(keyValuePair.Value, out commitAction);
                            // True sends commit=true, while false or an unparsable value sends
                            // softCommit=true.
                            if (commitAction)
                            {
                                queryBuilder.AddSearchParameter("commit", true.ToString().ToLower());
                            }
                            else
                            {
                                queryBuilder.AddSearchParameter("softCommit", true.ToString().ToLower());
                            }
                            break;
                        case EdgeExtendedParams.MAX_VERSIONS:
                            int.TryParse(keyValuePair.Value, out maxVersions);
                            queryBuilder.AddSearchParameter("maxversions", maxVersions.ToString());
                            break;
                        case EdgeExtendedParams.DROP_ALL_VERSIONS:
                            bool dropAllVersions = false;
                            bool.TryParse(keyValuePair.Value, out dropAllVersions);
                            // The flag is sent only as lowercase true, and nothing is sent
                            // otherwise.
                            if (dropAllVersions)
                            {
                                queryBuilder.AddSearchParameter("dropallversions", true.ToString().ToLower());
                            }
                            break;
                        case EdgeExtendedParams.UPDATE_ROWS:
                            int.TryParse(keyValuePair.Value, out updateRows);
                            queryBuilder.AddSearchParameter("updateRows", updateRows.ToString());
                            break;
                        default:
                            // The base receives only the key not handled here.
                            base.HandleExtraParameters(queryBuilder, new[] { keyValuePair });
                            break;
                    }
                }
            }
            // This is added once after the loop, even when no parameters were given.
            queryBuilder.AddSearchParameter("disableAtomicCheck", true.ToString().ToLower());
            #endregion
        }

        public override CVSearchResp CreateSearchResponse(DM2SolrQueryBuilder queryBuilder, DM2SolrSearchResults solrResults)
        {
            // Unlike the edge layer, which fully parses tail-log replies, this layer fully parses
            // content-index update V2 replies.
            if (queryBuilder.QueryHandlerType == (int)HandlerType.CHND_SELECT
                || (queryBuilder.QueryHandlerType == (int)HandlerType.CHND_UPDATE_CONTENTINDEX_V2))
            {
                return base.CreateSearchResponse(queryBuilder, solrResults);
            }

            var retVal = new CVSearchResp
            {
                proccessingInfo = new GProcessingInfo
                {
                    totalHits = solrResults.Rows
                }
            };

            return retVal;
        }
    }
}
