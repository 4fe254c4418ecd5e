/*
 * Keeps a set of static lookup tables, each translating upper-case field identifiers (such as
 * "EMAIL_SUBJECT" or "FILE_NAME") into the field names used on the index side (such as "Subject"
 * or "FileName"). Each getter builds its table from a literal on the first call, caches it in a
 * protected static field, and hands the same instance to every later caller. Callers that need
 * several tables at once pass them to CombineFieldMappings. That method copies them into one new
 * dictionary, and later arguments override earlier ones on shared keys. Call order therefore
 * matters only through the order of arguments to CombineFieldMappings, since no table depends on
 * another being built first.
 */
using System;
using System.Collections.Generic;

namespace SolrIRPlugin
{
    /// <summary>
    /// Has no instance state; every member is static. The type is not sealed, so derived classes
    /// can reach the protected caches directly.
    /// </summary>
    public class SolrFieldMapping
    {
        /// <summary>
        /// Each field caches one table and stays null until its getter first runs. Because they are
        /// protected, a derived class can assign one before the getter is called and so replace the
        /// built-in literal. Setting one back to null makes the next getter call rebuild the
        /// literal table.
        /// </summary>
        protected static Dictionary<string, string> fsFieldMapping;
        protected static Dictionary<string, string> csProtectedFieldMapping;
        protected static Dictionary<string, string> csBaseFieldMapping;
        protected static Dictionary<string, string> csCommonFieldMapping;
        protected static Dictionary<string, string> edgeFieldMapping;
        protected static Dictionary<string, string> nfsFieldMapping;
        protected static Dictionary<string, string> emailFieldMapping;
        protected static Dictionary<string, string> csVersionFieldMapping;
        protected static Dictionary<string, string> vmFieldMapping;
        /// <summary>
        /// Separate from fsFieldMapping: this one backs GetContentStoreFSFieldMapping, which holds
        /// only the METADATA entry, while fsFieldMapping backs
        /// GetContentStoreFileSystemFieldMapping.
        /// </summary>
        protected static Dictionary<string, string> csFSFieldMapping;
        protected static Dictionary<string, string> csOneDriveFieldMapping;
        protected static Dictionary<string, string> csAllViewFieldMapping;
        protected static Dictionary<string, string> csSharePointFieldMapping;
        protected static Dictionary<string, string> csCommonADFieldMapping;
        protected static Dictionary<string, string> csAzureADFieldMapping;
        protected static Dictionary<string, string> csD365FieldMapping;
        protected static Dictionary<string, string> csTeamsFieldMapping;

