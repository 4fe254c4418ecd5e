/*
 * Two-way parameter join; unlike ParameterJoinEx, it has no NOT member.
 */
namespace org.apache.solr.SolrSharp.Query.Parameters
{
    public enum ParameterJoin
    {
        AND,
        OR
    }
}
