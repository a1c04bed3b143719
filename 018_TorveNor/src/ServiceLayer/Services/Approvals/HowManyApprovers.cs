using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    /// <summary>
    /// Serialized by member name. All is value 0, so an unset value means waiting for every
    /// approver.
    /// </summary>
    [DataContract]
    public enum HowManyApprovers
    {
        /// <summary>
        /// Request cannot be completed until all approvers have handled the request.
        /// </summary>
        [EnumMember]
        All,

        /// <summary>
        /// Request can be completed when at least on approver has handled the request.
        /// </summary>
        [EnumMember]
        Any
    }
}
