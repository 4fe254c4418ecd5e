// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System.Collections.Generic;

namespace SolrStandIn.Streaming
{
    /// <summary>
    /// What the streaming-expression evaluation reads from the stand-in's store.
    /// </summary>
    public interface IStreamSource
    {
        /// <summary>
        /// The documents of core <paramref name="collection"/> that match <paramref name="q"/> and every filter
        /// query in <paramref name="fq"/>, in store order. Each document maps a field name to its value: a string,
        /// long, double, bool or DateTime (UTC), or a List&lt;object&gt; of those for a multi-valued field.
        /// </summary>
        IEnumerable<IDictionary<string, object>> Select(string collection, string q, IList<string> fq);
    }
}
