// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SolrStandIn.Streaming
{
    /// <summary>
    /// Evaluates the stream functions the plug-in builds (src/SolrIRPlugin/Streaming): search, facet, stats, select,
    /// sort, merge, having, top, rollup, fetch, innerJoin, reduce, cvdiff and gatherNodes. Every function reads its whole input
    /// and returns its tuples in order.
    /// </summary>
    internal static class StreamFunctions
    {
        private static readonly string[] StreamNames =
        {
            "search", "facet", "stats", "select", "sort", "merge", "having", "top", "rollup", "fetch", "innerJoin",
            "reduce", "cvdiff", "gatherNodes"
        };

        private static readonly Regex AliasPattern = new Regex(@"^(.*?)\s+as\s+(.+)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// The tuples of stream <paramref name="node"/>; throws on an unknown function or a missing parameter.
        /// </summary>
        public static List<StreamTuple> Evaluate(ExprNode node, IStreamSource source)
        {
            switch (node.Name.ToLowerInvariant())
            {
                case "search":
                    return Search(node, source);
                case "facet":
                    return Facet(node, source);
                case "stats":
                    return Stats(node, source);
                case "select":
                    return Select(node, source);
                case "sort":
                    return SortKey.StableSort(OneStream(node, source), SortKey.Parse(Required(node, "by")));
                case "merge":
                    return Merge(node, source);
                case "having":
                    return Having(node, source);
                case "top":
                    return Top(node, source);
                case "rollup":
                    return Rollup(node, source);
                case "fetch":
                    return Fetch(node, source);
                case "innerjoin":
                    return InnerJoin(node, source);
                case "reduce":
                    return Reduce(node, source);
                case "cvdiff":
                    return CvDiff(node, source);
                case "gathernodes":
                    return GatherNodes(node, source);
                default:
                    throw new NotSupportedException("Stream function " + node.Name + " is not supported");
            }
        }

        /// <summary>
        /// search(coll, q, fq*, sort, fl, rows, start, qt): the matching documents, sorted, paged unless qt="/export"
        /// (rows defaults to 10, start to 0), each holding only the fl fields ("*" all, "alias:field" renames).
        /// </summary>
        private static List<StreamTuple> Search(ExprNode node, IStreamSource source)
        {
            List<StreamTuple> docs = Query(node, source, Collection(node));
            docs = SortKey.StableSort(docs, SortKey.Parse(node.Param("sort")));
            if (!string.Equals(node.Param("qt"), "/export", StringComparison.OrdinalIgnoreCase))
            {
                int start = Int(node.Param("start"), 0, "start");
                int rows = Int(node.Param("rows"), 10, "rows");
                docs = docs.Skip(start).Take(rows).ToList();
            }
            string fl = node.Param("fl");
            if (string.IsNullOrWhiteSpace(fl))
            {
                return docs;
            }
            List<string> fields = Split(fl);
            return docs.Select(doc => Project(doc, fields)).ToList();
        }

        private static StreamTuple Project(StreamTuple doc, List<string> fields)
        {
            StreamTuple tuple = new StreamTuple();
            foreach (string entry in fields)
            {
                if (entry == "*")
                {
                    foreach (KeyValuePair<string, object> pair in doc.Where(f => !tuple.ContainsKey(f.Key)))
                    {
                        tuple[pair.Key] = pair.Value;
                    }
                    continue;
                }
                int colon = entry.IndexOf(':');
                string name = colon > 0 ? entry.Substring(0, colon) : entry;
                string field = colon > 0 ? entry.Substring(colon + 1) : entry;
                if (doc.TryGetValue(field, out object value))
                {
                    tuple[name] = value;
                }
            }
            return tuple;
        }

        /// <summary>
        /// facet(coll, q, fq*, buckets, bucketSorts, bucketSizeLimit|rows, metrics...): one tuple per value (per value
        /// combination when several buckets) of the bucket fields, {bucket:value, metric:value...}; documents without a
        /// bucket value are left out, a multi-valued field gives one bucket per value. Buckets are ordered by
        /// bucketSorts (default count(*) desc, ties by value asc) and cut to the limit (-1: no limit; default 10).
        /// </summary>
        private static List<StreamTuple> Facet(ExprNode node, IStreamSource source)
        {
            List<StreamTuple> docs = Query(node, source, Collection(node));
            List<string> buckets = Split(Required(node, "buckets"));
            List<Metric> metrics = Metric.Of(node);
            long limit = Int(node.Param("bucketSizeLimit") ?? node.Param("rows"), 10, "bucketSizeLimit");

            Dictionary<string, KeyValuePair<List<object>, List<StreamTuple>>> groups = new Dictionary<string, KeyValuePair<List<object>, List<StreamTuple>>>();
            foreach (StreamTuple doc in docs)
            {
                IEnumerable<List<object>> combinations = new[] { new List<object>() };
                foreach (string bucket in buckets)
                {
                    List<object> values = Values.Each(doc.Get(bucket)).GroupBy(Values.Key).Select(g => g.First()).ToList();
                    combinations = combinations.SelectMany(c => values.Select(v => c.Concat(new[] { v }).ToList())).ToList();
                }
                foreach (List<object> combination in combinations)
                {
                    string key = string.Join("\u0002", combination.Select(Values.Key));
                    if (!groups.TryGetValue(key, out KeyValuePair<List<object>, List<StreamTuple>> group))
                    {
                        group = new KeyValuePair<List<object>, List<StreamTuple>>(combination, new List<StreamTuple>());
                        groups[key] = group;
                    }
                    group.Value.Add(doc);
                }
            }

            List<StreamTuple> tuples = new List<StreamTuple>();
            foreach (KeyValuePair<List<object>, List<StreamTuple>> group in groups.Values)
            {
                StreamTuple tuple = new StreamTuple();
                for (int i = 0; i < buckets.Count; i++)
                {
                    tuple[buckets[i]] = group.Key[i];
                }
                AddMetrics(tuple, metrics, group.Value);
                tuples.Add(tuple);
            }
            List<SortKey> byValue = buckets.Select(b => new SortKey { Field = b }).ToList();
            tuples = SortKey.StableSort(SortKey.StableSort(tuples, byValue), SortKey.Parse(node.Param("bucketSorts") ?? "count(*) desc"));
            return limit < 0 ? tuples : tuples.Take((int)Math.Min(limit, int.MaxValue)).ToList();
        }

        /// <summary>
        /// stats(coll, q, fq*, metrics...): one tuple of the metrics over every matching document (also when none match).
        /// </summary>
        private static List<StreamTuple> Stats(ExprNode node, IStreamSource source)
        {
            List<StreamTuple> docs = Query(node, source, Collection(node));
            StreamTuple tuple = new StreamTuple();
            AddMetrics(tuple, Metric.Of(node), docs);
            return new List<StreamTuple> { tuple };
        }

        /// <summary>
        /// select(stream, field, "field as alias", replace(f, v, withValue=w), replace(f, v, withField=g)...): each
        /// tuple keeps only the listed fields (renamed by "as"); then every replace sets output field f to w (or to
        /// field g) where its value's text equals v (v null matches a missing value).
        /// </summary>
        private static List<StreamTuple> Select(ExprNode node, IStreamSource source)
        {
            List<StreamTuple> input = OneStream(node, source);
            List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
            List<ExprNode> replaces = new List<ExprNode>();
            foreach (ExprArg arg in node.Positional.Where(a => !IsStream(a.Call)))
            {
                if (arg.Call != null && arg.Call.Is("replace"))
                {
                    replaces.Add(arg.Call);
                    continue;
                }
                string text = arg.Call != null ? (Metric.IsMetric(arg.Call) ? Metric.From(arg.Call).Name : arg.Value) : arg.Unescaped.Trim();
                Match alias = AliasPattern.Match(text);
                fields.Add(alias.Success
                    ? new KeyValuePair<string, string>(alias.Groups[1].Value.Trim(), alias.Groups[2].Value.Trim())
                    : new KeyValuePair<string, string>(text, text));
            }

            List<StreamTuple> output = new List<StreamTuple>();
            foreach (StreamTuple tuple in input)
            {
                StreamTuple selected = new StreamTuple();
                foreach (KeyValuePair<string, string> field in fields)
                {
                    if (tuple.TryGetValue(field.Key, out object value))
                    {
                        selected[field.Value] = value;
                    }
                }
                foreach (ExprNode replace in replaces)
                {
                    Replace(replace, tuple, selected);
                }
                output.Add(selected);
            }
            return output;
        }

        private static void Replace(ExprNode replace, StreamTuple input, StreamTuple selected)
        {
            List<ExprArg> positional = replace.Positional.ToList();
            ExprArg withValue = replace.Args.LastOrDefault(a => string.Equals(a.ParamName, "withValue", StringComparison.OrdinalIgnoreCase));
            ExprArg withField = replace.Args.LastOrDefault(a => string.Equals(a.ParamName, "withField", StringComparison.OrdinalIgnoreCase));
            if (positional.Count != 2 || (withValue == null) == (withField == null))
            {
                throw new InvalidOperationException("Invalid replace: " + replace.Text);
            }
            string field = positional[0].Unescaped;
            string match = positional[1].Unescaped;
            object replacement = withValue != null
                ? withValue.Unescaped
                : selected.Get(withField.Unescaped) ?? input.Get(withField.Unescaped);

            object current = selected.Get(field);
            if (current is List<object> list)
            {
                selected[field] = list.Select(v => Values.Text(v) == match ? replacement : v).Where(v => v != null).ToList();
            }
            else if (match == "null" ? current == null : current != null && Values.Text(current) == match)
            {
                if (replacement == null)
                {
                    selected.Remove(field);
                }
                else
                {
                    selected[field] = replacement;
                }
            }
        }

        /// <summary>
        /// merge(stream1, stream2..., on): an ordered merge of the (already sorted) inputs by on; on equal keys the
        /// earlier stream goes first.
        /// </summary>
        private static List<StreamTuple> Merge(ExprNode node, IStreamSource source)
        {
            List<SortKey> on = SortKey.Parse(Required(node, "on"));
            List<List<StreamTuple>> inputs = Streams(node).Select(s => Evaluate(s, source)).ToList();
            if (inputs.Count == 0)
            {
                throw new InvalidOperationException("merge needs source streams");
            }
            int[] next = new int[inputs.Count];
            List<StreamTuple> output = new List<StreamTuple>();
            while (true)
            {
                int best = -1;
                for (int i = 0; i < inputs.Count; i++)
                {
                    if (next[i] < inputs[i].Count
                        && (best < 0 || SortKey.Compare(on, inputs[i][next[i]], inputs[best][next[best]]) < 0))
                    {
                        best = i;
                    }
                }
                if (best < 0)
                {
                    return output;
                }
                output.Add(inputs[best][next[best]++]);
            }
        }

        /// <summary>
        /// having(stream, booleanEvaluator): the tuples for which the evaluator (e.g. gteq(count(*),2)) is true.
        /// </summary>
        private static List<StreamTuple> Having(ExprNode node, IStreamSource source)
        {
            List<StreamTuple> input = OneStream(node, source);
            ExprArg evaluator = node.Positional.FirstOrDefault(a => !IsStream(a.Call));
            if (evaluator == null)
            {
                throw new InvalidOperationException("having needs a boolean evaluator");
            }
            return input.Where(t =>
            {
                object result = Evaluator.Evaluate(evaluator, t);
                if (result is bool b)
                {
                    return b;
                }
                throw new InvalidOperationException("having evaluator " + evaluator.Value + " is not boolean");
            }).ToList();
        }

        /// <summary>
        /// top(stream, n, sort): the first n tuples under sort (stable; no sort keeps the input order).
        /// </summary>
        private static List<StreamTuple> Top(ExprNode node, IStreamSource source)
        {
            int n = Int(Required(node, "n"), 0, "n");
            return SortKey.StableSort(OneStream(node, source), SortKey.Parse(node.Param("sort"))).Take(n).ToList();
        }

        /// <summary>
        /// rollup(stream, over, metrics...): one tuple per run of adjacent tuples with equal over fields,
        /// {over fields..., metrics...}; over="*" (or none) makes one run of all tuples. No tuples in, none out.
        /// </summary>
        private static List<StreamTuple> Rollup(ExprNode node, IStreamSource source)
        {
            List<StreamTuple> input = OneStream(node, source);
            List<string> over = Split(node.Param("over") ?? "*").Where(f => f != "*").ToList();
            List<Metric> metrics = Metric.Of(node);
            List<StreamTuple> output = new List<StreamTuple>();
            foreach (List<StreamTuple> run in Runs(input, over))
            {
                StreamTuple tuple = new StreamTuple();
                foreach (string field in over)
                {
                    tuple[field] = run[0].Get(field);
                }
                AddMetrics(tuple, metrics, run);
                output.Add(tuple);
            }
            return output;
        }

        /// <summary>
        /// fetch(coll, stream, fl, on): every tuple, with the fl fields added from the first document of coll whose
        /// field equals the tuple's (on="f", or on="tupleField=collField").
        /// </summary>
        private static List<StreamTuple> Fetch(ExprNode node, IStreamSource source)
        {
            string collection = Collection(node);
            List<StreamTuple> input = OneStream(node, source);
            List<string> fields = Split(Required(node, "fl"));
            KeyValuePair<string, string> on = JoinFields(Required(node, "on"));

            Dictionary<string, StreamTuple> index = new Dictionary<string, StreamTuple>();
            foreach (StreamTuple doc in Query(source, collection, null, new List<string>()))
            {
                foreach (object value in Values.Each(doc.Get(on.Value)))
                {
                    index.TryAdd(Values.Key(value), doc);
                }
            }
            foreach (StreamTuple tuple in input)
            {
                StreamTuple doc = Values.Each(tuple.Get(on.Key)).Select(v => index.GetValueOrDefault(Values.Key(v))).FirstOrDefault(d => d != null);
                if (doc == null)
                {
                    continue;
                }
                foreach (string field in fields)
                {
                    if (doc.TryGetValue(field, out object value))
                    {
                        tuple[field] = value;
                    }
                }
            }
            return input;
        }

        /// <summary>
        /// innerJoin(left, right, on): for each left tuple (in order) and each right tuple (in order) with an equal
        /// on field (on="f", or on="leftField=rightField"), the left fields overlaid with the right fields.
        /// </summary>
        private static List<StreamTuple> InnerJoin(ExprNode node, IStreamSource source)
        {
            List<ExprNode> streams = Streams(node);
            if (streams.Count != 2)
            {
                throw new InvalidOperationException("innerJoin needs two streams");
            }
            KeyValuePair<string, string> on = JoinFields(Required(node, "on"));
            List<StreamTuple> left = Evaluate(streams[0], source);
            ILookup<string, StreamTuple> right = Evaluate(streams[1], source)
                .Where(t => t.Get(on.Value) != null)
                .ToLookup(t => Values.Key(t.Get(on.Value)));
            List<StreamTuple> output = new List<StreamTuple>();
            foreach (StreamTuple l in left.Where(t => t.Get(on.Key) != null))
            {
                foreach (StreamTuple r in right[Values.Key(l.Get(on.Key))])
                {
                    StreamTuple joined = new StreamTuple(l);
                    foreach (KeyValuePair<string, object> field in r)
                    {
                        joined[field.Key] = field.Value;
                    }
                    output.Add(joined);
                }
            }
            return output;
        }

        /// <summary>
        /// reduce(stream, by, group(sort, n)): one tuple per run of adjacent tuples with equal by fields: the run's
        /// first tuple under the group sort, plus "group": the run's first n tuples under that sort (n defaults to 5).
        /// </summary>
        private static List<StreamTuple> Reduce(ExprNode node, IStreamSource source)
        {
            List<StreamTuple> input = OneStream(node, source);
            List<string> by = Split(Required(node, "by"));
            ExprNode group = node.Positional.Select(a => a.Call).FirstOrDefault(c => c != null && c.Is("group"));
            if (group == null)
            {
                throw new InvalidOperationException("reduce needs a group(sort, n) operation");
            }
            List<SortKey> sort = SortKey.Parse(group.Param("sort"));
            int n = Int(group.Param("n"), 5, "n");
            if (n < 1)
            {
                throw new InvalidOperationException("group needs n of at least 1");
            }
            List<StreamTuple> output = new List<StreamTuple>();
            foreach (List<StreamTuple> run in Runs(input, by))
            {
                List<StreamTuple> members = SortKey.StableSort(run, sort).Take(n).ToList();
                StreamTuple tuple = new StreamTuple(members[0]);
                tuple["group"] = members;
                output.Add(tuple);
            }
            return output;
        }

        /// <summary>
        /// cvdiff(stream, id, compare): the tuples whose id field's value differs from their compare field's value.
        /// Without a stream, or with an empty id or compare, there is no meaning and it fails.
        /// </summary>
        private static List<StreamTuple> CvDiff(ExprNode node, IStreamSource source)
        {
            string id = node.Param("id");
            string compare = node.Param("compare");
            if (string.IsNullOrWhiteSpace(id) || string.IsNullOrWhiteSpace(compare))
            {
                throw new InvalidOperationException("cvdiff needs both id and compare fields");
            }
            return OneStream(node, source).Where(t => Values.Key(t.Get(id)) != Values.Key(t.Get(compare))).ToList();
        }

        /// <summary>
        /// gatherNodes(coll, walk="v1,v2->f1", gather="f2", scatter, trackTraversal, maxDocFreq, fq*): one tuple
        /// {node, collection, field, level} per distinct f2 value (level 1, in first-seen order) of the documents that
        /// match every fq and whose f1 holds a walk value; a walk value is not gathered again. A walk value held by more
        /// than maxDocFreq documents of the core is not walked. scatter "branches" adds the walk values first (level 0,
        /// field "node", as Solr names literal roots); "leaves" (the default) keeps the gathered nodes. trackTraversal
        /// adds "ancestors": the walk values that led to the node (none for a walk value).
        /// </summary>
        private static List<StreamTuple> GatherNodes(ExprNode node, IStreamSource source)
        {
            string collection = Collection(node);
            string gather = Required(node, "gather");
            string[] walk = Required(node, "walk").Split("->");
            string walkField = walk[1].Trim();
            List<string> roots = Split(walk[0]).Distinct().ToList();
            List<string> scatter = Split(node.Param("scatter") ?? "leaves").Select(s => s.ToLowerInvariant()).ToList();
            bool track = string.Equals(node.Param("trackTraversal"), "true", StringComparison.OrdinalIgnoreCase);
            int maxDocFreq = Int(node.Param("maxDocFreq"), -1, "maxDocFreq");

            HashSet<string> walked = new HashSet<string>(roots);
            if (maxDocFreq > -1)
            {
                List<string> held = Query(source, collection, null, new List<string>()).SelectMany(d => Texts(d, walkField).Distinct()).ToList();
                walked.RemoveWhere(r => held.Count(v => v == r) > maxDocFreq);
            }
            OrderedDictionary<string, List<string>> leaves = new OrderedDictionary<string, List<string>>();
            foreach (StreamTuple doc in Query(source, collection, null, node.Params("fq")))
            {
                List<string> from = Texts(doc, walkField).Where(walked.Contains).Distinct().ToList();
                if (from.Count == 0)
                {
                    continue;
                }
                foreach (string value in Texts(doc, gather).Where(v => !roots.Contains(v)))
                {
                    if (!leaves.TryGetValue(value, out List<string> ancestors))
                    {
                        leaves.Add(value, ancestors = new List<string>());
                    }
                    ancestors.AddRange(from.Where(a => !ancestors.Contains(a)).ToList());
                }
            }

            List<StreamTuple> tuples = new List<StreamTuple>();
            if (scatter.Contains("branches"))
            {
                tuples.AddRange(roots.Select(r => NodeTuple(r, collection, "node", 0, track ? new List<string>() : null)));
            }
            if (scatter.Contains("leaves"))
            {
                tuples.AddRange(leaves.Select(l => NodeTuple(l.Key, collection, gather, 1, track ? l.Value : null)));
            }
            return tuples;
        }

        private static IEnumerable<string> Texts(StreamTuple doc, string field)
        {
            return Values.Each(doc.Get(field)).Select(Values.Text);
        }

        private static StreamTuple NodeTuple(string value, string collection, string field, long level, List<string> ancestors)
        {
            StreamTuple tuple = new StreamTuple { ["node"] = value, ["collection"] = collection, ["field"] = field, ["level"] = level };
            if (ancestors != null)
            {
                tuple["ancestors"] = ancestors.Cast<object>().ToList();
            }
            return tuple;
        }

        private static IEnumerable<List<StreamTuple>> Runs(List<StreamTuple> input, List<string> fields)
        {
            List<StreamTuple> run = null;
            string runKey = null;
            foreach (StreamTuple tuple in input)
            {
                string key = string.Join("\u0002", fields.Select(f => Values.Key(tuple.Get(f))));
                if (run == null || key != runKey)
                {
                    if (run != null)
                    {
                        yield return run;
                    }
                    run = new List<StreamTuple>();
                    runKey = key;
                }
                run.Add(tuple);
            }
            if (run != null)
            {
                yield return run;
            }
        }

        private static void AddMetrics(StreamTuple tuple, List<Metric> metrics, List<StreamTuple> docs)
        {
            foreach (Metric metric in metrics)
            {
                tuple[metric.Name] = metric.Compute(docs);
            }
        }

        private static List<StreamTuple> Query(ExprNode node, IStreamSource source, string collection)
        {
            return Query(source, collection, node.Param("q"), node.Params("fq"));
        }

        private static List<StreamTuple> Query(IStreamSource source, string collection, string q, List<string> fq)
        {
            string query = string.IsNullOrWhiteSpace(q) ? "*:*" : q;
            return source.Select(collection, query, fq).Select(doc => new StreamTuple(doc)).ToList();
        }

        private static string Collection(ExprNode node)
        {
            ExprArg arg = node.Positional.FirstOrDefault(a => a.Call == null);
            if (arg == null || string.IsNullOrWhiteSpace(arg.Value))
            {
                throw new InvalidOperationException(node.Name + " needs a collection");
            }
            return arg.Unescaped.Trim();
        }

        private static bool IsStream(ExprNode call)
        {
            return call != null && StreamNames.Any(s => call.Is(s));
        }

        private static List<ExprNode> Streams(ExprNode node)
        {
            return node.Positional.Where(a => IsStream(a.Call)).Select(a => a.Call).ToList();
        }

        private static List<StreamTuple> OneStream(ExprNode node, IStreamSource source)
        {
            List<ExprNode> streams = Streams(node);
            if (streams.Count != 1)
            {
                throw new InvalidOperationException(node.Name + " needs exactly one source stream");
            }
            return Evaluate(streams[0], source);
        }

        private static string Required(ExprNode node, string name)
        {
            string value = node.Param(name);
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new InvalidOperationException(node.Name + " needs the parameter " + name);
            }
            return value;
        }

        private static int Int(string text, int defaultValue, string name)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return defaultValue;
            }
            if (!long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long value))
            {
                throw new InvalidOperationException("Invalid number for " + name + ": " + text);
            }
            return (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, value));
        }

        private static List<string> Split(string list)
        {
            return list.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }

        private static KeyValuePair<string, string> JoinFields(string on)
        {
            string[] parts = on.Split('=');
            return parts.Length == 2
                ? new KeyValuePair<string, string>(parts[0].Trim(), parts[1].Trim())
                : new KeyValuePair<string, string>(on.Trim(), on.Trim());
        }
    }
}
