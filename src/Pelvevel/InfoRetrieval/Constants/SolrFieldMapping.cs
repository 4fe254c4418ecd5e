namespace Pelvevel.InfoRetrieval.Constants
{
    /// <summary>
    /// The field mapping tables of SolrIRPlugin.SolrFieldMapping under this namespace's name; both
    /// names reach the same static tables.
    /// </summary>
    public class SolrFieldMapping : SolrIRPlugin.SolrFieldMapping
    {
    }
}
