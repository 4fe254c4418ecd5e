using System.Collections.Generic;
using Pelvevel.InfoRetrieval;
using SolrIRPlugin.Tests.Support;
using Xunit;

namespace SolrIRPlugin.Tests.LayerJobs
{
    /// <summary>
    /// Opens a layer as the host does: options set on the new instance, then Initialize through IQueryLayer.
    /// </summary>
    internal static class Layers
    {
        public static T Open<T>(string coreUrl, bool cloud = false, bool facets = false) where T : IQueryLayer, new()
        {
            return Open(new T(), coreUrl, cloud, facets);
        }

        public static T Open<T>(T layer, string coreUrl, bool cloud = false, bool facets = false) where T : IQueryLayer
        {
            // The fixture builds the host entry for the core URL. IsCloud and both facet switches
            // are set before Initialize receives the host list, and asserting its result makes a
            // failed open stop the test here rather than at a later query.
            HostInfo host = SolrStandInFixture.Host(coreUrl);
            host.IsCloud = cloud;
            layer.EnableFacetQuery = facets;
            layer.EnableDefaultFacets = facets;
            Assert.True(layer.Initialize(new List<HostInfo> { host }));
            return layer;
        }

        public static Dictionary<string, string> Doc(params string[] nameValues)
        {
            Dictionary<string, string> doc = new Dictionary<string, string>();
            // The loop steps by two. An odd number of arguments throws IndexOutOfRangeException at
            // the unmatched last name, and a repeated name keeps only its last value.
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                doc[nameValues[i]] = nameValues[i + 1];
            }
            return doc;
        }

        public static List<KeyValuePair<string, string>> Params(params string[] nameValues)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            // Unlike Doc, a repeated name is kept as a separate pair, in the order given.
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                list.Add(new KeyValuePair<string, string>(nameValues[i], nameValues[i + 1]));
            }
            return list;
        }
    }
}
