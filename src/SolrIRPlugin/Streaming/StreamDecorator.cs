using System;

namespace SolrIRPlugin.Streaming
{
    using System.Linq;
    using System.Text;
    using org.apache.solr.SolrSharp;
    using org.apache.solr.SolrSharp.Query;

    /// <summary>
    /// Prepares a decorated stream expression for Solr
    /// </summary>
    public class StreamDecorator : StreamExpression
    {
        protected string _collection = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        public StreamDecorator(string name) : base(name)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="sourceStream"></param>
        public StreamDecorator(string name, StreamExpression sourceStream) : base(name)
        {
            SourceStream = sourceStream;
        }

        /// <summary>
        /// Source stream for decorator
        /// </summary>
        public StreamExpression SourceStream { get; set; }

        /// <summary>
        /// Builds the expression based on this object state
        /// </summary>
        /// <returns></returns>
        public override string BuildExpression()
        {
            // Other source streams are built first so the missing-source check can accept a
            // decorator that has only other streams and no SourceStream.
            string otherSourceParams = BuildOtherStreamExprParams();

            if (SourceStream == null && string.IsNullOrEmpty(otherSourceParams))
            {
                throw new Exception("No stream source specified for " + Name + " stream");
            }

            StringBuilder sb = new StringBuilder();
            // Parameter order is fixed: name, then collection when needed, then source stream,
            // then other streams, then this stream's own parameters. Each part ends in a comma
            // before the next.
            sb.AppendFormat("{0}( ", Name);

            if (NeedCollection)
            {
                // The collection may come from the source stream through the Collection getter, so
                // this only fails when neither this decorator nor its source has one.
                if (string.IsNullOrEmpty(Collection))
                {
                    throw new Exception("Mandatory collection is missing");
                }
                sb.Append(Collection);
                sb.Append(",");
            }

            if (SourceStream != null)
            {
                // The source is built recursively, so a chain such as sort over select over search
                // nests as sort( select( search(...),...),...).
                sb.Append(SourceStream.BuildExpression());
                sb.Append(',');
            }

            if (!string.IsNullOrEmpty(otherSourceParams))
            {
                sb.Append(otherSourceParams);
                sb.Append(',');
            }

            sb.Append(BuildParameters());
            sb.Append(")");

            return sb.ToString();
        }

        /// <summary>
        /// States if this stream decorator needs collection name. By default: false
        /// Eg:- Sort does not need collection. Fetch does. This has to be set by the derived class
        /// Collection variable is handled differently and not added to the other stream expressions
        /// </summary>
        protected bool NeedCollection { get; set; }

        /// <summary>
        /// Solr collection name
        /// By default, the collection name is taken from the underlying stream. This needs to be set only
        /// if the behavior is different
        /// </summary>
        public override string Collection
        {
            get
            {
                // A collection set on this decorator wins. An empty value falls back to the source
                // stream's collection, and with no source the result stays empty.
                string collection = _collection;
                if (string.IsNullOrEmpty(collection) && SourceStream != null)
                {
                    collection = SourceStream.Collection;
                }

                return collection;
            }

            set
            {
                _collection = value;
            }
        }

        /// <summary>
        /// Prepares parameters before building them. 
        /// Derived classes will override this to build their own parameters then call this base class at the end
        /// </summary>
        protected override void PrepareParameters()
        {
            // With no SourceStream, at least one other stream must exist. Derived classes call
            // this last, after adding their own parameters.
            if (SourceStream == null)
            {
                if (_otherStreams == null || _otherStreams.Count == 0)
                {
                    throw new Exception("Atleast one source stream is mandatory");
                }
            }
        }
    }
}
