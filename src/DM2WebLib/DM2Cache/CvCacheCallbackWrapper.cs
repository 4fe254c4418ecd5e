namespace DM2WebLib.DM2Cache
{
    /// <summary>
    /// Types of the callback called when a cache entry leaves the cache.
    /// </summary>
    public static class CvCacheCallbackWrapper
    {
        /// <summary>
        /// Why an entry left the cache.
        /// </summary>
        public enum CvCacheRemovedReason
        {
            /// <summary>Replaced by a newer value under the same key.</summary>
            Removed,
            /// <summary>Not read within its expiry time.</summary>
            Expired
        }

        /// <summary>
        /// Called with the key, the value and the reason when an entry leaves the cache.
        /// </summary>
        public delegate void CvCacheRemovedCallback(object key, object value, CvCacheRemovedReason reason);
    }
}
