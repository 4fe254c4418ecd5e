using System.Collections.Generic;

namespace databrowseMsg
{
    /// <summary>
    /// Statistics of a field: asked for in a request, filled in a response.
    /// </summary>
    public class StatsInfo
    {
        /// <summary>Field the statistics are computed on.</summary>
        public string statsField { get; set; }
        /// <summary>Statistics to return (StatsSortField names or other fields).</summary>
        public List<string> responseFields { get; set; }
        /// <summary>Statistics of the whole field.</summary>
        public Stats statistics { get; set; }
        /// <summary>Statistics per group.</summary>
        public List<StatsGroup> statsGroup { get; set; }
        /// <summary>Statistics per value.</summary>
        public List<StatsStringParameter> stringParameter { get; set; }
        /// <summary>Statistics per date range.</summary>
        public List<StatsDateParameter> dateParameter { get; set; }
        /// <summary>Statistics per numeric range.</summary>
        public List<StatsRangeParameter> rangeParameter { get; set; }
    }

    /// <summary>
    /// Statistic values.
    /// </summary>
    public class Stats
    {
        /// <summary>Count of values.</summary>
        public long count { get; set; }
        /// <summary>Count of items without a value.</summary>
        public long missing { get; set; }
        /// <summary>Count of the duplicate groups above the least count.</summary>
        public long minCountDuplicateCount { get; set; }
        /// <summary>Least value.</summary>
        public double min { get; set; }
        /// <summary>Greatest value.</summary>
        public double max { get; set; }
        /// <summary>Sum.</summary>
        public double sum { get; set; }
        /// <summary>Mean.</summary>
        public double mean { get; set; }
        /// <summary>Standard deviation.</summary>
        public double stddev { get; set; }
        /// <summary>Sum of squares.</summary>
        public double sumOfSquares { get; set; }
        /// <summary>Sum of the duplicate groups above the least count.</summary>
        public double minCountDuplicateSum { get; set; }
        /// <summary>Further statistics by name.</summary>
        public List<CvEntitiesMsg.NameValue> additionalResponse { get; set; }
    }

    /// <summary>
    /// Statistics grouped by the values of a field.
    /// </summary>
    public class StatsGroup
    {
        /// <summary>Field to group by.</summary>
        public string groupName { get; set; }
        /// <summary>Number of groups asked for.</summary>
        public long count { get; set; }
        /// <summary>Offset of the first group.</summary>
        public long offset { get; set; }
        /// <summary>Least count of a group returned.</summary>
        public long minCount { get; set; }
        /// <summary>Number of groups found.</summary>
        public long totalCount { get; set; }
        /// <summary>Field to sort the groups on.</summary>
        public string sortField { get; set; }
        /// <summary>Sort direction.</summary>
        public string sortStyle { get; set; }
        /// <summary>Statistics of the groups above the least count.</summary>
        public Stats minCountStats { get; set; }
        /// <summary>The groups.</summary>
        public List<GroupItem> groupItem { get; set; }
    }

    /// <summary>
    /// One group of a StatsGroup.
    /// </summary>
    public class GroupItem
    {
        /// <summary>Value of the group.</summary>
        public string groupItemName { get; set; }
        /// <summary>Name to show.</summary>
        public string groupItemDisplayName { get; set; }
        /// <summary>Statistics of the group.</summary>
        public Stats statistics { get; set; }
    }

    /// <summary>
    /// Statistics of the items with one value.
    /// </summary>
    public class StatsStringParameter
    {
        /// <summary>The value.</summary>
        public string name { get; set; }
        /// <summary>Field the value belongs to.</summary>
        public string displayName { get; set; }
        /// <summary>Statistics.</summary>
        public Stats statistics { get; set; }
        /// <summary>Statistics per group.</summary>
        public List<StatsGroup> statsGroup { get; set; }
    }

    /// <summary>
    /// Statistics of the items in a date range (Unix seconds).
    /// </summary>
    public class StatsDateParameter
    {
        /// <summary>Start date.</summary>
        public int startUnixDate { get; set; }
        /// <summary>End date.</summary>
        public int endUnixDate { get; set; }
        /// <summary>Gap in days.</summary>
        public int gapInDays { get; set; }
        /// <summary>Field the range belongs to.</summary>
        public string displayName { get; set; }
        /// <summary>Statistics.</summary>
        public Stats statistics { get; set; }
        /// <summary>Statistics per group.</summary>
        public List<StatsGroup> statsGroup { get; set; }
    }

    /// <summary>
    /// Statistics of the items in a numeric range.
    /// </summary>
    public class StatsRangeParameter
    {
        /// <summary>Start of the range.</summary>
        public long start { get; set; }
        /// <summary>End of the range.</summary>
        public long end { get; set; }
        /// <summary>Gap of the range.</summary>
        public long gap { get; set; }
        /// <summary>Field the range belongs to.</summary>
        public string displayName { get; set; }
        /// <summary>Statistics.</summary>
        public Stats statistics { get; set; }
        /// <summary>Statistics per group.</summary>
        public List<StatsGroup> statsGroup { get; set; }
    }

    /// <summary>
    /// Names of the statistics a request may ask for. Only the names count: both spellings the
    /// callers use are members.
    /// </summary>
    public enum StatsSortField
    {
        /// <summary>Least value.</summary>
        MIN,
        /// <summary>Greatest value.</summary>
        MAX,
        /// <summary>Sum.</summary>
        SUM,
        /// <summary>Count of values.</summary>
        COUNT,
        /// <summary>Count of items without a value.</summary>
        MISSING,
        /// <summary>Sum of squares.</summary>
        SUMSQUARE,
        /// <summary>Mean.</summary>
        MEAN,
        /// <summary>Standard deviation.</summary>
        STDDEV,
        /// <summary>Count of values (streaming spelling).</summary>
        Count,
        /// <summary>Count of duplicate groups.</summary>
        DuplicateGroupCount,
        /// <summary>Mean (streaming spelling).</summary>
        mean
    }
}
