/*
 * Exposes a wrapped DM2SolrFacet's Name, Limit and MinCount as read-only Field, Limit and
 * MinCount. Each property reads the facet on every access, so later changes to the facet show
 * through.
 */
using org.apache.solr.SolrSharp.Query;
using SolrIRPlugin.SolrQuery;

namespace SolrIRPlugin.Streaming
{
    public class DM2SolrFacetStream
    {
        DM2SolrFacet _baseFacet;

        public DM2SolrFacetStream(DM2SolrFacet baseFacet)
        {
            _baseFacet = baseFacet;
        }

        public string Field
        {
            get { return _baseFacet.Name; }
        }

        public long Limit
        {
            get { return _baseFacet.Limit; }
        }

        public int MinCount
        {
            get { return _baseFacet.MinCount; }
        }
    }
}
