/*
 * Runs the download center and software store layers over a small package catalogue that Connect
 * writes, one document per package-platform mapping. Execute with SearchType.DataCrawler returns a
 * CVDownloadCenterResp that gathers those rows into packages with their platforms. The tests check
 * that grouping and the status taken from PKG_STATUS and VALID_TO. They also check the status
 * facet counts, the boosted qf weights in the search URL and filtering by a selected status.
 */
using System.Collections.Generic;
using System.Linq;
using AppMsg;
using databrowseMsg;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.LayerJobs
{
    /// <summary>
    /// SolrQueryLayerDownloadCenter and SolrQueryLayerSoftwareStore: Execute(SearchType.DataCrawler) answers a
    /// CVDownloadCenterResp with packages, their platforms and the package status facet.
    /// </summary>
    [Collection("solr")]
    public class DownloadCenterTests
    {
        private readonly SolrStandInFixture solr;

        public DownloadCenterTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void DataCrawlerReturnsPackagesWithTheirPlatformsAndStatusCounts()
        {
            IQueryLayer layer = Connect<SolrQueryLayerDownloadCenter>();
            // A null facet value asks for counts of every status without filtering.
            layer.AddFacet("PKG_STATUS", null);
            // Rows are grouped by PKG_ID with up to ten per group, so the two rows of package 1
            // become one DCPackage.
            layer.GroupingParameter = new Dictionary<string, string> { { "GROUP_RESULTS_BY", "PKG_ID" }, { "GROUP_LIMIT", "10" } };

            CVDownloadCenterResp response = (CVDownloadCenterResp)layer.Execute(SearchType.DataCrawler, "agent", 10, 0);

            DCPackage agent = response.searchResult.packages.Single(p => p.packageId == 1);
            Assert.Equal("Backup Agent", agent.name);
            Assert.Equal((int)DCPackageStatus.ACTIVE, agent.status);
            // The platforms keep the order of their rows, each with the location and size of its
            // mapping row.
            Assert.Equal(new[] { "Windows:/pkg/11:1100", "Linux:/pkg/12:1200" }, agent.platforms.Select(p => p.name + ":" + p.location + ":" + p.size));
            // Package 2 has PKG_STATUS 1, but its VALID_TO has passed, and it is expected as
            // DELETED.
            Assert.Equal((int)DCPackageStatus.DELETED, response.searchResult.packages.Single(p => p.packageId == 2).status);
            FacetInfo status = response.facetResults.facetResult.Single(f => f.name == "PKG_STATUS");
            // Counts are per mapping row. Rows 11 and 12 give 1:2, and the expired row 21 joins
            // row 31 under 2.
            Assert.Equal(new[] { "1:2", "2:2" }, status.stringParameter.Select(p => p.name + ":" + p.count).OrderBy(n => n));
        }

        [Fact]
        public void SelectedStatusNarrowsThePackagesAndRepeatedQueriesKeepTheirBoosts()
        {
            IQueryLayer layer = Connect<SolrQueryLayerSoftwareStore>();
            string firstUrl = layer.GetSearchUrl("agent", 10, 0, false, null);
            // qf lists the package fields with boosts 4, 3, 2 and 1, where %5e is the URL-encoded
            // '^'.
            Assert.Contains("qf=packagename%5e4+packagedescription%5e3+productversionname%5e2+content%5e1&", firstUrl);
            // A second call gives the identical URL, so the boosts are not appended a second time.
            Assert.Equal(firstUrl, layer.GetSearchUrl("agent", 10, 0, false, null));

            // The empty status value is skipped; the selected "deleted" one keeps expired and deleted packages only.
            layer.AddFacet("PKG_STATUS", new StringParameter { name = "" });
            // Selecting status 2 keeps rows 21 and 31, the expired package and the deleted one.
            layer.AddFacet("PKG_STATUS", new StringParameter { name = "2", selected = true });
            CVDownloadCenterResp response = (CVDownloadCenterResp)layer.Execute(SearchType.DataCrawler, "agent", 10, 0);

            // Substring(5) drops the "/pkg/" prefix and leaves the mapping id of each returned
            // platform.
            Assert.Equal(new[] { "21", "31" }, response.searchResult.packages.SelectMany(p => p.platforms).Select(p => p.location.Substring(5)).OrderBy(l => l));
            // Only the selected status value comes back in the facet, and it keeps its selected
            // flag.
            Assert.True(response.facetResults.facetResult.Single(f => f.name == "PKG_STATUS").stringParameter.Single().selected);
        }

        /// <summary>
        /// A catalogue of package/platform mappings: an active package on two platforms, an active one past its
        /// validity and a deleted one.
        /// </summary>
        private IQueryLayer Connect<T>() where T : IQueryLayer, new()
        {
            IQueryLayer layer = SolrStandInFixture.Connect<T>(solr.NewCoreUrl());
            Docs.Add(layer,
                Package("11", "1", "Backup Agent", "2099-01-01T00:00:00Z", "1", "Windows"),
                Package("12", "1", "Backup Agent", "2099-01-01T00:00:00Z", "1", "Linux"),
                Package("21", "2", "Old Agent", "2001-01-01T00:00:00Z", "1", "Linux"),
                Package("31", "3", "Retired Agent", "2099-01-01T00:00:00Z", "2", "Windows"));
            layer.EnableFacetQuery = true;
            return layer;
        }

        private static Dictionary<string, string> Package(string mappingId, string packageId, string name, string validTo, string status, string platform)
        {
            // Location and size are built from the mapping id, so "11" gives /pkg/11 and size
            // 1100, which the platform assertions depend on.
            return new Dictionary<string, string>
            {
                { "CONTENTID", mappingId }, { "PKG_ID", packageId }, { "PKG_NAME", name }, { "VALID_TO", validTo }, { "PKG_STATUS", status },
                { "PLATFORM", platform }, { "PLATFORM_NAME", platform }, { "PKG_LOCATION", "/pkg/" + mappingId }, { "PKG_SIZE", mappingId + "00" }
            };
        }
    }
}
