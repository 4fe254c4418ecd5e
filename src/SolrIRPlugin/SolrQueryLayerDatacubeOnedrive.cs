/*
 * Datacube OneDrive query layer. It replaces the field map with one combining the content-store
 * base, protected, file-system, common, edge, version, FS and OneDrive mappings. It resolves
 * CISTATE to ItemState. Every other key falls through to the Datacube file-system lookup and then
 * to its base.
 */
namespace SolrIRPlugin
{
    public class SolrQueryLayerDatacubeOnedrive : SolrQueryLayerDatacubeFS
    {
        public SolrQueryLayerDatacubeOnedrive() : base()
        {
            //Get the index profile map for Onedrive view
            PrivateIndexProfileMap = Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.CombineFieldMappings(
                                                    Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreBaseFieldMapping(),
                                                    Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreProtectedFieldMapping(),
                                                    Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreFileSystemFieldMapping(),
                                                    Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreCommonFieldMapping(),
                                                    Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreEdgeFieldMapping(),
                                                    Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreVersionFieldMapping(),
                                                    Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreFSFieldMapping(),
                                                    Pelvevel.InfoRetrieval.Constants.SolrFieldMapping.GetContentStoreOneDriveFieldMapping());
        }

        internal protected override string GetValueFromIndexProfileMap(string key)
        {
            string output = string.Empty;
            switch (key)
            {
                // CISTATE resolves to ItemState; the URL, folder and body keys reach the Datacube
                // file-system override through the default branch.
                case "CISTATE":
                    output = "ItemState";
                    break;

                default:
                    output = base.GetValueFromIndexProfileMap(key);
                    break;

            }
            return output;
        }
    }
}
