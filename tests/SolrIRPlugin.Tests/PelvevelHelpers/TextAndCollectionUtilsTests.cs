/*
 * Checks the text clean-up helpers that strip or escape characters in search input, and the
 * collection helpers that insert without duplicates, parse delimited tokens and join lists into
 * one string.
 */
using System;
using System.Collections.Generic;
using Pelvevel.Utils;
using Xunit;

namespace SolrIRPlugin.Tests.PelvevelHelpers
{
    /// <summary>
    /// The text clean-up and collection helpers callers use to prepare search input.
    /// </summary>
    public class TextAndCollectionUtilsTests
    {
        [Fact]
        public void SearchTextLosesSpecialCharactersAndLoneWildcardsAndEscapesQuotes()
        {
            // Trace: "+" and "&" become spaces, the lone "*" disappears without adding a space,
            // and "?" attached to "c" stays.
            Assert.Equal("a b c? d e", TextUtils.ProcessSpecialCharacters("a+b * c? d&e", Constants.SPECIALCHARSREGEX, " "));
            // With a null replacement, the leading lone "*" is removed and the space after it is
            // kept.
            Assert.Equal(" report", TextUtils.ProcessSpecialCharacters("* report", Constants.SPECIALCHARSREGEX, null));
            // A null input returns an empty string, not null.
            Assert.Equal(string.Empty, TextUtils.ProcessSpecialCharacters(null, Constants.SPECIALCHARSREGEX, " "));
            // Single and double quotes are both prefixed with a backslash.
            Assert.Equal("it\\'s \\\"x\\\"", TextUtils.EscapeCharsInString("it's \"x\"", Constants.SPECIALCHARSTOESCAPEREGEX, "\\"));
            // With a null escape string, the hyphen still gets a backslash prefix.
            Assert.Equal("1\\-2", TextUtils.EscapeCharsInString("1-2", Constants.GUIDCHARSREGEX, null));
        }

        [Fact]
        public void CollectionsGainOnlyAbsentItemsAndTokensAndJoinsSkipEmptyEntries()
        {
            List<string> fields = new List<string> { "EMAIL_SUBJECT" };
            CustomStringComparer ignoreCase = new CustomStringComparer(StringComparison.OrdinalIgnoreCase);
            // Insert reports false and adds nothing when the comparer finds an equal item, here by
            // ignoring case.
            Assert.False(CollectionUtils.Insert(fields, "email_subject", ignoreCase));
            Assert.True(CollectionUtils.Insert(fields, "SIZEINKB", ignoreCase));
            Assert.Equal(new[] { "EMAIL_SUBJECT", "SIZEINKB" }, fields);

            List<ulong> ids = new List<ulong>();
            // The five pieces "12", " 7", "", "x" and "3" yield four values. The leading space is
            // tolerated, and the empty piece and "x" together contribute a single 0.
            CollectionUtils.ExtractTokens<ulong>("12, 7,,x;3", ",;", id => { ids.Add(id); return true; }, CollectionUtils.StringToUlong);
            Assert.Equal(new ulong[] { 12, 7, 0, 3 }, ids);
            // The empty item is left out, so there is no trailing delimiter.
            Assert.Equal("a;b", CollectionUtils.ConvertItemsToDelimiterSeparatedString(new List<string> { "a", "b", "" }, ";", CollectionUtils.StringConvertor));
        }
    }
}
