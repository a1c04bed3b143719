using System.Runtime.Serialization;

namespace TorveNor.Design
{
    /// <summary>
    /// Simple DTO for transfer dependency data from flows and rules.
    /// Direction of relationship is based on where this object is passed - whether stored in flow or rule when saving, or returned by flow or rule.
    /// </summary>
    [DataContract]
    public class ElementUsageData
    {
        /// <summary>
        /// Entity being used. Can be a rule, flow, etc, or a data type.
        /// </summary>
        [DataMember]
        public string ToEntityId { get; set; }

        /// <summary>
        /// Role entity plays, eg used or used by
        /// </summary>
        [DataMember]
        public ElementUsageRole Role { get; set; }
    }
}
