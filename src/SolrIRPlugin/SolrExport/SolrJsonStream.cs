using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SolrIRPlugin.SolrExport
{
    /// <summary>
    /// Export stream over a Solr JSON select reply
    /// ({"responseHeader":{...},"response":{"numFound":n,"start":0,"docs":[{...},...]}}):
    /// each document of response.docs is a record, numFound gives TotalHits.
    /// </summary>
    public class SolrJsonStream : SolrExportStream
    {
        /// <summary>
        /// Set InputStream, Fields and ReportWriter before processing.
        /// </summary>
        public SolrJsonStream() : base("SolrJsonStream")
        {
        }

        protected override IEnumerable<JObject> ReadRecords(JsonTextReader reader)
        {
            if (!MoveToProperty(reader, "response") || reader.TokenType != JsonToken.StartObject)
            {
                yield break;
            }
            while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
            {
                string name = (string)reader.Value;
                reader.Read();
                if (name == "numFound")
                {
                    TotalHits = Convert.ToUInt64(reader.Value);
                }
                else if (name == "docs")
                {
                    while (reader.Read() && reader.TokenType == JsonToken.StartObject)
                    {
                        yield return JObject.Load(reader);
                    }
                }
                else
                {
                    reader.Skip();
                }
            }
        }
    }
}
