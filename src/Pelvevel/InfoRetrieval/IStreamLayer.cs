using System.ServiceModel;

namespace Pelvevel.InfoRetrieval
{
    // building the same query for streams also
    [ServiceContract]
    public interface IStreamLayer
    {
        // building of multiple streams are linear (position specific). They are not generic similar to query and queryfilter
        IStreamLayer BuildStream(string name, object oValue);
        
        // custom params are what are passed via other protocols, which may or may not work
        IStreamLayer AddStream(IStreamLayer sourceStream);

        // custom parameters are passed via the solr params.. most of the custom parameters will work
        object ExecuteStream();
    }

    /// <summary>
    /// Selects how stream results come back to the caller: as the raw stream or through a response
    /// reader.
    /// </summary>
    public enum StreamReturnType
    {
        RAW_STREAM,
        CVSEARCH_RESPONSE_READER
    };

    public enum StreamExpressionTypes
    {
        SEARCH,
        FACET,
        GRAPH,
        STATS
    };

    /// <summary>
    /// Decorators wrap one or more source streams, unlike the base StreamExpressionTypes.
    /// </summary>
    public enum StreamDecoratorTypes
    {
        ROLLUP,
        SELECT,
        GROUP,
        HAVING,
        MERGE,
        FETCH,
        INNER_JOIN,
        SORT,
        TOP,
        CVDIFF
    };

    /// <summary>
    /// Describes how a stream property value is to be treated, for example as a field, a sort
    /// field, a nested stream, or a replacement value.
    /// </summary>
    public enum StreamPropertyType
    {
        FIELD,
        FIELD_LIST,
        VALUE,
        SORT_FIELD,
        FIELD_AS_SORT,
        STAT_FIELD,
        STAT_SORT_FIELD,
        STREAM,
        FIELD_LIST_ALIAS,
        REPLACE_VALUE
    };
}
