namespace Pelvevel.Utils
{
    /// <summary>
    /// DM2 Common constants, dont use its directly, derive it
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Ten million ticks make one second, since one tick is 100 nanoseconds.
        /// </summary>
        public const long SECONDTOTICKSCONVERTOR = 10000000;  // 0.1 Microsecond interval
        private const int DEFAULT_INTEGER_TIMEVALUE = 0;
        /// <summary>
        /// 60 * 60 * 24 * 10000000 = 864000000000 ticks in one day; the long cast makes the
        /// multiplication 64-bit.
        /// </summary>
        public const long ONEDAYTICKS = (long)60 * 60 * 24 * 10000000;
        public const string SPECIALCHARSTOESCAPEREGEX = "[\"\\'\\\\]";
        public const string SPECIALCHARSREGEX = "(?<splchars>[^\\?\\*\\d\\s\\w\"\\'\\\\\\(\\)])";  // https://regex101.com/r/fSs8mh/1

        public const string GUIDCHARSREGEX = "[-]"; // char to replace in guid PK value for query, else it will parse as negation operation
        public const string WILDCARDALONEREGEX = "(^[\\s]?[\\*\\?\\s]+$[\\s]?)|([\\s]+[\\*\\?\\s]+$[\\s]?)|(^[\\s]?[\\*\\?\\s]+[\\s]+)|([\\s]+[\\*\\?\\s]+[\\s]+)";
        public const string INVALIDXMLCHARSREGEX = "[\\u0000-\\u0008\\u000B\\u000C\\u000E-\\u001F]"; //https://regex101.com/r/vA6vV2/1

        public Constants()
        {
        }

    }
}
