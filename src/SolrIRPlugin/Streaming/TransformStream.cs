using System;

namespace SolrIRPlugin.Streaming
{
    using System.Collections.Generic;
    using Pelvevel.InfoRetrieval;
    using org.apache.solr.SolrSharp;
    using Pelvevel.InfoRetrieval.Constants;

    /// <summary>
    /// Builds a Solr select expression that can rename fields with "as" and swap matching values
    /// for a constant or for another field.
    /// </summary>
    public class TransformStream : StreamDecorator
    {
        /// <summary>
        /// Stream name expected by Solr Streaming
        /// </summary>
        static readonly string name = "select";

        public TransformStream() : base(name)
        { }

        public TransformStream(StreamExpression sourceStream) : base(name, sourceStream)
        { }

        /// <summary>
        /// AzureAD (aadobjects) object type to name map..
        /// </summary>
        public static Dictionary<int, string> azureADObjectTypeMap = new Dictionary<int, string>() {
            { (int)Azure.AzureADObjectType.USER, "User"},
            { (int)Azure.AzureADObjectType.GROUP, "Group"},
            { (int)Azure.AzureADObjectType.DOMAIN, "Domain"},
            { (int)Azure.AzureADObjectType.TENANT, "Tenant"},
            { (int)Azure.AzureADObjectType.APPLICATION, "Application"},
            { (int)Azure.AzureADObjectType.SERVICEPRINCIPAL, "ServicePrincipal"},
            { (int)Azure.AzureADObjectType.DIRECTORYROLE, "Directory Role"},
            { (int)Azure.AzureADObjectType.DIRECTORYROLETEMPLATE, "Directory Role Template"},
            { (int)Azure.AzureADObjectType.SUBSCRIBEDSKU, "Subscribed SKU"},
        };

        public override void Init(string collection, SolrQueryLayer queryLayer)
        {
            // Base Init runs first because QueryLayer is read right after it.
            base.Init( collection,  queryLayer);

            //replacing group descriptions as values instead of enum values..
            List<string> groupDescFields = QueryLayer.GetTransformFields(ExtendedParams.IndexEndUser);
            // Each object type code is mapped to its display name in every transform field. For
            // example, a value equal to the USER code becomes User.
            if (groupDescFields?.Count > 0)
            {
                foreach (var entry in azureADObjectTypeMap)
                {
                    this.ReplaceWithValue(groupDescFields, entry.Key.ToString(), entry.Value);
                }

            }
        }

        private Dictionary<string, string> _aliasFieldNames = new Dictionary<string, string>();
        private HashSet<string> _fields = new HashSet<string>();
        private List<Tuple<string, string, string>> replaceWithField = new List<Tuple<string, string, string>>();
        private List<Tuple<string, string, Object>> replaceWithValue = new List<Tuple<string, string, Object>>();

        /// <summary>
        /// Stream using the transform decode fork/exp etc..
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="oValue"></param>
        /// <returns></returns>
        public override IStreamLayer BuildStream(string propertyName, object oValue)
        {
            var propType = DecideStreamPropertyType(propertyName);

            switch (propType)
            {
                case StreamPropertyType.FIELD_LIST:
                    // Every name in the list is added with its export field as the Solr field and
                    // the requested name as the alias.
                    var fieldList = oValue as List<string>;
                    if (fieldList == null)
                    {
                        throw new Exception("Invalid object. The value is expected to be of type List<string> for propertyType FIELD_LIST, propertyName[" + propertyName + "], StreamName:[" + Name + "]");
                    }
                    fieldList.ForEach(value =>
                    {
                        string exportName = this.GetSolrFieldForExport(value);
                        this.AddField(exportName, value);
                    }
                        );
                    return this;

                case StreamPropertyType.REPLACE_VALUE:
                    // The key is the field name. Each tuple is a matching value and its
                    // replacement, so one field can have several replacements.
                    var replaceList = oValue as Dictionary<string, List<Tuple<string, string>>>;
                    if (replaceList == null)
                    {
                        throw new Exception("Invalid object. The value is expected to be of type Dictionary<string, Tuple<string, string>> for propertyType REPLACE_VALUE, propertyName[" + propertyName + "], StreamName:[" + Name + "]");
                    }
                    foreach (var kvp in replaceList)
                    {
                        kvp.Value.ForEach(v =>
                        {
                            this.replaceWithValue.Add(new Tuple<string, string, object>(kvp.Key, v.Item1, v.Item2));
                        });
                    }
                    return this;
            }
            // Property types not handled here fall through to the base stream builder.
            return base.BuildStream(propertyName, oValue);
        }


