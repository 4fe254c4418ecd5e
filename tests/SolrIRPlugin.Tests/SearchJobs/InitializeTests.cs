using System;
using System.Collections.Generic;
using System.IO;
using DM2ContentIndexingMsg;
using Newtonsoft.Json.Linq;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using SolrStandIn;
using Xunit;

namespace SolrIRPlugin.Tests.SearchJobs
{
    /// <summary>
    /// Initialize connects a layer to its Solr hosts and takes the keys of the core's schema.
    /// </summary>
    [Collection("solr")]
    public class InitializeTests
    {
        private readonly SolrStandInFixture solr;

        public InitializeTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void InitializeTakesTheUniqueKeyAndDefaultFieldFromTheSchema()
        {
            JObject file = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "conf", "schema.json")));
            // Both keys are replaced in the copied schema, so the assertions can only pass if
            // Initialize takes them from the server.
            file["schema"]["uniqueKey"] = "cvfastid";
            file["schema"]["defaultSearchField"] = "conv";
            string schemaPath = Path.GetTempFileName();
            File.WriteAllText(schemaPath, file.ToString());
            try
            {
                using (SolrStandInServer other = new SolrStandInServer(SolrStandInFixture.FreePort(), schemaPath))
                {
                    other.Start();
                    IQueryLayer layer = new SolrQueryLayer();

                    Assert.True(layer.Initialize(new List<HostInfo> { SolrStandInFixture.Host(other.BaseUrl + "/keys") }));
                    Assert.Contains("cvfastid", layer.PrimaryKeys);
                    // KEYWORD resolves to the schema's default search field, here conv.
                    Assert.Equal("conv", layer.GetDefaultSolrFieldName("KEYWORD"));
                }
            }
            finally
            {
                File.Delete(schemaPath);
                // The field map is shared by all layers: a stock core puts its keys back.
                SolrStandInFixture.Connect<SolrQueryLayer>(solr.NewCoreUrl());
            }
        }

        [Fact]
        public void AnUnreachableHostFailsInitializeUnlessPartialResultsAreAllowed()
        {
            // FreePort gives a port, but no server is started on it, so pinging this host fails.
            HostInfo down = new HostInfo { Host = "localhost", Port = (uint)SolrStandInFixture.FreePort(), Context = "solr/down" };

            // When partial results are not allowed, one failed host fails Initialize, and the
            // exception names that host in upper case.
            SearchServerException error = Assert.Throws<SearchServerException>(
                () => new SolrQueryLayer { IsPartialResultsAllowd = false }.Initialize(new List<HostInfo> { down }));
            Assert.Contains("LOCALHOST", error.GetFailedSolrHostnames());

            IQueryLayer layer = new SolrQueryLayer { IsPartialResultsAllowd = true };
            // When partial results are allowed, Initialize succeeds as long as another host
            // answers. The search then counts the two documents on the reachable core and reports
            // the down host as a single error carrying the ping-failed code and its upper-cased
            // name.
            Assert.True(layer.Initialize(new List<HostInfo> { down, SolrStandInFixture.Host(solr.NewCoreUrl()) }));
            Docs.Add(layer, new Dictionary<string, string> { { "CONTENTID", "a" } }, new Dictionary<string, string> { { "CONTENTID", "b" } });

            CVSearchResp response = layer.Execute("*:*", 10, 0);

            Assert.Equal(2, response.proccessingInfo.totalHits);
            Error pingFailed = Assert.Single(response.errList);
            Assert.Equal((int)Pelvevel.InfoRetrieval.Constants.ErrorConstants.InterConstants.PingFailedForSolrHost, pingFailed.errorCode);
            Assert.Equal("LOCALHOST", pingFailed.errLogMessage);
        }
    }
}
