/*
 * Holds the root of a stream expression tree and lets decorators wrap it. Each Decorate call makes
 * the current root the decorator's SourceStream and the decorator the new root, so the last
 * decorator applied is outermost. GetExpression renders from the current root and throws when none
 * is set.
 */
using System;

namespace SolrIRPlugin.Streaming
{
    public class StreamingRequest
    {
        private StreamExpression _baseExpression;

        public StreamingRequest(StreamExpression expr)
        {
            _baseExpression = expr;
        }
        public StreamExpression Stream
        {
            get
            {
                return _baseExpression;
            }
            set
            {
                _baseExpression = value;
            }
        }

        public StreamingRequest Decorate(StreamDecorator decorator)
        {
            // A null decorator leaves the tree unchanged and still returns this for chaining.
            if (decorator == null)
                return this;

            decorator.SourceStream = _baseExpression;
            _baseExpression = decorator;

            return this;
        }

        public string GetExpression()
        {
            if (_baseExpression != null)
            {
                return $"expr={_baseExpression.BuildExpression()}";
            }
            else
            {
                throw new Exception("Missing source stream");
            }
        }
    }
}
