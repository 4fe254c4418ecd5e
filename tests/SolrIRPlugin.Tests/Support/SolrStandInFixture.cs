using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Pelvevel.InfoRetrieval;
using SolrStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolrIRPlugin.Tests.Support
{
    /// <summary>
    /// Starts the Solr stand-in once, on a free loopback port, for every test of the "solr" collection.
    /// </summary>
    public sealed class SolrStandInFixture : IDisposable
    {
        private readonly SolrStandInServer server;
        private int coreCount;

        public SolrStandInFixture()
        {
            Port = FreePort();
            server = new SolrStandInServer(Port);
            server.Start();
        }

        /// <summary>
        /// A loopback port nothing listens on.
        /// </summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public int Port { get; }

        /// <summary>
        /// The URL of a core no other test uses; the stand-in creates it on first use.
        /// </summary>
        public string NewCoreUrl(string prefix = "core")
        {
            return server.BaseUrl + "/" + prefix + (++coreCount);
        }

        /// <summary>
        /// Creates a layer and initializes it for the core, as the host does.
        /// </summary>
        public static T Connect<T>(string coreUrl) where T : IQueryLayer, new()
        {
            T layer = new T();
            Assert.True(layer.Initialize(new List<HostInfo> { Host(coreUrl) }));
            return layer;
        }

        /// <summary>
        /// The host description the retrieval service hands to Initialize for one core.
        /// </summary>
        public static HostInfo Host(string coreUrl)
        {
            Uri uri = new Uri(coreUrl);
            return new HostInfo { Host = uri.Host, Port = (uint)uri.Port, Context = uri.AbsolutePath.Trim('/'), BaseContext = "solr", URL = coreUrl };
        }

        public void Dispose()
        {
            server.Dispose();
        }
    }

    [CollectionDefinition("solr")]
    public class SolrCollection : ICollectionFixture<SolrStandInFixture>
    {
    }
}
