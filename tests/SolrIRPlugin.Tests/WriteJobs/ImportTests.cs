/*
 * Checks ImportIndex, which pulls documents from a source core named by the remotesolrs parameter
 * into the target layer's core. The target reaches the source layer's filters through its
 * SourceQueryLayer, so that property is set before the import. The import parameters carry the job
 * token, the operation type and the list of fields to leave out. The reply reports job progress,
 * and a later call with operation type "check" and the same token reads that progress back.
 */
using System.Collections.Generic;
using CVInfoRetrievalService.DataContract;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using Pelvevel.InfoRetrieval.Constants;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.WriteJobs
{
    /// <summary>
    /// ImportIndex copies the documents of a source core that match the query and the source layer's filters
    /// into this layer's core, with the update properties set.
    /// </summary>
    [Collection("solr")]
    public class ImportTests
    {
        private readonly SolrStandInFixture solr;

        public ImportTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void MatchingSourceDocumentsArriveWithTheUpdateProperties()
        {
            string sourceUrl = solr.NewCoreUrl();
            string targetUrl = solr.NewCoreUrl();
            IQueryLayer source = SolrStandInFixture.Connect<SolrQueryLayer>(sourceUrl);
            Docs.Add(source,
                Item.Of("CONTENTID", "a", "EMAIL_SUBJECT", "first report", "CLIENTID", "3"),
                Item.Of("CONTENTID", "b", "EMAIL_SUBJECT", "second report", "CLIENTID", "3"),
                Item.Of("CONTENTID", "c", "EMAIL_SUBJECT", "third report", "CLIENTID", "2"),
                Item.Of("CONTENTID", "d", "EMAIL_SUBJECT", "memo", "CLIENTID", "3"));
            // The source filter clid:3 narrows the import: conv:report matches a, b and c, but c
            // has clid 2, so 2 documents are expected.
            source.BuildQueryFilter("clid:3");
            IQueryLayer target = SolrStandInFixture.Connect<SolrQueryLayer>(targetUrl);
            target.SourceQueryLayer = source;
            KeyValuePair<ImportIndexParams, object>[] import =
            {
                new KeyValuePair<ImportIndexParams, object>(ImportIndexParams.remotesolrs, sourceUrl),
                new KeyValuePair<ImportIndexParams, object>(ImportIndexParams.token, "job-1")
            };

            // Each pair in the second argument is written onto every imported document; here that
            // is CISTATE 7, which is searched below as cistate:7.
            CVImportIndexResp response = target.ImportIndex("conv:report", new[] { new KeyValuePair<string, string>("CISTATE", "7") }, import);
            // The query and the update properties are empty; the check run finds the job by its
            // token and reports the 2 items already imported.
            CVImportIndexResp check = target.ImportIndex("", null, new[] { import[1], new KeyValuePair<ImportIndexParams, object>(ImportIndexParams.OperationType, "check") });

            Assert.Equal("job-1", response.importJobToken);
            Assert.Equal(2, response.totalItemsToImport);
            Assert.Equal(2, response.itemsImportedSoFar);
            Assert.Equal(0, response.itemsFailedToImport);
            Assert.Equal(SEJobState.Indexed, response.importJobStatus);
            Assert.Null(response.error);
            Assert.Equal(2, check.itemsImportedSoFar);
            // A freshly connected layer finds a and b with both cistate 7 and their source clid 3,
            // so the import keeps the source fields and adds the new one.
            Assert.Equal("a,b", Item.Ids(SolrStandInFixture.Connect<SolrQueryLayer>(targetUrl).Execute("cistate:7 AND clid:3", 10, 0)));
        }

        [Fact]
        public void ExcludedFieldsNeedTheSourceLayerAndAreLeftOut()
        {
            string sourceUrl = solr.NewCoreUrl();
            string targetUrl = solr.NewCoreUrl();
            Docs.Add(SolrStandInFixture.Connect<SolrQueryLayer>(sourceUrl), Item.Of("CONTENTID", "a", "CLIENTID", "3", "TAGS", "x"), Item.Of("CONTENTID", "b", "CLIENTID", "4", "TAGS", "x"));
            IQueryLayer target = SolrStandInFixture.Connect<SolrQueryLayer>(targetUrl);
            KeyValuePair<ImportIndexParams, object>[] import =
            {
                new KeyValuePair<ImportIndexParams, object>(ImportIndexParams.remotesolrs, sourceUrl),
                new KeyValuePair<ImportIndexParams, object>(ImportIndexParams.SkipExcludeFieldList, new List<string> { "CLIENTID" })
            };

            // With a field exclusion list but no SourceQueryLayer, the import throws a
            // CustomException carrying the code asserted below.
            CustomException missing = Assert.Throws<CustomException>(() => target.ImportIndex("tags:x", null, import));
            target.SourceQueryLayer = SolrStandInFixture.Connect<SolrQueryLayer>(sourceUrl);
            // No filter is set on this source layer, so both a (clid 3) and b (clid 4) match
            // tags:x.
            CVImportIndexResp response = target.ImportIndex("tags:x", null, import);

            Assert.Equal(3001, missing.Code);
            Assert.Equal(2, response.itemsImportedSoFar);
            Assert.Equal("a,b", Item.Ids(target.Execute("tags:x", 10, 0)));
            // CLIENTID, stored as clid, was in the exclusion list, so no imported document carries
            // any clid value.
            Assert.Equal("", Item.Ids(target.Execute("clid:*", 10, 0)));
        }
    }
}
