/*
 * Collects Solr import settings as an ordered list of name/value entries and, when the base
 * builder asks for the query URL, turns that list into an XML request body. Callers first feed the
 * builder through its Add methods: enum-keyed parameters mapped to fixed key strings, free-form
 * keys, literal field values, skip-merge and exclude field sets, and merge overrides. SetQueryUrl
 * then appends the query type, the pending field settings, the URL-encoded query string and each
 * filter to the same list. It hands the XML encoding of that list to SetBody with an
 * application/xml content type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using org.apache.solr.SolrSharp.Configuration;
using org.apache.solr.SolrSharp.Query;
using org.apache.solr.SolrSharp.Query.Parameters;
using Pelvevel.InfoRetrieval.Constants;
using Pelvevel.Utils;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DM2ContentIndexingMsg;
using XmlManagedMsg;

namespace SolrIRPlugin.SolrQuery
{
    public class DM2SolrImportQueryBuilder : DM2SolrQueryBuilder
    {
        // import key strings
        const string CVLITERAL = "cvliteral";
        const string ALLFIELDS = "allFields";
        const string COMMIT = "commit";
        const string EXCLUDE = "remotesolr.exclude";
        const string EXCLUDEFIELDS = "excludeFields";
        const string EXTRACT_ZIPPED_FIELDS = "extractZippedFieldsDocs";
        const string TOKEN = "token";
        const string NO_SORT = "noSort";
        const string OPTYPE = "operation_type";
        const string PROCESSOR = "solr.processor";
        
        const string MARK = "mark";
        const string SKIP_MERGE_FIELDS = "solr.transformfieldoption.skipmergefields";
        const string SORTFIELD = "sortField";
        const string REMOTE_SOLR = "remoteSolrs";
        const string USE_BINDOC = "useBinDoc";
        const string WITH_CONTENT = "withcontent";
        const string SKIP_ALL_MERGE_FIELDS = "solr.transformfieldoption.skipallmergefields";
        const string DATA_SOURCE_TYPE = "solr.transformfieldoption.datasourcetype";
        const string LITERAL_OVERWRITE = "cvliteral.option.overwrite";
        const string MERGE_OVERRIDE = "solr.transformfieldoption.mergesourceoverride";
        const string UPDATE_PROCESSOR_LIST = "updateprocessorlist";
        const string FIELD_MAPPING_FILE = "solr.fieldmappingfile";

        // Map: map the enum set to the specific import key string
        private static Dictionary<ImportIndexParams, string> importParamMap = new Dictionary<ImportIndexParams, string>()
        {
            { ImportIndexParams.allfields, ALLFIELDS },
            { ImportIndexParams.commit, COMMIT },
            { ImportIndexParams.exclude, EXCLUDE },
            { ImportIndexParams.excludefields, EXCLUDEFIELDS },
            { ImportIndexParams.extractzippedfields, EXTRACT_ZIPPED_FIELDS },
            { ImportIndexParams.token, TOKEN },
            { ImportIndexParams.nosort, NO_SORT },
            { ImportIndexParams.optype, OPTYPE },
            { ImportIndexParams.processor, PROCESSOR },
            { ImportIndexParams.mark, MARK },
            { ImportIndexParams.skipmergefields, SKIP_MERGE_FIELDS },
            { ImportIndexParams.sortfield, SORTFIELD },
            { ImportIndexParams.remotesolrs, REMOTE_SOLR },
            { ImportIndexParams.usebindoc, USE_BINDOC },
            { ImportIndexParams.withcontent, WITH_CONTENT },
            { ImportIndexParams.skipallmergefields, SKIP_ALL_MERGE_FIELDS },
            { ImportIndexParams.datasourcetype, DATA_SOURCE_TYPE },
            { ImportIndexParams.literaloverwrite, LITERAL_OVERWRITE },
            { ImportIndexParams.mergeoverride, MERGE_OVERRIDE },
            { ImportIndexParams.updateprocessorlist, UPDATE_PROCESSOR_LIST },
            { ImportIndexParams.fieldmappingfile, FIELD_MAPPING_FILE },
        };

        /// <summary>
        /// Field values later sent as cvliteral.&lt;field&gt; entries; adding the same field again
        /// replaces its value, so only the last one is sent.
        /// </summary>
        private Dictionary<string, string> updateProperties = new Dictionary<string, string>();
        /// <summary>
        /// Sets, so a field added twice still appears once in the comma-joined value sent for it.
        /// </summary>
        private HashSet<string> skipMergeFields = new HashSet<string>();
        private HashSet<string> excludeFields = new HashSet<string>();
        /// <summary>
        /// Destination field mapped to its source-field text; a repeated destination keeps only the
        /// last text.
        /// </summary>
        private Dictionary<string, string> customMergeFields = new Dictionary<string, string>();

        /// <summary>
        /// Holds every entry in the order added and is not cleared here, so entries from the Add
        /// methods come before the ones SetQueryUrl appends.
        /// </summary>
        private NameValueMaps importRequest = new NameValueMaps()
        {
            nameValues = new List<NameValueMap>()
        };
        public DM2SolrImportQueryBuilder(SolrSearcher solrSearcher, string searchterms, List<Query> queryFilters, int HandlerType)
            : base(solrSearcher, searchterms, queryFilters, HandlerType) { }

        public void AddUpdateProperty(string field, string value)
        {
            this.updateProperties[field] = value;
        }

        public void AddSkipMergeField(string field)
        {
            this.skipMergeFields.Add(field);
        }

        public void AddExlcudeField(string field)
        {
            this.excludeFields.Add(field);
        }

        public void AddCustomMergeField(string destField, string formattedSourceFields)
        {
            this.customMergeFields[destField] = formattedSourceFields;
        }

        /// <summary>
        /// Looks up the key string for the enum value; when there is none, the value is ignored
        /// without any error.
        /// </summary>
        public void AddImportParameter(ImportIndexParams importParam, string value)
        {
            string field = this.GetImportParamField(importParam);

            if (!string.IsNullOrWhiteSpace(field))
            {
                this.AddToImportRequest(field, value);
            }
        }

        /// <summary>
        /// Uses the key exactly as given, with no mapping or check, for keys outside
        /// ImportIndexParams.
        /// </summary>
        public void AddDynamicImportParameter(string key, string value)
        {
            this.AddToImportRequest(key, value);
        }

        protected void AddToImportRequest(string name, string value)
        {
            this.importRequest.nameValues.Add(new NameValueMap()
            {
                name = name,
                value = value
            });
        }

        protected string GetImportParamField(ImportIndexParams importParam)
        {
            string keyString = null;

            if (DM2SolrImportQueryBuilder.importParamMap.ContainsKey(importParam))
            {
                keyString = DM2SolrImportQueryBuilder.importParamMap[importParam];
            }

            return keyString;
        }
        
        /// <summary>
        /// Builds the request body from everything gathered so far; the four field sections are
        /// each written only when their collection has entries.
        /// </summary>
        protected override void SetQueryUrl()
        {
            // add query items to existing import query items
            
            AddToImportRequest("remotesolr.defType", "edismax");

            if (this.updateProperties.Count > 0)
            {
                // The cvliteral=true switch is written before the per-field entries and only when
                // at least one update property exists. Example: {owner: x} yields cvliteral=true,
                // then cvliteral.owner=x.
                this.AddToImportRequest(CVLITERAL, "true");

                foreach (var kvp in this.updateProperties)
                {
                    this.AddToImportRequest("cvliteral." + kvp.Key, kvp.Value); 
                }
            }

            if (this.skipMergeFields.Count > 0)
            {
                this.AddToImportRequest(SKIP_MERGE_FIELDS, string.Join(",", this.skipMergeFields));
            }

            if (this.excludeFields.Count > 0)
            {
                this.AddToImportRequest(EXCLUDEFIELDS, string.Join(",", this.excludeFields));
            }

            if (this.customMergeFields?.Count > 0)
            {
                List<string> formattedMergeMap = new List<string>();
                foreach (var kvp in this.customMergeFields)
                {
                    formattedMergeMap.Add(kvp.Key + ":" + kvp.Value);
                }

                // Each pair is written as dest:sources and pairs are joined with ';', so {title:
                // "a,b", body: "c"} yields title:a,b;body:c.
                this.AddToImportRequest(MERGE_OVERRIDE, string.Join(";", formattedMergeMap));
            }

            string solrQuery = this.GetQueryString();
            // The query text is URL-encoded before it is placed in the XML value.
            this.AddToImportRequest(SOLR_PARAM_QUERY, HttpUtility.UrlEncode(solrQuery));

            if (this.QueryFilters?.Count() > 0)
            {

                foreach (Query queryFilter in this.QueryFilters)
                {
                    // Each filter becomes its own entry: its function-query prefix followed by its
                    // own text.
                    AddToImportRequest(SOLR_PARAM_QUERY_FILTER, queryFilter.FunctionQuery + queryFilter.ToString());
                }
            }

            // serialize importRequest NameValues object into XML document
            // set body
            this.SetBody(XMLEncoder.encode(this.importRequest), "application/xml");
        }
    }
}
