using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CVInfoRetrievalService.DataContract
{
    /// <summary>
    /// Result of a schema or config edit. error stays null on success.
    /// </summary>
    [DataContract]
    public class SchemaOperationResponse
    {
        [DataMember]
        public ErrorObj error { get; set; }

        /// <summary>
        /// Error messages the engine returned in an otherwise successful reply.
        /// </summary>
        [DataMember]
        public List<string> custom { get; set; }
    }

    /// <summary>
    /// Error code and message of a failed operation.
    /// </summary>
    [DataContract]
    public class ErrorObj
    {
        [DataMember]
        public int errorCode { get; set; }

        [DataMember]
        public string errorMsg { get; set; }
    }
}
