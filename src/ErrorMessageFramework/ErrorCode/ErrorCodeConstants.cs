using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Text.RegularExpressions;

namespace ErrorMessageFramework.ErrorCode
{
    /// <summary>
    /// Holds every error code and message constant for the connector, grouped into one nested
    /// struct or enum per feature area. Members declared const are copied into calling assemblies
    /// when those are compiled, so a changed value reaches a caller only after that caller is
    /// rebuilt. Enum members without an explicit value take the previous member's value plus one.
    /// Inserting or reordering such members therefore renumbers every member after them.
    /// </summary>
    public class ErrorCodeConstants
    {
        /// <summary>
        /// Error value just between 0 and 10 thousand
        /// </summary>
        public const int CUTOM_ERROR_VALUE = 9999;

        /// <summary>
        /// Parameter for Custom errors
        /// </summary>
        public const string ERROR_PARAM_SEPARATOR = "CV0X12";

        /// <summary>
        /// For Connection error
        /// </summary>
        public const string CONNECTION_ERROR = "Error connecting";

        /// <summary>
        /// No Error
        /// </summary>
        public const int NO_ERROR = 0;

        #region AD AUTHENTICATION CODES

        /// <summary>
        /// Error Codes for AD Authentication
        /// </summary>
        public struct AD_AUTHENTICATION_ERROR_CODES
        {
            /// <summary>
            /// Invalid Service User Credentials
            /// </summary>
            public const int INVALID_SERVICE_USER_CREDENTIAL = 8001;

            /// <summary>
            /// Invalid User Credentials Retry
            /// </summary>
            public const int RE_AUTHENTICATE = 8002;

            /// <summary>
            /// User is not a valid AD user
            /// </summary>
            public const int USER_NOT_OF_TYPE_AD = 8003;
        }

        #endregion       

        #region ANALYTICS ENGINE ERROR CODES

        /// <summary>
        /// Error codes for Analytics Engine Operations
        /// </summary>
        public struct ANALYTICS_ENGINE_ERROR_CODES
        {
            /// <summary>
            /// Analytics engine already configured
            /// </summary>
            public const int ANALYTICS_ENGINE_ALREADY_CONFIGURED = 11601;

            /// <summary>
            /// Role not created and Service not started
            /// </summary>
            public const int ROLE_CREATION_AND_SERVICE_START_FAILED = 11602;

            /// <summary>
            /// Capability not exists
            /// </summary>
            public const int CAPABILITY_NOT_EXISTS = 11603;

            /// <summary>
            /// Analytics Service Failed To Start
            /// </summary>
            public const int ANALYTICS_SERVICE_FAILED_TO_START = 11604;

            /// <summary>
            /// Unable to create analytics cloud
            /// </summary>
            public const int UNABLE_TO_CREATE_ANALYTICS_CLOUD = 11605;
        }

        #endregion

        #region ANALYTICS OPERATION ERROR CODES
        /// <summary>
        /// Error codes for Analytics Operations
        /// </summary>
        public struct ANALYTICS_OPERATION_ERROR_CODES
        {
            /// <summary>
            /// Error in case no associated client group is present
            /// </summary>
            public const int ERROR_NO_ASSOC_CLIENT_GROUP = 10201;

            /// <summary>
            /// Error in case the user is invalid to perform the given operation
            /// </summary>
            public const int ERROR_INVALID_USER = 10202;

            /// <summary>
            /// Error in case no response from the server
            /// </summary>
            public const int ERROR_NO_RESPONSE = 10203;

            /// <summary>
            /// Error for invalid sitemode in case of search request
            /// </summary>
            public const int ERROR_INVALID_SITEMODE = 10204;

            /// <summary>
            /// Error in case no data is found for analytics
            /// </summary>
            public const int ERROR_NO_DATA_FOUND = 10205;

            /// <summary>
            /// Exception when search analytics request is not availble or inavlid
            /// </summary>
            public const int ERROR_SEARCH_REQUEST_INVALID = 10206;

            /// <summary>
            /// Exception when analytics search request fails
            /// </summary>
            public const int ERROR_SEARCH_ANALYZE_FAILED = 10207;

            /// <summary>
            /// Exception when analytics server is down
            /// </summary>
            public const int ERROR_ANALYTICS_SERVER_DOWN = 10208;

            /// <summary>
            ///  Error in case no associated email server is present
            /// </summary>
            public const int ERROR_NO_ASSOC_EMAIL_SERVER = 10209;

            /// <summary>
            /// Error in case no associated client is present
            /// </summary>
            public const int ERROR_NO_ASSOC_CLIENT = 10210;

            /// <summary>
            /// Exception when analytics server is down for partial documents
            /// </summary>
            public const int ERROR_ANALYTICS_SERVER_DOWN_PARTIAL = 10211;
        }
        #endregion

        #region BROWSE SERVICE

        /// <summary>
        /// Error Codes for all the exceptions from browse service
        /// </summary>
        public struct BROWSE_SERVICE
        {
            /// <summary>
            /// Error in case of invalid User
            /// </summary>
            public const int INVALID_USER = 9211;

            /// <summary>
            /// Error in encoding or decoding the requests or data
            /// </summary>
            public const int ENCODE_DECODE_FAILURE = 9212;

            /// <summary>
            /// Error in case of request being invalid at the initiation itself
            /// </summary>
            public const int INVALID_REQUEST = 9213;

            /// <summary>
            /// Error in case of unsupported modes
            /// </summary>
            public const int MODE_UNSUPPORTED = 9214;

            /// <summary>
            /// Invalid triplet formed for a node or item from backend core
            /// </summary>
            public const int TRIPLET_MISMATCH = 9215;

            /// <summary>
            /// Error in case of no contents of requested type match the query
            /// </summary>
            public const int NO_CONTENTS_MATCHED = 9216;
        }
        #endregion //BROWSE SERVICE

        #region CASE OPERATION CODE

        /// <summary>
        /// Various codes representing the case operation codes
        /// </summary>
        public enum CASE_OPERATION_CODE : int
        {
            /// <summary>
            /// Case number is missing
            /// </summary>
            MISSING_CASE_NUMBER = 11300,

            /// <summary>
            /// Case name is missing
            /// </summary>
            MISSING_CASE_NAME = 11031,

            /// <summary>
            /// Invalid chars in case name
            /// </summary>
            INVALID_CHARS_IN_CASE_NAME = 11032,

            /// <summary>
            /// Agent types in case not present
            /// </summary>
            AGENT_TYPES_MISSING = 10033,

            /// <summary>
            /// Clientname missing in refcopy creation for case
            /// </summary>
            REF_COPY_CLIENT_NAME_MISSING = 11034,

            /// <summary>
            /// Unsupported agent types found
            /// </summary>
            UNSUPPORTED_AGENT_TYPES_FOUND = 11035,

            /// <summary>
            /// Failed to create ref copy client
            /// </summary>
            REF_COPY_CREATION_FAILED = 11036,

            /// <summary>
            /// No permission on case
            /// </summary>
            NO_PERMISSION_ON_CASE = 11037,

            /// <summary>
            /// Case name in use
            /// </summary>
            CASE_NAME_IN_USE = 11038,

            /// <summary>
            /// No asset associated with case for manager type
            /// </summary>
            NO_ASSET_ON_CASE_FOR_MANAGER = 11039,

            /// <summary>
            /// DeConfiguration of refcopy client failed
            /// </summary>
            DECONFIGURE_REF_COPY_CLIENT_FAILED = 11040,

            /// <summary>
            /// Deletion of refcopy client failed
            /// </summary>
            DELETE_REF_COPY_CLIENT_FAILED = 11041,

            /// <summary>
            /// Audit failed to unexpected error
            /// </summary>
            AUDIT_FAILED_WITH_UNEXPECTED_ERROR = 11042,

            /// <summary>
            /// Ref copy operation for case failed (for app mgrs) app manager down
            /// </summary>
            REF_COPY_OP_FAILED_APPMGR_SVC_DOWN = 11043,

            /// <summary>
            /// Storage policies for constituent cases are  missing
            /// </summary>
            STORAGE_POLICY_ON_CASE_MISSING = 11044,

            /// <summary>
            /// Failed to schedule ongoing job for case
            /// </summary>
            SCHEDULE_TASK_ON_CASE_FAILED = 11045,

            /// <summary>
            /// Invalid frequency provided for running ongoing jobs
            /// </summary>
            SCHEDULE_TASK_FREQUENCY_INVALID = 11046,

            /// <summary>
            /// Error occured while processing inputs for hold
            /// </summary>
            ERROR_PROCESSING_HOLD_INPUTS = 11047,

            /// <summary>
            /// Error in updating ongoing job options
            /// </summary>
            ERROR_UPDATE_CASE_TASK_SCHEDULE = 11048,

            /// <summary>
            /// Error in case only immediate job is requested
            /// </summary>
            CASE_IMMEDIATE_JOB_CREATION_FAILED = 11049,

            /// <summary>
            /// No job got created for the request inputs 
            /// </summary>
            NO_JOB_CREATED = 11050,

            /// <summary>
            /// The case cannot be closed since there are still archive jobs running on the case
            /// </summary>
            ACTIVE_JOBS_RUNNING_ON_CASE = 11051,

            /// <summary>
            /// The mapping between Case and ReviewSet is missing. That means the Case has been corrupted.
            /// </summary>
            REVIEWSET_NOT_FOUND = 11052


        }
        #endregion

        #region CATEGORY OPERATION ERROR CODES.

        /// <summary>
        /// Error codes for Category operation manager.
        /// </summary>
        public enum CATEGORY_OPERATION_CODE : int
        {
            /// <summary>
            /// Category with same name is already exists for Server type and VP
            /// </summary>
            CATEGORY_ALREADY_EXISTS = 10001,

            /// <summary>
            /// Category attribute are invalid
            /// </summary>
            INVALID_CATEGORY_ATTRIBUTE = 10002,

            /// <summary>
            /// Category name is too long
            /// </summary>
            CATEGORY_NAME_TOO_LONG = 10003,

            /// <summary>
            /// CategoryName is not given for add/update request
            /// </summary>
            NAME_NOT_GIVEN = 10005,

            /// <summary>
            /// Exception occurred while trying to modify a non existing category
            /// </summary>
            INVALID_CATEGORY_ID_GIVEN,
        }
        #endregion

        #region CLOUD ERROR CODES

        /// <summary>
        /// Error codes for Cloud Management operations
        /// </summary>
        public struct CLOUD_ERROR_CODES
        {
            /// <summary>
            /// Cloud create failed
            /// </summary>
            public const int CLOUD_CREATION_FAILED = 12701;

            /// <summary>
            /// Cloud operation failed
            /// </summary>
            public const int CLOUD_OPERATION_FAILED = 12702;

            /// <summary>
            /// Cloud name already exists
            /// </summary>
            public const int CLOUD_NAME_ALREADY_EXISTS = 12704;

            /// <summary>
            /// Cloud DB creation failed
            /// </summary>
            public const int CLOUD_CREATION_DB_FAILURE = 12705;

            /// <summary>
            /// Cloud information is incomplete
            /// </summary>
            public const int CLOUD_INFO_INCOMPLETE = 12706;

            /// <summary>
            /// Cloud display name is invalid or null
            /// </summary>
            public const int CLOUD_DISPLAYNAME_INVALID = 12707;

            /// <summary>
            /// Cloud ID is invalid or null
            /// </summary>
            public const int CLOUD_ID_INVALID = 12708;

            /// <summary>
            /// Cloud does not exist
            /// </summary>
            public const int CLOUD_NOT_EXISTS = 12709;

            /// <summary>
            /// Cloud delete failed
            /// </summary>
            public const int CLOUD_DELETE_FAILED = 12710;

            /// <summary>
            /// Cloud with same name exists but a differrent type
            /// </summary>
            public const int CLOUD_EXISTS_WITH_DIFFERENT_TYPE = 12711;

            /// <summary>
            /// Cloud psedo client id is invalid
            /// </summary>
            public const int CLOUD_PSEUDOCLIENT_INVALID = 12712;

            /// <summary>
            /// Datasource type is not supported for Cloud-Mode
            /// </summary>
            public const int DATASOURCE_TYPE_NOT_SUPPORTED_IN_CLOUDMODE = 12713;

            /// <summary>
            /// Cloud reconfigure failed
            /// </summary>
            public const int CLOUD_RECONFIGURE_FAILED = 12714;

            /// <summary>
            /// Failed to update the file crawler configuration parameters in the index server
            /// </summary>
            public const int FW_PULL_CONFIG_FAILED = 12715;

            /// <summary>
            /// Invalid operation type
            /// </summary>
            public const int INVALID_OPERATION_TYPE = 12721;

            /// <summary>
            /// Invalid node server type
            /// </summary>
            public const int INVALID_SERVER_TYPE = 12722;

            /// <summary>
            /// Passed Server is not up
            /// </summary>
            public const int SERVER_IS_NOT_UP = 12723;

            /// <summary>
            /// Index directory specifified is invalid
            /// </summary>
            public const int INDEX_DIRECTORY_INVALID_PATH = 12724;

            /// <summary>
            /// Index directory already exists and not empty
            /// </summary>
            public const int INDEX_DIRECTORY_EXISTS_NOT_EMPTY = 12725;

            /// <summary>
            /// Index directory already exists and is empty
            /// </summary>
            public const int INDEX_DIRECTORY_EXISTS_EMPTY = 12726;

            /// <summary>
            /// Index directory specifified is on an invalid drive
            /// </summary>
            public const int INDEX_DIRECTORY_INVALID_DRIVE = 12727;

            /// <summary>
            /// Port no is in use and not UP
            /// </summary>
            public const int PORTNO_ALREADY_INUSE = 12728;

            /// <summary>
            /// User have no permission on cloud
            /// </summary>
            public const int NO_USER_PERMISSION_ON_CLOUD = 12729;

            /// <summary>
            /// The memory assigned for search services is insufficient.
            /// </summary>
            public const int NODE_INSUFFICIENT_MEMORY = 12730;

            /// <summary>
            /// Index directory specifified is root drive
            /// </summary>
            public const int INDEX_DIRECTORY_ROOT_DRIVE = 12731;

            /// <summary>
            /// Solr server start failed
            /// </summary>
            public const int SERVICE_START_FAILED = 12732;

            /// <summary>
            /// Solr server stop failed
            /// </summary>
            public const int SERVICE_STOP_FAILED = 12733;

            /// <summary>
            /// Solr Node client is unreachable
            /// </summary>
            public const int NODE_CLIENT_UNREACHABLE = 12734;

            /// <summary>
            /// Solr Node Index Dir is UNC
            /// </summary>
            public const int INDEX_DIRECTORY_UNC_PATH = 12735;

            /// <summary>
            /// Node(Client) available memory below limit (500 MB)
            /// </summary>
            public const int NODE_AVAILABLE_MEMORY_LIMIT = 12736;

            /// <summary>
            /// Authcode not provided
            /// </summary>
            public const int EMPTY_AUTH_CODE = 12737;

            /// <summary>
            /// Invalid Auth code
            /// </summary>
            public const int INVALID_AUTH_CODE = 12738;

            /// <summary>
            /// Invalid StoragePolicy
            /// </summary>
            public const int INVALID_STORAGE_POLICY = 12739;

            /// <summary>
            /// No Media Agent Found
            /// </summary>
            public const int NO_MEDIAAGENT_FOUND = 12740;

            /// <summary>
            /// Nodes not provided
            /// </summary>
            public const int NODES_NOT_PROVDED = 12741;

            /// <summary>
            /// no/invalid client ids provided
            /// </summary>
            public const int NODE_CLIENT_ID_INVALID = 12742;

            /// <summary>
            /// Missing/empty node property/properties provided
            /// </summary>
            public const int NODE_PROPERTIES_INVALID = 12743;

            /// <summary>
            /// Generic error code for node operation failures
            /// </summary>
            public const int NODE_OPERATION_FAILED = 12744;

            /// <summary>
            /// Node client configuration failed
            /// </summary>
            public const int NODE_CLIENT_CONFIGURATION_FAILED = 12745;

            /// <summary>
            /// Node client already a part of the cloud
            /// </summary>
            public const int NODE_CLIENT_ALREADY_EXISTS = 12746;

            /// <summary>
            /// Node client uninstallation failed
            /// </summary>
            public const int NODE_CLIENT_UNINSTALL_FAILED = 12747;

            /// <summary>
            /// Node operation information invalid
            /// </summary>
            public const int NODE_OPERATION_INFO_INVALID = 12748;

            /// <summary>
            /// Node cannot be deconfgured as no node is configured.
            /// </summary>
            public const int NO_NODES_CONFIGURED = 12749;

            /// <summary>
            /// Node client cannot be removed as the parent pool is not configured.
            /// </summary>
            public const int NODE_CLIENT_ID_POOL_NOT_CONFIGURED = 12750;

            /// <summary>
            /// no/invalid role ids provided
            /// </summary>
            public const int ROLE_ID_INVALID = 12751;

            /// <summary>
            /// Generic error code for role operation failures
            /// </summary>
            public const int ROLE_OPERATION_FAILED = 12752;

            /// <summary>
            /// Role operation information invalid
            /// </summary>
            public const int ROLE_OPERATION_INFO_INVALID = 12753;

            /// <summary>
            /// Cloud pool create failed
            /// </summary>
            public const int CLOUD_POOL_CREATION_FAILED = 12771;

            /// <summary>
            /// Cloud Pool operation failed
            /// </summary>
            public const int CLOUD_POOL_OPERATION_FAILED = 12772;

            /// <summary>
            /// Cloud Pool name already exists
            /// </summary>
            public const int CLOUD_POOL_NAME_ALREADY_EXISTS = 12773;

            /// <summary>
            /// Cloud Pool DB creation failed
            /// </summary>
            public const int CLOUD_POOL_CREATION_DB_FAILURE = 12774;

            /// <summary>
            /// Cloud Pool information is incomplete
            /// </summary>
            public const int CLOUD_POOL_INFO_INCOMPLETE = 12775;

            /// <summary>
            /// Cloud Pool display name is invalid or null
            /// </summary>
            public const int CLOUD_POOL_DISPLAYNAME_INVALID = 12776;

            /// <summary>
            /// Cloud Pool ID is invalid or null
            /// </summary>
            public const int CLOUD_POOL_ID_INVALID = 12777;

            /// <summary>
            /// Cloud Pool does not exist
            /// </summary>
            public const int CLOUD_POOL_NOT_EXISTS = 12778;

            /// <summary>
            /// Cloud Pool delete failed
            /// </summary>
            public const int CLOUD_POOL_DELETE_FAILED = 12779;

            /// <summary>
            /// Cloud Pool psedo client id is invalid
            /// </summary>
            public const int CLOUD_POOL_PSEUDOCLIENT_INVALID = 12780;

