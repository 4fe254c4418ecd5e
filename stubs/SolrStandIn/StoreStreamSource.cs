// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections.Generic;
using System.Linq;
using SolrStandIn.Streaming;

namespace SolrStandIn
{
    /// <summary>
    /// The store as streaming expressions see it: search(...) q and fq use the same query syntax and matcher as /select.
    /// </summary>
    public class StoreStreamSource : IStreamSource
    {
        private readonly Func<string, Core> coreByName;

        /// <summary>
        /// A source reading cores by name (created on first use).
        /// </summary>
        public StoreStreamSource(Func<string, Core> coreByName)
        {
            this.coreByName = coreByName;
        }

        /// <summary>
        /// The documents of the collection matching q and every fq, in store order; each maps a field (stored
        /// fields and copy-field destinations) to one value, or to a List&lt;object&gt; for a multi-valued field.
        /// </summary>
        public IEnumerable<IDictionary<string, object>> Select(string collection, string q, IList<string> fq)
        {
            Core core = coreByName(collection);
            RequestParams p = new RequestParams();
            p.All.Add(new KeyValuePair<string, string>("q", string.IsNullOrWhiteSpace(q) ? "*:*" : q));
            foreach (string f in fq ?? new List<string>())
            {
                p.All.Add(new KeyValuePair<string, string>("fq", f));
            }
            List<Doc> docs = new Search(core, p).Matches(null);
            return docs.Select(d => (IDictionary<string, object>)d.Indexed.Where(kv => kv.Value.Count > 0).ToDictionary(
                kv => kv.Key,
                kv => core.Schema.Resolve(kv.Key).MultiValued || kv.Value.Count > 1 ? (object)new List<object>(kv.Value) : kv.Value[0])).ToList();
        }
    }
}
