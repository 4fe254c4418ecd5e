// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SolrStandIn
{
    /// <summary>
    /// An error answered with an HTTP status and Solr's error body.
    /// </summary>
    public class SolrException : Exception
    {
        /// <summary>
        /// The HTTP status to answer with.
        /// </summary>
        public int Code;

        /// <summary>
        /// An error with an HTTP status and a message.
        /// </summary>
        public SolrException(int code, string message) : base(message)
        {
            Code = code;
        }
    }

    /// <summary>
    /// Typed values: parsing by field kind, text form, ordering, text tokens and date math.
    /// Values are string (str and text fields), long, double, bool or DateTime (UTC).
    /// </summary>
    public static class Values
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Converts the text of a value to the type of the field kind; throws a 400 when it does not parse.
        /// </summary>
        public static object Parse(FieldDef def, string raw)
        {
            object v = TryParse(def.Kind, raw);
            if (v == null)
            {
                throw new SolrException(400, string.Format("ERROR: Error adding field '{0}'='{1}': not a valid {2}", def.Name, raw, def.Kind));
            }
            return v;
        }

        /// <summary>
        /// Converts the text of a value to the type of the kind, or null when it does not parse.
        /// </summary>
        public static object TryParse(FieldKind kind, string raw)
        {
            if (raw == null)
            {
                return null;
            }
            string s = raw.Trim();
            switch (kind)
            {
                case FieldKind.Long:
                    long l;
                    if (long.TryParse(s, NumberStyles.Integer, Inv, out l))
                    {
                        return l;
                    }
                    double dl;
                    if (double.TryParse(s, NumberStyles.Float, Inv, out dl) && dl == Math.Floor(dl))
                    {
                        return (long)dl;
                    }
                    return null;
                case FieldKind.Double:
                    double d;
                    return double.TryParse(s, NumberStyles.Float, Inv, out d) ? (object)d : null;
                case FieldKind.Date:
                    DateTime? dt = ParseDate(s);
                    return dt.HasValue ? (object)dt.Value : null;
                case FieldKind.Bool:
                    if (s.Length == 0)
                    {
                        return null;
                    }
                    return s[0] == 't' || s[0] == 'T' || s[0] == '1' || s[0] == 'y' || s[0] == 'Y';
                default:
                    return raw;
            }
        }

        /// <summary>
        /// The text form Solr writes: ISO dates with Z, invariant numbers, lower-case booleans.
        /// </summary>
        public static string ToText(object v)
        {
            if (v == null)
            {
                return null;
            }
            if (v is DateTime)
            {
                DateTime dt = (DateTime)v;
                return dt.Millisecond == 0 ? dt.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", Inv) : dt.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", Inv);
            }
            if (v is bool)
            {
                return (bool)v ? "true" : "false";
            }
            if (v is double || v is float)
            {
                return FormatDouble(Convert.ToDouble(v));
            }
            if (v is IFormattable)
            {
                return ((IFormattable)v).ToString(null, Inv);
            }
            return v.ToString();
        }

        /// <summary>
        /// A double as Java prints it: "12.0", "0.5", "NaN".
        /// </summary>
        public static string FormatDouble(double d)
        {
            if (double.IsNaN(d))
            {
                return "NaN";
            }
            if (double.IsInfinity(d))
            {
                return d > 0 ? "Infinity" : "-Infinity";
            }
            string s = d.ToString("R", Inv);
            return s.IndexOfAny(new[] { '.', 'E' }) < 0 ? s + ".0" : s;
        }

        /// <summary>
        /// Numeric view of a value (dates as epoch milliseconds), or null.
        /// </summary>
        public static double? ToNumber(object v)
        {
            if (v is long)
            {
                return (long)v;
            }
            if (v is double)
            {
                return (double)v;
            }
            if (v is DateTime)
            {
                return ((DateTime)v - DateTime.UnixEpoch).TotalMilliseconds;
            }
            if (v is bool)
            {
                return (bool)v ? 1 : 0;
            }
            double d;
            if (v is string && double.TryParse((string)v, NumberStyles.Float, Inv, out d))
            {
                return d;
            }
            return null;
        }

        /// <summary>
        /// Orders two values of one field: numbers and dates numerically, text ordinally; null first.
        /// </summary>
        public static int Compare(object a, object b)
        {
            if (a == null || b == null)
            {
                return a == null ? (b == null ? 0 : -1) : 1;
            }
            if (a is string && b is string)
            {
                return string.CompareOrdinal((string)a, (string)b);
            }
            double? na = ToNumber(a);
            double? nb = ToNumber(b);
            if (na.HasValue && nb.HasValue)
            {
                return na.Value.CompareTo(nb.Value);
            }
            return string.CompareOrdinal(ToText(a), ToText(b));
        }

        /// <summary>
        /// The lower-case tokens of a text value: runs of letters, digits and '_'.
        /// </summary>
        public static List<string> Tokenize(string text)
        {
            List<string> tokens = new List<string>();
            StringBuilder sb = new StringBuilder();
            foreach (char c in text ?? "")
            {
                if (char.IsLetterOrDigit(c) || c == '_')
                {
                    sb.Append(char.ToLowerInvariant(c));
                }
                else if (sb.Length > 0)
                {
                    tokens.Add(sb.ToString());
                    sb.Clear();
                }
            }
            if (sb.Length > 0)
            {
                tokens.Add(sb.ToString());
            }
            return tokens;
        }

        /// <summary>
        /// Parses an ISO date, NOW, or either followed by date math (+1DAY, -2MONTHS, /DAY ...).
        /// </summary>
        public static DateTime? ParseDate(string s)
        {
            s = (s ?? "").Trim();
            DateTime baseTime;
            string math;
            if (s.StartsWith("NOW"))
            {
                baseTime = DateTime.UtcNow;
                math = s.Substring(3);
            }
            else
            {
                int z = s.IndexOf('Z');
                string datePart = z >= 0 ? s.Substring(0, z + 1) : s;
                math = z >= 0 ? s.Substring(z + 1) : "";
                DateTimeOffset dto;
                if (!DateTimeOffset.TryParse(datePart, Inv, DateTimeStyles.AssumeUniversal, out dto))
                {
                    return null;
                }
                baseTime = dto.UtcDateTime;
            }
            return ApplyDateMath(baseTime, math);
        }

        /// <summary>
        /// Applies a date-math string ("+1YEARS+2MONTHS", "/DAY", " 1DAY" with the '+' decoded to a space) to a time.
        /// </summary>
        public static DateTime? ApplyDateMath(DateTime t, string math)
        {
            int pos = 0;
            string text = (math ?? "").Replace(' ', '+');
            while (pos < text.Length)
            {
                Match m = Regex.Match(text.Substring(pos), @"^(?:([+-])(\d+)([A-Za-z]+)|/([A-Za-z]+))");
                if (!m.Success)
                {
                    return null;
                }
                if (m.Groups[4].Success)
                {
                    t = Round(t, m.Groups[4].Value);
                }
                else
                {
                    int n = int.Parse(m.Groups[2].Value, Inv) * (m.Groups[1].Value == "-" ? -1 : 1);
                    DateTime? added = Add(t, n, m.Groups[3].Value);
                    if (!added.HasValue)
                    {
                        return null;
                    }
                    t = added.Value;
                }
                pos += m.Length;
            }
            return t;
        }

        private static string Unit(string unit)
        {
            string u = unit.ToUpperInvariant();
            if (u.EndsWith("S") && u != "MILLIS")
            {
                u = u.Substring(0, u.Length - 1);
            }
            return u == "DATE" ? "DAY" : u;
        }

        private static DateTime? Add(DateTime t, int n, string unit)
        {
            switch (Unit(unit))
            {
                case "YEAR": return t.AddYears(n);
                case "MONTH": return t.AddMonths(n);
                case "DAY": return t.AddDays(n);
                case "HOUR": return t.AddHours(n);
                case "MINUTE": return t.AddMinutes(n);
                case "SECOND": return t.AddSeconds(n);
                case "MILLI":
                case "MILLIS":
                case "MILLISECOND": return t.AddMilliseconds(n);
                default: return null;
            }
        }

        private static DateTime Round(DateTime t, string unit)
        {
            switch (Unit(unit))
            {
                case "YEAR": return new DateTime(t.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                case "MONTH": return new DateTime(t.Year, t.Month, 1, 0, 0, 0, DateTimeKind.Utc);
                case "DAY": return new DateTime(t.Year, t.Month, t.Day, 0, 0, 0, DateTimeKind.Utc);
                case "HOUR": return new DateTime(t.Year, t.Month, t.Day, t.Hour, 0, 0, DateTimeKind.Utc);
                case "MINUTE": return new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, 0, DateTimeKind.Utc);
                case "SECOND": return new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second, DateTimeKind.Utc);
                default: return t;
            }
        }
    }
}
