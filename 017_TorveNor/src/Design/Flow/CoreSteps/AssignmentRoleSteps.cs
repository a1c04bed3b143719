/*
 * Flow-callable methods, auto-registered under "System" and "Assignment", that read and change
 * which accounts and groups fill an assignment role in a folder. Every read goes through
 * GetRoleByNameOrIdAndFolderId, which resolves the role type for the current user and then looks
 * up that role in the folder. Every write passes the raw role name or id straight to
 * AssignmentService, with the current user's context. The Add and Set method pairs differ only in
 * the final boolean they pass: false for Add, true for Set.
 */
using System.Collections.Generic;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
    [ShapeImageAndColorProvider(null,"essentials|users.svg")]
    [AutoRegisterMethodsOnClass(true, "System", "Assignment")]
    public class AssignmentRoleSteps
    {
        /// <summary>
        /// Puts account email addresses first, then group entity names, into one flat array. For
        /// example, a role with two accounts and one group gives three strings: two emails followed
        /// by one group name. An unknown role, or null account and group lists, give an empty array
        /// rather than null.
        /// </summary>
        public string[] GetAllGroupsAndUsersForFolderAndRole(string folderId, string roleNameOrId)
        {
            var role=GetRoleByNameOrIdAndFolderId(folderId, roleNameOrId);
            List<string> returnValue=new List<string>();
            if (role != null)
            {
                if (role.AssignedAccounts != null)
                {
                    foreach (var account in role.AssignedAccounts)
                    {
                        returnValue.Add(account.EmailAddress);
                    }
                }

                if (role.AssignedGroups != null)
                {
                    foreach (var group in role.AssignedGroups)
                    {
                        returnValue.Add(group.EntityName);
                    }
                }
            }

            return returnValue.ToArray();
        }

        public AssignmentRole GetAssignmentRoleForFolderByNameOrId(string folderId, string roleNameOrId)
        {
            return GetRoleByNameOrIdAndFolderId(folderId, roleNameOrId);
        }
        
        public Account[] GetAccountsForAssignmentRole(string folderId, string roleNameOrId)
        {
            // A role missing from the folder gives null here.
            return GetRoleByNameOrIdAndFolderId(folderId, roleNameOrId)?.AssignedAccounts;
        }

        /// <summary>
        /// As with accounts, a role type or folder role that cannot be found gives null, not an
        /// empty array.
        /// </summary>
        public Group[] GetGroupsForAssignmentRole(string folderId, string roleNameOrId)
        {
            return GetRoleByNameOrIdAndFolderId(folderId, roleNameOrId)?.AssignedGroups;
        }
        
        private static AssignmentRole GetRoleByNameOrIdAndFolderId(string folderId, string roleNameOrId)
        {
            // The name or id is first turned into a role type for the current user. The folder
            // lookup then uses that type's id; an unknown type gives null, like a missing role.
            var roleType=AssignmentService.Instance.GetAssignmentRoleTypeByNameOrId(
                UserContextHolder.GetCurrent(),
                roleNameOrId
            );
            if (roleType == null)
            {
                return null;
            }
            
            // Unlike the type lookup, this folder lookup receives no user context, only the folder
            // id and the resolved type id.
            var role=AssignmentService.Instance.GetAssignmentRoleInFolder(folderId,roleType.AssignmentRoleTypeId);

            return role;
        }

        /// <summary>
        /// Passes false as the last flag, which is the only difference from
        /// SetUsersOnAssignmentRole.
        /// </summary>
        public void AddUsersOnAssignmentRole(string folderId, string assignmentRoleNameOrId, string[] useridsOrEmails)
        {
            AssignmentService.Instance.SetAssignmentRoleForUsers(
                UserContextHolder.GetCurrent(),
                folderId,
                assignmentRoleNameOrId,
                useridsOrEmails,
                false);
        }

        public void SetUsersOnAssignmentRole(string folderId, string assignmentRoleNameOrId, string[] useridsOrEmails)
        {
            AssignmentService.Instance.SetAssignmentRoleForUsers(
                UserContextHolder.GetCurrent(),
                folderId,
                assignmentRoleNameOrId,
                useridsOrEmails,
                true);
        }

        /// <summary>
        /// Same as the user variant, with group ids or names instead, and false as the last flag.
        /// </summary>
        public void AddGroupsOnAssignmentRole(string folderId, string assignmentRoleNameOrId, string[] groupIdsOrNames)
        {
            AssignmentService.Instance.SetAssignmentRoleForGroups(
                UserContextHolder.GetCurrent(),
                folderId,
                assignmentRoleNameOrId,
                groupIdsOrNames,
                false);
        }

        public void SetGroupsOnAssignmentRole(string folderId, string assignmentRoleNameOrId, string[] groupIdsOrNames)
        {
            AssignmentService.Instance.SetAssignmentRoleForGroups(
                UserContextHolder.GetCurrent(),
                folderId,
                assignmentRoleNameOrId,
                groupIdsOrNames,
                true);
        }
    }
}
