/*
 * Checks that GetSearchUrl, CreateQueryBuilderForExecution and Execute produce the same request
 * for one query with a filter and a facet, and that the builder is cached under the name passed
 * in.
 */
using DM2ContentIndexingMsg;
using DM2WebLib.DM2Cache;
using SolrIRPlugin.SolrQuery;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.SearchJobs
{
    /// <summary>
    /// The search URL and query builder are the ones Execute sends, without running them.
    /// </summary>
    [Collection("solr")]
    public class SearchUrlTests
    {
        private readonly SolrStandInFixture solr;

        public SearchUrlTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void TheSearchUrlIsTheRequestExecuteSends()
        {
            SolrQueryLayer layer = SearchDocs.Connect(solr);
            layer.EnableFacetQuery = true;
            layer.BuildQueryFilter(layer.BuildQuery("CLIENTID", "3"));
            layer.AddFacet("EXT_NAME", null);
            string query = layer.BuildQuery("EMAIL_SUBJECT", "report");

            string url = layer.GetSearchUrl(query, 5, 0);
            DM2SolrQueryBuilder builder = layer.CreateQueryBuilderForExecution(query, 5, 0, true, "SearchUrlTests");
            CVSearchResp response = layer.Execute(query, 5, 0);

            // EMAIL_SUBJECT maps to conv and CLIENTID to clid. A filter registered without a
            // prefix still goes out as {!cache=false}, and paging follows as start and then rows.
            Assert.StartsWith("q=(conv%3areport)&fq=%7b!cache%3dfalse%7d(clid%3a3)&start=0&rows=5&", url);
            Assert.Contains("&facet.field=ext_name&", url);
            Assert.Contains("&defType=edismax&", url);
            Assert.Equal(url, builder.QueryUrl);
            Assert.Equal(url, response.rawQuery);
            // "report" matches a and b, and the client-3 filter leaves only b.
            Assert.Equal("b", SearchDocs.Ids(response));
            Assert.Same(builder, CacheImpl.Get("SearchUrlTests", CacheImpl.CacheEntity.QueryBuilderForDisplayExport.ToString()));
        }
    }
}