            /// <summary>
            /// Cloud Pool deletion failed because some index pool is associated to this cloud pool
            /// </summary>
            public const int CLOUD_POOL_DELETE_FAILED_WITH_INDEXSERVER_MAP = 12781;

            /// <summary>
            /// HAC cluster create failed
            /// </summary>
            public const int HAC_CLUSTER_CREATION_FAILED = 12791;

            /// <summary>
            /// HAC cluster operation failed
            /// </summary>
            public const int HAC_CLUSTER_OPERATION_FAILED = 12792;

            /// <summary>
            /// HAC cluster name already exists
            /// </summary>
            public const int HAC_CLUSTER_NAME_ALREADY_EXISTS = 12793;

            /// <summary>
            /// HAC cluster DB creation failed
            /// </summary>
            public const int HAC_CLUSTER_CREATION_DB_FAILURE = 12794;

            /// <summary>
            /// HAC cluster information is incomplete
            /// </summary>
            public const int HAC_CLUSTER_INFO_INCOMPLETE = 12795;

            /// <summary>
            /// HAC cluster display name is invalid or null
            /// </summary>
            public const int HAC_CLUSTER_DISPLAYNAME_INVALID = 12796;

            /// <summary>
            /// HAC cluster ID is invalid or null
            /// </summary>
            public const int HAC_CLUSTER_ID_INVALID = 12797;

            /// <summary>
            /// HAC cluster does not exist
            /// </summary>
            public const int HAC_CLUSTER_NOT_EXISTS = 12798;

            /// <summary>
            /// HAC cluster delete failed
            /// </summary>
            public const int HAC_CLUSTER_DELETE_FAILED = 12799;

            /// <summary>
            /// HAC cluster psedo client id is invalid
            /// </summary>
            public const int HAC_CLUSTER_PSEUDOCLIENT_INVALID = 12800;

            /// <summary>
            /// HAC cluster deletion failed because some index pool is associated to this HAC cluster
            /// </summary>
            public const int HAC_CLUSTER_DELETE_FAILED_WITH_INDEXSERVER_MAP = 12801;

            /// <summary>
            /// HAC Election port already in use
            /// </summary>
            public const int HAC_ELECTION_PORTNO_INUSE = 12802;

            /// <summary>
            /// HAC data port already in use
            /// </summary>
            public const int HAC_DATA_PORTNO_INUSE = 12803;

            /// <summary>
            /// HAC listner port already in use
            /// </summary>
            public const int HAC_LISTINER_PORTNO_INUSE = 12804;

            /// <summary>
            /// HAC server start failed
            /// </summary>
            public const int HAC_SERVICE_START_FAILED = 12805;

            /// <summary>
            /// HAC server stop failed
            /// </summary>
            public const int HAC_SERVICE_STOP_FAILED = 12806;

            /// <summary>
            /// Multi Node cloud has embedded ZK on Data Coordinator Node.
            /// </summary>
            public const int EMBEDDED_ZK_MULTINODE = 12811;

            /// <summary>
            /// ZK info missing on the request
            /// </summary>
            public const int ZK_INFO_NOT_PROVIDED = 12812;

            /// <summary>
            /// mutliple zk info provided
            /// </summary>
            public const int MULTIPLE_ZK_INFO_PROVIDED = 12813;

            /// <summary>
            /// invalid/missing cloud id
            /// </summary>
            public const int ZK_CLOUD_ID_INVALID = 12814;

            /// <summary>
            /// Missing server info
            /// </summary>
            public const int ZK_NODE_INFO_NOT_PROVIDED = 12815;

            /// <summary>
            /// inalid/missing port no
            /// </summary>
            public const int ZK_NODE_PORTNO_INVALID = 12816;

            /// <summary>
            /// invalid/missing server name
            /// </summary>
            public const int ZK_NODE_SERVER_NAME_INVALID = 12817;

            /// <summary>
            /// Missing Zk server list
            /// </summary>
            public const int MULTI_NODE_ZK_CLUSTER_NOT_PROVIDED = 12818;

            /// <summary>
            /// MediaAgent is offline
            /// </summary>
            public const int MEDIAAGENT_OFFLINE = 12850;
        }
        #endregion

        #region COMMON ERROR CODES

        /// <summary>
        /// Error Codes for all the common error failures
        /// </summary>
        public struct COMMON_ERROR_CODES
        {
            /// <summary>
            /// Error in case of invalid or unexpected values
            /// </summary>
            public const int INVALID_INPUT = 1001;

            /// <summary>
            /// Error in case of value not found in search
            /// </summary>
            public const int VALUE_NOT_FOUND = 1002;

            /// <summary>
            /// Exception
            /// </summary>
            public const int UNKNOWN_EXCEPTION = 1003;

            /// <summary>
            /// Error connecting
            /// </summary>
            public const int CONNECTION_PROBLEM = 1004;

            /// <summary>
            /// SQL Exception
            /// </summary>
            public const int UNKNOWN_SQL_ERROR = 1005;

            /// <summary>
            /// Invalid User
            /// </summary>
            public const int INVALID_USER = 1006;

            /// <summary>
            /// Failed to submit job to queue manager
            /// </summary>
            public const int FAILED_TO_SUBMIT_JOB = 1007;

            /// <summary>
            /// Returning as Quits are set
            /// </summary>
            public const int QUIT_FLAG_SET_RETURNING = 1008;

            /// <summary>
            /// Http transmission error
            /// </summary>
            public const int HTTP_TRANSMISSION_ERROR = 1009;

            /// <summary>
            /// Http security error
            /// </summary>
            public const int HTTP_SECURITY_ERROR = 1010;

            /// <summary>
            /// Unknown http error
            /// </summary>
            public const int UNKNOWN_HTTP_ERROR = 1011;

            /// <summary>
            /// Invalid operation type
            /// </summary>
            public const int INVALID_OPERATION_TYPE = 1012;

            /// <summary>
            /// If the server currently has any problem serving the request
            /// </summary>
            public const int INTERNAL_SERVER_PROBLEM = 1013;

            /// <summary>
            /// Invalid AD User
            /// </summary>
            public const int INVALID_AD_USER = 1014;

            /// <summary>
            /// Any operation or method completed with error
            /// </summary>
            public const int COMPLETED_WITH_ERROR = 1015;

            /// <summary>
            /// File Handle exception
            /// </summary>
            public const int FILE_HANDLE_ERROR = 1015;
        }
        #endregion //COMMON ERROR CODES

        #region CONTAINER ACCESS ERROR CODES

        /// <summary>
        /// Container access errors
        /// </summary>
        public struct CONTAINER_ACCESS_ERROR_CODES
        {
            /// <summary>
            /// No container view access
            /// </summary>
            public const int CONTAINER_VIEW_RESTRICTED = 4001;

            /// <summary>
            ///No Container delete access
            /// </summary>
            public const int CONTAINER_DELETE_RESTRICTED = 4002;

            /// <summary>
            /// No Container edit access
            /// </summary>
            public const int CONTAINER_EDIT_RESTRICTED = 4003;

            /// <summary>
            /// No restore access
            /// </summary>
            public const int CONTAINER_RESTORE_RESTRICTED = 4004;

            /// <summary>
            /// No delete access
            /// </summary>
            public const int CONTAINER_DELETE_DISALLOWED = 4005;
        }
        #endregion

        #region CONTAINER OPERATION ERROR CODES

        /// <summary>
        /// Add Operation errors
        /// </summary>
        public struct CONTAINER_OPERATION_ERROR_CODES
        {
            /// <summary>
            /// Add Container Error
            /// </summary>
            public const int CONTAINER_ADD_OPERATION = 4501;

            /// <summary>
            /// Delete Container Error
            /// </summary>
            public const int CONTAINER_DELETE_OPERATION = 4502;

            /// <summary>
            /// Get container Error
            /// </summary>
            public const int CONTAINER_GET_OPERATION = 4503;

            /// <summary>
            /// Update container error
            /// </summary>
            public const int CONTAINER_UPDATE_OPERATION = 4504;

            /// <summary>
            /// Container Object Null
            /// </summary>
            public const int CONTAINER_OBJECT_NULL = 4505;

            /// <summary>
            /// Container operation null
            /// </summary>
            public const int CONTAINER_OPERATION_NULL = 4506;

            /// <summary>
            /// Add container limit
            /// </summary>
            public const int CONTAINER_ADD_OPERATION_LIMIT = 4507;

            /// <summary>
            /// A Library by the same name exists already
            /// </summary>
            public const int CONTAINER_ALREADY_EXISTS = 4508;

            /// <summary>
            /// No Container Rights
            /// </summary>
            public const int NO_CONTAINER_RIGHTS = 4509;

            /// <summary>
            /// Delete items in Container Error
            /// </summary>
            public const int CONTAINER_ITEMS_DELETE_OPERATION = 4510;

            /// <summary>
            /// Cache Delete Container Error
            /// </summary>
            public const int CACHE_DELETE_OPERATION = 4511;

            /// <summary>
            /// Get Items From Container Error
            /// </summary>
            public const int CONTAINER_GET_ITEMS_OPERATION_FAILED = 4512;

            /// <summary>
            /// Add Items To Container Error
            /// </summary>
            public const int CONTAINER_ADD_ITEMS_OPERATION_FAILED = 4513;

            /// <summary>
            /// Delete Items From Container Error
            /// </summary>
            public const int CONTAINER_DELETE_ITEMS_OPERATION_FAILED = 4514;

            /// <summary>
            /// Results given are less than the original hit count
            /// </summary>
            public const int CONTAINER_ADDED_LESS_ITEMS_THAN_ORIGINAL_HITS = 4515;

            /// <summary>
            /// Add container items error due to error in one/more search server
            /// </summary>
            public const int CONTAINER_ADD_ITEMS_OPERATION_SEARCH_SERVER_ERROR = 4516;

            /// <summary>
            /// Container not migrated
            /// </summary>
            public const int CONTAINER_NOT_MIGRATED = 4517;

            /// <summary>
            /// Container cloud not found
            /// </summary>
            public const int CONTAINER_CLOUD_NOT_FOUND = 4518;

            /// <summary>
            /// Containers only for Cloud(cleanup failed)
            /// </summary>
            public const int CONTAINER_CLEANUP_FAILED = 4519;

            /// <summary>
            /// Failed To Analyze Data
            /// </summary>
            public const int FAILED_TO_ANALYSE_DATA = 4520;
        }
        #endregion

        #region CONTAINER VIEW OPERATION ERROR CODES

        /// <summary>
        /// Container View errors
        /// </summary>
        public struct CONTAINER_VIEW_ERROR_CODES
        {
            /// <summary>
            /// Contaner view already exists
            /// </summary>
            public const int CONTAINER_VIEW_ALREADY_EXISTS = 4600;

            /// <summary>
            /// Error saving container view
            /// </summary>
            public const int CONTAINER_VIEW_SAVE_ERROR = 4601;
        }
        #endregion

        #region CUSTOME CVEVENTS ERROR CODE

        /// <summary>
        /// Custome Errors for the Events handling 
        /// </summary>
        public struct CUSTOM_ERROR_CODE
        {
            //-------------------- FOR CI-OPERATIONS -------------------------------------------
            #region FOR CI-OPERATIONS

            /// <summary>
            /// Error for JOB ID and CONT NAME
            /// </summary>
            public const int JOB_ID_CONT_NAME = 9901;

            /// <summary>
            /// App Mgr Close Case Error
            /// </summary>
            public const int APP_MGR_CLOSE_CASE_SERVER_ERROR = 9902;

            /// <summary>
            /// App Mgr Run Job Server Error
            /// </summary>
            public const int APP_MGR_RUN_JOB_SERVER_ERROR = 9903;

            /// <summary>
            /// App Mgr Delete Case Server Error
            /// </summary>
            public const int APP_MGR_DELETE_CASE_SERVER_ERROR = 9904;

            /// <summary>
            /// App Mgr Save Case Server Error
            /// </summary>
            public const int APP_MGR_SAVE_CASE_SERVER_ERROR = 9905;

            /// <summary>
            /// Schedule Case Job Server Error
            /// </summary>
            public const int APP_MGR_SCHEDULE_CASE_JOB_SERVER_ERROR = 9906;

            /// <summary>
            /// The journal cannot be deleted since there are still archive jobs running on it
            /// </summary>
            public const int ACTIVE_JOBS_RUNNING_FOR_JOURNAL = 9907;

            /// <summary>
            /// The filesystem cannot be deleted since there are still archive jobs running on it
            /// </summary>
            public const int ACTIVE_JOBS_RUNNING_FOR_FS = 9908;

            /// <summary>
            /// The mailbox cannot be deleted since there are still archive jobs running on it
            /// </summary>
            public const int ACTIVE_JOBS_RUNNING_FOR_MAILBOX = 9909;

            /// <summary>
            /// The reviewset cannot be deleted since there are still active cases on reviewset
            /// </summary>
            public const int ACTIVE_CASE_EXISTS_ON_REVIEWSET = 9910;

            /// <summary>
            /// A legal hold job is already running
            /// </summary>
            public const int LH_JOB_ALREADY_RUNNING = 9911;

            /// <summary>
            /// Admin Delete failed due to active Compliance Search operations
            /// </summary>
            public const int COMPLIANCE_SEARCH_ADMIN_DELETE = 9912;

            #endregion
        }
        #endregion

        #region CVEVENTS ERROR CODES
        /// <summary>
        /// Error codes for Event operation manager.
        /// </summary>
        public enum CVEVENTS_ERROR_CODES : int
        {
            /// <summary>
            /// Unsupported search filter.
            /// </summary>
            UNSUPPORTED_SEARCH_FILTER = 10501,

            /// <summary>
            /// Unable to fetch a list of providers configured for a domain.
            /// </summary>
            UNABLE_TO_FETCH_PROVIDER_LIST = 10502,

            /// <summary>
            /// Unable to connect to AD.
            /// </summary>
            UNABLE_TO_COMMUNICATE_WITH_AD = 10503,

            /// <summary>
            /// Unexpected error while processing a request for get domain details for LDAP.
            /// </summary>
            UNEXPECTED_ERROR_OCCURRED = 10504,

            /// <summary>
            /// Either an unexpected application error has occurred, or perhaps unsupported 
            /// or invalid argument. Error while creating event
            /// </summary>
            UNABLE_TO_CREATE_EVENT = 10505,

            /// <summary>
            /// Event Creator id Not Found
            /// </summary>
            EVENT_CREATOR_NOT_SPECIFIED = 10506,

            /// <summary>
            /// Event Title Not Found
            /// </summary>
            EVENT_TITLE_NOT_PROVIDED = 10507,

            /// <summary>
            /// Event Description Not Found
            /// </summary>
            EVENT_DESCRIPTION_NOT_PROVIDED = 10508,

            /// <summary>
            /// Event Schedule Time Not Found
            /// </summary>
            EVENT_SCHEDULE_TIME_NOT_PROVIDED = 10509,

            /// <summary>
            /// Event Expiry time not specified
            /// </summary>
            EVENT_EXPIRY_TIME_NOT_SPECIFIED = 10510,

            /// <summary>
            /// Event XML Not Valid
            /// </summary>
            EVENT_XML_NOT_VALID = 10511,

            /// <summary>
            /// Error in case no domains are configured on server
            /// </summary>
            DOMAIN_INFORMATION_EMPTY = 10512,

            /// <summary>
            /// Error in case the domain mentioned is not configured on server
            /// </summary>
            DOMAIN_NOT_FOUND = 10513,

            /// <summary>
            /// Unknown AD User name or Unknown AD User email.
            /// </summary>
            INVALID_OR_UNKNOWN_USER = 10514,

            /// <summary>
            /// AD user credentials supplied are invalid. Please connect as a valid AD user.
            /// </summary>
            AD_AUTHENTICATION_FAILED = 10515,

            /// <summary>
            /// Unknown event id supplied .
            /// </summary>
            EVENT_ID_NOT_FOUND = 10516,

            /// <summary>
            /// User GUID not provided
            /// </summary>
            USER_GUID_NOT_PROVIDED = 10517,

            /// <summary>
            /// Event ID is invalid or empty or other required information is not supplied.
            /// </summary>
            EVENT_ID_NOT_PROVIDED = 10518,

            /// <summary>
            /// The user is not authorised to respond to the event
            /// </summary>
            USER_NOT_AUTHORIZED_TO_RESPOND = 10519,

            /// <summary>
            /// User does not have rights to edit event
            /// </summary>
            USER_NOT_AUTHORIZED_TO_EDIT = 10520,

            /// <summary>
            /// User activity on event is reset because user not responded to the event
            /// </summary>
            STALE_EVENT_ACTIVITY = 10521,

            /// <summary>
            /// request is empty
            /// </summary>
            EVENT_REQUEST_EMPTY = 10522,

            /// <summary>
            /// Participant Q Id Not Provided
            /// </summary>
            Q_ID_OR_PARTICIPANT_ID_NOT_PASSED = 10523,

            /// <summary>
            /// Event Image not specified
            /// </summary>
            EVENT_IMAGE_NOT_SPECIFIED = 10524,

            /// <summary>
            /// Unable to update Event image File Name
            /// </summary>
            UNABLE_TO_UPDATE_IMAGE_FILE_NAME = 10525,

            /// <summary>
            /// Event response is empty
            /// </summary>
            EVENT_RESPONSE_EMPTY = 10526,

            /// <summary>
            /// Event Participant not supplied 
            /// </summary>
            EVENT_PARTICIPANT_NOT_PROVIDED = 10527,

            /// <summary>
            /// Event Doesn't Exist
            /// </summary>
            EVENT_NOT_EXIST = 10528,

            /// <summary>
            /// Participant Last Time Responded Time Not Found
            /// </summary>
            EVENT_PARTICIPANT_RESPOND_TIME_NOT_PROVIDED = 10529,

            /// <summary>
            /// Event Draft Not Specified
            /// </summary>
            EVENT_DRAFT_NOT_SPECIFIED = 10530,

            /// <summary>
            /// Event Schedule End Time Not Found
            /// </summary>
            EVENT_SCHEDULE_END_TIME_NOT_PROVIDED = 10531,

            /// <summary>
            /// Event Guest Not Specified
            /// </summary>
            EVENT_GUEST_NOT_SPECIFIED = 10532,

            /// <summary>
            /// Failed to Get server Mail Details
            /// </summary>
            EVENT_FAILED_TO_GET_SERVER_MAIL_DETAIL = 10533,

            /// <summary>
            /// Failed to reset old details
            /// </summary>
            EVENT_FAILED_TO_RESET_OLD_DETAILS = 10534,

            /// <summary>
            /// Mail Id Not Passed
            /// </summary>
            EVENT_MAIL_ID_NOT_PASSED = 10535,

            /// <summary>
            /// GetOrUpdate MailContent Failed
            /// </summary>
            EVENT_MAIL_CONTENT_OPERATION_FAILED = 10536,

