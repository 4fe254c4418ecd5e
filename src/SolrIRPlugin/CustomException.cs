using System;

namespace SolrIRPlugin
{
    /// <summary>
    /// An error with a numeric error code for the caller.
    /// </summary>
    public class CustomException : Exception
    {
        public CustomException(int code, string msg)
            : base(msg)
        {
            Code = code;
        }

        /// <summary>
        /// Error code given at construction.
        /// </summary>
        public int Code { get; }
    }
}