        /// <summary>
        /// Translates mail item identifiers. Several identifiers share one target, so the table
        /// cannot be inverted uniquely: both EMAIL_ATTACHMENTS and EMAIL_ATTACHMENTNAME give
        /// "Attachment", and both MODIFIEDTIME and EMAIL_RECEIVED_TIME give "ReceivedTime".
        /// </summary>
        public static Dictionary<string, string> GetContentStoreEmailFieldMapping()
        {
            // Same lazy pattern as every getter below: the literal is built once, on the first
            // call that finds the field null, and reused afterwards.
            if (emailFieldMapping == null)
            {
                // A collection initializer calls Add for each pair, so repeating a key inside one
                // literal would throw ArgumentException on the first call to this getter, not at
                // compile time. Keys use the default ordinal, case-sensitive comparer, so
                // "email_subject" would not match.
                emailFieldMapping = new Dictionary<string, string>
                {
                    { "MODIFIEDTIME", "ReceivedTime" },
                    { "EMAIL_ENTRY_ID", "ObjectEntryId" },
                    { "LINKS", "Lnks" },
                    { "EMAIL_SUBJECT", "Subject" },
                    { "EMAIL_CONVINDEX", "ConversationIndex" },
                    { "EMAIL_CONVTOPIC", "ConversationTopic" },
                    { "HAS_ATTACHMENT", "HasAttachment" },
                    { "HAS_ANY_ATTACHMENT", "HasAnyAttachment" },
                    { "EMAIL_ATTACHMENTS", "Attachment" },
                    { "EMAIL_ATTACHMENTNAME", "Attachment" },
                    { "EMAIL_MSGFLAGS", "MessageFlags" },
                    { "EMAIL_CATEGORY", "Category" },
                    { "EMAIL_MSG_CLASS", "MessageClass" },
                    { "EMAIL_IMPORTANCE", "Importance" },
                    { "EMAIL_SENSITIVITY", "Sensitivity" },
                    { "EMAIL_PRIORITY", "Priority" },
                    { "EMAIL_RECEIVED_TIME", "ReceivedTime" },
                    { "FOLDER_PATH", "Folder" },
                    { "FOLDER", "Folder" },
                    { "EMAIL_FOLDER_SORT", "Folder_sort" },
                    { "CVOWNER", "OwnerId" },
                    { "CUSTODIAN", "OwnerName" },
                    { "CUSTODIAN_NAME", "OwnerName_idx" },
                    { "EMAIL_FROM", "From" },
                    { "EMAIL_SMTPFROM", "FromSMTP" },
                    { "EMAIL_SMTPFROM_STRING", "FromSMTP" },
                    { "FROM_DISPLAY", "FromDisplay" },
                    { "EMAIL_FROM_STRING", "FromDisplay" },
                    { "EMAIL_SMTPBCC_ADMIN", "BccComplianceSMTP" },
                    { "EMAIL_TO", "To" },
                    { "EMAIL_SMTPTO", "ToSMTP" },
                    { "TO_DISPLAY", "ToDisplay" },
                    { "CC_DISPLAY", "CCDisplay" },
                    { "BCC_DISPLAY", "BccDisplay" },
                    { "EMAIL_CC", "CC" },
                    { "EMAIL_BCC", "BCC" },
                    { "EMAIL_BCC_ADMIN", "BCCCompliance" },
                    { "EMAIL_MODIFIED_TIME", "ModifiedTime" },
                    { "EMAIL_RECIPIENTLIST", "RecipientList" },
                    { "EMAIL_SMTPBCC", "BccSMTP" },
                    { "EMAIL_SMTPCC", "CCSMTP" },
                    { "EXCH_MIGRATED", "IsMigrated" },
                    { "OWNER", "OwnerId" },
                    { "EXCH_IMPORT_STATUS", "ImportStatus" },
                    { "DATE_DELETED", "DateDeleted" },
                    { "DELETION_SEED", "DeletionSeed" },
                    { "DELETED_BY", "DeletedBy" },
                    { "EXCH_EXPIRED_TIME", "ExpiredTime" },
                    { "EXCH_RETENTION_TYPE", "RetentionType" },
                    { "EXCH_RETENTION_TAGS", "RetentionTags" },
                    { "EXCH_MBX_PROPERTY_TYPE", "MailBoxPropertyType" },
                    { "EXCH_AZURE_RETENTION_TAGS", "AzureRetentionTags" },
                    { "BCC_ADMIN_DISPLAY", "BccComplianceDisp" },
                    { "CV_EXCHANGE_ID", "CVExchangeId" }
                };
            }
            // Returns the shared cached instance rather than a copy, so any entry a caller adds or
            // removes is seen by every later caller of this getter.
            return emailFieldMapping;
        }

        /// <summary>
        /// Holds the bookkeeping and permission identifiers: add/delete dates, transaction client,
        /// ticks, allow/deny view and edit lists for users and groups, expiry, and tags.
        /// GetContentStoreCommonADFieldMapping repeats DATE_ADDED, DELETION_SEED, TRANS_CLIENT_ID
        /// and DATE_DELETED with the same targets, so combining the two leaves those values
        /// unchanged.
        /// </summary>
        public static Dictionary<string, string> GetContentStoreEdgeFieldMapping()
        {
            if (edgeFieldMapping == null)
            {
                // The allow and deny entries come in parallel sets of four (view/edit times
                // user/group); adding a new permission kind keeps that symmetry only if both an
                // allow and a deny key are added.
                edgeFieldMapping = new Dictionary<string, string>
                {
                    { "DELETION_SEED", "DeletionSeed" },
                    { "TRANS_CLIENT_ID", "TransactionClientId" },
                    { "GLOBAL_TICKS", "Ticks" },
                    { "DATE_ADDED", "DateAdded" },
                    { "DATE_DELETED", "DateDeleted" },
                    { "VIEW_USER_PERMISSIONS", "AllowViewUserId" },
                    { "EDIT_USER_PERMISSIONS", "AllowEditUserId" },
                    { "VIEW_GROUP_PERMISSIONS", "AllowViewGroupId" },
                    { "EDIT_GROUP_PERMISSIONS", "AllowEditGroupId" },
                    { "INHERIT_FROM_PARENT", "InheritFromParent" },
                    { "DENY_VIEW_USER_PERMISSIONS", "DenyViewUserId" },
                    { "DENY_EDIT_USER_PERMISSIONS", "DenyEditUserId" },
                    { "DENY_VIEW_GROUP_PERMISSIONS", "DenyViewGroupId" },
                    { "DENY_EDIT_GROUP_PERMISSIONS", "DenyEditGroupId" },
                    { "IS_PERMISSION_SET", "IsPermissionSet" },
                    { "EXPIRY_DATE", "ExpiryDate" },
                    { "BLACKLISTED", "IsBlacklisted" },
                    { "CUSTOM_TAGS", "CustomTags" }
                };
            }
            return edgeFieldMapping;
        }

