using System.Collections.Generic;

namespace DM2ContentIndexingMsg
{
    /// <summary>
    /// One item of a search result. Times are Unix seconds.
    /// </summary>
    public class GResultItem
    {
        /// <summary>Id of the document in the index.</summary>
        public string documentId { get; set; }
        /// <summary>Turbo guid of the item.</summary>
        public string turboGuid { get; set; }
        /// <summary>Guid of the parent item.</summary>
        public string parentGuid { get; set; }
        /// <summary>Guid of the object.</summary>
        public string cvObjectGuid { get; set; }
        /// <summary>Hash of the item.</summary>
        public string itemHash { get; set; }
        /// <summary>Id of the archive file.</summary>
        public long aFileId { get; set; }
        /// <summary>Offset in the archive file.</summary>
        public long aFileOffset { get; set; }
        /// <summary>Length in the archive file.</summary>
        public long aFileLength { get; set; }
        /// <summary>Id of the backup job.</summary>
        public long jobId { get; set; }
        /// <summary>Id of the content-indexing job.</summary>
        public long ciJobId { get; set; }
        /// <summary>Size in KB.</summary>
        public long sizeKB { get; set; }
        /// <summary>Ticks of the item.</summary>
        public long ticks { get; set; }
        /// <summary>Application type.</summary>
        public int appType { get; set; }
        /// <summary>Application id.</summary>
        public int appId { get; set; }
        /// <summary>Number of the commcell.</summary>
        public int commcellNo { get; set; }
        /// <summary>Id of the client.</summary>
        public int clientId { get; set; }
        /// <summary>Id of the cloud.</summary>
        public int cloudId { get; set; }
        /// <summary>Id of the transaction client.</summary>
        public int tranClientID { get; set; }
        /// <summary>Data type of the item.</summary>
        public int dataType { get; set; }
        /// <summary>Application type of the reference copy.</summary>
        public int refcopyAppType { get; set; }
        /// <summary>Rank (score) of the item.</summary>
        public double rank { get; set; }
        /// <summary>True for a duplicate item.</summary>
        public bool isDuplicate { get; set; }
        /// <summary>Modification time.</summary>
        public int modifiedTime { get; set; }
        /// <summary>Access time.</summary>
        public int accessTime { get; set; }
        /// <summary>Backup time.</summary>
        public int backupTime { get; set; }
        /// <summary>End time of the backup.</summary>
        public int backupEndTime { get; set; }
        /// <summary>Time the item was added.</summary>
        public int itemAddedTime { get; set; }
        /// <summary>Date the item was added.</summary>
        public int dateAdded { get; set; }
        /// <summary>Date the item was deleted.</summary>
        public int dateDeleted { get; set; }
        /// <summary>Name of the client.</summary>
        public string clientName { get; set; }
        /// <summary>Client guid of the reference copy.</summary>
        public string refcopyClientGuid { get; set; }
        /// <summary>Client name of the reference copy.</summary>
        public string refcopyClientName { get; set; }
        /// <summary>MIME type.</summary>
        public string MIMEType { get; set; }
        /// <summary>URL to view the source.</summary>
        public string viewsourceurl { get; set; }
        /// <summary>Error of a push.</summary>
        public string pushError { get; set; }
        /// <summary>Document vector.</summary>
        public string docVector { get; set; }
        /// <summary>Dynamic teaser (highlighted text).</summary>
        public string dynTeaser { get; set; }
        /// <summary>Entities of the item.</summary>
        public string entity { get; set; }
        /// <summary>File name.</summary>
        public string fileName { get; set; }
        /// <summary>File name with highlighting.</summary>
        public string fileNameHTML { get; set; }
        /// <summary>File path.</summary>
        public string filePath { get; set; }
        /// <summary>Folder path.</summary>
        public string folderPath { get; set; }
        /// <summary>Folder path with highlighting.</summary>
        public string folderPathHTML { get; set; }
        /// <summary>Thumbnail.</summary>
        public string thumbnail { get; set; }
        /// <summary>Application specific data (mail, Teams, D365, directory).</summary>
        public GAppSpecificResult appSpecific { get; set; }
        /// <summary>Custom properties.</summary>
        public NameValueMaps customProperties { get; set; }
        /// <summary>Geographic location.</summary>
        public GeoLocation geoLocation { get; set; }
        /// <summary>NFS cache details.</summary>
        public NFSCacheInfo nfsCacheInfo { get; set; }
        /// <summary>Share permissions.</summary>
        public ShareDetails shareDetails { get; set; }
        /// <summary>Tags of the item.</summary>
        public GTags tags { get; set; }
    }

