// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SolrStandIn
{
    /// <summary>
    /// One search request against a core: q, fq/cvfq with tags, collapse, sort, paging, fl, grouping, classic
    /// facets and stats, JSON facets and highlighting. Builds the reply as a NamedList.
    /// </summary>
    public class Search
    {
        private class Filter
        {
            public HashSet<string> Tags = new HashSet<string>();
            public Func<Doc, bool> Match;
        }

        private readonly Core core;
        private readonly RequestParams p;
        private readonly QueryContext ctx;
        private readonly Func<Doc, bool> query;
        private readonly List<Filter> filters = new List<Filter>();
        private readonly Dictionary<string, List<Doc>> matchCache = new Dictionary<string, List<Doc>>();
        private readonly Dictionary<string, HashSet<string>> queryTerms = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// Parses q, every fq and every cvfq of the request.
        /// </summary>
        public Search(Core core, RequestParams p)
        {
            this.core = core;
            this.p = p;
            ctx = NewContext(core, p);
            ctx.Terms = queryTerms;
            query = QueryParser.Parse(p.Get("q"), ctx);
            ctx.Terms = null;
            foreach (string fq in p.GetAll("fq").Concat(p.GetAll("cvfq")).Where(f => !string.IsNullOrWhiteSpace(f)))
            {
                LocalParams lp = QueryParser.SplitLocalParams(fq);
                Filter f = new Filter { Match = QueryParser.Parse(fq, ctx) };
                string tag = lp.Get("tag");
                if (tag != null)
                {
                    f.Tags.UnionWith(tag.Split(',').Select(t => t.Trim()));
                }
                filters.Add(f);
            }
        }

        /// <summary>
        /// A query context for a request: bare terms search the qf fields, else df, else the schema's default field.
        /// </summary>
        public static QueryContext NewContext(Core core, RequestParams p)
        {
            QueryContext ctx = new QueryContext { Core = core, Param = p.Get };
            string qf = p.Get("qf");
            if (!string.IsNullOrWhiteSpace(qf))
            {
                ctx.DefaultFields = qf.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Split('^')[0]).ToList();
            }
            else
            {
                // The stub falls back to "content" when neither df nor the schema names a default
                // field, unlike Solr, which rejects a bare term that has no field to search.
                ctx.DefaultFields = new List<string> { p.Get("df") ?? core.Schema.DefaultSearchField ?? "content" };
            }
            return ctx;
        }

        /// <summary>
        /// The matching documents in store order, leaving out the filters tagged with any of excludeTags; the
        /// collapse filters apply last.
        /// </summary>
        public List<Doc> Matches(ICollection<string> excludeTags)
        {
            string key = excludeTags == null ? "" : string.Join(",", excludeTags.OrderBy(t => t));
            List<Doc> docs;
            if (matchCache.TryGetValue(key, out docs))
            {
                return docs;
            }
            List<Filter> active = filters.Where(f => excludeTags == null || !f.Tags.Overlaps(excludeTags)).ToList();
            docs = core.Docs.Where(d => query(d) && active.All(f => f.Match(d))).ToList();
            foreach (CollapseSpec c in ctx.Collapses)
            {
                docs = Collapse(docs, c, core.Schema);
            }
            matchCache[key] = docs;
            return docs;
        }

        /// <summary>
        /// Keeps one document per value of the collapse field: the first by the collapse sort, else the first in
        /// order. nullPolicy: ignore drops documents without a value, expand keeps them all, collapse keeps one.
        /// </summary>
        public static List<Doc> Collapse(List<Doc> docs, CollapseSpec c, Schema schema)
        {
            Comparison<Doc> cmp = string.IsNullOrEmpty(c.Sort) ? null : Comparer(c.Sort, schema);
            HashSet<Doc> keep = new HashSet<Doc>();
            foreach (IGrouping<string, Doc> g in docs.GroupBy(d => d.Get(c.Field).Select(Values.ToText).FirstOrDefault()))
            {
                if (g.Key == null && c.NullPolicy == "expand")
                {
                    keep.UnionWith(g);
                }
                else if (g.Key != null || c.NullPolicy == "collapse")
                {
                    keep.Add(cmp == null ? g.First() : g.OrderBy(d => d, System.Collections.Generic.Comparer<Doc>.Create(cmp)).First());
                }
            }
            return docs.Where(keep.Contains).ToList();
        }

        /// <summary>
        /// A comparison for a sort spec "f1 asc,f2 desc" ('+' or spaces between field and direction; score is
        /// ignored). A missing value sorts first under asc and last under desc.
        /// </summary>
        public static Comparison<Doc> Comparer(string spec, Schema schema)
        {
            List<Tuple<string, bool>> keys = new List<Tuple<string, bool>>();
            foreach (string clause in (spec ?? "").Replace('+', ' ').Split(','))
            {
                string[] parts = clause.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // A score clause is skipped, so "score desc" has no effect in this stub, unlike
                // Solr, where it orders documents by relevance.
                if (parts.Length == 0 || parts[0] == "score")
                {
                    continue;
                }
                // Any direction word that does not start with "desc", or a missing one, sorts
                // ascending here, unlike Solr, which rejects a sort clause without asc or desc.
                keys.Add(Tuple.Create(parts[0], parts.Length > 1 && parts[1].StartsWith("desc", StringComparison.OrdinalIgnoreCase)));
            }
            return (a, b) =>
            {
                foreach (Tuple<string, bool> k in keys)
                {
                    int c = Values.Compare(a.Get(k.Item1).FirstOrDefault(), b.Get(k.Item1).FirstOrDefault());
                    if (c != 0)
                    {
                        return k.Item2 ? -c : c;
                    }
                }
                return 0;
            };
        }

        /// <summary>
        /// A stable sort of documents by a sort spec.
        /// </summary>
        public static List<Doc> Sort(IEnumerable<Doc> docs, string spec, Schema schema)
        {
            if (string.IsNullOrWhiteSpace(spec))
            {
                return docs.ToList();
            }
            return docs.OrderBy(d => d, System.Collections.Generic.Comparer<Doc>.Create(Comparer(spec, schema))).ToList();
        }

        /// <summary>
        /// The whole reply: header with every parameter echoed, results or groups, facet_counts, stats, facets.
        /// </summary>
        public NamedList Execute(int qtime)
        {
            List<Doc> docs = Matches(null);
            // Without a sort parameter the documents stay in store order, unlike Solr, which
            // orders results by relevance score by default; no score is computed here.
            List<Doc> sorted = Sort(docs, p.Get("sort"), core.Schema);
            int start = RequestParams.ToInt(p.Get("start"), 0);
            int rows = RequestParams.ToInt(p.Get("rows"), 10);
            FieldList fl = new FieldList(p.Get("fl"), core);

            NamedList response = new NamedList();
            if (!p.Bool("omitHeader"))
            {
                response.Add("responseHeader", Header(p, 0, qtime));
            }
            if (p.Bool("group") && p.Get("group.field") != null)
            {
                Grouping(response, sorted, start, rows, fl);
            }
            else
            {
                DocList list = new DocList { NumFound = docs.Count, Start = start };
                List<Doc> page = sorted.Skip(start).Take(Math.Max(rows, 0)).ToList();
                list.Docs.AddRange(page.Select(fl.Render));
                response.Add("response", list);
                if (p.Bool("hl"))
                {
                    response.Add("highlighting", Highlighting(page));
                }
            }
            if (p.Bool("facet"))
            {
                response.Add("facet_counts", Facets());
            }
            if (p.Bool("stats"))
            {
                response.Add("stats", new ClassicStats(this, p, core).Build(docs));
            }
            List<string> jsonFacets = p.GetAll("json.facet");
            if (jsonFacets.Count > 0)
            {
                response.Add("facets", new JsonFacets(this, core, ctx).Run(jsonFacets, docs));
            }
            return response;
        }

        /// <summary>
        /// hl: per document (by unique key), per hl.fl field that holds a term of q, the field's values with each
        /// such term wrapped in the field's hl.simple.pre and hl.simple.post (&lt;em&gt; and &lt;/em&gt; by default).
        /// </summary>
        private NamedList Highlighting(List<Doc> page)
        {
            NamedList highlighting = new NamedList();
            // Without hl.fl no field is highlighted in this stub, unlike Solr, which then
            // highlights the df field.
            string[] fields = (p.Get("hl.fl") ?? "").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (Doc d in page)
            {
                NamedList byField = new NamedList();
                foreach (string field in fields)
                {
                    HashSet<string> terms;
                    if (!queryTerms.TryGetValue(field, out terms))
                    {
                        continue;
                    }
                    string pre = p.Field(field, "hl.simple.pre") ?? "<em>";
                    string post = p.Field(field, "hl.simple.post") ?? "</em>";
                    // Each matching value is returned whole with its terms wrapped, unlike Solr's
                    // default highlighter, which returns fragments of limited size (hl.fragsize).
                    List<object> fragments = d.Get(field).Select(Values.ToText).Where(v => Values.Tokenize(v).Any(terms.Contains))
                        .Select(v => (object)Regex.Replace(v, @"[\p{L}\p{Nd}_]+", m => terms.Contains(m.Value.ToLowerInvariant()) ? pre + m.Value + post : m.Value))
                        .ToList();
                    if (fragments.Count > 0)
                    {
                        byField.Add(field, fragments);
                    }
                }
                highlighting.Add(Values.ToText(d.Get(core.Schema.UniqueKey).FirstOrDefault()), byField);
            }
            return highlighting;
        }

        /// <summary>
        /// responseHeader: status, QTime and the echo of every parameter (one value as a string, several as a list).
        /// </summary>
        public static NamedList Header(RequestParams p, int status, int qtime)
        {
            NamedList header = new NamedList();
            header.Add("status", status);
            header.Add("QTime", qtime);
            if (p != null)
            {
                NamedList echo = new NamedList();
                foreach (string name in p.All.Select(kv => kv.Key).Distinct())
                {
                    List<string> values = p.GetAll(name);
                    echo.Add(name, values.Count == 1 ? (object)values[0] : values.Cast<object>().ToList());
                }
                header.Add("params", echo);
            }
            return header;
        }

        /// <summary>
        /// The distinct facet values of a field in a document: tokens for text fields, else the values' text.
        /// </summary>
        public static IEnumerable<string> FacetValues(Doc d, FieldDef def)
        {
            if (def.Kind == FieldKind.Text)
            {
                return d.Get(def.Name).SelectMany(v => Values.Tokenize(Values.ToText(v))).Distinct();
            }
            return d.Get(def.Name).Select(Values.ToText).Distinct();
        }

        /// <summary>
        /// The typed value behind a facet value text (for ordering and for typed output).
        /// </summary>
        public static object TypedValue(FieldDef def, string text)
        {
            return def.Kind == FieldKind.Text ? text : (Values.TryParse(def.Kind, text) ?? text);
        }

        private List<Doc> Base(LocalParams lp)
        {
            string ex = lp.Get("ex");
            return ex == null ? Matches(null) : Matches(ex.Split(',').Select(t => t.Trim()).ToList());
        }

        private void Grouping(NamedList response, List<Doc> sorted, int start, int rows, FieldList fl)
        {
            string field = p.Get("group.field");
            FieldDef def = core.Schema.Resolve(field);
            int limit = RequestParams.ToInt(p.Get("group.limit"), 1);
            int offset = RequestParams.ToInt(p.Get("group.offset"), 0);
            string groupSort = p.Get("group.sort");
            List<IGrouping<string, Doc>> groups = sorted.GroupBy(d => d.Get(field).Select(Values.ToText).FirstOrDefault()).ToList();

            if (p.Bool("group.main"))
            {
                List<Doc> flat = groups.SelectMany(g => Sort(g, groupSort, core.Schema).Skip(offset).Take(limit)).ToList();
                DocList main = new DocList { NumFound = sorted.Count, Start = start };
                main.Docs.AddRange(flat.Skip(start).Take(Math.Max(rows, 0)).Select(fl.Render));
                response.Add("response", main);
                return;
            }
            NamedList byField = new NamedList();
            byField.Add("matches", sorted.Count);
            if (p.Bool("group.ngroups"))
            {
                byField.Add("ngroups", groups.Count);
            }
            List<object> groupList = new List<object>();
            foreach (IGrouping<string, Doc> g in groups.Skip(start).Take(Math.Max(rows, 0)))
            {
                NamedList group = new NamedList();
                group.Add("groupValue", g.Key == null ? null : TypedValue(def, g.Key));
                DocList docs = new DocList { Name = "doclist", NumFound = g.Count(), Start = offset };
                docs.Docs.AddRange(Sort(g, groupSort, core.Schema).Skip(offset).Take(limit).Select(fl.Render));
                group.Add("doclist", docs);
                groupList.Add(group);
            }
            byField.Add("groups", groupList);
            NamedList grouped = new NamedList();
            grouped.Add(field, byField);
            response.Add("grouped", grouped);
        }

        private NamedList Facets()
        {
            NamedList counts = new NamedList();
            NamedList queries = new NamedList();
            foreach (string fq in p.GetAll("facet.query"))
            {
                LocalParams lp = QueryParser.SplitLocalParams(fq);
                Func<Doc, bool> match = QueryParser.Parse(lp.Rest, NewContext(core, p));
                queries.Add(lp.Get("key") ?? fq, Base(lp).Count(match));
            }
            counts.Add("facet_queries", queries);

            NamedList fields = new NamedList();
            foreach (string ff in p.GetAll("facet.field"))
            {
                LocalParams lp = QueryParser.SplitLocalParams(ff);
                fields.Add(lp.Get("key") ?? lp.Rest, FieldFacet(lp.Rest.Trim(), Base(lp), lp.Get("terms")));
            }
            counts.Add("facet_fields", fields);

            List<string> dateFields = p.GetAll("facet.date");
            if (dateFields.Count > 0)
            {
                NamedList dates = new NamedList();
                foreach (string df in dateFields)
                {
                    LocalParams lp = QueryParser.SplitLocalParams(df);
                    dates.Add(lp.Get("key") ?? lp.Rest, RangeFacet(lp.Rest.Trim(), Base(lp), "facet.date"));
                }
                counts.Add("facet_dates", dates);
            }
            NamedList ranges = new NamedList();
            foreach (string rf in p.GetAll("facet.range"))
            {
                LocalParams lp = QueryParser.SplitLocalParams(rf);
                ranges.Add(lp.Get("key") ?? lp.Rest, RangeFacet(lp.Rest.Trim(), Base(lp), "facet.range"));
            }
            counts.Add("facet_ranges", ranges);
            return counts;
        }

        /// <summary>
        /// The counts of a field's values; with {!terms=a,b} (listed) only those terms are counted.
        /// </summary>
        private NamedList FieldFacet(string field, List<Doc> docs, string listed)
        {
            FieldDef def = core.Schema.Resolve(field);
            int limit = RequestParams.ToInt(p.Field(field, "facet.limit"), 100);
            int offset = RequestParams.ToInt(p.Field(field, "facet.offset"), 0);
            int mincount = RequestParams.ToInt(p.Field(field, "facet.mincount"), 0);
            string prefix = p.Field(field, "facet.prefix");
            string sort = p.Field(field, "facet.sort") ?? (limit > 0 ? "count" : "index");
            string groupField = p.Bool("group") && p.Bool("group.facet") ? p.Get("group.field") : null;

            Dictionary<string, HashSet<string>> groupsPerValue = new Dictionary<string, HashSet<string>>();
            Dictionary<string, int> counts = new Dictionary<string, int>();
            foreach (Doc d in docs)
            {
                foreach (string v in FacetValues(d, def))
                {
                    int c;
                    counts.TryGetValue(v, out c);
                    counts[v] = c + 1;
                    if (groupField != null)
                    {
                        HashSet<string> g;
                        if (!groupsPerValue.TryGetValue(v, out g))
                        {
                            groupsPerValue[v] = g = new HashSet<string>();
                        }
                        g.Add(d.Get(groupField).Select(Values.ToText).FirstOrDefault() ?? "");
                    }
                }
            }
            if (groupField != null)
            {
                counts = groupsPerValue.ToDictionary(kv => kv.Key, kv => kv.Value.Count);
            }
            if (listed != null)
            {
                counts = listed.Split(',').Select(t => t.Trim()).Distinct().ToDictionary(t => t, t => counts.TryGetValue(t, out int c) ? c : 0);
            }
            else if (mincount <= 0)
            {
                // As in Solr, with mincount 0 every value indexed in the core is listed, unmatched ones with 0.
                foreach (string v in core.Docs.SelectMany(d => FacetValues(d, def)))
                {
                    counts.TryAdd(v, 0);
                }
            }
            IEnumerable<KeyValuePair<string, int>> items = counts.Where(kv => kv.Value >= mincount && (prefix == null || kv.Key.StartsWith(prefix, StringComparison.Ordinal)));
            Comparison<string> byValue = (a, b) => Values.Compare(TypedValue(def, a), TypedValue(def, b));
            List<KeyValuePair<string, int>> ordered = items.ToList();
            if (sort == "count" || sort == "true")
            {
                ordered.Sort((a, b) => a.Value != b.Value ? b.Value.CompareTo(a.Value) : byValue(a.Key, b.Key));
            }
            else
            {
                ordered.Sort((a, b) => byValue(a.Key, b.Key));
            }
            NamedList result = new NamedList { IsMap = false };
            foreach (KeyValuePair<string, int> kv in ordered.Skip(offset).Take(limit < 0 ? int.MaxValue : limit))
            {
                result.Add(kv.Key, kv.Value);
            }
            return result;
        }

        /// <summary>
        /// facet.range (counts under "counts") or the old facet.date (counts directly in the field's list).
        /// A start or end of "*" is taken from the smallest or largest value.
        /// </summary>
        private NamedList RangeFacet(string field, List<Doc> docs, string prefix)
        {
            FieldDef def = core.Schema.Resolve(field);
            bool isDate = def.Kind == FieldKind.Date;
            string startText = p.Field(field, prefix + ".start");
            string endText = p.Field(field, prefix + ".end");
            string gap = (p.Field(field, prefix + ".gap") ?? "").Trim();
            bool hardEnd = string.Equals(p.Field(field, prefix + ".hardend"), "true", StringComparison.OrdinalIgnoreCase);
            List<string> other = p.GetAll("f." + field + "." + prefix + ".other").Concat(p.GetAll(prefix + ".other")).ToList();

            List<object> values = docs.SelectMany(d => d.Get(field)).ToList();
            object start = RangeBound(def, startText, values, true);
            object end = RangeBound(def, endText, values, false);
            NamedList buckets = new NamedList { IsMap = false };
            object lo = start;
            object last = start;
            for (int n = 0; lo != null && end != null && Values.Compare(lo, end) < 0 && n < 10000; n++)
            {
                object hi = Step(def, lo, gap);
                if (hi == null || Values.Compare(hi, lo) <= 0)
                {
                    break;
                }
                if (hardEnd && Values.Compare(hi, end) > 0)
                {
                    hi = end;
                }
                object from = lo;
                object to = hi;
                buckets.Add(Values.ToText(lo), docs.Count(d => d.Get(field).Any(v => Values.Compare(v, from) >= 0 && Values.Compare(v, to) < 0)));
                last = hi;
                lo = hi;
            }

            NamedList result = new NamedList();
            if (prefix == "facet.date")
            {
                result.AddRange(buckets);
            }
            else
            {
                result.Add("counts", buckets);
            }
            result.Add("gap", isDate ? (object)gap : TypedValue(def, gap.TrimStart('+')));
            result.Add("start", start);
            result.Add("end", last);
            bool all = other.Contains("all");
            if (start != null && last != null)
            {
                if (all || other.Contains("before"))
                {
                    result.Add("before", docs.Count(d => d.Get(field).Any(v => Values.Compare(v, start) < 0)));
                }
                if (all || other.Contains("after"))
                {
                    result.Add("after", docs.Count(d => d.Get(field).Any(v => Values.Compare(v, last) >= 0)));
                }
                if (all || other.Contains("between"))
                {
                    result.Add("between", docs.Count(d => d.Get(field).Any(v => Values.Compare(v, start) >= 0 && Values.Compare(v, last) < 0)));
                }
            }
            return result;
        }

        private static object RangeBound(FieldDef def, string text, List<object> values, bool isStart)
        {
            // An empty or "*" bound is taken from the data here, with the end one step past the
            // largest value, unlike Solr, which requires facet.range.start and facet.range.end and
            // rejects a request without them.
            if (string.IsNullOrEmpty(text) || text == "*")
            {
                if (values.Count == 0)
                {
                    return null;
                }
                object v = isStart ? values.Aggregate((a, b) => Values.Compare(a, b) <= 0 ? a : b) : values.Aggregate((a, b) => Values.Compare(a, b) >= 0 ? a : b);
                return isStart ? v : Step(def, v, "+1") ?? v;
            }
            return Values.TryParse(def.Kind, text);
        }

        private static object Step(FieldDef def, object from, string gap)
        {
            if (from is DateTime)
            {
                string math = gap.Length > 0 && gap[0] != '+' && gap[0] != '-' && gap[0] != '/' ? "+" + gap : gap;
                if (math == "+1")
                {
                    math = "+1MILLISECOND";
                }
                return Values.ApplyDateMath((DateTime)from, math);
            }
            double g;
            if (!double.TryParse(gap, NumberStyles.Float, CultureInfo.InvariantCulture, out g))
            {
                return null;
            }
            if (from is long)
            {
                return (long)from + (long)g;
            }
            return (Values.ToNumber(from) ?? 0) + g;
        }
    }
}
