using System.Collections.Generic;
using System.Linq;
using databrowseMsg;
using DM2ContentIndexingMsg;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.LayerJobs
{
    /// <summary>
    /// SolrQueryLayerBrowse: folder drill-down facets, one level below the selected folder.
    /// </summary>
    [Collection("solr")]
    public class BrowseTests
    {
        private readonly SolrStandInFixture solr;

        public BrowseTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void SelectedFolderShowsOnlyItsNextLevel()
        {
            IQueryLayer layer = Connect();
            layer.AddFacet("FILE_FOLDER_PATH", new StringParameter { name = "C:\\a", selected = true });

            CVSearchResp response = layer.Execute("*:*", 10, 0);

            Assert.Equal("1", response.searchResult.resultItem.Single().documentId);
            FacetInfo folders = response.facetResults.facetResult.Single(f => f.name == "FILE_FOLDER_PATH");
            Assert.Equal(new[] { "C:\\a\\b", "C:\\a\\c" }, folders.stringParameter.Select(p => p.name).OrderBy(n => n));
        }

        [Fact]
        public void RootViewKeepsTheFacetPagingAndMailFoldersAddUpTheirSubFolders()
        {
            IQueryLayer layer = Connect();
            // An empty selected folder is the root: only the depth-0 folders come back, as many as the facet count.
            layer.AddFacet("FILE_FOLDER_PATH", new StringParameter { name = "", selected = true }, 0, 5);
            Assert.Equal(new[] { "C:", "D:" }, Facet(layer, "FILE_FOLDER_PATH").Select(p => p.name).OrderBy(n => n));
            layer.Initialize();
            layer.AddFacet("FILE_FOLDER_PATH", new StringParameter { name = "", selected = true }, 0, 1);
            Assert.Single(Facet(layer, "FILE_FOLDER_PATH"));

            layer.Initialize();
            layer.AddFacet("FOLDER_PATH", new StringParameter { name = "mbx\\Inbox", selected = true });
            Assert.Equal(new[] { "mbx\\Inbox\\a:2", "mbx\\Inbox\\b:1" }, Facet(layer, "FOLDER_PATH").Select(p => p.name + ":" + p.count).OrderBy(n => n));

            // On a non-Windows system the mail folders use '/', and the level is counted in '/'.
            layer.Initialize();
            layer.IsNonWindowsSystem = true;
            layer.AddFacet("FOLDER_PATH", new StringParameter { name = "nx/Inbox", selected = true });
            Assert.Equal(new[] { "nx/Inbox/a:2", "nx/Inbox/b:1" }, Facet(layer, "FOLDER_PATH").Select(p => p.name + ":" + p.count).OrderBy(n => n));
        }

        private static List<StringParameter> Facet(IQueryLayer layer, string name)
        {
            return layer.Execute("*:*", 10, 0).facetResults.facetResult.Single(f => f.name == name).stringParameter;
        }

        /// <summary>
        /// A layer with files under C:\a (one directly in it), one under C:\d, one under its sibling C:\ab, one under D:\ and mails in mailbox
        /// folders written with '\' and with '/'; each file carries the depth-prefixed levels of its folder path, as the indexer writes them.
        /// </summary>
        private IQueryLayer Connect()
        {
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayerBrowse>(solr.NewCoreUrl());
            Add(layer, "1", "C:\\a", "0/C:", "1/C:/a");
            Add(layer, "2", "C:\\a\\b", "0/C:", "1/C:/a", "2/C:/a/b");
            Add(layer, "3", "C:\\a\\c\\x", "0/C:", "1/C:/a", "2/C:/a/c", "3/C:/a/c/x");
            Add(layer, "4", "C:\\d", "0/C:", "1/C:/d");
            Add(layer, "6", "C:\\ab\\z", "0/C:", "1/C:/ab", "2/C:/ab/z");
            Add(layer, "5", "D:\\e", "0/D:", "1/D:/e");
            Docs.Add(layer,
                new Dictionary<string, string> { { "CONTENTID", "m1" }, { "FOLDER_PATH", "mbx\\Inbox\\a" } },
                new Dictionary<string, string> { { "CONTENTID", "m2" }, { "FOLDER_PATH", "mbx\\Inbox\\a\\x" } },
                new Dictionary<string, string> { { "CONTENTID", "m3" }, { "FOLDER_PATH", "mbx\\Inbox\\b" } },
                new Dictionary<string, string> { { "CONTENTID", "m4" }, { "FOLDER_PATH", "mbx\\Sent" } },
                new Dictionary<string, string> { { "CONTENTID", "n1" }, { "FOLDER_PATH", "nx/Inbox/a" } },
                new Dictionary<string, string> { { "CONTENTID", "n2" }, { "FOLDER_PATH", "nx/Inbox/a/x" } },
                new Dictionary<string, string> { { "CONTENTID", "n3" }, { "FOLDER_PATH", "nx/Inbox/b" } });
            layer.EnableFacetQuery = true;
            return layer;
        }

        private static void Add(IQueryLayer layer, string id, string folder, params string[] levels)
        {
            List<string> fields = new List<string> { layer.BuildUpdateQuery("CONTENTID", id), layer.BuildUpdateQuery("FILE_FOLDER", folder) };
            fields.AddRange(levels.Select(l => layer.BuildUpdateQuery("FILE_FOLDER_PATH", l)));
            layer.InsertDocuments(layer.BuildFinalUpdateQuery(layer.BuildUpdateQuery(fields)), null);
            layer.Commit();
        }
    }
}
