using System.Collections.Generic;
using System.Linq;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.LayerJobs
{
    /// <summary>
    /// UpdateDocs, DeleteDocs, SearchAndUpdateDocs: bulk state update, admin delete with its reply codes and the
    /// cursor-paged update.
    /// </summary>
    [Collection("solr")]
    public class UpdateLayersTests
    {
        private readonly SolrStandInFixture solr;

        public UpdateLayersTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        /// <summary>
        /// The returned plain layer is the one later reads check against, and it is opened before
        /// the layer under test on the same core.
        /// </summary>
        private static IQueryLayer Seed(string core)
        {
            IQueryLayer search = Layers.Open<SolrQueryLayer>(core);
            Docs.Add(search,
                Layers.Doc("CONTENTID", "m1", "CLIENTID", "2", "CISTATE", "0"),
                Layers.Doc("CONTENTID", "m2", "CLIENTID", "2", "CISTATE", "0"),
                Layers.Doc("CONTENTID", "m3", "CLIENTID", "3", "CISTATE", "0"));
            return search;
        }

        private static List<string> Ids(IQueryLayer search, string query)
        {
            // At most 10 hits from offset 0 always covers the three seeded documents.
            CVSearchResp response = search.Execute(query, 10, 0);
            // A null searchResult, meaning no hits, becomes an empty list, and sorting the ids
            // makes comparisons independent of ranking.
            return response.searchResult == null ? new List<string>() : response.searchResult.resultItem.Select(i => i.documentId).OrderBy(d => d).ToList();
        }

        [Fact]
        public void UpdateDocsSetsTheNewStateOnEveryDocumentMatchingFiltersAndQuery()
        {
            string core = solr.NewCoreUrl();
            IQueryLayer search = Seed(core);
            IQueryLayer layer = Layers.Open<SolrQueryLayerUpdateDocs>(core);
            layer.ExtendedSearchParameters["newvalue"] = new List<string> { "5" };
            // With the filter on client 2, the CONTENTID:* query below matches only m1 and m2, so
            // the reply's searchResult is the count "2".
            layer.BuildQueryFilter(layer.BuildQuery("CLIENTID", "2"));

            CVSimpleSearchResp response = Assert.IsType<CVSimpleSearchResp>(layer.Execute(SearchType.UPDATEINDEX_DOCS, layer.BuildQuery("CONTENTID", "*"), 10, 0));

            Assert.Equal("2", response.searchResult);
            Assert.Equal(new[] { "m1", "m2" }, Ids(search, search.BuildQuery("CISTATE", "5")));
            // A later query string replaces the earlier one; only the filters stay.
            layer.ExtendedSearchParameters["newvalue"] = new List<string> { "6" };
            // Trace: the client 2 filter still holds and this call's CONTENTID:m1 query is
            // replaced by CONTENTID:m2 on the next call, so exactly one document matches and the
            // reply is "1".
            layer.Execute(SearchType.UPDATEINDEX_DOCS, layer.BuildQuery("CONTENTID", "m1"), 10, 0);
            Assert.Equal("1", ((CVSimpleSearchResp)layer.Execute(SearchType.UPDATEINDEX_DOCS, layer.BuildQuery("CONTENTID", "m2"), 10, 0)).searchResult);
        }

        [Fact]
        public void DeleteDocsRepliesWithTheCountsNothingFoundOrTheServerError()
        {
            string core = solr.NewCoreUrl();
            IQueryLayer search = Seed(core);
            IQueryLayer layer = Layers.Open<SolrQueryLayerDeleteDocs>(core);
            layer.BuildQueryFilter(layer.BuildQuery("CLIENTID", "2"));

            // The first delete removes m1 and m2 and replies with code 9999. The identical second
            // call then finds nothing and replies 10357.
            Error deleted = ((CVSimpleSearchResp)layer.Execute(SearchType.UPDATEINDEX_DOCS, layer.BuildQuery("CONTENTID", "*"), 10, 0)).errList.Single();
            Error missing = ((CVSimpleSearchResp)layer.Execute(SearchType.UPDATEINDEX_DOCS, layer.BuildQuery("CONTENTID", "*"), 10, 0)).errList.Single();
            // A second layer on the same core, opened without a filter.
            IQueryLayer mistaken = Layers.Open<SolrQueryLayerDeleteDocs>(core);
            // The non-numeric lower bound "two" in a range over CLIENTID produces the 3023 reply,
            // whose log message carries that bound.
            Error failed = ((CVSimpleSearchResp)mistaken.Execute(SearchType.UPDATEINDEX_DOCS, mistaken.BuildRangeQuery("CLIENTID", "two", "9"), 10, 0)).errList.Single();

            Assert.Equal(9999, deleted.errorCode);
            Assert.Equal("9912CV0X122CV0X122", deleted.errLogMessage);
            Assert.Equal(10357, missing.errorCode);
            Assert.Equal(3023, failed.errorCode);
            Assert.Contains("two", failed.errLogMessage);
            // Only m3 remains: both deletes were limited to client 2, and the range query failed.
            Assert.Equal(new[] { "m3" }, Ids(search, search.BuildQuery("CONTENTID", "*")));
        }

        [Fact]
        public void SearchAndUpdateDocsUpdatesOnePageAtATimeAndHandsBackTheNextCursorMark()
        {
            string core = solr.NewCoreUrl();
            IQueryLayer search = Seed(core);
            IQueryLayer layer = Layers.Open<SolrQueryLayerSearchAndUpdateDocs>(core);
            // The inner call sets CISTATE to 7. The middle call attaches that operation to the
            // CONTENTID:* query, and the outer call turns the one-entry list into the update
            // string reused for every page.
            string update = layer.BuildFinalAtomicUpdateQuery(new List<string> { layer.BuildAtomicUpdateQuery(
                new List<string> { layer.BuildAtomicUpdateQuery("CISTATE", "7", null, OperationType.SET) }, layer.BuildQuery("CONTENTID", "*"), false, true) });

            // Pages of two start at cursor "*". Commit is requested on this first call, and the
            // read that follows sees exactly the first page, m1 and m2.
            GProcessingInfo first = layer.UpdateDocuments(update, Layers.Params("updateRows", "2", "cursorMark", "*", "commit", "true")).proccessingInfo;
            List<string> afterFirst = Ids(search, search.BuildQuery("CISTATE", "7"));
            // Trace over three documents with updateRows 2: the first page updates 2, this page
            // updates the last 1, and the next call updates 0.
            GProcessingInfo second = layer.UpdateDocuments(update, Layers.Params("updateRows", "2", "cursorMark", first.nextCursorMark)).proccessingInfo;
            GProcessingInfo last = layer.UpdateDocuments(update, Layers.Params("updateRows", "2", "cursorMark", second.nextCursorMark)).proccessingInfo;

            Assert.Equal(2, first.updatedRows);
            Assert.Equal(new[] { "m1", "m2" }, afterFirst);
            Assert.Equal(1, second.updatedRows);
            Assert.Equal(0, last.updatedRows);
            // When nothing is left, the returned cursor mark repeats the one passed in, which
            // marks the end of the paging.
            Assert.Equal(second.nextCursorMark, last.nextCursorMark);
            Assert.Equal(new[] { "m1", "m2", "m3" }, Ids(search, search.BuildQuery("CISTATE", "7")));
        }
    }
}
