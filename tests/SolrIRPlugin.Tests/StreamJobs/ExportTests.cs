/*
 * Tests that Export and ExportStream write the chosen fields of the matching StreamDocs documents
 * as CSV through a ReportWriter, with CLIENTID 3 converted to "Sales", and what disposing the
 * returned stream removes. A non-streamed export writes a file into the download folder, and
 * Dispose deletes it. A streamed export removes the folder only when dmConf.DeleteExportFiles is
 * true, a static flag the tests set and restore. End-user exports need a classic stats request and
 * write either group statistics or the documents of the kept groups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using databrowseMsg;
using DM2ContentIndexingMsg;
using DM2WebLib;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.StreamJobs
{
    /// <summary>
    /// Export and ExportStream write the chosen fields of the matching documents as a report;
    /// closing the stream removes the output as dmConf.isDeleteFile() says.
    /// </summary>
    [Collection("solr")]
    public class ExportTests
    {
        private readonly SolrStandInFixture solr;

        public ExportTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        private static SolrQueryLayer Layer(SolrStandInFixture solr)
        {
            SolrQueryLayer layer = StreamDocs.Connect(solr);
            layer.Fields = new List<string> { "CONTENTID", "SIZEINKB", "CLIENTID" };
            layer.SortFields = new Dictionary<string, int> { { "SIZEINKB", 0 } };
            // Every export layer here sets enableClientFieldMapping.
            layer.ExtendedSearchParameters["enableClientFieldMapping"] = new List<string> { "True" };
            return layer;
        }

        /// <summary>
        /// Builds one export request whose convertFields entry rewrites CLIENTID 3 to Sales and
        /// leaves other values as they are.
        /// </summary>
        private static ExportResultsInput Input(CVExportSearchType type, bool streamed, string downloadPath)
        {
            ExportResultsInput input = new ExportResultsInput
            {
                exportType = type,
                streamedMode = streamed,
                downloadPath = downloadPath,
                exportName = "mails",
                convertFields = new Dictionary<string, ValueConverter.ValueConverterInput>
                {
                    { "CLIENTID", new ValueConverter.ValueConverterInput { convert = (value, input) => value == "3" ? "Sales" : value } }
                }
            };
            // The writer is built from the finished input and then stored back on it, so it comes
            // after all the other settings.
            input.reportWriter = new ReportWriter(input);
            return input;
        }

        private static string NewFolder()
        {
            // Each call makes a fresh name so tests stay apart; the folder itself is not created
            // here.
            return Path.Combine(Path.GetTempPath(), "streamjobs-" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void ExportWritesTheChosenFieldsToFilesThatCloseRemoves()
        {
            SolrQueryLayer layer = Layer(solr);
            string folder = NewFolder();

            // In non-streamed mode the report goes to mails_1.csv, named after exportName. Rows
            // follow the ascending size sort, with client 3 shown as Sales.
            Stream report = layer.Export(StreamDocs.Query(layer), 10, 0, Input(CVExportSearchType.CVPivotSearchExport, false, folder));
            string[] files = Directory.GetFiles(folder);
            string text = new StreamReader(report).ReadToEnd();
            // Disposing the report deletes the file and leaves the folder empty.
            report.Dispose();

            Assert.Equal(new[] { Path.Combine(folder, "mails_1.csv") }, files);
            Assert.Equal("CONTENTID,SIZEINKB,CLIENTID\r\nc,7,Sales\r\nb,15,Sales\r\nd,40,2\r\na,120,2\r\n", text);
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void ClosingAStreamedExportRemovesTheDownloadFolderOnlyWhenDmConfSays()
        {
            string kept = NewFolder();
            string removed = NewFolder();
            Directory.CreateDirectory(kept);
            Directory.CreateDirectory(removed);
            try
            {
                // The flag is set before each export, because its value when the streamed report
                // closes decides whether the folder goes.
                dmConf.DeleteExportFiles = false;
                SolrQueryLayer first = Layer(solr);
                Stream keptReport = first.Export(StreamDocs.Query(first), 10, 0, Input(CVExportSearchType.CVPivotSearchExport, true, kept));
                string text = new StreamReader(keptReport).ReadToEnd();
                keptReport.Dispose();
                dmConf.DeleteExportFiles = true;
                SolrQueryLayer second = Layer(solr);
                second.Export(StreamDocs.Query(second), 10, 0, Input(CVExportSearchType.CVPivotSearchExport, true, removed)).Dispose();

                Assert.Equal("CONTENTID,SIZEINKB,CLIENTID\r\nc,7,Sales\r\nb,15,Sales\r\nd,40,2\r\na,120,2\r\n", text);
                Assert.True(Directory.Exists(kept));
                Assert.False(Directory.Exists(removed));
            }
            finally
            {
                // The flag is restored because dmConf is static. Only the kept folder needs
                // deleting, since the other one is already gone.
                dmConf.DeleteExportFiles = true;
                Directory.Delete(kept, true);
            }
        }

        [Theory]
        [InlineData(false, "CLIENTID,sum\r\n2,160\r\n")]
        [InlineData(true, "CONTENTID,SIZEINKB,CLIENTID\r\na,120,2\r\nd,40,2\r\n")]
        public void EndUserExportWritesTheGroupStatistics(bool detailed, string expected)
        {
            SolrQueryLayer layer = Layer(solr);
            // The CLIENTID groups are sorted by sum, descending, with count 1, which keeps only
            // client 2 (160 against 22).
            layer.ExtendedSearchParameters["noRecordStats"] = new List<string> { "False" };
            layer.AddStats(new StatsInfo
            {
                statsField = "SIZEINKB",
                responseFields = new List<string> { "sum" },
                statsGroup = new List<StatsGroup> { new StatsGroup { groupName = "CLIENTID", sortField = "sum", sortStyle = "desc", count = 1 } }
            });
            ExportResultsInput input = Input(CVExportSearchType.EndUserExport, true, null);
            // Without detail, the report is the group's line with its sum. With detail, it lists
            // the documents of the kept group, a and d.
            input.detailedStatisticsExport = detailed;
            input.getSummary = true;

            using (Stream report = layer.Export(StreamDocs.Query(layer), 10, 0, input))
            {
                Assert.Equal(expected, new StreamReader(report).ReadToEnd());
            }
        }

        [Fact]
        public void EndUserExportNeedsClassicStatistics()
        {
            SolrQueryLayer withoutStats = Layer(solr);
            SolrQueryLayer jsonStats = Layer(solr);
            jsonStats.EnableJSONFacets = true;
            jsonStats.AddStats(new StatsInfo { statsField = "SIZEINKB", responseFields = new List<string> { "sum" } });

            // A layer with no stats and a layer with JSON-facet stats both fail with the same
            // message.
            Exception missing = Assert.Throws<Exception>(() => withoutStats.Export(StreamDocs.Query(withoutStats), 10, 0, Input(CVExportSearchType.EndUserExport, true, null)));
            Exception json = Assert.Throws<Exception>(() => jsonStats.Export(StreamDocs.Query(jsonStats), 10, 0, Input(CVExportSearchType.EndUserExport, true, null)));

            Assert.Equal("Stats request is missing in the input", missing.Message);
            Assert.Equal("Stats request is missing in the input", json.Message);
        }

        [Fact]
        public void ExportStreamWritesTheTuplesOfAStreamLayer()
        {
            SolrQueryLayer layer = Layer(solr);
            // A select decorator wraps a search stream. Sorting CONTENTID with 1 gives d,c,b,a.
            IStreamLayer stream = layer.CreateStream(StreamDecoratorTypes.SELECT)
                .AddStream(layer.CreateStream(StreamExpressionTypes.SEARCH)
                    .BuildStream("QUERY", StreamDocs.Query(layer))
                    .BuildStream("FIELD_LIST", new List<string> { "CONTENTID", "SIZEINKB", "CLIENTID" })
                    .BuildStream("SORT", new Dictionary<string, int> { { "CONTENTID", 1 } }))
                .BuildStream("FIELD_LIST", new List<string> { "CONTENTID", "SIZEINKB", "CLIENTID" });

            // ExportStream writes the stream's tuples with the same CLIENTID conversion as Export.
            using (Stream report = layer.ExportStream(stream, Input(CVExportSearchType.CVPivotSearchExport, false, null)))
            {
                Assert.Equal("CONTENTID,SIZEINKB,CLIENTID\r\nd,40,2\r\nc,7,Sales\r\nb,15,Sales\r\na,120,2\r\n", new StreamReader(report).ReadToEnd());
            }
        }
    }
}
