/*
 * A Solr query subclass that only holds a raw query string in SolrQuery, with no processing.
 */
namespace SolrIRPlugin.SolrQuery
{
    public class DM2SolrQuery:org.apache.solr.SolrSharp.Query.Query
    {
        private string solrQueryString;
      
        public DM2SolrQuery()
        {
        }
        public string SolrQuery
        {
            get
            {
                return this.solrQueryString;
            }
            set
            {
                solrQueryString = value;
            }
        }
    }
}
