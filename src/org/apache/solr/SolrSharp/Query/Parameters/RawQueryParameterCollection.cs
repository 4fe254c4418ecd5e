using System.Collections.Generic;
using System.Linq;

namespace org.apache.solr.SolrSharp.Query.Parameters
{
    /// <summary>
    /// A named group of raw query texts.
    /// </summary>
    public class RawQueryParameterCollection
    {
        private readonly List<RawQueryParameter> parameters;

        /// <summary>
        /// The texts of parameters.
        /// </summary>
        public RawQueryParameterCollection(string groupName, List<RawQueryParameter> parameters)
        {
            this.parameters = parameters;
        }

        /// <summary>
        /// A single text unchanged; several joined with OR in parentheses.
        /// </summary>
        public override string ToString()
        {
            if (parameters.Count == 1)
            {
                return parameters[0].ToString();
            }
            return "(" + string.Join(" OR ", parameters.Select(p => p.ToString())) + ")";
        }
    }
}
