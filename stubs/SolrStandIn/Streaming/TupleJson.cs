// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SolrStandIn.Streaming
{
    /// <summary>
    /// Writes the /stream reply: {"result-set":{"docs":[tuple,...,{"EOF":true,"RESPONSE_TIME":ms}]}}.
    /// </summary>
    internal static class TupleJson
    {
        /// <summary>
        /// The reply holding <paramref name="tuples"/> and the EOF tuple.
        /// </summary>
        public static string Reply(IEnumerable<StreamTuple> tuples, long responseTime)
        {
            StringBuilder sb = new StringBuilder("{\"result-set\":{\"docs\":[");
            foreach (StreamTuple tuple in tuples)
            {
                WriteValue(sb, tuple);
                sb.Append(',');
            }
            sb.Append("{\"EOF\":true,\"RESPONSE_TIME\":").Append(responseTime.ToString(CultureInfo.InvariantCulture)).Append("}]}}");
            return sb.ToString();
        }

        /// <summary>
        /// The error reply: one tuple {"EXCEPTION":msg,"EOF":true}.
        /// </summary>
        public static string Error(string message)
        {
            StringBuilder sb = new StringBuilder("{\"result-set\":{\"docs\":[{\"EXCEPTION\":");
            WriteString(sb, message ?? "error");
            sb.Append(",\"EOF\":true}]}}");
            return sb.ToString();
        }

        private static void WriteValue(StringBuilder sb, object value)
        {
            switch (value)
            {
                case null:
                    sb.Append("null");
                    break;
                case string s:
                    WriteString(sb, s);
                    break;
                case bool b:
                    sb.Append(b ? "true" : "false");
                    break;
                case DateTime dt:
                    WriteString(sb, Values.FormatDate(dt));
                    break;
                case double _:
                case float _:
                case decimal _:
                    WriteDouble(sb, Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    break;
                case IDictionary<string, object> map:
                    sb.Append('{');
                    bool first = true;
                    foreach (KeyValuePair<string, object> field in map)
                    {
                        if (!first)
                        {
                            sb.Append(',');
                        }
                        first = false;
                        WriteString(sb, field.Key);
                        sb.Append(':');
                        WriteValue(sb, field.Value);
                    }
                    sb.Append('}');
                    break;
                case IEnumerable list:
                    sb.Append('[');
                    bool firstItem = true;
                    foreach (object item in list)
                    {
                        if (!firstItem)
                        {
                            sb.Append(',');
                        }
                        firstItem = false;
                        WriteValue(sb, item);
                    }
                    sb.Append(']');
                    break;
                case IFormattable number:
                    sb.Append(number.ToString(null, CultureInfo.InvariantCulture));
                    break;
                default:
                    WriteString(sb, value.ToString());
                    break;
            }
        }

        private static void WriteDouble(StringBuilder sb, double d)
        {
            if (double.IsNaN(d) || double.IsInfinity(d))
            {
                sb.Append("null");
                return;
            }
            string text = d.ToString("R", CultureInfo.InvariantCulture);
            sb.Append(text);
            if (text.IndexOfAny(new[] { '.', 'E', 'e' }) < 0)
            {
                sb.Append(".0");
            }
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"':
                        sb.Append("\\\"");
                        break;
                    case '\\':
                        sb.Append("\\\\");
                        break;
                    case '\n':
                        sb.Append("\\n");
                        break;
                    case '\r':
                        sb.Append("\\r");
                        break;
                    case '\t':
                        sb.Append("\\t");
                        break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
