using System.Collections.Generic;
using System.Linq;
using Pelvevel.InfoRetrieval;

namespace SolrIRPlugin.Tests.Support
{
    /// <summary>
    /// Writes test documents through the layer's own update builders and commits them.
    /// </summary>
    public static class Docs
    {
        /// <summary>
        /// Adds one document per field map (client field name to value) and commits.
        /// </summary>
        public static void Add(IQueryLayer layer, params Dictionary<string, string>[] docs)
        {
            List<string> xmlDocs = docs.Select(doc => layer.BuildUpdateQuery(doc.Select(f => layer.BuildUpdateQuery(f.Key, f.Value)).ToList())).ToList();
            layer.InsertDocuments(layer.BuildFinalUpdateQuery(string.Join("", xmlDocs)), null);
            layer.Commit();
        }
    }
}
