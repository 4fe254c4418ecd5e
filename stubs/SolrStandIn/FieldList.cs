// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SolrStandIn
{
    /// <summary>
    /// The fl parameter: field names, "alias:field", globs, "*", "score" and [transformers]. [replace fields=...
    /// first='x' with='y'] and [bool fields=... true='Yes' false='No'] change values; other transformers are
    /// accepted and have no effect.
    /// </summary>
    public class FieldList
    {
        private class Item
        {
            public string Alias;
            public string Field;
        }

        private class Transformer
        {
            public string Type;
            public HashSet<string> Fields;
            public Dictionary<string, string> Args;
        }

        private readonly Core core;
        private readonly List<Item> items = new List<Item>();
        private readonly List<Transformer> transformers = new List<Transformer>();

        /// <summary>
        /// Parses an fl value; an empty one means every stored field.
        /// </summary>
        public FieldList(string fl, Core core)
        {
            this.core = core;
            foreach (string part in Split(fl ?? ""))
            {
                if (part.StartsWith("["))
                {
                    string type;
                    Dictionary<string, string> args = QueryParser.ParseParamList(part.Substring(1, part.Length - 2), out type);
                    string fields;
                    args.TryGetValue("fields", out fields);
                    transformers.Add(new Transformer
                    {
                        Type = type,
                        Args = args,
                        Fields = new HashSet<string>((fields ?? "").Split(',').Select(f => f.Trim()).Where(f => f.Length > 0))
                    });
                    continue;
                }
                int colon = part.IndexOf(':');
                if (colon > 0)
                {
                    items.Add(new Item { Alias = part.Substring(0, colon), Field = part.Substring(colon + 1) });
                }
                else
                {
                    items.Add(new Item { Field = part });
                }
            }
            if (items.Count == 0)
            {
                items.Add(new Item { Field = "*" });
            }
        }

        private static IEnumerable<string> Split(string fl)
        {
            StringBuilder sb = new StringBuilder();
            int depth = 0;
            char quote = '\0';
            foreach (char c in fl)
            {
                if (quote != '\0')
                {
                    quote = c == quote ? '\0' : quote;
                    sb.Append(c);
                    continue;
                }
                if (depth > 0 && (c == '\'' || c == '"'))
                {
                    quote = c;
                }
                else if (c == '[')
                {
                    depth++;
                }
                else if (c == ']')
                {
                    depth--;
                }
                else if (depth == 0 && (c == ',' || char.IsWhiteSpace(c)))
                {
                    if (sb.Length > 0)
                    {
                        yield return sb.ToString();
                    }
                    sb.Clear();
                    continue;
                }
                sb.Append(c);
            }
            if (sb.Length > 0)
            {
                yield return sb.ToString();
            }
        }

        /// <summary>
        /// The output document: single values as scalars, multi-valued fields as lists.
        /// </summary>
        public NamedList Render(Doc d)
        {
            NamedList doc = new NamedList();
            HashSet<string> written = new HashSet<string>();
            foreach (Item item in items)
            {
                if (item.Field == "score")
                {
                    if (written.Add(item.Alias ?? "score"))
                    {
                        // Every score written here is the fixed value 1.0, whereas Solr returns
                        // the relevance score computed for the query.
                        doc.Add(item.Alias ?? "score", 1.0f);
                    }
                    continue;
                }
                IEnumerable<string> names = item.Field.Contains('*')
                    ? d.Indexed.Keys.Where(k => Schema.GlobMatch(item.Field, k) && core.Schema.Resolve(k).Stored)
                    : new[] { item.Field };
                foreach (string name in names.ToList())
                {
                    List<object> values;
                    string output = item.Alias ?? name;
                    if (!d.Indexed.TryGetValue(name, out values) || values.Count == 0 || !written.Add(output))
                    {
                        continue;
                    }
                    List<object> shown = values.Select(v => Transform(name, v)).ToList();
                    doc.Add(output, core.Schema.Resolve(name).MultiValued || shown.Count > 1 ? (object)shown : shown[0]);
                }
            }
            return doc;
        }

        private object Transform(string field, object value)
        {
            foreach (Transformer t in transformers)
            {
                if (!t.Fields.Contains(field))
                {
                    continue;
                }
                string arg;
                if (t.Type == "replace" && t.Args.TryGetValue("first", out arg) && arg.Length > 0)
                {
                    string text = Values.ToText(value);
                    int at = text.IndexOf(arg, StringComparison.Ordinal);
                    if (at >= 0)
                    {
                        string with;
                        t.Args.TryGetValue("with", out with);
                        value = text.Substring(0, at) + Unescape(with ?? "") + text.Substring(at + arg.Length);
                    }
                }
                else if (t.Type == "bool")
                {
                    double? n = Values.ToNumber(value);
                    bool truth = n.HasValue ? n.Value != 0 : string.Equals(Values.ToText(value), "true", StringComparison.OrdinalIgnoreCase);
                    string shown;
                    value = t.Args.TryGetValue(truth ? "true" : "false", out shown) ? shown : value;
                }
            }
            return value;
        }

        /// <summary>
        /// A replacement text: each backslash escapes the character after it.
        /// </summary>
        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    i++;
                }
                sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }
}
