/*
 * Datacube Google Drive query layer that inherits the Datacube file-system behavior unchanged.
 */
namespace SolrIRPlugin
{
    public class SolrQueryLayerDatacubeGoogleDrive : SolrQueryLayerDatacubeFS
    {
        public SolrQueryLayerDatacubeGoogleDrive() : base()
        {
        }
    }
}
