namespace DistributedIndexServer.ServeFragment
{
    /// <summary>
    /// Handler numbers of the index server's request handlers. They share the number space of the
    /// handler numbers QueryBuilder maps to request paths (select = 0; the literal numbers 1-22 and
    /// DM2SolrQueryConstants.RequestHandlers take the others).
    /// </summary>
    public enum HandlerType
    {
        /// <summary>
        /// No handler for the operation; such a request goes to select.
        /// </summary>
        CHND_INVALID = -1,
        CHND_SELECT = 0,
        CHND_UPDATE = 30,
        CHND_UPDATE_V2 = 31,
        CHND_WRITE_DELETE = 32,
        CHND_UPDATE_CONTENTINDEX = 33,
        CHND_UPDATE_CONTENTINDEX_V2 = 34,
        CHND_PRUNEVERSIONS = 35,
        CHND_PRUNEVERSIONS_V2 = 36,
        CHND_PRUNEVERSIONS_V3 = 37,
        CHND_APPEND_TO_TRANSACTION = 38,
        CHND_APPEND_TO_TRANSACTION_V2 = 39,
        CHND_TAIL_LOG = 40
    }
}
