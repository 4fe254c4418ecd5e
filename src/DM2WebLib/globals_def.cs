namespace DM2WebLib
{
    /// <summary>
    /// Shared definitions of the messaging items.
    /// </summary>
    public static class globals_def
    {
        /// <summary>
        /// Importance of a mail item (GEMailResult.importance).
        /// </summary>
        public enum cimapiPriority
        {
            CIMAPI_PRIO_LOW = 0,
            CIMAPI_PRIO_NORMAL = 1,
            CIMAPI_PRIO_HIGH = 2
        }
    }
}
