namespace IdxMetadataMsg
{
    /// <summary>
    /// Index metadata of a D365 item. Times are Unix seconds.
    /// </summary>
    public class D365Data
    {
        /// <summary>Id.</summary>
        public string id { get; set; }
        /// <summary>Name.</summary>
        public string name { get; set; }
        /// <summary>Name to show.</summary>
        public string displayName { get; set; }
        /// <summary>Id of the entity.</summary>
        public string entityId { get; set; }
        /// <summary>Name of the entity.</summary>
        public string entityName { get; set; }
        /// <summary>Id of the instance.</summary>
        public string instanceId { get; set; }
        /// <summary>Name of the instance.</summary>
        public string instanceName { get; set; }
        /// <summary>Internal details.</summary>
        public string internalDetails { get; set; }
        /// <summary>Guid of the creator.</summary>
        public string createdByGuid { get; set; }
        /// <summary>Name of the creator.</summary>
        public string createdByName { get; set; }
        /// <summary>Guid of the last modifier.</summary>
        public string modifiedByGuid { get; set; }
        /// <summary>Name of the last modifier.</summary>
        public string modifiedByName { get; set; }
        /// <summary>Guid of the owner.</summary>
        public string ownerGuid { get; set; }
        /// <summary>Name of the owner.</summary>
        public string ownerName { get; set; }
        /// <summary>Creation time.</summary>
        public int createdTime { get; set; }
        /// <summary>Kind of object.</summary>
        public D365ObjectType type { get; set; }
        /// <summary>Flags.</summary>
        public D365Flags flags { get; set; }
    }

    /// <summary>
    /// Kind of D365 object, as the index stores it (a number).
    /// </summary>
    public enum D365ObjectType
    {
        /// <summary>Not set (0); lets an unset value serialise.</summary>
        none = 0
    }

    /// <summary>
    /// Flags of a D365 item, as the index stores them (a number).
    /// </summary>
    public enum D365Flags
    {
        /// <summary>Not set (0); lets an unset value serialise.</summary>
        none = 0
    }
}