        /// <summary>
        /// Holds identifiers that carry a generic meaning, with no product-specific prefix.
        /// MODIFIEDTIME maps to "ModifiedTime" here but to "ReceivedTime" in the email table.
        /// CombineFieldMappings(common, email) therefore yields "ReceivedTime", while
        /// CombineFieldMappings(email, common) yields "ModifiedTime".
        /// </summary>
        public static Dictionary<string, string> GetContentStoreCommonFieldMapping()
        {
            if (csCommonFieldMapping == null)
            {
                // DATA_TYPE and DATA_TYPE_QUERY both resolve to "DocumentType", and MODIFIEDTIME
                // and MODIFIED_TIME_ROUND both resolve to "ModifiedTime". BODY maps to lower-case
                // "body", and targets are used exactly as written.
                csCommonFieldMapping = new Dictionary<string, string>
                {
                    { "DATA_TYPE", "DocumentType" },
                    { "DATA_TYPE_QUERY", "DocumentType" },
                    { "PROCESSINGERROR", "Err" },
                    { "ERRNO", "ErrorNumber" },
                    { "SIZEINKB", "Size" },
                    { "MODIFIEDTIME", "ModifiedTime" },
                    { "MODIFIED_TIME_ROUND", "ModifiedTime" },
                    { "CISTATE", "ItemState" },
                    { "BODY", "body" },
                    { "GEO_LOCATION", "Location" },
                    { "ORIGINATION", "Origination" },
                    { "EE_STATUS", "CAState" },
                    { "TAG_IDS", "TagIds" },
                };
            }
            return csCommonFieldMapping;
        }

        /// <summary>
        /// Holds job, client, application, archive-location and GUID identifiers. CV_TURBO_GUID
        /// maps to "CVTurboGUID" here but to lower-case "cvturboguid" in the OneDrive table, so
        /// argument order to CombineFieldMappings decides which spelling survives.
        /// </summary>
        public static Dictionary<string, string> GetContentStoreProtectedFieldMapping()
        {
            if (csProtectedFieldMapping == null)
            {
                // Target strings are matched literally wherever they are used, so correcting the
                // spelling of a value such as "AchiveFileId" would change the field name that
                // callers receive.
                csProtectedFieldMapping = new Dictionary<string, string>
                {
                    { "APPTYPE", "AppType" },
                    { "COMMCELLNO", "CommcellNumber" },
                    { "CLIENTID", "ClientId" },
                    { "CLIENTGUID", "ClientGUID" },
                    { "CLIENTNAME", "ClientName" },
                    { "APPID", "ApplicationId" },
                    { "EXTRACTING_AT", "ExtractedAt" },
                    { "JOBID", "JobId" },
                    { "CIJOBID", "CIJobId" },
                    { "BACKUPTIME", "BackupStartTime" },
                    { "BACKUPDAY", "BackupStartDay" },
                    { "BACKUPENDTIME", "BackupEndTime" },
                    { "BACKUPSET_GUID", "BackupSetGUID" },
                    { "AFILEID", "AchiveFileId" },
                    { "AFILEOFFSET", "ArchiveFileOffset" },
                    { "CV_OBJECT_GUID", "CVObjectGUID" },
                    { "CV_TURBO_GUID", "CVTurboGUID" },
                    { "PARENT_GUID", "ParentGUID" },
                    { "IS_VISIBLE", "IsVisible" },
                    { "IS_PRUNED", "IsPruned" },
                    { "IS_CONTENT_INDEXED", "IsContentIndexed" },
                    { "CI_STATUS", "ContentIndexingStatus" },
                    { "PREVIEW_PATH", "PreviewPath" },
                    { "CVSTUB", "IsStub" },
                    { "EXCH_DATA_GUID", "DataGUID" },
                    { "SRC_APP_GUID", "ApplicationGUID" },
                    { "CM_STATUS", "CMStatus" },
                    { "INDEXCOPY_JOB_ID", "IndexCopyJobId" },
                    { "INDEXCOPY_JOB_TIME", "IndexCopyJobTime" },
                    { "INDEXCOPY_SRC_APPID", "IndexCopySrcAppId" },
                    { "CM_DEFINITIONID", "CMDefinitionId" },
                    { "CM_SRC_CLIENTID", "CMSrcClientId" },
                    { "CM_SRC_CLIENTNAME", "CMSrcClientName" },
                    { "BKPJOBID", "BackupJobId" }
                };
            }
            return csProtectedFieldMapping;
        }

