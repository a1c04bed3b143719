using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    /// <summary>
    /// Data-contract enums for approval chains. All five carry the same Obsolete attribute, so each
    /// use of them is flagged as obsolete. Members serialise by name.
    /// </summary>
    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    [DataContract]
    public enum NotifyWhen
    {
        [EnumMember]
        OnRejection,
        [EnumMember]
        OnCompletion,
        [EnumMember]
        AfterEachApproval,
        [EnumMember]
        Never,
    }

    /// <summary>
    /// Besides approving or rejecting, a timeout can escalate.
    /// </summary>
    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    [DataContract]
    public enum TimeOutAction
    {
        [EnumMember]
        Approved,
        [EnumMember]
        Rejected,
        [EnumMember]
        Escalated,
    }

    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    [DataContract]
    public enum ApprovalNotificationType
    {
        [EnumMember]
        Approval,
        [EnumMember]
        Rejection,
        [EnumMember]
        NewLevel,
    }

    /// <summary>
    /// All or Any sets whether every approver at a level must act, or just one.
    /// </summary>
    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    [DataContract]
    public enum HowManyApprovers
    {
        [EnumMember]
        All,
        [EnumMember]
        Any,
    }

    /// <summary>
    /// An approver can be a user, a group, or a relation.
    /// </summary>
    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    [DataContract]
    public enum ApproverType
    {
        [EnumMember]
        User,
        [EnumMember]
        Group,
        [EnumMember]
        Relation,
    }
}
