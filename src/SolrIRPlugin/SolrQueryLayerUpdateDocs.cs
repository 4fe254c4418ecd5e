/*
 * Runs an update of indexed documents through Solr. Filters collected by BuildQueryFilter are
 * ANDed with the caller's query, and the request is built with the usual paging, facet, stats and
 * extended settings plus update-specific parameters. ExecuteUpdateRequest then sends it.
 * Subclasses change the operation by overriding AddUpdateDocsQueryParameters and
 * ExecuteUpdateRequest. The generic Execute routes the UPDATEINDEX_DOCS search type to the typed
 * overload and reduces its response to a hit-count string and error list; other types go to the
 * base layer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolrIRPlugin.SolrQuery;
using Pelvevel.InfoRetrieval;
using HandlerTypes = Pelvevel.InfoRetrieval.Constants.HandlerTypes;
using DM2ContentIndexingMsg;
using System.Net.Sockets;
using SolrIRPlugin.SolrResults;

namespace SolrIRPlugin
{
    public class SolrQueryLayerUpdateDocs : SolrQueryLayer
    {
        /// <summary>
        /// Clauses accumulate across BuildQueryFilter calls and are never cleared, so one instance
        /// keeps every filter it has been given; query strings are not stored.
        /// </summary>
        private List<string> qEraseDocsFilter;
        public SolrQueryLayerUpdateDocs()
        {
            logger.DebugLvl("SolrQueryLayerEraseDocs::SolrQueryLayerEraseDocs", 4, "Creating SolrQueryLayerEraseDocs object", Array.Empty<object>());
            qEraseDocsFilter = new List<string>();
        }

        /// <summary>
        /// Parses the filter through a query builder, URL-decodes the resulting query text as UTF-8
        /// and stores it, so the clause is held in decoded form.
        /// </summary>
        public override void BuildQueryFilter(string qFilter)
        {
            DM2SolrQueryBuilder qFilterObj = new DM2SolrQueryBuilder(solrSearcher, qFilter, true);
            string encodedQueryFilter = System.Web.HttpUtility.UrlDecode(qFilterObj.Query.ToString(), Encoding.UTF8);

            qEraseDocsFilter.Add(encodedQueryFilter);
        }

        public override object Execute(DM2ContentIndexingMsg.SearchType type, string queryString, UInt32 pagesize = 20, ulong offset = 0)
        {
            object result = null;
            if (type != SearchType.UPDATEINDEX_DOCS)
            {
                result = base.Execute(type, queryString, pagesize, offset);
            }
            else
            {
                try
                {
                    CVSimpleSearchResp ret = new CVSimpleSearchResp();
                    // Failures inside this call are logged there first, so the handlers below log
                    // them again. A socket failure arrives here already turned into a
                    // SearchServerException.
                    CVSearchResp response = Execute(queryString, pagesize, offset);
                    ret.searchResult = response.proccessingInfo.totalHits.ToString();
                    ret.errList = response.errList;
                    result = ret;
                }
                catch (SocketException ex)
                {
                    logger.Error("SolrQueryLayerUpdateDocs::Execute", "Server(s) not reachable for query:[{0}]", queryString);
                    logger.logException("SolrQueryLayerUpdateDocs::Execute", ex);
                    throw new SearchServerException(GetPingFailSolrHosts());
                }
                catch (SearchServerTimeoutException ex)
                {
                    logger.Error("SolrQueryLayerUpdateDocs::Execute", "Search timed out while executing the query:[{0}]", queryString);
                    logger.logException("SolrQueryLayerUpdateDocs::Execute", ex);
                    throw;
                }
                catch (Exception ex)
                {
                    logger.Error("SolrQueryLayerUpdateDocs::Execute", "Exception while executing the query:[" + queryString + "]");
                    logger.logException("SolrQueryLayerUpdateDocs::Execute", ex);
                    throw;
                }
            }

            return result;
        }
    
       
        /// <summary>
        /// Returns the response from ExecuteUpdateRequest. Socket failures become a
        /// SearchServerException, and timeouts and other errors are logged and rethrown.
        /// </summary>
        public override CVSearchResp Execute(string queryString, UInt32 pagesize = 20, ulong offset = 0)
        {
            CVSearchResp response = null;
            try
            {
                // Copies the stored filters so that adding this query does not grow
                // qEraseDocsFilter. For example, filters a:1 and b:2 with query c:3 give three
                // clauses joined by AND.
                List<string> queryClauses = new List<string>(qEraseDocsFilter);
                queryClauses.Add(queryString);

                // queryString is reassigned, so the error handlers below log the combined query
                // when a failure occurs after this point.
                queryString = BuildQuery(queryClauses, QueryOperator.AND);
                
                SolrQuery.DM2SolrQueryBuilder queryBuilder = new SolrQuery.DM2SolrQueryBuilder(solrSearcher, queryString, queryFilters, 3);
                SetPagingParameters(queryBuilder, pagesize, offset);
                SetSearchParameters(queryBuilder);
                SetMultiNodeParameters(queryBuilder);
                SetFacetQuery(queryBuilder);
                SetStatsQuery(queryBuilder);
                SetExtendedParameters(queryBuilder);
                // This is an overridable hook: the base sends a cistate update, and the delete
                // subclass sends a delete.
                this.AddUpdateDocsQueryParameters(queryBuilder);

                // Added unconditionally on every update request.
                queryBuilder.AddSearchParameter("commit", true.ToString().ToLower());
                logger.Error("SolrQueryLayerUpdateDocs::Execute", "Submitting Delete query:[{0}?{1}]", queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod);

                response = this.ExecuteUpdateRequest(queryBuilder);
            }
            catch (SocketException ex)
            {
                logger.Error("SolrQueryLayerUpdateDocs::Execute", "Server(s) not reachable for query:[{0}]", queryString);
                logger.logException("SolrQueryLayerUpdateDocs::Execute", ex);
                throw new SearchServerException(GetPingFailSolrHosts());
            }
            catch (SearchServerTimeoutException ex)
            {
                logger.Error("SolrQueryLayerUpdateDocs::Execute", "Search timed out while executing the query:[{0}]", queryString);
                logger.logException("SolrQueryLayerUpdateDocs::Execute", ex);
                throw;
            }
            catch (Exception ex)
            {
                logger.Error("SolrQueryLayerUpdateDocs::Execute", "Exception while executing the query:[" + queryString + "]");
                logger.logException("SolrQueryLayerUpdateDocs::Execute", ex);
                throw;
            }
            return response;
        }

        /// <summary>
        /// The default path reads the reply as search results and converts it through
        /// CreateSearchResponse. The delete subclass replaces this to read update counts.
        /// </summary>
        protected virtual CVSearchResp ExecuteUpdateRequest(DM2SolrQueryBuilder queryBuilder)
        {
            DM2SolrSearchResults solrResults = new DM2SolrSearchResults(queryBuilder);
            return this.CreateSearchResponse(queryBuilder, solrResults);
        }

        /// <summary>
        /// Sets the cistate field to the first value given for the newvalue extended parameter.
        /// </summary>
        protected virtual void AddUpdateDocsQueryParameters(DM2SolrQueryBuilder queryBuilder)
        {
            queryBuilder.AddSearchParameter("operationtype", "update");
            queryBuilder.AddSearchParameter("fieldname", "cistate");
            queryBuilder.AddSearchParameter("newvalue", ExtendedSearchParameters[Pelvevel.InfoRetrieval.Constants.ExtendedParams.newvalue.ToString()][0]);

        }
    }
}
