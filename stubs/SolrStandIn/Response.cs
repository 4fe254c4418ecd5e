// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Newtonsoft.Json;

namespace SolrStandIn
{
    /// <summary>
    /// An ordered list of named values, as Solr builds its replies. Written as &lt;lst&gt; in XML; in JSON as an
    /// object, or as a flat [name, value, ...] array when IsMap is false (facet counts).
    /// </summary>
    public class NamedList : List<KeyValuePair<string, object>>
    {
        /// <summary>
        /// False for lists Solr writes as flat arrays in JSON.
        /// </summary>
        public bool IsMap = true;

        /// <summary>
        /// Appends a named value.
        /// </summary>
        public void Add(string name, object value)
        {
            Add(new KeyValuePair<string, object>(name, value));
        }
    }

    /// <summary>
    /// A result list: &lt;result name numFound start&gt; with its documents.
    /// </summary>
    public class DocList
    {
        /// <summary>
        /// The name attribute ("response", or "doclist" inside a group).
        /// </summary>
        public string Name = "response";

        /// <summary>
        /// How many documents matched.
        /// </summary>
        public long NumFound;

        /// <summary>
        /// The offset of the first document shown.
        /// </summary>
        public long Start;

        /// <summary>
        /// The documents shown.
        /// </summary>
        public List<NamedList> Docs = new List<NamedList>();
    }

    /// <summary>
    /// Writes a reply in Solr's XML layout (compact, no whitespace text nodes) or in its JSON layout.
    /// </summary>
    public static class ResponseWriter
    {
        /// <summary>
        /// The reply as XML: &lt;response&gt; holding the top-level entries.
        /// </summary>
        public static string ToXml(NamedList response)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings { Indent = false, Encoding = new UTF8Encoding(false), OmitXmlDeclaration = true };
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            using (XmlWriter w = XmlWriter.Create(sb, settings))
            {
                w.WriteStartElement("response");
                foreach (KeyValuePair<string, object> kv in response)
                {
                    WriteXml(w, kv.Key, kv.Value);
                }
                w.WriteEndElement();
            }
            return sb.ToString();
        }

        private static void WriteXml(XmlWriter w, string name, object value)
        {
            if (value is DocList)
            {
                DocList list = (DocList)value;
                w.WriteStartElement("result");
                w.WriteAttributeString("name", name ?? list.Name);
                w.WriteAttributeString("numFound", list.NumFound.ToString());
                w.WriteAttributeString("start", list.Start.ToString());
                foreach (NamedList doc in list.Docs)
                {
                    w.WriteStartElement("doc");
                    foreach (KeyValuePair<string, object> kv in doc)
                    {
                        WriteXml(w, kv.Key, kv.Value);
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                return;
            }
            if (value is NamedList)
            {
                w.WriteStartElement("lst");
                WriteName(w, name);
                foreach (KeyValuePair<string, object> kv in (NamedList)value)
                {
                    WriteXml(w, kv.Key, kv.Value);
                }
                w.WriteEndElement();
                return;
            }
            if (value is IList && !(value is string))
            {
                w.WriteStartElement("arr");
                WriteName(w, name);
                foreach (object item in (IList)value)
                {
                    WriteXml(w, null, item);
                }
                w.WriteEndElement();
                return;
            }
            w.WriteStartElement(XmlTag(value));
            WriteName(w, name);
            if (value != null)
            {
                w.WriteString(Values.ToText(value));
            }
            w.WriteEndElement();
        }

        private static void WriteName(XmlWriter w, string name)
        {
            if (name != null)
            {
                w.WriteAttributeString("name", name);
            }
        }

        private static string XmlTag(object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is int)
            {
                return "int";
            }
            if (value is long)
            {
                return "long";
            }
            if (value is float)
            {
                return "float";
            }
            if (value is double)
            {
                return "double";
            }
            if (value is bool)
            {
                return "bool";
            }
            if (value is DateTime)
            {
                return "date";
            }
            return "str";
        }

        /// <summary>
        /// The reply as JSON (Solr's standard JSON writer, json.nl=flat for non-map lists).
        /// </summary>
        public static string ToJson(NamedList response)
        {
            StringWriter sw = new StringWriter();
            using (JsonTextWriter w = new JsonTextWriter(sw))
            {
                WriteJson(w, response);
            }
            return sw.ToString();
        }

        private static void WriteJson(JsonTextWriter w, object value)
        {
            if (value is DocList)
            {
                DocList list = (DocList)value;
                w.WriteStartObject();
                w.WritePropertyName("numFound");
                w.WriteValue(list.NumFound);
                w.WritePropertyName("start");
                w.WriteValue(list.Start);
                w.WritePropertyName("docs");
                w.WriteStartArray();
                foreach (NamedList doc in list.Docs)
                {
                    WriteJson(w, doc);
                }
                w.WriteEndArray();
                w.WriteEndObject();
            }
            else if (value is NamedList)
            {
                NamedList nl = (NamedList)value;
                if (nl.IsMap)
                {
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, object> kv in nl)
                    {
                        w.WritePropertyName(kv.Key ?? "");
                        WriteJson(w, kv.Value);
                    }
                    w.WriteEndObject();
                }
                else
                {
                    w.WriteStartArray();
                    foreach (KeyValuePair<string, object> kv in nl)
                    {
                        w.WriteValue(kv.Key);
                        WriteJson(w, kv.Value);
                    }
                    w.WriteEndArray();
                }
            }
            else if (value is IList && !(value is string))
            {
                w.WriteStartArray();
                foreach (object item in (IList)value)
                {
                    WriteJson(w, item);
                }
                w.WriteEndArray();
            }
            else if (value is DateTime)
            {
                w.WriteValue(Values.ToText(value));
            }
            else if (value is double && (double.IsNaN((double)value) || double.IsInfinity((double)value)))
            {
                w.WriteValue(Values.ToText(value));
            }
            else
            {
                w.WriteValue(value);
            }
        }
    }
}
