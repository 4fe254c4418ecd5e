/*
 * Holds the parameter-value spellings a data source sends, as string constants in four groups:
 * languages, on/off and true/false switches, sort orders, and similarity-search modes. Incoming
 * text is compared with a constant exactly as it stands, so a value that differs in case or
 * spacing matches none of them. The values are const, so each assembly that reads one copies it in
 * at build time, and changing a value means rebuilding those callers.
 */
namespace Pelvevel.InfoRetrieval.Constants
{
    /// <summary>
    /// Parameter values as the data source spells them; SolrIRPlugin.ParamValueMap maps each one to
    /// the value the engine expects (SolrIRPlugin.ParamValue). Each value is its own member name,
    /// so all values differ (On and Off differ from ON and OFF by case, and the map compares
    /// case-sensitively).
    /// </summary>
    public static class ParameterValue
    {
        /** languages */
        public const string AFRIKAANS = "AFRIKAANS";
        /// <summary>
        /// Each language value is the English name in upper case, so mixed-case text such as
        /// "Albanian" matches no constant.
        /// </summary>
        public const string ALBANIAN = "ALBANIAN";
        public const string ARABIC = "ARABIC";
        public const string ARMENIAN = "ARMENIAN";
        public const string AZERI = "AZERI";
        public const string BANGLA = "BANGLA";
        public const string BASQUE = "BASQUE";
        public const string BOSNIAN = "BOSNIAN";
        public const string BRETON = "BRETON";
        public const string BULGARIAN = "BULGARIAN";
        public const string BYELORUSSIAN = "BYELORUSSIAN";
        public const string CATALAN = "CATALAN";
        /// <summary>
        /// Chinese has two values, one per script, and no plain CHINESE value; multi-word names
        /// join their words with an underscore, so text such as "Chinese Simplified" matches
        /// neither.
        /// </summary>
        public const string CHINESE_SIMPLIFIED = "CHINESE_SIMPLIFIED";
        public const string CHINESE_TRADITIONAL = "CHINESE_TRADITIONAL";
        public const string CROATIAN = "CROATIAN";
        public const string CZECH = "CZECH";
        public const string DANISH = "DANISH";
        public const string DUTCH = "DUTCH";
        public const string ENGLISH = "ENGLISH";
        public const string ESPERANTO = "ESPERANTO";
        public const string ESTONIAN = "ESTONIAN";
        public const string FAEROESE = "FAEROESE";
        public const string FARSI = "FARSI";
        public const string FILIPINO = "FILIPINO";
        public const string FINNISH = "FINNISH";
        public const string FRENCH = "FRENCH";
        public const string FRISIAN = "FRISIAN";
        public const string GALICIAN = "GALICIAN";
        public const string GEORGIAN = "GEORGIAN";
        public const string GERMAN = "GERMAN";
        public const string GREEK = "GREEK";
        public const string GREENLANDIC = "GREENLANDIC";
        public const string HAUSA = "HAUSA";
        public const string HEBREW = "HEBREW";
        public const string HINDI = "HINDI";
        public const string HUNGARIAN = "HUNGARIAN";
        public const string ICELANDIC = "ICELANDIC";
        public const string INDONESIAN = "INDONESIAN";
        public const string IRISH_GAELIC = "IRISH_GAELIC";
        public const string ITALIAN = "ITALIAN";
        public const string JAPANESE = "JAPANESE";
        public const string KAZAKH = "KAZAKH";
        public const string KIRGHIZ = "KIRGHIZ";
        public const string KOREAN = "KOREAN";
        public const string KURDISH = "KURDISH";
        public const string LATIN = "LATIN";
        public const string LATVIAN = "LATVIAN";
        public const string LETZEBURGESCH = "LETZEBURGESCH";
        public const string LITHUANIAN = "LITHUANIAN";
        public const string MACEDONIAN = "MACEDONIAN";
        public const string MALAY = "MALAY";
        public const string MALTESE = "MALTESE";
        public const string MAORI = "MAORI";
        public const string MONGOLIAN = "MONGOLIAN";
        /// <summary>
        /// Norwegian likewise has only two written forms, NORWEGIAN_BOKMAAL and NORWEGIAN_NYNORSK,
        /// and no plain NORWEGIAN value.
        /// </summary>
        public const string NORWEGIAN_BOKMAAL = "NORWEGIAN_BOKMAAL";
        public const string NORWEGIAN_NYNORSK = "NORWEGIAN_NYNORSK";
        public const string POLISH = "POLISH";
        public const string PORTUGUESE = "PORTUGUESE";
        public const string RHAETO_ROMANCE = "RHAETO_ROMANCE";
        public const string ROMANIAN = "ROMANIAN";
        public const string RUSSIAN = "RUSSIAN";
        public const string SAMI_NORTHERN = "SAMI_NORTHERN";
        public const string SERBIAN = "SERBIAN";
        public const string SLOVAK = "SLOVAK";
        public const string SLOVENIAN = "SLOVENIAN";
        public const string SPANISH = "SPANISH";
        public const string SWAHILI = "SWAHILI";
        public const string SWEDISH = "SWEDISH";
        public const string TAMIL = "TAMIL";
        public const string THAI = "THAI";
        public const string TURKISH = "TURKISH";
        public const string UKRAINIAN = "UKRAINIAN";
        public const string URDU = "URDU";
        public const string UZBEK = "UZBEK";
        public const string VIETNAMESE = "VIETNAMESE";
        public const string WELSH = "WELSH";
        public const string YIDDISH = "YIDDISH";
        public const string ZULU = "ZULU";

        /** switches; the mixed-case On and Off are a second spelling of ON and OFF */
        public const string ON = "ON";
        public const string OFF = "OFF";
        /// <summary>
        /// TRUE and FALSE are values of their own, distinct from ON and OFF; nothing here treats
        /// one pair as the other.
        /// </summary>
        public const string TRUE = "TRUE";
        public const string FALSE = "FALSE";
        /// <summary>
        /// These are exactly "On" and "Off"; other mixes of case, such as "on" or "oN", match no
        /// constant.
        /// </summary>
        public const string On = "On";
        public const string Off = "Off";

        /** sort orders */
        public const string ASCENDING = "ASCENDING";
        /// <summary>
        /// Sort orders are the full words, so a short form such as ASC or DESC matches neither
        /// constant.
        /// </summary>
        public const string DESCENDING = "DESCENDING";

        /** similarity search: find, refine, exclude */
        public const string SIMILARITY_FIND = "SIMILARITY_FIND";
        public const string SIMILARITY_REFINE = "SIMILARITY_REFINE";
        /// <summary>
        /// The exclusion mode is spelled SIMILARITY_EXCLUSION, not SIMILARITY_EXCLUDE, even though
        /// the group heading says exclude; incoming text has to match this exact spelling.
        /// </summary>
        public const string SIMILARITY_EXCLUSION = "SIMILARITY_EXCLUSION";
    }
}
