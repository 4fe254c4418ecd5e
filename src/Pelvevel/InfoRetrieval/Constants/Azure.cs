namespace Pelvevel.InfoRetrieval.Constants
{
    /// <summary>
    /// Identity directory (Azure AD) constants.
    /// </summary>
    public class Azure
    {
        /// <summary>
        /// Kind of a directory object, stored in the index as its number.
        /// </summary>
        public enum AzureADObjectType
        {
            USER = 1,
            GROUP = 2,
            DOMAIN = 3,
            TENANT = 4,
            APPLICATION = 5,
            SERVICEPRINCIPAL = 6,
            DIRECTORYROLE = 7,
            DIRECTORYROLETEMPLATE = 8,
            SUBSCRIBEDSKU = 9
        }
    }
}