        /// <summary>
        /// Translates file-system item identifiers. Several source names collapse onto one target:
        /// FAST_URL, CI_URL → "FilePath"; FILE_FOLDER_PATH, FILE_FOLDER → "FolderPath"; FILE_NAME,
        /// FILE_NAME_STRING → "FileName"; CVOWNER, OWNER → "OwnerID".
        /// </summary>
        public static Dictionary<string, string> GetContentStoreFileSystemFieldMapping()
        {
            if (fsFieldMapping == null)
            {
                // "OwnerID" here differs only in case from the email table's "OwnerId". Code that
                // merges the two tables and then compares target names ordinally would see two
                // different fields.
                fsFieldMapping = new Dictionary<string, string>
                {
                    { "FILE_NAME", "FileName" },
                    { "CVOWNER", "OwnerID" },
                    { "OWNER", "OwnerID" },
                    { "FILE_READACLS", "ReadAccessSID" },
                    { "FILE_DENYACLS", "DenyAccessSID" },
                    { "FAST_URL", "FilePath" },
                    { "CI_URL", "FilePath" },
                    { "FILE_CREATEDTIME", "CreatedTime" },
                    { "FILE_ACCESSEDTIME", "AccessTime" },
                    { "EXT_NAME", "FileExtension" },
                    { "FILE_FOLDER_PATH", "FolderPath" },
                    { "FILE_FOLDER", "FolderPath" },
                    { "FILE_FOLDER_SORT", "FolderPath_sort" },
                    { "CUSTODIAN_NAME", "OwnerName_idx" },
                    { "CUSTODIAN", "OwnerName" },
                    { "CVURL", "FilePathHash" },
                    { "FILE_NAME_STRING", "FileName" },
                    { "FILE_NAME_SORT", "FileName_sort" },
                    { "FILE_FOLDER_PATH_DATATYPE", "FolderPathHierarchy_4" },
                    { "FILE_PATH_DATATYPE", "FolderPathHierarchy_1" },
                    { "MOUNT_POINT", "MountPoint" },
                    { "SIZE_ON_DISK", "SizeOnDisk" },
                    { "HIDDEN", "Hidden" },
                    { "FILE_CHANGE_TIME", "FileChangeTime" },
                };
            }
            return fsFieldMapping;
        }

        /// <summary>
        /// Adds extent, mode, device-type and cache identifiers. DATE_DELETED maps to
        /// "DateDeletedHighPrec" here, unlike "DateDeleted" in the edge, AD, D365 and Teams tables.
        /// CACHING_TIME reuses "AccessTime", the same target FILE_ACCESSEDTIME has in the
        /// file-system table.
        /// </summary>
        public static Dictionary<string, string> GetContentStoreNFSFieldMapping()
        {
            if (nfsFieldMapping == null)
            {
                nfsFieldMapping = new Dictionary<string, string>
                {
                    { "IS_EXTENT_PRESENT", "ContainsExtent" },
                    { "ENTITY_MODE", "EntityMode" },
                    { "EXTENT_NUMBER", "ExtentNumber" },
                    { "VERSION_TIME", "VersionTime" },
                    { "FILE_FIFO_DATATYPE", "FolderPathHierarchy_6" },
                    { "FILE_BLOCK_DEVICE_DATATYPE", "FolderPathHierarchy_7" },
                    { "FILE_CHAR_DEVICE_DATATYPE", "FolderPathHierarchy_8" },
                    { "EXTENT_SIZE", "ExtentSize" },
                    { "CACHING_TIME", "AccessTime" },
                    { "CACHE_STATUS", "STMode" },
                    { "LINK_TARGET", "LinkTarget" },
                    { "VTIME_SEC", "VtimeSec" },
                    { "DATE_DELETED", "DateDeletedHighPrec" },
                    { "EXTENDED_ATTR", "XtndAttrs" },
                };
            }
            return nfsFieldMapping;
        }

