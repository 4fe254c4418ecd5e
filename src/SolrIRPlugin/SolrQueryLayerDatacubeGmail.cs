/*
 * Datacube Gmail query layer that inherits the Datacube file-system behavior unchanged.
 */
namespace SolrIRPlugin
{
    public class SolrQueryLayerDatacubeGmail : SolrQueryLayerDatacubeFS
    {
        public SolrQueryLayerDatacubeGmail() : base()
        {
        }
    }
}
