// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SolrStandIn
{
    /// <summary>
    /// A {!collapse ...} filter: keep one document per value of Field.
    /// </summary>
    public class CollapseSpec
    {
        /// <summary>
        /// The field whose values group the documents.
        /// </summary>
        public string Field;

        /// <summary>
        /// The sort that picks each group's document (null: the first in order).
        /// </summary>
        public string Sort;

        /// <summary>
        /// ignore, expand or collapse: what happens to documents without a value.
        /// </summary>
        public string NullPolicy;
    }

    /// <summary>
    /// What a query is parsed against: the core, the request parameters (for $name references), the fields that
    /// bare terms search, and the collapse filters met while parsing.
    /// </summary>
    public class QueryContext
    {
        /// <summary>
        /// The core whose schema and documents the query reads.
        /// </summary>
        public Core Core;

        /// <summary>
        /// Looks up a request parameter, for $name references.
        /// </summary>
        public Func<string, string> Param = name => null;

        /// <summary>
        /// The fields a term without a field searches.
        /// </summary>
        public List<string> DefaultFields = new List<string>();

        /// <summary>
        /// The {!collapse} filters met while parsing; they apply after every other filter.
        /// </summary>
        public List<CollapseSpec> Collapses = new List<CollapseSpec>();

        /// <summary>
        /// The text terms met while parsing, by field, for highlighting; null collects none.
        /// </summary>
        public Dictionary<string, HashSet<string>> Terms;
    }

    /// <summary>
    /// The local parameters of a {!type k=v ...} prefix and the query text after it.
    /// </summary>
    public class LocalParams
    {
        /// <summary>
        /// The parser type (terms, collapse, graph, edismax ...), or null.
        /// </summary>
        public string Type;

        /// <summary>
        /// The key=value parameters.
        /// </summary>
        public Dictionary<string, string> Values = new Dictionary<string, string>();

        /// <summary>
        /// The text after the prefixes.
        /// </summary>
        public string Rest;

        /// <summary>
        /// A parameter value, or null.
        /// </summary>
        public string Get(string name)
        {
            string v;
            return Values.TryGetValue(name, out v) ? v : null;
        }
    }

    /// <summary>
    /// The query syntax the plug-in produces (standard Lucene syntax, default operator OR, with the {!...} local
    /// parameter prefixes it uses), compiled into a document predicate.
    /// </summary>
    public class QueryParser
    {
        private enum Occur
        {
            Should,
            Must,
            MustNot
        }

        private class TermSpec
        {
            public string Text = "";
            public bool Wildcard;
            public StringBuilder Pattern = new StringBuilder();
        }

        private readonly string s;
        private int pos;
        private readonly QueryContext ctx;

        private QueryParser(string text, QueryContext context)
        {
            s = text;
            ctx = context;
        }

        /// <summary>
        /// Compiles a query (possibly with stacked {!...} prefixes) into a predicate. A blank query matches nothing.
        /// </summary>
        public static Func<Doc, bool> Parse(string text, QueryContext ctx)
        {
            return Compile(SplitLocalParams(text ?? ""), ctx);
        }

        /// <summary>
        /// Splits the {!...} prefixes at the start of a text (stacked prefixes are merged) from the rest.
        /// </summary>
        public static LocalParams SplitLocalParams(string text)
        {
            LocalParams lp = new LocalParams();
            string rest = text.TrimStart();
            while (rest.StartsWith("{!"))
            {
                int end = FindClose(rest, 2, '}');
                if (end < 0)
                {
                    break;
                }
                string type;
                foreach (KeyValuePair<string, string> kv in ParseParamList(rest.Substring(2, end - 2), out type))
                {
                    lp.Values[kv.Key] = kv.Value;
                }
                if (type != null)
                {
                    lp.Type = type;
                }
                rest = rest.Substring(end + 1).TrimStart();
            }
            if (lp.Type == null && lp.Values.ContainsKey("type"))
            {
                lp.Type = lp.Values["type"];
            }
            lp.Rest = rest;
            return lp;
        }

        /// <summary>
        /// Parses "type k=v k='v w' k=\"v\"" (the inside of {!...} or of a [transformer ...]); the first bare word
        /// is the type. Quoted values take backslash escapes.
        /// </summary>
        public static Dictionary<string, string> ParseParamList(string body, out string type)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            type = null;
            int i = 0;
            while (i < body.Length)
            {
                while (i < body.Length && char.IsWhiteSpace(body[i]))
                {
                    i++;
                }
                if (i >= body.Length)
                {
                    break;
                }
                int start = i;
                while (i < body.Length && body[i] != '=' && !char.IsWhiteSpace(body[i]))
                {
                    i++;
                }
                string key = body.Substring(start, i - start);
                if (i >= body.Length || body[i] != '=')
                {
                    if (type == null)
                    {
                        type = key;
                    }
                    continue;
                }
                i++;
                StringBuilder value = new StringBuilder();
                if (i < body.Length && (body[i] == '\'' || body[i] == '"'))
                {
                    char quote = body[i++];
                    while (i < body.Length && body[i] != quote)
                    {
                        if (body[i] == '\\' && i + 1 < body.Length)
                        {
                            i++;
                        }
                        value.Append(body[i++]);
                    }
                    i++;
                }
                else
                {
                    while (i < body.Length && !char.IsWhiteSpace(body[i]))
                    {
                        value.Append(body[i++]);
                    }
                }
                result[key] = value.ToString();
            }
            return result;
        }

        /// <summary>
        /// The index of the closing character that ends a {!...} or [...] opened before <paramref name="from"/>,
        /// skipping quoted parts; -1 when there is none.
        /// </summary>
        public static int FindClose(string text, int from, char close)
        {
            for (int i = from; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\'' || c == '"')
                {
                    for (i++; i < text.Length && text[i] != c; i++)
                    {
                        if (text[i] == '\\')
                        {
                            i++;
                        }
                    }
                }
                else if (c == close)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// A regex for a wildcard text: '*' any run, '?' one character, backslash escapes the next character.
        /// </summary>
        public static Regex WildcardRegex(string text, bool ignoreCase)
        {
            StringBuilder rx = new StringBuilder("^");
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    rx.Append(Regex.Escape(text[++i].ToString()));
                }
                else if (c == '*')
                {
                    rx.Append(".*");
                }
                else if (c == '?')
                {
                    rx.Append('.');
                }
                else
                {
                    rx.Append(Regex.Escape(c.ToString()));
                }
            }
            rx.Append('$');
            return new Regex(rx.ToString(), RegexOptions.Singleline | (ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None));
        }

        private static Func<Doc, bool> Compile(LocalParams lp, QueryContext ctx)
        {
            string v = lp.Get("v") ?? lp.Rest;
            if (v.StartsWith("$"))
            {
                v = ctx.Param(v.Substring(1)) ?? "";
            }
            // Any other type, such as edismax, func or frange, falls through to the standard
            // syntax below with its local parameters (qf, mm and the like) unread, whereas Solr
            // runs that type's own parser; a {!func} value, for instance, is a function there, not
            // a query.
            switch (lp.Type)
            {
                case "terms":
                    return TermsQuery(lp, v, ctx);
                case "collapse":
                    ctx.Collapses.Add(new CollapseSpec { Field = lp.Get("field"), Sort = lp.Get("sort"), NullPolicy = lp.Get("nullPolicy") ?? "ignore" });
                    return d => true;
                case "graph":
                    return GraphQuery(lp, v, ctx);
                case "geofilt":
                case "bbox":
                    return GeoQuery(lp, ctx);
            }
            if (string.IsNullOrWhiteSpace(v))
            {
                return d => false;
            }
            QueryParser parser = new QueryParser(v, ctx);
            Func<Doc, bool> q = parser.ParseBoolean(null, false);
            parser.SkipWs();
            if (parser.pos < parser.s.Length)
            {
                throw parser.Error();
            }
            return q;
        }

        private static Func<Doc, bool> TermsQuery(LocalParams lp, string v, QueryContext ctx)
        {
            string field = lp.Get("f");
            FieldDef def = ctx.Core.Schema.Resolve(field);
            string separator = lp.Get("separator") ?? ",";
            List<string> raw = v.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
            if (def.Kind == FieldKind.Text)
            {
                HashSet<string> tokens = new HashSet<string>(raw.Select(x => x.ToLowerInvariant()));
                return d => d.Get(field).Any(x => Values.Tokenize(Values.ToText(x)).Any(tokens.Contains));
            }
            List<object> wanted = raw.Select(x => Values.TryParse(def.Kind, x)).Where(x => x != null).ToList();
            return d => d.Get(field).Any(x => wanted.Any(w => Values.Compare(x, w) == 0));
        }

        /// <summary>
        /// {!geofilt} (within d km of pt, great-circle) or {!bbox} (inside the box around that circle) on a "lat,lon"
        /// field; sfield, pt and d come from the local parameters or else from the request.
        /// </summary>
        private static Func<Doc, bool> GeoQuery(LocalParams lp, QueryContext ctx)
        {
            string field = lp.Get("sfield") ?? ctx.Param("sfield");
            double[] pt = LatLon(lp.Get("pt") ?? ctx.Param("pt"));
            double d;
            if (field == null || pt == null || !double.TryParse(lp.Get("d") ?? ctx.Param("d"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
            {
                throw new SolrException(400, "{!" + lp.Type + "} needs sfield, pt=lat,lon and d");
            }
            double dLat = d / 111.195;
            double dLon = dLat / Math.Max(Math.Cos(pt[0] * Math.PI / 180), 1e-9);
            Func<double[], bool> inside = lp.Type == "bbox"
                ? (Func<double[], bool>)(p => Math.Abs(p[0] - pt[0]) <= dLat && Math.Abs(p[1] - pt[1]) <= dLon)
                : (p => DistanceKm(pt, p) <= d);
            return doc => doc.Get(field).Select(v => LatLon(Values.ToText(v))).Any(p => p != null && inside(p));
        }

        private static double[] LatLon(string text)
        {
            string[] parts = (text ?? "").Split(',');
            double lat, lon;
            System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
            if (parts.Length == 2 && double.TryParse(parts[0].Trim(), System.Globalization.NumberStyles.Float, inv, out lat)
                && double.TryParse(parts[1].Trim(), System.Globalization.NumberStyles.Float, inv, out lon))
            {
                return new[] { lat, lon };
            }
            return null;
        }

        private static double DistanceKm(double[] a, double[] b)
        {
            double rad = Math.PI / 180;
            double h = Math.Pow(Math.Sin((b[0] - a[0]) * rad / 2), 2) + Math.Cos(a[0] * rad) * Math.Cos(b[0] * rad) * Math.Pow(Math.Sin((b[1] - a[1]) * rad / 2), 2);
            return 2 * 6371.0087714 * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }

        private static Func<Doc, bool> GraphQuery(LocalParams lp, string v, QueryContext ctx)
        {
            string from = lp.Get("from");
            string to = lp.Get("to");
            // Solr's graph parser also takes returnOnlyLeaf, which is not read here, so leaves are
            // never singled out.
            bool returnRoot = !string.Equals(lp.Get("returnRoot"), "false", StringComparison.OrdinalIgnoreCase);
            int maxDepth = lp.Get("maxDepth") != null ? int.Parse(lp.Get("maxDepth")) : -1;
            string traversal = lp.Get("traversalFilter");
            if (traversal != null && traversal.StartsWith("$"))
            {
                traversal = ctx.Param(traversal.Substring(1));
            }
            Func<Doc, bool> root = Parse(v, ctx);
            Func<Doc, bool> filter = string.IsNullOrWhiteSpace(traversal) ? (d => true) : Parse(traversal, ctx);

            HashSet<Doc> roots = new HashSet<Doc>(ctx.Core.Docs.Where(root));
            HashSet<Doc> visited = new HashSet<Doc>(roots);
            List<Doc> frontier = roots.ToList();
            for (int depth = 0; frontier.Count > 0 && (maxDepth < 0 || depth < maxDepth); depth++)
            {
                HashSet<string> edge = new HashSet<string>(frontier.SelectMany(d => d.Get(to)).Select(Values.ToText));
                frontier = ctx.Core.Docs.Where(d => !visited.Contains(d) && d.Get(from).Any(x => edge.Contains(Values.ToText(x))) && filter(d)).ToList();
                visited.UnionWith(frontier);
            }
            if (!returnRoot)
            {
                visited.ExceptWith(roots);
            }
            return visited.Contains;
        }

        private SolrException Error()
        {
            return new SolrException(400, string.Format("org.apache.solr.search.SyntaxError: Cannot parse '{0}' at position {1}", s, pos));
        }

        private bool End
        {
            get { return pos >= s.Length; }
        }

        private void SkipWs()
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
            {
                pos++;
            }
        }

        private bool MatchWord(string word)
        {
            if (string.CompareOrdinal(s, pos, word, 0, word.Length) != 0)
            {
                return false;
            }
            int after = pos + word.Length;
            if (after < s.Length && !char.IsWhiteSpace(s[after]) && s[after] != '(' && s[after] != '"')
            {
                return false;
            }
            pos = after;
            return true;
        }

        private bool MatchSymbol(string symbol)
        {
            if (string.CompareOrdinal(s, pos, symbol, 0, symbol.Length) != 0)
            {
                return false;
            }
            pos += symbol.Length;
            return true;
        }

        /// <summary>
        /// A run of clauses with Lucene's rules: AND makes both sides required, +/- and NOT set the clause's
        /// occurrence; a group of only negative clauses means "all documents except".
        /// </summary>
        private Func<Doc, bool> ParseBoolean(string field, bool inGroup)
        {
            List<Occur> occurs = new List<Occur>();
            List<Func<Doc, bool>> queries = new List<Func<Doc, bool>>();
            bool and = false;
            while (true)
            {
                SkipWs();
                if (End)
                {
                    break;
                }
                if (s[pos] == ')')
                {
                    if (inGroup)
                    {
                        break;
                    }
                    throw Error();
                }
                if (MatchWord("AND") || MatchSymbol("&&"))
                {
                    and = true;
                    continue;
                }
                if (MatchWord("OR") || MatchSymbol("||"))
                {
                    and = false;
                    continue;
                }
                Occur? modifier = null;
                if (MatchWord("NOT") || (s[pos] == '!' && MatchSymbol("!")))
                {
                    modifier = Occur.MustNot;
                }
                else if (s[pos] == '+')
                {
                    pos++;
                    modifier = Occur.Must;
                }
                else if (s[pos] == '-')
                {
                    pos++;
                    modifier = Occur.MustNot;
                }
                SkipWs();
                Func<Doc, bool> q = ParseClause(field);
                if (and && occurs.Count > 0 && occurs[occurs.Count - 1] == Occur.Should)
                {
                    occurs[occurs.Count - 1] = Occur.Must;
                }
                occurs.Add(modifier ?? (and ? Occur.Must : Occur.Should));
                queries.Add(q);
                and = false;
            }

            List<Func<Doc, bool>> must = Pick(occurs, queries, Occur.Must);
            List<Func<Doc, bool>> should = Pick(occurs, queries, Occur.Should);
            List<Func<Doc, bool>> not = Pick(occurs, queries, Occur.MustNot);
            if (must.Count == 0 && should.Count == 0)
            {
                return not.Count == 0 ? (Func<Doc, bool>)(d => false) : (d => !not.Any(n => n(d)));
            }
            if (must.Count == 1 && should.Count == 0 && not.Count == 0)
            {
                return must[0];
            }
            if (must.Count == 0 && should.Count == 1 && not.Count == 0)
            {
                return should[0];
            }
            return d => must.All(m => m(d)) && (must.Count > 0 || should.Any(x => x(d))) && !not.Any(n => n(d));
        }

        private static List<Func<Doc, bool>> Pick(List<Occur> occurs, List<Func<Doc, bool>> queries, Occur which)
        {
            return queries.Where((q, i) => occurs[i] == which).ToList();
        }

        private Func<Doc, bool> ParseClause(string field)
        {
            if (End)
            {
                throw Error();
            }
            char c = s[pos];
            if (c == '(')
            {
                pos++;
                Func<Doc, bool> group = ParseBoolean(field, true);
                if (End || s[pos] != ')')
                {
                    throw Error();
                }
                pos++;
                SkipModifiers();
                return group;
            }
            if (c == '{' && pos + 1 < s.Length && s[pos + 1] == '!')
            {
                return NestedLocalParams();
            }
            if (c == '"')
            {
                string phrase = ReadQuoted();
                SkipModifiers();
                return Fielded(field, new TermSpec { Text = phrase }, true);
            }
            if (c == '[' || c == '{')
            {
                return Range(field);
            }

            TermSpec term = ReadTerm(true);
            if (!End && s[pos] == ':' && term.Text.Length > 0)
            {
                string name = term.Text;
                pos++;
                if (End)
                {
                    throw Error();
                }
                if (name == "_val_")
                {
                    if (s[pos] == '"')
                    {
                        ReadQuoted();
                    }
                    else
                    {
                        ReadTerm(false);
                    }
                    return d => true;
                }
                char v = s[pos];
                if (v == '(')
                {
                    pos++;
                    Func<Doc, bool> group = ParseBoolean(name, true);
                    if (End || s[pos] != ')')
                    {
                        throw Error();
                    }
                    pos++;
                    SkipModifiers();
                    return group;
                }
                if (v == '"')
                {
                    string phrase = ReadQuoted();
                    SkipModifiers();
                    return Fielded(name, new TermSpec { Text = phrase }, true);
                }
                if (v == '[' || (v == '{' && !(pos + 1 < s.Length && s[pos + 1] == '!')))
                {
                    return Range(name);
                }
                TermSpec value = ReadTerm(false);
                SkipModifiers();
                if (name == "*" && value.Text == "*")
                {
                    return d => true;
                }
                return Fielded(name, value, false);
            }
            SkipModifiers();
            if (field == null && term.Wildcard && term.Text == "*")
            {
                return d => true;
            }
            return Fielded(field, term, false);
        }

        /// <summary>
        /// A {!...} clause inside a query: its value is the following group, quoted text or word.
        /// </summary>
        private Func<Doc, bool> NestedLocalParams()
        {
            int end = FindClose(s, pos + 2, '}');
            if (end < 0)
            {
                throw Error();
            }
            string prefix = s.Substring(pos, end + 1 - pos);
            pos = end + 1;
            int start = pos;
            if (!End && s[pos] == '(')
            {
                int depth = 0;
                for (; pos < s.Length; pos++)
                {
                    if (s[pos] == '\\')
                    {
                        pos++;
                    }
                    else if (s[pos] == '(')
                    {
                        depth++;
                    }
                    else if (s[pos] == ')' && --depth == 0)
                    {
                        pos++;
                        break;
                    }
                }
            }
            else if (!End && s[pos] == '"')
            {
                ReadQuoted();
            }
            else
            {
                while (!End && !char.IsWhiteSpace(s[pos]) && s[pos] != ')')
                {
                    pos++;
                }
            }
            return Parse(prefix + s.Substring(start, pos - start), ctx);
        }

        /// <summary>
        /// Boosts (^2) and fuzzy or proximity suffixes (~1, ~3) are read and dropped. In Solr,
        /// term~ also matches similar spellings and "a b"~3 lets the words stand apart, but here
        /// only the bare term or the exact adjacent run matches.
        /// </summary>
        private void SkipModifiers()
        {
            while (!End && (s[pos] == '^' || s[pos] == '~'))
            {
                pos++;
                while (!End && (char.IsDigit(s[pos]) || s[pos] == '.'))
                {
                    pos++;
                }
            }
        }

        private string ReadQuoted()
        {
            pos++;
            StringBuilder sb = new StringBuilder();
            while (!End && s[pos] != '"')
            {
                if (s[pos] == '\\' && pos + 1 < s.Length)
                {
                    pos++;
                }
                sb.Append(s[pos++]);
            }
            if (End)
            {
                throw Error();
            }
            pos++;
            return sb.ToString();
        }

        private TermSpec ReadTerm(bool stopAtColon)
        {
            TermSpec t = new TermSpec();
            StringBuilder text = new StringBuilder();
            t.Pattern.Append('^');
            while (!End)
            {
                char c = s[pos];
                if (char.IsWhiteSpace(c) || c == '(' || c == ')' || c == '"' || c == '^' || c == '~' || (stopAtColon && c == ':'))
                {
                    break;
                }
                if (c == '\\' && pos + 1 < s.Length)
                {
                    pos++;
                    text.Append(s[pos]);
                    t.Pattern.Append(Regex.Escape(s[pos].ToString()));
                }
                else if (c == '*' || c == '?')
                {
                    t.Wildcard = true;
                    text.Append(c);
                    t.Pattern.Append(c == '*' ? ".*" : ".");
                }
                else
                {
                    text.Append(c);
                    t.Pattern.Append(Regex.Escape(c.ToString()));
                }
                pos++;
            }
            t.Pattern.Append('$');
            t.Text = text.ToString();
            if (t.Text.Length == 0)
            {
                throw Error();
            }
            return t;
        }

        private string ReadRangeBound(bool upper)
        {
            SkipWs();
            if (!End && s[pos] == '"')
            {
                return ReadQuoted();
            }
            StringBuilder sb = new StringBuilder();
            while (!End && !char.IsWhiteSpace(s[pos]) && !(upper && (s[pos] == ']' || s[pos] == '}')))
            {
                if (s[pos] == '\\' && pos + 1 < s.Length)
                {
                    pos++;
                }
                sb.Append(s[pos++]);
            }
            return sb.ToString();
        }

        private Func<Doc, bool> Range(string field)
        {
            bool includeLower = s[pos] == '[';
            pos++;
            string lower = ReadRangeBound(false);
            SkipWs();
            if (!MatchWord("TO"))
            {
                throw Error();
            }
            string upper = ReadRangeBound(true);
            SkipWs();
            if (End || (s[pos] != ']' && s[pos] != '}'))
            {
                throw Error();
            }
            bool includeUpper = s[pos] == ']';
            pos++;
            SkipModifiers();
            if (field == null)
            {
                List<Func<Doc, bool>> all = ctx.DefaultFields.Select(f => RangeOn(f, lower, upper, includeLower, includeUpper)).ToList();
                return d => all.Any(q => q(d));
            }
            return RangeOn(field, lower, upper, includeLower, includeUpper);
        }

        private Func<Doc, bool> RangeOn(string field, string lower, string upper, bool includeLower, bool includeUpper)
        {
            FieldDef def = ctx.Core.Schema.Resolve(field);
            double[] loPoint = LatLon(lower), hiPoint = LatLon(upper);
            if (loPoint != null && hiPoint != null)
            {
                // A lat,lon box on a location field: [minLat,minLon TO maxLat,maxLon].
                return d => d.Get(field).Select(v => LatLon(Values.ToText(v))).Any(p => p != null
                    && p[0] >= loPoint[0] && p[0] <= hiPoint[0] && p[1] >= loPoint[1] && p[1] <= hiPoint[1]);
            }
            object lo = Bound(def, lower);
            object hi = Bound(def, upper);
            Func<object, bool> inRange = v =>
            {
                if (lo != null)
                {
                    int c = Values.Compare(v, lo);
                    if (c < 0 || (c == 0 && !includeLower))
                    {
                        return false;
                    }
                }
                if (hi != null)
                {
                    int c = Values.Compare(v, hi);
                    if (c > 0 || (c == 0 && !includeUpper))
                    {
                        return false;
                    }
                }
                return true;
            };
            if (def.Kind == FieldKind.Text)
            {
                return d => d.Get(field).Any(v => Values.Tokenize(Values.ToText(v)).Any(t => inRange(t)));
            }
            return d => d.Get(field).Any(inRange);
        }

        private static object Bound(FieldDef def, string text)
        {
            if (text == "*" || text.Length == 0)
            {
                return null;
            }
            if (def.Kind == FieldKind.Text)
            {
                return text.ToLowerInvariant();
            }
            object v = Values.TryParse(def.Kind, text);
            if (v == null)
            {
                throw new SolrException(400, string.Format("Invalid {0} value '{1}' for field {2}", def.Kind, text, def.Name));
            }
            return v;
        }

        /// <summary>
        /// A term or phrase on one field (or, without a field, on any of the default fields).
        /// </summary>
        private Func<Doc, bool> Fielded(string field, TermSpec t, bool phrase)
        {
            if (field == null)
            {
                List<Func<Doc, bool>> all = ctx.DefaultFields.Select(f => Fielded(f, t, phrase)).ToList();
                return d => all.Any(q => q(d));
            }
            if (!phrase && t.Wildcard && t.Text == "*")
            {
                return d => d.Get(field).Count > 0;
            }
            FieldDef def = ctx.Core.Schema.Resolve(field);
            if (!phrase && t.Wildcard)
            {
                Regex rx = new Regex(t.Pattern.ToString(), RegexOptions.Singleline | (def.Kind == FieldKind.Text ? RegexOptions.IgnoreCase : RegexOptions.None));
                if (def.Kind == FieldKind.Text)
                {
                    return d => d.Get(field).Any(v => Values.Tokenize(Values.ToText(v)).Any(rx.IsMatch));
                }
                return d => d.Get(field).Any(v => rx.IsMatch(Values.ToText(v)));
            }
            switch (def.Kind)
            {
                case FieldKind.Text:
                    List<string> wanted = Values.Tokenize(t.Text);
                    if (wanted.Count == 0)
                    {
                        return d => false;
                    }
                    if (ctx.Terms != null)
                    {
                        HashSet<string> terms;
                        if (!ctx.Terms.TryGetValue(field, out terms))
                        {
                            ctx.Terms[field] = terms = new HashSet<string>();
                        }
                        terms.UnionWith(wanted);
                    }
                    return d => d.Get(field).Any(v => ContainsRun(Values.Tokenize(Values.ToText(v)), wanted));
                case FieldKind.Str:
                    string text = t.Text;
                    return d => d.Get(field).Any(v => Values.ToText(v) == text);
                default:
                    object q = Values.TryParse(def.Kind, t.Text);
                    // A value that does not parse for the field's type matches no document here,
                    // whereas Solr rejects such a query with a 400 error.
                    if (q == null)
                    {
                        return d => false;
                    }
                    return d => d.Get(field).Any(v => Values.Compare(v, q) == 0);
            }
        }

        private static bool ContainsRun(List<string> tokens, List<string> run)
        {
            for (int i = 0; i + run.Count <= tokens.Count; i++)
            {
                int j = 0;
                while (j < run.Count && tokens[i + j] == run[j])
                {
                    j++;
                }
                if (j == run.Count)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
