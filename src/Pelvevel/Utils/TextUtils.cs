using System;
using System.Text.RegularExpressions;

namespace Pelvevel.Utils
{
    public static class TextUtils
    {
        /// <summary>
        /// if the input string contains any of the special characters
        /// as specified by the input regex, replace them with the
        /// specified replacement character.
        /// </summary>
        /// <param name="strInput">the input string on which replacement will occur</param>
        /// <param name="specialCharsRegex">the regex which represents all the chars which are to be considered as special chars</param>
        /// <param name="replacementChar">replacement character if empty</param>
        /// <returns>the formatted string</returns>
        public static String ProcessSpecialCharacters(String strInput, String specialCharsRegex, String replacementChar)
        {
            // The pattern is compiled before the empty check, so an invalid pattern throws even
            // when the input is empty.
            Regex matchStrRegex = new Regex(specialCharsRegex, RegexOptions.IgnoreCase);
            // Null or empty input always yields an empty string, never null.
            if (String.IsNullOrEmpty(strInput))
            {
                return String.Empty;
            }
            String replaceString = String.Empty;
            if (!String.IsNullOrEmpty(replacementChar))
            {
                //if empty, then default to empty string
                replaceString = replacementChar;
            }
            // When replacementChar is null or empty, matches are deleted rather than replaced.
            String outputString = matchStrRegex.Replace(strInput, replaceString);

            //remove special chars like *,? which occur on their own
            //before and after some delim (usually space) of search string
            Regex starMarkMatch = new Regex(@"(^[\s]?[\*\?\s]+$[\s]?)|([\s]+[\*\?\s]+$[\s]?)|(^[\s]?[\*\?\s]+[\s]+)|([\s]+[\*\?\s]+[\s]+)", RegexOptions.IgnoreCase);
            // Each match is replaced by one space, so the result can keep leading, trailing or
            // doubled spaces.
            outputString = starMarkMatch.Replace(outputString, " ");

            return outputString;
        }

        /// <summary>
        /// if the input string contains any of the special characters as specified by the input
        /// regex charsToEscapeRegex then escape that character using the specified
        /// escape char escapeChar.
        /// </summary>
        /// <param name="stringInput">the string input to be evaluated for escaping chars (input may be a filename, or extension list etc.)</param>
        /// <param name="charsToEscapeRegex">the regular expression which represents the set of ALL characters to escape.</param>
        /// <param name="escapeChar">the escape character</param>
        /// <returns></returns>
        public static string EscapeCharsInString(string stringInput, string charsToEscapeRegex, string escapeChar)
        {
            // This pattern is used when the caller gives no pattern, and it matches double quote,
            // single quote and backslash.
            string robustEscapeRegex = "[\"\\'\\\\]";
            if (string.IsNullOrEmpty(stringInput))
            {
                // Null input is returned as null, and empty input is returned as empty.
                return stringInput;
            }

            if (string.IsNullOrEmpty(charsToEscapeRegex))
            {
                //to prevent future exceptions, use an internal
                //default to escape chars.
                charsToEscapeRegex = robustEscapeRegex;
            }

            if (string.IsNullOrEmpty(escapeChar))
            {
                //use a default , if none exists.
                escapeChar = "\\";
            }
            //use a regex to get the set of chars to escape in the input string.
            //apply the callback to add escape chars before all the special chars as specified
            //by the regex charsToEscapeRegex.
            return Regex.Replace(stringInput, charsToEscapeRegex, match =>
            {
                return (match != null) ? (escapeChar + match.ToString()) : string.Empty;
            }
            );
        }
    }
}
