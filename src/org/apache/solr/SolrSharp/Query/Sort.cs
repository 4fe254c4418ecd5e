namespace org.apache.solr.SolrSharp.Query
{
    /// <summary>
    /// One sort clause.
    /// </summary>
    public class Sort
    {
        private readonly SortOrder order;

        /// <summary>
        /// Sorts on field in the given order.
        /// </summary>
        public Sort(string field, SortOrder order)
        {
            SortField = field;
            this.order = order;
        }

        /// <summary>
        /// The field sorted on.
        /// </summary>
        public string SortField { get; private set; }

        /// <summary>
        /// The clause as sent: "field+asc" or "field+desc" ('+' is the form-encoded space).
        /// </summary>
        public override string ToString()
        {
            return SortField + (order == SortOrder.Ascending ? "+asc" : "+desc");
        }
    }
}
