namespace org.apache.solr.SolrSharp.Query.Parameters
{
    /// <summary>
    /// A range clause field:[start TO end]; '*' is an open end.
    /// </summary>
    public class RangeQueryParameter
    {
        private readonly string field;
        private readonly string start;
        private readonly string end;
        private readonly bool exclusiveStart;
        private readonly bool exclusiveEnd;

        /// <summary>
        /// The range from start to end; an exclusive end is written with a curly bracket.
        /// </summary>
        public RangeQueryParameter(string field, string start, string end, bool exclusiveStart, bool exclusiveEnd)
        {
            this.field = field;
            this.start = start;
            this.end = end;
            this.exclusiveStart = exclusiveStart;
            this.exclusiveEnd = exclusiveEnd;
        }

        /// <summary>
        /// The range part without brackets, "start TO end" (the key a query facet on the range
        /// comes back under).
        /// </summary>
        public static string FormatString(string start, string end)
        {
            return start + " TO " + end;
        }

        /// <summary>
        /// "field:[start TO end]", with '{' / '}' on exclusive ends.
        /// </summary>
        public override string ToString()
        {
            return field + ":" + (exclusiveStart ? "{" : "[") + FormatString(start, end) + (exclusiveEnd ? "}" : "]");
        }
    }
}
