namespace IdxMetadataMsg
{
    /// <summary>
    /// Index metadata of a directory (Azure AD) object. Only the block of the object's type is
    /// filled, except for METADATA items, which fill every block. Times are Unix seconds;
    /// multi-valued fields hold the joined text.
    /// </summary>
    public class AzureADDataV2
    {
        /// <summary>Kind of object.</summary>
        public AzureADObjectType objType { get; set; }
        /// <summary>Fields common to every kind.</summary>
        public AzureADCommonData commonData { get; set; }
        /// <summary>User fields.</summary>
        public AzureADUserData userData { get; set; }
        /// <summary>Group fields.</summary>
        public AzureADGroupData groupData { get; set; }
        /// <summary>Domain fields.</summary>
        public AzureADDomainData domainData { get; set; }
        /// <summary>Application fields.</summary>
        public AzureADApplicationData applicationData { get; set; }
        /// <summary>Service principal fields.</summary>
        public AzureADServicePrincipalData servicePrincipalData { get; set; }
        /// <summary>Tenant fields.</summary>
        public AzureADTenantData tenantData { get; set; }
        /// <summary>Subscribed SKU fields.</summary>
        public AzureADSubscribedSKUData subscribedSKUData { get; set; }
        /// <summary>Directory role fields.</summary>
        public AzureADDirectoryRolesData dirRolesData { get; set; }
        /// <summary>Directory role template fields.</summary>
        public AzureADDirRoleTemplateData dirRoleTemplateData { get; set; }
    }

    /// <summary>
    /// Kind of directory object; the index stores the number.
    /// </summary>
    public enum AzureADObjectType
    {
        /// <summary>Not set (0); lets an unset value serialise.</summary>
        none = 0,
        /// <summary>User.</summary>
        USER = 1,
        /// <summary>Group.</summary>
        GROUP = 2,
        /// <summary>Domain.</summary>
        DOMAIN = 3,
        /// <summary>Tenant.</summary>
        TENANT = 4,
        /// <summary>Application.</summary>
        APPLICATION = 5,
        /// <summary>Service principal.</summary>
        SERVICE_PRINCIPLE = 6,
        /// <summary>Directory role.</summary>
        DIRECTORY_ROLES = 7,
        /// <summary>Directory role template.</summary>
        DIRECTORY_ROLE_TEMPLATE = 8,
        /// <summary>Subscribed SKU.</summary>
        SUBSCRIBED_SKU = 9,
        /// <summary>Metadata item: every block is filled.</summary>
        METADATA = 10
    }

    /// <summary>
    /// Flags of a directory object, as the index stores them (a number).
    /// </summary>
    public enum AzureADFlags
    {
        /// <summary>Not set (0); lets an unset value serialise.</summary>
        none = 0
    }

    /// <summary>
    /// Source of a user or group, as the index stores it (a number).
    /// </summary>
    public enum AzureADSourceType
    {
        /// <summary>Not set (0); lets an unset value serialise.</summary>
        none = 0
    }

    /// <summary>
    /// Fields common to every directory object.
    /// </summary>
    public class AzureADCommonData
    {
        /// <summary>Id.</summary>
        public string id { get; set; }
        /// <summary>Name to show.</summary>
        public string displayName { get; set; }
        /// <summary>Mail address.</summary>
        public string mail { get; set; }
        /// <summary>Mail nickname.</summary>
        public string mailNickName { get; set; }
        /// <summary>Deletion time.</summary>
        public int deletedTime { get; set; }
        /// <summary>Flags.</summary>
        public AzureADFlags flags { get; set; }
    }

    /// <summary>
    /// Fields of a user.
    /// </summary>
    public class AzureADUserData
    {
        /// <summary>True when the account is enabled.</summary>
        public bool accountEnabled { get; set; }
        /// <summary>Source of the user.</summary>
        public AzureADSourceType sourceType { get; set; }
        /// <summary>Business phones.</summary>
        public string businessPhones { get; set; }
        /// <summary>City.</summary>
        public string city { get; set; }
        /// <summary>Company name.</summary>
        public string companyName { get; set; }
        /// <summary>Country.</summary>
        public string country { get; set; }
        /// <summary>Department.</summary>
        public string department { get; set; }
        /// <summary>Given name.</summary>
        public string givenName { get; set; }
        /// <summary>Job title.</summary>
        public string jobTitle { get; set; }
        /// <summary>Mobile phone.</summary>
        public string mobilePhone { get; set; }
        /// <summary>Office location.</summary>
        public string officeLocation { get; set; }
        /// <summary>Owned objects.</summary>
        public string ownedObjects { get; set; }
        /// <summary>Postal code.</summary>
        public string postalCode { get; set; }
        /// <summary>Proxy addresses.</summary>
        public string proxyAddresses { get; set; }
        /// <summary>State.</summary>
        public string state { get; set; }
        /// <summary>Street address.</summary>
        public string streetAddress { get; set; }
        /// <summary>Surname.</summary>
        public string surName { get; set; }
        /// <summary>User principal name.</summary>
        public string userPrincipalName { get; set; }
        /// <summary>User type.</summary>
        public string userType { get; set; }
    }

