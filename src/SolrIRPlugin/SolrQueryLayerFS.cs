/*
 * File-system layer on edge. It reports the v2 schema, uses V2 update and delete handlers and a V3
 * prune handler, and builds the widest field mapping of these layers. Parameter parsing and result
 * population come unchanged from SolrQueryLayerEdge.
 */
using Pelvevel.InfoRetrieval.Constants;
using DistributedIndexServer.ServeFragment;
using SolrIRPlugin.SolrQuery;

namespace SolrIRPlugin
{
    /// <summary>
    /// Class to manage fs indices query on edge.
    /// </summary>
    public class SolrQueryLayerFS : SolrQueryLayerEdge
    {
        protected override bool Isv2schema()
        {
            return true;
        }
        /// <summary>
        /// Transaction is not mapped here, so it gives CHND_INVALID instead of the edge layer's
        /// append handler.
        /// </summary>
        protected override int GetHanlderType(SolrQueryLayer.SolrOperationType type)
        {
            int handlerType = (int)HandlerType.CHND_INVALID;
            switch (type)
            {
                case SolrOperationType.Insert:
                    handlerType = (int)HandlerType.CHND_UPDATE_V2;
                    break;
                case SolrOperationType.Delete:
                    handlerType = (int)HandlerType.CHND_WRITE_DELETE;
                    break;
                case SolrOperationType.Update:
                    handlerType = (int)HandlerType.CHND_UPDATE_CONTENTINDEX_V2;
                    break;
                case SolrOperationType.PruneVersions:
                    handlerType = (int)HandlerType.CHND_PRUNEVERSIONS_V3;
                    break;
            }

            return handlerType;
        }

        public SolrQueryLayerFS()
        {
            // Subclasses such as the SharePoint and CloudPaaS layers run this constructor first
            // and then overwrite this map.
            this.PrivateIndexProfileMap = SolrFieldMapping.CombineFieldMappings(
                SolrFieldMapping.GetContentStoreBaseFieldMapping(),
                SolrFieldMapping.GetContentStoreProtectedFieldMapping(),
                SolrFieldMapping.GetContentStoreFileSystemFieldMapping(),
                SolrFieldMapping.GetContentStoreCommonFieldMapping(),
                SolrFieldMapping.GetContentStoreEdgeFieldMapping(),
                SolrFieldMapping.GetContentStoreVersionFieldMapping(),
                SolrFieldMapping.GetContentStoreFSFieldMapping(),
                SolrFieldMapping.GetContentStoreVirtualMachineFieldMapping());
        }
    }
}
