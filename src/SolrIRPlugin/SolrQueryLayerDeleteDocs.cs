/*
 * Turns the update-documents flow of its base class into a document delete. It sends
 * operationtype=deletedocs in place of the update parameters and reads the outcome as updated and
 * total counts. The result is reported as a search response carrying exactly one Error entry.
 */
using SolrIRPlugin.SolrQuery;
using SolrIRPlugin.SolrResults;
using System.Collections.Generic;
using Pelvevel.InfoRetrieval;
using DM2ContentIndexingMsg;
using ErrorMessageFramework.ErrorCode;

namespace SolrIRPlugin
{
    public class SolrQueryLayerDeleteDocs : SolrQueryLayerUpdateDocs
    {
        /// <summary>
        /// Unlike the base, this adds no fieldname or newvalue, so a delete needs no newvalue
        /// extended parameter.
        /// </summary>
        protected override void AddUpdateDocsQueryParameters(DM2SolrQueryBuilder queryBuilder)
        {
            queryBuilder.AddSearchParameter("operationtype", "deletedocs");
        }

        protected override CVSearchResp ExecuteUpdateRequest(DM2SolrQueryBuilder queryBuilder)
        {
            DM2SolrUpdateResults solrResults = new DM2SolrUpdateResults(queryBuilder);
            logger.Error("SolrQueryLayerDeleteDocs::ExecuteUpdateRequest", "Deleted [{0}/{1}] documents, ErrorMessage:[{2}]", solrResults.UpdatedResults, solrResults.TotalResults, solrResults.ErrorMessage);

            return this.CreateSearchResponse(queryBuilder, solrResults);
        }
        /// <summary>
        /// Checks run in order: a Solr error message wins, then zero matched documents, then a
        /// summary of the counts. totalHits always carries the total.
        /// </summary>
        public CVSearchResp CreateSearchResponse(DM2SolrQueryBuilder queryBuilder, DM2SolrUpdateResults solrResults)
        {
            CVSearchResp resp = new CVSearchResp
            {
                proccessingInfo = new GProcessingInfo()
            };
            resp.proccessingInfo.totalHits = solrResults.TotalResults;

            resp.errList = new List<Error>();
            Error errInst = new Error();

            resp.errList.Add(errInst);
            if (!string.IsNullOrEmpty(solrResults.ErrorMessage))
            {
                errInst.errorCode = ErrorCodeConstants.SEARCH_ERROR_CODES.QUERY_EXECUTION_FAILED;
                errInst.errLogMessage = solrResults.ErrorMessage;
            }
            else if (solrResults.TotalResults == 0)
            {
                errInst.errorCode = ErrorCodeConstants.ERASE_DELETE_ERROR_CODES.SELECTED_DOCUMENTS_NOT_FOUND_FOR_ADMIN_DELETE;
                errInst.errLogMessage = "Selected email(s) not found. Please try refreshing your search results page";
            }
            else
            {
                errInst.errorCode = ErrorCodeConstants.CUTOM_ERROR_VALUE;
                // With 5 updated of 7 total, this gives "9912CV0X125CV0X127".
                errInst.errLogMessage = string.Format("{0}{1}{2}{1}{3}", 9912, "CV0X12", solrResults.UpdatedResults, solrResults.TotalResults);
            }

            return resp;
        }

    }
}
