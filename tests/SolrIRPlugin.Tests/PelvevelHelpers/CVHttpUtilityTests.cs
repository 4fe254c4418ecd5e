using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using Newtonsoft.Json.Linq;
using Pelvevel.InfoRetrieval;
using Pelvevel.InfoRetrieval.Utils;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.PelvevelHelpers
{
    /// <summary>
    /// GET and POST to the search server, and how their failures reach the caller.
    /// </summary>
    [Collection("solr")]
    public class CVHttpUtilityTests
    {
        private readonly SolrStandInFixture solr;

        public CVHttpUtilityTests(SolrStandInFixture solr)
        {
            this.solr = solr;
        }

        [Fact]
        public void GetAndPostBringBackTheServersAnswer()
        {
            string core = solr.NewCoreUrl();
            IQueryLayer layer = SolrStandInFixture.Connect<SolrQueryLayer>(core);
            Docs.Add(layer,
                new Dictionary<string, string> { { "CONTENTID", "a" }, { "EMAIL_SUBJECT", "Quarterly report" } },
                new Dictionary<string, string> { { "CONTENTID", "b" }, { "EMAIL_SUBJECT", "Annual report" } },
                new Dictionary<string, string> { { "CONTENTID", "c" }, { "EMAIL_SUBJECT", "Holiday plans" } });
            // BuildQuery output is escaped for use in a query string. Two of the three subjects
            // contain "report", so both calls expect 2.
            string query = "q=" + Uri.EscapeDataString(layer.BuildQuery("EMAIL_SUBJECT", "report"));

            // wt=xml makes the /response/result/@numFound path available. The POST below asks for
            // JSON instead, and its response is disposed by the using block.
            XmlDocument xml = CVHttpUtility.GetXmlDocumentFromGet(core + "/select", null, 5000, query + "&wt=xml");
            Assert.Equal("2", xml.SelectSingleNode("/response/result/@numFound").Value);

            using (HttpWebResponse response = CVHttpUtility.GetHttpWebResponseFromPost(core + "/select", query + "&wt=json", 5000))
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                Assert.Equal(2, (int)JObject.Parse(reader.ReadToEnd())["response"]["numFound"]);
            }
        }

        [Fact]
        public void RefusalsTimeoutsAndServerErrorsMapToTheirExceptions()
        {
            string core = solr.NewCoreUrl();
            // FreePort supplies a port that nothing listens on, so any connection to it is
            // refused.
            string down = "127.0.0.1:" + SolrStandInFixture.FreePort() + "/solr/gone";
            // A refused shard behind a reachable core still reaches the caller as a
            // SocketException with ConnectionRefused, the same as a direct POST.
            SocketException viaShard = Assert.Throws<SocketException>(() => CVHttpUtility.GetXmlDocumentFromGet(core + "/select", null, 5000, "q=*:*&shards=" + down));
            Assert.Equal(SocketError.ConnectionRefused, viaShard.SocketErrorCode);
            SocketException viaPost = Assert.Throws<SocketException>(() => CVHttpUtility.GetHttpWebResponseFromPost("http://" + down + "/select", "q=*:*", 5000));
            Assert.Equal(SocketError.ConnectionRefused, viaPost.SocketErrorCode);

            // Port 0 lets the system choose a port. The listener accepts connections but never
            // replies, so with a timeout of 0 the GET fails as a timeout naming host 127.0.0.1.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                string url = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/solr/slow/select";
                SearchServerTimeoutException timeout = Assert.Throws<SearchServerTimeoutException>(() => CVHttpUtility.GetHttpWebResponseFromGet(url, 0));
                Assert.Equal(new[] { "127.0.0.1" }, timeout.GetFailedSolrHostnames());
            }
            finally
            {
                silent.Stop();
            }

            // A refused GET throws exactly Exception, and its message ends with the URL that was
            // accessed.
            Exception refusedGet = Assert.Throws<Exception>(() => CVHttpUtility.GetHttpWebResponseFromGet("http://" + down + "/select", 5000));
            Assert.EndsWith("while accessing url:[http://" + down + "/select]", refusedGet.Message);
        }
    }
}