            /// <summary>
            /// MailContent does not exist
            /// </summary>
            EVENT_MAIL_CONTENT_NOT_EXIST = 10537,

            /// <summary>
            /// Operation done successfully
            /// </summary>
            EVENT_OPERATION_SUCCESS = 10538,

            /// <summary>
            /// Failed to Send Event Mail
            /// </summary>
            FAILED_TO_SEND_MAIL = 10539,

            /// <summary>
            /// Event Type Not Specified
            /// </summary>
            EVENT_TYPE_NOT_SPECIFIED,

            /// <summary>
            /// group name not provided for the new group
            /// </summary>
            GROUP_NAME_NOT_PROVIDED,

            /// <summary>
            /// Group Type not specified
            /// </summary>
            GROUP_TYPE_NOT_SPECIFIED,

            /// <summary>
            /// Group XML Not Valid
            /// </summary>
            GROUP_XML_NOT_VALID,

            /// <summary>
            /// User details not couldnt be retrieved from user id supplied
            /// </summary>
            USER_DETAILS_NOT_VALID,


            /// <summary>
            /// Group id not supplied .
            /// </summary>
            GROUP_ID_NOT_PROVIDED,

            /// <summary>
            /// No such group exists to delete
            /// </summary>
            GROUP_NOT_FOUND_TO_DELETE,

            /// <summary>
            /// request is empty
            /// </summary>
            GROUP_REQUEST_EMPTY,

            /// <summary>
            /// Unable to delete group
            /// </summary>
            UNABLE_TO_DELETE_GROUP,

            /// <summary>
            /// Unknown group id supplied .
            /// </summary>
            GROUP_ID_NOT_FOUND,

            /// <summary>
            /// New notification not found
            /// </summary>
            NO_NEW_NOTIFICATIONS,

            /// <summary>
            /// User details not supplied 
            /// </summary>
            USER_REQUEST_EMPTY,

            /// <summary>
            /// Response not found 
            /// </summary>
            NO_RESPONSE_FOUND
        }

        #endregion

        #region DataCube_Job

        /// <summary>
        /// Error Codes for all the exceptions related to DataCube job processing
        /// </summary>
        public struct DATACUBE_JOB_ERROR_CODE
        {
            /// <summary>
            /// Error code when Task creation fails.
            /// </summary>
            public const int TASK_CREATION_FAILURE = 15601;
        }
        #endregion

        #region DataSource specific Routes

        /// <summary>
        /// Error Codes for all the exceptions related to Manage Routing of the Search Nodes/Clients
        /// </summary>
        public struct DATASOURCE_ROUTES_ERROR_CODE
        {
            /// <summary>
            /// Error code when Routing keys are not updated for all the nodes.
            /// </summary>
            public const int ROUTE_UPDATE_FAILED_FOR_NODES = 15701;
        }
        #endregion

        #region DATA SERVICE ERROR CODES

        /// <summary>
        /// Error codes for Data Service
        /// </summary>
        public struct DATA_SERVICE_ERROR_CODES
        {
            /// <summary>
            /// The data service codes occupy the 2200–2209 block, one number per failure and in
            /// declaration order.
            /// </summary>
            public const int STRUCT_UNDEFINED = 2200;

            /// <summary>
            /// Reported when no handler is defined for the requested operation. It follows the
            /// struct code by one.
            /// </summary>
            public const int HANDLER_UNDEFINED = 2201;

            /// <summary>
            /// Reported when the CI server list cannot be populated.
            /// </summary>
            public const int POPULATE_CI_SERVER_FAILED = 2202;

            /// <summary>
            /// Reported when the container list cannot be populated.
            /// </summary>
            public const int POPULATE_CONTAINERS_FAILED = 2203;

            /// <summary>
            /// Reported when the search parameters cannot be populated. The identifier is spelled
            /// as it stands, and callers reference it by that spelling.
            /// </summary>
            public const int POPULATE_SEARCH_PARAMTERS_FAILED = 2204;

            /// <summary>
            /// Reported when the delegate list cannot be populated. The empty-delegates case has
            /// its own code next.
            /// </summary>
            public const int POPULATE_DELEGATES_FAILED = 2205;

            /// <summary>
            /// Reported when population succeeded but returned no delegates. Keep it distinct from
            /// the failure code above so callers can tell an empty result from an error.
            /// </summary>
            public const int NO_DELEGATES = 2206;

            /// <summary>
            /// Reported when the entity list cannot be populated.
            /// </summary>
            public const int POPULATE_ENTITIES_FAILED = 2207;

            /// <summary>
            /// Reported when the custom preference cannot be populated.
            /// </summary>
            public const int POPULATE_CUSTOM_PREFERENCE_FAILED = 2208;

            /// <summary>
            /// Reported when the user preference cannot be populated. This is the last code in the
            /// 2200 block.
            /// </summary>
            public const int POPULATE_USER_PREFERENCE_FAILED = 2209;
        }
        #endregion

        #region DOWNLOADCENTER ERROR CODES

        /// <summary>
        /// error codes for download center activity.
        /// </summary>
        public enum DOWNLOAD_CENTER_CONFIG_ERROR_CODES : int
        {

            /// <summary>
            /// Search server not found for the  client
            /// </summary>
            SEARCH_SERVER_NOT_FOUND_FOR_CLIENT = 10401,

            /// <summary>
            /// Search server not reachable
            /// </summary>
            SEARCH_SERVER_NOT_REACHABLE,

            /// <summary>
            /// Unable to fetch download center repository count.
            /// </summary>
            UNABLE_TO_FETCH_REPOSITORY_COUNT,

            /// <summary>
            /// Unable to fetch the package count.
            /// </summary>
            UNABLE_TO_FETCH_PACKAGE_COUNT,

            /// <summary>
            /// Unable to fetch the status of downloadCenter config operation for this client.
            /// </summary>
            UNABLE_TO_FETCH_DOWNLOADCENTER_CONFIG_STATUS_FOR_CLIENT,

            /// <summary>
            /// Unable to save Repository in the DB
            /// </summary>
            UNABLE_TO_SAVE_REPOSITORY,

            /// <summary>
            /// Unable to save or update analytics engine info in the DB.
            /// </summary>
            UNABLE_TO_SAVE_ANALYTICS_ENGINE_INFO,

            /// <summary>
            /// Unbale to start analytics engine service
            /// </summary>
            UNBALE_TO_START_ANALYTICS_SERVICE,

            /// <summary>
            /// unbale to stop analytics engine service
            /// </summary>
            UNBALE_TO_STOP_ANALYTICS_SERVICE,

            /// <summary>
            /// An invalid index file location found, to fix this check the server properties of search server, index file location is not found.
            /// </summary>
            INVALID_INDEX_LOCATION_OR_PORT_NUMBER_FOUND,

            /// <summary>
            /// Invalid operation type
            /// </summary>
            INVALID_OPERATION_TYPE,

            /// <summary>
            /// Invalid client id supplied
            /// </summary>
            INVALID_CLIENT_ID,

            /// <summary>
            /// Invalid repository id supplied
            /// </summary>
            INVALID_REPOSITORY_ID,

            /// <summary>
            /// Invalid attriburte id supplied for update client property.
            /// </summary>
            INVALID_ATTRIBUTE,

            /// <summary>
            /// Unable to import the packages into database for analytics.
            /// </summary>
            UNABLE_TO_IMPORT_PACKAGES,

            /// <summary>
            /// Unable to fetch client id for given search service
            /// </summary>
            UNABLE_TO_FETCH_CLIENT_ID,

            /// <summary>
            /// There is cloud for the given client already
            /// </summary>
            CLOUD_ALREADY_EXISTS_FOR_CLIENT,

            /// <summary>
            /// A repository with same name exists already.
            /// </summary>
            REPOSITORY_ALREADY_EXISTS,

            /// <summary>
            /// Repository name is empty or invalid
            /// </summary>
            INVALID_EMPTY_REPOSITORY_NAME,

            /// <summary>
            /// Repository type is variable can be defaultPublicRepo, New public or private.
            /// </summary>
            INVALID_REPOSITORY_TYPE,

            /// <summary>
            /// The creator and modifier can not be null or empty.
            /// </summary>
            EMPTY_CREATOR_OR_MODIFIER_USER,

            /// <summary>
            /// The network shared path must be specified.
            /// </summary>
            EMPTY_NWK_REPOSITORY_PATH,

            /// <summary>
            /// The user name and password must be specified.
            /// </summary>
            EMPTY_NWK_REPOSITORY_USER_CRED,

            /// <summary>
            /// Unable to configure analytics engine.
            /// </summary>
            UNABLE_TO_CONFIGURE_ANALYTICS_ENGINE,

            /// <summary>
            /// Analytics role not enabled on particular client
            /// </summary>
            ANALYTICS_ROLE_NOT_ENABLED_ON_CLIENT,

            /// <summary>
            /// Unable to validate network share access rights for the supplied user for the given path.
            /// </summary>
            UNABLE_TO_VALIDATE_NETWORK_SHARE_ACCESS_RIGHTS,

            /// <summary>
            /// Network share path invalid or not reachable.
            /// </summary>
            NETWORK_SHARE_PATH_INVALID_OR_NOT_REACHABLE,

            /// <summary>
            /// Supplied securityAssociations can not be empty or null
            /// </summary>
            EMPTY_USER_OR_GROUP_SIDS,
        }

        #endregion

        #region DownloadCenter_ReadMe
        /// <summary>
        /// Error Codes for all the exceptions from DownloadCenter README operations
        /// </summary>
        public struct DOWNLOAD_CENTER_README_ERROR_CODES
        {
            /// <summary>
            /// Repository not found in DB
            /// </summary>
            public const int README_REPOSITORY_NOT_FOUND_IN_DB = 11550;

            /// <summary>
            /// No remote ReadMe file is present or We dont have sufficient right to access it
            /// </summary>
            public const int REMOTE_README_NOT_FOUND_OR_INSUFFICIENT_RIGHTS = 11551;

            /// <summary>
            /// Unable to read the remote Readme file for Repo
            /// </summary>
            public const int REMOTE_README_UNABLE_TO_READ = 11552;

            /// <summary>
            /// Unable to copy the ReadMe file of the repo
            /// </summary>
            public const int REMOTE_README_UNABLE_TO_COPY = 11553;

            /// <summary>
            /// Preview cannot be provided since the preview file is not present in the local ReadMe Repo. New ReadMe files might not be available for preview.
            /// </summary>
            public const int PREVIEW_LOCAL_README_NOT_FOUND = 11554;

            /// <summary>
            /// Unable to generate the preview file for the ReadMe.
            /// </summary>
            public const int PREVIEW_FILE_GENERATION_FAILED = 11555;

            /// <summary>
            /// Preview Indexing failed: Search server may be down or insufficient rights to create /modify files.
            /// </summary>
            public const int PREVIEW_INDEXING_FAILED = 11556;

            /// <summary>
            /// Preview generation failed.
            /// </summary>
            public const int PREVIEW_GENERATION_FAILED = 11557;

            /// <summary>
            /// File size exceeds the limit 
            /// </summary>
            public const int README_FILE_SIZE_EXCEEDS_LIMIT = 11558;

            /// <summary>
            /// Preview Generation failed since the search engine or the previewer info could not be fetched
            /// </summary>
            public const int PREVIEW_ENGINE_INFO_NOT_FOUND = 11559;

            /// <summary>
            /// Preview Generation failed as the Search engine timeout
            /// </summary>
            public const int PREVIEW_ENGINE_TIMEOUT = 11560;

            /// <summary>
            /// Preview which is not found in index.
            /// </summary>
            public const int PREVIEW_NOT_FOUND_IN_INDEX = 11561;

            /// <summary>
            /// Failed to Fetch ReadMe Preview due to Unknown Error
            /// </summary>
            public const int FETCH_PREVIEW_FAILED_UNKNOWN_ERROR = 11562;

            /// <summary>
            /// API was tried on Incorrect web server. API mapped for this. operation only or other way around 
            /// </summary>
            public const int PREVIEW_API_FOR_INCORRECT_WEBSERVER = 11563;

            /// <summary>
            /// Preview Generation didnt complete on time
            /// </summary>
            public const int PREVIEW_GENERATION_TIMED_OUT = 11564;

            /// <summary>
            /// Null or Empty readme repository
            /// </summary>
            public const int README_REPOSITORY_NULL_EMPTY = 11565;

            /// <summary>
            /// Null or Empty readme local repository
            /// </summary>
            public const int README_LOCATION_NULL_EMPTY = 11566;


            /// <summary>
            /// Null or Empty readme platform
            /// </summary>
            public const int README_PLATFORM_NULL_EMPTY = 11567;

            /// <summary>
            /// Failed to Delete ReadMe Preview due to Unknown Error
            /// </summary>
            public const int DELETE_PREVIEW_FAILED_UNKNOWN_ERROR = 11568;

            /// <summary>
            /// Failed to fetch the readme file.
            /// </summary>
            public const int UNABLE_TO_COPY_README = 11569;
        }
        #endregion

        #region DOWNLOAD FILE ERROR CODES

        /// <summary>
        /// Error codes for Download Center and Download File Service
        /// </summary>
        public struct DOWNLOAD_FILE_ERROR_CODES
        {
            /// <summary>
            /// Error in case of invalid or unexpected values
            /// </summary>
            public const int INVALID_INPUT = 5500;

            /// <summary>
            /// Error in case of value not found in search
            /// </summary>
            public const int VALUE_NOT_FOUND = 5501;

            /// <summary>
            /// Exception
            /// </summary>
            public const int UNKNOWN_EXCEPTION = 5502;

            /// <summary>
            /// Few deleted files couldn't be deleted physically
            /// </summary>
            public const int FEW_FILES_NOT_DELETED = 5503;

            /// <summary>
            /// Download request's name already exists
            /// </summary>
            public const int DOWNLOAD_NAME_ALREADY_EXISTS = 5504;

            /// <summary>
            /// EML Output is not found in the Source Path
            /// </summary>
            public const int EML_OUTPUT_NOT_FOUND = 5505;

            /// <summary>
            /// EML Conversion Failed
            /// </summary>
            public const int EML_CONVERSION_FAILED = 5506;

            /// <summary>
            /// Missing input parameters for export search impl
            /// </summary>
            public const int CVEXPORTSEARCH_MISSING_INPUT_PARAMS = 5507;

            /// <summary>
            /// A stub got restored instead of the actual data during export
            /// </summary>
            public const int STUB_RESTORED_INSTEAD_OF_DATA = 5508;

            /// <summary>
            /// An unauthorized download/ restore was attempted
            /// </summary>
            public const int UNAUTHORIZED_DOWNLOAD_ATTEMPT = 5509;
        }
        #endregion

        #region EDISCOVER ERROR CODES

        ///<summary>
        /// Error codes for EDISCOVER
        /// </summary>
        public struct EDISCOVERY_ERROR_CODE
        {
            /// <summary>
            /// Failed to connect to Network Share 
            /// <\summary>
            public const int FAILED_TO_CONNECT_TO_NETWORK_SHARE_RESOURCE = 15101;

            /// <summary>
            /// Cloud App configuration is missing 
            /// <\summary>
            public const int NO_CLOUD_APP_CONFIG = 15102;

            /// <summary>
            /// Appplication associated to cloud not found.
            /// <\summary>
            public const int NO_CLOUD_APP_CONTENT = 15103;

            /// <summary>
            /// Application configuration is not provided 
            /// <\summary>
            public const int INVALID_CLOUD_APP_CONFIG = 15104;

            /// <summary>
            /// No Subclient Found 
            /// <\summary>
            public const int NO_SUBCLIENT = 15105;

            /// <summary>
            /// No Subclient Associated with this Client
            /// <\summary>
            public const int NO_SUBCLIENT_ASSOCIATED = 15106;

            /// <summary>
            /// Failed to create Subclient 
            /// <\summary>
            public const int FAILED_TO_CREATE_SUBCLIENT = 15107;

            /// <summary>
            /// Failed to associate Subclient 
            /// <\summary>
            public const int FAILED_TO_ASSOCIATE_SUBCLIENT = 15108;

            /// <summary>
            /// Failed to get application association list 
            /// <\summary>
            public const int FAILED_TO_GET_APPS_BACKUP_SET = 15109;

            /// <summary>
            /// Failed to get application subclient list 
            /// <\summary>
            public const int FAILED_TO_GET_APPS_BACKUP_SET_CONTENT = 15110;

            /// <summary>
            /// user not found in Datasource mailbox 
            /// <\summary>
            public const int EMPTY_USER_MAILBOX = 15111;

            /// <summary>
            /// Failed to get Target URL 
            /// <\summary>
            public const int FAILED_TO_GET_TARGET_URL = 15112;

            /// <summary>
            /// Failed to get Source URL 
            /// <\summary>
            public const int FAILED_TO_GET_SOURCE_URL = 15113;

            /// <summary>
            /// Failed to associate Client  
            /// <\summary>
            public const int FAILED_TO_ASSOCIATE_CLIENT = 15114;

            /// <summary>
            /// Failed To Get Associated Entities
            /// </summary>
            public const int FAILED_TO_GET_ASSOCIATED_ENTITIES = 15115;

            /// <summary>
            /// Failed To Get Data From AuditCore Entities
            /// </summary>
            public const int FAILED_TO_GET_DATA_FROM_AUDIT_CORE = 15116;
        }

        #endregion

        #region EML RESTORE XML ERROR CODES
        /// <summary>
        /// Error codes for Email Restore XML
        /// </summary>
        public struct EMAIL_RESTORE_XML_ERROR_CODE
        {
            /// <summary>
            /// Failed to get Job list
            /// </summary>
            public const int FAILED_TO_GET_JOB_LIST = 15501;

            /// <summary>
            /// No more request is allowed 
            /// </summary>
            public const int NO_MORE_REQUEST_ALLOWED = 15502;
        }
        #endregion

        #region ERASE DELETE ERROR CODES
        /// <summary>
        /// Error Codes for Erase and Delete operations
        /// </summary>
        public struct ERASE_DELETE_ERROR_CODES
        {
            /// <summary>
            /// End user Email Erase is disabled by admin
            /// </summary>
            public const int ENDUSER_EMAIL_ERASE_NOT_ENABLED = 10351;

            /// <summary>
            /// End user File Erase is disabled by admin
            /// </summary>
            public const int ENDUSER_FILE_ERASE_NOT_ENABLED = 10352;

            /// <summary>
            /// No apptype filter parameter passed in the request 
            /// </summary>
            public const int NO_APPTYPE_FILTER_PASSED_IN_INPUT = 10353;

            /// <summary>
            /// The apptype specified in the request is invalid or not supported 
            /// </summary>
            public const int INVALID_APPTYPE_PROVIDED = 10354;

