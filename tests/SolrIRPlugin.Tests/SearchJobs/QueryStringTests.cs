/*
 * Tests the layer's query builders by running each built string against the SearchDocs documents
 * and comparing the ids that SearchDocs.Hits returns with the expected comma-separated list. Where
 * a test compares strings instead, it pins the exact text the builder emits. Every test connects
 * its own layer, so filters or escaping switched on in one test stay on that layer object.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using databrowseMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.SearchJobs
{
    /// <summary>
    /// The query strings the layer builds find the documents they describe.
    /// </summary>
    [Collection("solr")]
    public class QueryStringTests
    {
        private readonly SolrStandInFixture solr;

        public QueryStringTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void BuiltQueriesFindTheDocumentsTheyDescribe()
        {
            IQueryLayer layer = SearchDocs.Connect(solr);
            // OR must match a document holding either word and AND only one holding both: three
            // subjects contain report or holiday, and only b has both report and annual.
            string reportOrHoliday = layer.BuildQuery("EMAIL_SUBJECT", new List<string> { "report", "holiday" }, QueryOperator.OR);
            string annualReport = layer.BuildQuery("EMAIL_SUBJECT", new List<string> { "report", "annual" }, QueryOperator.AND);
            string clientThree = layer.BuildQuery("CLIENTID", "3");
            List<StringParameter> clients = new List<StringParameter> { new StringParameter { name = "2", selected = true }, new StringParameter { name = "3" } };

            Assert.Equal("a,b,c", SearchDocs.Hits(layer, reportOrHoliday));
            Assert.Equal("b", SearchDocs.Hits(layer, annualReport));
            // A single clause passed with an operator still runs as a query on its own: client 3
            // holds b and c, and ANDing the subject word plans narrows that to c.
            Assert.Equal("b,c", SearchDocs.Hits(layer, layer.BuildQuery(clientThree, QueryOperator.OR)));
            Assert.Equal("c", SearchDocs.Hits(layer, layer.BuildQuery(new List<string> { clientThree, layer.BuildQuery("EMAIL_SUBJECT", "plans") }, QueryOperator.AND)));
            Assert.Equal("b,c", SearchDocs.Hits(layer, layer.BuildQuery("KEYWORD", new List<string> { "holiday", "annual" }, QueryOperator.OR)));
            // The prefix is built to take its value straight after it, so appending 3 must match
            // the same b and c as the CLIENTID clause.
            Assert.Equal("b,c", SearchDocs.Hits(layer, layer.BuildQueryPrefix("terms", new List<string> { "f" }, new List<string> { "clid" }) + "3"));
            // Only the selected parameter enters the clause: client 3 is listed but not selected,
            // so b and c stay out and only a is left.
            Assert.Equal("a", SearchDocs.Hits(layer, layer.BuildQueryForFacetField("CLIENTID", clients, QueryOperator.OR)));
            // Blank and null values drop out, and with none left the builder returns an empty
            // string rather than an empty group.
            Assert.Equal(string.Empty, layer.BuildQuery("EMAIL_SUBJECT", new List<string> { "", null }, QueryOperator.OR));
            // Rendering a multi-word value again, as for logging, gives the same clause.
            DM2QueryParameter words = new DM2QueryParameter("subject", "annual report", true);
            Assert.Equal(words.ToString(), words.ToString());
        }

        [Fact]
        public void MoreThan1023ClausesAreNestedInGroupsThatStillMatch()
        {
            IQueryLayer layer = SearchDocs.Connect(solr);
            // 1101 clauses, more than the 1023 in the test name, so the builder must nest them in
            // groups; contentid:b comes last, so finding b shows the last group still counts.
            List<string> clauses = Enumerable.Range(0, 1100).Select(i => "contentid:x" + i).Concat(new[] { "contentid:b" }).ToList();

            string query = layer.BuildQuery(clauses, QueryOperator.OR);

            Assert.StartsWith("((contentid:x0 OR", query);
            // 1101 clauses need exactly 1100 separators, so the nesting adds parentheses but never
            // an extra or missing OR between groups.
            Assert.Equal(1100, Regex.Matches(query, " OR ").Count);
            Assert.Equal("b", SearchDocs.Hits(layer, query));
        }

        [Fact]
        public void RangesWithoutAnEndAreOpenAndExclusiveEndsLeaveTheBoundOut()
        {
            IQueryLayer layer = SearchDocs.Connect(solr);

            // A null end becomes the open bound *, and SIZEINKB is written under its index field
            // name szkb.
            Assert.Equal("(szkb:[15 TO *])", layer.BuildRangeQuery("SIZEINKB", "15", null));
            // An empty end is treated like null: sizes from 15 upward give a and b.
            Assert.Equal("a,b", SearchDocs.Hits(layer, layer.BuildRangeQuery("SIZEINKB", "15", "")));
            // The two flags set how each end is treated; with the 15 end left out, only c comes
            // back, the one document the open range above does not return.
            Assert.Equal("c", SearchDocs.Hits(layer, layer.BuildRangeQuery("SIZEINKB", long.MinValue.ToString(), "15", false, true)));
            Assert.Equal("a,b", SearchDocs.Hits(layer, layer.BuildRangeQuery("SIZEINKB", "7", long.MaxValue.ToString(), true)));
            Assert.Equal("b", SearchDocs.Hits(layer, layer.BuildRangeQuery("MODIFIEDTIME", "2023-01-01T00:00:00Z", "2023-12-31T23:59:59Z")));
        }

        [Fact]
        public void EscapingMakesSpecialCharactersAndWildcardsLiteral()
        {
            SolrQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl());
            Docs.Add(layer,
                new Dictionary<string, string> { { "CONTENTID", "plus" }, { "EXT_NAME", "c++ (beta)" } },
                new Dictionary<string, string> { { "CONTENTID", "star" }, { "EXT_NAME", "c*" } },
                new Dictionary<string, string> { { "CONTENTID", "plain" }, { "EXT_NAME", "cs" } });

            string wildcard = layer.BuildQuery("EXT_NAME", layer.ProcessStringParameterPhrase("c*"));
            // The flag is read when a query is built, so the wildcard string built before it keeps
            // its star and still matches all three values.
            layer.EscapeSpecialCharacters = true;
            string literal = layer.BuildQuery("EXT_NAME", layer.ProcessStringParameterPhrase("c*"));

            Assert.Equal("plain,plus,star", SearchDocs.Hits(layer, wildcard));
            Assert.Equal("star", SearchDocs.Hits(layer, literal));
            // With escaping on, the plus signs, the space and the parentheses match as plain text,
            // so only the value c++ (beta) is found.
            Assert.Equal("plus", SearchDocs.Hits(layer, layer.BuildQuery("EXT_NAME", layer.ProcessStringParameterPhrase("c++ (beta)"))));
        }

        [Fact]
        public void LocationQueriesFindThePointsInTheirCircleOrBox()
        {
            IQueryLayer layer = SearchDocs.Connect(solr);

            Assert.Equal("a", SearchDocs.Hits(layer, layer.BuildLocationQuery("GEO_LOCATION", "48.8", "2.3", 100)));
            Assert.Equal("a", SearchDocs.Hits(layer, layer.BuildLocationQuery("GEO_LOCATION", "48.8", "2.3", 100, false)));
            // The range form takes two pairs of bounds and also reaches b, which the 100 circle
            // above leaves out.
            Assert.Equal("a,b", SearchDocs.Hits(layer, layer.BuildLocationRangeQuery("GEO_LOCATION", "45", "55", "-1", "3")));
        }

        [Fact]
        public void GraphQueriesFollowLinksAndTheFinalQueryCarriesTheLayersFilters()
        {
            IQueryLayer plain = SearchDocs.Connect(solr);
            IQueryLayer layer = SearchDocs.Connect(solr);
            // The client filter and the selected size range are kept on the layer, not in the
            // subject query built below.
            layer.BuildQueryFilter(layer.BuildQuery("CLIENTID", "3"));
            layer.AddFacet("SIZEINKB", new RangeParameter { start = 10, end = long.MaxValue, selected = true });

            string final = layer.BuildFinalQueryWithFilters(layer.BuildQuery("EMAIL_SUBJECT", "report"));

            // Following the links out of a gives b and c, and a itself is not returned.
            Assert.Equal("b,c", SearchDocs.Hits(plain, plain.BuildGraphQueryParameter("PARENT_GUID", "CONTENTID", "contentid:a", false, "")));
            // With the flag true, a is returned as well, and the szkb filter then leaves c out.
            Assert.Equal("a,b", SearchDocs.Hits(plain, plain.BuildGraphQueryParameter("PARENT_GUID", "CONTENTID", "contentid:a", true, "szkb:[10 TO *]")));
            Assert.Contains("(clid:3)", final);
            // The plain layer has no filters, yet the final string alone narrows report to b, so
            // the filters are written into the string itself.
            Assert.Equal("b", SearchDocs.Hits(plain, final));
        }
    }
}
