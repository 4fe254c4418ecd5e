/*
 * Wraps a source stream in a Solr "having" filter whose single unnamed parameter is the rendered
 * text of a boolean evaluator.
 */
namespace SolrIRPlugin.Streaming
{
    using System;
    using org.apache.solr.SolrSharp;

    public class HavingStream : StreamDecorator
    {
        /// <summary>
        /// Stream name expected by Solr Streaming
        /// </summary>
        static readonly string name = "having";

        public HavingStream() : base(name)
        { }

        public HavingStream(StreamExpression sourceStream) : base(name, sourceStream)
        { }

        /// <summary>
        /// Solr Boolean evaluator - needs to return boolean
        /// </summary>
        public StreamEvaluator BooleanEvaluator { get; set; }

        /// <summary>
        /// Both checks run before anything is added, so a missing or non-boolean evaluator stops
        /// the build; the evaluator's own ToString also throws if it holds fewer values than its
        /// minimum.
        /// </summary>
        protected override void PrepareParameters()
        {
            if(BooleanEvaluator == null)
            {
                throw new Exception("Boolean evaluator is missing");
            }

            if (BooleanEvaluator.ReturnType != EvaluatorReturnTypes.Boolean)
            {
                throw new Exception("Only boolean evaulator is possible in having stream");
            }
            AddParameter(BooleanEvaluator.ToString());
        }
    }
}
