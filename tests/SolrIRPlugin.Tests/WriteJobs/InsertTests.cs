/*
 * Checks the write paths of the query layers. These are InsertDocuments with extra parameters,
 * with flags and a number, and with a query and a request handler, plus SubmitTransaction on the
 * edge layer and Commit. Documents are built field by field with BuildUpdateQuery, wrapped per
 * document with its list overload and framed once with BuildFinalUpdateQuery. The replies are
 * checked for written rows, the query string sent and the errors reported, and later searches
 * confirm what was stored.
 */
using System.Collections.Generic;
using System.Linq;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.SolrQuery;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.WriteJobs
{
    /// <summary>
    /// Documents written through the three InsertDocuments forms, SubmitTransaction and Commit are found by a
    /// later search, and the reply reports the rows written.
    /// </summary>
    [Collection("solr")]
    public class InsertTests
    {
        private readonly SolrStandInFixture solr;

        public InsertTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void InsertedDocumentsAreFoundByALaterSearchAndTheRowsReported()
        {
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl());
            // The subject holds &, < and the CDATA terminator ]]>; the round-trip check below
            // expects the text back unchanged.
            string a = layer.BuildUpdateQuery(new List<string> { layer.BuildUpdateQuery("CONTENTID", "a"), layer.BuildUpdateQuery("EMAIL_SUBJECT", "R&D <draft> ]]> report"), layer.BuildUpdateQuery("CLIENTID", "3") });
            string b = layer.BuildUpdateQuery(new List<string> { layer.BuildUpdateQuery("CONTENTID", "b"), layer.BuildUpdateQuery("EMAIL_SUBJECT", "Budget"), layer.BuildUpdateQuery("CLIENTID", "3") });

            // Documents a and b go in one update text; datasourceFlag 3 is expected to appear in
            // the sent query string as fm.ds=3.
            CVSearchResp inserted = layer.InsertDocuments(layer.BuildFinalUpdateQuery(a + b), new[] { new KeyValuePair<string, string>("datasourceFlag", "3") });
            // The list overload of BuildFinalUpdateQuery frames a single document's fields
            // directly; this overload with two flags and a number reports no errors on success.
            CVSearchResp single = layer.InsertDocuments(layer.BuildFinalUpdateQuery(new List<string> { layer.BuildUpdateQuery("CONTENTID", "c"), layer.BuildUpdateQuery("CLIENTID", "2") }), true, false, 4);
            layer.Commit();

            Assert.Equal(2, inserted.proccessingInfo.updatedRows);
            Assert.Equal(2, inserted.proccessingInfo.totalHits);
            Assert.Contains("fm.ds=3", inserted.proccessingInfo.queryString);
            Assert.Null(single.errList);
            // A document without CONTENTID is rejected without an exception: the reply carries
            // exactly one error with code 400 and no processing info.
            CVSearchResp keyless = layer.InsertDocuments(layer.BuildFinalUpdateQuery(new List<string> { layer.BuildUpdateQuery("EMAIL_SUBJECT", "no key") }), false, false, 4);
            Assert.Equal(400, keyless.errList.Single().errorCode);
            Assert.Null(keyless.proccessingInfo);
            CVSearchResp all = layer.Execute("*:*", 10, 0);
            // Only a, b and c are stored; the keyless document never arrived.
            Assert.Equal("a,b,c", Item.Ids(all));
            Assert.Equal("R&D <draft> ]]> report", all.searchResult.resultItem.Single(i => i.documentId == "a").appSpecific.eMail.subject);

            // Given a query and the populate handler, this overload searches instead of writing:
            // clid:3 matches a and b, so totalHits is 2, while rows=1 and start=1 return only the
            // second hit.
            CVSearchResp page = layer.InsertDocuments("clid:3", new[] { new KeyValuePair<string, string>("rows", "1"), new KeyValuePair<string, string>("start", "1") }, (int)DM2SolrQueryConstants.RequestHandlers.populate);
            Assert.Equal(2, page.proccessingInfo.totalHits);
            Assert.Single(page.searchResult.resultItem);
            // With the browse handler the reply is null.
            Assert.Null(layer.InsertDocuments("clid:3", new List<KeyValuePair<string, string>>(), (int)DM2SolrQueryConstants.RequestHandlers.browse));
        }

        [Fact]
        public void ExtraParametersAreSentOnlyWhenTheirValuesHold()
        {
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl());
            // Each pair tests one rule for which extra parameters reach the request and in what
            // form.
            KeyValuePair<string, string>[] extra =
            {
                new KeyValuePair<string, string>("disableQueryLog", "true"),
                new KeyValuePair<string, string>("datasourceFlag", "0"),
                new KeyValuePair<string, string>("datasourceName", "mail box"),
                new KeyValuePair<string, string>("datasourceTypeName", ""),
                new KeyValuePair<string, string>("enableExactSearch", "yes")
            };

            CVSearchResp response = layer.InsertDocuments(layer.BuildFinalUpdateQuery(new List<string> { layer.BuildUpdateQuery("CONTENTID", "a") }), extra);

            string sent = response.proccessingInfo.queryString;
            // datasourceName arrives as fm.dsname with its space form-encoded as +, and
            // enableExactSearch given "yes" is sent as False directly after it; a datasourceFlag
            // of 0 and an empty datasourceTypeName add nothing.
            Assert.Contains("&fm.dsname=mail+box&enableExactSearch=False", sent);
            Assert.DoesNotContain("fm.ds=", sent);
            Assert.DoesNotContain("fm.dstypename", sent);
            Assert.Equal(1, response.proccessingInfo.updatedRows);
        }

        [Fact]
        public void SubmitTransactionWritesThroughTheEdgeTransactionHandler()
        {
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayerEdge>(solr.NewCoreUrl());
            string docs = layer.BuildUpdateQuery(new List<string> { layer.BuildUpdateQuery("CONTENTID", "t1"), layer.BuildUpdateQuery("TAGS", "open") })
                + layer.BuildUpdateQuery(new List<string> { layer.BuildUpdateQuery("CONTENTID", "t2"), layer.BuildUpdateQuery("TAGS", "open") });

            // SubmitTransaction takes the framed update text and the transaction pairs; no
            // separate Commit runs before the search below finds t1 and t2.
            CVSearchResp response = layer.SubmitTransaction(layer.BuildFinalUpdateQuery(docs), new[] { new KeyValuePair<string, string>("TRANSACTION_ID", "42"), new KeyValuePair<string, string>("COMMIT_ACTION", "true") });

            Assert.Equal(2, response.proccessingInfo.totalHits);
            Assert.Equal("t1,t2", Item.Ids(layer.Execute("tags:open", 10, 0)));
        }
    }
}
