/*
 * Checks the delete paths of the query layers against the Solr server that SolrStandInFixture
 * starts once for the "solr" collection. Each test takes a fresh core from NewCoreUrl and seeds it
 * with Docs.Add, which commits. It then deletes by query, by a delete text built with
 * BuildFinalDeleteQuery, across several hosts, by versions and as a whole core. Both the reported
 * row counts and what a later search still finds are checked.
 */
using System.Collections.Generic;
using System.Linq;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.WriteJobs
{
    /// <summary>
    /// Deletes by query, by delete text, over every host, of versions and of a whole core.
    /// </summary>
    [Collection("solr")]
    public class DeleteTests
    {
        private readonly SolrStandInFixture solr;

        /// <summary>
        /// xUnit passes in the single fixture instance shared by every class in the "solr"
        /// collection, so separate cores, not separate servers, keep the tests apart.
        /// </summary>
        public DeleteTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void DeletedDocumentsAreGoneFromALaterSearch()
        {
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl());
            Docs.Add(layer, Item.Of("CONTENTID", "a", "CLIENTID", "2"), Item.Of("CONTENTID", "b", "CLIENTID", "2"), Item.Of("CONTENTID", "c", "CLIENTID", "3"),
                Item.Of("CONTENTID", "d", "CLIENTID", "4"), Item.Of("CONTENTID", "e", "CLIENTID", "5"));

            // CLIENTID is stored under clid, and of the five seeded documents only a and b have
            // CLIENTID 2, so this query delete must report 2 updated rows.
            CVSearchResp byQuery = layer.DeleteDocuments("clid:2", null);
            // The overload taking a number returns the deleted count as an int; the two queries
            // match c (clid 3) and d, so the count is 2.
            int byText = layer.DeleteDocuments(layer.BuildFinalDeleteQuery(new[] { "clid:3", "contentid:d" }), 4);
            layer.Commit();

            Assert.Equal(2, byQuery.proccessingInfo.updatedRows);
            Assert.Equal(2, byText);
            Assert.Equal("<delete><query>clid:3</query><query>contentid:d</query></delete>", layer.BuildFinalDeleteQuery(new[] { "clid:3", "contentid:d" }));
            // Both deletes together leave only e of the documents a to e.
            Assert.Equal("e", Item.Ids(layer.Execute("*:*", 10, 0)));
        }

        [Fact]
        public void DeleteDocumentsFromAllCoresSumsTheRowsOfEveryHost()
        {
            string first = solr.NewCoreUrl();
            string second = solr.NewCoreUrl();
            Docs.Add(SolrStandInFixture.Connect<SolrQueryLayer>(first), Item.Of("CONTENTID", "a", "CLIENTID", "2"), Item.Of("CONTENTID", "b", "CLIENTID", "2"));
            Docs.Add(SolrStandInFixture.Connect<SolrQueryLayer>(second), Item.Of("CONTENTID", "c", "CLIENTID", "2"), Item.Of("CONTENTID", "d", "CLIENTID", "3"));
            IQueryLayer layer = new SolrQueryLayer();
            Assert.True(layer.Initialize(new List<HostInfo> { SolrStandInFixture.Host(first), SolrStandInFixture.Host(second) }));

            // The clid:2 delete runs on each configured host: 2 rows on the first core (a, b) plus
            // 1 on the second (c) gives 3, and d, with clid 3, stays.
            CVSearchResp response = layer.DeleteDocumentsFromAllCores("clid:2", null);

            Assert.Equal(3, response.proccessingInfo.updatedRows);
            Assert.Equal(3, response.proccessingInfo.totalHits);
            Assert.Equal("", Item.Ids(SolrStandInFixture.Connect<SolrQueryLayer>(first).Execute("*:*", 10, 0)));
            Assert.Equal("d", Item.Ids(SolrStandInFixture.Connect<SolrQueryLayer>(second).Execute("*:*", 10, 0)));
        }

        [Fact]
        public void DeleteVersionsPrunesTheMatchingVersionsThroughTheEdgeHandler()
        {
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayerEdge>(solr.NewCoreUrl());
            Docs.Add(layer, Item.Of("CONTENTID", "f1_v1", "CLIENTID", "2", "CISTATE", "1"), Item.Of("CONTENTID", "f1_v2", "CLIENTID", "2", "CISTATE", "1"),
                Item.Of("CONTENTID", "f1_v3", "CLIENTID", "2", "CISTATE", "0"), Item.Of("CONTENTID", "f2_v1", "CLIENTID", "3", "CISTATE", "1"));
            // With the filter clid:2 set, only f1_v1 and f1_v2 match cistate:1; f2_v1 has cistate
            // 1 but clid 3, so totalHits is 2.
            layer.BuildQueryFilter("clid:2");

            CVSearchResp response = layer.DeleteVersions("cistate:1", null);

            Assert.Equal(2, response.proccessingInfo.totalHits);
            // The expected ids include f2_v1 with clid 3, so this search must run without the
            // clid:2 filter set earlier; f1_v3 survives because its cistate is 0.
            layer.Initialize();
            Assert.Equal("f1_v3,f2_v1", Item.Ids(layer.Execute("*:*", 10, 0)));
        }

        [Fact]
        public void DeleteCoreAnswersTrueForAnExistingCoreAndTheCoreIsGone()
        {
            string url = solr.NewCoreUrl();
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayer>(url);
            Docs.Add(layer, Item.Of("CONTENTID", "a"), Item.Of("CONTENTID", "b"));
            // NewCoreUrl ends in the prefix plus a counter, so the last path segment is the core
            // name that DeleteCore takes.
            string core = url.Split('/').Last();

            // The second call on the same name must answer false, which shows the first call
            // removed the core.
            Assert.True(layer.DeleteCore(core, true, true));
            Assert.False(layer.DeleteCore(core, true, true));
        }
    }
}
