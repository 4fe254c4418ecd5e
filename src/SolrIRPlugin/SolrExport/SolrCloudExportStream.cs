using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SolrIRPlugin.SolrExport
{
    /// <summary>
    /// Export stream over a streaming-expression reply
    /// ({"result-set":{"docs":[{tuple},...,{"EOF":true}]}}): each tuple before the EOF tuple is a
    /// record. A tuple holding only numFound gives TotalHits; an EXCEPTION tuple is thrown.
    /// </summary>
    public class SolrCloudExportStream : SolrExportStream
    {
        /// <summary>
        /// Set InputStream, Fields and ReportWriter before processing.
        /// </summary>
        public SolrCloudExportStream() : base("SolrCloudExportStream")
        {
        }

        protected override IEnumerable<JObject> ReadRecords(JsonTextReader reader)
        {
            if (!MoveToProperty(reader, "result-set") || !MoveToProperty(reader, "docs") || reader.TokenType != JsonToken.StartArray)
            {
                yield break;
            }
            while (reader.Read() && reader.TokenType == JsonToken.StartObject)
            {
                JObject tuple = JObject.Load(reader);
                if (tuple["EXCEPTION"] != null)
                {
                    throw new Exception(tuple["EXCEPTION"].ToString());
                }
                if (tuple["EOF"] != null)
                {
                    yield break;
                }
                if (tuple.Count == 1 && tuple["numFound"] != null)
                {
                    TotalHits = (ulong)tuple["numFound"];
                    continue;
                }
                yield return tuple;
            }
        }
    }
}
