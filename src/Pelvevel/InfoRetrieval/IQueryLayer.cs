using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.IO;
using DM2ContentIndexingMsg;
using databrowseMsg;
using Pelvevel.InfoRetrieval.Search.Utils;

using DM2WebLib;
using CVInfoRetrievalService.DataContract;
using Pelvevel.InfoRetrieval.Constants;




namespace Pelvevel.InfoRetrieval
{
    /// <summary>
    /// Contract for building, running and administering search requests. Builder calls such as
    /// BuildQueryFilter, AddFacet and AddGraphQueryParameter return nothing or only a flag, so they
    /// collect state inside the instance for a later Execute, GetSearchUrl or Export.
    /// </summary>
    [ServiceContract] 
	public interface IQueryLayer
	{
        // to be called at the start of any query flow.
        // Initializes the entire query layer based on the hosts info provided
        bool Initialize(List<HostInfo> hosts);

        // using default operator for combination of string
        string BuildQuery(string fieldName, List<String> fieldValues, QueryOperator op, bool exactMatch = false, bool allowTermQuery = false);
        // using default operator for combination of string
        string BuildQuery(string fieldName, String fieldValue, QueryOperator op = QueryOperator.AND, bool exactMatch = false, bool allowTermQuery = false);
        // building query string
        string BuildQuery(List<String> querySubStrings, QueryOperator op);
        // building query string
        string BuildQuery(String querySubString, QueryOperator op);
        /// <summary>
        /// The prefix keys and values are passed as two separate lists, so callers should keep them
        /// the same length and in matching order.
        /// </summary>
        string BuildQueryPrefix(string typeValue, List<string> prefixKeys, List<string> prefixValues);
        // creates a range query
        // example: fieldName:[startValue TO endValue]
        // a flag is used to prevent the bracket at each side is to be replace by a "}"
        string BuildRangeQuery(string fieldName, string startValue, string endValue, bool exclusiveStart = false, bool exclusiveEnd = false);
        /// <summary>
        /// This overload takes only the filter string. The two-argument overload below also takes a
        /// function query.
        /// </summary>
        void BuildQueryFilter(string qFilter);

        // build is to store from the filter string and query string and getting the query params from it
        // Function string parameters are parsed from this function and are set internally for adding it later when final query is sent
        void BuildQueryFilter(string qFilter, string functionQuery);

        // builds a string for collapse field on the query.
        // will need to add this to the query
        string BuildCollapseQueryFilter(string collapseFieldName, string collapseSortSpec, NullPolicy nullPolicy = NullPolicy.DEFAULT);
        /// <summary>
        /// There are several single-value and list overloads for update strings. The names suggest
        /// that the Build*Update results are pieces and the BuildFinal* overloads take the
        /// collected pieces.
        /// </summary>
        string BuildUpdateQuery(string field, string value);
        string BuildUpdateQuery(List<string> values);
        string BuildFinalUpdateQuery(List<string> values);
        string BuildFinalDeleteQuery(IEnumerable<string> selectionCriteria);
        /// <summary>
        /// This overload expresses the operation as a bool append flag. The next overload takes an
        /// OperationType (ADD, SET, REMOVE or SETADD) instead.
        /// </summary>
        string BuildAtomicUpdateQuery(string field, string value, string matchQuery, bool append);
        string BuildAtomicUpdateQuery(string field, string value, string matchQuery, OperationType opType);
        string BuildFinalAtomicUpdateQuery(List<string> values);
        string BuildFinalUpdateQuery(string value);
        string BuildAtomicUpdateQuery(List<string> values, string query, bool softCommit, bool increaseTick);
        /// <summary>
        /// The last two string parameters name the field read from the main query and the field
        /// used as the subquery's q. The shorter overload below leaves out both of them and the
        /// update condition.
        /// </summary>
        string BuildRecursiveUpdateQuery(List<string> values, string query, string subQuery, 
                                        string updateCondition, string mainQueryFetchFieldName, 
                                        string subQueryQFieldName, bool softCommit, bool incrementTicks);
        string BuildRecursiveUpdateQuery(List<string> values, string query, string subQuery, 
                                         bool softCommit, bool incrementTicks);

		/// <summary>
		/// The facet parameter is typed as object, so nothing here fixes what it must contain. The
		/// offset/count overloads take paging values, and the last overload also takes an identity.
		/// </summary>
		void AddFacet(string fieldName, object  parameter);
		void AddFacet(FacetInfo facetInfo);
		void AddFacet(string fieldName, object parameter, int offset, int count);
		void AddFacet(string fieldName, object parameter,int offset, int count, int identity);
		void AddStats(StatsInfo statInfo);
		void RemoveStats(StatsInfo statInfo);
        // executes the query layer
        // based on the return type the correct flow is taken
        object Execute(SearchType type, string queryString, uint pagesize, ulong offset);
        /// <summary>
        /// This overload returns a typed CVSearchResp, with no SearchType argument.
        /// </summary>
        CVSearchResp Execute(string queryString, uint pagesize, ulong offset);
        // same as execute but returns a correct url for search without within the data browse itself.
        // the function also internally clears all previous query builder objects
        // incase optimizations are turned on, these builder objects will not be cleared but stored
        // use the keyword to retrieve them back.
        string GetSearchUrl(string queryString, uint pagesize, ulong offset, bool cacheQueryBuilder = false, string cacheKey = "");

