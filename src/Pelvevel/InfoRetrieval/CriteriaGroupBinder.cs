using System.Runtime.Serialization;

namespace Pelvevel.InfoRetrieval
{
    /// <summary>
    /// Binds a set of filter criteria groups under one name.
    /// </summary>
    [DataContract]
    public class CriteriaGroupBinder
    {
        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public string GroupName { get; set; }

        /// <summary>
        /// The same value for every binder: CriteriaGroupBinderComparer lets a binder without ID
        /// match by GroupName, and an empty GroupName match any binder, so no hash taken from the
        /// fields agrees with it. Equals stays reference equality, so a binder used as a dictionary
        /// key without a comparer finds only its own entry.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
