using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using CVInfoRetrievalService.DataContract;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin;
using SolrIRPlugin.SolrSharpBase.Configuration;

namespace org.apache.solr.SolrSharp.Configuration.Schema
{
    /// <summary>
    /// The schema of one core, read from the Schema API reply ({"schema":{uniqueKey, version,
    /// fieldTypes, fields, dynamicFields, copyFields, ...}}).
    /// </summary>
    public class SolrSchema
    {
        private readonly bool isV2Schema;
        private readonly JObject schema;
        private readonly Dictionary<string, JObject> fieldTypes = new Dictionary<string, JObject>();
        private readonly Dictionary<string, SolrField> fields = new Dictionary<string, SolrField>();
        private readonly List<SolrField> dynamicFields = new List<SolrField>();
        private readonly List<SolrCopyField> copyFields = new List<SolrCopyField>();

        /// <summary>
        /// Reads the Schema API reply; a reply without schema, version, unique key, field types or
        /// fields, or with a field of an unknown type, throws SolrSchemaIncorrectException.
        /// </summary>
        internal SolrSchema(string schemaReply, bool isV2Schema, string host)
        {
            this.isV2Schema = isV2Schema;
            try
            {
                schema = (JObject)JObject.Parse(schemaReply)[SchemaFile.SCHEMA];
                UniqueKey = (string)schema[SchemaFile.UNIQUEKEY];
                DefaultSearchField = (string)schema[SchemaFile.DEFAULTSEARCHFIELD];
                string version = (string)schema[SchemaFile.VERSION];
                SchemaVersion = Version.Parse(version.Contains(".") ? version : version + ".0");

                foreach (JObject fieldType in schema[SchemaFile.FIELDTYPES])
                {
                    fieldTypes[(string)fieldType[SchemaFile.NAME]] = fieldType;
                }
                foreach (JObject field in schema[SchemaFile.FIELDS])
                {
                    SolrField solrField = CreateField(field);
                    fields[solrField.Name] = solrField;
                }
                if (schema[SchemaFile.DYNAMICFIELDS] != null)
                {
                    foreach (JObject field in schema[SchemaFile.DYNAMICFIELDS])
                    {
                        dynamicFields.Add(CreateField(field));
                    }
                }
                if (schema[SchemaFile.COPYFIELDS] != null)
                {
                    foreach (JObject copyField in schema[SchemaFile.COPYFIELDS])
                    {
                        SolrField destination = GetSolrField((string)copyField[SchemaFile.DEST]);
                        if (destination != null)
                        {
                            destination.IsCopied = true;
                        }
                        copyFields.Add(new SolrCopyField(GetSolrField((string)copyField[SchemaFile.SOURCE]), destination));
                    }
                }
            }
            catch (Exception e)
            {
                throw new SolrSchemaIncorrectException(string.Format("Schema reply does not fit: {0}", e.Message), e, host);
            }
            if (string.IsNullOrEmpty(UniqueKey) || fields.Count == 0)
            {
                throw new SolrSchemaIncorrectException("Schema reply has no unique key or no fields", host);
            }
            CustomFields = new List<string>();
        }

        #region Properties

        /// <summary>
        /// The unique key field.
        /// </summary>
        public string UniqueKey { get; private set; }

        /// <summary>
        /// The default search field; null when the schema names none.
        /// </summary>
        public string DefaultSearchField { get; private set; }

        /// <summary>
        /// The schema version (e.g. 1.6).
        /// </summary>
        public Version SchemaVersion { get; private set; }

        /// <summary>
        /// The copy-field rules in schema order.
        /// </summary>
        public IEnumerable<SolrCopyField> SolrCopyFields
        {
            get { return copyFields; }
        }

        /// <summary>
        /// Custom field names the query layer keeps with the schema.
        /// </summary>
        public List<string> CustomFields { get; set; }

