/*
 * Declares a three-way parameter join operator and four facet kinds numbered 0 through 3.
 */
using databrowseMsg;

namespace SolrIRPlugin
{
    public enum ParameterJoinEx { AND, OR, NOT };
}

namespace SolrIRPlugin.SolrResults
{
    public enum DM2SolrFacetType {
        TEXT = 0,
        DATE = 1,
        QUERY = 2,
        RANGE = 3
    };    
}
