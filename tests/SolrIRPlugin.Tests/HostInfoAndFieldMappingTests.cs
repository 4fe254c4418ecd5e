using System.Collections.Generic;
using Pelvevel.InfoRetrieval;
using Xunit;

namespace SolrIRPlugin.Tests
{
    /// <summary>
    /// HostInfo's copy rules and SolrFieldMapping's merge rule, which every layer's Initialize rests on.
    /// </summary>
    public class HostInfoAndFieldMappingTests
    {
        [Fact]
        public void HostCopyKeepsIdentityButNotListsOrEmptyContext()
        {
            HostInfo host = new HostInfo
            {
                Host = "127.0.0.1", Port = 8983, PortOffset = 2, Context = "", URL = "http://127.0.0.1:8983/solr/a",
                Collections = new List<string> { "a" }, Params = new List<IRParameter>()
            };
            HostInfo copy = new HostInfo(host);
            Assert.Equal(host.ID, copy.ID);
            Assert.Equal(host.URL, copy.URL);
            Assert.Null(copy.Context);
            Assert.Equal(0u, copy.PortOffset);
            copy.Collections.Add("b");
            Assert.Single(host.Collections);
            Assert.NotSame(host.Params, copy.Params);
        }

        [Fact]
        public void LaterFieldMappingWinsAndTheSharedTablesStayUntouched()
        {
            Dictionary<string, string> email = SolrFieldMapping.GetContentStoreEmailFieldMapping();
            Dictionary<string, string> files = SolrFieldMapping.GetContentStoreFileSystemFieldMapping();
            Dictionary<string, string> emailThenFiles = SolrFieldMapping.CombineFieldMappings(email, files);
            Dictionary<string, string> filesThenEmail = SolrFieldMapping.CombineFieldMappings(files, email);
            Assert.Equal(files["CVOWNER"], emailThenFiles["CVOWNER"]);
            Assert.Equal(email["CVOWNER"], filesThenEmail["CVOWNER"]);
            emailThenFiles["CVOWNER"] = "changed";
            Assert.NotEqual("changed", SolrFieldMapping.GetContentStoreFileSystemFieldMapping()["CVOWNER"]);
            Assert.Empty(SolrFieldMapping.CombineFieldMappings());
        }
    }
}
