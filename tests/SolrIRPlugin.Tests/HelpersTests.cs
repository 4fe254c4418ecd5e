/*
 * Checks with xunit facts what the Helpers functions are expected to return for Unix-time and Solr
 * date conversion, for splitting paths into folder and file, and for CDATA wrapping. Each fact
 * feeds fixed inputs and compares exact output text or values.
 */
using System;
using Pelvevel.Utils;
using Xunit;

namespace SolrIRPlugin.Tests
{
    /// <summary>
    /// The date and path rules of Pelvevel.Utils.Helpers that result population rests on.
    /// </summary>
    public class HelpersTests
    {
        [Fact]
        public void UnixTimeRoundTripsThroughDateTime()
        {
            // This instant is exactly 1,700,000,000 seconds after 1970-01-01 UTC, so the integer
            // check and the round trip test the same value.
            DateTime when = new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc);
            int unix = Helpers.DateTimeToUnixTime(when);
            Assert.Equal(1700000000, unix);
            Assert.Equal(when, Helpers.UnixTimeToDateTime(unix));
            Assert.Equal(Helpers.MinimumUnixTime(), Helpers.UnixTimeToDateTime("not a number"));
        }

        [Fact]
        public void SolrDateTimeIsFormedFromUnixTimeOrKeptWhenAlreadyADate()
        {
            Assert.Equal("2023-11-14T22:13:20Z", Helpers.ConvertUnixTimeToSOLRDateTime("1700000000"));
            // Input that is already date text is expected back unchanged, unpadded digits
            // included, while unusable text is expected to give the epoch.
            Assert.Equal("2012-3-5T0:30:0Z", Helpers.ConvertUnixTimeToSOLRDateTime("2012-3-5T0:30:0Z"));
            Assert.Equal("1970-01-01T00:00:00Z", Helpers.ConvertUnixTimeToSOLRDateTime("yesterday"));
            // Year 987 is expected zero-padded to four digits.
            Assert.Equal("0987-06-05T04:03:02Z", Helpers.FormSOLRDateTime(new DateTime(987, 6, 5, 4, 3, 2)));
        }

        [Fact]
        public void PathsSplitOnTheSeparatorOfTheirKind()
        {
            Assert.Equal("/home/user", Helpers.getFolderPath("/home/user/a.txt"));
            Assert.Equal("", Helpers.getFolderPath("/a.txt"));
            Assert.Equal("C:\\docs\\sub", Helpers.getFolderPath("C:\\docs\\sub\\b.doc"));
            Assert.Equal("https://site/x/y.docx", Helpers.getFilePath("Sites\\http://old/https://site/x/y.docx"));
            Assert.Equal("", Helpers.getFolderPath("Sites\\http://old/https://site/x/y.docx"));
        }

        [Fact]
        public void CdataDropsXmlControlCharactersOnlyWhenAsked()
        {
            Assert.Equal("<![CDATA[a\tb]]>", Helpers.EncodeStringInCDATA("a\u0001\tb", true));
            Assert.Equal("<![CDATA[a\u0001]]>", Helpers.EncodeStringInCDATA("a\u0001"));
        }
    }
}
