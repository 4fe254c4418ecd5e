namespace SolrIRPlugin.Streaming
{
    using System.Collections.Generic;
    using org.apache.solr.SolrSharp;
    using org.apache.solr.SolrSharp.Query;

    /// <summary>
    /// Fetch stream just takes field attributes from other stream in another collection
    /// </summary>
    public class FetchStream : StreamDecorator
    {
        /// <summary>
        /// Builds a Solr fetch expression. The collection named in the output is the one fields are
        /// fetched from.
        /// </summary>
        private static string FETCH_ON = "on";

        /// <summary>
        /// Stream name expected by Solr Streaming
        /// </summary>
        static readonly string name = "fetch";

        public FetchStream() : base(name)
        {
            // Fetch always needs a collection. An empty collection, with no fallback from the
            // source, makes building throw.
            NeedCollection = true;
        }

        public FetchStream(StreamExpression sourceStream) : base(name, sourceStream)
        {
            NeedCollection = true;
        }

        /// <summary>
        /// Fetch criteria. For Solr it is field names like Id=Link_Id
        /// </summary>
        public string FetchCriteria { get; set; }

        /// <summary>
        /// Fields from foreign collection to fetch.. Eg: Id, Displayname
        /// </summary>
        public List<string> FieldsToFetch { get; set; }

        protected override void PrepareParameters()
        {
            // Field list and on criteria are added without checks. The base call only makes sure a
            // source exists.
            AddParameter(QueryBuilder.SOLR_PARAM_FIELD_LIST, FieldsToFetch);
            AddParameter(FETCH_ON, FetchCriteria);
            base.PrepareParameters();
        }
    }
}
