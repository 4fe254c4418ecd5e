// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SolrStandIn.Streaming
{
    /// <summary>
    /// One tuple of a stream: field name to value, in the order the fields were set.
    /// Values are string, long, double, bool, DateTime, a List&lt;object&gt; of those, or a list of tuples (reduce).
    /// </summary>
    internal sealed class StreamTuple : OrderedDictionary<string, object>
    {
        /// <summary>
        /// Empty tuple.
        /// </summary>
        public StreamTuple()
        {
        }

        /// <summary>
        /// Copy of <paramref name="fields"/>; lists are copied so later changes do not reach the store.
        /// </summary>
        public StreamTuple(IEnumerable<KeyValuePair<string, object>> fields)
        {
            foreach (KeyValuePair<string, object> field in fields)
            {
                this[field.Key] = field.Value is List<object> list ? new List<object>(list) : field.Value;
            }
        }

        /// <summary>
        /// The value of <paramref name="field"/>, or null when the tuple has no such field.
        /// </summary>
        public object Get(string field)
        {
            return TryGetValue(field, out object value) ? value : null;
        }
    }

    /// <summary>
    /// One sort clause: a field and its direction.
    /// </summary>
    internal sealed class SortKey
    {
        private static readonly Regex ClausePattern = new Regex(@"^(.*?)[\s+]+(asc|desc)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Field (or metric column such as count(*)) to sort on.
        /// </summary>
        public string Field;

        /// <summary>
        /// True for desc.
        /// </summary>
        public bool Descending;

        /// <summary>
        /// Parses "f1 asc,f2 desc" (also "f+asc", "f ASC", or a bare field meaning asc). Null or blank gives no keys.
        /// </summary>
        public static List<SortKey> Parse(string spec)
        {
            List<SortKey> keys = new List<SortKey>();
            if (string.IsNullOrWhiteSpace(spec))
            {
                return keys;
            }
            foreach (string clause in Values.SplitTopLevel(spec, ','))
            {
                string text = clause.Trim();
                if (text.Length == 0)
                {
                    continue;
                }
                Match m = ClausePattern.Match(text);
                if (m.Success && m.Groups[1].Value.Trim().Length > 0)
                {
                    keys.Add(new SortKey { Field = m.Groups[1].Value.Trim(), Descending = m.Groups[2].Value.Equals("desc", StringComparison.OrdinalIgnoreCase) });
                }
                else
                {
                    keys.Add(new SortKey { Field = text, Descending = false });
                }
            }
            return keys;
        }

        /// <summary>
        /// Compares two tuples on <paramref name="keys"/> in order; a missing value is the smallest.
        /// </summary>
        public static int Compare(List<SortKey> keys, StreamTuple a, StreamTuple b)
        {
            foreach (SortKey key in keys)
            {
                int c = Values.Compare(a.Get(key.Field), b.Get(key.Field));
                if (c != 0)
                {
                    return key.Descending ? -c : c;
                }
            }
            return 0;
        }

        /// <summary>
        /// Stable sort of <paramref name="tuples"/> by <paramref name="keys"/> (equal tuples keep their order).
        /// </summary>
        public static List<StreamTuple> StableSort(IEnumerable<StreamTuple> tuples, List<SortKey> keys)
        {
            List<StreamTuple> list = tuples.ToList();
            if (keys.Count == 0)
            {
                return list;
            }
            return list.Select((t, i) => new KeyValuePair<int, StreamTuple>(i, t))
                .OrderBy(p => p, Comparer<KeyValuePair<int, StreamTuple>>.Create((x, y) =>
                {
                    int c = Compare(keys, x.Value, y.Value);
                    return c != 0 ? c : x.Key.CompareTo(y.Key);
                }))
                .Select(p => p.Value)
                .ToList();
        }
    }

    /// <summary>
    /// Value helpers shared by the stream functions: comparison, equality text and numbers.
    /// </summary>
    internal static class Values
    {
        /// <summary>
        /// Orders two values: null first, numbers by value, dates, booleans, otherwise ordinal text.
        /// A multi-valued field compares by its first value.
        /// </summary>
        public static int Compare(object a, object b)
        {
            a = First(a);
            b = First(b);
            if (a == null || b == null)
            {
                return a == null ? (b == null ? 0 : -1) : 1;
            }
            if (a is long la && b is long lb)
            {
                return la.CompareTo(lb);
            }
            if (IsNumber(a) && IsNumber(b))
            {
                return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
            }
            if (a is DateTime da && b is DateTime db)
            {
                return da.CompareTo(db);
            }
            if (a is bool ba && b is bool bb)
            {
                return ba.CompareTo(bb);
            }
            return string.CompareOrdinal(Text(a), Text(b));
        }

        /// <summary>
        /// The first value of a list, or the value itself.
        /// </summary>
        public static object First(object value)
        {
            if (value is List<object> list)
            {
                return list.Count > 0 ? list[0] : null;
            }
            return value;
        }

        /// <summary>
        /// The single values of a field: the elements of a list, nothing for null, else the value.
        /// </summary>
        public static IEnumerable<object> Each(object value)
        {
            if (value == null)
            {
                return Enumerable.Empty<object>();
            }
            if (value is List<object> list)
            {
                return list.Where(v => v != null);
            }
            return new[] { value };
        }

        /// <summary>
        /// True for the numeric CLR types.
        /// </summary>
        public static bool IsNumber(object value)
        {
            return value is long || value is int || value is short || value is byte || value is double || value is float || value is decimal;
        }

        /// <summary>
        /// The value as a double: numbers, and text that parses as a number; otherwise null.
        /// </summary>
        public static double? ToDouble(object value)
        {
            if (IsNumber(value))
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            if (value is string s && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
            {
                return d;
            }
            return null;
        }

        /// <summary>
        /// Invariant text of a single value, as Solr writes it (dates as yyyy-MM-ddTHH:mm:ssZ).
        /// </summary>
        public static string Text(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string s:
                    return s;
                case bool b:
                    return b ? "true" : "false";
                case DateTime dt:
                    return FormatDate(dt);
                case double d:
                    return d.ToString("R", CultureInfo.InvariantCulture);
                case float f:
                    return f.ToString("R", CultureInfo.InvariantCulture);
                case IFormattable fm:
                    return fm.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        /// <summary>
        /// Equality key of a field value (all values of a multi-valued field joined), used for grouping and joins.
        /// </summary>
        public static string Key(object value)
        {
            if (value == null)
            {
                return "\u0000null";
            }
            if (value is List<object> list)
            {
                return string.Join("\u0001", list.Select(Text));
            }
            return Text(value);
        }

        /// <summary>
        /// UTC date in Solr form, with milliseconds only when they are not zero.
        /// </summary>
        public static string FormatDate(DateTime dt)
        {
            DateTime utc = dt.Kind == DateTimeKind.Local ? dt.ToUniversalTime() : dt;
            return utc.Millisecond == 0
                ? utc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture)
                : utc.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Splits <paramref name="text"/> on <paramref name="separator"/> outside brackets and quotes.
        /// </summary>
        public static List<string> SplitTopLevel(string text, char separator)
        {
            List<string> parts = new List<string>();
            int depth = 0;
            bool quoted = false;
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\')
                {
                    i++;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (!quoted && c == '(')
                {
                    depth++;
                }
                else if (!quoted && c == ')')
                {
                    depth--;
                }
                else if (!quoted && depth == 0 && c == separator)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start));
            return parts;
        }
    }
}
