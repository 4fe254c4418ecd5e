/*
 * Equality comparer for strings that applies one StringComparison to both equality and hashing, so
 * strings it calls equal also hash alike in dictionaries and hash sets.
 */
using System;
using System.Collections.Generic;

namespace Pelvevel.Utils
{
    /// <summary>
    /// custom string comparer object.
    /// </summary>
    public class CustomStringComparer : IEqualityComparer<String>
    {
        StringComparison stringComparison;

        public CustomStringComparer(StringComparison scomparison)
        {
            stringComparison = scomparison;
        }

        public bool Equals(String lhsString, String rhsString)
        {
            bool fMatched = false;
            // String.Compare treats two nulls as equal and null as less than any string.
            if (String.Compare(lhsString, rhsString, stringComparison) == 0)
            {
                fMatched = true;
            }
            return fMatched;
        }

        public int GetHashCode(String obj)
        {
            int retHash = 0;
            if (obj != null)
            {
                // Under OrdinalIgnoreCase, "abc" and "ABC" get the same hash here; a null string
                // hashes to 0.
                retHash = StringComparer.FromComparison(stringComparison).GetHashCode(obj);
            }
            return retHash;
        }
    }
}
