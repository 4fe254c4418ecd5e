/*
 * Layers for virtual machine indices. The edge variant only narrows the handler mapping, and the
 * cloud variant keeps that mapping while supplying its own field mapping.
 */
using Pelvevel.InfoRetrieval.Constants;
using DistributedIndexServer.ServeFragment;
using SolrIRPlugin.SolrQuery;

namespace SolrIRPlugin
{
    /// <summary>
    /// Class to manage VMIDX indices query on edge.
    /// </summary>
    public class SolrQueryLayerVirtualMachine : SolrQueryLayerEdge
    {
        protected override int GetHanlderType(SolrQueryLayer.SolrOperationType type) 
        {
            int handlerType = (int)HandlerType.CHND_INVALID;
            switch (type)
            {
                // Insert and Delete share one V2 update handler; Transaction, PruneVersions and
                // any other type give CHND_INVALID.
                case SolrOperationType.Insert:
                case SolrOperationType.Delete:
                    handlerType = (int)HandlerType.CHND_UPDATE_V2;
                    break;
                case SolrOperationType.Update: 
                    handlerType = (int)HandlerType.CHND_UPDATE_CONTENTINDEX_V2;
                    break;
            }

            return handlerType;
        }

    }

    /// <summary>
    /// Class to manage VMIDX indices query on CloudPaaS.
    /// </summary>
    public class SolrQueryLayerVirtualMachineCloud : SolrQueryLayerVirtualMachine
    {
        public SolrQueryLayerVirtualMachineCloud()
        {
            // This matches the FS layer's list without the version and FS mappings, and keeps the
            // virtual machine mapping.
            this.PrivateIndexProfileMap = SolrFieldMapping.CombineFieldMappings(
                SolrFieldMapping.GetContentStoreBaseFieldMapping(),
                SolrFieldMapping.GetContentStoreProtectedFieldMapping(),
                SolrFieldMapping.GetContentStoreFileSystemFieldMapping(),
                SolrFieldMapping.GetContentStoreCommonFieldMapping(),
                SolrFieldMapping.GetContentStoreEdgeFieldMapping(),
                SolrFieldMapping.GetContentStoreVirtualMachineFieldMapping());
        }
    }
}