    /// <summary>
    /// Application specific data of a result item.
    /// </summary>
    public class GAppSpecificResult
    {
        /// <summary>E-mail data.</summary>
        public GEMailResult eMail { get; set; }
        /// <summary>Flags of the item.</summary>
        public AppSpecificItemFlags appSpecificFlags { get; set; }
        /// <summary>Directory (Azure AD) data.</summary>
        public IdxMetadataMsg.AzureADDataV2 azureADItem { get; set; }
        /// <summary>D365 data.</summary>
        public IdxMetadataMsg.D365Data d365Item { get; set; }
        /// <summary>Teams data.</summary>
        public IdxMetadataMsg.TeamsData teamsItem { get; set; }
    }

    /// <summary>
    /// E-mail data of a result item. The *HTML members hold the highlighted text.
    /// </summary>
    public class GEMailResult
    {
        /// <summary>Sender.</summary>
        public string from { get; set; }
        /// <summary>Recipients.</summary>
        public string to { get; set; }
        /// <summary>Copy recipients.</summary>
        public string cc { get; set; }
        /// <summary>Blind copy recipients.</summary>
        public string bcc { get; set; }
        /// <summary>SMTP sender.</summary>
        public string smtpFrom { get; set; }
        /// <summary>SMTP recipients.</summary>
        public string smtpTo { get; set; }
        /// <summary>SMTP copy recipients.</summary>
        public string smtpCC { get; set; }
        /// <summary>SMTP blind copy recipients.</summary>
        public string smtpBCC { get; set; }
        /// <summary>Sender, highlighted.</summary>
        public string fromHTML { get; set; }
        /// <summary>Recipients, highlighted.</summary>
        public string toHTML { get; set; }
        /// <summary>Copy recipients, highlighted.</summary>
        public string ccHTML { get; set; }
        /// <summary>Blind copy recipients, highlighted.</summary>
        public string bccHTML { get; set; }
        /// <summary>SMTP sender, highlighted.</summary>
        public string smtpFromHTML { get; set; }
        /// <summary>SMTP recipients, highlighted.</summary>
        public string smtpToHTML { get; set; }
        /// <summary>SMTP copy recipients, highlighted.</summary>
        public string smtpCCHTML { get; set; }
        /// <summary>SMTP blind copy recipients, highlighted.</summary>
        public string smtpBCCHTML { get; set; }
        /// <summary>Subject.</summary>
        public string subject { get; set; }
        /// <summary>Subject, highlighted.</summary>
        public string subjectHTML { get; set; }
        /// <summary>The mail an attachment belongs to.</summary>
        public string attachedTo { get; set; }
        /// <summary>Name of the attachment.</summary>
        public string attachmentName { get; set; }
        /// <summary>Attachments.</summary>
        public string attachments { get; set; }
        /// <summary>Category.</summary>
        public string category { get; set; }
        /// <summary>Conversation id.</summary>
        public string convid { get; set; }
        /// <summary>Conversation topic.</summary>
        public string convtopic { get; set; }
        /// <summary>Data guid.</summary>
        public string dataGUID { get; set; }
        /// <summary>Entry id.</summary>
        public string entryId { get; set; }
        /// <summary>Has-attachment text.</summary>
        public string hasAttach { get; set; }
        /// <summary>Mail header.</summary>
        public string header { get; set; }
        /// <summary>Owners of the links.</summary>
        public string linkOwners { get; set; }
        /// <summary>Links.</summary>
        public string links { get; set; }
        /// <summary>Mailbox.</summary>
        public string mailBox { get; set; }
        /// <summary>Owner.</summary>
        public string owner { get; set; }
        /// <summary>Guid of the source application.</summary>
        public string srcAppGUID { get; set; }
        /// <summary>Special flag, e.g. "HasAttach".</summary>
        public string specialFlag { get; set; }
        /// <summary>Content-management status.</summary>
        public int cmstatus { get; set; }
        /// <summary>Type of mail.</summary>
        public int emailType { get; set; }
        /// <summary>Count of the group.</summary>
        public int groupCount { get; set; }
        /// <summary>Importance.</summary>
        public int importance { get; set; }
        /// <summary>Import status.</summary>
        public int importStatus { get; set; }
        /// <summary>Mailbox property type.</summary>
        public int mbxPropertyType { get; set; }
        /// <summary>Message flags.</summary>
        public int messageFlags { get; set; }
        /// <summary>Priority.</summary>
        public int priority { get; set; }
        /// <summary>Sensitivity.</summary>
        public int sensitivity { get; set; }
        /// <summary>Modification time of the message.</summary>
        public int msgModifiedTime { get; set; }
        /// <summary>True when the mail has any attachment.</summary>
        public bool hasAnyAttach { get; set; }
        /// <summary>True when the mail was migrated.</summary>
        public bool migrated { get; set; }
        /// <summary>Retention tags.</summary>
        public RetentionTagInfo retentionTag { get; set; }
    }

