namespace org.apache.solr.SolrSharp.Query
{
    /// <summary>
    /// A facet request; subclasses render their request parameters.
    /// </summary>
    public abstract class Facet
    {
        /// <summary>
        /// A facet without a field.
        /// </summary>
        protected Facet()
        {
        }

        /// <summary>
        /// A facet on field.
        /// </summary>
        protected Facet(string field)
        {
            Field = field;
        }

        /// <summary>
        /// The field faceted on; null or empty for none.
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// Maximum number of values; 0 = not sent, -1 = no limit.
        /// </summary>
        public int Limit { get; set; }

        /// <summary>
        /// Also return values with a zero count.
        /// </summary>
        public bool DisplayZeros { get; set; }

        /// <summary>
        /// Also return the count of documents without a value.
        /// </summary>
        public bool DisplayMissing { get; set; }

        /// <summary>
        /// The facet's request parameters, "name=urlencodedvalue&amp;..." without a leading '&amp;'.
        /// </summary>
        public abstract string UrlParameters { get; }
    }
}
