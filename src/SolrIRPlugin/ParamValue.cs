/*
 * Translates parameter values from the Pelvevel.InfoRetrieval ParameterValue constants into the
 * strings held in ParamValue. The static constructor of ParamValueMap fills one shared dictionary
 * and then passes it to ExternalConstants.SetParameterValueMap. Its entries cover languages,
 * on/off, sort order and similarity, all keyed by ParameterValue, plus field-name entries whose
 * values come from IndexProfileConsts.Map. GetValueFor reads that dictionary and falls back to the
 * input when no entry exists. ParamValue's fields are read while the map is built, so the map
 * holds whatever values they had at that moment.
 */
using System;
using System.Collections.Generic;
using Pelvevel.InfoRetrieval;
using Pelvevel.InfoRetrieval.Constants;

namespace SolrIRPlugin
{
    /// <summary>
    /// These are public static fields rather than consts or readonly fields, so they can be
    /// reassigned at run time. A reassignment after ParamValueMap has been initialized does not
    /// alter the dictionary, which already holds the earlier strings.
    /// </summary>
    public static class ParamValue
    {
        /** common consts */
        public static string AFRIKAANS = "af";
        public static string ALBANIAN = "sq";
        public static string ARABIC = "ar";
        public static string ARMENIAN = "hy";
        public static string AZERI = "az";
        public static string BANGLA = "bn";
        public static string BASQUE = "eu";
        public static string BOSNIAN = "bs";
        public static string BRETON = "br";
        public static string BULGARIAN = "bg";
        public static string BYELORUSSIAN = "be";
        public static string CATALAN = "ca";
        /// <summary>
        /// From here on the language values pair a code with a name after a hyphen, unlike the
        /// twelve bare codes above. GetValueFor returns these strings exactly, so editing one
        /// changes what callers receive for the matching ParameterValue key.
        /// </summary>
        public static string CHINESE_SIMPLIFIED = "zh-simplified";
        public static string CHINESE_TRADITIONAL = "zh-traditional";
        public static string CROATIAN = "hr-croatian";
        public static string CZECH = "cs-czech";
        public static string DANISH = "da-danish";
        public static string DUTCH = "nl-dutch";
        public static string ENGLISH = "en-english";
        public static string ESPERANTO = "eo-esperanto";
        public static string ESTONIAN = "et-estonian";
        public static string FAEROESE = "fo-faeroese";
        public static string FARSI = "fa-faesi";
        public static string FILIPINO = "tl-filipino";
        public static string FINNISH = "fi-finnish";
        public static string FRENCH = "fr-french";
        public static string FRISIAN = "fy-frisian";
        public static string GALICIAN = "gl-galician";
        public static string GEORGIAN = "ka-georgian";
        public static string GERMAN = "de-german";
        public static string GREEK = "el-greek";
        public static string GREENLANDIC = "kl-greenland";
        public static string HAUSA = "ha-hausa";
        public static string HEBREW = "he-hebrew";
        public static string HINDI = "hi-hindi";
        public static string HUNGARIAN = "hu-hungarian";
        public static string ICELANDIC = "is-icelandic";
        public static string INDONESIAN = "id-indonesian";
        public static string IRISH_GAELIC = "ga-irish";
        public static string ITALIAN = "it-italian";
        public static string JAPANESE = "ja-japanese";
        public static string KAZAKH = "kk-kazakh";
        public static string KIRGHIZ = "ky-kirghiz";
        public static string KOREAN = "ko-korean";
        public static string KURDISH = "ku-kurdish";
        public static string LATIN = "la-latin";
        public static string LATVIAN = "lv-latvian";
        public static string LETZEBURGESCH = "lb-letzeburgesch";
        public static string LITHUANIAN = "lt-lithuanian";
        public static string MACEDONIAN = "mk-macedonian";
        public static string MALAY = "ms-malay";
        public static string MALTESE = "mt-maltese";
        public static string MAORI = "mi-maori";
        public static string MONGOLIAN = "mn-mongolian";
        public static string NORWEGIAN_BOKMAAL = "nb-norwegian_bokmaal";
        public static string NORWEGIAN_NYNORSK = "nn-norwegiam_nynorsk";
        public static string POLISH = "pl-polich";
        public static string PORTUGUESE = "pt-portuguese";
        public static string RHAETO_ROMANCE = "rm-rhaeto_romance";
        public static string ROMANIAN = "ro-romanian";
        public static string RUSSIAN = "ru-russian";
        public static string SAMI_NORTHERN = "se-sami_northern";
        public static string SERBIAN = "sr-serbian";
        public static string SLOVAK = "sk-slovak";
        public static string SLOVENIAN = "sl-slovenian";
        public static string SPANISH = "es-spanish";
        public static string SWAHILI = "sw-swahili";
        public static string SWEDISH = "sv-swedish";
        public static string TAMIL = "ta-tamil";
        public static string THAI = "th-thai";
        public static string TURKISH = "tr-turkish";
        public static string UKRAINIAN = "uk-ukrainia";
        public static string URDU = "ur-urdu";
        public static string UZBEK = "uz-uzbek";
        public static string VIETNAMESE = "vi-vietnamese";
        public static string WELSH = "cy-welsh";
        public static string YIDDISH = "yi-yiddish";
        public static string ZULU = "zu-zulu";

