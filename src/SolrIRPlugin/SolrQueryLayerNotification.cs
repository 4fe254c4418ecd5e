/*
 * Runs a notification search with faceting on three fixed fields. Execute builds the query from
 * the searcher and the instance's query filters, then adds multi-node, facet, paging and field
 * settings. It logs the request and returns the results object built from the builder. A socket
 * failure is rethrown as a SearchServerException built from GetPingFailSolrHosts(). Timeouts and
 * other exceptions are logged and rethrown unchanged.
 */
using SolrIRPlugin.SolrQuery;
using SolrIRPlugin.SolrResults;
using System;
using System.Net.Sockets;
using Constants = Pelvevel.InfoRetrieval.Constants;

namespace SolrIRPlugin
{
    public class SolrQueryLayerNotification : SolrQueryLayer
    {

        public SolrQueryLayerNotification()
        {
        }

        public override Object Execute(DM2ContentIndexingMsg.SearchType type, string queryString, UInt32 pagesize, UInt64 offset)
        {
            DM2SolrSearchResults searchResults = null;
            try
            {
                DM2SolrQueryBuilder queryBuilder = new DM2SolrQueryBuilder(this.solrSearcher, queryString, this.queryFilters);
                this.SetMultiNodeParameters(queryBuilder);

                // SetFacetQuery asks for the default facets on apid, clid and entity_id, which group
                // the notifications by application, client and entity.
                this.SetFacetQuery(queryBuilder);

                this.SetPagingParameters(queryBuilder, pagesize, offset);
                this.AddFields(queryBuilder);

                logger.Error("SolrQueryLayerEntityExtraction::Execute", "Submitting entity extraction query:[{0}?{1}]", queryBuilder.SOLR_SEARCH, queryBuilder.QueryForGETMethod);

                searchResults = new DM2SolrSearchResults(queryBuilder);
            }
            catch (SocketException ex)
            {
                logger.Error("SolrQueryLayerEntityExtraction::Execute", "Server(s) not reachable for query:[{0}]", queryString);
                logger.logException("SolrQueryLayerEntityExtraction::Execute", ex);
                throw new Pelvevel.InfoRetrieval.SearchServerException(GetPingFailSolrHosts());
            }
            catch (Pelvevel.InfoRetrieval.SearchServerTimeoutException ex)
            {
                logger.Error("SolrQueryLayerEntityExtraction::Execute", "Search timed out while executing the query:[{0}]", queryString);
                logger.logException("SolrQueryLayerEntityExtraction::Execute", ex);
                // The bare throw keeps the original stack trace.
                throw;
            }
            catch (Exception ex)
            {
                logger.Error("SolrQueryLayerEntityExtraction::Execute", "Exception while executing the query:[" + queryString + "]");
                logger.logException("SolrQueryLayerEntityExtraction::Execute", ex);
                throw;
            }

            return searchResults;
        }

        /// <summary>
        /// MinCount 1 and Limit 1000 ask for buckets with at least one document, and at most 1000
        /// buckets per field.
        /// </summary>
        protected override void CreateFacetRequest(string s, DM2SolrQueryBuilder queryBuilder)
        {
            var f = new SolrIRPlugin.SolrQuery.DM2SolrFacet(s);
            f.MinCount = 1;
            f.Limit = 1000;
            queryBuilder.AddFacet(f);
        }

        /// <summary>
        /// This does not call the base, so only these three fields are registered here, each with a
        /// null second argument.
        /// </summary>
        protected override void PopulateDefaultFacetFields()
        {
            SetFacetData("apid", null);
            SetFacetData("clid", null);
            SetFacetData("entity_id", null);

        }
    }
}