        /// <summary>
        /// The schema as the service's SchemaInfo: unique key, default search field, and the
        /// fields, dynamic fields and copy-field rules as edit requests of operation type NONE.
        /// </summary>
        public SchemaInfo CustomSchemaInfo
        {
            get
            {
                return new SchemaInfo
                {
                    uniqueKey = UniqueKey,
                    defaultSearchField = DefaultSearchField,
                    fieldObjects = schema[SchemaFile.FIELDS].Select(f => ToFieldRequest((JObject)f)).ToList(),
                    dynamicFieldObjects = (schema[SchemaFile.DYNAMICFIELDS] ?? new JArray()).Select(f => ToFieldRequest((JObject)f)).ToList(),
                    copyFieldObjects = (schema[SchemaFile.COPYFIELDS] ?? new JArray())
                        .GroupBy(c => (string)c[SchemaFile.SOURCE])
                        .Select(g => new CopyFieldRequestWrapper
                        {
                            operationType = ApiOperationType.NONE,
                            sourceFieldName = g.Key,
                            destinationFieldNames = g.Select(c => (string)c[SchemaFile.DEST]).ToList()
                        })
                        .ToList()
                };
            }
        }

        #endregion

        #region Field lookup

        /// <summary>
        /// The schema field of that name, or null.
        /// </summary>
        public SolrField GetSolrField(string name)
        {
            SolrField field;
            return name != null && fields.TryGetValue(name, out field) ? field : null;
        }

        /// <summary>
        /// The dynamic field whose pattern ("*_s", "s_*", "*") matches name, the longest pattern
        /// first, or null.
        /// </summary>
        public SolrField GetMatchingSolrDynamicField(string name, bool ignoreCase)
        {
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return dynamicFields
                .Where(d => d.Name.StartsWith("*") ? name.EndsWith(d.Name.Substring(1), comparison)
                                                    : d.Name.EndsWith("*") && name.StartsWith(d.Name.Substring(0, d.Name.Length - 1), comparison))
                .OrderByDescending(d => d.Name.Length)
                .FirstOrDefault();
        }

        /// <summary>
        /// On a v2 schema, the field to search for name: name itself when it is a text field,
        /// otherwise the text field it is copied to (e.g. OwnerName -> OwnerName_idx). Otherwise,
        /// and on other schemas, name unchanged.
        /// </summary>
        public string GetSearchAbleFieldName(string name)
        {
            SolrField field = GetSolrField(name);
            if (!isV2Schema || field == null || field.IsTokenized)
            {
                return name;
            }
            SolrCopyField copy = copyFields.FirstOrDefault(c => c.SourceField == field && c.DestinationField != null && c.DestinationField.IsTokenized);
            return copy == null ? name : copy.DestinationField.Name;
        }

        /// <summary>
        /// The name of the sort variant of a field: name + "_sort" (e.g. Folder_sort).
        /// </summary>
        public string GetSortAbleFieldNameFormat(string name)
        {
            return name + "_sort";
        }

        #endregion

        #region Schema API requests

        /// <summary>
        /// The Schema API operation for one field request: add-, replace- or delete-(dynamic-)field
        /// by its operation type. With a language, a text type is replaced by its language variant
        /// when the schema has one (text_general -> text_general_de).
        /// </summary>
        public List<JProperty> BuildFieldRequest(FieldRequestWrapper field, bool isDynamicField, string lang)
        {
            List<JProperty> operations = new List<JProperty>();
            if (field.operationType == ApiOperationType.DELETE)
            {
                operations.Add(isDynamicField ? new DeleteDynamicFieldObject { Name = field.fieldName }.GetJson()
                                              : new DeleteFieldObject { Name = field.fieldName }.GetJson());
                return operations;
            }

            BaseFieldObject fieldObject;
            if (field.operationType == ApiOperationType.ADD)
            {
                fieldObject = isDynamicField ? new AddDynamicFieldObject() : new AddFieldObject();
            }
            else if (field.operationType == ApiOperationType.UPDATE)
            {
                fieldObject = isDynamicField ? new ReplaceDynamicFieldObject() : new ReplaceFieldObject();
            }
            else
            {
                return operations;
            }

            string type = field.fieldType;
            if (!string.IsNullOrEmpty(lang) && type != null && fieldTypes.ContainsKey(type + "_" + lang))
            {
                type = type + "_" + lang;
            }
            fieldObject.Name = field.fieldName;
            if (type != null)
            {
                fieldObject.Type = type;
            }
            if (field.defaultValue != null)
            {
                fieldObject.DefaultValue = field.defaultValue;
            }
            if (field.indexed.HasValue)
            {
                fieldObject.Indexed = field.indexed.Value;
            }
            if (field.stored.HasValue)
            {
                fieldObject.Stored = field.stored.Value;
            }
            if (field.docValues.HasValue)
            {
                fieldObject.DocValues = field.docValues.Value;
            }
            if (field.multiValued.HasValue)
            {
                fieldObject.MultiValued = field.multiValued.Value;
            }
            if (field.required.HasValue)
            {
                fieldObject.Required = field.required.Value;
            }
            if (field.useDocValuesAsStored.HasValue)
            {
                fieldObject.UseDocValuesAsStored = field.useDocValuesAsStored.Value;
            }
            if (field.uniqueKey.HasValue)
            {
                fieldObject.UniqueKey = field.uniqueKey.Value;
            }
            if (field.large.HasValue)
            {
                fieldObject.Large = field.large.Value;
            }
            operations.Add(fieldObject.GetJson());
            return operations;
        }

