namespace DM2WebLib
{
    /// <summary>
    /// Holds the log levels that SolrQueryLayer.StreamingAndExport.cs imports with "using static".
    /// </summary>
    public static class InfoRetrievalProxy
    {
        /// <summary>
        /// Log levels passed as uint to EvDebugDM2Wrapper.DebugLvl; lower is more important.
        /// </summary>
        public enum EvDebugLevel : uint
        {
            Info = 2,
            Debug = 10
        }
    }
}