            /// <summary>
            /// No Filesystem or Exchange mailbox or Exchange database selected for erase 
            /// </summary>
            public const int NO_APPTYPES_ALLOWED_FOR_ADMIN_DELETE = 10355;

            /// <summary>
            /// None of the item types selected for erase are valid 
            /// </summary>
            public const int INPUT_APPTYPES_NOT_ALLOWED_FOR_ADMIN_DELETE = 10356;

            /// <summary>
            /// No files or items were found for erase 
            /// </summary>
            public const int SELECTED_DOCUMENTS_NOT_FOUND_FOR_ADMIN_DELETE = 10357;

            /// <summary>
            /// Exchange journal cannot be erased
            /// </summary>
            public const int SERVER_NOT_SUPPORTED = 10358;

            /// <summary>
            /// The user doesn't have permission to erase the items 
            /// </summary>
            public const int USER_DELETE_PERMISSION_DENIED = 10359;

            /// <summary>
            /// Some of the selected items could not be erased 
            /// </summary>
            public const int DELETE_ON_SERVER_PARTIAL_SUCCESS = 10360;

            /// <summary>
            /// All of the selected items could not be erased 
            /// </summary>
            public const int DELETE_ON_SERVER_FAILED = 10361;

            /// <summary>
            /// The user selected a mixture of MBs and multi-instance DBs for erase
            /// </summary>
            public const int INVALID_DELETE_REQUEST = 10362;

            /// <summary>
            /// The user has no permission to erase some of the selected items 
            /// </summary>
            public const int USER_DELETE_PARTIAL_PERMISSION_DENIED = 10363;
        }
        #endregion

        #region ERM OPERATION ERROR CODES

        /// <summary>
        /// Error codes for ERM operations
        /// </summary>
        public struct ERM_OPERATIONS_ERROR_CODES
        {
            /// <summary>
            /// Error in case environment url is invalid
            /// </summary>
            public const int INVALID_URL = 6001;

            /// <summary>
            /// Permission denied
            /// </summary>
            public const int PERMISSION_DENIED = 6002;

            /// <summary>
            /// Record already exists
            /// </summary>
            public const int RECORD_ALREADY_EXISTS = 6003;

            /// <summary>
            /// Failed to add to default reviewset
            /// </summary>
            public const int ADD_TO_DEFAULT_REVIEW_SET_FAILED = 6004;

            /// <summary>
            /// Erm License is not present
            /// </summary>
            public const int ERM_LICENSE_NOT_EXISTS = 6005;

        }
        
        #endregion

        #region FAST SERVICE ERROR CODES

        /// <summary>
        /// Error codes for Fast Service Solr Services
        /// </summary>
        public struct FAST_SERVICE_ERROR_CODES
        {
            /// <summary>
            /// General error
            /// </summary>
            public const int FAST_SERVICE_FAILED = 9241;

            /// <summary>
            /// Both Request and response collections are null
            /// </summary>
            public const int FAST_SERVICE_PREPARE_FAILED = 9242;
        }
        #endregion

        #region FILE HANDLING ERROE CODES
        /// <summary>
        /// Error codes for File Common Helpers
        /// </summary>
        public struct FILE_COMMON_ERROR
        {
            /// <summary>
            /// The file or folder Path will be inaccessible for the User
            /// </summary>
            public const int FILE_UNAUTHORIZED_ACCESS = 10371;

            /// <summary>
            /// File Name can not contain  \/:*?<>|
            /// </summary>
            public const int FILE_NAME_INVALID = 10372;

            /// <summary>
            /// File Name can't be null
            /// </summary>
            public const int FILE_NAME_NULL = 10373;

            /// <summary>
            /// The file or folder Path is too long
            /// </summary>
            public const int FILE_PATH_TOO_LONG = 10374;

            /// <summary>
            /// The file or folder Path doesn't exist
            /// </summary>
            public const int FILE_PATH_DIR_NOT_FOUND = 10375;

            /// <summary>
            /// File Read/Write IO issues
            /// </summary>
            public const int FILE_IO_ERROR = 10376;

            /// <summary>
            /// File Not Found At Location - Delete or Replace
            /// </summary>
            public const int FILE_NOT_FOUND = 10377;
        }
        #endregion

        #region GEN OPERATION CODES

        /// <summary>
        /// Various codes representing the general operation codes
        /// </summary>
        public enum GEN_OPERATION_CODE : int
        {

            /// <summary>
            /// Error reading the core properties
            /// </summary>
            ERROR_READING_PROPERTIES = 10060,

            /// <summary>
            /// Insufficient input
            /// </summary>
            INSUFFICIENT_INPUT,

            /// <summary>
            /// unexpected error from service access layer
            /// </summary>
            UNEXPECTED_SERVICE_ERROR,

            /// <summary>
            /// unexpected error from db layer
            /// </summary>
            UNEXPECTED_DB_ERROR,

        }
        # endregion

        #region IMPORTINDEX ERROR CODES

        /// <summary>
        /// Error Codes for all the exceptions from import index operation.
        /// </summary>
        public struct IMPORTINDEX_ERROR_CODE
        {
            /// <summary>
            /// Failed to fetch destination server link .
            /// </summary>
            public const int FAILED_TO_FETCH_DESTINATION_SERVER = 15301;

            /// <summary>
            /// Failed to fetch source server link . 
            /// </summary>
            public const int FAILED_TO_FETCH_SOURCE_SERVER = 15302;

            /// <summary>
            /// Server is not supported for Import Index operation.
            /// </summary>
            public const int SERVER_NOT_SUPPORTED = 15303;

            /// <summary>
            /// Import index job failed or terminated in between
            /// </summary>
            public const int IMPORTINDEX_JOB_FAILED = 15304;
        }
        #endregion

        #region INDEXING ERROR CODES
        /// <summary>
        /// Error Codes for Indexing Service
        /// </summary>
        public struct INDEXING_ERROR_CODES
        {
            /// <summary>
            /// Create operation failed for the collection
            /// </summary>
            public const int COLLECTION_CREATE_OPERATION_FAILED = 12601;

            /// <summary>
            /// An existing collection with the same id exists.
            /// </summary>
            public const int COLLECTION_ALREADY_EXISTS = 12602;

            /// <summary>
            /// Editing of  solr schema failed
            /// </summary>
            public const int SCHEMA_EDIT_FAILED = 12605;

            /// <summary>
            /// Failed to sync db with solr config on a new solr server.
            /// </summary>
            public const int SYNC_DB_SOLR_CONF_FAILED = 12606;

            /// <summary>
            /// Operation to delete the collection failed
            /// </summary>
            public const int COLLECTION_DELETE_OPERATION_FAILED = 12607;

            /// <summary>
            /// Failed to add solrconfig to solrconfig.
            /// </summary>
            public const int SOLRCONFIG_EDIT_FAILED = 12608;

            /// <summary>
            /// Failed to synchronize the schema across solr nodes of the current core.
            /// </summary>
            public const int SCHEMA_SYNC_FAILED = 12609;

            /// <summary>
            ///  The system default fields cannot be deleted.
            /// </summary>
            public const int CANNOT_MODIFY_SYSTEM_DEFAULT_FIELDS = 12610;

            /// <summary>
            /// Unable to find the collection for search role.
            /// </summary>
            public const int ROLECOLLECTION_NOT_FOUND = 12611;

            /// <summary>
            /// Replication factor has exceeded the nodelist size.
            /// </summary>
            public const int REPLICATION_MORETHAN_NODELIST = 12612;
        }
        #endregion

        #region INDEXOPERATION ERROR CODES

        /// <summary>
        /// Error Codes for all the exceptions from Indexing operation.
        /// </summary>
        public struct INDEXOPERATION_ERROR_CODE
        {
            /// <summary>
            /// Failed to fetch file system path for index location directory. The operation requires source and destination index location to be on mounted drive.
            /// With no mounted drive , we are unable to perform the operation
            /// </summary>
            public const int INDEX_OPERATION_FAILED = 15401;

            /// <summary>
            /// Some of source index locations are moved to destination locations but some of the opertion is failed. Job is terminated in between.
            /// Please run the job again .
            /// </summary>
            public const int INDEX_OPERATION_PARTIAL_SUCCESS = 15402;

            /// <summary>
            /// Access denied to source Index Location or Destination Index location for job.
            /// </summary>
            public const int INDEX_OPERATION_PERMISSION_DENIED = 15403;

            /// <summary>
            /// Some of source index locations are moved to destination locations but some of the opertion is failed(for permission) or some is alredy exist. Job is terminated in between.
            /// Please run the job again after releasing permission issues.
            /// </summary>
            public const int INDEX_OPERATION_PARTIAL_PERMISSION_DENIED = 15404;
        }
        #endregion

        #region INDEX_SCALING_ERROR_CODE

        /// <summary>
        /// Error Codes for all the exceptions from Index Scaling operation.
        /// </summary>
        public struct INDEX_SCALING_ERROR_CODE
        {
            /// <summary>
            /// Invalid operation type for index scaling.
            /// </summary>
            public const int INVALID_OPERATION_TYPE = 15801;

            /// <summary>
            /// Failure in ping check for the server.        
            /// </summary>
            public const int PING_CHECK_FAILURE = 15802;

            /// <summary>
            /// Failure in fetching routing Info.        
            /// </summary>
            public const int ROUTING_INFO_FETCH_FAILURE = 15803;

            /// <summary>
            /// Failure in updating of the Routing info.
            /// </summary>
            public const int ROUTING_INFO_UPDATE_FAILURE = 15804;

            /// <summary>
            /// Failure in commit operation during the index scaling.
            /// </summary>
            public const int COMMIT_OPERATION_FAILURE = 15805;

            /// <summary>
            /// Failure fetching the core info for scaling on the available servers.
            /// </summary>
            public const int CORE_INFO_FETCH_FAILURE = 15806;

            /// <summary>
            /// Failure in core manipulation operations.
            /// </summary>
            public const int CORE_MANIPULATION_FAILURE = 15807;

            /// <summary>
            /// Failure in core creation.
            /// </summary>
            public const int CORE_CREATION_FAILURE = 15808;

            /// <summary>
            /// Returned if an index is encountered as Faulty during Index Scaling.
            /// </summary>
            public const int FAULTY_CORE_INDEX = 15809;

            /// <summary>
            /// Faild to perform the job stats sync for index scaling.
            /// </summary>
            public const int STATS_SYNC_FAILED = 15810;
        }
        #endregion

        #region INDEX_SERVER_STATS_ERROR_CODE

        /// <summary>
        /// Error Codes for all the exceptions from Index Server stats operation.
        /// </summary>
        public struct INDEX_SERVER_STATS_ERROR_CODE
        {
            /// <summary>
            /// Failure in stats fetching.
            /// </summary>
            public const int STATS_FETCH_FAILURE = 15901;

            /// <summary>
            /// Faild to save the stats to the database.
            /// </summary>
            public const int STATS_DB_FAILURE = 15902;
        }
        #endregion

        #region JOBSTATUS ERROR CODES

        /// <summary>
        /// Error Codes for Job Status and Kill Job operation
        /// </summary>
        public struct JOB_STATUS_ERROR_CODES
        {
            /// <summary>
            /// Kill job failed due to error in communication with CVJobManager service
            /// </summary>
            public const int KILL_JOB_FAILED = 9221;
  
            /// <summary>
            /// Job not got submitted as Queue Manager is down.
            /// </summary>
            public const int FAILED_TO_SUBMIT_JOB = 9222;
        }
        #endregion

        #region LEGAL HOLD OPERATION ERROR CODES

        /// <summary>
        /// Error codes for Legal hold operations
        /// </summary>
        public struct LEGAL_HOLD_OPERATION_ERROR_CODES
        {
            /// <summary>
            /// SharePoint Not Exists
            /// </summary>
            public const int LH_SP_NOT_EXISTS = 5001;

            /// <summary>
            /// Legal Hold License Not Exists
            /// </summary>
            public const int LH_LICENSE_NOT_EXISTS = 5002;

            /// <summary>
            /// Restore Legal Hold Job Failed
            /// </summary>
            public const int LH_RESTORE_JOB_FAILED = 5003;

            /// <summary>
            /// Deletion of Legal hold is successfull either from inbox or from whole database
            /// </summary>
            public const int LH_DELETE_SUCCESSFULL = 5004;

            /// <summary>
            /// Deletion of Legal hold is unsuccessfull either from inbox or from whole database
            /// </summary>
            public const int LH_DELETE_FAILED = 5005;

            /// <summary>
            /// No Legal hold information is found for the specified inputs
            /// </summary>
            public const int LH_NO_LH_INFO_FOUND = 5006;

            /// <summary>
            /// No Legal hold Detail is found for the specified inputs
            /// </summary>
            public const int LH_NO_LH_DETAIL_FOUND = 5007;

            /// <summary>
            /// Legal hold unknown error
            /// </summary>
            public const int LH_UNKNOWN_ERROR = 5008;

            /// <summary>
            /// Create Legal hold Failed
            /// </summary>
            public const int LH_CREATE_LH_FAILED = 5009;

            /// <summary>
            /// Create Legal hold Failed due to duplicate name in specified client
            /// </summary>
            public const int LH_CREATE_LH_NAME_EXISTS = 5010;

            /// <summary>
            /// Create Legal hold Failed due to wrong retention date
            /// </summary>
            public const int LH_RETENTION_DATE_WRONG = 5011;

            /// <summary>
            /// Create Legal hold Failed due to wrong retention policy
            /// </summary>
            public const int LH_RETENTION_POL_WRONG = 5012;

            /// <summary>
            /// Update Legal hold Failed
            /// </summary>
            public const int LH_UPDATE_LH_FAILED = 5013;

            /// <summary>
            /// Get Legal hold items Failed
            /// </summary>
            public const int LH_GET_LH_ITEM_FAILED = 5014;

            /// <summary>
            /// A Legal hold job is already running for this client
            /// </summary>
            public const int LH_JOB_ALREADY_RUNNING = 5015;

            /// <summary>
            /// Obsolete method request
            /// </summary>
            public const int LH_CREATE_OBSOLETE  = 5016;

            /// <summary>
            /// Create Legal hold Failed - Create Legal Hold on UNC Backups not supported
            /// </summary>
            public const int LH_CREATE_ON_UNC_NOT_SUPPORTED = 5017;
        }
        #endregion

        #region LDAP AUTHENTICATION ERROR CODES

        /// <summary>
        /// Error Codes for LDAP Authentication
        /// </summary>
        public struct LN_AUTHENTICATION_ERROR_CODES
        {
            /// <summary>
            /// Invalid Service User Credentials
            /// </summary>
            public const int INVALID_SERVICE_USER_CREDENTIAL = 8501;

            /// <summary>
            /// Unknown Error
            /// </summary>
            public const int UNKNOWN_ERR = 8502;
        }
        #endregion

        #region LOGIN ERROR CODES

        /// <summary>
        /// Error Codes for Login
        /// </summary>
        public struct LOGIN_ERROR_CODES
        {
            /// <summary>
            /// The request is coming from SSO that disabled by the administrator
            /// </summary>
            public const int ERROR_SSO_DISABLED = 1111;

            
            /// <summary>
            /// The passed userName don't have the Error ERROR_NO_COMPLIANCE_RIGHT
            /// </summary>
            public const int ERROR_NO_COMPLIANCE_RIGHT = 1112;

            /// <summary>
            /// The passed userName don't have the Error ERROR_NO_ENDUSER_RIGHT
            /// </summary>
            public const int ERROR_NO_END_USER_RIGHT = 1113;

            /// <summary>
            /// Invalid Site name specified
            /// </summary>
            public const int ERROR_INVALID_SITE = 1114;

            /// <summary>
            /// Invalid Authentication type
            /// </summary>
            public const int ERROR_INVALID_AUTHENTICATION_TYPE = 1115;

            /// <summary>
            /// InvalidUserUserPassword error is thrown so that login UI falls back to old 8.1 based behavior. This error code is returned to login UI only 
            /// </summary>
            public const int INVALID_COMMCELL_LOGIN = 1116;

            /// <summary>
            /// Invalid domain user login error. This error code is returned to login UI only. 
            /// </summary>
            public const int INVALID_DOMAIN_LOGIN = 1117;

            /// <summary>
            /// There is no domain registered on server for domain login, return appropriate error
            /// </summary>
            public const int ERROR_NO_DOMAIN_REGISTERED = 1118;

            /// <summary>
            ///when the webserver query the commserv about the domain before a proper Server is registered for
            /// </summary>
            public const int ERROR_NAME_SERVER_NOT_REGISTERED = 1119;

            /// <summary>
            /// There is no compliance search process associated with the passed client as the given tenant
            /// </summary>
            public const int ERROR_NO_COMPLIANCE_LICENSE = 1120;

            /// <summary>
            /// There is no admin right for the supplied user which is essential to Index migration/scaling
            /// </summary>
            public const int ERROR_NO_ADMIN_RIGHT = 1121;

            /// <summary>
            /// There is a mismatch in the user guid for the AD user of the same name in different domains.
            /// </summary>
            public const int ERROR_MISMATCH_IN_AD_USERGUID = 1122;

            /// <summary>
            /// end user login not allowed for commcell login
            /// </summary>
            public const int ERROR_ENDUSER_NOTALLOWED_COMMCELL_LOGIN = 1123;

            /// <summary>
            /// user access cred is empty
            /// </summary>
            public const int ERROR_EMPTY_USER_CRED = 1124;

            /// <summary>
            /// The user is a domain user and the commcell does not authorize any domain user to login the user console
            /// </summary>
            public const int DOMAINS_UNAVILABLE = 1125;

            /// <summary>
            /// Return E_DDS_LOGIN_NOT_ALLOWED in case of DDS User
            /// </summary>
            public const int DDS_LOGIN_NOT_ALLOWED = 1126;

            /// <summary>
            /// Unknown Error condition.
            /// </summary>
            public const int ERROR_UNKNOWN = 1127;

            /// <summary>
            /// SSO is disabled for the domain entered by the user
            /// </summary>
            public const int SSO_DISABLED_DOMAIN = 1128;

            /// <summary>
            /// DDS User not Exist or either disabled.
            /// </summary>
            public const int DDS_USER_COULD_NOT_BE_VALIDATED = 1129;

            /// <summary>
            /// Error creating token during login
            /// </summary>
            public const int ERROR_CREATING_TOKEN = 1130;

            /// <summary>
            /// Account disabled
            /// </summary>
            public const int ERROR_ACCOUNT_DISABLED = 1131;

            /// <summary>
            /// Account Expired
            /// </summary>
            public const int ERROR_ACCOUNT_EXPIRED = 1132;

            /// <summary>
            /// Check email message appears before 2FA code is presented
            /// </summary>
            public const int TFA_CHECK_EMAIL = 1133;

            /// <summary>
            /// No email address configured before 2FA code is presented
            /// </summary>
            public const int TFA_NO_EMAIL = 1134;

