using System.Runtime.Serialization;

namespace Pelvevel.InfoRetrieval
{
    /// <summary>
    /// A named group of filter criteria.
    /// </summary>
    [DataContract]
    public class IRFilterCriteriaGroup
    {
        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public string GroupingName { get; set; }

        /// <summary>
        /// Hash of ID (0 when null): CriteriaGroupComparer finds two groups equal only when their
        /// IDs match case-sensitively, so equal groups hash alike. Equals stays reference equality.
        /// </summary>
        public override int GetHashCode()
        {
            return ID == null ? 0 : ID.GetHashCode();
        }
    }
}
