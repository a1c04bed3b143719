/*
 * Turns accounts, groups, role types and folder-rights values into one shared AssigneeDto shape,
 * so assignees of different kinds can be handled together. Each single-item method fills Id, the
 * primary and secondary texts and the matching AssigneeType, and always sets State to Initial.
 * Each collection method maps its elements through the matching single-item method and builds the
 * result into an array.
 */
using System.Linq;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    public static class AssigneesExtensions
    {
        /// <summary>
        /// PrimaryText joins first and last name with a space and trims the result, so an empty
        /// part leaves no stray space: FirstName "Ana" with LastName "" gives "Ana". The account's
        /// initials travel separately as a single "Initials" pair in AdditionalData.
        /// </summary>
        public static AssigneeDto ToAssigneeDto(this Account account)
        {
            var result = new AssigneeDto
            {
                Id = account.AccountID,
                PrimaryText = (account.FirstName + " " + account.LastName).Trim(),
                SecondaryText = account.EmailAddress,
                State = State.Initial,
                Type = AssigneeType.Account,
                AdditionalData = new[] { new ContextData.DataPair("Initials", account.Initials) }
            };
            return result;
        }

        public static AssigneeDto ToAssigneeDto(this Group group)
        {
            var result = new AssigneeDto
            {
                Id = group.GroupId,
                PrimaryText = group.EntityName,
                SecondaryText = group.EntityDescription,
                State = State.Initial,
                Type = AssigneeType.Group
            };
            return result;
        }

        /// <summary>
        /// Role types carry only a name here, so SecondaryText is set to an empty string rather
        /// than left null.
        /// </summary>
        public static AssigneeDto ToAssigneeDto(this AssignmentRoleType rule)
        {
            var result = new AssigneeDto
            {
                Id = rule.AssignmentRoleTypeId,
                PrimaryText = rule.EntityName,
                SecondaryText = "",
                State = State.Initial,
                Type = AssigneeType.Role
            };
            return result;
        }

        /// <summary>
        /// Both Id and PrimaryText come from the value's ToString, so the rights value serves as
        /// its own identifier and display label.
        /// </summary>
        public static AssigneeDto ToAssigneeDto(this AssignmentFolderRights right)
        {
            var result = new AssigneeDto
            {
                Id = right.ToString(),
                PrimaryText = right.ToString(),
                SecondaryText = "",
                State = State.Initial,
                Type = AssigneeType.AssignmentFolderRights
            };
            return result;
        }

        public static AssigneeDto[] ToAssigneeDtos(this System.Collections.Generic.IEnumerable<Account> accounts)
        {
            // A null sequence yields null, not an empty array, so callers must check the result
            // before using it.
            if (accounts == null)
            {
                return null;
            }
            return accounts.Select(account => account.ToAssigneeDto()).ToArray();
        }

        public static AssigneeDto[] ToAssigneeDtos(this System.Collections.Generic.IEnumerable<Group> groups)
        {
            if (groups == null)
            {
                return null;
            }
            return groups.Select(group => group.ToAssigneeDto()).ToArray();
        }

        public static AssigneeDto[] ToAssigneeDtos(this System.Collections.Generic.IEnumerable<AssignmentRoleType> roles)
        {
            if (roles == null)
            {
                return null;
            }
            return roles.Select(role => role.ToAssigneeDto()).ToArray();
        }

        public static AssigneeDto[] ToAssigneeDtos(this System.Collections.Generic.IEnumerable<AssignmentFolderRights> rights)
        {
            // ToArray converts every element at once, so the returned array does not depend on the
            // source sequence afterwards.
            return rights.Select(right => right.ToAssigneeDto()).ToArray();
        }
    }
}
