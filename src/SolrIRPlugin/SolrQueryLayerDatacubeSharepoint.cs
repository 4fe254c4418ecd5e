/*
 * Datacube SharePoint query layer whose only change is its field map. The map uses the same
 * content-store mappings as the Datacube OneDrive layer, ending with the SharePoint mapping
 * instead.
 */
namespace SolrIRPlugin
{
    /// <summary>
    /// Solr Query Layer for Datacube Sharepoint view
    /// </summary>
    public class SolrQueryLayerDatacubeSharepoint : SolrQueryLayerDatacubeFS
    {
        /// <summary>
        /// Assigned after base() completes, so this combined map is in place once construction
        /// ends; lookups, extra field names and result parsing all come from the Datacube
        /// file-system layer.
        /// </summary>
        public SolrQueryLayerDatacubeSharepoint() : base()
        {
            //Get the index profile map for Sharepoint view
            PrivateIndexProfileMap = Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.CombineFieldMappings(
                                                Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreBaseFieldMapping(),
                                                Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreProtectedFieldMapping(),
                                                Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreFileSystemFieldMapping(),
                                                Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreCommonFieldMapping(),
                                                Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreEdgeFieldMapping(),
                                                Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreVersionFieldMapping(),
                                                Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreFSFieldMapping(),
                                                Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreSharePointFieldMapping());
        }

    }
}
