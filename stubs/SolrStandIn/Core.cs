// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SolrStandIn
{
    /// <summary>
    /// One stored document: the fields as sent (typed values) and, derived from them, the indexed view that also
    /// holds the copy-field destinations.
    /// </summary>
    public class Doc
    {
        /// <summary>
        /// The fields as sent, field name to typed values.
        /// </summary>
        public Dictionary<string, List<object>> Stored = new Dictionary<string, List<object>>();

        /// <summary>
        /// Stored fields plus copy-field destinations; what queries, sorts and facets read.
        /// </summary>
        public Dictionary<string, List<object>> Indexed = new Dictionary<string, List<object>>();

        /// <summary>
        /// The values of a field in the indexed view (empty when absent).
        /// </summary>
        public List<object> Get(string field)
        {
            List<object> values;
            return Indexed.TryGetValue(field, out values) ? values : new List<object>();
        }
    }

    /// <summary>
    /// One core: its schema, its config and its documents in insertion order, held in memory.
    /// </summary>
    public class Core
    {
        /// <summary>
        /// The core name (last segment of the core URL).
        /// </summary>
        public string Name;

        /// <summary>
        /// This core's schema; Schema API edits change it.
        /// </summary>
        public Schema Schema;

        /// <summary>
        /// This core's config object, as served by GET {core}/config. The highlighter's markup of a default
        /// config follows userProps, so a user property of the same name comes first to a reader.
        /// </summary>
        public JObject Config = new JObject
        {
            ["props"] = new JObject(),
            ["userProps"] = new JObject(),
            ["highlighting"] = new JObject { ["hl.simple.pre"] = "<em>", ["hl.simple.post"] = "</em>" }
        };

        /// <summary>
        /// The documents in insertion order (an overwritten document moves to the end, as in Solr).
        /// </summary>
        public List<Doc> Docs = new List<Doc>();

        private Dictionary<string, Doc> byId = new Dictionary<string, Doc>();

        /// <summary>
        /// A new empty core with its own copy of the schema.
        /// </summary>
        public Core(string name, Schema schema)
        {
            Name = name;
            Schema = schema.Clone();
        }

        /// <summary>
        /// The document with this unique key, or null.
        /// </summary>
        public Doc Find(string id)
        {
            Doc d;
            return id != null && byId.TryGetValue(id, out d) ? d : null;
        }

        /// <summary>
        /// The unique key value of a document.
        /// </summary>
        public string IdOf(Doc d)
        {
            List<object> v;
            return d.Stored.TryGetValue(Schema.UniqueKey, out v) && v.Count > 0 ? Values.ToText(v[0]) : null;
        }

        /// <summary>
        /// Adds or overwrites a document by its unique key and rebuilds its indexed view.
        /// </summary>
        public void Put(Doc d)
        {
            string id = IdOf(d);
            if (id == null)
            {
                throw new SolrException(400, "Document is missing mandatory uniqueKey field: " + Schema.UniqueKey);
            }
            Doc old = Find(id);
            if (old != null)
            {
                Docs.Remove(old);
            }
            Reindex(d);
            Docs.Add(d);
            byId[id] = d;
        }

        /// <summary>
        /// Removes the given documents.
        /// </summary>
        public void Delete(IEnumerable<Doc> docs)
        {
            HashSet<Doc> gone = new HashSet<Doc>(docs);
            Docs.RemoveAll(gone.Contains);
            foreach (Doc d in gone)
            {
                string id = IdOf(d);
                if (id != null)
                {
                    byId.Remove(id);
                }
            }
        }

        /// <summary>
        /// Rebuilds the indexed view of a document: its stored fields plus the copy-field destinations.
        /// </summary>
        public void Reindex(Doc d)
        {
            d.Indexed = d.Stored.ToDictionary(kv => kv.Key, kv => new List<object>(kv.Value));
            foreach (KeyValuePair<string, List<object>> field in d.Stored)
            {
                foreach (string dest in Schema.CopyDestinations(field.Key))
                {
                    FieldDef def = Schema.Resolve(dest);
                    foreach (object v in field.Value)
                    {
                        object copied = Values.TryParse(def.Kind, Values.ToText(v));
                        if (copied == null)
                        {
                            continue;
                        }
                        List<object> target;
                        if (!d.Indexed.TryGetValue(dest, out target))
                        {
                            target = new List<object>();
                            d.Indexed[dest] = target;
                        }
                        target.Add(copied);
                    }
                }
            }
        }

        /// <summary>
        /// Applies one atomic operation ("set", "add", "remove", "set-add", "replace", "inc") to a stored field.
        /// An empty value list with set (null="true") removes the field. replace drops the values that match the
        /// match text (wildcards allowed), then adds the new values.
        /// </summary>
        public void ApplyAtomic(Doc d, string field, string op, List<string> rawValues, string match)
        {
            FieldDef def = Schema.Resolve(field);
            List<object> values = rawValues.Select(r => Values.Parse(def, r)).ToList();
            List<object> current;
            if (!d.Stored.TryGetValue(field, out current))
            {
                current = new List<object>();
            }
            switch (op)
            {
                case "add":
                    current.AddRange(values);
                    break;
                case "set-add":
                case "add-distinct":
                    foreach (object v in values)
                    {
                        if (!current.Any(c => Values.Compare(c, v) == 0))
                        {
                            current.Add(v);
                        }
                    }
                    break;
                case "remove":
                    current.RemoveAll(c => values.Any(v => Values.Compare(c, v) == 0));
                    break;
                case "replace":
                    if (!string.IsNullOrEmpty(match))
                    {
                        System.Text.RegularExpressions.Regex rx = QueryParser.WildcardRegex(match, false);
                        current.RemoveAll(c => rx.IsMatch(Values.ToText(c)));
                    }
                    foreach (object v in values)
                    {
                        if (!current.Any(c => Values.Compare(c, v) == 0))
                        {
                            current.Add(v);
                        }
                    }
                    break;
                case "inc":
                    double by = values.Count > 0 ? (Values.ToNumber(values[0]) ?? 0) : 0;
                    double start = current.Count > 0 ? (Values.ToNumber(current[0]) ?? 0) : 0;
                    current = new List<object> { def.Kind == FieldKind.Long ? (object)(long)(start + by) : start + by };
                    break;
                default:
                    current = values;
                    break;
            }
            if (current.Count == 0)
            {
                d.Stored.Remove(field);
            }
            else
            {
                d.Stored[field] = current;
            }
        }
    }
}
