/*
 * Models a named parameter as a pair of strings plus a ValueType. The ValueType holds a data type
 * and a set of modifiers keyed by field name, ignoring case. The copy constructors give each copy
 * its own modifier set, but the Modifier objects inside it are shared with the source.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Pelvevel.InfoRetrieval
{
    [DataContract]
    public class IRParameter
    {
        public IRParameter()
        {
            Param = string.Empty;
            Value = string.Empty;
            TypeVal = new ValueType();
        }

        public IRParameter(IRParameter param)
        {
            Param = param.Param;
            Value = param.Value;
            // A null source TypeVal still produces a ValueType, but its Modifiers set is null.
            TypeVal = new ValueType(param.TypeVal);
        }

        [DataMember]
        public string Param { get; set; }
        [DataMember]
        public string Value { get; set; }
        [DataMember]
        public ValueType TypeVal { get; set; }
    }

    [DataContract]
    public class ValueType
    {
        public ValueDataType ValTyp;

        public ValueType()
        {
            Modifiers = new HashSet<Modifier>(new ModifierComparer());
        }

        public ValueType(ValueType valTyp)
        {
            if (valTyp != null)
            {
                // A source with no set gets an empty one. Entries are re-added through
                // ModifierComparer, so if the source set used another comparer, entries whose
                // fields match ignoring case collapse to the first one enumerated.
                Modifiers = new HashSet<Modifier>(valTyp.Modifiers ?? new HashSet<Modifier>(), new ModifierComparer());
                ValTyp = valTyp.ValTyp;
            }
        }

        public void InsertModifier(string field, string val, ValueDataType modvaltype) {
            if (Modifiers == null) {
                Modifiers = new HashSet<Modifier> (new ModifierComparer());
            }
            // A null or empty field or value is ignored, but only after the missing set has been
            // created.
            if (string.IsNullOrEmpty(field) || string.IsNullOrEmpty(val))
            {
                return;
            }

            Modifier valueMod = new Modifier(field, val, modvaltype);
            // Add keeps the first modifier for each field: inserting ("Size","1") and then
            // ("size","2") leaves only Size=1.
            Modifiers.Add(valueMod);
        }

        public HashSet<Modifier> Modifiers { get; set; }
    }
}
