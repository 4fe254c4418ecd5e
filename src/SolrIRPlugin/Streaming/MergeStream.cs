/*
 * Produces the Solr "merge" expression over two or more streams from _otherStreams, ordered by one
 * sort criteria string that SetProperty can fill from the SORT key.
 */
namespace SolrIRPlugin.Streaming
{
    using System;
    using org.apache.solr.SolrSharp;

    public class MergeStream : StreamDecorator
    {
        private static string MERGE_ON = "on";

        /// <summary>
        /// Stream name expected by Solr Streaming
        /// </summary>
        static readonly string name = "merge";

        public MergeStream() : base(name)
        { }

        /// <summary>
        /// Sort criteria
        /// </summary>
        public string MergeSortCriteria { get; set; }

        /// <summary>
        /// A repeated SORT key overwrites the earlier value instead of adding to it; every other
        /// key is passed to the base class.
        /// </summary>
        public override void SetProperty(string propName, string propValue)
        {
            switch (propName)
            {
                case "SORT":
                    {
                        this.MergeSortCriteria = propValue;
                        break;
                    }
                default:
                    {
                        base.SetProperty(propName, propValue);
                        break;
                    }

            }
        }

        protected override void PrepareParameters()
        {
            if (string.IsNullOrEmpty(MergeSortCriteria))
            {
                throw new Exception("Sort criteria not specified for merging");
            }

            // The criteria check runs first, so an empty criteria is reported even when streams
            // are also missing; the base PrepareParameters is not called here.
            if (this._otherStreams == null || this._otherStreams.Count < 2)
            {
                throw new Exception("Atleast 2 stream expression needed to run merge");
            }
            AddParameter(MERGE_ON, this.MergeSortCriteria);
        }
    }
}