            /// <summary>
            /// Account with the given email already exist
            /// </summary>
            public const int ERROR_LOGIN_MORE_THAN_ONE_ACCOUNT = 1135;

            /// <summary>
            /// no account for email address
            /// </summary>
            public const int ERROR_EMAIL_LOGIN_NO_ACCOUNT = 1136;

            /// <summary>
            /// Userinfo cannot be found.
            /// </summary>
            public const int ERROR_USERINFO_NOTFOUND = 1137;

            /// <summary>
            /// device id passed for session renewal does not match the device id stored in backend
            /// </summary>
            public const int DEVICE_ID_MISMATCH_FOR_SESSION_RENEWAL = 1138;

            /// <summary>
            /// token passed for session renewal is not yet expired
            /// </summary>
            public const int TOKEN_NOT_EXPIRED = 1139;

            /// <summary>
            /// token passed for session renewal is not in the set expected by backend
            /// </summary>
            public const int TOKEN_NOT_VALID_FOR_RENEWAL = 1140;

            /// <summary>
            /// token passed for session renewal is expired
            /// </summary>
            public const int TOKEN_EXPIRED_FOR_RENEWAL = 1141;

            /// <summary>
            /// backend is unable to process the request correctly
            /// </summary>
            public const int TOKEN_RENEWAL_PROCESSING_FAILED = 1142;

            /// <summary>
            /// backend does not have a copy of the token to proceed with session renewal
            /// </summary>
            public const int SESSION_NOT_FOUND_FOR_SESSION_RENEWAL = 1143;

            /// <summary>
            /// User account is locked
            /// </summary>
            public const int USER_ACCOUNT_LOCKED = 1145;

            /// <summary>
            /// Client signature does not match during session renewal
            /// </summary>
            public const int CLIENT_SIGNATURE_DO_NOT_MATCH = 1144;

            /// <summary>
            /// Accountid token for external login mismatch
            /// </summary>
            public const int INVALID_EXTERNAL_LOGIN = 1146;
            
            /// <summary>
            /// work as old 1147
            /// </summary>
            public const int PASSWORD_CHANGED_FOR_RENEWAL = 1147;

            /// <summary>
            /// RADIUS challenge prior to prompting for security  answers or 2-way authentication token entry, Indicates that the commcell is configured for RADIUS authentication
            /// </summary>
            public const int RADIUS_CHALLENGE = 1148;

            /// <summary>
            /// The web user is related to an online service account and they need to create their own install specific account
            /// </summary>
            public const int USER_HAS_LINKED_ACCOUNT = 1149;

            /// <summary>
            /// this error code should be returned to the EDGE client to request it to prompt for the alternate login methods
            /// </summary>
            public const int USER_REGULAR_LOGIN_DISABLED = 1150;

            /// <summary>
            /// The EDGE drive security key is missing
            /// </summary>
            public const int EDGE_DRIVE_SECURITY_KEY_MISSING = 1151;

            /// <summary>
            /// Unable to create organization user
            /// </summary>
            public const int UNABLE_TO_CREATE_ORGANIZATION_USER = 1152;

            /// <summary>
            /// Login Denied. User not valid for Impersonation
            /// </summary>
            public const int RESELLER_IMPERSONATION_FAILURE = 1153;

            /// <summary>
            /// Domain user logging in for first time
            /// </summary>
            public const int DOMAIN_USER_FIRST_LOGIN = 1154;

            /// <summary>
            /// Login Denied with No Credentials passed.
            /// </summary>
            public const int LOGIN_DENIED_WITH_NO_CREDENTIALS  = 1155;

            /// <summary>
            /// User cannot use TFA configured with radius-aware method. User should use pen-complementz method
            /// </summary>
            public const int GUIMSG_NO_TFA_WITH_RADIUS_CHALLENGE  = 1156;
        }
        #endregion

        #region MAPPER ERROR CODES

        /// <summary>
        /// Errors for data fill of a DataTable
        /// </summary>
        public struct MAPPER
        {
            /// <summary>
            /// Unknown fill error
            /// </summary>
            public const int UNKNOWN = 9201;
        }
        #endregion

        #region OUTLOOK COMMANDS ERROR CODES

        /// <summary>
        /// Error Codes for Outlook Commands
        /// </summary>
        public struct OUTLOOK_COMMANDS_ERROR_CODES
        {
            /// <summary>
            /// Invalid action name
            /// </summary>
            public const int INVALID_ACTION = 11700;

            /// <summary>
            /// Invalid parameter name
            /// </summary>
            public const int INVALID_PARAMETER = 11701;

            /// <summary>
            /// Required action parameter is missing
            /// </summary>
            public const int ACTION_MISSING_PARAMETER = 11702;

            /// <summary>
            /// Provided command id is not found
            /// </summary>
            public const int COMMAND_ID_INVALID = 11703;

            /// <summary>
            /// Operation to add command into db failed.
            /// </summary>
            public const int FAILED_TO_ADD_COMMAND = 11704;

            /// <summary>
            /// Operation to update command in db failed.
            /// </summary>
            public const int FAILED_TO_UPDATE_COMMAND = 11704;

            /// <summary>
            /// Operation to delete command from db failed.
            /// </summary>
            public const int FAILED_TO_DELETE_COMMAND = 11705;

            /// <summary>
            /// Unable to fetch ad information for user.
            /// </summary>
            public const int UNABLE_FETCH_ADINFO_FOR_USER = 11706;

            /// <summary>
            /// Unable to validate action with supported types.
            /// </summary>
            public const int FAILED_TO_VALIDATE_ACTION = 11707;

            /// <summary>
            /// Insufficient rights for user for performing command operations.
            /// </summary>
            public const int USER_NO_COMMAND_RIGHTS = 11708;

            /// <summary>
            /// Invalid value provided for parameter.
            /// </summary>
            public const int INVALID_PARAM_VALUE = 11709;

            /// <summary>
            /// Invalid name provided for command.
            /// </summary>
            public const int COMMAND_NAME_INVALID = 11710;

            /// <summary>
            /// A command with the same name already exists.
            /// </summary>
            public const int COMMAND_NAME_ALREADY_EXISTS = 11711;

            /// <summary>
            /// Scheduling command for execution  failed.
            /// </summary>
            public const int COMMAND_FAILED_TO_SCHEDULE = 11712;

            /// <summary>
            /// The name of the command exceeds maximum length limit
            /// </summary>
            public const int COMMAND_NAME_EXCEED_LENGTH = 11713;

            /// <summary>
            /// In a restricted action, multiple entries with the same action are not allowed.
            /// </summary>
            public const int COMMAND_SAME_ACTION_MULTIPLE_ENTRIES = 11714;
            /// <summary>
            /// Parameter is missing in request for download package action for installer.
            /// </summary>
            public const int INSTALL_MSI_PARAM_MISSING = 11715;

            /// <summary>
            /// Failed to get installer package link  from db.
            /// </summary>
            public const int INSTALL_MSI_MISSING_PATH = 11716;

            /// <summary>
            /// Unac Path does not exist 
            /// </summary>
            public const int INSTALL_PATH_DOESNT_EXSIST = 11717;

            /// <summary>
            /// No privileges for the UNC path 
            /// </summary>
            public const int INSTALL_PATH_UNAUTHORIZED = 11718;

            /// <summary>
            /// Package file download failed 
            /// </summary>
            public const int INSTALL_PATH_DOWNLOAD_FAILED = 11719;

            /// <summary>
            /// The installer dosent seem to be valid 
            /// </summary>
            public const int INSTALL_NOT_VALID_INSTALLER = 11720;

            /// <summary>
            /// Failure in installer Signature validation 
            /// </summary>
            public const int INSTALL_FAILED_TO_VALIDATE = 11721;

            /// <summary>
            /// The package UNC path doesn't match the supported search server path format 
            /// </summary>
            public const int INSTALL_PATH_NOT_VALID_FORMAT = 11722;

            /// <summary>
            /// Installer checkSum mismatch 
            /// </summary>
            public const int INSTALL_PATH_CHECKSUM_FAIL = 11723;

            /// <summary>
            /// Supplied 32 bit installer not valid 
            /// </summary>
            public const int INSTALL_MSI_NOT_32_BIT = 11724;

            /// <summary>
            /// Supplied 64 bit installer not valid 
            /// </summary>
            public const int INSTALL_MSI_NOT_64_BIT = 11725;

            /// <summary>
            /// Mismatch params for setConfig action 
            /// </summary>
            public const int SETCONFIG_MODE_MISMATCH_PARAMS = 11727;

            /// <summary>
            /// CacheDirectory specified is not valid 
            /// </summary>
            public const int SETCONFIG_CACHEDIR_INVALID = 11728;

            /// <summary>
            /// Command failed to execute on Proxy
            /// </summary>
            public const int COMMAND_FAILED_TO_EXECUTE = 11731;

            /// <summary>
            /// Command Failed as there is no active Download proxy.
            /// </summary>
            public const int NO_ACTIVE_RTC_PROXY = 11732;

            /// <summary>
            /// Command failed to dispatch to Proxy
            /// </summary>
            public const int COMMAND_FAILED_TO_DISPATCH_TO_PROXY = 11733;

            /// <summary>
            /// Retention Days value cannot be less than Days scheduled 
            /// </summary>
            public const int COMMAND_RETENTION_LESS_THAN_SECHEDULED_TIME = 11740;

            /// <summary>
            /// hitorical attach operation cannot be invoked on live mode
            /// </summary>
            public const int INCORRECT_SYNC_CALL_FOR_CURRENT_MODE = 11750;

        }
        #endregion

        #region PACKAGE OPERATION CODES

        /// <summary>
        /// Various codes representing the package deletion operation
        /// </summary>
        public enum PACKAGE_DELETE_ERROR_CODES : int
        {
            /// <summary>
            /// Deletion of the single package has failed
            /// </summary>
            PACKAGE_DELETE_FAILED = 10081,

            /// <summary>
            /// No such package exists in the Database
            /// </summary>
            PACKAGE_NOT_FOUND,

            /// <summary>
            /// Unable to update solr index.
            /// </summary>
            UNABLE_TO_UPDATE_SOLR_INDEX,

            /// <summary>
            /// No download location is configured in DB for this package.
            /// </summary>
            PACKAGE_LOCATION_NOT_FOUND,

            /// <summary>
            /// Package deletion failed due to insufficient priviliges provided for accessing the package location.
            /// </summary>
            INSUFFICIENT_PRIVILEGES_TO_DELETE_FILE,
            
            /// <summary>
            /// The user permissions on this device are insufficient for this operation
            /// </summary>
            UNAUTHORIZED_ACCESS,

            /// <summary>
            /// No Platforms found.
            /// </summary>
            PACKAGE_PLATFORMS_NOT_FOUND
        }

        /// <summary>
        /// Various codes representing the package all operations
        /// </summary>
        public enum PACKAGE_OPERATION_CODE : int
        {
            /// <summary>
            /// Server type is invalid
            /// </summary>
            INVALID_SERVER_TYPE = 10031,

            /// <summary>
            /// ServerId is invalid
            /// </summary>
            INVALID_SERVER_ID,

            /// <summary>
            /// Server PlatformId is  invalid
            /// </summary>
            INVALID_PLATFORM_ID,

            /// <summary>
            /// Product Category is invalid
            /// </summary>
            INVALID_CATEGORY_ID,

            /// <summary>
            /// Product Subcategory is invalid
            /// </summary>
            INVALID_SUBCATEGORY_ID,

            /// <summary>
            /// Installer Download type is invalid
            /// </summary>
            INVALID_DOWNLOAD_TYPE,

            /// <summary>
            /// The Version of the product is invalid
            /// </summary>
            INVALID_PRODUCT_VERSION,

            /// <summary>
            /// Recut number as part of complete version string is invalid
            /// </summary>
            INVALID_RECUT_NUMBER,

            /// <summary>
            /// Download action is invalid
            /// </summary>
            INVALID_DOWNLOAD_ACTION,

            /// <summary>
            /// Vendor (External ) is invalid
            /// </summary>
            INVALID_VENDOR,

            /// <summary>
            /// Package id is invalid
            /// </summary>
            INVALID_PACKAGE_ID,

            /// <summary>
            /// Package name is invalid
            /// </summary>
            INVALID_PACKAGE_NAME,

            /// <summary>
            /// Package name already exists
            /// </summary>
            PACKAGE_NAME_USED_ALREADY,

            /// <summary>
            /// Download location is invalid
            /// </summary>
            INVALID_PACKAGE_LOCATION,

            /// <summary>
            /// Start date for release period is invalid
            /// </summary>
            INVALID_START_DATE,

            /// <summary>
            /// End date for release period is invalid
            /// </summary>
            INVALID_END_DATE,

            /// <summary>
            /// Packages for the specified platform already exists
            /// </summary>
            INVALID_PLATFORM_FOR_PACKAGE,

            /// <summary>
            /// Fewer number of external users fetched from contacts.externaldirectory
            /// </summary>
            EXTERNAL_DOMAIN_AUTH_ERROR,

            /// <summary>
            /// External domain information not found
            /// </summary>
            NAME_SERVER_NOT_FOUND,

            /// <summary>
            /// Failed to fetch external users from AD.
            /// </summary>
            EXTERNAL_DOMAIN_FETCH_ERROR,

            /// <summary>
            /// Failed to process the package visibility.
            /// </summary>
            PROCESSING_VISIBILITY_ERROR,

            /// <summary>
            /// External user group name is invalid
            /// </summary>
            INVALID_EXTERNAL_USER_GROUP,

            /// <summary>
            /// The specifed package name exceeded limit.
            /// </summary>
            PACKAGE_LENGTH_EXCEEDED_LIMIT,

            /// <summary>
            /// externaldirectory is empty for the specified external user group
            /// </summary>
            EXTERNAL_USER_GROUP_NOT_FOUND_IN_AD,

            /// <summary>
            /// Package is not made searchable in search server.
            /// </summary>
            PACKAGE_NOT_MADE_SEARCHABLE,

            /// <summary>
            /// Package is not found.
            /// </summary>
            PACKAGE_NOT_FOUND,

            /// <summary>
            /// package operation failed due to de-sync of backend and AD layers
            /// </summary>
            AD_LAYER_ERROR,

            /// <summary>
            /// Packages for the same released platform already exists
            /// </summary>
            REPEATING_PLATFORM_FOR_PACKAGE,

            /// <summary>
            /// repository not found
            /// </summary>
            REPOSITORY_NOT_FOUND = 10064
        }

        /// <summary>
        /// Additional enums for package operations
        /// </summary>
        public enum PACKAGE_OPERATION_CODE_EXTENDED : int
        {
            /// <summary>
            /// List of significant number of packages without readme
            /// </summary>
            MISSING_README_LOCATION_SETTING = 10381,

            /// <summary>
            /// Multiple network share configurations for single 
            /// </summary>
            PACKAGE_DOWNLOAD_NWK_SHARE_ALREADY_ASSIGNED_TO_NWK_RESOURCE
        }
        #endregion

        #region PREVIEW GENERATION ERROR CODES

        /// <summary>
        /// Error Codes for Preview Generation
        /// </summary>
        public struct PREVIEW_GENERATION_ERROR_CODES
        {
            /// <summary>
            /// Preview Not Available
            /// </summary>
            public const int PREVIEW_NOT_AVAILABLE = 12500;

            /// <summary>
            /// Item Recall Failed
            /// </summary>
            public const int RECALL_FAILED = 12501;

            /// <summary>
            /// Preview Extraction Job Failed
            /// </summary>
            public const int PREVIEW_EXTRACTION_FAILED = 12502;

            /// <summary>
            /// Preview Read Error
            /// </summary>
            public const int PREVIEW_READ_ERROR = 12503;

            /// <summary>
            /// Preview is Not Authorized
            /// </summary>
            public const int PREVIEW_NOT_AUTHORIZED = 12504;

            /// <summary>
            /// Preview of item from Local Volume is Not Supported For Large item
            /// </summary>
            public const int PREVIEW_NOT_SUPPORTED_TOO_LARGE_ITEM = 12505;

            /// <summary>
            /// Item Not Found In Index
            /// </summary>
            public const int RECALL_ITEM_NOT_IN_INDEX = 12506;

            /// <summary>
            /// Index Operation failed for item
            /// </summary>
            public const int FAILED_TO_PERFORM_INDEX_LOOKUP = 12507;
        }
        #endregion

        #region PRINT SERVICE ERROR CODES

        /// <summary>
        /// Error Codes for Print Service Web Service
        /// </summary>
        public struct PRINTING_SERVICE_ERROR
        {
            /// <summary>
            /// Invalid File Extension
            /// </summary>
            public const int FILE_EXTENSION_NOT_FOUND = 10301;

            /// <summary>
            /// Printing Failure Due To No Default Printer Installed
            /// </summary>
            public const int DEFAULT_PRINTER_NOT_FOUND = 10302;

            /// <summary>
            /// Failure In Custom Setting Setup for Application or Printer
            /// </summary>
            public const int CUSTOM_SETTING_FAILURE = 10303;

            /// <summary>
            /// File Not Found At Path
            /// </summary>
            public const int FILE_NOT_EXIST_ON_PATH = 10304;

            /// <summary>
            /// Text File Printing print is surpressed after this amount of pages/ lines.
            /// <para> Exception lookup before marking as bug .</para>
            /// <para> Ghost printing observed on the old dot matrix printers if text line count perpage is high</para>
            /// </summary>
            public const int TEXT_PRINTING_FAILED = 10305;

            /// <summary>
            /// Failed to launch Word application
            /// </summary>
            public const int WORD_APP_FAILED_TO_LAUNCH = 10306;

            /// <summary>
            /// Response code for Word printing failure
            /// </summary>
            public const int WORD_PRINTING_FAILED = 10307;

            /// <summary>
            /// Response code for Mac printing failure
            /// </summary>
            public const int MAC_PRINTING_FAILED = 10308;

            /// <summary>
            /// File is not scuppoed for printing
            /// </summary>
            public const int FILE_NOT_SUPPORTED_FOR_PRINTING = 10309;

            /// <summary>
            /// Failed to launch Excel application
            /// </summary>
            public const int EXCEL_APP_FAILED_TO_LAUNCH = 10310;

            /// <summary>
            /// Failed to launch PowerPoint application
            /// </summary>
            public const int PPT_APP_FAILED_TO_LAUNCH = 10311;

            /// <summary>
            /// No Hostname for MAC from filesystem recall
            /// </summary>
            public const int NO_MACMACHINE_NAME_PASSED = 10312;

            /// <summary>
            /// No application found for custom printing
            /// </summary>
            public const int APPLICATION_NOT_INSTALLED = 10313;

            /// <summary>
            /// Reported when a file name exceeds the allowed length for printing. It continues the
            /// 10301-based print service sequence.
            /// </summary>
            public const int FILE_NAME_TOO_LONG = 10314;

