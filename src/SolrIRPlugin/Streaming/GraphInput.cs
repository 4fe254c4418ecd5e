/*
 * Public data for one graph traversal input: walk values and field, gather field, frequency and
 * traversal flags, collection, query, source type, and a nested GraphInput.
 */
using System.Collections.Generic;

using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Streaming;

namespace SolrIRPlugin.Streaming
{
    public class GraphInput
    {
        public List<string> walkValues;
        public string walkField;
        public string gatherField;
        public int maxDocFrequency;
        public bool trackTraversal;
        public bool emitRoot;
        public string collection;
        public string query;
        public StreamExpressionTypes sourceType;
        public GraphInput internalGraph;
    }
}
