using System.Collections.Generic;

namespace databrowseMsg
{
    /// <summary>
    /// Facet and stats results of a search.
    /// </summary>
    public class FacetResults
    {
        /// <summary>Facet results.</summary>
        public List<FacetInfo> facetResult { get; set; }
        /// <summary>Stats results.</summary>
        public List<StatsInfo> statsResult { get; set; }
    }

    /// <summary>
    /// A facet: asked for in a request, filled with counts in a response.
    /// </summary>
    public class FacetInfo
    {
        /// <summary>Field name of the facet.</summary>
        public string name { get; set; }
        /// <summary>Number of values asked for.</summary>
        public int count { get; set; }
        /// <summary>Offset of the first value.</summary>
        public int offset { get; set; }
        /// <summary>Identity of the facet.</summary>
        public FacetIdentity identity { get; set; }
        /// <summary>Advanced options (sub-facets).</summary>
        public FacetInfoAdvOptions advOptions { get; set; }
        /// <summary>Value buckets.</summary>
        public List<StringParameter> stringParameter { get; set; }
        /// <summary>Date buckets.</summary>
        public List<DateParameter> dateParameter { get; set; }
        /// <summary>Range buckets.</summary>
        public List<RangeParameter> rangeParameter { get; set; }
    }

    /// <summary>
    /// Advanced options of a facet.
    /// </summary>
    public class FacetInfoAdvOptions
    {
        /// <summary>Facets computed inside each bucket of the facet.</summary>
        public List<FacetInfo> subFacets { get; set; }
    }

    /// <summary>
    /// Identity of a facet.
    /// </summary>
    public enum FacetIdentity
    {
        /// <summary>No special identity.</summary>
        none = 0
    }

    /// <summary>
    /// A value bucket of a facet.
    /// </summary>
    public class StringParameter
    {
        /// <summary>The value.</summary>
        public string name { get; set; }
        /// <summary>Name to show.</summary>
        public string displayName { get; set; }
        /// <summary>Number of items with the value.</summary>
        public long count { get; set; }
        /// <summary>Least count of a bucket returned.</summary>
        public int minCount { get; set; }
        /// <summary>True when the bucket is selected.</summary>
        public bool selected { get; set; }
        /// <summary>True for a custom bucket.</summary>
        public bool custom { get; set; }
        /// <summary>Sub-facets of the bucket.</summary>
        public List<FacetInfo> subFacets { get; set; }
    }

    /// <summary>
    /// A date bucket of a facet; dates are Unix seconds.
    /// </summary>
    public class DateParameter
    {
        /// <summary>Start date.</summary>
        public int startUnixDate { get; set; }
        /// <summary>End date.</summary>
        public int endUnixDate { get; set; }
        /// <summary>Gap in days.</summary>
        public int gapInDays { get; set; }
        /// <summary>Number of items in the bucket.</summary>
        public long count { get; set; }
        /// <summary>True when the bucket is selected.</summary>
        public bool selected { get; set; }
        /// <summary>True for a custom bucket.</summary>
        public bool custom { get; set; }
        /// <summary>Sub-facets of the bucket.</summary>
        public List<FacetInfo> subFacets { get; set; }
    }

    /// <summary>
    /// A numeric range bucket of a facet.
    /// </summary>
    public class RangeParameter
    {
        /// <summary>Start of the range.</summary>
        public long start { get; set; }
        /// <summary>End of the range.</summary>
        public long end { get; set; }
        /// <summary>Gap of the range.</summary>
        public long gap { get; set; }
        /// <summary>Number of items in the bucket.</summary>
        public long count { get; set; }
        /// <summary>True when the bucket is selected.</summary>
        public bool selected { get; set; }
        /// <summary>True for a custom bucket.</summary>
        public bool custom { get; set; }
        /// <summary>Sub-facets of the bucket.</summary>
        public List<FacetInfo> subFacets { get; set; }
    }
}
