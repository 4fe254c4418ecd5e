namespace Pelvevel.InfoRetrieval.Constants
{
    /// <summary>
    /// Keys of the extra parameters a layer reads with Enum.TryParse (case-sensitive, so commit and
    /// Commit are different keys) and then switches on. A key that names no member makes TryParse
    /// write value 0, so member 0 is "none", which no switch handles: unknown keys reach the
    /// switch's default branch. The other members have no fixed numbers.
    /// </summary>
    public enum EdgeExtendedParams
    {
        none = 0,
        edge_param_unknown,
        Unknown,
        MAX_EXTENDED_PARAM,
        QueryTerms,
        disableQueryLog,
        datasourceFlag,
        datasourceName,
        datasourceTypeName,
        enableExactSearch,
        Commit,
        routingkey,
        CommitChanges,
        CommitBatchSize,
        ADD_VERSION,
        COMMIT_ACTION,
        MAX_VERSIONS,
        UPDATE_FIELDS,
        CURRENT_CORE,
        DROP_ALL_VERSIONS,
        UPDATE_ALL_VERSIONS,
        OPERATION,
        TRANSACTION_ID,
        MODTIME_FIELD_NAME,
        SYNTH_FULL,
        ATOMIC,
        DISABLE_QUERY_LOG,
        INCREASE_TICK,
        SKIP_COPY_FIELDS,
        UPDATE_ROWS,
        CD_HANDLER_OVERRIDE,
        UPDATE_ALL_EXTENTS,
        updateRows,
        cursorMark,
        appenduriparam,
        commit
    }
}
