/*
 * Renders a gatherNodes expression that walks from given values in one field and gathers the
 * values of another. Its settings are plain properties assigned directly, because the inherited
 * SetProperty accepts only QUERY and METRICS. PrepareParameters emits gather, an optional scatter,
 * the traversal and document-frequency flags, the walk, then the filter queries; no query
 * parameter is emitted.
 */
using SolrIRPlugin.SolrQuery;
using System.Collections.Generic;
using System.Linq;

namespace SolrIRPlugin.Streaming
{
    public class GraphStream : StreamExpression
    {
        private static string WALK = "walk";
        private static string GATHER = "gather";
        private static string SCATTER = "scatter";
        private static string BRANCHES = "branches";
        private static string LEAVES = "leaves";
        private static string MAX_DOC_FREQUENCY = "maxDocFreq";
        private static string TRACK_TRAVERSAL = "trackTraversal";
        private static readonly string name = "gatherNodes";

        public GraphStream():base(name)
        {
            
        }

        public string WalkField { get; set; }
        public List<string> WalkValues { get; set; }
        public string Gather { get; set; }
        public int MaxDocFrequency { get; set; }
        public bool TrackTraversal { get; set; }
        public bool EmitRoot { get; set; }

        protected override void PrepareParameters()
        {
            AddParameter(GATHER, Gather);
            if (EmitRoot)
            {
                AddParameter(SCATTER, $"{BRANCHES},{LEAVES}");
            }
            if (TrackTraversal)
            {
                AddParameter(TRACK_TRAVERSAL, "true");
            }
            // A zero or negative frequency leaves maxDocFreq out entirely.
            if (MaxDocFrequency > 0)
            {
                AddParameter(MAX_DOC_FREQUENCY, MaxDocFrequency.ToString());
            }
            // WalkValues must be non-null for string.Join; values [a, b] with WalkField f render
            // as walk="a,b->f".
            string walkValue = $"{string.Join(",", WalkValues)}->{WalkField}";
            AddParameter(WALK, walkValue);
            AddFilterQueryParameter();
        }
    }
}
