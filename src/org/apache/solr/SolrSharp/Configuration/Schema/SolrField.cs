using System;

namespace org.apache.solr.SolrSharp.Configuration.Schema
{
    /// <summary>
    /// One field (or dynamic-field pattern) of the loaded schema.
    /// </summary>
    public class SolrField
    {
        internal SolrField(string name, Type type, bool isDocValueEnabled, bool isTokenized)
        {
            Name = name;
            Type = type;
            IsDocValueEnabled = isDocValueEnabled;
            IsTokenized = isTokenized;
        }

        /// <summary>
        /// Field name (the pattern, e.g. "*_s", for a dynamic field).
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// CLR type of the field's values, from the class of its field type.
        /// </summary>
        public Type Type { get; private set; }

        /// <summary>
        /// True when the field (or its field type) has docValues.
        /// </summary>
        public bool IsDocValueEnabled { get; private set; }

        /// <summary>
        /// True when the field is the destination of a copy-field rule.
        /// </summary>
        public bool IsCopied { get; internal set; }

        /// <summary>
        /// True when the field type is a text (analysed) type, i.e. the field is searchable by term.
        /// </summary>
        internal bool IsTokenized { get; private set; }
    }
}