    /// <summary>
    /// Retention tags of a mail.
    /// </summary>
    public class RetentionTagInfo
    {
        /// <summary>Comma-joined tag ids.</summary>
        public string tagId { get; set; }
    }

    /// <summary>
    /// Flags of a result item.
    /// </summary>
    public class AppSpecificItemFlags
    {
        /// <summary>True when the item is deleted.</summary>
        public bool deleted { get; set; }
        /// <summary>True when the item is a stub.</summary>
        public bool stub { get; set; }
    }

    /// <summary>
    /// Geographic location of an item.
    /// </summary>
    public class GeoLocation
    {
        /// <summary>Latitude.</summary>
        public string latitude { get; set; }
        /// <summary>Longitude.</summary>
        public string longitude { get; set; }
    }

    /// <summary>
    /// NFS cache details of an item.
    /// </summary>
    public class NFSCacheInfo
    {
        /// <summary>Cache status.</summary>
        public int cacheStatus { get; set; }
        /// <summary>Caching time.</summary>
        public int cachingTime { get; set; }
        /// <summary>Change time.</summary>
        public int changeTime { get; set; }
        /// <summary>Version time in seconds.</summary>
        public int vtimeSec { get; set; }
        /// <summary>Number of the extent.</summary>
        public int extentNumber { get; set; }
        /// <summary>File mode.</summary>
        public int mode { get; set; }
        /// <summary>True when the item contains extents.</summary>
        public bool containsExtent { get; set; }
        /// <summary>True when the item is an extent.</summary>
        public bool isExtent { get; set; }
        /// <summary>Date of deletion.</summary>
        public long dateDeleted { get; set; }
        /// <summary>Version time.</summary>
        public long versionTime { get; set; }
        /// <summary>Extended attributes.</summary>
        public string extendedAttr { get; set; }
        /// <summary>Group.</summary>
        public string groupInfo { get; set; }
        /// <summary>Owner.</summary>
        public string ownerInfo { get; set; }
    }

    /// <summary>
    /// Share details of an item.
    /// </summary>
    public class ShareDetails
    {
        /// <summary>True when permissions are set.</summary>
        public bool isPermissionSet { get; set; }
        /// <summary>The permissions.</summary>
        public SharePermissions permissions { get; set; }
    }

    /// <summary>
    /// Allowed and denied share access.
    /// </summary>
    public class SharePermissions
    {
        /// <summary>Allowed access.</summary>
        public ShareControl allow { get; set; }
        /// <summary>Denied access.</summary>
        public ShareControl deny { get; set; }
        /// <summary>True when the permissions come from the parent.</summary>
        public bool inheritFromParent { get; set; }
    }

    /// <summary>
    /// View and edit access.
    /// </summary>
    public class ShareControl
    {
        /// <summary>Who may view.</summary>
        public ShareEntity view { get; set; }
        /// <summary>Who may edit.</summary>
        public ShareEntity edit { get; set; }
    }

    /// <summary>
    /// Users and groups of one access kind.
    /// </summary>
    public class ShareEntity
    {
        /// <summary>Users.</summary>
        public List<string> users { get; set; }
        /// <summary>Groups.</summary>
        public List<string> groups { get; set; }
    }

    /// <summary>
    /// Tags of an item.
    /// </summary>
    public class GTags
    {
        /// <summary>The tags.</summary>
        public List<GTag> tag { get; set; }
    }

    /// <summary>
    /// One tag of an item.
    /// </summary>
    public class GTag
    {
        /// <summary>Id of the tag.</summary>
        public string id { get; set; }
        /// <summary>Name of the tag.</summary>
        public string name { get; set; }
        /// <summary>Id of the user who set it.</summary>
        public string userId { get; set; }
    }

    /// <summary>
    /// A list of names with values.
    /// </summary>
    public class NameValueMaps
    {
        /// <summary>The entries.</summary>
        public List<NameValueMap> nameValues { get; set; }
    }

    /// <summary>
    /// A name with one value, or with several values in <c>values</c>.
    /// </summary>
    public class NameValueMap
    {
        /// <summary>Name.</summary>
        public string name { get; set; }
        /// <summary>Single value.</summary>
        public string value { get; set; }
        /// <summary>Values of a multi-valued entry.</summary>
        public List<string> values { get; set; }
    }
}
