/*
 * Serializable data contract for one approval level: the approval data it belongs to, its
 * approvers, an optional time allowed to approve, the rule identifier and text, and its creation
 * time. It holds no logic.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Assignments;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    [DataContract]
    public class ApprovalLevelDto
    {
        [DataMember] 
        public string ApprovalDataId { get; set; }

        [DataMember] 
        public AssigneeDto[] Approvers { get; set; }

        [DataMember] 
        public TimeSpan? TimeToApprove { get; set; }

        [DataMember] 
        public string RuleId { get; set; }

        [DataMember] 
        public string RuleText { get; set; }

        [DataMember] 
        public DateTime CreatedOnDate { get; set; }
    }
}