        /// <summary>
        /// Holds virtual machine descriptor identifiers; every key starts with VM_ or VSA_. No key
        /// overlaps any other table, so its position among CombineFieldMappings arguments does not
        /// affect the result.
        /// </summary>
        public static Dictionary<string, string> GetContentStoreVirtualMachineFieldMapping()
        {
            if (vmFieldMapping == null)
            {
                vmFieldMapping = new Dictionary<string, string>
                {
                    { "VM_NAME", "VMName" },
                    { "VM_HYPERVISOR", "VMHypervisor" },
                    { "VM_UUID", "VMUniqueIdentifier" },
                    { "VM_VERSION", "VMVersion" },
                    { "VM_GUEST_HOST_NAME", "VMGuestHostName" },
                    { "VM_OPERATING_SYSTEM", "VMOperatingSystem" },
                    { "VM_SHAPE", "VMShape" },
                    { "VM_TOOLS_VERSION", "VMToolsVersion" },
                    { "VM_PROVISIONED_SIZE_IN_BYTES", "VMProvisionedSizeInBytes" },
                    { "VM_USED_SIZE_IN_BYTES", "VMUsedSizeInBytes" },
                    { "VM_GUEST_SIZE_IN_BYTES", "VMGuestSizeInBytes" },
                    { "VM_DATACENTER", "VMDataCenter" },
                    { "VM_CLUSTER", "VMCluster" },
                    { "VM_HOST", "VMHost" },
                    { "VM_HOST_VERSION", "VMHostVersion" },
                    { "VM_DATASTORE", "VMDataStore" },
                    { "VM_CLIENT_NAME", "VMClientName" },
                    { "VM_DETAILS_DOC_ID", "VMDetailsDocId" },
                    { "VSA_CLIENT_ID", "VSAClientId" },
                    { "VSA_APPLICATION_ID", "VSAApplicationId" }
                };
            }
            return vmFieldMapping;
        }

        /// <summary>
        /// The smallest shared table, with three entries. CONTENTID maps to lower-case "contentid"
        /// and INDEXED_AT to "IndexTime".
        /// </summary>
        public static Dictionary<string, string> GetContentStoreBaseFieldMapping()
        {
            if (csBaseFieldMapping == null)
            {
                csBaseFieldMapping = new Dictionary<string, string>
                {
                    { "CONTENTID", "contentid" },
                    { "INDEXED_AT", "IndexTime" },
                    { "SPELL", "defaultSearchField" },
                };
            }
            return csBaseFieldMapping;
        }

        /// <summary>
        /// Holds one entry. CV_TURBO_GUID_KEY is a separate key from CV_TURBO_GUID, so it never
        /// overrides the protected or OneDrive entry when tables are combined.
        /// </summary>
        public static Dictionary<string, string> GetContentStoreVersionFieldMapping()
        {
            if (csVersionFieldMapping == null)
            {
                csVersionFieldMapping = new Dictionary<string, string>
                {
                    { "CV_TURBO_GUID_KEY", "CVTurboGUIDKey" },
                };
            }
            return csVersionFieldMapping;
        }

        /// <summary>
        /// Holds one entry, mapping METADATA to "IdxMetaData". It is cached apart from the larger
        /// file-system table.
        /// </summary>
        public static Dictionary<string, string> GetContentStoreFSFieldMapping()
        {
            if (csFSFieldMapping == null)
            {
                csFSFieldMapping = new Dictionary<string, string>
                {
                    { "METADATA", "IdxMetaData" },
                };
            }
            return csFSFieldMapping;
        }

        /// <summary>
        /// Mixes a subset of the email and file-system entries under the same targets, except
        /// FILE_FOLDER, which maps to "FolderName" here instead of "FolderPath". Placing this table
        /// after the file-system one in CombineFieldMappings therefore turns FILE_FOLDER into
        /// "FolderName".
        /// </summary>
        public static Dictionary<string, string> GetContentStoreAllViewFieldMapping()
        {
            if (csAllViewFieldMapping == null)
            {
                csAllViewFieldMapping = new Dictionary<string, string>
                {
                    { "EMAIL_SUBJECT", "Subject" },
                    { "FOLDER", "Folder" },
                    { "FOLDER_PATH", "Folder" },
                    { "EMAIL_FOLDER_SORT", "Folder_sort" },
                    { "FILE_NAME", "FileName" },
                    { "FAST_URL", "FilePath" },
                    { "CI_URL", "FilePath" },
                    { "FILE_FOLDER_PATH", "FolderPath" },
                    { "FILE_FOLDER", "FolderName" }
                };
            }
            return csAllViewFieldMapping;
        }

        /// <summary>
        /// CI_URL maps to "Url" here, replacing "FilePath" from the file-system table when passed
        /// later to CombineFieldMappings. CV_TURBO_GUID uses the lower-case spelling "cvturboguid".
        /// </summary>
        public static Dictionary<string, string> GetContentStoreOneDriveFieldMapping()
        {
            if (csOneDriveFieldMapping == null)
            {
                csOneDriveFieldMapping = new Dictionary<string, string>
                {
                    { "APP_SPECIFIC_NODE_ID", "OneDriveNodeId" },
                    { "APP_SPECIFIC_NODE_NAME", "OneDriveNodeName" },
                    { "APP_SPECIFIC_OWNER_NAME", "OneDriveOwnerName" },
                    { "CV_TURBO_GUID", "cvturboguid" },
                    { "CI_URL", "Url" },
                };
            }
            return csOneDriveFieldMapping;
        }

