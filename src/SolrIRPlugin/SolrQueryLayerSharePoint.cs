/*
 * Inherits the FS layer's handlers, v2 schema and parameter handling, and changes only the field
 * mapping.
 */
using Pelvevel.InfoRetrieval.Constants;
using DistributedIndexServer.ServeFragment;
using SolrIRPlugin.SolrQuery;

namespace SolrIRPlugin
{
    /// <summary>
    /// Class to manage fs indices query on edge.
    /// </summary>
    public class SolrQueryLayerSharePoint : SolrQueryLayerFS
    {
        public SolrQueryLayerSharePoint()
        {
            // This is the same list as the FS constructor without the virtual machine mapping, and
            // it replaces the map that constructor built.
            this.PrivateIndexProfileMap = SolrFieldMapping.CombineFieldMappings(
                SolrFieldMapping.GetContentStoreBaseFieldMapping(),
                SolrFieldMapping.GetContentStoreProtectedFieldMapping(),
                SolrFieldMapping.GetContentStoreFileSystemFieldMapping(),
                SolrFieldMapping.GetContentStoreCommonFieldMapping(),
                SolrFieldMapping.GetContentStoreEdgeFieldMapping(),
                SolrFieldMapping.GetContentStoreVersionFieldMapping(),
                SolrFieldMapping.GetContentStoreFSFieldMapping());
        }
    }
}
