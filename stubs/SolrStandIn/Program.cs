// Part of the Solr stand-in (stubs/SolrStandIn): a plain replacement for a Solr server, for tests and the example only.
using System;
using System.Threading;

namespace SolrStandIn
{
    /// <summary>
    /// Runs the stand-in from the command line: dotnet run --project stubs/SolrStandIn -- --port 8983 [--schema file].
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Serves on 127.0.0.1 until Ctrl+C.
        /// </summary>
        public static int Main(string[] args)
        {
            int port = 8983;
            string schema = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[++i]);
                }
                else if (args[i] == "--schema")
                {
                    schema = args[++i];
                }
            }
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            using (SolrStandInServer server = new SolrStandInServer(port, schema))
            {
                server.Start();
                Console.WriteLine("Solr stand-in listening on " + server.BaseUrl + " (Ctrl+C stops it)");
                stop.WaitOne();
            }
            return 0;
        }
    }
}
