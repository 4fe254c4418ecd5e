namespace SolrIRPlugin.Streaming
{
    using System;
    using org.apache.solr.SolrSharp;

    /// <summary>
    /// Builds a Solr rollup expression that computes metrics over the given fields.
    /// </summary>
    public class RollupStream : StreamDecorator
    {
        //name of the 'over' keyword in the operator
        private static string OVER = "over";

        /// <summary>
        /// Stream name expected by Solr Streaming
        /// </summary>
        static readonly string name = "rollup";

        public RollupStream() : base(name)
        { }

        public RollupStream(StreamExpression sourceStream) : base(name, sourceStream)
        { }

        /// <summary>
        /// Over expression for rollup
        /// </summary>
        public string Over { get; set; }

        protected override void PrepareParameters()
        {
            if (Metrics == null || Metrics.Count == 0)
            {
                throw new Exception("Atleast one metrics exepected in rollup stream");
            }
            if (string.IsNullOrEmpty(Over))
            {
                // An empty Over defaults to "*".
                Over = "*";
            }
            AddParameter(OVER, Over);
            // At least one metric is required, so a rollup always has something to compute.
            AddParameter(Metrics);
            base.PrepareParameters();
        }
    }
}
