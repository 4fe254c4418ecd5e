using System.Collections.Generic;
using System.Text;
using org.apache.solr.SolrSharp.Query.Parameters;

namespace org.apache.solr.SolrSharp.Query
{
    /// <summary>
    /// A query text made of parameter collections, each joined to the ones before it by its
    /// ParameterJoin. Used as q and as a filter (fq).
    /// </summary>
    public class Query
    {
        private readonly List<KeyValuePair<RawQueryParameterCollection, ParameterJoin>> parameters =
            new List<KeyValuePair<RawQueryParameterCollection, ParameterJoin>>();

        /// <summary>
        /// An empty query.
        /// </summary>
        public Query()
        {
            FunctionQuery = string.Empty;
        }

        /// <summary>
        /// Local-params prefix sent in front of the query when it is a filter, e.g. {!cache=false}.
        /// It is not part of ToString().
        /// </summary>
        public string FunctionQuery { get; set; }

        /// <summary>
        /// Adds a collection, joined to the previous ones with join.
        /// </summary>
        public void AddQueryParameters(RawQueryParameterCollection collection, ParameterJoin join)
        {
            parameters.Add(new KeyValuePair<RawQueryParameterCollection, ParameterJoin>(collection, join));
        }

        /// <summary>
        /// The query text: the collections joined by their joins ("a OR b"). A single raw
        /// parameter is emitted unchanged.
        /// </summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<RawQueryParameterCollection, ParameterJoin> entry in parameters)
            {
                if (text.Length > 0)
                {
                    text.Append(' ').Append(entry.Value.ToString()).Append(' ');
                }
                text.Append(entry.Key.ToString());
            }
            return text.ToString();
        }
    }
}
