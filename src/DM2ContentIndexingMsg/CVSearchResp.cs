using System.Collections.Generic;

namespace DM2ContentIndexingMsg
{
    /// <summary>
    /// The answer of a search, update or delete job: result items, processing figures, facets and errors.
    /// </summary>
    public class CVSearchResp
    {
        /// <summary>Id of the engine (core) that answered.</summary>
        public string engineid { get; set; }
        /// <summary>Errors of the job; null when there were none.</summary>
        public List<Error> errList { get; set; }
        /// <summary>Facet and stats results.</summary>
        public databrowseMsg.FacetResults facetResults { get; set; }
        /// <summary>Traversal contexts of a federated search.</summary>
        public QueryResultsContextList federatedTraversalContext { get; set; }
        /// <summary>Spelling suggestions for the query keywords.</summary>
        public List<KeywordSuggestion> keywordSuggestions { get; set; }
        /// <summary>Processing figures of the query (hits, offsets, time).</summary>
        public GProcessingInfo proccessingInfo { get; set; }
        /// <summary>Id of the query, written to the logs.</summary>
        public string queryId { get; set; }
        /// <summary>The query text sent to Solr.</summary>
        public string rawQuery { get; set; }
        /// <summary>The result items.</summary>
        public GResultItems searchResult { get; set; }
        /// <summary>Guid text under which a result stream is cached for later pages.</summary>
        public string streamResultsId { get; set; }
    }

    /// <summary>
    /// The answer of a download-center search: packages instead of result items.
    /// </summary>
    public class CVDownloadCenterResp
    {
        /// <summary>Id of the engine (core) that answered.</summary>
        public string engineid { get; set; }
        /// <summary>Facet results.</summary>
        public databrowseMsg.FacetResults facetResults { get; set; }
        /// <summary>Processing figures of the query.</summary>
        public GProcessingInfo proccessingInfo { get; set; }
        /// <summary>The packages found.</summary>
        public GDownloadCenterResultItems searchResult { get; set; }
    }

    /// <summary>
    /// A short answer: errors and a single result text.
    /// </summary>
    public class CVSimpleSearchResp
    {
        /// <summary>Errors of the job; null when there were none.</summary>
        public List<Error> errList { get; set; }
        /// <summary>The result as text (e.g. the total hit count).</summary>
        public string searchResult { get; set; }
    }

    /// <summary>
    /// One error of a job.
    /// </summary>
    public class Error
    {
        /// <summary>Text of the error.</summary>
        public string errLogMessage { get; set; }
        /// <summary>Code of the error; 0 means no error.</summary>
        public int errorCode { get; set; }
    }

    /// <summary>
    /// State of an index job.
    /// </summary>
    public enum SEJobState
    {
        /// <summary>State not known.</summary>
        Unknown,
        /// <summary>Waiting to run or still running.</summary>
        Pending,
        /// <summary>Done: the items are indexed.</summary>
        Indexed,
        /// <summary>The job failed.</summary>
        Failed,
        /// <summary>The job ran out of time.</summary>
        Timeout,
        /// <summary>The job ended with an error.</summary>
        Error
    }

    /// <summary>
    /// The traversal contexts of a federated search.
    /// </summary>
    public class QueryResultsContextList
    {
        /// <summary>One context per searched engine.</summary>
        public List<QueryResultsContext> traversalContextList { get; set; }
    }

    /// <summary>
    /// The traversal context of one engine in a federated search.
    /// </summary>
    public class QueryResultsContext
    {
    }

    /// <summary>
    /// Processing figures of a query.
    /// </summary>
    public class GProcessingInfo
    {
        /// <summary>Offset of the first item returned.</summary>
        public int fromResultOffset { get; set; }
        /// <summary>Number of items asked for.</summary>
        public int pageSize { get; set; }
        /// <summary>The query string.</summary>
        public string queryString { get; set; }
        /// <summary>Id of the search request.</summary>
        public string searchRequestId { get; set; }
        /// <summary>Time the query took, in seconds, as text.</summary>
        public string timeTakenSeconds { get; set; }
        /// <summary>Number of matching items.</summary>
        public long totalHits { get; set; }
        /// <summary>Total size of the matching items.</summary>
        public long totalSize { get; set; }
        /// <summary>Number of items updated.</summary>
        public long updatedRows { get; set; }
        /// <summary>Cursor mark of the next page.</summary>
        public string nextCursorMark { get; set; }
    }

    /// <summary>
    /// The result items of a search.
    /// </summary>
    public class GResultItems
    {
        /// <summary>The items.</summary>
        public List<GResultItem> resultItem { get; set; }
    }

    /// <summary>
    /// The packages of a download-center search.
    /// </summary>
    public class GDownloadCenterResultItems
    {
        /// <summary>The packages.</summary>
        public List<AppMsg.DCPackage> packages { get; set; }
    }

    /// <summary>
    /// Spelling suggestions for one keyword.
    /// </summary>
    public class KeywordSuggestion
    {
        /// <summary>The keyword as written.</summary>
        public string originalString { get; set; }
        /// <summary>The suggested spellings.</summary>
        public List<string> suggestedStrings { get; set; }
    }

    /// <summary>
    /// A tag as the tag names list holds it.
    /// </summary>
    public class Tag
    {
        /// <summary>Full name of the tag.</summary>
        public string fullName { get; set; }
    }

    /// <summary>
    /// Status of a search.
    /// </summary>
    public class CVSearchResult
    {
        /// <summary>
        /// Status codes of a search; the values are those of Solr's responseHeader status.
        /// </summary>
        public enum ESearchStatus
        {
            /// <summary>The search succeeded (Solr status 0).</summary>
            eSrchSucceeded = 0
        }
    }

    /// <summary>
    /// Kind of search a query layer runs.
    /// </summary>
    public enum SearchType
    {
        /// <summary>Browse the index.</summary>
        Browse,
        /// <summary>Suggest searches (AND of the terms).</summary>
        SearchSuggestion,
        /// <summary>Suggest searches (OR of the terms).</summary>
        SearchSuggestion_OR,
        /// <summary>Count the matching items.</summary>
        SearchCount,
        /// <summary>Pass a raw Solr query.</summary>
        Solr,
        /// <summary>Analytics query.</summary>
        AA,
        /// <summary>Count the results.</summary>
        ResultCount,
        /// <summary>Facet results only.</summary>
        FacetResult,
        /// <summary>Results as an RSS feed.</summary>
        RSSFeed,
        /// <summary>Crawl the data.</summary>
        DataCrawler,
        /// <summary>Metadata for a restore.</summary>
        RestoreMetadata,
        /// <summary>Update the matching documents.</summary>
        UPDATEINDEX_DOCS
    }

    /// <summary>
    /// Kind of export.
    /// </summary>
    public enum CVExportSearchType
    {
        /// <summary>Export for an end user.</summary>
        EndUserExport,
        /// <summary>Export of a pivot search.</summary>
        CVPivotSearchExport
    }
}