        /// <summary>
        /// Holds only CI_URL → "Url". It exists so that CI_URL can be redirected from "FilePath" by
        /// passing this table after the file-system or common AD tables.
        /// </summary>
        public static Dictionary<string, string> GetContentStoreSharePointFieldMapping()
        {
            if (csSharePointFieldMapping == null)
            {
                csSharePointFieldMapping = new Dictionary<string, string>()
                {
                    { "CI_URL", "Url" },
                };
            }
            return csSharePointFieldMapping;
        }

        /// <summary>
        /// Copies the given tables, in argument order, into one new dictionary and leaves the
        /// cached tables untouched, so the result can be changed freely. With no arguments it
        /// returns an empty dictionary. A null entry in the array makes the foreach throw
        /// NullReferenceException. Example: passing the file-system table then the OneDrive table
        /// gives CI_URL → "Url", while the reverse order gives "FilePath".
        /// </summary>
        public static Dictionary<string, string> CombineFieldMappings(params Dictionary<string, string>[] fieldMappings)
        {
            // A new dictionary on every call, so two calls with the same arguments return equal
            // but separate objects.
            Dictionary<string, string> combinedMapping = new Dictionary<string, string>();
            foreach (Dictionary<string, string> fieldMapping in fieldMappings)
            {
                foreach (KeyValuePair<string, string> kvp in fieldMapping)
                {
                    // The indexer assigns rather than adds, so a repeated key never throws; the
                    // value from the last table that contains it wins.
                    combinedMapping[kvp.Key] = kvp.Value;
                }
            }
            return combinedMapping;
        }

        /// <summary>
        /// Holds directory object identifiers shared by on-premises and cloud directory sources,
        /// together with the common bookkeeping keys. AD_GROUP_USERS maps to "Members", the same
        /// target as AD_ROLE_MEMBERS in the Azure AD table, so a combined table holds two keys that
        /// resolve to one field.
        /// </summary>
        public static Dictionary<string, string> GetContentStoreCommonADFieldMapping()
        {
            if(csCommonADFieldMapping == null)
            {
                csCommonADFieldMapping = new Dictionary<string, string>
                {
                    { "CI_URL", "FilePath" },
                    { "DATE_ADDED", "DateAdded" },
                    { "DELETION_SEED", "DeletionSeed" },
                    { "TRANS_CLIENT_ID", "TransactionClientId" },
                    { "DATE_DELETED", "DateDeleted" },

                    { "AD_CONTENTHASH", "ContentHash" },
                    { "AD_FLAGS", "Flags" },
                    { "AD_OBJECT_TYPE", "ObjectType" },
                    { "AD_DISPLAYNAME", "DisplayName" },
                    { "AD_MAIL", "Mail" },
                    { "AD_MAILNICKNAME", "MailNickName" },
                    { "AD_PROXY_ADDRESSES", "ProxyAddresses" },
                    { "AD_BUSINESS_PHONES", "BusinessPhones" },
                    { "AD_CITY", "City" },
                    { "AD_COUNTRY", "Country" },
                    { "AD_POSTALCODE", "PostalCode" },
                    { "AD_STATE", "State" },
                    { "AD_STREET_ADDRESS", "StreetAddress" },
                    { "ACCOUNT_ENABLED", "AccountEnabled" },
                    { "AD_COMPANY_NAME", "CompanyName" },
                    { "AD_DEPARTMENT", "Department" },
                    { "AD_GIVENNAME", "GivenName" },
                    { "AD_JOBTITLE", "JobTitle" },
                    { "AD_MOBILEPHONE", "MobilePhone" },
                    { "AD_OFFICELOCATION", "OfficeLocation" },
                    { "AD_SURNAME", "Surname" },
                    { "AD_USER_PRINCIPAL_NAME", "UserPrincipalName" },
                    { "AD_USER_TYPE", "UserType" },
                    { "AD_USER_MEMBER_OF", "MemberOf" },
                    
                    { "AD_CREATED_TIME", "CreatedDateTime" },
                    { "AD_DESCRIPTION", "Description" },
                    { "AD_GROUP_USERS", "Members" },
                };
            }
            return csCommonADFieldMapping;
        }