        /** Used for boolean properties which accepts either on/off or true/false as values */
        public static string ON = "on";
        public static string OFF = "off";
        public static string TRUE = "true";
        public static string FALSE = "false";

        /** Sort orders */
        public static string ASCENDING = "ascending";
        public static string DESCENDING = "descending";

        /** Similiarity - Find Refine : values */
        public static string SIMILARITY_FIND = "find";
        public static string SIMILARITY_REFINE = "refine";
        public static string SIMILARITY_EXCLUSION = "exclude";
    }

    /// <summary>
    /// The class is not declared static but has only static members. The map is built once per
    /// application domain, the first time any member of the class is used.
    /// </summary>
    public class ParamValueMap
    {
        /// <summary>
        /// Keys are compared with the dictionary's default comparer, which for strings is ordinal
        /// and case-sensitive, so a lookup in GetValueFor must match a key's exact casing.
        /// </summary>
        private static Dictionary<string, string> map;

        /** maps data source parameter values to external parameter values */
        static ParamValueMap()
        {
            // Dictionary.Add throws on a duplicate key, so every key added below must be distinct.
            // A collision would make the type initializer fail, and every later use of
            // ParamValueMap would then throw TypeInitializationException.
            map = new Dictionary<string, string>();
            // Each language entry maps a ParameterValue constant to the ParamValue field of the
            // same name; for example, the ParameterValue.ENGLISH key yields "en-english".
            map.Add(ParameterValue.AFRIKAANS, ParamValue.AFRIKAANS);
            map.Add(ParameterValue.ALBANIAN, ParamValue.ALBANIAN);
            map.Add(ParameterValue.ARABIC, ParamValue.ARABIC);
            map.Add(ParameterValue.ARMENIAN, ParamValue.ARMENIAN);
            map.Add(ParameterValue.AZERI, ParamValue.AZERI);
            map.Add(ParameterValue.BANGLA, ParamValue.BANGLA);
            map.Add(ParameterValue.BASQUE, ParamValue.BASQUE);
            map.Add(ParameterValue.BOSNIAN, ParamValue.BOSNIAN);
            map.Add(ParameterValue.BRETON, ParamValue.BRETON);
            map.Add(ParameterValue.BULGARIAN, ParamValue.BULGARIAN);
            map.Add(ParameterValue.BYELORUSSIAN, ParamValue.BYELORUSSIAN);
            map.Add(ParameterValue.CATALAN, ParamValue.CATALAN);
            map.Add(ParameterValue.CHINESE_SIMPLIFIED, ParamValue.CHINESE_SIMPLIFIED);
            map.Add(ParameterValue.CHINESE_TRADITIONAL, ParamValue.CHINESE_TRADITIONAL);
            map.Add(ParameterValue.CROATIAN, ParamValue.CROATIAN);
            map.Add(ParameterValue.CZECH, ParamValue.CZECH);
            map.Add(ParameterValue.DANISH, ParamValue.DANISH);
            map.Add(ParameterValue.DUTCH, ParamValue.DUTCH);
            map.Add(ParameterValue.ENGLISH, ParamValue.ENGLISH);
            map.Add(ParameterValue.ESPERANTO, ParamValue.ESPERANTO);
            map.Add(ParameterValue.ESTONIAN, ParamValue.ESTONIAN);
            map.Add(ParameterValue.FAEROESE, ParamValue.FAEROESE);
            map.Add(ParameterValue.FARSI, ParamValue.FARSI);
            map.Add(ParameterValue.FILIPINO, ParamValue.FILIPINO);
            map.Add(ParameterValue.FINNISH, ParamValue.FINNISH);
            map.Add(ParameterValue.FRENCH, ParamValue.FRENCH);
            map.Add(ParameterValue.FRISIAN, ParamValue.FRISIAN);
            map.Add(ParameterValue.GALICIAN, ParamValue.GALICIAN);
            map.Add(ParameterValue.GEORGIAN, ParamValue.GEORGIAN);
            map.Add(ParameterValue.GERMAN, ParamValue.GERMAN);
            map.Add(ParameterValue.GREEK, ParamValue.GREEK);
            map.Add(ParameterValue.GREENLANDIC, ParamValue.GREENLANDIC);
            map.Add(ParameterValue.HAUSA, ParamValue.HAUSA);
            map.Add(ParameterValue.HEBREW, ParamValue.HEBREW);
            map.Add(ParameterValue.HINDI, ParamValue.HINDI);
            map.Add(ParameterValue.HUNGARIAN, ParamValue.HUNGARIAN);
            map.Add(ParameterValue.ICELANDIC, ParamValue.ICELANDIC);
            map.Add(ParameterValue.INDONESIAN, ParamValue.INDONESIAN);
            map.Add(ParameterValue.IRISH_GAELIC, ParamValue.IRISH_GAELIC);
            map.Add(ParameterValue.ITALIAN, ParamValue.ITALIAN);
            map.Add(ParameterValue.JAPANESE, ParamValue.JAPANESE);
            map.Add(ParameterValue.KAZAKH, ParamValue.KAZAKH);
            map.Add(ParameterValue.KIRGHIZ, ParamValue.KIRGHIZ);
            map.Add(ParameterValue.KOREAN, ParamValue.KOREAN);
            map.Add(ParameterValue.KURDISH, ParamValue.KURDISH);
            map.Add(ParameterValue.LATIN, ParamValue.LATIN);
            map.Add(ParameterValue.LATVIAN, ParamValue.LATVIAN);
            map.Add(ParameterValue.LETZEBURGESCH, ParamValue.LETZEBURGESCH);
            map.Add(ParameterValue.LITHUANIAN, ParamValue.LITHUANIAN);
            map.Add(ParameterValue.MACEDONIAN, ParamValue.MACEDONIAN);
            map.Add(ParameterValue.MALAY, ParamValue.MALAY);
            map.Add(ParameterValue.MALTESE, ParamValue.MALTESE);
            map.Add(ParameterValue.MAORI, ParamValue.MAORI);
            map.Add(ParameterValue.MONGOLIAN, ParamValue.MONGOLIAN);
            map.Add(ParameterValue.NORWEGIAN_BOKMAAL, ParamValue.NORWEGIAN_BOKMAAL);
            map.Add(ParameterValue.NORWEGIAN_NYNORSK, ParamValue.NORWEGIAN_NYNORSK);
            map.Add(ParameterValue.POLISH, ParamValue.POLISH);
            map.Add(ParameterValue.PORTUGUESE, ParamValue.PORTUGUESE);
            map.Add(ParameterValue.RHAETO_ROMANCE, ParamValue.RHAETO_ROMANCE);
            map.Add(ParameterValue.ROMANIAN, ParamValue.ROMANIAN);
            map.Add(ParameterValue.RUSSIAN, ParamValue.RUSSIAN);
            map.Add(ParameterValue.SAMI_NORTHERN, ParamValue.SAMI_NORTHERN);
            map.Add(ParameterValue.SERBIAN, ParamValue.SERBIAN);
            map.Add(ParameterValue.SLOVAK, ParamValue.SLOVAK);
            map.Add(ParameterValue.SLOVENIAN, ParamValue.SLOVENIAN);
            map.Add(ParameterValue.SPANISH, ParamValue.SPANISH);
            map.Add(ParameterValue.SWAHILI, ParamValue.SWAHILI);
            map.Add(ParameterValue.SWEDISH, ParamValue.SWEDISH);
            map.Add(ParameterValue.TAMIL, ParamValue.TAMIL);
            map.Add(ParameterValue.THAI, ParamValue.THAI);
            map.Add(ParameterValue.TURKISH, ParamValue.TURKISH);
            map.Add(ParameterValue.UKRAINIAN, ParamValue.UKRAINIAN);
            map.Add(ParameterValue.URDU, ParamValue.URDU);
            map.Add(ParameterValue.UZBEK, ParamValue.UZBEK);
            map.Add(ParameterValue.VIETNAMESE, ParamValue.VIETNAMESE);
            map.Add(ParameterValue.WELSH, ParamValue.WELSH);
            map.Add(ParameterValue.YIDDISH, ParamValue.YIDDISH);
            map.Add(ParameterValue.ZULU, ParamValue.ZULU);

            // Two spellings of on and off are accepted. ParameterValue.ON and ParameterValue.On
            // both map to "on", and OFF and Off both map to "off", so each pair must hold
            // different strings or the Add calls collide.
            map.Add(ParameterValue.ON, ParamValue.ON);
            map.Add(ParameterValue.OFF, ParamValue.OFF);
            map.Add(ParameterValue.TRUE, ParamValue.TRUE);
            map.Add(ParameterValue.FALSE, ParamValue.FALSE);
            map.Add(ParameterValue.On, ParamValue.ON);
            map.Add(ParameterValue.Off, ParamValue.OFF);

            // Sort-order and similarity entries follow the same same-name pattern; note that
            // SIMILARITY_EXCLUSION yields "exclude".
            map.Add(ParameterValue.ASCENDING, ParamValue.ASCENDING);
            map.Add(ParameterValue.DESCENDING, ParamValue.DESCENDING);

            map.Add(ParameterValue.SIMILARITY_FIND, ParamValue.SIMILARITY_FIND);
            map.Add(ParameterValue.SIMILARITY_REFINE, ParamValue.SIMILARITY_REFINE);
            map.Add(ParameterValue.SIMILARITY_EXCLUSION, ParamValue.SIMILARITY_EXCLUSION);

            // Unlike the entries above, these keys are literal field names rather than
            // ParameterValue constants. Each value is read from IndexProfileConsts.Map by entry
            // name while the type initializes; for example, "sizeKB" takes the SIZEINKB entry.
            map.Add("sizeKB", IndexProfileConsts.Map["SIZEINKB"]);
            map.Add("modifiedTime", IndexProfileConsts.Map["MODIFIEDTIME"]);
            map.Add("subject", IndexProfileConsts.Map["EMAIL_SUBJECT"]);
            map.Add("fileName", IndexProfileConsts.Map["FILE_NAME"]);
            map.Add("EMAIL_RECEIVETIME", IndexProfileConsts.Map["EMAIL_RECEIVED_TIME"]);
            map.Add("EMAIL_ATTACHEDTO", IndexProfileConsts.Map["EMAIL_ATTACHEDTO"]);
            map.Add("EMAIL_TO", IndexProfileConsts.Map["EMAIL_TO"]);
            map.Add("EMAIL_FROM", IndexProfileConsts.Map["EMAIL_FROM"]);
            map.Add("EMAIL_CC", IndexProfileConsts.Map["EMAIL_CC"]);
            map.Add("EMAIL_BCC", IndexProfileConsts.Map["EMAIL_BCC"]);
            // Several keys differ from the entry names they pull: "rank" takes CI_RANK, "filePath"
            // takes CI_URL, and "subject" above takes EMAIL_SUBJECT.
            map.Add("rank", IndexProfileConsts.Map["CI_RANK"]);
            map.Add("filePath", IndexProfileConsts.Map["CI_URL"]);
            map.Add("backupTime", IndexProfileConsts.Map["BACKUPTIME"]);
            map.Add("clientId", IndexProfileConsts.Map["CLIENTID"]);
            map.Add("viewsourceurl", IndexProfileConsts.Map["CI_VIEWSOURCEURL"]);

            // Registration comes only after every entry is added, so the dictionary handed over is
            // complete. If any earlier step throws, this call is never reached.
            ExternalConstants.SetParameterValueMap(map);
        }

