/*
 * Defines the exceptions raised for search server faults. SolrServerInitializationFailedException
 * and SolrSchemaIncorrectException add no state of their own. Each of their constructors passes
 * its host name or host list, with an optional message and inner exception, straight to
 * SearchServerException. SolrSchemaUpdateException derives from Exception directly and keeps its
 * message and a list of error strings in public fields.
 */
using System;
using System.Collections.Generic;

namespace Pelvevel.InfoRetrieval
{
    public class SolrServerInitializationFailedException : SearchServerException
    {
        public SolrServerInitializationFailedException(string failedSolrHost)
            : base(failedSolrHost) { }

        public SolrServerInitializationFailedException(IEnumerable<string> failedSolrHosts)
            : base(failedSolrHosts) { }

        /// <summary>
        /// A call with a single string argument binds to the host constructor above, because C#
        /// prefers the overload that needs no default value. This one is chosen only when a second
        /// argument or a named message argument is given.
        /// </summary>
        public SolrServerInitializationFailedException(string message, IEnumerable<string> failedSolrHosts = null)
            : base (message, failedSolrHosts) { }

        public SolrServerInitializationFailedException(string message, Exception innerException, IEnumerable<string> failedSolrHosts = null)
            : base(message, innerException, failedSolrHosts) { }
    }

    public class SolrSchemaIncorrectException : SearchServerException
    {
        public SolrSchemaIncorrectException(string failedSolrHost)
            : base(failedSolrHost) { }

        /// <summary>
        /// The cast makes the call bind to the base constructor that takes
        /// IEnumerable&lt;string&gt;.
        /// </summary>
        public SolrSchemaIncorrectException(List<string> failedSolrHosts)
            : base((IEnumerable<string>)failedSolrHosts) { }

        public SolrSchemaIncorrectException(string message, IEnumerable<string> failedSolrHosts)
            : base(message, failedSolrHosts) { }

        public SolrSchemaIncorrectException(string message, string failedSolrHost)
            : base(message, failedSolrHost) { }

        public SolrSchemaIncorrectException(string message, Exception innerException, IEnumerable<string> failedSolrHosts)
            : base(message, innerException, failedSolrHosts) { }

        public SolrSchemaIncorrectException(string message, Exception innerException, string failedSolrHost)
            : base(message, innerException, failedSolrHost) { }
    }

    public class SolrSchemaUpdateException : Exception
    {
        public string message;
        /// <summary>
        /// Holds the caller's list itself rather than a copy, so later changes to that list show
        /// here, and it may be null.
        /// </summary>
        public List<string> errorMessage;
        public SolrSchemaUpdateException(string message, List<string> errorMessage) : base(message)
        {
            this.message = message;
            this.errorMessage = errorMessage;
        }
    }
}