        /// <summary>
        /// Adds cloud-directory identifiers covering objects, domains, tenants, applications, roles
        /// and licence SKUs; every key starts with AD_. None repeats a key from
        /// GetContentStoreCommonADFieldMapping, so combining the two keeps every entry of both.
        /// </summary>
        public static Dictionary<string, string> GetContentStoreAzureADFieldMapping()
        {
            if (csAzureADFieldMapping == null)
            {
                csAzureADFieldMapping = new Dictionary<string, string>
                {
                    { "AD_ID", "ADId" },
                    { "AD_DELETED_TIME", "SourceDeletedTime" },
                    { "AD_OWNEDOBJECTS", "OwnedObjects" },
                    { "AD_SOURCE_TYPE", "SourceType" },
                    { "AD_GROUP_TYPES", "GroupTypes" },
                    { "AD_MAIL_ENABLED", "MailEnabled" },
                    { "AD_VISIBILITY", "Visibility" },
                    { "AD_AUTHENTICATION_TYPE", "AuthenticationType" },
                    { "AD_AVAILABILITY_STATUS", "AvailabilityStatus" },
                    { "AD_IS_ADMIN_MANAGED", "IsAdminManaged" },
                    { "AD_IS_DEFAULT", "IsDefault" },
                    { "AD_IS_INITIAL", "IsInitial" },
                    { "AD_IS_ROOT", "IsRoot" },
                    { "AD_IS_VERIFIED", "IsVerified" },
                    { "AD_SUPPORTED_SERVICES", "SupportedServices" },
                    { "AD_LAST_DIR_SYNC_TIME", "CompanyLastDirSyncTime" },
                    { "AD_COUNTRY_LETTER_CODE", "CountryLetterCode" },
                    { "AD_DIR_SYNC_ENABLED", "DirSyncEnabled" },
                    { "AD_MKT_NOTIFY_MAILS", "MarketingNotifyMails" },
                    { "AD_TENANT_OBJECT_TYPE", "TenantObjectType" },
                    { "AD_PREFER_LANG", "PreferredLanguage" },
                    { "AD_SEC_NOTIFY_MAILS", "SecurityNotifyMails" },
                    { "AD_SEC_NOTIFY_PHONES", "SecurityNotifyPhones" },
                    { "AD_TECH_NOTIFY_MAILS", "TechNotifyMails" },
                    { "AD_TELEPHONE_NR", "TelephoneNr" },
                    { "AD_AZURE_APP_ID", "AzureAppId" },
                    { "AD_HOME_PAGE_URL", "HomePageUrl" },
                    { "AD_TAGS", "Tags" },
                    { "AD_IDENTIFIER_URIS", "IdentifierUris" },
                    { "AD_REDIRECT_URIS", "RedirectUris" },
                    { "AD_LOGOUT_URL", "LogoutUrl" },
                    { "AD_SUPPORTED_ACCTTYPE", "SuppportedAccountType" },
                    { "AD_AZURE_APP_DISPLAY_NAME", "AzureAppDisplayName" },
                    { "AD_APP_OWNER_ORGID", "AppOwnerOrgId" },
                    { "AD_REPLY_URLS", "ReplyUrls" },
                    { "AD_PUBLISHER_NAME", "PublisherName" },
                    { "AD_SERVICE_PRINCIPAL_NAMES", "ServicePrincipalNames" },
                    { "AD_ROLE_TEMPLATE_ID", "RoleTemplateId" },
                    { "AD_ROLE_MEMBERS", "Members" },
                    { "AD_CAPABILITY_STATUS", "CapabilityStatus" },
                    { "AD_CONSUMED_UNITS", "ConsumedUnits" },
                    { "AD_SKU_ID", "SkuId" },
                    { "AD_SKU_PARTNR", "SkuPartNr" },
                    { "AD_SKU_APPLIESTO", "AppliesTo" },
                    { "AD_SKU_PREPAID_UNITS", "PrepaidUnits" },
                };
            }
            return csAzureADFieldMapping;
        }

        /// <summary>
        /// Starts with five keys that also appear with the same targets elsewhere (FILE_CREATEDTIME
        /// as in the file-system table, CV_OBJECT_GUID as in the protected table, and so on). It
        /// then adds D365_-prefixed keys. D365_OBJECT_TYPE and D365_CONTENTHASH share the targets
        /// "ObjectType" and "ContentHash" with AD_OBJECT_TYPE and AD_CONTENTHASH.
        /// </summary>
        public static Dictionary<string, string> GetContentStoreD365FieldMapping()
        {
            if (csD365FieldMapping == null)
            {
                csD365FieldMapping = new Dictionary<string, string>
                {
                    { "FILE_CREATEDTIME", "CreatedTime" },
                    { "DATE_DELETED", "DateDeleted" },
                    { "CV_OBJECT_GUID", "CVObjectGUID" },
                    { "EXPIRED_TIME", "ExpiredTime" },
                    { "RETENTION_TYPE", "RetentionType" },

                    { "D365_ID", "D365Id" },
                    { "D365_NAME", "D365Name" },
                    { "D365_DISPLAYNAME", "D365DisplayName" },
                    { "D365_OBJECT_TYPE", "ObjectType" },
                    { "D365_ENTITY_ID", "EntityId" },
                    { "D365_ENTITY_NAME", "EntityName" },
                    { "D365_INSTANCE_ID", "InstanceId" },
                    { "D365_INSTANCE_NAME", "InstanceName" },
                    { "D365_CREATEDBY_GUID", "CreatedByGUID" },
                    { "D365_CREATEDBY_NAME", "CreatedByName" },
                    { "D365_MODIFIEDBY_GUID", "ModifiedByGUID" },
                    { "D365_MODIFIEDBY_NAME", "ModifiedByName" },
                    { "D365_OWNER_GUID", "OwnerGUID" },
                    { "D365_OWNER_NAME", "OwnerName" },
                    { "D365_CONTENTHASH", "ContentHash" },
                    { "D365_FLAGS", "Flags" },
                    { "D365_INTERNAL_DETAILS", "InternalDetails" },
                };
            }
            return csD365FieldMapping;
        }

