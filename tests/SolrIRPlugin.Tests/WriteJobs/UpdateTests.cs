/*
 * Checks UpdateDocuments with update texts framed by BuildFinalAtomicUpdateQuery. It covers atomic
 * per-field operations on named documents, updates that pick their documents by a query, and
 * recursive updates that follow parent links to descendants. A named document's update lists its
 * CONTENTID followed by BuildAtomicUpdateQuery fields, while the query forms take the field list
 * plus the selecting query. Searches afterwards show which stored fields changed, and that fields
 * an update does not name keep their values.
 */
using System.Collections.Generic;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.WriteJobs
{
    /// <summary>
    /// Atomic updates, updates by query and recursive updates sent with UpdateDocuments change the stored
    /// fields of exactly the documents they name.
    /// </summary>
    [Collection("solr")]
    public class UpdateTests
    {
        private readonly SolrStandInFixture solr;

        public UpdateTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void AtomicSetAddAndRemoveChangeTheStoredFields()
        {
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl());
            Docs.Add(layer, Item.Of("CONTENTID", "a", "EMAIL_SUBJECT", "alpha", "TAGS", "t1"), Item.Of("CONTENTID", "b", "EMAIL_SUBJECT", "beta", "TAGS", "t1"));
            // For a: add t2, remove t1, and set the subject to an empty value, which the builder
            // writes as null="true" and so clears it; a ends with tag t2 and no subject.
            string a = layer.BuildUpdateQuery(new List<string>
            {
                layer.BuildUpdateQuery("CONTENTID", "a"),
                layer.BuildAtomicUpdateQuery("TAGS", "t2", null, OperationType.ADD),
                layer.BuildAtomicUpdateQuery("TAGS", "t1", null, OperationType.REMOVE),
                layer.BuildAtomicUpdateQuery("EMAIL_SUBJECT", "", null, OperationType.SET)
            });
            // The true flag writes update="set", so b's tags become just t1; CISTATE 5 is added
            // while its subject beta stays.
            string b = layer.BuildUpdateQuery(new List<string>
            {
                layer.BuildUpdateQuery("CONTENTID", "b"),
                layer.BuildAtomicUpdateQuery("TAGS", "t1", null, true),
                layer.BuildAtomicUpdateQuery("CISTATE", "5", null, false)
            });

            CVSearchResp response = layer.UpdateDocuments(layer.BuildFinalAtomicUpdateQuery(new List<string> { a, b }), null);
            layer.Commit();

            Assert.Equal(2, response.proccessingInfo.updatedRows);
            // After the update only b has t1, only a has t2, and no document still has the subject
            // alpha.
            Assert.Equal("b", Item.Ids(layer.Execute("tags:t1", 10, 0)));
            Assert.Equal("a", Item.Ids(layer.Execute("tags:t2", 10, 0)));
            Assert.Equal("", Item.Ids(layer.Execute("conv:alpha", 10, 0)));
            Assert.Equal("b", Item.Ids(layer.Execute("cistate:5 AND conv:beta", 10, 0)));
        }

        [Fact]
        public void UpdateByQueryChangesEveryMatchAndNoOtherDocument()
        {
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl());
            Docs.Add(layer, Item.Of("CONTENTID", "a", "EMAIL_SUBJECT", "first report"), Item.Of("CONTENTID", "b", "EMAIL_SUBJECT", "second report"), Item.Of("CONTENTID", "c", "EMAIL_SUBJECT", "memo"));
            // The update applies to every document that conv:report matches, a and b, so 2 rows
            // are reported, and c, the memo, gets no cistate.
            string update = layer.BuildAtomicUpdateQuery(new List<string> { layer.BuildAtomicUpdateQuery("CISTATE", "1", null, OperationType.SET) }, "conv:report", true, false);

            CVSearchResp response = layer.UpdateDocuments(layer.BuildFinalAtomicUpdateQuery(new List<string> { update }), null);

            Assert.Equal(2, response.proccessingInfo.updatedRows);
            Assert.Equal("a,b", Item.Ids(layer.Execute("cistate:1", 10, 0)));
        }

        [Fact]
        public void RecursiveUpdatesReachTheDescendantsOfTheMatches()
        {
            // The same recursive cases run against the base layer and the edge cloud layer, each
            // on its own core.
            foreach (IQueryLayer layer in new IQueryLayer[] { SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl()), SolrStandInFixture.Connect<SolrQueryLayerEdgeCloud>(solr.NewCoreUrl()) })
            {
                // Parent links go through PARENT_GUID: r has children r1 and r2, r1 has child r11,
                // and x is a separate root; only r2 has clid 4.
                Docs.Add(layer,
                    Item.Of("CONTENTID", "r", "PARENT_GUID", "none", "CLIENTID", "2"),
                    Item.Of("CONTENTID", "r1", "PARENT_GUID", "r", "CLIENTID", "3"),
                    Item.Of("CONTENTID", "r11", "PARENT_GUID", "r1", "CLIENTID", "3"),
                    Item.Of("CONTENTID", "r2", "PARENT_GUID", "r", "CLIENTID", "4"),
                    Item.Of("CONTENTID", "x", "PARENT_GUID", "none", "CLIENTID", "3"));
                List<string> set = new List<string> { layer.BuildAtomicUpdateQuery("CISTATE", "7", null, OperationType.SET) };

                // Starting at r and following children, the filter NOT clid:4 drops r2, so r, r1
                // and r11 are updated: 3 hits.
                CVSearchResp response = layer.UpdateDocuments(layer.BuildFinalAtomicUpdateQuery(new List<string> { layer.BuildRecursiveUpdateQuery(set, "(contentid:r)", "NOT clid:4", false, true) }), null);

                Assert.Equal(3, response.proccessingInfo.totalHits);
                Assert.Equal("r,r1,r11", Item.Ids(layer.Execute("cistate:7", 10, 0)));
                // Separate groups keep their parentheses, and && reaches the server as it was written.
                string groups = layer.BuildRecursiveUpdateQuery(new List<string> { layer.BuildAtomicUpdateQuery("CISTATE", "9", null, OperationType.SET) }, "(contentid:x) OR (contentid:r2 && clid:4)", null, false, true);
                layer.UpdateDocuments(layer.BuildFinalAtomicUpdateQuery(new List<string> { groups }), null);
                // x and r2 match the groups and have no children, so only they get cistate 9; r,
                // r1 and r11 keep 7.
                Assert.Equal("r2,x", Item.Ids(layer.Execute("cistate:9", 10, 0)));
            }
            IQueryLayer based = SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl());
            // Here r has no PARENT_GUID, and r1 and r11 carry clid 3 while r has clid 2.
            Docs.Add(based, Item.Of("CONTENTID", "r", "CLIENTID", "2"), Item.Of("CONTENTID", "r1", "PARENT_GUID", "r", "CLIENTID", "3"), Item.Of("CONTENTID", "r11", "PARENT_GUID", "r1", "CLIENTID", "3"));
            // This overload names the id field and the parent field and adds the condition clid:3;
            // the walk starts at r, but only the documents meeting the condition, r1 and r11, get
            // cistate 8.
            string conditional = based.BuildRecursiveUpdateQuery(new List<string> { based.BuildAtomicUpdateQuery("CISTATE", "8", null, OperationType.SET) }, "contentid:r", null, "clid:3", "CONTENTID", "PARENT_GUID", false, true);

            based.UpdateDocuments(based.BuildFinalAtomicUpdateQuery(new List<string> { conditional }), null);

            Assert.Equal("r1,r11", Item.Ids(based.Execute("cistate:8", 10, 0)));
        }
    }
}
