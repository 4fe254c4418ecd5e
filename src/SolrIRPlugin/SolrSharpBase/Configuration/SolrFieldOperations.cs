/*
 * Builds the JSON body of a schema field operation as a single property whose name is the
 * operation and whose value is an object of field options. Each setter stores its value as a
 * string in an instance map keyed by the option's name, so booleans become "True" or "False"
 * rather than JSON booleans. GetJson first adds the shared defaults for any option not set, then
 * serializes the map. Subclasses supply only the property name, which they read from the
 * OpTypeInfo attribute on their OpType value.
 */
using DM2WebLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SolrIRPlugin.SolrSharpBase.Configuration
{
    class SolrOperationInfo
    {
        public SolrOperationInfo()
        {
        }
    }

    public abstract class BaseFieldObject : IOpObject
    {
        public List<string> GetKeyNames()
        {
            throw new System.NotImplementedException();
        }

        public enum Option
        {
            name,
            type,
            [Description("default")]
            defaultvalue,
            indexed,
            stored,
            docValues,
            multiValued,
            required,
            useDocValuesAsStored,
            uniqueKey,
            large
        }

        /// <summary>
        /// Shared by every instance and filled once by the static constructor; it holds stored,
        /// docValues and indexed, each set to "False".
        /// </summary>
        static List<KeyValuePair<String, String>> defaultParams;
        /// <summary>
        /// Holds one entry per option; setting the same option again overwrites the earlier value
        /// instead of adding a duplicate.
        /// </summary>
        Dictionary<String, String> map = new Dictionary<string, string>();
        public abstract string GetName();

        public string Name
        {
            set
            {
                this.map[Option.name.ToString()] = value;
            }
        }
        public string Type
        {
            set
            {
                this.map[Option.type.ToString()] = value;
            }
        }
        public string DefaultValue
        {
            set
            {
                // The key comes from the enum's Description text rather than its identifier,
                // because the member cannot be named "default".
                this.map[Option.defaultvalue.Description()] = value;
            }
        }
        public Boolean Indexed
        {
            set
            {
                this.map[Option.indexed.ToString()] = value.ToString();
            }
        }
        public Boolean Stored
        {
            set
            {
                this.map[Option.stored.ToString()] = value.ToString();
            }
        }
        public Boolean DocValues
        {
            set
            {
                this.map[Option.docValues.ToString()] = value.ToString();
            }
        }
        public Boolean MultiValued
        {
            set
            {
                this.map[Option.multiValued.ToString()] = value.ToString();
            }
        }
        public Boolean UseDocValuesAsStored
        {
            set
            {
                this.map[Option.useDocValuesAsStored.ToString()] = value.ToString();
            }
        }
        public Boolean Required
        {
            set
            {
                this.map[Option.required.ToString()] = value.ToString();
            }
        }
        public Boolean UniqueKey
        {
            set
            {
                this.map[Option.uniqueKey.ToString()] = value.ToString();
            }
        }
        public Boolean Large
        {
            set
            {
                this.map[Option.large.ToString()] = value.ToString();
            }
        }

        /// <summary>
        /// Building the list in a local and assigning it at the end means defaultParams is only
        /// visible once it is complete.
        /// </summary>
        static BaseFieldObject()
        {

            List<KeyValuePair<String, String>> temp = new List<KeyValuePair<String, String>>();
            var option = Option.stored;
            temp.Add(new KeyValuePair<string, string>(option.ToString(), false.ToString()));
            option = Option.docValues;
            temp.Add(new KeyValuePair<string, string>(option.ToString(), false.ToString()));
            option = Option.indexed;
            temp.Add(new KeyValuePair<string, string>(option.ToString(), false.ToString()));
            defaultParams = temp;
        }

        /// <summary>
        /// Filling the defaults writes them into map, so they stay set on this instance after the
        /// first call. For example, setting only Name = "f" and Stored = true gives {"f-op":
        /// {"name":"f","stored":"True","docValues":"False","indexed":"False"}}, with the operation
        /// name in place of "f-op".
        /// </summary>
        public JProperty GetJson()
        {
            defaultParams.ForEach(i =>
            {
                if (!map.ContainsKey(i.Key))
                {
                    map[i.Key] = i.Value;
                }
            });

            return new JProperty(GetName(), JToken.FromObject(map));
        }
    }

    public class AddFieldObject : BaseFieldObject
    {
        public override string GetName()
        {

            // The operation name is read from the OpTypeInfo attribute on ADD_FIELD, so it changes
            // only if that attribute changes.
            var attr = OpType.ADD_FIELD.GetCustomAttributes<OpTypeInfo>();
            return attr.OperationName;
        }
    }

    public class ReplaceFieldObject : BaseFieldObject
    {
        public override string GetName()
        {
            // Same lookup as AddFieldObject, but on REPLACE_FIELD, so the two classes differ only
            // in the property name they emit.
            var attr = OpType.REPLACE_FIELD.GetCustomAttributes<OpTypeInfo>();
            return attr.OperationName;
        }
    };
}