        /// <summary>
        /// Groups keys by item kind: team, item, group, channel/tab, conversation message and file.
        /// It repeats shared entries such as CI_URL → "Url", DATE_ADDED and EXT_NAME →
        /// "FileExtension". The last four entries duplicate the D365 table's targets exactly, so
        /// those two tables can be combined in either order with the same outcome for those keys.
        /// </summary>
        public static Dictionary<string, string> GetContentStoreTeamsFieldMapping()
        {
            if (csTeamsFieldMapping == null)
            {
                // Blank lines inside the initializer only separate the groups. Keys must still be
                // unique across the whole literal, because a duplicate anywhere makes Add throw on
                // the first call.
                csTeamsFieldMapping = new Dictionary<string, string>
                {
                    { "CI_URL", "Url" },
                    { "DATE_ADDED", "DateAdded" },
                    { "DATE_DELETED", "DateDeleted" },
                    { "EXT_NAME", "FileExtension" },

                    { "TEAMS_ITEM_TYPE", "TeamsItemType" },
                    { "TEAMS_NAME", "TeamsName" },
                    { "TEAMS_SMTP", "TeamsSMTP" },
                    { "TEAMS_GUID", "TeamsGUID" },

                    { "TEAMS_ITEM_ID", "TeamsItemId" },
                    { "TEAMS_ITEM_NAME", "TeamsItemName" },

                    { "TEAMS_GROUP_SMTP", "TeamsGroupSMTP" },
                    { "TEAMS_GROUP_VISIBILITY", "TeamsGroupVisibility" },

                    { "TEAMS_CHANNEL_TYPE", "TeamsChannelType" },
                    { "TEAMS_TAB_TYPE", "TeamsTabType" },
                    { "TEAMS_TAB_CANVAS_ID", "TeamsTabCanvasId" },

                    { "TEAMS_CONV_ITEM_TYPE", "TeamsConvItemType" },
                    { "TEAMS_CONV_MESSAGE_TYPE", "TeamsConvMessageType" },
                    { "TEAMS_CONV_SUBJECT", "TeamsConvSubject" },
                    { "TEAMS_CONV_IMPORTANCE", "TeamsConvImportance" },
                    { "TEAMS_CONV_SENDER_TYPE", "TeamsConvSenderType" },
                    { "TEAMS_CONV_SENDER_ID", "TeamsConvSenderId" },
                    { "TEAMS_CONV_SENDER_NAME", "TeamsConvSenderName" },
                    { "TEAMS_CONV_ATTACHMENT_LIST", "TeamsConvAttachmentList" },
                    { "TEAMS_CONV_ATTACHMENT_COUNT", "TeamsConvAttachmentCount" },
                    { "TEAMS_CONV_HAS_REPLIES", "TeamsConvHasReplies" },
                    { "TEAMS_CONV_HAS_HOSTED_CONTENT", "TeamsConvHasHostedContent" },

                    { "TEAMS_FILE_CREATOR_TYPE", "TeamsFileCreatorType" },
                    { "TEAMS_FILE_CREATOR_ID", "TeamsFileCreatorId" },
                    { "TEAMS_FILE_CREATOR_NAME", "TeamsFileCreatorName" },
                    { "TEAMS_FILE_MODIFIER_TYPE", "TeamsFileModifierType" },
                    { "TEAMS_FILE_MODIFIER_ID", "TeamsFileModifierId" },
                    { "TEAMS_FILE_MODIFIER_NAME", "TeamsFileModifierName" },
                    { "TEAMS_FILE_MIME_TYPE", "TeamsFileMimeType" },

                    { "CV_OBJECT_GUID", "CVObjectGUID" },
                    { "FILE_CREATEDTIME", "CreatedTime" },
                    { "EXPIRED_TIME", "ExpiredTime" },
                    { "RETENTION_TYPE", "RetentionType" },
                };
            }
            return csTeamsFieldMapping;
        }
    }
}
