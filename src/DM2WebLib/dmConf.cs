using System;
using System.Globalization;
using System.Linq;
using Pelvevel.Utils;

namespace DM2WebLib
{
    /// <summary>
    /// Settings of the plug-in. The "...FromRegistry" values are read from
    /// HKLM\SOFTWARE\PelveVel Systems\Galaxy\Instance001\SearchEngine through RegistryUtils; where
    /// there is no registry (not Windows) they are empty, which the callers take as "use the
    /// defaults".
    /// </summary>
    public static class dmConf
    {
        private const string RegistryInstance = "Instance001";
        private const string RegistrySection = "SearchEngine";

        /// <summary>
        /// Timeout of the requests to the search engine: one minute.
        /// </summary>
        private const int TimeoutInMS = 60000;

        /// <summary>
        /// When true, keyword searches add qf=conv^2 &lt;KEYWORD field&gt;^1 so that conversation
        /// matches rank higher. Off by default.
        /// </summary>
        public static bool AllowCustomRanking { get; set; }

        /// <summary>
        /// Whether the export files are deleted when the export stream closes (isDeleteFile). On by
        /// default.
        /// </summary>
        public static bool DeleteExportFiles { get; set; } = true;

        /// <summary>
        /// Timeout in ms of the requests to the search engine (60000).
        /// </summary>
        public static int getTimeoutInMS()
        {
            return TimeoutInMS;
        }

        /// <summary>
        /// Whether the export files are deleted when the export stream closes (DeleteExportFiles).
        /// </summary>
        public static bool isDeleteFile()
        {
            return DeleteExportFiles;
        }

        /// <summary>
        /// Default of SolrQueryLayer.IsPartialResultsAllowd: false, so a query needs its first
        /// host; a layer can still turn partial results on through that property.
        /// </summary>
        public static bool IsPartialResultAllowedInAnalytics()
        {
            return false;
        }

        /// <summary>
        /// Whether the engine takes {!terms f=...} queries for APPID and CLIENTID lists: true.
        /// </summary>
        public static bool IsTermQuerySupported()
        {
            return true;
        }

        /// <summary>
        /// Field-name suffix of a language given by its English name (e.g. "ENGLISH" gives "en",
        /// "FRENCH" gives "fr"); null when the name is not a known language.
        /// </summary>
        public static string GetLanguageExtension(string language)
        {
            CultureInfo culture = CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                .FirstOrDefault(c => string.Equals(c.EnglishName, language, StringComparison.OrdinalIgnoreCase));
            return culture == null ? null : culture.TwoLetterISOLanguageName;
        }

        /// <summary>
        /// Comma-separated default facet fields (registry value "sFacetChoice"); empty when unset.
        /// </summary>
        public static string GetFacetsFromRegistry()
        {
            return ReadRegistry("sFacetChoice");
        }

        /// <summary>
        /// Comma-separated Download Center boost fields (registry value
        /// "sDownloadCenterBoostParams"); empty when unset.
        /// </summary>
        public static string GetDownloadCenterBoostParamsFromRegistry()
        {
            return ReadRegistry("sDownloadCenterBoostParams");
        }

        /// <summary>
        /// The registry value, or empty without a registry.
        /// </summary>
        private static string ReadRegistry(string key)
        {
            return RegistryUtils.readRegistry(RegistryInstance, RegistrySection, key);
        }
    }
}
