namespace org.apache.solr.SolrSharp.Configuration.Schema
{
    /// <summary>
    /// One copy-field rule of the loaded schema. A side that is not a plain schema field (a glob
    /// pattern) is null.
    /// </summary>
    public class SolrCopyField
    {
        internal SolrCopyField(SolrField sourceField, SolrField destinationField)
        {
            SourceField = sourceField;
            DestinationField = destinationField;
        }

        /// <summary>
        /// The field copied from.
        /// </summary>
        public SolrField SourceField { get; private set; }

        /// <summary>
        /// The field copied to.
        /// </summary>
        public SolrField DestinationField { get; private set; }
    }
}
