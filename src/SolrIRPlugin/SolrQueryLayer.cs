/*
 * Declares part of the Solr-backed IQueryLayer. It holds per-instance query state, such as facets,
 * stats requests, hosts and schema flags, alongside static tables that every instance shares. The
 * static constructor fills indexProfileMap once, turning upper-case searchable field names into
 * Solr field names. Several keys share one Solr field, so the map is only read from key to field.
 * Two more static tables bind stream source and decorator enum values to stream classes.
 * IsCloudMode exposes the cloud flag, and Isv2schema reports that same flag unless a subclass
 * overrides it.
 */
using System;
using System.Collections.Generic;
using DM2WebLib.Utils;
using org.apache.solr.SolrSharp.Configuration;
using org.apache.solr.SolrSharp.Query;
using org.apache.solr.SolrSharp.Query.Parameters;
using Pelvevel.InfoRetrieval;
using System.Linq;
using System.Diagnostics;
using SolrIRPlugin.Streaming;

namespace SolrIRPlugin
{
    /// <summary>
    /// IR layer that will be used for Solr search.
    /// </summary>
    public partial class SolrQueryLayer : IQueryLayer
    {
        /// <summary>
        /// The version is held as the string "1.6" rather than a number. It is private, so only the
        /// parts of this partial class can read it, and subclasses cannot.
        /// </summary>
        private const string SOLR_VERSION_WITH_JSON_FACET = "1.6";

        // LocationQueryParameter used for rowStart and pageSize
        private LocationQueryParameter _locationParameter;

        /// <summary>
        /// Mixed schema flag.
        /// </summary>
        protected bool isMixedSchema;

        /// <summary>
        /// The graph query parameter
        /// </summary>
        protected DM2GraphQueryParameter graphQueryParameter;

        /// <summary>
        /// Debug query flag.
        /// </summary>
        protected bool enableDebugQuery;

        /// <summary>
        /// Log level of the verbose messages of the subclasses.
        /// </summary>
        protected const int dbgLvlVerbose = (int)SolrQuery.DM2SolrQueryConstants.LogLevel.SolrVerbose;

        /// <summary>
        /// Engine ID.
        /// </summary>
        protected string engineID;

        /// <summary>
        /// Engine name.
        /// </summary>
        protected string engineName;

        /// <summary>
        /// Solr server URL.
        /// </summary>
        protected string solrServerURL;

        /// <summary>
        /// This is a protected compile-time constant, so subclasses share exactly this text and it
        /// cannot change at run time.
        /// </summary>
        protected const string Universal_Suffix = "_universal";

        /// <summary>
        /// This is the companion suffix to Universal_Suffix and follows the same rules: it is
        /// protected, fixed at compile time and starts with an underscore.
        /// </summary>
        protected const string Language_Suffix = "_lang";

        /// <summary>
        /// SolrSearcher instance.
        /// </summary>
        protected SolrSearcher solrSearcher;

        /// <summary>
        /// Mapping between Commcell searchable fields and Solr fields.
        /// </summary>
        protected static Dictionary<string, string> indexProfileMap;

        /// <summary>
        /// Container to map SolrSearcher objects with indexProfile
        /// </summary>
        protected static Dictionary<string, SolrSearcher> solrObjects = new Dictionary<string, SolrSearcher>();

        /// <summary>
        /// Holds the values for all the facets.
        /// </summary>
        protected Dictionary<string, List<object>> facets;

        /// <summary>
        /// Holds the additional info for all the facets.
        /// </summary>
        protected Dictionary<string, FacetAdditionalInfo> facetsAdditionalInfo;

        /// <summary>
        /// Holds the search params for SearchHandler
        /// </summary>
        protected Dictionary<string, string> searchParams;

        /// <summary>
        /// Holds the facet details.
        /// </summary>
        protected Dictionary<string, object> facetData;

        /// <summary>
        /// Selected facets for this query 
        /// </summary>
        protected Dictionary<string, List<string>> selectedFacets;

        /// <summary>
        /// Custom facets for filterQuery 
        /// </summary>
        protected Dictionary<string, List<string>> customFacets;

        /// <summary>
        /// Facet field and method mapping
        /// </summary>
        protected Dictionary<string, string> facetMethodFieldInfo;

        /// <summary>
        /// Host metadata for current engine.
        /// </summary>
        protected List<HostInfo> hosts;

        /// <summary>
        /// Entity extraction host metadata for current engine.
        /// </summary>
        protected List<HostInfo> entityExtractionHosts;

        /// <summary>
        /// List of client field names.
        /// </summary>
        protected List<string> clientFieldNames;

        /// <summary>
        /// List of solr field names.
        /// </summary>
        protected List<string> solrFieldNames;


        /// <summary>
        /// CloudMode flag
        /// This flag will indicate if zookeeper mode is active or not.
        /// </summary>
        protected bool isSolrCloudMode;

        /// <summary>
        /// Handler type
        /// </summary>
        protected int handlerType;

