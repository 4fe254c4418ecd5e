/*
 * Serializable mode setting with two members, failover and loadbalancing.
 */
using System.Runtime.Serialization;

namespace Pelvevel.InfoRetrieval
{
    [DataContract]
    public enum HAMode
    {
        [EnumMember]
        failover,

        [EnumMember]
        loadbalancing
    }//HAMode

}
