/*
 * Data-contract enum naming which boundaries count as included: None, Low, High or Both.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [DataContract]
    public enum BoundaryIncluding
    {
        [EnumMember]
        None,
        [EnumMember]
        Low,
        [EnumMember]
        High,
        [EnumMember]
        Both
    }
}