            /// <summary>
            /// Reported when the cloud print service has not been configured.
            /// </summary>
            public const int CLOUD_PRINT_SERVICE_NOT_CONFIGURED = 10315;

            /// <summary>
            /// Reported when a working directory needed for printing cannot be created.
            /// </summary>
            public const int FAILED_TO_CREATE_DIRECTORY = 10316;

            /// <summary>
            /// Failed to create a mutex (this is used during access to shared folder while generating duplicate file for print)
            /// </summary>
            public const int MUTEX_FAILED = 10317;

            /// <summary>
            /// Reported when a long path cannot be converted to a short path before printing.
            /// </summary>
            public const int LONG_PATH_TO_SHORT_PATH_FAILED = 10318;

            /// <summary>
            /// Failed to create duplicate file for printing job
            /// </summary>
            public const int FAILED_TO_CREATE_DUPLICATE_FILE = 10319;

            /// <summary>
            /// Failed to create or delete printer queue
            /// </summary>
            public const int FAILED_TO_GET_LIST_OF_INSTALLED_PRINTERS = 10320;
        }
        #endregion

        #region RESTORE ERROR CODES

        /// <summary>
        /// Error codes for Restore and Export
        /// </summary>
        public struct RESTORE_SERVICE
        {
            /// <summary>
            /// The user doesn't have restore access on the SP
            /// </summary>
            public const int USER_DOES_NOT_HAVE_RESTORE_ACCESS = 9500;

            /// <summary>
            /// Context passed is invalid, session may be older or unrecognized
            /// </summary>
            public const int INVAILD_CONTEXT = 9501;

            /// <summary>
            /// All the items where stubs got restored instead of actual data
            /// </summary>
            public const int ALL_ITEMS_ARE_RESTORED = 9502;

            /// <summary>
            /// Restore operation failed with unknown exception
            /// </summary>
            public const int RESTORE_JOB_FAILED_UNKNOWN_ERROR = 9503;

            /// <summary>
            /// None of the items request are present in the search context
            /// </summary>
            public const int NO_ITEMS_FOUND_FOR_ERROR = 9504;

            /// <summary>
            /// items in legal hold dont have instanceid or backupsetid or subclientid or csrootpath or datasourceid
            /// </summary>
            public const int LH_SELECTED_DONT_HAVE_ID = 9505;

            /// <summary>
            /// The restore codes from here to 9538 carry no summaries. Each has a distinct value,
            /// one per failure, numbered in declaration order from 9506. This one covers a failed
            /// download creation for a legal hold zip.
            /// </summary>
            public const int CREATE_DWLD_FAILED_IN_LH_ZIP = 9506;

            /// <summary>
            /// Signals that a restore to zip has started. It is not a failure, so callers checking
            /// for errors must not treat it as one.
            /// </summary>
            public const int RESTORE_TO_ZIP_STARTS_SUCCESS = 9507;

            /// <summary>
            /// Reported when the request exceeds the restore limit.
            /// </summary>
            public const int EXCEEDS_RESTORE_LIMIT = 9508;

            /// <summary>
            /// Reported when there is no result item to download or restore.
            /// </summary>
            public const int NO_GRESULTITEM_TO_DOWNLOAD_AND_RESTORE = 9509;

            /// <summary>
            /// Reported when items cannot be added to the restore.
            /// </summary>
            public const int ADD_RESTORE_ITEMS_FAILED = 9510;

            /// <summary>
            /// Reported when none of the selected items apply to PST output.
            /// </summary>
            public const int NO_ITEMS_APPLICABLE_FOR_PST = 9511;

            /// <summary>
            /// Reported when none of the selected items apply to NSF output.
            /// </summary>
            public const int NO_ITEMS_APPLICABLE_FOR_NSF = 9512;

            /// <summary>
            /// Reported when the NSF file or its GUID is empty.
            /// </summary>
            public const int EMPTY_NSFFILE_OR_GUID = 9513;

            /// <summary>
            /// Reported when no destination path is found for a restore to an LN inbox.
            /// </summary>
            public const int NO_DESTINATION_PATH_FOUND_FOR_LN_INBOX = 9514;

            /// <summary>
            /// Reported when no destination path is found for a restore to an Exchange inbox.
            /// </summary>
            public const int NO_DESTINATION_PATH_FOUND_FOR_EXCHANGE_INBOX = 9515;

            /// <summary>
            /// Reported when a restore to inbox mixes more than one app type.
            /// </summary>
            public const int MULTIPLE_APPTYPE_IN_RESTORETOINBOX = 9516;

            /// <summary>
            /// Reported when the source client information is incomplete.
            /// </summary>
            public const int SOURCE_CLIENTINFO_NOT_COMPLETE = 9517;

            /// <summary>
            /// Reported when the user is denied permission for an out-of-place restore.
            /// </summary>
            public const int RESTORE_OUT_OF_PLACE_PERMISSION_DENIED = 9518;

            /// <summary>
            /// Reported when the source file list is empty.
            /// </summary>
            public const int SOURCE_FILELIST_EMPTY = 9519;

            /// <summary>
            /// Reported when the restore request itself fails.
            /// </summary>
            public const int RESTORE_REQUEST_FAILURE = 9520;

            /// <summary>
            /// Reported when no destination information is provided.
            /// </summary>
            public const int DESTINATION_INFO_NOT_PROVIDED = 9521;

            /// <summary>
            /// Reported when the user is denied permission for an in-place restore. This is the
            /// counterpart of the out-of-place code.
            /// </summary>
            public const int RESTORE_IN_PLACE_PERMISSION_DENIED = 9522;

            /// <summary>
            /// Reported when items cannot be submitted to the scheduler.
            /// </summary>
            public const int FAILED_TO_SUBMIT_ITEMS_TO_SCHEDULER = 9523;

            /// <summary>
            /// Reported when no items are found to copy from the legal hold.
            /// </summary>
            public const int NO_ITEMS_FOUND_TO_COPY_FROM_LEGALHOLD = 9524;

            /// <summary>
            /// Reported when copying from the legal hold fails.
            /// </summary>
            public const int FAILED_TO_COPY_FROM_LEGALHOLD = 9525;

            /// <summary>
            /// Reported when items cannot be added to the review set.
            /// </summary>
            public const int FAILED_TO_ADD_ITEMS_TO_REVIEWSET = 9526;

            /// <summary>
            /// Reported when the index or AF core lookup fails.
            /// </summary>
            public const int FAILED_INDEX_OR_AFCORE_LOOKUP = 9527;

            /// <summary>
            /// Reported when documents cannot be imported into the review set.
            /// </summary>
            public const int IMPORT_DOC_INTO_REVIEWSET_FAILED = 9528;

            /// <summary>
            /// Reported when the operation is not supported. This value is separate from
            /// SEARCH_ERROR_CODES.NOT_SUPPORTED, which is 3012.
            /// </summary>
            public const int NOT_SUPPORTED = 9529;

            /// <summary>
            /// Reported when the mailbox client information is not found.
            /// </summary>
            public const int MAILBOX_CLIENT_INFO_NOT_FOUND = 9530;

            /// <summary>
            /// Reported when the download name is already in use.
            /// </summary>
            public const int DOWNLOAD_NAME_ALREADY_USED = 9531;

            /// <summary>
            /// Reported when the destination path is invalid.
            /// </summary>
            public const int INVALID_DESTINATION_PATH = 9532;

            /// <summary>
            /// Reported when credentials for a UNC location are missing.
            /// </summary>
            public const int UNC_LOCATION_CREDENTIAL_MISSING = 9533;

            /// <summary>
            /// Reported when the restore location cannot be connected to.
            /// </summary>
            public const int RESTORE_LOCATION_CONNECT_ERROR = 9534;

            /// <summary>
            /// Reported when none of the items apply to the operation.
            /// </summary>
            public const int NO_ITEMS_APPLICABLE_FOR_OPERATION = 9535;

            /// <summary>
            /// Reported when PDF generation for a download fails.
            /// </summary>
            public const int DOWNLOAD_PDF_GENERATION_FAILED = 9536;

            /// <summary>
            /// Reported when a PDF download fails because the service is down.
            /// </summary>
            public const int DOWNLOAD_PDF_FAILED_SERVICE_DOWN = 9537;

            /// <summary>
            /// Reported when the export size limit is reached. This is the last restore code, at
            /// 9538.
            /// </summary>
            public const int EXPORT_SIZE_LIMIT_REACHED = 9538;
        }
        #endregion

        #region SAVE QUERY ERROR CODES

        /// <summary>
        /// Error codes for Save Query
        /// </summary>
        public struct SAVE_QUERY_ERROR_CODES
        {
            /// <summary>
            /// A quey with same name just exists or failed to assign name for query
            /// </summary>
            public const int QUERY_NAME_USED = 2500;

            /// <summary>
            /// No more queries to save
            /// </summary>
            public const int QUERY_SAVE_LIMIT_REACHED = 2501;
        }
        #endregion

        #region  SEARCH ERROR CODES

        /// <summary>
        /// Error Codes for Search Query error constants
        /// </summary>
        public struct SEARCH_ERROR_CODES
        {
            /// <summary>
            /// Failed to construct query exception
            /// </summary>
            public const int QUERY_CONSTRUCT_FAILED = 3001;

            /// <summary>
            /// Exception occurred while initiating GetQuery object.
            /// </summary>
            public const int FAILED_TO_INITIATE_QUERY = 3002;

            /// <summary>
            /// Exception occurred while initiating SearchResultManager.
            /// </summary>
            public const int FAILED_TO_INITIATE_SEARCH_RESULT_MANAGER = 3003;

            /// <summary>
            /// Exception occurred while initiating Search Query.
            /// </summary>
            public const int QUERY_INITIATION_EXCEPTION = 3004;

            /// <summary>
            /// There are no DataSources Configured For this Client.
            /// </summary>
            public const int APPID_LIST_NULL = 3005;

            /// <summary>
            /// Galaxy Filter is Invlid For Searching
            /// </summary>
            public const int INVAID_GALAXY_FILTER = 3006;

            /// <summary>
            /// Failed to build the raw query in case of select query service
            /// </summary>
            public const int FAILED_TO_BUILD_RAW_QUERY = 3007;

            /// <summary>
            /// Request initial steps failed
            /// </summary>
            public const int SEARCH_PREPARE_PHASE_FAILED = 3008;

            /// <summary>
            /// request is empty.
            /// </summary>
            public const int SEARCH_REQUEST_EMPTY = 3009;

            /// <summary>
            /// Reported when a legal hold search finds no jobs. The search codes continue in
            /// sequence from 3001.
            /// </summary>
            public const int LEGAL_HOLD_SEARCH_NO_JOBS = 3010;

            /// <summary>
            /// Reported when the search server is down. The partial-outage case uses 3033 instead.
            /// </summary>
            public const int SEARCH_SERVER_DOWN = 3011;

            /// <summary>
            /// Reported when the search operation is not supported.
            /// </summary>
            public const int NOT_SUPPORTED = 3012;

            /// <summary>
            /// Reported when no clients are associated with the request.
            /// </summary>
            public const int NO_ASSOCIATED_CLIENTS = 3013;

            /// <summary>
            /// Reported when the search server times out. It is kept apart from the server-down
            /// code.
            /// </summary>
            public const int SEARCH_SERVER_TIME_OUT = 3014;

            /// <summary>
            /// Reported when the retention rule set is invalid.
            /// </summary>
            public const int INVALID_RETENTION_RULE_SET = 3015;

            /// <summary>
            /// Reported when no user is specified for the search.
            /// </summary>
            public const int USER_NOT_SPECIFIED = 3016;

            /// <summary>
            /// Invalid Parameter supplied for page Size
            /// </summary>
            public const int INVALID_PAGE_SIZE = 3017;

            /// <summary>
            // Container not found in Search.
            /// </summary>
            public const int CONTAINER_NOT_FOUND = 3018;

            /// <summary>
            // Container input missing file list.
            /// </summary>
            public const int CONTAINER_INPUT_MISSING = 3019;

            /// <summary>
            /// Omnistore Object with Different UUID and Blob_ID exist in the system
            /// </summary>
            public const int EDGE_EXISTING_ITEM_FOUND = 3020;

            /// <summary>
            /// Omnistore Object with same Transaction Exists
            /// </summary>
            public const int EDGE_EXISTING_TRANSACTION_FOUND = 3021;

            /// <summary>
            /// Invalid argument for EDGE.
            /// </summary>
            public const int EDGE_INVALID_ARGUMENT = 3022;

            /// <summary>
            /// Reported when the query fails during execution rather than during construction.
            /// Construction failures use 3001.
            /// </summary>
            public const int QUERY_EXECUTION_FAILED = 3023;

            /// <summary>
            /// Reported when an EDGE operation is denied. It belongs with the EDGE codes 3020–3022.
            /// </summary>
            public const int EDGE_PERMISSION_DENIED = 3024;

            /// <summary>
            /// Search Template not found
            /// </summary>
            public const int SEARCH_TEMPLATE_NOT_FOUND = 3025;

            /// <summary>
            /// The search template XML is in unexpected format
            /// </summary>
            public const int TEMPLATE_XML_IN_UNEXPECTED_FORAMT = 3026;

            /// <summary>
            /// One of the template Input parameter format  is unexpected
            /// </summary>
            public const int TEMPLATE_PARAM_IN_UNEXPECTED_FORMAT = 3027;

            /// <summary>
            /// The search engine is not valid for current commcell mode.
            /// </summary>
            public const int INVALID_SEARCH_ENGINE = 3028;

            /// <summary>
            /// The token passed to the backend SAL not applicable to the operation
            /// </summary>
            public const int TOKEN_NOT_VALID_FOR_OPERATION = 3029;

            /// <summary>
            /// The preview path for the id is missing in the previewer configured within the search engine.
            /// </summary>
            public const int CI_GET_PREVIEW_PATH_FAILED = 3030;

            /// <summary>
            /// The Content Extraction web service is down or not responding.
            /// </summary>
            public const int CONTENT_EXTRACTOR_SERVICE_FAILED = 3031;

            /// <summary>
            /// The expectation did not meet but is not fatal.
            /// </summary>
            public const int NON_FATAL_EXPECTATION_FAILED = 3032;

            /// <summary>
            /// Reported when only some search servers are down. This is the partial counterpart of
            /// 3011.
            /// </summary>
            public const int SEARCH_SERVER_DOWN_PARTIAL = 3033;

            /// <summary>
            /// Reported when the operation requires special authorization.
            /// </summary>
            public const int SPECIAL_AUTHORIZATION_REQUIRED = 3034;

            /// <summary>
            /// Reported when the current view is not supported.
            /// </summary>
            public const int CURRENT_VIEW_NOT_SUPPORTED = 3035;

            /// <summary>
            /// Reported when the restore data handler returns an invalid response.
            /// </summary>
            public const int GET_RESTORE_DATA_HANDLER_RESPONSE_INVALID = 3036;

            /// <summary>
            /// Reported when a response cannot be parsed.
            /// </summary>
            public const int RESPONSE_PARSING_FAILED = 3037;

            /// <summary>
            /// Reported when restore data cannot be dumped to disk.
            /// </summary>
            public const int DUMP_RESTORE_DATA_TO_DISK_FAILED = 3038;

            /// <summary>
            /// Reported when the request is throttled.
            /// </summary>
            public const int REQUEST_THROTTLED = 3039;

            /// <summary>
            /// Reported when no server is available. The next declared code is 3041, so values
            /// after this point are not contiguous.
            /// </summary>
            public const int NO_SERVER_AVAILABLE = 3040;

            /// <summary>
            /// No Associated client to the case
            /// </summary>
            public const int NO_CASE_CLIENTS_ASSOCIATED = 3041;

            /// <summary>
            /// Content Analyzer Package Not installed for this subclient
            /// </summary>
            public const int CONTENT_ANALYZER_PKG_NOT_INSTALLED = 3042;

            /// <summary>
            /// Collection for this core is not created yet, will make subsequent request
            /// </summary>
            public const int SEARCH_COLLECTION_NOT_CREATED = 3045;
        }

        #endregion

        #region SEA ERROR CODES

        /// <summary>
        /// Error Codes for CvsEndPointFilterDynamic class
        /// </summary>
        public struct SEA_ERROR_CODES
        {
            /// <summary>
            /// Invalid user info supplied in soap
            /// </summary>
            public const int INVALID_USER_INFO = 10551;

            /// <summary>
            /// Invalid client info supplied in soap
            /// </summary>
            public const int INVALID_CLIENT_INFO = 10552;

            /// <summary>
            /// ciServer Not Found on SQL Server
            /// </summary>
            public const int CISERVER_NOT_FOUND = 10553;

            /// <summary>
            /// Invalid CloudId Supplied
            /// </summary>
            public const int INVALID_CLOUD_ID = 10554;

            /// <summary>
            /// No ciServer found on SQL Server
            /// </summary>
            public const int NO_CISERVER_FOUND = 10555;

            /// <summary>
            /// Operation Type Action Invalid
            /// </summary>
            public const int INVALID_OPERATION_TYPE = 10556;

            /// <summary>
            /// Failed to backup
            /// </summary>
            public const int FAILED_TO_BACKUP = 10557;

            /// <summary>
            /// Failed in Connection to a remote process
            /// </summary>
            public const int CONNECTION_FAILURE = 10558;

            /// <summary>
            /// Failed in Export operation
            /// </summary>
            public const int FAILED_TO_EXPORT = 10559;

            /// <summary>
            /// The Token Id is invalid or expired
            /// </summary>
            public const int INVALID_TOKEN_SUPPLIED = 10560;

            /// <summary>
            /// The cloud is not multinode yet
            /// </summary>
            public const int CLOUD_NOT_MULTINODE_MODE = 10561;

            /// <summary>
            /// Server not reachable
            /// </summary>
            public const int SERVER_NOT_REACHABLE = 10571;

            /// <summary>
            /// Name not provided in the parameter
            /// </summary>
            public const int COLLECTION_NAME_EMPTY = 10572;

            /// <summary>
            /// Collection name not found in the database
            /// </summary>
            public const int COLLECTION_NAME_NOT_FOUND = 10573;

            /// <summary>
            /// Invalid collectionId Supplied
            /// </summary>
            public const int COLLECTION_ID_NOT_VALID = 10574;

            /// <summary>
            /// No mapping of specified collectionId found in database
            /// </summary>
            public const int COLLECTION_ID_NOT_FOUND = 10575;

            /// <summary>
            /// user permission not found on collectionId
            /// </summary>
            public const int USER_PERMISSION_ON_COREID_NOT_FOUND = 10576;

            /// <summary>
            /// failed to create multinode core object.
            /// </summary>
            public const int DB_CORE_CREATION_FAILED = 10577;

