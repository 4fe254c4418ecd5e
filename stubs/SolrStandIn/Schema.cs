// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SolrStandIn
{
    /// <summary>
    /// How the stand-in stores, compares and writes the values of a field.
    /// </summary>
    public enum FieldKind
    {
        Str,
        Text,
        Long,
        Double,
        Date,
        Bool
    }

    /// <summary>
    /// One field (or dynamic field) as resolved from the schema: its type properties merged with its own.
    /// </summary>
    public class FieldDef
    {
        /// <summary>
        /// The field name (for a dynamic field, the concrete name it was resolved for).
        /// </summary>
        public string Name;

        /// <summary>
        /// The schema field type name.
        /// </summary>
        public string TypeName;

        /// <summary>
        /// How values are stored and compared, from the field type's class.
        /// </summary>
        public FieldKind Kind;

        /// <summary>
        /// Whether results show the field as a list.
        /// </summary>
        public bool MultiValued;

        /// <summary>
        /// Whether fl=* shows the field.
        /// </summary>
        public bool Stored = true;
    }

    /// <summary>
    /// A core's schema: the Schema API JSON object ("schema" member of the GET reply) and the lookups built from it.
    /// </summary>
    public class Schema
    {
        private JObject root;
        private Dictionary<string, FieldDef> fields;
        private List<FieldDef> dynamicFields;
        private List<Tuple<string, string>> copyFields;

        /// <summary>
        /// Builds the lookups from a Schema API "schema" object.
        /// </summary>
        public Schema(JObject schemaObject)
        {
            root = schemaObject;
            Rebuild();
        }

        /// <summary>
        /// Reads a schema file holding {"schema":{...}} (or the bare schema object).
        /// </summary>
        public static Schema Load(string path)
        {
            JObject file = JObject.Parse(File.ReadAllText(path));
            JObject schemaObject = file["schema"] as JObject ?? file;
            return new Schema(schemaObject);
        }

        /// <summary>
        /// The Schema API object, as served by GET {core}/schema.
        /// </summary>
        public JObject Json
        {
            get { return root; }
        }

        /// <summary>
        /// The unique key field name.
        /// </summary>
        public string UniqueKey
        {
            get { return (string)root["uniqueKey"]; }
        }

        /// <summary>
        /// The field that bare query terms search when no qf or df is given.
        /// </summary>
        public string DefaultSearchField
        {
            get { return (string)root["defaultSearchField"]; }
        }

        /// <summary>
        /// A copy of this schema, for a new core or for trying a batch of edits.
        /// </summary>
        public Schema Clone()
        {
            return new Schema((JObject)root.DeepClone());
        }

        /// <summary>
        /// The field or the longest matching dynamic field; a field the schema does not know is a single string.
        /// </summary>
        public FieldDef Resolve(string name)
        {
            FieldDef def;
            if (fields.TryGetValue(name, out def))
            {
                return def;
            }
            foreach (FieldDef dyn in dynamicFields)
            {
                if (GlobMatch(dyn.Name, name))
                {
                    return new FieldDef { Name = name, TypeName = dyn.TypeName, Kind = dyn.Kind, MultiValued = dyn.MultiValued, Stored = dyn.Stored };
                }
            }
            return new FieldDef { Name = name, TypeName = "string", Kind = FieldKind.Str };
        }

        /// <summary>
        /// Whether the name is a field or matches a dynamic field.
        /// </summary>
        public bool IsKnown(string name)
        {
            return fields.ContainsKey(name) || dynamicFields.Any(d => GlobMatch(d.Name, name));
        }

        /// <summary>
        /// The copy-field destinations of a source field name (globs resolved).
        /// </summary>
        public IEnumerable<string> CopyDestinations(string source)
        {
            foreach (Tuple<string, string> cf in copyFields)
            {
                if (cf.Item1 == source)
                {
                    yield return cf.Item2;
                }
                else if (cf.Item1.Contains('*') && GlobMatch(cf.Item1, source))
                {
                    string part = cf.Item1.StartsWith("*") ? source.Substring(0, source.Length - (cf.Item1.Length - 1)) : source.Substring(cf.Item1.Length - 1);
                    yield return cf.Item2.Replace("*", part);
                }
            }
        }

        /// <summary>
        /// Applies the operations of one POST {core}/schema body (keys may repeat). All or nothing: on any error the
        /// schema is left unchanged and the error entries are returned.
        /// </summary>
        public List<JObject> Edit(List<KeyValuePair<string, JToken>> operations)
        {
            JObject work = (JObject)root.DeepClone();
            List<JObject> errors = new List<JObject>();
            foreach (KeyValuePair<string, JToken> op in operations)
            {
                IEnumerable<JToken> bodies = op.Value is JArray ? (IEnumerable<JToken>)op.Value : new[] { op.Value };
                foreach (JToken body in bodies)
                {
                    string error = ApplyOperation(work, op.Key, body);
                    if (error != null)
                    {
                        errors.Add(new JObject { [op.Key] = body, ["errorMessages"] = new JArray(error) });
                    }
                }
            }
            if (errors.Count == 0)
            {
                root = work;
                Rebuild();
            }
            return errors;
        }

        private static string ApplyOperation(JObject work, string op, JToken body)
        {
            string kind;
            string listName;
            if (op.EndsWith("-copy-field"))
            {
                return ApplyCopyField(work, op, body);
            }
            if (op.EndsWith("-dynamic-field"))
            {
                kind = op.Substring(0, op.Length - "-dynamic-field".Length);
                listName = "dynamicFields";
            }
            else if (op.EndsWith("-field-type"))
            {
                kind = op.Substring(0, op.Length - "-field-type".Length);
                listName = "fieldTypes";
            }
            else if (op.EndsWith("-field"))
            {
                kind = op.Substring(0, op.Length - "-field".Length);
                listName = "fields";
            }
            else
            {
                return "no such operation: " + op;
            }

            JArray list = (JArray)(work[listName] ?? (work[listName] = new JArray()));
            string name = body is JObject ? (string)body["name"] : (string)body;
            if (string.IsNullOrEmpty(name))
            {
                return op + ": a name is required";
            }
            JToken existing = list.FirstOrDefault(t => (string)t["name"] == name);
            if (kind == "delete")
            {
                if (existing == null)
                {
                    return string.Format("The {0} '{1}' is not present in this schema, and so cannot be deleted.", listName, name);
                }
                existing.Remove();
                return null;
            }
            if (!(body is JObject))
            {
                return op + ": the body must be an object";
            }
            JObject entry = Normalize((JObject)body);
            if (listName != "fieldTypes")
            {
                string type = (string)entry["type"];
                JArray types = (JArray)work["fieldTypes"];
                if (type == null || types == null || !types.Any(t => (string)t["name"] == type))
                {
                    return string.Format("Field '{0}': Field type '{1}' not found.", name, type);
                }
            }
            if (kind == "add")
            {
                if (existing != null)
                {
                    return string.Format("Field '{0}' already exists.", name);
                }
                list.Add(entry);
                return null;
            }
            if (kind == "replace")
            {
                if (existing == null)
                {
                    return string.Format("The {0} '{1}' is not present in this schema, and so cannot be replaced.", listName, name);
                }
                existing.Replace(entry);
                return null;
            }
            return "no such operation: " + op;
        }

        private static string ApplyCopyField(JObject work, string op, JToken body)
        {
            JArray list = (JArray)(work["copyFields"] ?? (work["copyFields"] = new JArray()));
            string source = (string)body["source"];
            JToken destToken = body["dest"];
            List<string> dests = destToken is JArray ? destToken.Select(t => (string)t).ToList() : new List<string> { (string)destToken };
            if (string.IsNullOrEmpty(source) || dests.Count == 0 || dests.Any(string.IsNullOrEmpty))
            {
                return op + ": source and dest are required";
            }
            Schema probe = new Schema(work);
            foreach (string dest in dests)
            {
                JToken existing = list.FirstOrDefault(t => (string)t["source"] == source && (string)t["dest"] == dest);
                if (op == "delete-copy-field")
                {
                    if (existing == null)
                    {
                        return string.Format("Copy field directive not found: '{0}' -> '{1}'", source, dest);
                    }
                    existing.Remove();
                }
                else if (op == "add-copy-field")
                {
                    if (!source.Contains('*') && !probe.IsKnown(source))
                    {
                        return string.Format("copyField source :'{0}' is not a glob and doesn't match any explicit field or dynamicField.", source);
                    }
                    if (!dest.Contains('*') && !probe.IsKnown(dest))
                    {
                        return string.Format("copyField dest :'{0}' is not an explicit field and doesn't match a dynamicField.", dest);
                    }
                    JObject entry = new JObject { ["source"] = source, ["dest"] = dest };
                    if (body["maxChars"] != null)
                    {
                        entry["maxChars"] = body["maxChars"];
                    }
                    list.Add(entry);
                }
                else
                {
                    return "no such operation: " + op;
                }
            }
            return null;
        }

        /// <summary>
        /// Field bodies carry booleans as the strings "True"/"False"; they are stored as JSON booleans.
        /// </summary>
        private static JObject Normalize(JObject body)
        {
            JObject entry = new JObject();
            foreach (JProperty p in body.Properties())
            {
                string s = p.Value.Type == JTokenType.String ? (string)p.Value : null;
                if (s != null && (string.Equals(s, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(s, "false", StringComparison.OrdinalIgnoreCase)))
                {
                    entry[p.Name] = string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    entry[p.Name] = p.Value.DeepClone();
                }
            }
            return entry;
        }

        private void Rebuild()
        {
            Dictionary<string, JObject> types = new Dictionary<string, JObject>();
            foreach (JObject t in (root["fieldTypes"] as JArray ?? new JArray()).OfType<JObject>())
            {
                types[(string)t["name"]] = t;
            }
            fields = new Dictionary<string, FieldDef>();
            foreach (JObject f in (root["fields"] as JArray ?? new JArray()).OfType<JObject>())
            {
                FieldDef def = MakeDef(f, types);
                fields[def.Name] = def;
            }
            dynamicFields = (root["dynamicFields"] as JArray ?? new JArray()).OfType<JObject>()
                .Select(f => MakeDef(f, types))
                .OrderByDescending(d => d.Name.Length)
                .ToList();
            copyFields = (root["copyFields"] as JArray ?? new JArray()).OfType<JObject>()
                .Select(c => Tuple.Create((string)c["source"], (string)c["dest"]))
                .ToList();
        }

        private static FieldDef MakeDef(JObject f, Dictionary<string, JObject> types)
        {
            JObject type;
            types.TryGetValue((string)f["type"] ?? "", out type);
            FieldDef def = new FieldDef { Name = (string)f["name"], TypeName = (string)f["type"] };
            def.Kind = KindOf(type == null ? null : (string)type["class"]);
            def.MultiValued = Flag(f, type, "multiValued", false);
            def.Stored = Flag(f, type, "stored", true);
            return def;
        }

        private static bool Flag(JObject field, JObject type, string name, bool dflt)
        {
            JToken t = field[name] ?? (type == null ? null : type[name]);
            if (t == null)
            {
                return dflt;
            }
            return t.Type == JTokenType.Boolean ? (bool)t : string.Equals((string)t, "true", StringComparison.OrdinalIgnoreCase);
        }

        private static FieldKind KindOf(string cls)
        {
            string c = (cls ?? "").Replace("solr.", "");
            switch (c)
            {
                case "TextField":
                case "SortableTextField":
                    return FieldKind.Text;
                case "IntPointField":
                case "LongPointField":
                case "TrieIntField":
                case "TrieLongField":
                    return FieldKind.Long;
                case "FloatPointField":
                case "DoublePointField":
                case "TrieFloatField":
                case "TrieDoubleField":
                    return FieldKind.Double;
                case "DatePointField":
                case "TrieDateField":
                    return FieldKind.Date;
                case "BoolField":
                    return FieldKind.Bool;
                default:
                    return FieldKind.Str;
            }
        }

        /// <summary>
        /// Matches a dynamic-field pattern ("*_s", "prefix*", "*") against a name.
        /// </summary>
        public static bool GlobMatch(string pattern, string name)
        {
            if (pattern == "*")
            {
                return true;
            }
            if (pattern.StartsWith("*"))
            {
                return name.Length >= pattern.Length && name.EndsWith(pattern.Substring(1), StringComparison.Ordinal);
            }
            if (pattern.EndsWith("*"))
            {
                return name.Length >= pattern.Length && name.StartsWith(pattern.Substring(0, pattern.Length - 1), StringComparison.Ordinal);
            }
            return pattern == name;
        }

        /// <summary>
        /// Reads one JSON object whose keys may repeat, keeping every key/value pair in order.
        /// </summary>
        public static List<KeyValuePair<string, JToken>> ReadRepeatedKeys(string json)
        {
            List<KeyValuePair<string, JToken>> result = new List<KeyValuePair<string, JToken>>();
            try
            {
                ReadPairs(json, result);
            }
            catch (JsonReaderException e)
            {
                throw new SolrException(400, "the body is not valid JSON: " + e.Message);
            }
            return result;
        }

        private static void ReadPairs(string json, List<KeyValuePair<string, JToken>> result)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
            {
                if (!reader.Read() || reader.TokenType != JsonToken.StartObject)
                {
                    throw new SolrException(400, "the body must be one JSON object");
                }
                while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
                {
                    string name = (string)reader.Value;
                    reader.Read();
                    result.Add(new KeyValuePair<string, JToken>(name, JToken.ReadFrom(reader)));
                }
            }
        }
    }
}
