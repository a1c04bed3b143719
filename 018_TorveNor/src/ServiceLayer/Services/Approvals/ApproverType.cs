/*
 * Approver kinds, user, group or relation, marked for data-contract serialization.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    [DataContract]
    public enum ApproverType
    {
        [EnumMember]
        User,
        [EnumMember]
        Group,
        [EnumMember]
        Relation
    }
}