            /// <summary>
            /// failed to create core on server.
            /// </summary>
            public const int SERVER_CORE_CREATION_FAILED = 10578;

            /// <summary>
            /// Invalid core name
            /// </summary>
            public const int INVALID_CORE_NAME = 10579;

            /// <summary>
            /// Core with same name already exists.
            /// </summary>
            public const int CORE_ALREADY_EXISTS = 10580;

            /// <summary>
            /// Failed to create Index Core.
            /// </summary>
            public const int CORE_CREATION_FAILED = 10581;

            /// <summary>
            /// Failed to delete Index Core on server.
            /// </summary>
            public const int SERVER_CORE_DELETION_FAILED = 10582;

            /// <summary>
            /// Core doesn't exists.
            /// </summary>
            public const int CORE_DOESNT_EXISTS = 10583;

            /// <summary>
            /// Core Template Doesn't Exists.
            /// </summary>
            public const int CORE_TEMPLATE_NOT_EXISTS = 10584;

            /// <summary>
            /// Connection id doesn't exists.
            /// </summary>
            public const int CONNECTION_ID_DOESNT_EXISTS = 10601;

            /// <summary>
            /// User permission denied on connection.
            /// </summary>
            public const int USER_DENIED_ON_CONNECTION = 10602;

            /// <summary>
            /// Connection name doesn't exists.
            /// </summary>
            public const int CONNECTION_NAME_EMPTY = 10603;

            /// <summary>
            /// A connection with same name exists already.
            /// </summary>
            public const int CONNECTION_NAME_ALREADY_EXISTS = 10604;

            /// <summary>
            /// Failed to establish the connection.
            /// </summary>
            public const int CONNECTION_CREATION_FAILED = 10605;

            /// <summary>
            /// no connection found.
            /// </summary>
            public const int NO_CONNECTION_FOUND = 10606;
            
            /// <summary>
            /// Incorrect userName and Password.
            /// </summary>
            public const int LOGIN_FAILURE = 10607;

            /// <summary>
            /// Failed to fetch Schema Fields
            /// </summary>
            public const int SCHEMA_FETCH_ERROR = 10616;

            /// <summary>
            /// There are no fields specified in the schema
            /// </summary>
            public const int NO_SCHEMA_FIELDS = 10617;

            /// <summary>
            /// The field data type is not supported.
            /// </summary>
            public const int INVALID_SCHEMA_TYPE = 10618;

            /// <summary>
            /// Change in the field name or the was not successful.
            /// </summary>
            public const int UPDATE_SCHEMA_FAILED = 10619;

            /// <summary>
            /// change in the data type for the field was not successfull
            /// </summary>
            public const int ADD_FIELDTYPE_FAILED = 10620;

            /// <summary>
            /// DataSource ID is invalid to perform the operation.
            /// </summary>
            public const int DATASOURCE_ID_INVALID = 10627;

            /// <summary>
            /// The user does not have permission to perform the operation on this datasource
            /// </summary>
            public const int PERMISSION_DENIED_ON_DATASOURCE = 10628;

            /// <summary>
            /// The datasource type mentioned is not valid for this request
            /// </summary>
            public const int INVALID_DATASOURCE_TYPE = 10629;

            /// <summary>
            /// The datasource information is incomplete or incorrect for the current datasource type
            /// </summary>
            public const int INVALID_PROPERTIES_EXISTS = 10630;

            /// <summary>
            /// A similar name exists already in another datasource.
            /// </summary>
            public const int DATASOURCE_NAME_ALREADY_EXISTS = 10631;

            /// <summary>
            /// The name of an existing datasource cannot be edited.
            /// </summary>
            public const int DATASOURCE_NAME_CANT_BE_CHANGED = 10632;

            /// <summary>
            /// An error occured while updating or creating datasource information in the DataBase
            /// </summary>
            public const int DATASOURCE_UPDATE_FAILED = 10633;

            /// <summary>
            /// Failed to update datasource information in the coreInfo of the search engine.
            /// </summary>
            public const int DATASOURCE_UPDATE_FAILED_IN_SERVER = 10634;

            /// <summary>
            /// Failed to get the current datasource status.
            /// </summary>
            public const int DATASOURCE_STATUS_FETCH_FAILED = 10635;

            /// <summary>
            /// There is no coreMap for the datasource.
            /// </summary>
            public const int NO_COREINFO_FOUND_FOR_DATASOURCE = 10636;

            /// <summary>
            /// The schedule updation failed in the search engine
            /// </summary>
            public const int SCHEDULE_FAILED_TO_UPDATE_IN_SERVER = 10637;

            /// <summary>
            /// Schedule creation failed in Commcell DataBase
            /// </summary>
            public const int SCHEDULE_FAILED_TO_UPDATE_IN_DB = 10638;

            /// <summary>
            /// Removal of datasource failed in the search engine. (could also be the core deletion)
            /// </summary>
            public const int DATASOURCE_DELETE_FAILED_IN_SERVER = 10639;

            /// <summary>
            /// Information required to create a datasource is invalid or null
            /// </summary>
            public const int DATASOURCE_INFORMATION_INVALID = 10640;

            /// <summary>
            /// The datasource name is invalid or empty.
            /// </summary>
            public const int DATASOURCE_NAME_INVALID_EMPTY = 10641;

            /// <summary>
            /// failed to be validated successfully.
            /// </summary>
            public const int DATASOURCE_VALIDATION_FAILED = 10642;

            /// <summary>
            /// Failed to create the fields mentioned in the input.
            /// </summary>
            public const int DATASOURCE_FIELD_CREATION_ERROR = 10643;

            ///<summary>
            /// There is another datasource already with the supplied name.
            /// </summary>
            public const int MULTIPLE_ENTRY_DATASOURCE_NAME = 10644;

            /// <summary>
            /// The deletion of a certain portions of the data failed.
            /// </summary>
            public const int FAILED_TO_DELETE_DATA = 10645;

            /// <summary>
            /// The current feature is not supported in the current configuration.
            /// </summary>
            public const int CURRENT_OPERATION_NOT_SUPPORTED = 10646;

            /// <summary>
            /// The fetching of service push counter failed
            /// </summary>
            public const int FAILED_TO_FETCH_SEA_PUSH_CPUNTER = 10647;

            /// <summary>
            /// creation of the pseudoclient for the datasource failed.
            /// </summary>
            public const int DATASOURCE_PSEUDOCLIENT_CREATION_FAILED = 10648;

            /// <summary>
            /// edit of the pseudoclient for the datasource failed.
            /// </summary>
            public const int DATASOURCE_PSEUDOCLIENT_EDIT_FAILED = 10649;

            /// <summary>
            /// The datasource cannot be deleted as there are client associations.
            /// </summary>
            public const int DATASOURCE_HAS_CLIENT = 10650;

            /// <summary>
            /// Reported when the subclient-to-core association cannot be reset. Its value, 10626,
            /// sits below the 10650 of the member declared before it. Declaration order here does
            /// not follow numeric order.
            /// </summary>
            public const int RESET_SUBCLIENT_CORE_ASSOCIASTION_FAILED = 10626;

            /// <summary>
            /// The start request from the GUI didn't receive a proper response from the search engine.
            /// </summary>
            public const int FAILED_TO_START_JOB = 10651;

            /// <summary>
            /// Error during the operation of the stop request from the GUI
            /// </summary>
            public const int FAILED_TO_STOP_JOB = 10652;

            /// <summary>
            /// A job is running for the particular datasource. Only one job can be running at same time.
            /// </summary>
            public const int JOB_ALREADY_RUNNING = 10653;

            /// <summary>
            /// The job has timedOut.
            /// </summary>
            public const int JOB_TIMED_OUT = 10654;

            /// <summary>
            /// The job start has timedOut.
            /// </summary>
            public const int START_JOB_TIMED_OUT = 10655;

            /// <summary>
            /// the jobId for the jobInstance on Queue Manager Doesn't Exist.
            /// </summary>
            public const int JOB_ID_NOT_DEFINED = 10656;

            /// <summary>
            /// No crawler of the type specified was found.
            /// </summary>
            public const int CRAWLER_TYPE_NOT_FOUND = 10657;

            /// <summary>
            /// A job stop request has been recieved, however not signal acknowleged.
            /// </summary>
            public const int STOP_REQUEST_RECEIVED = 10658;

            /// <summary>
            /// A localized error occured while crawling.
            /// </summary>
            public const int CRAWL_JPR_LOCALIZED_ERROR = 10659;

            /// <summary>
            /// Failed to perform job operation
            /// </summary>
            public const int FAILED_TO_PERFORM_JOB_OPERATION = 10660;

            /// <summary>
            /// The query object is null.
            /// </summary>
            public const int INVALID_QUERY_PARAM = 10661;

            /// <summary>
            /// The handler provided is invalid or failed to find a handler.
            /// </summary>
            public const int INVALID_SEARCH_HANDLER = 10662;

            /// <summary>
            /// Search failed for the given request
            /// </summary>
            public const int FAILED_TO_PERFORM_SEARCH_OPERATION = 10663;

            /// <summary>
            /// Failed to populate query info for the given request
            /// </summary>
            public const int FAILED_TO_POPULATE_QUERY_INFO = 10664;

            /// <summary>
            /// The getUploadFileInfo API for FileCrawler failed
            /// </summary>
            public const int UNABLE_TO_FETCH_UPLOAD_INFO = 10666;

            /// <summary>
            /// Reported when the uploaded data cannot be written to disk. It follows 10666, and
            /// 10665 is not used.
            /// </summary>
            public const int FAILED_TO_WRITE_TO_DISK = 10667;
            
            /// <summary>
            /// Search View Id is invalid.
            /// </summary>
            public const int SEARCH_VIEW_ID_INVALID = 10671;

            /// <summary>
            ///  There is already a search view with the supplied name.
            /// </summary>
            public const int SEARCH_VIEW_NAME_ALREADY_EXISTS = 10672;

            /// <summary>
            /// Search view name is empty
            /// </summary>
            public const int SEARCH_VIEW_NAME_EMPTY = 10673;

            /// <summary>
            /// The information required to save/Update a search view is incomplete.
            /// </summary>
            public const int SEARCH_VIEW_INFO_EMPTY = 10674;

            /// <summary>
            /// An error occured while updation in the database.
            /// </summary>
            public const int SEARCH_VIEW_UPDATE_FAILED = 10675;

            /// <summary>
            /// The user does not have Delete permission on the search view
            /// </summary>
            public const int SEARCH_VIEW_DELETE_PERMISSION_DENIED = 10676;

            /// <summary>
            /// Search view deletion failed.
            /// </summary>
            public const int SEARCH_VIEW_DELETE_FAILED = 10677;

            /// <summary>
            /// The user does not  have view permission on the search view
            /// </summary>
            public const int SEARCH_VIEW_PERMISSION_DENIED = 10678;

            /// <summary>
            /// The search view marked as default cannot be deleted.
            /// </summary>
            public const int SEARCH_VIEW_DEFAULT_DELETE_PERMISSION_DENIED = 10679;

            /// <summary>
            /// The user does not have permission on any of the SearchViews.
            /// </summary>
            public const int NO_PERMITTED_SEARCH_VIEW_EXISTS = 10680;

            /// <summary>
            /// Username is empty 
            /// </summary>
            public const int USERNAME_INVALID_EMPTY = 10691;

            /// <summary>
            /// Empty Array of URL
            /// </summary>
            public const int URI_INVALID_EMPTY = 10692;

            /// <summary>
            /// Driver name is empty 
            /// </summary>
            public const int DRIVERNAME_INVALID_EMPTY = 10693;

            /// <summary>
            /// Select query is empty
            /// </summary>
            public const int INVALID_SELECT_QUERY = 10694;

            /// <summary>
            /// Delta query is empty
            /// </summary>
            public const int INVALID_DELTA_QUERY = 10695;

            /// <summary>
            /// No Data Config Exists for the ContentDB DataSourceId
            /// </summary>
            public const int DATACONFIG_DOESNT_EXISTS = 10696;

            /// <summary>
            /// Connecting to database failure
            /// </summary>
            public const int JDBC_CONNECTION_FAILURE = 10697;

            /// <summary>
            /// Importing data from relational DB failure
            /// </summary>
            public const int DB_IMPORT_FAILURE = 10698;

            /// <summary>
            /// invalid SQL statement
            /// </summary>
            public const int INVALID_SQL_STMT = 10699;

            /// <summary>
            /// Primary key is not of string type or invalid 
            /// </summary>
            public const int INVALID_PRIMARYKEY = 10700;

            /// <summary>
            /// Reported when the field name is empty or invalid. It opens the 10731 schema field
            /// block.
            /// </summary>
            public const int FIELD_NAME_INVALID = 10731;

            /// <summary>
            /// The field type is either empty or invalid
            /// </summary>
            public const int FIELD_TYPE_INVALID = 10732;

            /// <summary>
            /// Field name already exists on the schema; no addition necessary
            /// </summary>
            public const int FIELD_NAME_EXISTS = 10733;

            /// <summary>
            /// The field name that is being edited cannnot be found on the schema
            /// </summary>
            public const int FIELD_NAME_NOT_EXISTS = 10734;

            /// <summary>
            /// The update to the XML failed
            /// </summary>
            public const int XML_UPDATE_FAILURE = 10735;

            /// <summary>
            /// No fields currently exist
            /// </summary>
            public const int FIELD_REQUEST_FAILED = 10736;

            /// <summary>
            /// The field to be copied from does not exist
            /// </summary>
            public const int COPY_FIELD_NOT_EXISTS = 10737;

            /// <summary>
            /// The destination and source of the copy cannot be the same field
            /// </summary>
            public const int SAME_FIELD_FOR_COPY = 10738;

            /// <summary>
            /// if fields other than name and datatype are supplied
            /// </summary>
            public const int INVALID_FIELDS_EXISTS = 10739;

            /// <summary>
            /// Invalid date format
            /// </summary>
            public const int START_TIME_INVALID = 10751;

            /// <summary>
            /// StartTime time provided is empty.
            /// </summary>
            public const int START_TIME_EMPTY = 10752;

            /// <summary>
            /// The update interval is not between 1 and 86400 seconds
            /// </summary>
            public const int INTERVAL_INVALID = 10753;

            /// <summary>
            /// The display unit should be one of Seconds, Minutes, Hours, Day or Week
            /// </summary>
            public const int DISPLAY_UNIT_INVALID = 10754;

            /// <summary>
            /// The number specified in the schedule has to be between 0 and 59
            /// </summary>
            public const int MINUTES_TIME_INVALID = 10755;

            /// <summary>
            /// The hours specified has to be between 0 and 23
            /// </summary>
            public const int HOURS_TIME_INVALID = 10756;

            /// <summary>
            /// The day specified in the schedule has to be a valid day of the week
            /// </summary>
            public const int DISPLAY_DAY_INVALID = 10757;

            /// <summary>
            /// Reported when no document is pushed. It opens the 10771 post-data block.
            /// </summary>
            public const int NO_DOCUMENT_PUSH = 10771;

            /// <summary>
            /// Reported when the unique field is empty.
            /// </summary>
            public const int UNIQUE_FIELD_EMPTY = 10772;

            /// <summary>
            /// Reported when the posted data is invalid or incomplete.
            /// </summary>
            public const int INVALID_INCOMPLETE_POST_DATA = 10773;

            /// <summary>
            /// Reported when the post type is invalid.
            /// </summary>
            public const int INVALID_POST_TYPE = 10774;

            /// <summary>
            /// The header information has not been passed in the post
            /// </summary>
            public const int CSV_HEADER_INFO_MISSING = 10775;

            /// <summary>
            /// The header and data counts do not match
            /// </summary>
            public const int CSV_MISMATCH_COUNT_HEADER_DATA = 10776;

            /// <summary>
            /// Reported when a posted JSON body cannot be parsed. It closes the 10771–10777 block,
            /// and the CSV codes that follow start at 10791.
            /// </summary>
            public const int JSON_FAILED_TO_PARSE = 10777;

            /// <summary>
            /// The fieldName of header are not provided or the Fields have not been created on the schema
            /// </summary>
            public const int CSV_FIELD_NAME_OR_HEADER_NOT_PRESENT = 10791;

            /// <summary>
            /// Extraction of a zip file failed
            /// </summary>
            public const int CSV_ZIP_FILE_EXTRACT = 10792;

            /// <summary>
            /// The zip location supplied to extraction is empty
            /// </summary>
            public const int CSV_ZIP_FILE_NOT_EXISTS = 10793;

            /// <summary>
            /// Either the header or the filename attribute has not been mentioned or the field has not been created
            /// </summary>
            public const int CSV_VALIDATION_FAILED = 10794;

            /// <summary>
            /// The separator specified is invalid
            /// </summary>
            public const int CSV_INVALID_SEPARATOR = 10795;

            /// <summary>
            /// The escape and separator character cannot be the same or empty
            /// </summary>
            public const int CSV_INVALID_ENCAPSULATOR = 10796;

            /// <summary>
            /// The escape and separator character cannot be the same or empty
            /// </summary>
            public const int CSV_INVALID_ESCAPE = 10797;

            /// <summary>
            /// The location for the csv file extraction has no .CSV files to process
            /// </summary>
            public const int CSV_NO_FILES_FOR_PROCESSING = 10798;

            /// <summary>
            /// The csv parser failed to parse
            /// </summary>
            public const int CSV_FILE_PARSE_FAILED = 10799;

            /// <summary>
            /// The file extension parsing failed.
            /// </summary>
            public const int CSV_INVALID_FILES = 10800;

            /// <summary>
            /// The location supplied for csv import is invalid.
            /// </summary>
            public const int CSV_FOLDER_INVALID = 10801;

            /// <summary>
            /// The locations given have no csv files
            /// </summary>
            public const int CSV_PREVIEW_NOT_AVAILABLE = 10802;

            /// <summary>
            /// Reported when meta information cannot be fetched.
            /// </summary>
            public const int META_INFO_FAILED_TO_FETCH = 10831;

            /// <summary>
            /// Name should not be of zero length
            /// </summary>
            public const int HANDLER_NAME_INVALID = 10851;

            /// <summary>
            /// The handler info is empty
            /// </summary>
            public const int HANDLER_INFO_EMPTY = 10852;

            /// <summary>
            /// validating search parameters for quick search failed
            /// </summary>
            public const int INVALID_SEARCH_PARAMS = 10853;

            /// <summary>
            /// The given multivalue param not found in the default fields
            /// </summary>
            public const int SEARCH_PARAMS_INVALID_MULTIVALUE = 10854;

            /// <summary>
            /// Failed to Save the handler.
            /// </summary>
            public const int FAILED_TO_SAVE_HANDLER = 10855;

            /// <summary>
            /// Failed to retrieve from database.
            /// </summary>
            public const int FAILED_TO_RETRIEVE_HANDLER = 10856;

