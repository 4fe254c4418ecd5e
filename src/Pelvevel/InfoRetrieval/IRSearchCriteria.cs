using System.Runtime.Serialization;

namespace Pelvevel.InfoRetrieval
{
    /// <summary>
    /// Criteria of a search container; IRSearchContainer keeps Identifier and Name in step with its
    /// own ID and Name.
    /// </summary>
    [DataContract]
    public class IRSearchCriteria
    {
        [DataMember]
        public string Identifier { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Hash of Identifier (0 when null), so criteria that IRSearchCriteriaComparer finds equal
        /// (same Identifier, case-sensitive) hash alike. Equals stays reference equality.
        /// </summary>
        public override int GetHashCode()
        {
            return Identifier == null ? 0 : Identifier.GetHashCode();
        }
    }
}
