namespace org.apache.solr.SolrSharp.Query.Parameters
{
    /// <summary>
    /// Query text used as given.
    /// </summary>
    public class RawQueryParameter
    {
        private readonly string rawText;

        /// <summary>
        /// Wraps rawText.
        /// </summary>
        public RawQueryParameter(string rawText)
        {
            this.rawText = rawText;
        }

        /// <summary>
        /// The text unchanged.
        /// </summary>
        public override string ToString()
        {
            return rawText;
        }
    }
}
