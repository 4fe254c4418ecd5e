/*
 * Checks the Datacube layers, which map the shared field names onto their own Solr field names
 * over the v2 file-system index. The file-system view stores and finds items by state and by URL.
 * Each of the other views is checked for the same names, and only the OneDrive view adds node
 * fields.
 */
using System.Linq;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.LayerJobs
{
    /// <summary>
    /// DatacubeFS, DatacubeDbAnalysis, DatacubeGmail, DatacubeGoogleDrive, DatacubeOnedrive, DatacubeSharepoint:
    /// their field maps over the v2 file-system index.
    /// </summary>
    [Collection("solr")]
    public class DatacubeLayersTests
    {
        private readonly SolrStandInFixture solr;

        public DatacubeLayersTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void DatacubeViewFindsItemsByStateAndUrlUnderItsOwnNames()
        {
            IQueryLayer layer = Layers.Open<SolrQueryLayerDatacubeFS>(solr.NewCoreUrl());
            // f2 is written with a lowercase cistate field. The state query still finds it,
            // because CISTATE expands to both ItemState and cistate, as the second test's expected
            // query shows.
            Docs.Add(layer,
                Layers.Doc("CONTENTID", "f1", "CI_URL", "https://files/a.txt", "CISTATE", "1", "FILE_FOLDER", "Docs", "DateDeletedAsInt", "1700000000"),
                Layers.Doc("CONTENTID", "f2", "CI_URL", "https://files/b.txt", "cistate", "1"),
                Layers.Doc("CONTENTID", "f3", "CI_URL", "https://files/c.txt", "CISTATE", "2"));

            CVSearchResp response = layer.Execute(layer.BuildQuery("CISTATE", "1"), 10, 0);

            // For this view CI_URL is stored in Solr under the name Url.
            Assert.Equal("Url", layer.GetDefaultSolrFieldName("CI_URL"));
            Assert.Equal(new[] { "f1", "f2" }, response.searchResult.resultItem.Select(i => i.documentId).OrderBy(d => d));
            GResultItem first = response.searchResult.resultItem.Single(i => i.documentId == "f1");
            Assert.Equal("https://files/a.txt", first.filePath);
            Assert.Equal("Docs", first.folderPath);
            // DateDeletedAsInt is read back unchanged as the item's dateDeleted.
            Assert.Equal(1700000000, first.dateDeleted);
            // The URL holds ':' and '/' characters, so it goes through
            // ProcessStringParameterPhrase before it is put into the query.
            CVSearchResp byUrl = layer.Execute(layer.BuildQuery("CI_URL", layer.ProcessStringParameterPhrase("https://files/c.txt")), 10, 0);
            Assert.Equal("f3", byUrl.searchResult.resultItem.Single().documentId);
        }

        [Fact]
        public void EveryDatacubeViewKeepsTheDatacubeNamesAndOnlyOnedriveAddsItsNodeFields()
        {
            IQueryLayer[] views =
            {
                Layers.Open<SolrQueryLayerDatacubeDbAnalysis>(solr.NewCoreUrl()), Layers.Open<SolrQueryLayerDatacubeGmail>(solr.NewCoreUrl()),
                Layers.Open<SolrQueryLayerDatacubeGoogleDrive>(solr.NewCoreUrl()), Layers.Open<SolrQueryLayerDatacubeSharepoint>(solr.NewCoreUrl()),
                Layers.Open<SolrQueryLayerDatacubeOnedrive>(solr.NewCoreUrl())
            };

            foreach (IQueryLayer view in views)
            {
                Assert.Equal("Url", view.GetDefaultSolrFieldName("CI_URL"));
                Assert.Equal("FolderName", view.GetDefaultSolrFieldName("FILE_FOLDER"));
                Assert.Equal("content", view.GetDefaultSolrFieldName("BODY"));
                // Some shared names expand to an OR over two Solr fields, in the exact order
                // shown.
                Assert.Equal("(ItemState:1 OR cistate:1)", view.BuildQuery("CISTATE", "1"));
                Assert.Equal("(Url:x OR FilePath:x)", view.BuildQuery("FAST_URL", "x"));
            }
            // views[4] is the OneDrive view, and views[3] (SharePoint) must not carry its node
            // field.
            Assert.Equal("OneDriveNodeId", views[4].GetDefaultSolrFieldName("APP_SPECIFIC_NODE_ID"));
            Assert.Equal("cvturboguid", views[4].GetDefaultSolrFieldName("CV_TURBO_GUID"));
            Assert.NotEqual("OneDriveNodeId", views[3].GetDefaultSolrFieldName("APP_SPECIFIC_NODE_ID"));
        }
    }
}
