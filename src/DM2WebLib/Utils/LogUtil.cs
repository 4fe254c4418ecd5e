namespace DM2WebLib.Utils
{
    /// <summary>
    /// Gives the shared logger of the plug-in.
    /// </summary>
    public static class LogUtil
    {
        private static readonly EvDebugDM2Wrapper logger = new EvDebugDM2Wrapper();

        /// <summary>
        /// The shared logger; never null. Raising its LogLevel raises it for every user.
        /// </summary>
        public static EvDebugDM2Wrapper getLogger()
        {
            return logger;
        }
    }
}
