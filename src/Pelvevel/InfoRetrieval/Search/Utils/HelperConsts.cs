namespace Pelvevel.InfoRetrieval.Search.Utils
{
    /// <summary>
    /// Helper class for fetching defaults
    /// </summary>
    public static class HelperConsts
    {
        // Date time constants
        public const string UnivDateTimePattern = "u";
        /// <summary>
        /// "u" is the .NET universal sortable format, for example 2000-01-02 03:04:05Z, and does
        /// not convert the time zone. "s" is the sortable ISO 8601 format, for example
        /// 2000-01-02T03:04:05, with no zone marker.
        /// </summary>
        public const string DateTimePattern = "s";
    }
}
