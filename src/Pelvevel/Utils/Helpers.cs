/*
 * Static helpers for three jobs: converting between DateTime and Unix seconds counted from
 * 1970-01-01 UTC, writing Solr-style "yyyy-MM-ddTHH:mm:ssZ" date strings, and splitting paths or
 * URLs into file and folder parts. A last helper wraps text in a CDATA section. Solr strings are
 * built by writing fixed-width digits into a 20-character buffer rather than through a format
 * string. The path helpers all run through getPaths, which changes its file argument only for
 * URLs.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Globalization;
using System.Linq;
namespace Pelvevel.Utils
{
    public class Helpers
    {
        /// <summary>
        /// Matches control characters that XML 1.0 does not allow, leaving tab, line feed and
        /// carriage return untouched.
        /// </summary>
        private static Regex _invalidXMLCtrlCharsRegex = new Regex( "[\\u0000-\\u0008\\u000B\\u000C\\u000E-\\u001F]", RegexOptions.Compiled);
        public static DateTime MinimumUnixTime()
        {
            DateTime unixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return unixStart; //in UTC do not need to add timezone
        }

        public static DateTime MaximumUnixTime()
        {
            DateTime unixEnd = new DateTime(2038, 1, 18, 0, 0, 0, DateTimeKind.Utc);
            return unixEnd; //in UTC do not need to add timezone
        }

        public static int DateTimeToUnixTime(DateTime argTime)
        {
            DateTime unixStart = MinimumUnixTime();
            // ToUniversalTime treats an Unspecified kind as local time, and the cast drops the
            // fraction, so 2000-01-01T00:00:00.9Z gives 946684800.
            return (int)(argTime.ToUniversalTime() - unixStart).TotalSeconds;
        }

        public static long DateTimeToUnixTimeMilliSec(DateTime argTime)
        {
            DateTime unixStart = MinimumUnixTime();
            return (long)(argTime.ToUniversalTime() - unixStart).TotalMilliseconds;
        }

        public static DateTime UnixTimeToDateTime(int unixTime)
        {
            DateTime unixStart = MinimumUnixTime();
            // TicksPerSecond is a long, so the multiply is done in long and does not overflow.
            long unixTimeStampInTicks = unixTime * TimeSpan.TicksPerSecond;
            TimeSpan timespan = new TimeSpan(unixTimeStampInTicks);
            DateTime dt = new DateTime(unixStart.Add(timespan).Ticks, DateTimeKind.Utc);
            return dt; // Return timestamp in UTC
        }

        public static string DateTimeToUnixTimeAsString(DateTime argTime)
        {
            return DateTimeToUnixTime(argTime).ToString();
        }
        public static DateTime UnixTimeToDateTime(string unixTime)
        {
            int timestampInSecs = 0;
            // A null or non-numeric string leaves 0, which yields the epoch.
            Int32.TryParse(unixTime, out timestampInSecs);
            return UnixTimeToDateTime(timestampInSecs);
        }

        /// <summary>
        /// The input is either integer seconds, so "86400" gives "1970-01-02T00:00:00Z", or a date
        /// string matching one of the parse formats, which is returned unchanged; anything else
        /// gives "1970-01-01T00:00:00Z".
        /// </summary>
        public static string ConvertUnixTimeToSOLRDateTime(string unixTime)
        {
            string retStr = string.Empty;
            int unixTimestamp = 0;
            DateTime minUnixtime = Pelvevel.Utils.Helpers.MinimumUnixTime();
            if (Int32.TryParse(unixTime, out unixTimestamp) == true)
            {
                minUnixtime = minUnixtime.AddSeconds(unixTimestamp);
                retStr = FormSOLRDateTime(minUnixtime);
            }
            else
            {
                //not a timestamp, may be a string date time format yyyy-m-dTh:m:sZ
                //or as ISO format 2012-03-05T00:30:00Z
                string[] parseFormats = new string[] { "yyyy-M-dTH:m:sZ", "yyyy-MM-ddThh:mm:ssZ" };
                DateTime dt;
                if (DateTime.TryParseExact(unixTime, parseFormats, CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt))
                {
                    retStr = unixTime;
                }
                else
                {
                    retStr = FormSOLRDateTime(minUnixtime);
                }
            }
            return retStr;
        }

        public static string FormSOLRDateTime(DateTime inputDT)
        {
            // Twenty characters: four for the year, two each for the five other parts, and six
            // separators including the closing Z.
            char[] chars = new char[20];
            // Seed 1000 makes the year four digits; all parts are taken from inputDT as they are,
            // with no conversion to UTC before the Z is added.
            int offset = Write2Chars(chars, 0, inputDT.Year , 1000);
            
            chars[offset++] = '-';
            offset = Write2Chars(chars, offset, inputDT.Month);
            
            chars[offset++] = '-';
            offset = Write2Chars(chars, offset, inputDT.Day);
            
            chars[offset++] = 'T';
            offset = Write2Chars(chars, offset, inputDT.Hour);
            
            chars[offset++] = ':';
            offset = Write2Chars(chars, offset, inputDT.Minute);
            
            chars[offset++] = ':';
            offset = Write2Chars(chars, offset, inputDT.Second);
            
            chars[offset++] = 'Z'; // UTC series
            
            return new string(chars);
        }

        /// <summary>
        /// Writes one digit per power of ten, from seed down to 1, and returns the next free
        /// offset; with the default seed 10, 7 becomes "07". Each value must fit its width, since
        /// Digit maps only 0 to 9.
        /// </summary>
        private static int Write2Chars(char[] chars, int offset, int value, int seed = 10)
        {
            while (seed != 0)
            {
                chars[offset++] = Digit(value / seed);
                value %= seed;
                seed /= 10;
            }
            return offset;
        }

        private static char Digit(int value) { return (char)('0' + value); }

        public static string getFilePath(string filepath)
        {
            string folderPath = string.Empty;
            getPaths(ref filepath, ref folderPath);
            return filepath;
        }

        public static string getFolderPath(string filePath)
        {
            string folderPath = string.Empty;
            getPaths(ref filePath, ref folderPath);
            return folderPath;
        }

        public static void getPaths(ref string filePath, ref string folderPath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                //[UNIX] find out last index of '/'
                int lastIndx = 0;
                if (filePath[0] == '/')
                {
                    lastIndx = filePath.LastIndexOf('/');
                    folderPath = filePath.Substring(0, (lastIndx == -1) ? 0 : lastIndx);
                    return;
                }
                //[WINDOWS] check for URL's first
                int urlIndx = -1;
                if ((filePath.ToLower().Contains("http://")) || (filePath.ToLower().Contains("https://")))
                {
                    // Each search scans the whole string from the end, and a missing scheme gives
                    // -1, so the larger index selects the last scheme present.
                    int httpsIndx = filePath.LastIndexOf("HTTPS://", filePath.Length - 1, filePath.Length, StringComparison.OrdinalIgnoreCase);
                    int httpIndx = filePath.LastIndexOf("HTTP://", filePath.Length - 1, filePath.Length, StringComparison.OrdinalIgnoreCase);
                    urlIndx = (httpsIndx >= httpIndx) ? httpsIndx : httpIndx;
                }
                if (urlIndx == -1)
                {
                    //[WINDOWS] find out last index of '\'
                    lastIndx = filePath.LastIndexOf('\\');
                    folderPath = filePath.Substring(0, (lastIndx == -1) ? 0 : lastIndx);
                    return;
                }
                else
                {
                    filePath = filePath.Substring(urlIndx);
                    folderPath = "";
                    return;
                }
            }
            folderPath = string.Empty;
        }

        /// <summary>
        /// Value must not be null; with stripping off, "a]]&gt;b" becomes
        /// "&lt;![CDATA[a]]]]&gt;&lt;![CDATA[&gt;b]]&gt;".
        /// </summary>
        public static string EncodeStringInCDATA(string value, bool replaceXMLControlChars = false)
        {
            if (replaceXMLControlChars)
            {
                value = _invalidXMLCtrlCharsRegex.Replace(value, "");
            }
            // An embedded "]]>" is split across two CDATA sections so the section does not end early.
            return string.Format("<![CDATA[{0}]]>", value.ToString().Replace("]]>", "]]]]><![CDATA[>"));
        }

    }    
}