        /// <summary>
        /// gets mapped value for specified parameter Value
        /// </summary>
        /// <param name="paramValue"></param>
        /// <param name="paramValEquiv"></param>
        /// <returns>true if no mapped value exists; paramValEquiv then holds paramValue</returns>
        public static bool GetValueFor(string paramValue, out string paramValEquiv)
        {
            // found ends true only when a non-empty value has no entry, as the summary's return
            // description states. It stays false for a hit and for null or empty input.
            bool found = false;
            // The input is copied to the out parameter first, so null or empty input returns false
            // with paramValEquiv equal to the input.
            paramValEquiv = paramValue;
            try
            {
                // Dictionary lookups throw on a null key, so null and empty values skip the lookup
                // entirely.
                if (!string.IsNullOrEmpty(paramValue))
                {
                    // TryGetValue overwrites paramValEquiv, with the mapped string on a hit and
                    // with null on a miss. Example: ParameterValue.DESCENDING gives found false
                    // and paramValEquiv "descending"; an unmapped "xyz" gives found true and a
                    // null that the next step replaces.
                    found = !map.TryGetValue(paramValue, out paramValEquiv);
                    if (found)
                    {
                        // This restores the input after a miss, so the caller never receives null
                        // here; "xyz" comes back as "xyz" with a true result.
                        paramValEquiv = paramValue;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception also leaves the input in paramValEquiv. found is still false,
                // because the assignment on the lookup line never completes.
                paramValEquiv = paramValue;
            }
            return found;

        }

    }
}
