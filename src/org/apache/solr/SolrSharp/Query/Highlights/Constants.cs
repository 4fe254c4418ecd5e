/*
 * Formatter and fragmenter choices used to configure search result highlighting.
 */
namespace org.apache.solr.SolrSharp.Query.Highlights {
    public enum HighlightFormatter { Simple }
    public enum HighlightFragmenter { Gap, Regex }
}
