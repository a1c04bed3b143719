/*
 * Maps approval levels to and from ApprovalLevelDto. ToDto resolves each approver to an assignee
 * record, users by e-mail and groups by name, and renders the level's rule as text. ToEntity
 * rebuilds ApproverInfo entries from assignees. Approvers of any other type are dropped in both
 * directions, and a null approver array stays null.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Groups;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    public static class ApprovalDataExtentions
    {
        public static ApprovalLevelDto ToDto(this ApprovalData level)
        {
            return new ApprovalLevelDto
            {
                ApprovalDataId = level.ApprovalDataId,
                TimeToApprove = level.TimeToApprove,
                RuleId = level.RuleId,
                RuleText = ApprovalChainEntityService.GetRuleAsText(level.RuleId),
                Approvers = level.Approvers?.Select(approver =>
                {
                    if (approver.Type == ApproverType.User)
                    {
                        // User names are looked up as e-mail addresses. ToEntity reads them back
                        // from SecondaryText, so both must carry the same value for a round trip.
                        return AccountService.GetByEmail(approver.Name).ToAssigneeDto();
                    }

                    if (approver.Type == ApproverType.Group)
                    {
                        // Group approvers round-trip through the group name, which ToEntity takes
                        // from PrimaryText.
                        return GroupService.GetByGroupName(approver.Name).ToAssigneeDto();
                    }

                    return null;
                }).Where(dto => dto != null).ToArray(),
                CreatedOnDate = level.CreatedOnDate,
            };
        }

        public static ApprovalData ToEntity(this ApprovalLevelDto dto)
        {
            // Only the id, time limit, rule, approvers and creation date are copied. The timeout
            // action, approver count, escalation, notification and comment settings take
            // ApprovalData's defaults.
            return new ApprovalData
            {
                ApprovalDataId = dto.ApprovalDataId,
                TimeToApprove = dto.TimeToApprove,
                RuleId = dto.RuleId,
                Approvers = dto.Approvers?.Select(approver =>
                {
                    if (approver.Type == AssigneeType.Account)
                    {
                        return new ApproverInfo { Name = approver.SecondaryText, Type = ApproverType.User };
                    }

                    if (approver.Type == AssigneeType.Group)
                    {
                        return new ApproverInfo { Name = approver.PrimaryText, Type = ApproverType.Group };
                    }

                    return null;
                }).Where(approver => approver != null).ToArray(),
                CreatedOnDate = dto.CreatedOnDate
            };
        }
    }
}
