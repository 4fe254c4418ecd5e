using System.Collections.Generic;
using Newtonsoft.Json;

namespace SolrIRPlugin
{
    /// <summary>
    /// Collects the top-level entries of a json.facet request and prints them as one JSON object.
    /// </summary>
    public class JsonStructure
    {
        /// <summary>
        /// Entries in the order their keys were first added. Values are kept by reference and
        /// serialized only in ToString, so later changes to an added dictionary are printed.
        /// </summary>
        private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        /// <summary>
        /// Adds a nested object under key; an existing entry with the same key is replaced.
        /// </summary>
        public void AddFields(string key, Dictionary<string, object> value)
        {
            fields[key] = value;
        }

        /// <summary>
        /// Adds a string value (e.g. "sum(size)") under key; an existing entry with the same key is
        /// replaced.
        /// </summary>
        public void AddFields(string key, string value)
        {
            fields[key] = value;
        }

        /// <summary>
        /// Compact JSON text of all entries, e.g. {"Facet1":{"type":"terms","limit":5},"sum":"sum(szkb)"};
        /// "{}" when nothing was added. Strings are quoted, numbers and booleans are JSON literals,
        /// dictionaries become objects, lists become arrays and null becomes null.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(fields, Formatting.None);
        }
    }
}