        /// <summary>
        /// List of highlight fields.
        /// </summary>
        protected static string[] highlightFields = null;

        /// <summary>
        /// flag tells if the schema has to be fetched.
        /// </summary>
        protected bool isGetSchemaFromLuke;

        /// <summary>
        /// The max size value that can be processed, it is 2^53 in KBs, response of the long results.
        /// </summary>
        protected const long maxSizeKB = 9007199254740992;

        /// <summary>
        /// This is a fixed cap of 1024. It is private, so subclasses can neither read nor change
        /// it.
        /// </summary>
        private const int maxBoolClauses = 1024;

        /// <summary>
        /// A single static object is created when the type is first initialized and shared by every
        /// instance. This differs from the per-instance dictionaries declared above.
        /// </summary>
        private static object indexProfileMapLock = new object();

        /// <summary>
        /// Mapping between Commcell searchable fields and Stats JSON request fields.
        /// </summary>
        protected Dictionary<string, StatsRequestHolder> statsRequests;

        /// <summary>
        /// Each key may hold several StatsQueryMap entries. There is no initializer, so the field
        /// stays null until some member assigns it.
        /// </summary>
        private Dictionary<string, List<StatsQueryMap>> statsQueryMap;
        /// <summary>
        /// This per-instance counter starts at 0. Each SolrQueryLayer keeps its own, so numbering
        /// never carries across instances.
        /// </summary>
        private int facetIndex = 0;

        /// <summary>
        /// This flag is false for every new instance and is kept per instance, so one query layer's
        /// state never leaks into another's.
        /// </summary>
        private bool populatedStat;
        /// <summary>
        /// Like populatedStat, this starts false on every new instance and is tracked separately
        /// from it.
        /// </summary>
        private bool populatedFacet;

        /// <summary>
        /// Map for stream sources
        /// </summary>
        private static Dictionary<StreamExpressionTypes, Type> streamSources = new Dictionary<StreamExpressionTypes, Type>()
        {
            { StreamExpressionTypes.SEARCH, typeof(SearchStream) },
            { StreamExpressionTypes.FACET, typeof(FacetStream) },
            { StreamExpressionTypes.STATS, typeof(StatsStream) },
            { StreamExpressionTypes.GRAPH, typeof(GraphStream) }
        };

        /// <summary>
        /// Map for stream decorators
        /// </summary>
        private static Dictionary<StreamDecoratorTypes, Type> streamDecorators = new Dictionary<StreamDecoratorTypes, Type>()
        {
            { StreamDecoratorTypes.HAVING, typeof(HavingStream) },
            { StreamDecoratorTypes.INNER_JOIN, typeof(InnerJoinStream) },
            { StreamDecoratorTypes.MERGE, typeof(MergeStream) },
            { StreamDecoratorTypes.GROUP, typeof(ReduceStream) },
            { StreamDecoratorTypes.ROLLUP, typeof(RollupStream) },
            { StreamDecoratorTypes.SORT, typeof(SortStream) },
            { StreamDecoratorTypes.FETCH, typeof(FetchStream) },
            { StreamDecoratorTypes.SELECT, typeof(TransformStream) },
            { StreamDecoratorTypes.TOP, typeof(TopStream) },
            { StreamDecoratorTypes.CVDIFF, typeof(CvDiffStream) }
        };

        /// <summary>
        /// This is a public field rather than a property, so callers read and write it directly. It
        /// stays false unless something sets it after construction.
        /// </summary>
        public bool EnableStatExport;