            /// <summary>
            /// Validation has failed
            /// </summary>
            public const int HANDLER_VALIDATION_FAILED = 10857;

            /// <summary>
            /// Conversion from string to datetime or int failed
            /// </summary>
            public const int CONVERSION_FAILED_FROM_DB = 10858;

            /// <summary>
            /// no matching handler for parameters
            /// </summary>
            public const int NO_MATCHING_HANDLER = 10859;

            /// <summary>
            /// Validation of entity failed.
            /// </summary>
            public const int ENTITY_VALIDATION_FAILED = 10860;

            /// <summary>
            /// Reported when an invalid handler is supplied for a federated search. It opens the
            /// 10881 federated block.
            /// </summary>
            public const int INVALID_HANDLER_SUPPLIED = 10881;

            /// <summary>
            /// Reported when a federated search fails.
            /// </summary>
            public const int FEDERATED_SEARCH_FAILED = 10882;

            /// <summary>
            /// There are no search handlers associated with this entity
            /// </summary>
            public const int NO_SEARCH_HANDLERS_EXISTS_FOR_FEDERATED = 10883;

            /// <summary>
            /// The datasources supplied for a cloud-aggregate datasource do not match at the standalone/cloud mode
            /// </summary>
            public const int CANNOT_MERGE_CLOUD_AND_STANDALONE_DATASOURCES = 10884;

            /// <summary>
            /// The datasources supplied for a cloud-aggregate datasource do not match the same cloud name.
            /// </summary>
            public const int DATASOURCES_FROM_DIFFERENT_CLOUD_NOT_SUPPORTED = 10885;

            /// <summary>
            /// Reported when an external process cannot be invoked.
            /// </summary>
            public const int PROCESS_INVOCATION_FAILURE = 10891;

            /// <summary>
            /// The supplied vector or json file has no entries for processing
            /// </summary>
            public const int INCLUDE_PATH_EMTPY = 10901;

            /// <summary>
            /// Reported when math analytics data cannot be fetched. It comes before the job config
            /// codes, 10917–10920.
            /// </summary>
            public const int MATHANALYTICS_FETCH_ERROR = 10916;

            /// <summary>
            /// Passed the Null Value.
            /// </summary>
            public const int JOBCONFIG_NULL = 10917;

            /// <summary>
            /// Job name has not been provided
            /// </summary>
            public const int JOBNAME_NULL = 10918;

            /// <summary>
            /// A Job with the same Name exists in the database.
            /// </summary>
            public const int JOBNAME_ALREADYEXISTS = 10919;

            /// <summary>
            ///  The jobId has not been assigned to the Job.
            /// </summary>
            public const int JOBID_NULL = 10920;

            /// <summary>
            /// Login failed for the supplied user credentials
            /// </summary>
            public const int SF_LOGIN_FAILED = 10956;

            /// <summary>
            /// Invalid ERP request
            /// </summary>
            public const int SF_INVALID_REQUEST = 10957;

            /// <summary>
            /// Invalid Soql query
            /// </summary>
            public const int SF_MALFORMED_QUERY = 10958;

            /// <summary>
            /// The user has exceeded the permitted quota
            /// </summary>
            public const int EXCEEDED_QUOTA = 10959;

            /// <summary>
            /// The password supplied for the given user has expired
            /// </summary>
            public const int PASSWORD_EXPIRED = 10960;

            /// <summary>
            /// Reported when the table name is invalid.
            /// </summary>
            public const int TABLE_NAME_INVALID = 10961;

            /// <summary>
            /// Reported when connecting to an external object raises an exception.
            /// </summary>
            public const int EXTERNAL_OBJECT_CONNECTION_EXCEPTION = 10962;

            /// <summary>
            /// Reported when the URL is invalid. ERM_OPERATIONS_ERROR_CODES has its own INVALID_URL
            /// with the value 6001.
            /// </summary>
            public const int INVALID_URL = 10976;

            /// <summary>
            /// Wrong username used, admin/end user may not even exist
            /// </summary>
            public const int USER_NOT_FOUND = 10986;

            /// <summary>
            /// Login to Active Directory failed. Check your username and password
            /// </summary>
            public const int AD_INVALID_CREDENTIALS = 10987;

            /// <summary>
            /// The user is not permitted to login to system or to a specific organization
            /// </summary>
            public const int NOT_PERMITTED_TO_LOGIN = 10988;

            /// <summary>
            /// Organization has been configured to allow login only from specific IP's
            /// </summary>
            public const int ACCESS_RESTRICTED_TO_SPECIFIC_MACHINES = 10989;

            /// <summary>
            /// Reported when the LDAP connection fails. It sits among the login codes 10986–10995.
            /// </summary>
            public const int LDAP_CONNECTION_FAILED = 10990;

            /// <summary>
            /// Account disabled
            /// </summary>
            public const int ACCOUNT_DISABLED = 10991;

            /// <summary>
            /// user is a member of more than 62 groups
            /// </summary>
            public const int ERROR_TOO_MANY_CONTEXT_IDS = 10992;

            /// <summary>
            /// Reported when the account has expired.
            /// </summary>
            public const int ACCOUNT_EXPIRED = 10993;

            /// <summary>
            /// Reported when the user must reset the password.
            /// </summary>
            public const int RESET_PASSWORD = 10994;

            /// <summary>
            /// The system was unable to connect to target machine
            /// </summary>
            public const int UNABLE_TO_CONNECT_TO_HOST = 10995;

            /// <summary>
            /// Invalid value was sent for crawl type.
            /// </summary>
            public const int INVALID_REQUEST_TYPE = 10996;

            /// <summary>
            /// Invalid JSON received
            /// </summary>
            public const int INVALID_JSON_STRING = 10997;

            /// <summary>
            /// VTO is not allowed in this URI
            /// </summary>
            public const int DCUBE_VULNERABLE_URL = 10998;

            /// <summary>
            /// Reported when URL validation fails. It closes the block that ends at 10999.
            /// </summary>
            public const int URL_VALIDATE_FAILURE = 10999;
            
            /// <summary>
            /// Unable to crawl live content for datasource
            /// </summary>
            public const int CANNOT_START_LIVE_CRAWL = 11116;

            /// <summary>
            /// Invalid authentication credentials were provided
            /// </summary>
            public const int INVALID_AUTHENTICATION_CREDENTIALS = 11117;

            /// <summary>
            /// no params given
            /// </summary>
            public const int REQUEST_EMPTY = 11200;

            /// <summary>
            /// list has no elements
            /// </summary>
            public const int EXPORT_LIST_EMPTY = 11201;

            /// <summary>
            /// file isnt available for download using the packageCache
            /// </summary>
            public const int FILE_UNAVAILABLE = 11202;

            /// <summary>
            /// data config exists for folders yet the logical unit has no parent
            /// </summary>
            public const int UNKNOWN_EXCEPTION_ONE_DATASOURCE = 11203;

            /// <summary>
            /// datasource point to non-existent file key
            /// </summary>
            public const int FAIL_TO_GET_DATASOURCE_CONFIG = 11204;

            /// <summary>
            /// Blank directory path supplied by user - let SOLR default
            /// </summary>
            public const int BLANK_DIRECTORY_PATH = 11205;

            /// <summary>
            /// Blank UNC username supplied by user
            /// </summary>
            public const int BLANK_UNC_USERNAME = 11206;

            /// <summary>
            /// Unable to connect to UNC directory to verify if directory path is valid
            /// </summary>
            public const int UNABLE_TO_CONNECT_TO_DIRECTORY = 11207;

            /// <summary>
            /// Missing files on disk
            /// </summary>
            public const int FILE_ERROR = 11208;

            /// <summary>
            /// Reported when the datasource id is invalid. It continues the 11200 request and
            /// download block.
            /// </summary>
            public const int INVALID_DATASOURCE_ID = 11209;

            /// <summary>
            /// Reported when items cannot be grouped by datasource.
            /// </summary>
            public const int FAILED_TO_GROUP_BY_DATASOURCE = 11210;

            /// <summary>
            /// Reported on a datasource error for the request.
            /// </summary>
            public const int REQUEST_DATASOURCE_ERROR = 11211;

            /// <summary>
            /// Reported when only part of the download succeeds. It is not a full failure.
            /// </summary>
            public const int DOWNLOAD_PARTIAL = 11212;

            /// <summary>
            /// No valid item found for download/restore
            /// </summary>
            public const int NO_VALID_ITEM = 11213;

            /// <summary>
            /// Error code for a valid pseudoclient, but no associated CI Server, e.g., Local FS pseudoclient that has no agent
            /// </summary>
            public const int INVALID_PSEUDO_CLIENT_ID = 11300;

            /// <summary>
            /// Reported when the datasource status cannot be populated.
            /// </summary>
            public const int DATASOURCE_POPULATE_STATUS_FAILED = 11310;

            /// <summary>
            /// Reported when owner permission is missing.
            /// </summary>
            public const int OWNER_PERMISSION_MISSING = 11400;

            /// <summary>
            /// Fail to find entity with passed name
            /// </summary>
            public const int ENTITY_NAME_NOT_FOUND = 11500;

            /// <summary>
            /// Reported when the entity id is invalid. It sits between the entity-name codes 11500
            /// and 11502.
            /// </summary>
            public const int INVALID_ENTITY_ID = 11501;

            /// <summary>
            /// Entity with same name exists already.
            /// </summary>
            public const int ENTITY_NAME_ALREADY_EXISTS = 11502;

            /// <summary>
            /// Update didnt go through at the DB Persistence level
            /// </summary>
            public const int ENTITY_UPDATION_FAILED_DB_ERROR = 11503;

            /// <summary>
            /// The user can not access the Entity.
            /// </summary>
            public const int INSUFFICIENT_USER_PERMISSION_ON_ENTITY = 11504;

            /// <summary>
            /// Error occured while fetching/processing the subclient propert property
            /// </summary>
            public const int NO_SUBCLIENT_PROPERTY = 11530;

            /// <summary>
            /// Reported when the plan id is invalid.
            /// </summary>
            public const int INVALID_PLAN_ID = 11531;

            /// <summary>
            /// Reported when URL parameters cannot be built.
            /// </summary>
            public const int FAILED_TO_BUILD_URL_PARAMS = 11540;

            /// <summary>
            /// Reported when the client id is invalid. DOWNLOAD_CENTER_CONFIG_ERROR_CODES has its
            /// own INVALID_CLIENT_ID, so callers must name the struct explicitly.
            /// </summary>
            public const int INVALID_CLIENT_ID = 11550;

            /// <summary>
            /// Reported on an unknown error from a remote call. The identifier is spelled as it
            /// stands.
            /// </summary>
            public const int UNKOWN_REMOTE_ERROR = 11551;
        }
        #endregion

        #region SESSION ERROR CODES

        /// <summary>
        /// Error codes for Session Manager
        /// </summary>
        public struct SESSION_ERROR_CODES
        {
            /// <summary>
            /// Session timeout
            /// </summary>
            public const int SESSION_TIMEOUT = 7001;
        }
        #endregion

        #region SQL ERROR CODES

        /// <summary>
        /// SQL Error
        /// </summary>
        public struct SQL_ERROR_CODES
        {
            /// <summary>
            /// Failed with unknown exception
            /// </summary>
            public const int UNKNOWN = 9000;

            /// <summary>
            /// Failed to connect SQL access
            /// </summary>
            public const int UNABLE_TO_CONNECT_SQL = 9001;

            /// <summary>
            /// Exception encountered due to database deadlock. Explicit transaction retry is usually required
            /// </summary>
            public const int EXPLICIT_DEADLOCK_RETRY = 57001;
        }
        #endregion

        #region STREAM ERROR CODES

        /// <summary>
        /// Error codes for Email File Download
        /// </summary>
        public struct STREAM_ERROR_CODES
        {
            /// <summary>
            /// Streaming ended
            /// </summary>
            public const int END_OF_STREAM_REACHED = 12801;

            /// <summary>
            /// Error in query for file stream
            /// </summary>
            public const int STREAM_QUERY_FAILED = 12802;

            /// <summary>
            /// Memory exception reading a single stream batch
            /// </summary>
            public const int STREAM_BATCH_READ_ERROR = 12803;

            /// <summary>
            /// Stream read cancelled as reached safe limit for memory exhaustion
            /// </summary>
            public const int STREAM_READ_CANCELLED = 12804;
        }
        #endregion

        #region SUB CATEGORY OPERATION ERROR CODES.

        /// <summary>
        /// Error codes for sub category operation manager.
        /// </summary>
        public enum SUB_CATEGORY_OPERATION_CODE : int
        {
            /// <summary>
            /// SubCategory Attribute is invalid
            /// </summary>
            INVALID_SUBCATEGORY_ATTRIBUTE = 10021,

            /// <summary>
            /// CategoryName is not given for add/update request
            /// </summary>
            SUBCATEGORY_NAME_NOT_GIVEN,

            /// <summary>
            /// Sub catgeory with name already exists for VP and category
            /// </summary>
            SUBCATEGORY_ALREADY_EXISTS,

            /// <summary>
            /// Sub Category Name is too long
            /// </summary>
            SUBCATEGORY_NAME_TOO_LONG,

            /// <summary>
            /// Invali operation manager input
            /// </summary>
            INVALID_CATEGORY_INPUT,

            /// <summary>
            /// Exception occurred while trying to modify a non existing sub category
            /// </summary>
            INVALID_SUBCATEGORY_ID_GIVEN

        }
        #endregion

        #region TAG OPERATION ERROR CODES

        /// <summary>
        /// Error codes for tag operations
        /// </summary>
        public struct TAG_OPERATION_ERROR_CODES
        {
            /// <summary>
            /// Failure to fetch response during retrieval of tags for the file
            /// </summary>
            public const int TAG_RETRIEVAL_FAILURE = 3500;

            /// <summary>
            /// Given operation on tags is not supported
            /// </summary>
            public const int TAG_OPERATION_NOT_SUPPORTED = 3501;

            /// <summary>
            /// Unexpected failure while retrieving tags applicable for filter
            /// </summary>
            public const int TAG_OPERATION_FOR_FILTER_FAILED = 3502;

            /// <summary>
            /// Tag Data Filter is not sufficient
            /// </summary>
            public const int TAG_OPERATION_INSUFFICIENT_INPUT = 3503;

            /// <summary>
            /// Tagging License not exists
            /// </summary>
            public const int TAGGING_LICENSE_NOT_EXISTS = 3504;

            /// <summary>
            /// TagSetId is invalid
            /// </summary>
            public const int TAG_SET_ID_INVALID = 3505;

            /// <summary>
            /// TagSetId is not found in the given Commcell(Customer)
            /// </summary>
            public const int TAG_SET_ID_NOT_FOUND = 3506;

            /// <summary>
            /// An unexpected error has occurred while assigning tags to the specified files
            /// </summary>
            public const int SAVE_TAG_UNEXPECTED_ERROR = 3507;

            /// <summary>
            /// Invalid request for tag management
            /// </summary>
            public const int TAG_MANAGEMENT_PERMISSION_MISSING = 3508;

            /// <summary>
            /// Tag operation not allowed as IndexGateway/PostEvents not yet installed.
            /// </summary>
            public const int TAG_OPERATION_JOB_NEED_INDEXGATEWAY = 3509;
        }
        #endregion

        #region TASK_USER_JOB_ERROR_CODE

        /// <summary>
        /// Error Codes for all the exceptions related to user job
        /// </summary>
        public struct TASK_CREATION_ERROR_CODES
        {
            /// <summary>
            /// Error code when user job creation fails.
            /// </summary>
            public const int TASK_USER_CREATION_ERROR = 15001;
        }
        #endregion

        #region WEBANALYTICS_ERROR_CODES

        /// <summary>
        /// Error Codes for Web Analytics
        /// </summary>
        public struct WEBANALYTICS_ERROR_CODES
        {
            /// <summary>
            /// The guid supplied is already available for the tenant
            /// </summary>
            public const int GUID_IS_ALREADY_AVAILABLE = 12001;

            /// <summary>
            /// failure while deleting the existing shared site or revoking its privileges
            /// </summary>
            public const int SOME_ERROR_OCCURED_DURING_DELETING_OR_REVOKING_SHARED_SITE = 12002;

            /// <summary>
            /// An error occurs when registering site using given website details
            /// </summary>
            public const int SOME_ERROR_OCCURED_DURING_SITE_REGISTRATION = 12003;

            /// <summary>
            /// An error occurs when re-configuring website
            /// </summary>
            public const int SOME_ERROR_OCCURED_DURING_SITE_RECONFIGURATION = 12004;

            /// <summary>
            /// An error occurs when un-registering site using given website details
            /// </summary>
            public const int SOME_ERROR_OCCURED_DURING_SITE_UNREGISTRATION = 12005;

            /// <summary>
            /// Site is already registered with the given websiteName
            /// </summary>
            public const int SITE_WITH_THE_GIVEN_NAME_IS_ALREADY_REGISTERED = 12006;

            /// <summary>
            /// Query returns null
            /// </summary>
            public const int QUERY_RETURNS_NULL = 12007;

            /// <summary>
            /// Something wrong with the input data
            /// </summary>
            public const int SOMETHING_WRONG_WITH_INPUT_DATA = 12008;

            /// <summary>
            /// Analytics engine info was not found in Database
            /// </summary>
            public const int ANALYTICS_ENGINE_NOT_CONFIGURED = 12009;
            
            /// <summary>
            /// Some of the Shared Reports could not be shared
            /// </summary>
            public const int SOME_ERROR_OCCURED_WHILE_SHARING_REPORTS = 12010;
        }
        #endregion

        #region WIN32 EXCEPTION ERROR CODES

        /// <summary>
        /// Error codes for Win32Exception encountered during Impersonation
        /// </summary>
        public struct WIN32EXCEPTION
        {
            /// <summary>
            /// Access Denied
            /// </summary>
            public const int ERROR_ACCESS_DENIED = 5;

            /// <summary>
            /// Bad Network Name
            /// </summary>
            public const int ERROR_BAD_NET_NAME = 0x043;

            /// <summary>
            /// Bad Username
            /// </summary>
            public const int ERROR_BAD_USERNAME = 0x089A;

            /// <summary>
            /// Invalid Password
            /// </summary>
            public const int ERROR_INVALID_PASSWORD = 0x056;

            /// <summary>
            /// No Network
            /// </summary>
            public const int ERROR_NO_NETWORK = 0x04C6;

            /// <summary>
            /// Bad Profile
            /// </summary>
            public const int ERROR_BAD_PROFILE = 0x04B6;

            /// <summary>
            /// Logon Failure
            /// </summary>
            public const int ERROR_LOGON_FAILURE = 0x52E;

            /// <summary>
            /// Already assigned
            /// </summary>
            public const int ERROR_ALREADY_ASSIGNED = 85;
        }
        #endregion
    }
}
