/*
 * Defines a plain exception for an invalid archiving retention rule, with the three usual
 * Exception constructors and no extra state.
 */
using System;

namespace Pelvevel.InfoRetrieval
{
    public class InvalidArchivingRetentionRuleException : Exception
    {
        public InvalidArchivingRetentionRuleException() { }

        public InvalidArchivingRetentionRuleException(string message)
            : base(message) { }

        public InvalidArchivingRetentionRuleException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
