/*
 * Builds the "cvdiff" decorator for a Solr streaming expression over one source stream.
 * SetProperty takes the upper-case keys ID and COMPARE, and PrepareParameters writes them out
 * under the lower-case parameter names id and compare; every other key goes to the base class.
 */
namespace SolrIRPlugin.Streaming
{
    using org.apache.solr.SolrSharp;

    public class CvDiffStream : StreamDecorator
    {
        private static string ID = "id";
        private static string COMPARE = "compare";

        /// <summary>
        /// Stream name expected by Solr Streaming
        /// </summary>
        static readonly string name = "cvdiff";

        public CvDiffStream() : base(name)
        { }

        public CvDiffStream(StreamExpression sourceStream) : base(name, sourceStream)
        { }

        public string Id { get; set; }
        public string CompareField { get; set; }

        public override void SetProperty(string propName, string propValue)
        {
            switch(propName)
            {
                case "COMPARE":
                    this.CompareField = propValue;
                    break;

                case "ID":
                    this.Id = propValue;
                    break;

                default:
                    base.SetProperty(propName, propValue);
                    break;
            }
        }
        /// <summary>
        /// Adds both values without checking them and does not call the base PrepareParameters,
        /// though BuildExpression still throws when there is no source.
        /// </summary>
        protected override void PrepareParameters()
        {
            AddParameter(ID, Id);
            AddParameter(COMPARE, this.CompareField);
        }

    }
}
