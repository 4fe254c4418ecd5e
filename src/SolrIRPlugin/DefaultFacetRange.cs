using System;

namespace SolrIRPlugin
{
    /// <summary>
    /// Default buckets of the modified-time and size facets. Each range is a pair [start, end].
    /// </summary>
    public static class DefaultFacetRange
    {
        /// <summary>
        /// One KB-unit gigabyte (1024 * 1024 KB).
        /// </summary>
        private const long GB_IN_KB = 1024 * 1024;

        /// <summary>
        /// Time ranges are taken afresh on each read and count from midnight of the current UTC
        /// day, as the range query expects UTC times.
        /// </summary>
        private static DateTime Today
        {
            get { return DateTime.UtcNow.Date; }
        }

        /// <summary>
        /// Yesterday and today: from midnight a day ago to the end of today.
        /// </summary>
        public static DateTime[] MTM_RANGE1
        {
            get { return new DateTime[] { Today.AddDays(-1), Today.AddDays(1).AddSeconds(-1) }; }
        }

        /// <summary>
        /// The last 7 days, today included.
        /// </summary>
        public static DateTime[] MTM_RANGE2
        {
            get { return new DateTime[] { Today.AddDays(-6), Today.AddDays(1).AddSeconds(-1) }; }
        }

        /// <summary>
        /// The last 30 days, today included.
        /// </summary>
        public static DateTime[] MTM_RANGE3
        {
            get { return new DateTime[] { Today.AddDays(-29), Today.AddDays(1).AddSeconds(-1) }; }
        }

        /// <summary>
        /// The last 365 days, today included.
        /// </summary>
        public static DateTime[] MTM_RANGE4
        {
            get { return new DateTime[] { Today.AddDays(-364), Today.AddDays(1).AddSeconds(-1) }; }
        }

        /// <summary>
        /// Older than 365 days: from the start of Unix time to the end of the day 365 days ago.
        /// </summary>
        public static DateTime[] MTM_RANGE5
        {
            get { return new DateTime[] { Pelvevel.Utils.Helpers.MinimumUnixTime(), Today.AddDays(1).AddSeconds(-1).AddDays(-365) }; }
        }

        /// <summary>
        /// Size in KB from 0 up to 1 GB.
        /// </summary>
        public static readonly string[] SIZE_RANGE1 = { "0", GB_IN_KB.ToString() };

        /// <summary>
        /// Size in KB from 1 GB up to 5 GB.
        /// </summary>
        public static readonly string[] SIZE_RANGE2 = { GB_IN_KB.ToString(), (5 * GB_IN_KB).ToString() };

        /// <summary>
        /// Size in KB from 5 GB up to 10 GB.
        /// </summary>
        public static readonly string[] SIZE_RANGE3 = { (5 * GB_IN_KB).ToString(), (10 * GB_IN_KB).ToString() };

        /// <summary>
        /// Size in KB from 10 GB up, without upper bound ("*").
        /// </summary>
        public static readonly string[] SIZE_RANGE4 = { (10 * GB_IN_KB).ToString(), "*" };
    }
}
