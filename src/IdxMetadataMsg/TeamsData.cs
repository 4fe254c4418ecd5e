namespace IdxMetadataMsg
{
    /// <summary>
    /// Index metadata of a Teams item. Times are Unix seconds.
    /// </summary>
    public class TeamsData
    {
        /// <summary>Id of the item.</summary>
        public string teamsItemId { get; set; }
        /// <summary>Name of the item.</summary>
        public string teamsItemName { get; set; }
        /// <summary>Kind of item.</summary>
        public TeamsItemType teamsItemType { get; set; }
        /// <summary>Creation time.</summary>
        public int createdTime { get; set; }
        /// <summary>The team the item comes from.</summary>
        public SrcTeamInfo srcTeamInfo { get; set; }
        /// <summary>Data of a team (group).</summary>
        public TeamsGroupData groupData { get; set; }
        /// <summary>Data of a channel.</summary>
        public TeamsChannelData channelData { get; set; }
        /// <summary>Data of a tab.</summary>
        public TeamsTabData tabData { get; set; }
        /// <summary>Data of a conversation item.</summary>
        public TeamsConvData convData { get; set; }
        /// <summary>Data of a file.</summary>
        public TeamsFileData fileData { get; set; }
    }

    /// <summary>
    /// Kind of Teams item, as the index stores it (a number).
    /// </summary>
    public enum TeamsItemType
    {
        /// <summary>Not set (0); lets an unset value serialise.</summary>
        none = 0
    }

    /// <summary>
    /// Kind of conversation item, as the index stores it (a number).
    /// </summary>
    public enum TeamsConvItemType
    {
        /// <summary>Not set (0); lets an unset value serialise.</summary>
        none = 0
    }

    /// <summary>
    /// Kind of sender or author, as the index stores it (a number).
    /// </summary>
    public enum TeamsSourceType
    {
        /// <summary>Not set (0); lets an unset value serialise.</summary>
        none = 0
    }

    /// <summary>
    /// The team an item comes from.
    /// </summary>
    public class SrcTeamInfo
    {
        /// <summary>Guid of the team.</summary>
        public string srcTeamGUID { get; set; }
        /// <summary>Name of the team.</summary>
        public string srcTeamName { get; set; }
        /// <summary>SMTP address of the team.</summary>
        public string srcTeamSmtpAddress { get; set; }
    }

    /// <summary>
    /// Data of a team.
    /// </summary>
    public class TeamsGroupData
    {
        /// <summary>SMTP address.</summary>
        public string teamSmtp { get; set; }
        /// <summary>Visibility.</summary>
        public string teamVisibility { get; set; }
    }

    /// <summary>
    /// Data of a channel.
    /// </summary>
    public class TeamsChannelData
    {
        /// <summary>Type of the channel.</summary>
        public string channelType { get; set; }
    }

    /// <summary>
    /// Data of a tab.
    /// </summary>
    public class TeamsTabData
    {
        /// <summary>Id of the canvas.</summary>
        public string canvasId { get; set; }
        /// <summary>Type of the tab.</summary>
        public string tabType { get; set; }
    }

    /// <summary>
    /// Data of a conversation item.
    /// </summary>
    public class TeamsConvData
    {
        /// <summary>Kind of conversation item.</summary>
        public TeamsConvItemType convItemType { get; set; }
        /// <summary>Kind of sender.</summary>
        public TeamsSourceType teamsConvSenderType { get; set; }
        /// <summary>Number of attachments.</summary>
        public uint teamsConvAttachmentCount { get; set; }
        /// <summary>True when the item has replies.</summary>
        public bool teamsConvHasReplies { get; set; }
        /// <summary>True when the item has hosted contents.</summary>
        public bool teamsConvHasHostedContents { get; set; }
        /// <summary>Attachments.</summary>
        public string teamsConvAttachmentList { get; set; }
        /// <summary>Importance.</summary>
        public string teamsConvImportance { get; set; }
        /// <summary>Message type.</summary>
        public string teamsConvMessageType { get; set; }
        /// <summary>Id of the sender.</summary>
        public string teamsConvSenderId { get; set; }
        /// <summary>Name of the sender.</summary>
        public string teamsConvSenderName { get; set; }
        /// <summary>Subject.</summary>
        public string teamsConvSubject { get; set; }
    }

    /// <summary>
    /// Data of a file.
    /// </summary>
    public class TeamsFileData
    {
        /// <summary>Id of the creator.</summary>
        public string teamsFileCreatorId { get; set; }
        /// <summary>Name of the creator.</summary>
        public string teamsFileCreatorName { get; set; }
        /// <summary>MIME type.</summary>
        public string teamsFileMimeType { get; set; }
        /// <summary>Id of the last modifier.</summary>
        public string teamsFileModifierId { get; set; }
        /// <summary>Name of the last modifier.</summary>
        public string teamsFileModifierName { get; set; }
        /// <summary>Kind of creator.</summary>
        public TeamsSourceType teamsFileCreatorType { get; set; }
        /// <summary>Kind of last modifier.</summary>
        public TeamsSourceType teamsFileModifierType { get; set; }
    }
}
