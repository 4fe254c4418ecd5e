using org.apache.solr.SolrSharp.Query.Parameters;
using System.Web;

namespace org.apache.solr.SolrSharp.Query
{
    /// <summary>
    /// Sort order
    /// </summary>
    public enum SortOrder { Ascending, Descending };
}
