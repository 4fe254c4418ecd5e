/*
 * Renders a stats expression whose parameters are the URL-encoded query, when set, followed by
 * each non-empty metric call. Preparation throws when no metric was added, and no filter queries
 * are emitted.
 */
using SolrIRPlugin.SolrQuery;
using System;

namespace SolrIRPlugin.Streaming
{
    public class StatsStream : StreamExpression
    {
        private static readonly string name = "stats";
        public StatsStream():base(name)
        {
        }

        protected override void PrepareParameters()
        {
            // Check if required parameters are present
            if (Metrics.Count == 0)
            {
                throw new Exception("Atleast one metrics expected in facet stream request");
            }

            AddQueryParameter();

            AddParameter(Metrics);
        }
    }
}
