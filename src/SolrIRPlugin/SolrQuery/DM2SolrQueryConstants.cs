namespace SolrIRPlugin.SolrQuery
{
    /// <summary>
    /// Handler numbers and log levels of the query layer.
    /// </summary>
    public static class DM2SolrQueryConstants
    {
        /// <summary>
        /// Handler numbers given to DM2SolrQueryBuilder; QueryBuilder maps each to its request path
        /// (browse, update/commit, dbrowse, populate, statementsearch).
        /// </summary>
        public enum RequestHandlers
        {
            browse = 2,
            commit = 6,
            dbrowse = 7,
            populate = 8,
            statementsearch = 10
        }

        /// <summary>
        /// Log levels (lower = more important) passed to the logger.
        /// </summary>
        public enum LogLevel
        {
            Alert = 1,
            SolrNormal = 3,
            SolrVerbose = 5,
            SolrAltVerbose = 10,
            Debug = 20
        }
    }
}
