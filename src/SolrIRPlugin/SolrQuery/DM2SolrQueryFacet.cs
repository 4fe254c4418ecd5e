/*
 * Facet subclass adding nothing; the field name goes straight to the base constructor.
 */
using System;

namespace SolrIRPlugin.SolrQuery
{
    public class DM2SolrQueryFacet : DM2SolrFacet
    {
        public DM2SolrQueryFacet(String fieldName)
            : base(fieldName)
        {
        }
    }
}