        /// <summary>
        /// Add field to the transform list
        /// </summary>
        /// <param name="field">Solr field name</param>
        /// <param name="aliasName">Alias returned to the stream exp</param>
        public void AddField(string field, string aliasName = null)
        {
            // _fields is a set, so adding the same Solr field twice emits it once. A later alias
            // for the same field overwrites the earlier one.
            _fields.Add(field);
            if (!string.IsNullOrEmpty(aliasName))
            {
                //Solr does not support same field multiple times.
                _aliasFieldNames[field] = aliasName;
            }
        }

        /// <summary>
        /// Support addition of multiple fields to the transform stream. This incrementally add the fields to the exring FieldsString
        /// </summary>
        /// <param name="fields"></param>
        public void AddFields(List<string> fields)
        {
            fields.ForEach(f =>
            {
                this.AddField(f);
            });
        }

        /// <summary>
        /// Replacement mapping for fields
        /// </summary>
        /// <param name="fieldName">if the replacement applies to multiple fields. Call once per field with a different fieldName</param>
        /// <param name="matchingValue"></param>
        /// <param name="newValue"></param>
        public void ReplaceWithValue(string fieldName, string matchingValue, Object newValue)
        {
            replaceWithValue.Add(new Tuple<string, string, object>(fieldName, matchingValue, newValue));
        }

        /// <summary>
        /// Call this method when a value should be replaced with another value
        /// This method is called, if the replacement value applies to multiple fields
        /// </summary>
        /// <param name="fieldNames"></param>
        /// <param name="matchingValue"></param>
        /// <param name="newValue"></param>
        public void ReplaceWithValue(List<string> fieldNames, string matchingValue, Object newValue)
        {
            fieldNames.ForEach(field =>
            {
                this.ReplaceWithValue(field, matchingValue, newValue);
            });
        }

        /// <summary>
        /// Call this method when a value should be replaced with another field value.
        /// </summary>
        /// <param name="sourceFieldName"></param>
        /// <param name="matchingValue"></param>
        /// <param name="replaceFieldName"></param>
        public void ReplaceWithField(string sourceFieldName, string matchingValue, string replaceFieldName)
        {
            this.replaceWithField.Add(new Tuple<string, string, string>(sourceFieldName, matchingValue, replaceFieldName));
        }

        /// <summary>
        /// Call this method when a value should be replaced with another field value.
        /// This method is called, if the replacement field applies to multiple source fields
        /// </summary>
        /// <param name="sourceFieldNames"></param>
        /// <param name="matchingValue"></param>
        /// <param name="replaceFieldName"></param>
        public void ReplaceWithField(List<string> sourceFieldNames, string matchingValue, string replaceFieldName)
        {
            sourceFieldNames.ForEach(field =>
            {
                this.ReplaceWithField(field, matchingValue, replaceFieldName);
            });
        }

        /// <summary>
        /// Output order is plain fields first, then replace-with-field, then replace-with-value,
        /// and the base check runs last.
        /// </summary>
        protected override void PrepareParameters()
        {
            foreach (string str in _fields)
            {
                string name = str;
                if (_aliasFieldNames.ContainsKey(str))
                {
                    // Example: field name_s with alias Name becomes "name_s as Name".
                    name = string.Format("{0} as {1}", name, _aliasFieldNames[str]);
                }

                //eg. replace(type, null, withValue="Assistant")  -- cannot have a param without double-quotes.
                if (name.Contains('('))
                {
                    name = string.Format("\"{0}\"", name);
                }

                AddParameter(name);
            }

            foreach (Tuple<string, string, string> replaceWithFieldTuple in replaceWithField)
            {
                string fieldName = replaceWithFieldTuple.Item1;
                // Replacements refer to the alias when one exists, because the select output
                // carries the aliased name.
                if (_aliasFieldNames.ContainsKey(replaceWithFieldTuple.Item1))
                {
                    fieldName = _aliasFieldNames[replaceWithFieldTuple.Item1];
                }
                AddParameter(string.Format("replace({0},{1},withField={2})", fieldName, replaceWithFieldTuple.Item2, replaceWithFieldTuple.Item3));
            }

            foreach (Tuple<string, string, Object> replaceWithValueTuple in replaceWithValue)
            {
                string fieldName = replaceWithValueTuple.Item1;
                if (_aliasFieldNames.ContainsKey(replaceWithValueTuple.Item1))
                {
                    fieldName = _aliasFieldNames[replaceWithValueTuple.Item1];
                }
                // The new value is written as its ToString text with no added quotes, so string
                // values must already carry any quoting they need.
                AddParameter(string.Format("replace({0},{1},withValue={2})", fieldName, replaceWithValueTuple.Item2, replaceWithValueTuple.Item3));
            }

            base.PrepareParameters();

        }
    }
}
