namespace SolrIRPlugin.SolrQuery
{
    /// <summary>
    /// Names of Solr request parameters that the layers add to a request.
    /// </summary>
    public static class QueryParameters
    {
        public const string commit = "commit";
        public const string softCommit = "softCommit";
    }
}
