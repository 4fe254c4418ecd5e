/*
 * Cloud variant of the NFS layer that switches to V2 handlers and replaces the NFS-local name
 * overrides with a combined field mapping.
 */
using Pelvevel.InfoRetrieval.Constants;
using DistributedIndexServer.ServeFragment;
using SolrIRPlugin.SolrQuery;

namespace SolrIRPlugin
{
    /// <summary>
    /// Class to manage fs indices query on cloud.
    /// </summary>
    public class SolrQueryLayerNFSCloud : SolrQueryLayerNFS
    {
        protected override int GetHanlderType(SolrQueryLayer.SolrOperationType type) 
        {
            int handlerType = (int)HandlerType.CHND_INVALID;
            switch (type)
            {
                case SolrOperationType.Insert:
                    handlerType = (int)HandlerType.CHND_UPDATE_V2;
                    break;
                case SolrOperationType.Delete:
                    // Delete uses the same V2 update handler as Insert.
                    handlerType = (int)HandlerType.CHND_UPDATE_V2;
                    break;
                case SolrOperationType.Update:
                    handlerType = (int)HandlerType.CHND_UPDATE_CONTENTINDEX_V2;
                    break;
                case SolrOperationType.Transaction:
                    handlerType = (int)HandlerType.CHND_APPEND_TO_TRANSACTION_V2;
                    break;
                case SolrOperationType.PruneVersions:
                    handlerType = (int)HandlerType.CHND_PRUNEVERSIONS_V2;
                    break;
                default:
                    // Any other type is resolved by the edge layer's mapping, because the NFS
                    // layer does not override it.
                    handlerType = base.GetHanlderType(type);
                    break;
            }

            return handlerType;
        }

        public SolrQueryLayerNFSCloud()
        {
            // Clearing the local map makes GetValueFromIndexProfileMap skip the two NFS overrides
            // and always use the base lookup.
            this.privateIndexProfileMap= null;
            this.PrivateIndexProfileMap = SolrFieldMapping.CombineFieldMappings(
                SolrFieldMapping.GetContentStoreBaseFieldMapping(),
                SolrFieldMapping.GetContentStoreFileSystemFieldMapping(),
                SolrFieldMapping.GetContentStoreProtectedFieldMapping(),
                SolrFieldMapping.GetContentStoreCommonFieldMapping(),
                SolrFieldMapping.GetContentStoreEdgeFieldMapping(),
                SolrFieldMapping.GetContentStoreNFSFieldMapping(),
                SolrFieldMapping.GetContentStoreVersionFieldMapping());
        }
    }
}
