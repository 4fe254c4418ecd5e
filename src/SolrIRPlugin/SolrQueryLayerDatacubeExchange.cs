/*
 * Datacube Exchange query layer that reuses the Exchange index cloud layer unchanged.
 */
namespace SolrIRPlugin
{
    public class SolrQueryLayerDatacubeExchange : SolrQueryLayerExchangeIdxCloud
    {
        public SolrQueryLayerDatacubeExchange() : base()
        {
        }
    }
}
