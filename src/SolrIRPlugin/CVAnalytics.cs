/*
 * Holds one mutable static string, FLA_PORT, initialized to "20000".
 */
namespace SolrIRPlugin
{
    public static class CVAnalytics
    {
        public static string FLA_PORT = "20000";
    }
}
