using System;

namespace SolrIRPlugin.SolrQuery
{
    /// <summary>
    /// Passing the field name makes this a non-empty facet with facet.field.
    /// </summary>
    public class DM2SolrStringFacet:DM2SolrFacet
    {
        //Enable the string type facet.
        public DM2SolrStringFacet(String fieldName)
            : base(fieldName)
        {
        }
       
    }
}
