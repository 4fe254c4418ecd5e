// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace SolrStandIn
{
    /// <summary>
    /// The JSON Facet API as the plug-in uses it: terms and query facets, nested facets, sum/avg/min/max/unique
    /// functions, domain.excludeTags, limit/offset/mincount/numBuckets/sort, and the plug-in's own
    /// filterAllBuckets/buckets:false (one lst "filterAllBuckets" with the count and functions over every bucket
    /// that meets mincount).
    /// </summary>
    public class JsonFacets
    {
        private readonly Search search;
        private readonly Core core;
        private readonly QueryContext ctx;

        /// <summary>
        /// JSON facets for one request.
        /// </summary>
        public JsonFacets(Search search, Core core, QueryContext ctx)
        {
            this.search = search;
            this.core = core;
            this.ctx = ctx;
        }

        /// <summary>
        /// The "facets" entry: every json.facet value merged (later keys win), evaluated over the matching documents.
        /// </summary>
        public NamedList Run(List<string> requests, List<Doc> docs)
        {
            JObject merged = new JObject();
            foreach (string r in requests)
            {
                JObject o;
                try
                {
                    o = JObject.Parse(r);
                }
                catch (Exception e)
                {
                    throw new SolrException(400, "json.facet is not valid JSON: " + e.Message);
                }
                foreach (JProperty prop in o.Properties())
                {
                    merged[prop.Name] = prop.Value;
                }
            }
            NamedList root = new NamedList();
            root.Add("count", (long)docs.Count);
            Fill(root, merged, docs, true);
            return root;
        }

        private void Fill(NamedList into, JObject facets, List<Doc> docs, bool top)
        {
            if (facets == null)
            {
                return;
            }
            foreach (JProperty prop in facets.Properties())
            {
                if (prop.Value.Type == JTokenType.String)
                {
                    object value = Function((string)prop.Value, docs);
                    if (value != null)
                    {
                        into.Add(prop.Name, value);
                    }
                    continue;
                }
                JObject facet = prop.Value as JObject;
                if (facet == null)
                {
                    continue;
                }
                List<Doc> domain = docs;
                JToken exclude = facet["domain"] == null ? null : facet["domain"]["excludeTags"];
                if (top && exclude != null)
                {
                    List<string> tags = exclude is JArray ? exclude.Select(t => (string)t).ToList() : ((string)exclude).Split(',').Select(t => t.Trim()).ToList();
                    domain = search.Matches(tags);
                }
                string type = (string)facet["type"] ?? "terms";
                if (type == "query")
                {
                    Func<Doc, bool> match = QueryParser.Parse((string)facet["q"] ?? "*:*", ctx);
                    List<Doc> subset = domain.Where(match).ToList();
                    NamedList q = new NamedList();
                    q.Add("count", (long)subset.Count);
                    Fill(q, facet["facet"] as JObject, subset, false);
                    into.Add(prop.Name, q);
                }
                else if (type == "terms")
                {
                    into.Add(prop.Name, Terms(facet, domain));
                }
                else
                {
                    // Types other than query and terms are rejected here with a 400, whereas Solr
                    // also evaluates other types, such as range facets.
                    throw new SolrException(400, "the Solr stand-in does not evaluate JSON facets of type " + type);
                }
            }
        }

        private NamedList Terms(JObject facet, List<Doc> docs)
        {
            string field = (string)facet["field"];
            FieldDef def = core.Schema.Resolve(field);
            int limit = facet["limit"] == null ? 10 : (int)facet["limit"];
            int offset = facet["offset"] == null ? 0 : (int)facet["offset"];
            int mincount = facet["mincount"] == null ? 1 : (int)facet["mincount"];
            bool numBuckets = facet["numBuckets"] != null && (bool)facet["numBuckets"];
            bool allBuckets = facet["filterAllBuckets"] != null && (bool)facet["filterAllBuckets"];
            bool showBuckets = facet["buckets"] == null || (bool)facet["buckets"];
            JObject sub = facet["facet"] as JObject;

            List<KeyValuePair<string, List<Doc>>> groups = docs
                .SelectMany(d => Search.FacetValues(d, def).Select(v => new KeyValuePair<string, Doc>(v, d)))
                .GroupBy(kv => kv.Key, kv => kv.Value)
                .Select(g => new KeyValuePair<string, List<Doc>>(g.Key, g.ToList()))
                .Where(g => g.Value.Count >= mincount)
                .ToList();

            List<NamedList> buckets = groups.Select(g =>
            {
                NamedList b = new NamedList();
                b.Add("val", Search.TypedValue(def, g.Key));
                b.Add("count", (long)g.Value.Count);
                Fill(b, sub, g.Value, false);
                return b;
            }).ToList();
            buckets = Order(buckets, facet["sort"]);

            NamedList result = new NamedList();
            if (numBuckets)
            {
                result.Add("numBuckets", (long)buckets.Count);
            }
            if (showBuckets)
            {
                result.Add("buckets", buckets.Skip(offset).Take(limit < 0 ? int.MaxValue : limit).Cast<object>().ToList());
            }
            if (allBuckets)
            {
                List<Doc> all = groups.SelectMany(g => g.Value).ToList();
                NamedList total = new NamedList();
                total.Add("count", (long)all.Count);
                Fill(total, sub, all, false);
                result.Add("filterAllBuckets", total);
            }
            return result;
        }

        private static List<NamedList> Order(List<NamedList> buckets, JToken sort)
        {
            string key = "count";
            bool desc = true;
            if (sort is JObject && ((JObject)sort).Properties().Any())
            {
                JProperty first = ((JObject)sort).Properties().First();
                key = first.Name;
                desc = string.Equals((string)first.Value, "desc", StringComparison.OrdinalIgnoreCase);
            }
            else if (sort != null && sort.Type == JTokenType.String)
            {
                string[] parts = ((string)sort).Replace('+', ' ').Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 0)
                {
                    key = parts[0];
                    desc = parts.Length > 1 ? parts[1].StartsWith("desc", StringComparison.OrdinalIgnoreCase) : key != "index";
                }
            }
            string name = key == "index" ? "val" : key;
            Comparison<NamedList> byVal = (a, b) => Values.Compare(Get(a, "val"), Get(b, "val"));
            Comparison<NamedList> cmp = (a, b) =>
            {
                int c = Values.Compare(Get(a, name), Get(b, name));
                c = desc ? -c : c;
                return c != 0 ? c : byVal(a, b);
            };
            return buckets.OrderBy(b => b, Comparer<NamedList>.Create(cmp)).ToList();
        }

        private static object Get(NamedList nl, string name)
        {
            return nl.FirstOrDefault(kv => kv.Key == name).Value;
        }

        /// <summary>
        /// sum(f), avg(f), min(f), max(f), unique(f) or count(*) over documents; null when there is nothing to show.
        /// </summary>
        private object Function(string text, List<Doc> docs)
        {
            Match m = Regex.Match(text.Trim(), @"^(\w+)\(\s*([^)]*?)\s*\)$");
            if (!m.Success)
            {
                // Solr also accepts nested function arguments, such as sum(mul(a,b)); the pattern
                // here takes one plain argument, so such expressions are rejected with a 400.
                throw new SolrException(400, "the Solr stand-in does not evaluate the facet function " + text);
            }
            string fn = m.Groups[1].Value.ToLowerInvariant();
            string field = m.Groups[2].Value;
            if (fn == "count")
            {
                return (long)docs.Count;
            }
            List<object> values = docs.SelectMany(d => d.Get(field)).ToList();
            if (fn == "unique")
            {
                return (long)values.Select(Values.ToText).Distinct().Count();
            }
            List<double> nums = values.Select(v => Values.ToNumber(v)).Where(v => v.HasValue).Select(v => v.Value).ToList();
            switch (fn)
            {
                case "sum":
                    return nums.Sum();
                case "avg":
                    return nums.Count == 0 ? 0.0 : nums.Average();
                case "min":
                    return nums.Count == 0 ? null : (object)nums.Min();
                case "max":
                    return nums.Count == 0 ? null : (object)nums.Max();
                default:
                    // Other aggregations that Solr offers, such as sumsq, percentile or hll, are
                    // rejected with a 400 here.
                    throw new SolrException(400, "the Solr stand-in does not evaluate the facet function " + text);
            }
        }
    }
}
