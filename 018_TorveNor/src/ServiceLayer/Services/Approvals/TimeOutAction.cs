/*
 * Outcome for an approval that times out: approved, rejected or escalated.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    [DataContract]
    public enum TimeOutAction
    {
        [EnumMember]
        Approved,
        [EnumMember]
        Rejected,
        [EnumMember]
        Escalated
    }
}
