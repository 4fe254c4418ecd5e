/*
 * OneDrive query layer built on the file-system layer. It installs a combined field map of
 * content-store base, protected, file-system, common, edge, version and FS mappings, and turns on
 * CustomPageSize.
 */
namespace SolrIRPlugin
{
    public class SolrQueryLayerOneDrive : SolrQueryLayerFS
    {
        public SolrQueryLayerOneDrive() : base()
        {
            //Get the index profile map for Fs view
            PrivateIndexProfileMap = Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.CombineFieldMappings(
                                                    Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreBaseFieldMapping(),
                                                    Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreProtectedFieldMapping(),
                                                    Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreFileSystemFieldMapping(),
                                                    Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreCommonFieldMapping(),
                                                    Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreEdgeFieldMapping(),
                                                    Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreVersionFieldMapping(),
                                                    Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreFSFieldMapping());
            // Set after the map is assigned, within the constructor; what it changes is decided in
            // the base layers.
            CustomPageSize = true;
        }
    }

}
