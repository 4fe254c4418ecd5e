using System;

namespace CvDotNetCoreStub
{
    /// <summary>
    /// String comparers for dictionaries and sets.
    /// </summary>
    public static class CvStringComparer
    {
        /// <summary>
        /// Invariant culture, case ignored.
        /// </summary>
        public static StringComparer InvariantCultureIgnoreCase
        {
            get { return StringComparer.InvariantCultureIgnoreCase; }
        }
    }
}
