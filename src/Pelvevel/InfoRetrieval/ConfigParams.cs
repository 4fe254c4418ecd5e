/*
 * Static limits for the response stream reader, shared by the whole process; unset values stay at
 * zero.
 */
namespace Pelvevel.InfoRetrieval
{
    public static class ConfigParams
    {
        public static class StreamReader
        {
            public static int MaxResponseInMemory { get; set; }
            public static int MaxDocumentsPerResponse { get; set; }
        }
    }
}
