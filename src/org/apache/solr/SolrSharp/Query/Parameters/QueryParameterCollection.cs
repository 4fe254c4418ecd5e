using System.Collections.Generic;
using System.Linq;

namespace org.apache.solr.SolrSharp.Query.Parameters
{
    /// <summary>
    /// A named group of clauses joined with AND or OR.
    /// </summary>
    public class QueryParameterCollection
    {
        private readonly List<QueryParameter> parameters;
        private readonly ParameterJoin join;

        /// <summary>
        /// The clauses of parameters joined with join.
        /// </summary>
        public QueryParameterCollection(string groupName, List<QueryParameter> parameters, ParameterJoin join)
        {
            this.parameters = parameters;
            this.join = join;
        }

        /// <summary>
        /// The clauses joined and parenthesised, e.g. "(a:v OR b:v)".
        /// </summary>
        public override string ToString()
        {
            return "(" + string.Join(" " + join.ToString() + " ", parameters.Select(p => p.ToString())) + ")";
        }
    }
}
