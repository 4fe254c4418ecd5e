/*
 * Reuses the download center query layer unchanged; the constructor only chains to the base
 * constructor.
 */
using SolrIRPlugin.SolrQuery;
using SolrIRPlugin.SolrResults;
using HandlerTypes = Pelvevel.InfoRetrieval.Constants.HandlerTypes;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;

namespace SolrIRPlugin
{
    public class SolrQueryLayerSoftwareStore : SolrQueryLayerDownloadCenter
    {
        public SolrQueryLayerSoftwareStore()
            : base()
        {
        }
    }
}
