using org.apache.solr.SolrSharp.Configuration.Schema;

namespace org.apache.solr.SolrSharp.Query.Highlights
{
    /// <summary>
    /// Highlighting of one schema field (sent as f.&lt;field&gt;.hl.*).
    /// </summary>
    public class HighlightParameter
    {
        /// <summary>
        /// Highlighting of field; a null field is not sent.
        /// </summary>
        public HighlightParameter(SolrField field)
        {
            SolrField = field;
        }

        /// <summary>
        /// The field highlighted.
        /// </summary>
        public SolrField SolrField { get; private set; }

        /// <summary>
        /// Markup before a highlighted term (hl.simple.pre).
        /// </summary>
        public string SimplePreText { get; set; }

        /// <summary>
        /// Markup after a highlighted term (hl.simple.post).
        /// </summary>
        public string SimplePostText { get; set; }

        /// <summary>
        /// Number of snippets (hl.snippets); 0 = not sent.
        /// </summary>
        public int Snippets { get; set; }

        /// <summary>
        /// Merge adjacent fragments (hl.mergeContiguous).
        /// </summary>
        public bool MergeContiguous { get; set; }
    }
}
