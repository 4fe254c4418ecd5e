namespace Pelvevel.InfoRetrieval.Constants
{
    /// <summary>
    /// Application types of indexed items (the index field of GResultItem.appType).
    /// </summary>
    public enum CvApplicationTypes
    {
        /// <summary>
        /// Archiver whose items are identified by their turbo GUID.
        /// </summary>
        CV_VICTORIA_ARCHIVER = 1000
    }
}
