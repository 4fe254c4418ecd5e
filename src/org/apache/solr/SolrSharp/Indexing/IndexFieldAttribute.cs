using System;

namespace org.apache.solr.SolrSharp.Indexing
{
    /// <summary>
    /// Names the index field a SearchRecord property is read from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IndexFieldAttribute : Attribute
    {
        /// <summary>
        /// The property holds the index field fieldName.
        /// </summary>
        public IndexFieldAttribute(string fieldName)
        {
            FieldName = fieldName;
        }

        /// <summary>
        /// The index field name.
        /// </summary>
        public string FieldName { get; private set; }
    }
}