    /// <summary>
    /// Fields of a group.
    /// </summary>
    public class AzureADGroupData
    {
        /// <summary>Creation time.</summary>
        public int createdDateTime { get; set; }
        /// <summary>True when mail is enabled.</summary>
        public bool mailEnabled { get; set; }
        /// <summary>Source of the group.</summary>
        public AzureADSourceType sourceType { get; set; }
        /// <summary>Description.</summary>
        public string description { get; set; }
        /// <summary>Group types.</summary>
        public string groupTypes { get; set; }
        /// <summary>Proxy addresses.</summary>
        public string proxyAddresses { get; set; }
        /// <summary>Members.</summary>
        public string users { get; set; }
        /// <summary>Visibility.</summary>
        public string visibility { get; set; }
    }

    /// <summary>
    /// Fields of a domain.
    /// </summary>
    public class AzureADDomainData
    {
        /// <summary>True when managed by an admin.</summary>
        public bool isAdminManaged { get; set; }
        /// <summary>True for the default domain.</summary>
        public bool isDefault { get; set; }
        /// <summary>True for the initial domain.</summary>
        public bool isInitial { get; set; }
        /// <summary>True for a root domain.</summary>
        public bool isRoot { get; set; }
        /// <summary>True when verified.</summary>
        public bool isVerified { get; set; }
        /// <summary>Authentication type.</summary>
        public string authenticationType { get; set; }
        /// <summary>Availability status.</summary>
        public string availabilityStatus { get; set; }
        /// <summary>Supported services.</summary>
        public string supportedServices { get; set; }
    }

    /// <summary>
    /// Fields of an application.
    /// </summary>
    public class AzureADApplicationData
    {
        /// <summary>Creation time.</summary>
        public int createdDateTime { get; set; }
        /// <summary>Application id.</summary>
        public string applicationId { get; set; }
        /// <summary>Home page URL.</summary>
        public string homePageUrl { get; set; }
        /// <summary>Identifier URIs.</summary>
        public string identifiierUris { get; set; }
        /// <summary>Logout URL.</summary>
        public string logoutUrl { get; set; }
        /// <summary>Redirect URIs.</summary>
        public string redirectUris { get; set; }
        /// <summary>Supported account types.</summary>
        public string supportedTypes { get; set; }
        /// <summary>Tags.</summary>
        public string tags { get; set; }
    }

    /// <summary>
    /// Fields of a service principal.
    /// </summary>
    public class AzureADServicePrincipalData
    {
        /// <summary>True when the account is enabled.</summary>
        public bool accountEnabled { get; set; }
        /// <summary>Name of the application.</summary>
        public string appDisplayName { get; set; }
        /// <summary>Application id.</summary>
        public string applicationId { get; set; }
        /// <summary>Id of the owning organisation.</summary>
        public string appOwnerOrgId { get; set; }
        /// <summary>Home page URL.</summary>
        public string homePageUrl { get; set; }
        /// <summary>Publisher name.</summary>
        public string publisherName { get; set; }
        /// <summary>Reply URLs.</summary>
        public string replyUrls { get; set; }
        /// <summary>Service principal names.</summary>
        public string servicePrincipalNames { get; set; }
        /// <summary>Tags.</summary>
        public string tags { get; set; }
    }

    /// <summary>
    /// Fields of a tenant.
    /// </summary>
    public class AzureADTenantData
    {
        /// <summary>True when directory sync is enabled.</summary>
        public bool dirSyncEnabled { get; set; }
        /// <summary>Business phones.</summary>
        public string businessPhones { get; set; }
        /// <summary>City.</summary>
        public string city { get; set; }
        /// <summary>Country.</summary>
        public string country { get; set; }
        /// <summary>Country letter code.</summary>
        public string countryLetterCode { get; set; }
        /// <summary>Time of the last directory sync.</summary>
        public string lastDirSyncTime { get; set; }
        /// <summary>Marketing notification mails.</summary>
        public string mktNotificationMails { get; set; }
        /// <summary>Object type.</summary>
        public string objectType { get; set; }
        /// <summary>Postal code.</summary>
        public string postalCode { get; set; }
        /// <summary>Preferred language.</summary>
        public string preferredLanguage { get; set; }
        /// <summary>Security notification mails.</summary>
        public string secNotificationMails { get; set; }
        /// <summary>Security notification phones.</summary>
        public string secNotificationPhones { get; set; }
        /// <summary>State.</summary>
        public string state { get; set; }
        /// <summary>Street.</summary>
        public string street { get; set; }
        /// <summary>Technical notification mails.</summary>
        public string techNotificationMails { get; set; }
        /// <summary>Telephone number.</summary>
        public string telephoneNr { get; set; }
    }

    /// <summary>
    /// Fields of a subscribed SKU.
    /// </summary>
    public class AzureADSubscribedSKUData
    {
        /// <summary>Capability status.</summary>
        public bool capabilityStatus { get; set; }
        /// <summary>Consumed units.</summary>
        public int consumedUnits { get; set; }
        /// <summary>What the SKU applies to.</summary>
        public string appliesTo { get; set; }
        /// <summary>Id.</summary>
        public string id { get; set; }
        /// <summary>Prepaid units.</summary>
        public string prepaidUnits { get; set; }
        /// <summary>SKU part number.</summary>
        public string skuPartNr { get; set; }
    }

    /// <summary>
    /// Fields of a directory role.
    /// </summary>
    public class AzureADDirectoryRolesData
    {
        /// <summary>Description.</summary>
        public string description { get; set; }
        /// <summary>Members.</summary>
        public string members { get; set; }
        /// <summary>Id of the role template.</summary>
        public string roleTemplateId { get; set; }
    }

    /// <summary>
    /// Fields of a directory role template.
    /// </summary>
    public class AzureADDirRoleTemplateData
    {
        /// <summary>Description.</summary>
        public string description { get; set; }
    }
}
