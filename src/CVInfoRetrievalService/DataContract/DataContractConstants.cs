namespace CVInfoRetrievalService.DataContract
{
    /// <summary>
    /// enum for handling configproperty types
    /// </summary>
    public enum ConfigPropertyType
    {
        /// <summary>
        /// Members have no explicit values, so they number from 0 in declaration order.
        /// </summary>
        USER_DEFINED,   //for loading user defined properties
        DEFAULT         //for loading default properties
    }

    /// <summary>
    /// enum for handling configcomponent types
    /// </summary>
    public enum ConfigComponentName
    {
        /// <summary>
        /// Members number from 0 in declaration order, so inserting a member shifts every value
        /// after it.
        /// </summary>
        REQUESTHANDLER,
        INITPARAMS,
        UPDATEPROCESSOR,
        SEARCHCOMPONENT,
        TRANSFORMER,
        QUERYPARSER

    }
    /// <summary>
    /// Values are explicit, and NONE is 0, so a default-initialized field reads as NONE.
    /// </summary>
    public enum ApiOperationType
    {
        NONE = 0,
        ADD = 1,
        UPDATE = 2,
        DELETE = 3
    }
}
