// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SolrStandIn
{
    /// <summary>
    /// The parameters of one request in arrival order (URL query first, then a form body); names may repeat.
    /// </summary>
    public class RequestParams
    {
        /// <summary>
        /// Every name/value pair in arrival order.
        /// </summary>
        public List<KeyValuePair<string, string>> All = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Adds the pairs of a form-encoded text: split on '&amp;' only, name and value at the first '=', '+' is a
        /// space, %XX is decoded once (as UTF-8); raw characters pass through.
        /// </summary>
        public void AddForm(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            foreach (string part in text.Split('&'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                int eq = part.IndexOf('=');
                string name = eq < 0 ? part : part.Substring(0, eq);
                string value = eq < 0 ? "" : part.Substring(eq + 1);
                All.Add(new KeyValuePair<string, string>(Decode(name), Decode(value)));
            }
        }

        /// <summary>
        /// Form-decodes one name or value.
        /// </summary>
        public static string Decode(string s)
        {
            List<byte> bytes = new List<byte>();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
                {
                    bytes.Add((byte)Convert.ToInt32(s.Substring(i + 1, 2), 16));
                    i += 2;
                    continue;
                }
                if (bytes.Count > 0)
                {
                    sb.Append(Encoding.UTF8.GetString(bytes.ToArray()));
                    bytes.Clear();
                }
                sb.Append(c == '+' ? ' ' : c);
            }
            if (bytes.Count > 0)
            {
                sb.Append(Encoding.UTF8.GetString(bytes.ToArray()));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The first value of a parameter, or null.
        /// </summary>
        public string Get(string name)
        {
            foreach (KeyValuePair<string, string> kv in All)
            {
                if (kv.Key == name)
                {
                    return kv.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Every value of a parameter, in order.
        /// </summary>
        public List<string> GetAll(string name)
        {
            return All.Where(kv => kv.Key == name).Select(kv => kv.Value).ToList();
        }

        /// <summary>
        /// A per-field parameter: f.&lt;field&gt;.&lt;name&gt;, else the global &lt;name&gt;.
        /// </summary>
        public string Field(string field, string name)
        {
            return Get("f." + field + "." + name) ?? Get(name);
        }

        /// <summary>
        /// A boolean parameter ("true" in any case).
        /// </summary>
        public bool Bool(string name)
        {
            return string.Equals(Get(name), "true", StringComparison.OrdinalIgnoreCase) || Get(name) == "on";
        }

        /// <summary>
        /// An integer parameter, or the default when absent or not a number.
        /// </summary>
        public static int ToInt(string value, int dflt)
        {
            int v;
            return value != null && int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : dflt;
        }
    }
}
