/*
 * Mutable holder for one stats facet request: the facet field, its sort field and style, limit,
 * offset and minimum count.
 */
namespace SolrIRPlugin
{
    public class StatsFacetRequestHolder
    {
        private string statsFacetField;
        private string sortField;
        private string sortStyle;
        private long offset;
        private long limit;
        private long minCount;

        public string FacetField
        {
            get { return statsFacetField; }
            set { statsFacetField = value; }
        }

        public string SortField
        {
            get { return sortField; }
            set { sortField = value; }
        }
        
        public string SortStyle
        {
            get { return sortStyle; }
            set { sortStyle = value; }
        }   

        public long Limit
        {
            get { return limit; }
            set { limit = value; }
        }

        public long Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        public long MinCount
        {
            get { return minCount; }
            set { minCount = value; }
        }

        /// <summary>
        /// The limit comes before the offset in the argument list. A null or empty sortstyle is
        /// stored as an empty string, so SortStyle is not null after construction unless it is set
        /// later.
        /// </summary>
        public StatsFacetRequestHolder(string facetField, string sortfield, string sortstyle, long lim, long off, long mincount)
        {
            statsFacetField = facetField;
            sortField = sortfield;
            limit = lim;
            offset = off;
            minCount = mincount;
            sortStyle = !string.IsNullOrEmpty(sortstyle) ? sortstyle : string.Empty;
        }
    }
}
