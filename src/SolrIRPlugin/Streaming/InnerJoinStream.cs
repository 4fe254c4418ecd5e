/*
 * Produces the Solr "innerJoin" expression, which joins the streams held in _otherStreams on the
 * criteria set in JoinCriteria.
 */
namespace SolrIRPlugin.Streaming
{
    using System;
    using org.apache.solr.SolrSharp;

    public class InnerJoinStream : StreamDecorator
    {
        private static string JOIN_ON = "on";

        /// <summary>
        /// Stream name expected by Solr Streaming
        /// </summary>
        static readonly string name = "innerJoin";

        public InnerJoinStream() : base(name)
        { }

        public string JoinCriteria { get; set; }

        protected override void PrepareParameters()
        {
            if (string.IsNullOrEmpty(JoinCriteria))
            {
                throw new Exception("Sort criteria not specified for merging");
            }

            // There is only a parameterless constructor, so the joined streams must come through
            // _otherStreams, and at least two are required.
            if (this._otherStreams == null || this._otherStreams.Count < 2)
            {
                throw new Exception("Atleast 2 stream expression needed to run merge");
            }
            AddParameter(JOIN_ON, this.JoinCriteria);
        }
    }
}