        // Updates are the documents provided to it in "string form"
        // given string Queries are sent as is to the Search engine


        // insert transaction
        CVSearchResp InsertDocuments(string insertString, IEnumerable<KeyValuePair<string,string>> extraParams);
        /// <summary>
        /// Same parameters as InsertDocuments, but exposed as a separate transaction entry point.
        /// </summary>
        CVSearchResp SubmitTransaction(string insertString, IEnumerable<KeyValuePair<string,string>> extraParams);

        CVSearchResp UpdateDocuments(string updateString, IEnumerable<KeyValuePair<string, string>> extraParams);

        // delete transactions
        CVSearchResp DeleteDocuments(string query, IEnumerable<KeyValuePair<string,string>> extraParams);
        /// <summary>
        /// The name suggests it runs the delete query against every core rather than a single one.
        /// </summary>
        CVSearchResp DeleteDocumentsFromAllCores(string query, IEnumerable<KeyValuePair<string, string>> extraParams);
        CVSearchResp DeleteVersions(string query, IEnumerable<KeyValuePair<string, string>> extraParams);


        // Internal functions to support transaction handler from data management
        CVSearchResp InsertDocuments(string selectionQuery, IEnumerable<KeyValuePair<string, string>> extraParams, int handlerType);
        // refer to the function IContentIndexingImplementation.Update(int updateHandlerType,Int32 commitId,string insertString, String softCommit, String addVersion, bool internalREST)
        CVSearchResp InsertDocuments(string insertString, bool commit, bool addVersion, int handlerType);
        /// <summary>
        /// Commit takes no arguments, so it acts on whatever this instance was initialised with.
        /// </summary>
        CVSearchResp Commit();
        // refer to the function IContentIndexingImplementation.DeleteEx(int webUpdateHandlerType, Int32 commitId, IOCINDEXLib.ModifyEntry deleteSPWebContentSQLEntry, IOCINDEXLib.ModifyEntry deleteDocIDSQLEntry, String softCommit, bool internalREST)

        int DeleteDocuments(string query, int handlerType);
        /// <summary>
        /// Two separate flags control whether the index and the data directory are removed along
        /// with the core.
        /// </summary>
        bool DeleteCore(string coreName, bool deleteIndex, bool deleteDataDirectory); 


        // Some function we need if the functionality is to be expanded.
        // not to be used externally for now
        void RemoveFacet(string field);

        // getting default values
        string GetDefaultSolrFieldName(string fieldName);
        // graph building functions

        bool AddGraphQueryParameter(string fromField, string toField, string matchQuery, bool returnRoot);

        /// <summary>
        /// Each graph overload adds one more optional setting to the previous one: first maxDepth,
        /// then a traversal filter and the choice of using a parameter reference.
        /// </summary>
        bool AddGraphQueryParameter(string fromField, string toField, string matchQuery, bool returnRoot, int maxDepth);

        bool AddGraphQueryParameter(string fromField, string toField, string matchQuery, bool returnRoot, int maxDepth,
                                    string traversalFilter, bool useParameterReference);

        /// <summary>
        /// This overload combines several values for one field with op. The overload below takes a
        /// ready-made query string.
        /// </summary>
        string BuildPostQueryFilter(string field, List<string> values, QueryOperator op);
        string BuildPostQueryFilter(string queryString);

        string BuildQueryForFacetField(string fieldName, List<StringParameter> paramVals, 
                                       QueryOperator op);

        string ProcessStringParameterPhrase(string fieldValue);

        /// <summary>
        /// The method name is lower camel case, unlike the rest of the interface. Implementations
        /// must keep that exact spelling.
        /// </summary>
        void setFacetDefaultMethods(Dictionary<string,string> defaultFacetMethods);


        //streaming
        StreamReturnType StreamingReturnType
        {
            get;
            set;
        }

        bool EnableSynonymSearch
        {
            get;
            set;
        }

        bool EnableSimilaritySearch
        {
            get;
            set;
        }

        bool EnableLemmatization
        {
            get;
            set;
        }

        bool EnableHighlighting
        {
            get;
            set;
        }

        bool EnableSpellCheck
        {
            get;
            set;
        }

        bool EnableFacetQuery
        {
            get;
            set;
        }

        bool EnableDefaultFacets
        {
            get;
            set;
        }

