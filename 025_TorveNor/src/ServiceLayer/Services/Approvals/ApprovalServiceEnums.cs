/*
 * Data contract enums that configure approvals. They cover who approves (user, group or relation),
 * whether all or any approvers are needed, when to notify, and what a timeout does.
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

    [DataContract]
    public enum HowManyApprovers
    {
        [EnumMember]
        All,
        [EnumMember]
        Any
    }

    [DataContract]
    public enum NotifyWhen
    {
        [EnumMember]
        OnRejection,
        [EnumMember]
        OnCompletion,
        [EnumMember]
        AfterEachApproval,
        /// <summary>
        /// Never is last and so has value 3; the 0 default is OnRejection.
        /// </summary>
        [EnumMember]
        Never
    }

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
