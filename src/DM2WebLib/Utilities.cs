namespace DM2WebLib
{
    /// <summary>
    /// Checks on the application types of indexed items.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Application type of the items of the SharePoint agent.
        /// </summary>
        private const int SharePointAppType = 78;

        /// <summary>
        /// True when the items of this application type come from the SharePoint agent, whose URLs
        /// carry the provider path in front of the site address.
        /// </summary>
        public static bool isSharePointTypeIDA(int appType)
        {
            return appType == SharePointAppType;
        }
    }
}
