/*
 * Holds compile-time string constants naming elements and attributes of a schema.xml file. Because
 * they are const, each value is copied into calling assemblies at build time, so changing one
 * requires those callers to be rebuilt.
 */
namespace SolrIRPlugin
{
    /// <summary>
    /// Element and attribute names used in the schema.xml file.
    /// </summary>
    public class SchemaFile
    {
        public const string SCHEMA = "schema";
        public const string FIELDS = "fields";
        public const string DYNAMICFIELDS = "dynamicFields";
        public const string NAME = "name";
        public const string FIELDTYPES = "fieldTypes";
        public const string COPYFIELDS = "copyFields";
        public const string UNIQUEKEY = "uniqueKey";
        public const string VERSION = "version";
        public const string DEFAULTSEARCHFIELD = "defaultSearchField";
        public const string SOLRQUERYPARSER = "solrQueryParser";
        public const string DEFAULTOPERATOR = "defaultOperator";
        public const string SOURCE = "source";
        public const string DEST = "dest";
        public const string TYPE = "type";
        
        /// <summary>
        /// The names from here on are per-field property names, such as indexed, stored and
        /// multiValued.
        /// </summary>
        public const string OMITNORMS = "omitNorms";
        public const string INDEXED = "indexed";
        public const string STORED = "stored";
        public const string MULTIVALUED = "multiValued";
        public const string DEFAULT = "default";
        public const string DOCVALUES = "docValues";
        public const string DYNAMICBASE = "dynamicBase";
    }
}
