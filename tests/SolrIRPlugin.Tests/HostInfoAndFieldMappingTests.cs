/*
 * Checks SolrFieldMapping.CombineFieldMappings. When two maps both define CVOWNER, the value from
 * the later argument wins. The result is a separate dictionary, so writing to it leaves the shared
 * tables as they were. Calling it with no arguments gives an empty map.
 */
using System.Collections.Generic;
using Pelvevel.InfoRetrieval;
using Xunit;

namespace SolrIRPlugin.Tests
{
    /// <summary>
    /// SolrFieldMapping's merge rule, which every layer's Initialize rests on.
    /// </summary>
    public class HostInfoAndFieldMappingTests
    {
        [Fact]
        public void LaterFieldMappingWinsAndTheSharedTablesStayUntouched()
        {
            Dictionary<string, string> email = SolrFieldMapping.GetContentStoreEmailFieldMapping();
            Dictionary<string, string> files = SolrFieldMapping.GetContentStoreFileSystemFieldMapping();
            Dictionary<string, string> emailThenFiles = SolrFieldMapping.CombineFieldMappings(email, files);
            Dictionary<string, string> filesThenEmail = SolrFieldMapping.CombineFieldMappings(files, email);
            Assert.Equal(files["CVOWNER"], emailThenFiles["CVOWNER"]);
            Assert.Equal(email["CVOWNER"], filesThenEmail["CVOWNER"]);
            // Writing through the combined map must not change the table that
            // GetContentStoreFileSystemFieldMapping returns on its next call.
            emailThenFiles["CVOWNER"] = "changed";
            Assert.NotEqual("changed", SolrFieldMapping.GetContentStoreFileSystemFieldMapping()["CVOWNER"]);
            Assert.Empty(SolrFieldMapping.CombineFieldMappings());
        }
    }
}
