// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolrStandIn
{
    /// <summary>
    /// The classic stats component: stats.field, per-field stats.facet (with the plug-in's custom
    /// sortfield/limit/offset/mincount paging) and per-field stats.query.
    /// </summary>
    public class ClassicStats
    {
        private readonly Search search;
        private readonly RequestParams p;
        private readonly Core core;

        /// <summary>
        /// Stats for one request.
        /// </summary>
        public ClassicStats(Search search, RequestParams p, Core core)
        {
            this.search = search;
            this.p = p;
            this.core = core;
        }

        /// <summary>
        /// stats/stats_fields, one entry per stats.field value (named by its key, else the field).
        /// </summary>
        public NamedList Build(List<Doc> docs)
        {
            NamedList fields = new NamedList();
            foreach (string sf in p.GetAll("stats.field"))
            {
                LocalParams lp = QueryParser.SplitLocalParams(sf);
                string field = lp.Rest.Trim();
                List<Doc> domain = lp.Get("ex") == null ? docs : search.Matches(lp.Get("ex").Split(',').ToList());
                NamedList stats = Of(domain, field);
                List<string> facetFields = p.GetAll("f." + field + ".stats.facet");
                if (facetFields.Count > 0)
                {
                    stats.Add("facets", Facets(domain, field, facetFields));
                }
                List<string> queries = p.GetAll("f." + field + ".stats.query");
                if (queries.Count > 0)
                {
                    NamedList byQuery = new NamedList();
                    foreach (string q in queries)
                    {
                        Func<Doc, bool> match = QueryParser.Parse(q, Search.NewContext(core, p));
                        List<Doc> subset = domain.Where(match).ToList();
                        NamedList qs = Of(subset, field);
                        if (facetFields.Count > 0)
                        {
                            qs.Add("facets", Facets(subset, field, facetFields));
                        }
                        byQuery.Add(q, qs);
                    }
                    stats.Add("stats_queries", byQuery);
                }
                fields.Add(lp.Get("key") ?? field, stats);
            }
            NamedList result = new NamedList();
            result.Add("stats_fields", fields);
            return result;
        }

        /// <summary>
        /// min, max, count, missing, sum, sumOfSquares, mean, stddev of a field over documents (min/max/count/missing
        /// only for string fields; min, max and mean are dates for date fields).
        /// </summary>
        public NamedList Of(List<Doc> docs, string field)
        {
            FieldDef def = core.Schema.Resolve(field);
            List<object> values = docs.SelectMany(d => d.Get(field)).ToList();
            long missing = docs.Count(d => d.Get(field).Count == 0);
            NamedList s = new NamedList();
            if (def.Kind == FieldKind.Str || def.Kind == FieldKind.Text || def.Kind == FieldKind.Bool)
            {
                s.Add("min", values.Count == 0 ? null : values.Aggregate((a, b) => Values.Compare(a, b) <= 0 ? a : b));
                s.Add("max", values.Count == 0 ? null : values.Aggregate((a, b) => Values.Compare(a, b) >= 0 ? a : b));
                s.Add("count", (long)values.Count);
                s.Add("missing", missing);
                return s;
            }
            List<double> nums = values.Select(v => Values.ToNumber(v) ?? 0).ToList();
            double sum = nums.Sum();
            double sumSq = nums.Sum(x => x * x);
            double mean = nums.Count == 0 ? double.NaN : sum / nums.Count;
            double stddev = nums.Count > 1 ? Math.Sqrt(Math.Max(0, (sumSq - sum * sum / nums.Count) / (nums.Count - 1))) : 0.0;
            bool date = def.Kind == FieldKind.Date;
            s.Add("min", nums.Count == 0 ? null : Shown(nums.Min(), date));
            s.Add("max", nums.Count == 0 ? null : Shown(nums.Max(), date));
            s.Add("count", (long)nums.Count);
            s.Add("missing", missing);
            s.Add("sum", sum);
            s.Add("sumOfSquares", sumSq);
            s.Add("mean", date && nums.Count > 0 ? Shown(mean, true) : mean);
            s.Add("stddev", stddev);
            return s;
        }

        private static object Shown(double v, bool date)
        {
            return date ? (object)DateTime.UnixEpoch.AddMilliseconds(v) : v;
        }

        private NamedList Facets(List<Doc> docs, string field, List<string> facetFields)
        {
            NamedList facets = new NamedList();
            foreach (string g in facetFields)
            {
                FieldDef def = core.Schema.Resolve(g);
                string key = "f." + field + ".stats.facet." + g + ".";
                int limit = RequestParams.ToInt(p.Get(key + "limit"), 0);
                int offset = RequestParams.ToInt(p.Get(key + "offset"), 0);
                int mincount = RequestParams.ToInt(p.Get(key + "mincount"), 0);
                string sortField = p.Get(key + "sortfield");

                List<KeyValuePair<string, List<Doc>>> buckets = docs
                    .SelectMany(d => Search.FacetValues(d, def).Select(v => new KeyValuePair<string, Doc>(v, d)))
                    .GroupBy(kv => kv.Key, kv => kv.Value)
                    .Select(grp => new KeyValuePair<string, List<Doc>>(grp.Key, grp.ToList()))
                    .Where(b => b.Value.Count >= mincount)
                    .OrderBy(b => Search.TypedValue(def, b.Key), System.Collections.Generic.Comparer<object>.Create(Values.Compare))
                    .ToList();
                List<KeyValuePair<string, NamedList>> withStats = buckets.Select(b => new KeyValuePair<string, NamedList>(b.Key, Of(b.Value, field))).ToList();
                if (!string.IsNullOrWhiteSpace(sortField))
                {
                    string[] parts = sortField.Replace('+', ' ').Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    string stat = StatName(parts[0]);
                    bool desc = parts.Length > 1 && parts[1].StartsWith("desc", StringComparison.OrdinalIgnoreCase);
                    Func<KeyValuePair<string, NamedList>, double> by = b => Values.ToNumber(b.Value.FirstOrDefault(kv => kv.Key == stat).Value) ?? 0;
                    withStats = desc ? withStats.OrderByDescending(by).ToList() : withStats.OrderBy(by).ToList();
                }

                NamedList facet = new NamedList();
                if (limit > 0)
                {
                    facet.Add("totalCount", (long)withStats.Count);
                    facet.Add("offset", (long)offset);
                    facet.Add("limit", (long)limit);
                }
                if (mincount > 0)
                {
                    facet.Add("minCount", (long)mincount);
                    List<Doc> inBuckets = buckets.SelectMany(b => b.Value).Distinct().ToList();
                    NamedList minCountStats = Of(inBuckets, field);
                    double duplicateCount = 0;
                    double duplicateSum = 0;
                    foreach (KeyValuePair<string, NamedList> b in withStats)
                    {
                        double count = Values.ToNumber(b.Value.First(kv => kv.Key == "count").Value) ?? 0;
                        double sum = Values.ToNumber(b.Value.FirstOrDefault(kv => kv.Key == "sum").Value) ?? 0;
                        if (count > 0)
                        {
                            duplicateCount += count - 1;
                            duplicateSum += sum * (count - 1) / count;
                        }
                    }
                    minCountStats.Add("duplicateCount", (long)duplicateCount);
                    minCountStats.Add("duplicateSum", duplicateSum);
                    facet.Add("minCountStats", minCountStats);
                }
                foreach (KeyValuePair<string, NamedList> b in withStats.Skip(offset).Take(limit > 0 ? limit : int.MaxValue))
                {
                    facet.Add(b.Key, b.Value);
                }
                facets.Add(g, facet);
            }
            return facets;
        }

        private static string StatName(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "sumsquare":
                case "sumofsquares":
                    return "sumOfSquares";
                case "stddev":
                    return "stddev";
                default:
                    return name.ToLowerInvariant();
            }
        }
    }
}