        /// <summary>
        /// The Schema API operation for one copy-field request: add- or delete-copy-field.
        /// </summary>
        public List<JProperty> BuildCopyFieldRule(CopyFieldRequestWrapper copyField)
        {
            List<JProperty> operations = new List<JProperty>();
            CopyFieldType rule;
            if (copyField.operationType == ApiOperationType.DELETE)
            {
                rule = new RemoveCopyFieldType();
            }
            else if (copyField.operationType == ApiOperationType.ADD)
            {
                rule = new AddCopyFieldType();
            }
            else
            {
                return operations;
            }
            rule.Source = copyField.sourceFieldName;
            rule.Destinations = copyField.destinationFieldNames;
            operations.Add(rule.GetJson());
            return operations;
        }

        #endregion

        /// <summary>
        /// A field of the reply as an edit request of operation type NONE.
        /// </summary>
        private FieldRequestWrapper ToFieldRequest(JObject field)
        {
            string name = (string)field[SchemaFile.NAME];
            return new FieldRequestWrapper
            {
                operationType = ApiOperationType.NONE,
                fieldName = name,
                fieldType = (string)field[SchemaFile.TYPE],
                defaultValue = (string)field[SchemaFile.DEFAULT],
                indexed = (bool?)field[SchemaFile.INDEXED],
                stored = (bool?)field[SchemaFile.STORED],
                docValues = (bool?)field[SchemaFile.DOCVALUES],
                multiValued = (bool?)field[SchemaFile.MULTIVALUED],
                required = (bool?)field["required"],
                useDocValuesAsStored = (bool?)field["useDocValuesAsStored"],
                uniqueKey = name == UniqueKey ? true : (bool?)null,
                large = (bool?)field["large"]
            };
        }

        /// <summary>
        /// A field whose own properties win over those of its field type.
        /// </summary>
        private SolrField CreateField(JObject field)
        {
            JObject fieldType = fieldTypes[(string)field[SchemaFile.TYPE]];
            string typeClass = (string)fieldType["class"];
            return new SolrField((string)field[SchemaFile.NAME], GetClrType(typeClass),
                IsSet(field, fieldType, SchemaFile.DOCVALUES), typeClass.EndsWith("TextField"));
        }

        private static bool IsSet(JObject field, JObject fieldType, string property)
        {
            JToken value = field[property] ?? fieldType[property];
            return value != null && bool.Parse((string)value);
        }

        /// <summary>
        /// CLR type of a field type class, e.g. solr.IntPointField -> int, solr.TextField -> string.
        /// </summary>
        private static Type GetClrType(string typeClass)
        {
            string name = typeClass.Substring(typeClass.LastIndexOf('.') + 1);
            if (name.Contains("Bool"))
            {
                return typeof(bool);
            }
            if (name.Contains("Date"))
            {
                return typeof(DateTime);
            }
            if (name.Contains("Double"))
            {
                return typeof(double);
            }
            if (name.Contains("Float"))
            {
                return typeof(float);
            }
            if (name.Contains("Long"))
            {
                return typeof(long);
            }
            if (name.Contains("Int"))
            {
                return typeof(int);
            }
            return typeof(string);
        }
    }
}
