namespace Pelvevel.InfoRetrieval
{
    /// <summary>
    /// Log levels passed to EventRecorder.debugLvl.
    /// </summary>
    public static class DebugLvls
    {
        /// <summary>
        /// Errors; the level EventRecorder.Error logs at.
        /// </summary>
        public const int lvlError = 1;

        /// <summary>
        /// Debug detail.
        /// </summary>
        public const int lvlDebug = 5;
    }
}
