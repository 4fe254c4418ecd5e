using System.Runtime.Serialization;

namespace Pelvevel.InfoRetrieval
{
    /// <summary>
    /// Processing settings of a query, shared by the contexts of a search container. The plug-in
    /// only stores and hands it on, so it carries no member here.
    /// </summary>
    [DataContract]
    public class QueryProcessingInfo
    {
    }
}
