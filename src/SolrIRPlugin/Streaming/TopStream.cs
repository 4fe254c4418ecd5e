/*
 * Builds the Solr "top" decorator, which keeps the first n tuples of a source stream in the given
 * sort order.
 */
namespace SolrIRPlugin.Streaming
{
    using System;
    using org.apache.solr.SolrSharp;

    public class TopStream : StreamDecorator
    {
        private static string COUNT = "n";
        private static string SORT = "sort";

        /// <summary>
        /// Stream name expected by Solr Streaming
        /// </summary>
        static readonly string name = "top";

        public TopStream() : base(name)
        { }

        public TopStream(StreamExpression sourceStream) : base(name, sourceStream)
        { }

        public string SortBy { get; set; }

        public Int64 RecordsToFetch { get; set; }
        /// <summary>
        /// RecordsToFetch must be positive, SortBy is added unchecked, and the base
        /// PrepareParameters then requires a source stream.
        /// </summary>
        protected override void PrepareParameters()
        {
            if (RecordsToFetch <= 0)
            {
                throw new Exception("Invalid count of records in top stream. Should be greater than 0");
            }

            AddParameter(COUNT, RecordsToFetch.ToString());
            AddParameter(SORT, SortBy);
            base.PrepareParameters();
        }


    }
}
