/*
 * Keeps SolrQueryLayerFS's handler types, v2 schema flag and parameter handling, and swaps in a
 * smaller field mapping.
 */
using Pelvevel.InfoRetrieval.Constants;
using DistributedIndexServer.ServeFragment;
using SolrIRPlugin.SolrQuery;

namespace SolrIRPlugin
{
    /// <summary>
    /// Class to manage fs indices query on CloudPaaS.
    /// </summary>
    public class SolrQueryLayerCloudPaaS : SolrQueryLayerFS
    {
        public SolrQueryLayerCloudPaaS()
        {
            // This replaces the map that the SolrQueryLayerFS constructor has just built, and
            // leaves out the edge, FS and virtual machine mappings.
            this.PrivateIndexProfileMap = SolrFieldMapping.CombineFieldMappings(
                SolrFieldMapping.GetContentStoreBaseFieldMapping(),
                SolrFieldMapping.GetContentStoreProtectedFieldMapping(),
                SolrFieldMapping.GetContentStoreFileSystemFieldMapping(),
                SolrFieldMapping.GetContentStoreCommonFieldMapping(),
                SolrFieldMapping.GetContentStoreVersionFieldMapping());
        }
    }
}
