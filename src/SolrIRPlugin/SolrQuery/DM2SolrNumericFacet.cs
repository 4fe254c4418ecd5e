using System;

namespace SolrIRPlugin.SolrQuery
{
    /// <summary>
    /// Passing the field name makes this a non-empty facet with facet.field.
    /// </summary>
    public class DM2SolrNumericFacet : DM2SolrFacet
    {
        //Enable the numerical type facet.
        public DM2SolrNumericFacet(String fieldName)
            : base(fieldName)
        {
        }
    }
}
