/*
 * Defines two plain exceptions, one for an invalid site mode and one for an invalid user. Each
 * offers the usual empty, message, and message-with-inner-exception constructors and adds no state
 * of its own.
 */
using System;

namespace Pelvevel.InfoRetrieval
{
    public class InvalidSiteModeException : Exception
    {
        public InvalidSiteModeException() { }

        public InvalidSiteModeException(string message)
            : base(message) { }

        public InvalidSiteModeException(string message, Exception innerException)
            : base(message, innerException) { }
    }
    public class InvalidUserException : Exception
    {
        public InvalidUserException() { }

        public InvalidUserException(string message)
            : base(message) { }

        public InvalidUserException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
