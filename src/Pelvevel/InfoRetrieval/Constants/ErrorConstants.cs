using ErrorMessageFramework.ErrorCode;

namespace Pelvevel.InfoRetrieval.Constants
{
    /// <summary>
    /// Error codes the query layers report themselves.
    /// </summary>
    public class ErrorConstants
    {
        public enum InterConstants
        {
            /// <summary>
            /// Some search servers did not answer the ping; the results are partial.
            /// </summary>
            PingFailedForSolrHost = ErrorCodeConstants.SEARCH_ERROR_CODES.SEARCH_SERVER_DOWN_PARTIAL
        }
    }
}
