/*
 * Builds the Solr "sort" decorator, which re-sorts a source stream by a comma-joined list of
 * criteria. SortBy and SortParams are two ways to supply that list, and PrepareParameters merges
 * them so the single by parameter carries both.
 */
namespace SolrIRPlugin.Streaming
{
    using System;
    using System.Collections.Generic;
    using org.apache.solr.SolrSharp;

    public class SortStream : StreamDecorator
    {
        private static string SORT_BY = "by";

        /// <summary>
        /// Stream name expected by Solr Streaming
        /// </summary>
        static readonly string name = "sort";

        public SortStream() : base(name)
        {}

        public SortStream(StreamExpression baseStream) : base(name, baseStream)
        {}

        public override void SetProperty(string propName, string propValue)
        {
            switch (propName)
            {
                case "SORT":
                    {
                        // SortBy ends up holding the last SORT value, which is also already in
                        // SortParams, so PrepareParameters does not add it a second time.
                        this.SortBy = propValue;
                        this.SortParams = this.SortParams ?? new List<string>();
                        this.SortParams.Add(propValue);
                        break;
                    }
                default:
                    {
                        base.SetProperty(propName, propValue);
                        break;
                    }

            }
        }

        /// <summary>
        /// Sort criteria field array..
        /// </summary>
        public List<string> SortParams { get; set; }

        /// <summary>
        /// Sort criteria..
        /// </summary>
        public string SortBy { get; set; }

        protected override void PrepareParameters()
        {
            if ((SortParams?.Count ?? 0) == 0 &&
                string.IsNullOrEmpty(SortBy))
            {
                throw new Exception("Sort criteria not specified for sort stream");
            }

            // both params are required by the exp...
            if(!string.IsNullOrEmpty(SortBy) && (this.SortParams == null || !this.SortParams.Contains(SortBy)))
            {
                // A SortBy not yet in the list is appended after any SortParams: SortParams [a
                // asc] with SortBy "b desc" gives by "a asc,b desc". The list is changed in place
                // and keeps the added entry.
                this.SortParams = this.SortParams ?? new List<string>();
                this.SortParams.Add(SortBy);
            }

            AddParameter(SORT_BY, string.Join(",", this.SortParams));
        }
    }
}
