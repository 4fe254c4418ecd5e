namespace org.apache.solr.SolrSharp.Query.Parameters
{
    /// <summary>
    /// A field:value query clause.
    /// </summary>
    public class QueryParameter
    {
        /// <summary>
        /// The clause field:value.
        /// </summary>
        public QueryParameter(string field, string value)
        {
            Field = field;
            Value = value;
        }

        /// <summary>
        /// The field.
        /// </summary>
        public string Field { get; private set; }

        /// <summary>
        /// The value, as written into the query.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// "field:value".
        /// </summary>
        public override string ToString()
        {
            return Field + ":" + Value;
        }
    }
}
