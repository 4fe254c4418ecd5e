/*
 * Small string helpers: a case-insensitive check for a modifier field, a cleaner that cuts the
 * last |-segment from each ;-separated entry, and a parser that reads "on", "true" or "1" as true.
 */
using System;
using System.Collections.Generic;
using Pelvevel.InfoRetrieval.Search.Utils;
using System.Linq;
using CVInfoRetrievalService.DataContract;
using System.Security.Cryptography;
using System.Net.Sockets;

namespace Pelvevel.InfoRetrieval.Utils
{
    public static class Helper
    {
        public static bool ContainsModifier(String mod, HashSet<Modifier> modifiers)
        {
            bool ret = false;
            // Returns false for a null or empty set or name; otherwise the whole set is scanned
            // and the result is true if any non-null modifier's Field equals mod, ignoring case.
            if (modifiers != null && modifiers.Count > 0 && !string.IsNullOrEmpty(mod))
            {
                foreach (Modifier m in modifiers)
                {
                    if (m != null && string.Compare(m.Field, mod, true) == 0)
                        ret = true;
                }
            }
            return ret;
        }

        public static string RemoveGUID(string commaDelimitedString)
        {
            if (string.IsNullOrEmpty(commaDelimitedString) || (commaDelimitedString.Trim().Length == 0))
                return string.Empty;

            // Empty entries are dropped by the split but blank ones are not, and getName turns
            // those into empty strings, so "a; ;b" comes back as "a;;b".
            string[] split = commaDelimitedString.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            List<String> removed = split.ToList().Select(item => getName(item)).ToList();
            return string.Join<string>(";", removed.ToArray());

        }

        private static string getName(string value)
        {
            if (string.IsNullOrEmpty(value) || value.Trim().Length == 0)return string.Empty;
            string trimmed = value.Trim();
            char delim = '|';
            string doubledelim = "||";

            // Leading and trailing '|' are removed first, so "|Name|x|" is handled as "Name|x".
            trimmed = trimmed.Trim(delim);
            int i = trimmed.LastIndexOf(delim);
            // Cuts from the last '|' unless it directly follows the first "||": "Name|x" gives
            // "Name" (4 − −1 = 5), "Name||Sub|x" gives "Name||Sub" (9 − 4 = 5), "Name||x" stays as
            // is (5 − 4 = 1), and a value without '|' is unchanged (−1 − −1 = 0).
            if (((i - trimmed.IndexOf(doubledelim)) > 1))
            {
                trimmed = trimmed.Remove(i);
            }
            
            return trimmed ;
        }

        public static bool ConvertValToBoolean(string value)
        {
            bool fl = false;
            // Only the case is changed, not the spacing, so " true" gives false.
            String val = value.ToLower();
            List<String> trueMeaningVal = new List<string>() { "on", "true", "1" };
            if (trueMeaningVal.Contains(val))
                fl = true;
            return fl;
        }
    }
}
