using System;

namespace CvDotNetCoreStub
{
    /// <summary>
    /// String comparison kinds.
    /// </summary>
    public static class CvStringComparison
    {
        /// <summary>
        /// Invariant culture, case ignored.
        /// </summary>
        public const StringComparison InvariantCultureIgnoreCase = StringComparison.InvariantCultureIgnoreCase;
    }
}
