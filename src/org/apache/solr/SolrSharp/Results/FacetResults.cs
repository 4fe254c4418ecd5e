using System.Collections.Generic;
using System.Xml;

namespace org.apache.solr.SolrSharp.Results
{
    /// <summary>
    /// The value counts of one facet; the subclass fills Facets from the facet node.
    /// </summary>
    public abstract class FacetResults<T>
    {
        /// <summary>
        /// Starts with no counts.
        /// </summary>
        protected FacetResults(string fieldName, XmlNode facetNode)
        {
            Facets = new List<KeyValuePair<T, int>>();
        }

        /// <summary>
        /// Value and count pairs in reply order.
        /// </summary>
        public List<KeyValuePair<T, int>> Facets { get; private set; }

        /// <summary>
        /// The facet value object for a key of the reply.
        /// </summary>
        protected abstract T InitFacetObject(object key);
    }
}
