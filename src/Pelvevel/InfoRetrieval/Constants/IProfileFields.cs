using System.Collections.Generic;

namespace Pelvevel.InfoRetrieval.Constants
{
    /// <summary>
    /// Index profile field groups.
    /// </summary>
    public static class IProfileFields
    {
        /// <summary>
        /// Facets (client field names) that only the file-system view supports: the default file
        /// facets that the e-mail and combined views do not request.
        /// </summary>
        public static IEnumerable<string> FileSystemOnlyFacets { get; } = new List<string>
        {
            "EXT_NAME"
        };

        /// <summary>
        /// Facets (client field names) that only the e-mail view supports: the default e-mail
        /// facets that the file-system and combined views do not request.
        /// </summary>
        public static IEnumerable<string> EmailOnlyFacets { get; } = new List<string>
        {
            "EMAIL_FROM_STRING",
            "HAS_ATTACHMENT",
            "CUSTODIAN",
            "FOLDER_PATH"
        };

        /// <summary>
        /// File search options; none is used by the plug-in.
        /// </summary>
        public enum FileSearchOptions
        {
        }

        /// <summary>
        /// E-mail search options; none is used by the plug-in.
        /// </summary>
        public enum EmailSearchOptions
        {
        }
    }
}