        /// <summary>
        /// The runtime runs this constructor once per AppDomain, before the first instance is
        /// created or any static member is touched. Every key must be unique, because
        /// Dictionary.Add throws ArgumentException on a repeated key. An exception escaping a
        /// static constructor surfaces as TypeInitializationException and leaves the whole type
        /// unusable for the rest of the process. Repeated values are fine, and several appear
        /// below.
        /// </summary>
        static SolrQueryLayer() // ctor
        {
            // The default comparer is ordinal and case-sensitive. A lookup of "APPTYPE" finds
            // "atyp", but "apptype" or "AppType" raises KeyNotFoundException from the indexer, or
            // makes TryGetValue return false.
            indexProfileMap = new Dictionary<string, string>();
            // Each Add pairs a client-facing name with a Solr field name. For example,
            // indexProfileMap["APPTYPE"] returns "atyp", and indexProfileMap["CLIENTID"] returns
            // "clid".
            indexProfileMap.Add("APPTYPE", "atyp");
            indexProfileMap.Add("COMMCELLNO", "ccn");
            indexProfileMap.Add("CLIENTID", "clid");
            indexProfileMap.Add("CLIENTGUID", "clguid");
            indexProfileMap.Add("APPID", "apid");
            indexProfileMap.Add("PROCESSINGERROR", "err");
            indexProfileMap.Add("ERRNO","errno");
            indexProfileMap.Add("SIZEINKB", "szkb");
            // The rounded-size key maps to its own field, "szkbround1", separate from "szkb" for
            // SIZEINKB. Each lookup therefore returns a different field even though the names are
            // related.
            indexProfileMap.Add("SIZE_KB_ROUND", "szkbround1");
            indexProfileMap.Add("MODIFIEDTIME", "mtm");
            // MODIFIED_TIME_ROUND resolves to "mtmround". MODIFIEDTIME resolves to "mtm", so the
            // two are distinct fields.
            indexProfileMap.Add("MODIFIED_TIME_ROUND", "mtmround");
            indexProfileMap.Add("DELIVEREDTIME", "emailmtm");
            indexProfileMap.Add("EXTRACTING_AT", "extractingat");
            indexProfileMap.Add("INDEXED_AT", "indexedat");
            indexProfileMap.Add("JOBID", "jid");
            // This is a second key for the field that JOBID also uses, so both "JOBID" and
            // "BKPJOBID" return "jid". Searching the values for "jid" would find two keys, which
            // is why the map can only be read from key to field.
            indexProfileMap.Add("BKPJOBID", "jid");
            indexProfileMap.Add("CIJOBID", "cijid");
            indexProfileMap.Add("BACKUPTIME", "bktm");
            indexProfileMap.Add("BACKUPENDTIME", "cvbkpendtm");
            indexProfileMap.Add("BODY", "body");
            indexProfileMap.Add("AFILEID", "afid");
            indexProfileMap.Add("AFILEOFFSET", "afof");
            // The LATEST_ keys point at "extafid" and "extafof". These are separate fields from
            // the "afid" and "afof" that AFILEID and AFILEOFFSET return.
            indexProfileMap.Add("LATEST_AFILEID", "extafid");
            indexProfileMap.Add("LATEST_AFILEOFFSET", "extafof");
            indexProfileMap.Add("AFILELENGTH", "afln");
            indexProfileMap.Add("USERTAGPAIRS", "tagusers");
            indexProfileMap.Add("LATEST", "latest");
            indexProfileMap.Add("TAGS", "tags");
            indexProfileMap.Add("TAGID", "tagId");
            indexProfileMap.Add("TAGGUID", "tagGuid");
            indexProfileMap.Add("TAGVALUE", "tagvalue");
            // Values keep their exact casing as written. "topicTag_ss" is returned verbatim, mixed
            // case and suffix included.
            indexProfileMap.Add("TOPIC_TAG", "topicTag_ss");
            indexProfileMap.Add("TAGHISTORY", "tagHistory");
            indexProfileMap.Add("EMAIL_MBNAME", "mbox");
            indexProfileMap.Add("EMAIL_SUBJECT", "conv");
            // FILE_NAME shares "conv" with EMAIL_SUBJECT, so a file name query and an email
            // subject query resolve to the same Solr field.
            indexProfileMap.Add("FILE_NAME", "conv");
            // This is one of three keys resolving to "mtm", together with MODIFIEDTIME above and
            // EMAIL_RECEIVED_TIME on the next line.
            indexProfileMap.Add("EMAIL_RECEIVETIME", "mtm");
            indexProfileMap.Add("EMAIL_RECEIVED_TIME", "mtm");
            indexProfileMap.Add("EMAIL_ATTACHEDTO", "atto");
            indexProfileMap.Add("EMAIL_ATTACHMENTS", "atts");
            indexProfileMap.Add("EMAIL_TO", "to");
            indexProfileMap.Add("EMAIL_FROM", "from");
            indexProfileMap.Add("EMAIL_CC", "cc");
            indexProfileMap.Add("EMAIL_BCC", "bcc");
            indexProfileMap.Add("LINKS", "lnks");
            indexProfileMap.Add("LINKOWNERS", "lnkows");
            indexProfileMap.Add("EMAIL_SMTPTO", "tosmtp");
            indexProfileMap.Add("EMAIL_SMTPFROM", "fmsmtp");
            indexProfileMap.Add("EMAIL_SMTPCC", "ccsmtp");
            indexProfileMap.Add("EMAIL_SMTPBCC", "bcsmtp");
            indexProfileMap.Add("EMAIL_RECIPIENTLIST", "rclst");
            indexProfileMap.Add("EMAIL_FROMRECIPIENTLIST", "fmrclst");
            indexProfileMap.Add("EMAIL_ATTACHMENTNAME", "attname");
            indexProfileMap.Add("EMAIL_MSGFLAGS", "msgflags");
            indexProfileMap.Add("EMAIL_CATEGORY", "msgcategory");
            indexProfileMap.Add("EMAIL_MSG_CLASS", "msgclass");
            indexProfileMap.Add("EMAIL_CONVTOPIC", "conv_topic");
            indexProfileMap.Add("EMAIL_CONVINDEX", "conv_index");
            indexProfileMap.Add("EMAIL_IMPORTANCE", "msgimportance");
            indexProfileMap.Add("EMAIL_SENSITIVITY", "msgsensitivity");
            indexProfileMap.Add("EMAIL_PRIORITY", "msgpriority");
            indexProfileMap.Add("EMAIL_TYPE", "type");
            indexProfileMap.Add("GROUPCOUNT", "groupcount");
            indexProfileMap.Add("THUMBNAIL_IMAGE", "thumbnailimage");
            indexProfileMap.Add("EMAIL_BCC_ADMIN", "bcc_admin");
            indexProfileMap.Add("EMAIL_SMTPBCC_ADMIN", "bcsmtp_admin");
            indexProfileMap.Add("BCC_ADMIN_DISPLAY", "bccdisp_admin");
            indexProfileMap.Add("EMAIL_ENTRY_ID", "objectEntryId");
            indexProfileMap.Add("EMAIL_MODIFIED_TIME", "msgmodifiedtime");
            indexProfileMap.Add("CM_STATUS", "CMStatus");
            indexProfileMap.Add("INDEXCOPY_JOB_ID", "indexcopyjobid");
            indexProfileMap.Add("INDEXCOPY_JOB_TIME", "indexcopyjobtime");
            indexProfileMap.Add("INDEXCOPY_SRC_APPID", "indexcopysrcappid");
            indexProfileMap.Add("CM_DEFINITIONID", "cmdefinitionid");
            indexProfileMap.Add("CVOWNER", "cvowner");
            // OWNER is an alias of CVOWNER, and both return "cvowner".
            indexProfileMap.Add("OWNER", "cvowner");
            indexProfileMap.Add("FILE_READACLS", "cvreadacls");
            indexProfileMap.Add("FILE_DENYACLS", "cvdenyacls");
            indexProfileMap.Add("FAST_URL", "url");
            indexProfileMap.Add("FAST_RANK", "rank");
            indexProfileMap.Add("FAST_TEASER", "teaser");
            // This key resolves to "body", the same field as BODY, rather than to a field of its
            // own.
            indexProfileMap.Add("FAST_DYNTEASER", "body");
            indexProfileMap.Add("FAST_VIEWSOURCEURL", "viewsourceurl");
            indexProfileMap.Add("FAST_HTMLSOURCE", "htmlsource");
            // CI_URL shares "url" with FAST_URL, so either key gives the same field name.
            indexProfileMap.Add("CI_URL", "url");                                   
            indexProfileMap.Add("FILE_CREATEDTIME", "crtm");
            indexProfileMap.Add("FILE_ACCESSEDTIME", "accesstime");
            indexProfileMap.Add("SIZENAVIGATOR", "sizenavigator");
            indexProfileMap.Add("FAST_MIME", "contenttype");
            indexProfileMap.Add("EXT_NAME", "ext_name");
            indexProfileMap.Add("CISTATE", "cistate");
            indexProfileMap.Add("CONTENTID", "contentid");
            indexProfileMap.Add("CVFASTID", "cvfastid");
            indexProfileMap.Add("DCFLAGS", "dcflags");
            // This is the only key written in lower case. Because matching is case-sensitive,
            // "DOCVECTOR" does not find it.
            indexProfileMap.Add("docvector", "docvector");
            indexProfileMap.Add("FOLDER", "folder");
            // CI_RANK shares "rank" with FAST_RANK, just as CI_URL shares "url" with FAST_URL.
            indexProfileMap.Add("CI_RANK", "rank");
            indexProfileMap.Add("ENTITY", "cvex");
            indexProfileMap.Add("XHEADER", "xheader");
            // EMAIL_HEADER is an alias of XHEADER, and both return "xheader".
            indexProfileMap.Add("EMAIL_HEADER", "xheader");
            indexProfileMap.Add("FOLDER_PATH", "folder_string");
            indexProfileMap.Add("SPELL", "spell");
            indexProfileMap.Add("EMAIL_FROM_STRING", "from_string");
            indexProfileMap.Add("EMAIL_SMTPFROM_STRING", "fmsmtp_string");
            indexProfileMap.Add("FILE_FOLDER_PATH", "filefolder_string");
            indexProfileMap.Add("FILE_FOLDER", "filefolder");
            indexProfileMap.Add("FILE_FOLDER_SORT", "filefolder_sort");
            indexProfileMap.Add("EMAIL_FOLDER_SORT", "folder_sort");
            indexProfileMap.Add("CUSTODIAN_NAME", "cvownername");
            indexProfileMap.Add("CV_OBJECT_GUID", "cvobjectguid");
            indexProfileMap.Add("CV_TURBO_GUID", "cvturboguid");
            // The value is kept in mixed case, "CVTurboGUIDKey", and differs from "cvturboguid"
            // for CV_TURBO_GUID only by its suffix and casing.
            indexProfileMap.Add("CV_TURBO_GUID_KEY", "CVTurboGUIDKey");
            indexProfileMap.Add("IS_DUPLICATE", "isduplicate");
            indexProfileMap.Add("DUPLICATE_HASH", "uniquehash");
            indexProfileMap.Add("EE_STATUS", "CAState");
            indexProfileMap.Add("MOUNT_POINT", "mountpoint");
            indexProfileMap.Add("SIZE_ON_DISK", "sizeondisk");
            indexProfileMap.Add("HIDDEN", "hidden");
            indexProfileMap.Add("SITE_NAME", "dicom_val_institutionname");
            indexProfileMap.Add("PATIENT_NAME", "dicom_val_patientname");
            indexProfileMap.Add("PATIENT_SEX", "dicom_val_patientsex");
            indexProfileMap.Add("STUDY_ID", "dicom_val_studyid");
            indexProfileMap.Add("STUDY_DESCRIPTION", "dicom_val_studydescription");
            indexProfileMap.Add("SERIES_NUMBER", "dicom_val_seriesnumber");
            indexProfileMap.Add("BIRTH_DATE", "dicom_date_val_patientbirthdate");
            indexProfileMap.Add("MODALITY_VALUE", "dicom_val_modality");
            indexProfileMap.Add("CONTENT_DATE", "dicom_date_val_contentdate");
            indexProfileMap.Add("CONTENT_TIME", "dicom_val_contenttime");
            indexProfileMap.Add("WINDOW_WIDTH", "dicom_val_windowwidth");
            indexProfileMap.Add("WINDOW_CENTER", "dicom_val_windowcenter");
            indexProfileMap.Add("MANUFACTURER_MODEL", "dicom_val_manufacturermodelname");
            indexProfileMap.Add("SLICE_THICKNESS", "dicom_val_slicethickness");
            indexProfileMap.Add("SLICE_LOCATION", "dicom_val_slicelocation");
            //string DICOM metadata
            indexProfileMap.Add("SITE_NAME_STRING", "_string_dicom_val_institutionname");
            // This is the string variant of STUDY_ID. STUDY_ID returns "dicom_val_studyid", while
            // STUDY_ID_STRING returns the same name prefixed with "_string_". SITE_NAME and
            // PATIENT_NAME follow the same pattern.
            indexProfileMap.Add("STUDY_ID_STRING", "_string_dicom_val_studyid");
            indexProfileMap.Add("SERIES_NUMBER_STRING", "_string_dicom_val_seriesnumber");
            indexProfileMap.Add("PATIENT_NAME_STRING", "_string_dicom_val_patientname");
            // str dicom metadata field for sorting based on accession number
            indexProfileMap.Add("ACCESSION_NUMBER_STRING", "_string_dicom_val_accessionnumber");
            // sort dicom metadata field for sorting based on accession number
            indexProfileMap.Add("ACCESSION_NUMBER_SORT", "_sort_dicom_val_accessionnumber");
            // Patient first and last names map to fields under "dicom_val_cv_". This is a
            // different stem from the plain "dicom_val_" fields above.
            indexProfileMap.Add("PATIENT_FIRST_NAME", "dicom_val_cv_firstname");
            indexProfileMap.Add("PATIENT_LAST_NAME", "dicom_val_cv_lastname");
            indexProfileMap.Add("PATIENT_ID", "dicom_val_patientid");
            // STUDY_DATE returns "dicom_val_studydate", while STUDY_DATE_UTC on the next line
            // returns "dicom_date_val_studydate". Picking the key therefore picks between two
            // different fields.
            indexProfileMap.Add("STUDY_DATE", "dicom_val_studydate");
            indexProfileMap.Add("STUDY_DATE_UTC", "dicom_date_val_studydate");
            indexProfileMap.Add("SERIES_DATE_UTC", "dicom_date_val_seriesdate");
            indexProfileMap.Add("ACQUISITION_DATE_UTC", "dicom_date_val_acquisitiondate");
            indexProfileMap.Add("SERIES_DESCRIPTION", "dicom_val_seriesdescription");
            indexProfileMap.Add("SERIES_TIME", "dicom_val_seriestime");
            indexProfileMap.Add("PATIENT_DATA_LEVEL", "dicom_val_cv_level");
            indexProfileMap.Add("REFCOPY_GUID", "cvrefcopyguid");
            indexProfileMap.Add("REFCOPY_APPTYPE", "cvrefcopyatyp");
            indexProfileMap.Add("FROM_DISPLAY", "fromdisp");
            indexProfileMap.Add("TO_DISPLAY", "todisp");
            indexProfileMap.Add("CC_DISPLAY", "ccdisp");
            indexProfileMap.Add("BCC_DISPLAY", "bccdisp");
            indexProfileMap.Add("CUSTODIAN", "cvownerdisp");
            indexProfileMap.Add("DATA_TYPE", "datatype");
            // DATA_TYPE_QUERY is an alias of DATA_TYPE, and both return "datatype".
            indexProfileMap.Add("DATA_TYPE_QUERY", "datatype");
            indexProfileMap.Add("HAS_ATTACHMENT", "hasattach");
            indexProfileMap.Add("HAS_ANY_ATTACHMENT", "hasAnyAttach");
            indexProfileMap.Add("CVSTUB", "cvstub");
            indexProfileMap.Add("CVURL", "cvurl");
            // Unlike the DICOM _STRING keys, FILE_NAME_STRING maps to "conv_sort" rather than to a
            // "_string_" prefixed name.
            indexProfileMap.Add("FILE_NAME_STRING", "conv_sort");
            indexProfileMap.Add("DELETION_SEED", "deletionseed");
            indexProfileMap.Add("BOL_LINK", "bollink");
            indexProfileMap.Add("CATEGORY", "category");
            indexProfileMap.Add("CATEGORYID", "categoryid");
            indexProfileMap.Add("CATEGORY_NAME", "categoryname");
            indexProfileMap.Add("DOWNLOAD_TYPE", "downloadtype");
            indexProfileMap.Add("EARLY_PREVIEW_USERS", "earlypreviewusers");
            indexProfileMap.Add("INSTALL_PREF", "installpreference");
            indexProfileMap.Add("NOTIFICATION_CONTENT","notificationcontent");
            indexProfileMap.Add("NOTIFICATION_USERS", "notificationusers");
            indexProfileMap.Add("NOT_VISIBLE_TO", "notvisibleto");
            indexProfileMap.Add("PKG_DESC", "packagedescription");
            indexProfileMap.Add("PKG_DESC_PLAIN_TEXT", "packagedescriptiontxt");
            indexProfileMap.Add("PKG_ID", "packageid");
            indexProfileMap.Add("PKG_LOCATION", "packagelocation");
            indexProfileMap.Add("PKG_NAME", "packagename");
            indexProfileMap.Add("PKG_SIZE", "packagesize");
            indexProfileMap.Add("PKG_STATUS", "packagestatus");
            indexProfileMap.Add("PLATFORM", "platform");
            indexProfileMap.Add("PLATFORMID", "platformid");
            indexProfileMap.Add("PLATFORM_NAME", "platformname");
            indexProfileMap.Add("PRODUCT_VERSION", "productversion");
            indexProfileMap.Add("PRODUCT_VERSION_NAME", "productversionname");
            indexProfileMap.Add("README_LOCATION", "readmelocation");
            indexProfileMap.Add("RECUT_NUM", "recutnumber");
            indexProfileMap.Add("SOFTWARE_ICON", "softwareicon");
            indexProfileMap.Add("SUBCATEGORY", "subcategory");
            indexProfileMap.Add("SUBCATEGORYID", "subcategoryid");
            indexProfileMap.Add("SUBCATEGORY_NAME", "subcategoryname");
            indexProfileMap.Add("VALID_FROM", "validfrom");
            indexProfileMap.Add("VALID_TO", "validto");
            indexProfileMap.Add("VENDOR", "vendor");
            indexProfileMap.Add("README_CONTENT", "readmecontent");
            indexProfileMap.Add("VISIBLE_TO", "visibleto");
            indexProfileMap.Add("BOL_CONTENT", "bolcontent");
            indexProfileMap.Add("ITEM_RANK", "itemrank");
            indexProfileMap.Add("REPORT_NAME", "reportname");
            indexProfileMap.Add("REPORT_DESC", "reportdescription");
            indexProfileMap.Add("REPORT_GUID", "reportguid");
            indexProfileMap.Add("REPORT_REVISION", "reportrevision");
            indexProfileMap.Add("REPORT_FORMAT", "reportformat");
            indexProfileMap.Add("REPORT_INCLUDE_TABLE", "includeTable");
            indexProfileMap.Add("REPORT_INCLUDE_CHART", "includeChart");
            indexProfileMap.Add("ITEM_PRICE_WEIGHTAGE", "priceweightage");
            indexProfileMap.Add("MIN_RELEASE_AND_SP", "minreleaseandsp");
            indexProfileMap.Add("MAX_RELEASE_AND_SP", "maxreleaseandsp");
            indexProfileMap.Add("MIN_RELEASE", "minrelease");
            indexProfileMap.Add("MIN_SERVICE_PACK", "minservicepack");
            indexProfileMap.Add("MAX_RELEASE", "maxrelease");
            indexProfileMap.Add("MAX_SERVICE_PACK", "maxservicepack");
            indexProfileMap.Add("CUSTOMER_NAME", "customername");
            indexProfileMap.Add("CUSTOMER_REG_CODE", "customerregcode");
            indexProfileMap.Add("CUSTOMER_SERIAL_NUMBER", "customerserial");
            indexProfileMap.Add("WHATS_NEW", "whatsnew");
            indexProfileMap.Add("APPSTORE_CATEGORY", "appstorecategory");
            indexProfileMap.Add("COMMCELL_GUID", "commcellguid");
            indexProfileMap.Add("DEVELOPER_ID", "developerid");
            indexProfileMap.Add("STORE_CERTIFIED", "certified");
            indexProfileMap.Add("PACKAGE_CHECKSUM", "packagechecksum");
            indexProfileMap.Add("PARENT_GUID", "parentguid");
            // These keys share the stem "cvfilefolder_string_" and differ only by the trailing
            // digit. Each therefore names a distinct field, and the digits are not
            // interchangeable.
            indexProfileMap.Add("FILE_FOLDER_PATH_DATATYPE", "cvfilefolder_string_4");
            indexProfileMap.Add("FILE_PATH_DATATYPE", "cvfilefolder_string_1");
            indexProfileMap.Add("FILE_FIFO_DATATYPE", "cvfilefolder_string_6");
            indexProfileMap.Add("FILE_BLOCK_DEVICE_DATATYPE", "cvfilefolder_string_7");
            indexProfileMap.Add("FILE_CHAR_DEVICE_DATATYPE", "cvfilefolder_string_8");
            indexProfileMap.Add("TRANS_CLIENT_ID", "tranclentid");
            indexProfileMap.Add("GLOBAL_TICKS", "ticks");
            indexProfileMap.Add("IS_VISIBLE", "visible");
            indexProfileMap.Add("IS_PRUNED", "ispruned");
            indexProfileMap.Add("TEMP_ITEM_FLAG", "temporary");
            indexProfileMap.Add("DATE_ADDED","dateadded");
            indexProfileMap.Add("DATE_DELETED","datedeleted");
            indexProfileMap.Add("IS_CONTENT_INDEXED","iscontentindexed");
            indexProfileMap.Add("VIEW_USER_PERMISSIONS","viewuserpermissions");
            indexProfileMap.Add("EDIT_USER_PERMISSIONS","edituserpermissions");
            indexProfileMap.Add("VIEW_GROUP_PERMISSIONS","viewgrouppermissions");
            indexProfileMap.Add("EDIT_GROUP_PERMISSIONS", "editgrouppermissions");
            indexProfileMap.Add("INHERIT_FROM_PARENT","inheritfromparent");
            indexProfileMap.Add("EXPIRY_DATE", "expirydate");
            indexProfileMap.Add("BLACKLISTED", "blacklisted");
            indexProfileMap.Add("CUSTOM_TAGS","tags_custom");
            indexProfileMap.Add("CI_STATUS", "cistatus");
            indexProfileMap.Add("DENY_VIEW_USER_PERMISSIONS", "denyviewuserpermissions");
            indexProfileMap.Add("DENY_EDIT_USER_PERMISSIONS", "denyedituserpermissions");
            indexProfileMap.Add("DENY_VIEW_GROUP_PERMISSIONS", "denyviewgrouppermissions");
            indexProfileMap.Add("DENY_EDIT_GROUP_PERMISSIONS", "denyeditgrouppermissions");
            // Each DENY_ key returns its own field, separate from the matching allow field. For
            // example, DENY_VIEW_USER_PERMISSIONS gives "denyviewuserpermissions" and
            // VIEW_USER_PERMISSIONS gives "viewuserpermissions".
            indexProfileMap.Add("IS_PERMISSION_SET", "ispermissionsset");
            //Deleted items index fields
            indexProfileMap.Add("PREVIEW_PATH", "previewpath");
            indexProfileMap.Add("DELETED_BY", "deletedby");
            //Block level index fields
            indexProfileMap.Add("IS_EXTENT_PRESENT", "containsextent");
            indexProfileMap.Add("ENTITY_MODE", "entitymode");
            indexProfileMap.Add("CACHING_TIME", "cachingtime");
            indexProfileMap.Add("CACHE_STATUS", "cachestatus");
            indexProfileMap.Add("IS_EXTENT", "isextent");
            indexProfileMap.Add("FILE_CHANGE_TIME", "changetime");
            indexProfileMap.Add("EXTENT_NUMBER", "extentnumber");
            indexProfileMap.Add("VERSION_TIME", "versiontime");
            // The extent size and link target keys resolve to field names prefixed with "custom_".
            indexProfileMap.Add("EXTENT_SIZE", "custom_extent_size");
            indexProfileMap.Add("LINK_TARGET", "custom_link_target");
            
            indexProfileMap.Add("VTIME_SEC", "vtimesec");
            indexProfileMap.Add("EXTENDED_ATTR", "XtndAttrs");
            indexProfileMap.Add("CONTAINER_ID", "contid");
            indexProfileMap.Add("CLOUDID", "cloudid");
            indexProfileMap.Add("ITEM_ADDED_TIME", "itemAddedTime");
            // ITEM_ADDED is an alias of ITEM_ADDED_TIME, and both return "itemAddedTime" in that
            // casing.
            indexProfileMap.Add("ITEM_ADDED", "itemAddedTime");
            indexProfileMap.Add("ITEM_VERSION", "itemver");
            indexProfileMap.Add("ENTITY_ID", "entity_id");
            indexProfileMap.Add("ENTITY_EMAIL", "entity_email");
            indexProfileMap.Add("ENTITY_SSN", "entity_ssn");
            indexProfileMap.Add("ENTITY_CREDIT_CARD", "entity_creditcard");
            indexProfileMap.Add("ENTITY_PHONE", "entity_phone");
            indexProfileMap.Add("ENTITY_EXTRACTEDAT", "entity_extractedat");
            // The three hash keys map to three separate fields: "cvdigest", "cvnametimeid" and
            // "cvnametimesizeid".
            indexProfileMap.Add("CONTENT_HASH", "cvdigest");
            indexProfileMap.Add("FILENAME_MTM_HASH", "cvnametimeid");
            indexProfileMap.Add("FILENAME_MTM_SZKB_HASH", "cvnametimesizeid");
            indexProfileMap.Add("RATE_OF_CHANGE", "roc");
            indexProfileMap.Add("FREQUENCY_COUNT", "fcount");
            indexProfileMap.Add("EXCH_MIGRATED", "migrated");
            indexProfileMap.Add("EXCH_MBX_PROPERTY_TYPE", "mbxPropertyType");
            indexProfileMap.Add("SRC_APP_GUID", "srcAppGUID");
            indexProfileMap.Add("EXCH_DATA_GUID", "dataGUID");
            indexProfileMap.Add("EXCH_IMPORT_STATUS", "importStatus");
            indexProfileMap.Add("EXCH_RETENTION_TAGS", "cvretentiontags");
            indexProfileMap.Add("EXCH_EXPIRED_TIME", "expiredTime");
            indexProfileMap.Add("EXCH_RETENTION_TYPE", "retentionType");
            indexProfileMap.Add("EXCH_AZURE_RETENTION_TAGS", "azureretentiontags");
            indexProfileMap.Add("CV_EXCHANGE_ID", "cvexchid");

            // GEO LOCATION
            indexProfileMap.Add("GEO_LOCATION", "location");
            // This maps the face detection key to "facedetectionresp", a single field name like
            // the other entries.
            indexProfileMap.Add("FACE_DETECTION_RESPONSE", "facedetectionresp");

            //VM MetaData field mappings
            indexProfileMap.Add("KEYWORDS", "queryfacet");
            // The VM_ and VSA_ keys are registered with string.Empty as their value. A lookup or
            // TryGetValue on them succeeds, so a found key alone does not guarantee a non-empty
            // field name.
            indexProfileMap.Add("VM_NAME", string.Empty);
            indexProfileMap.Add("VM_HYPERVISOR", string.Empty);
            indexProfileMap.Add("VM_UUID", string.Empty);
            indexProfileMap.Add("VM_VERSION", string.Empty);
            indexProfileMap.Add("VM_GUEST_HOST_NAME", string.Empty);
            indexProfileMap.Add("VM_OPERATING_SYSTEM", string.Empty);
            indexProfileMap.Add("VM_SHAPE", string.Empty);
            indexProfileMap.Add("VM_TOOLS_VERSION", string.Empty);
            indexProfileMap.Add("VM_PROVISIONED_SIZE_IN_BYTES", string.Empty);
            indexProfileMap.Add("VM_USED_SIZE_IN_BYTES", string.Empty);
            indexProfileMap.Add("VM_GUEST_SIZE_IN_BYTES", string.Empty);
            indexProfileMap.Add("VM_DATACENTER", string.Empty);
            indexProfileMap.Add("VM_CLUSTER", string.Empty);
            indexProfileMap.Add("VM_HOST", string.Empty);
            indexProfileMap.Add("VM_HOST_VERSION", string.Empty);
            indexProfileMap.Add("VM_DATASTORE", string.Empty);
            indexProfileMap.Add("VM_CLIENT_NAME", string.Empty);
            indexProfileMap.Add("VM_DETAILS_DOC_ID", string.Empty);
            indexProfileMap.Add("VSA_CLIENT_ID", string.Empty);
            indexProfileMap.Add("VSA_APPLICATION_ID", string.Empty);

            // METADATA (universal index)
            indexProfileMap.Add("METADATA", "metadata");
            //compare result
            indexProfileMap.Add("COMPARE_RESULT", "[stream]");

            
            // This line is reached only after every Add above has succeeded. If any Add throws,
            // initialization stops before the log call.
            LogUtil.getLogger().Error("SolrQueryLayer::SolrQueryLayer", "Initialized and populated index profile map");
        }

        /// <summary>
        /// Life cycle method to indicate cloud mode
        /// </summary>
        public bool IsCloudMode => isSolrCloudMode;

        /// <summary>
        /// This method is virtual, so subclasses can decide the schema independently. By default
        /// the result simply follows IsCloudMode.
        /// </summary>
        protected virtual bool Isv2schema()
        {
            // This reads isSolrCloudMode through the property. The flag is false on a new instance
            // until some member sets it, so the default answer is false.
            return IsCloudMode;
        }
    }
}
