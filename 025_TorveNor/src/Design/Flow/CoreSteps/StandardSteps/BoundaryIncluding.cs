/*
 * Specifies which ends of a range count as included: neither, low, high, or both.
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
