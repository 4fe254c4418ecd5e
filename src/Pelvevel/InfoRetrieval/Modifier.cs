/*
 * Defines a field and value modifier with a data type, and the comparer that ValueType sets use to
 * treat modifiers with the same field, ignoring case, as a single entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Pelvevel.InfoRetrieval
{
    [DataContract]
    public class Modifier
    {
        public ValueDataType ValTyp;

        public Modifier()
        {
            // Modifiers built without arguments default to the literal type, while the other
            // constructor takes the type from its caller.
            ValTyp = ValueDataType.literal;
        }

        public Modifier(string field, string val, ValueDataType valTyp)
        {
            Field = field;
            Val = val;
            ValTyp = valTyp;
        }

        public string Field { get; set; }

        public string Val { get; set; }
    }

    public class ModifierComparer : IEqualityComparer<Modifier>
    {
        #region IEquality Members 

        public bool Equals(Modifier lhs, Modifier rhs)
        {
            if (lhs == null || rhs == null)
            {
                return true;
            }

            // Modifiers whose Field is null or empty never match, not even the same instance, so a
            // set can hold any number of them.
            return (!string.IsNullOrEmpty(lhs.Field) && !string.IsNullOrEmpty(rhs.Field) && string.Compare(lhs.Field, rhs.Field, true) == 0);
        }

        public int GetHashCode(Modifier op)
        {
            if (op != null && op.Field != null)
            {
                // Hashing uses the current culture and ignores case, consistent with the
                // case-insensitive Compare above, so "Name" and "NAME" fall into the same bucket.
                return StringComparer.CurrentCultureIgnoreCase.GetHashCode(op.Field);
            }
            return op != null ? op.GetHashCode() : GetHashCode();
        }

        #endregion
    }
}
