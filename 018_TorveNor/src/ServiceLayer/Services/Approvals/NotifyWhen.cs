/*
 * When approval notifications go out: on rejection, on completion, after each approval or never;
 * serialized by data contract.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Approvals
{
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
        Never
    }
}
