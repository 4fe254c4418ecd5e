using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using org.apache.solr.SolrSharp.Indexing;

namespace org.apache.solr.SolrSharp.Results
{
    /// <summary>
    /// A document of a reply mapped onto the [IndexField] properties of the subclass.
    /// </summary>
    public abstract class SearchRecord
    {
        /// <summary>
        /// Sets every [IndexField("name")] property from the child of docNode with that name
        /// (string, int, bool, DateTime, or List&lt;string&gt; from an arr); properties whose field
        /// the document lacks keep their defaults.
        /// </summary>
        protected SearchRecord(XmlNode docNode)
        {
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                IndexFieldAttribute attribute = property.GetCustomAttribute<IndexFieldAttribute>();
                XmlNode fieldNode = attribute == null ? null : docNode.SelectSingleNode(string.Format("*[@name='{0}']", attribute.FieldName));
                if (fieldNode != null)
                {
                    property.SetValue(this, ReadValue(fieldNode, property.PropertyType));
                }
            }
        }

        private static object ReadValue(XmlNode fieldNode, Type type)
        {
            if (type == typeof(List<string>))
            {
                return fieldNode.Name == "arr"
                    ? fieldNode.ChildNodes.Cast<XmlNode>().Select(n => n.InnerText).ToList()
                    : new List<string> { fieldNode.InnerText };
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Parse(fieldNode.InnerText, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            }
            return Convert.ChangeType(fieldNode.InnerText, type, CultureInfo.InvariantCulture);
        }
    }
}