        bool IsNonWindowsSystem
        {
            get;
            set;
        }

        bool CacheSolrFilters
        {
            get;
            set;
        }

        /// <summary>
        /// Parameterized LogLevel
        /// </summary>
        int QueryLogLevel
        {
            get;
            set;
        }

        /// <summary>
        /// Facet fields listed here are meant to have the filter query switched off.
        /// </summary>
        List<string> DisableFilterQueryForFacetList
        {
            get;
            set;
        }

        // Core parameters, prefetch etc.
        int SamplingRate
        {
            get;
            set;
        }

    
        int SortStyle
        {
            get;
            set;
        }

        int QueryTimeoutInMS
        {
            get;
            set;
        }

        List<string> Languages
        {
            get;
            set;
        }
        Dictionary<string, int> SortFields
        {
            get;
            set;
        }

        /// <summary>
        /// Get-only, like PrimaryKeys below, so callers can change the contents but cannot swap in
        /// a new collection.
        /// </summary>
        Dictionary<string, List<string>> ExtendedSearchParameters
        {
            get;
        }

        List<string> Fields
        {
            get;
            set;
        }

	    /// <summary>
	    /// Free-form name/value pairs used for grouping.
	    /// </summary>
	    Dictionary<string, string> GroupingParameter 
	    { 
		    get; 
		    set; 
	    }

        List<string> PrimaryKeys
        {
            get;
        }

        List<string> CustomFieldName
        {
            get;
            set;
        }

        // Gets all the Indexing related Name/Value pairs
        // Asked this to get in particular for Stream Metadata Name/Value pairs. Please go ahead and make this more generic should you need to call for other fields
        Dictionary<string, string> GetIndexingNameValues(GResultItem item);
        // gets the stream back from the Execute command
        // gets items from 0 to infinity, for the query given.
        System.IO.Stream Export(string queryString, uint pageSize, ulong offset, ExportResultsInput expInput);

        /// <summary>
        /// Flag used to indicate Metadata indexer to index only dynamic properties and not indexer properties
        /// </summary>
        bool ReturnOnlyDynamicProps {
            get;
            set;
        }
        // schema and configuration API
        // this will return the schema for direct use by the administration gui
        SchemaInfo GetSchema();

        ConfigInfo GetSolrConfig();

        SchemaOperationResponse EditSchema(SchemaRequestWrapper schemarequest);
        SchemaOperationResponse EditConfig(ConfigRequestWrapper configrequest);

        /// <summary>
        /// This overload creates a base stream expression, such as search, facet, graph or stats.
        /// </summary>
        IStreamLayer CreateStream(StreamExpressionTypes type);

        /// <summary>
        /// This overload creates a decorator, such as rollup, join or sort, which then wraps other
        /// streams through AddStream.
        /// </summary>
        IStreamLayer CreateStream(StreamDecoratorTypes type);

        Stream ExportStream(IStreamLayer stream, ExportResultsInput expInput);

        IStreamLayer GetStream(string queryString);

        /// <summary>
        /// A diameter of 0 is the default here and in BuildLocationQuery. Latitude and longitude
        /// are passed as strings, not numbers.
        /// </summary>
        void SetLocationParameters(string field, string lat, string lon, int diameter = 0, bool geoFilter = true);
      
       // internal SPECIALIZERID_GEOLOCATION Field, Query
        string BuildLocationQuery(string field, string lat, string lon, int diameter = 0, bool geofilter = true);
        // External SPECIALIZERID_LOCATION query (Search and AV Widget)
        string BuildLocationRangeQuery(string field, string minLat, string maxLat, string minLon, string maxLon);

        // imports index data and returns the correct number of objects skipped.
        CVImportIndexResp ImportIndex(string queryString, IEnumerable<KeyValuePair<string, string>> updateProperties, IEnumerable<KeyValuePair<ImportIndexParams,object>> extraParams);


        // API to use this interface for other interfaces

        IQueryLayer SourceQueryLayer
        {
            // The interface refers to its own type here, so one query layer can be linked to
            // another.
            get;
            set;
        }

        string BuildFinalQueryWithFilters(string queryString);

        string BuildGraphQueryParameter(string fromfield, string toField, string matchQuery, bool returnRoot, string traversalFilter);

        bool GetSchemaUsingLuke
        {
            get;
            set;
        }

        /// <summary>
        /// The property name is spelled "Allowd". Implementations must keep this exact name.
        /// </summary>
        bool IsPartialResultsAllowd
        {
            get;
            set;
        }

        /// <summary>
        /// This overload takes no arguments. Initialize(List&lt;HostInfo&gt;) above is the one
        /// documented as the start of a query flow.
        /// </summary>
        void Initialize();

        bool EnableJSONFacets
        {
            get;
            set;
        }

        EvDebugDM2Wrapper QueryLogger
        {
            get;
            set;
        }

	}
}
