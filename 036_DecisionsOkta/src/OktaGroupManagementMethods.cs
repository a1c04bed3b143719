/*
 * Exposes Okta SDK group calls as static steps that exchange OktaGroup and OktaUser values instead
 * of SDK models. Each call builds a fresh client from OktaUtils.GetOktaClient and wraps SDK
 * results with the internal OktaGroup constructor. OktaException is passed first to
 * HandleInvalidTokenExceptions and then rethrown as the result of GetReadableException.
 * GetUsersInGroup resolves the name with GetGroupByName, converts the group back to an SDK group
 * and reads its paged members.
 */
using TorveNor.Design.Flow;
using System;
using System.Linq;
using Okta.Core.Clients;
using Okta.Core;

namespace Decisions.Okta
{
    [AutoRegisterMethodsOnClass(true, "Integration", "Okta")]
    public static class OktaGroupManagementMethods
    {
        internal static GroupsClient GetGroupsClient() => OktaUtils.GetOktaClient().GetGroupsClient();

        internal static GroupUsersClient GetGroupUsersClient(global::Okta.Core.Models.Group group) => OktaUtils.GetOktaClient().GetGroupUsersClient(group);

        /// <summary>
        /// The public OktaGroup constructor leaves Id unset; only the SDK-based constructor fills
        /// it.
        /// </summary>
        internal static void VerifyGroupHasId(OktaGroup group)
        {
            if (string.IsNullOrWhiteSpace(group.Id))
                throw new ArgumentException("Group ID is missing: This step can only be used with groups retrieved from Okta.");
        }

        public static OktaGroup[] GetAllGroups() => GetAllSdkGroups().Select(x => new OktaGroup(x)).ToArray();

        internal static global::Okta.Core.Models.Group[] GetAllSdkGroups()
        {
            var client = GetGroupsClient();
            return OktaUtils.GetAllPagedResults(client);
        }

        public static OktaUser[] GetUsersInGroup(string GroupName)
        {
            var getGroup = GetGroupByName(GroupName);
            // GetGroupByName turns a missing group into null, which becomes an ArgumentException
            // naming the group.
            if (getGroup == null)
                throw new ArgumentException($"A group named '{GroupName}' does not exist.");
            return GetAllSdkUsersInGroup(getGroup.ConvertToSdkType()).Select(x => new OktaUser(x)).ToArray();
        }

        internal static global::Okta.Core.Models.User[] GetAllSdkUsersInGroup(global::Okta.Core.Models.Group Group)
        {
            var client = GetGroupUsersClient(Group);
            return OktaUtils.GetAllPagedResults(client);
        }

        public static OktaGroup CreateGroup(string GroupName, string GroupDescription)
        {
            // Null, empty and whitespace names are rejected before any client is created.
            if (string.IsNullOrWhiteSpace(GroupName))
                throw new ArgumentException("Invalid group name");

            var group = new global::Okta.Core.Models.Group(GroupName, GroupDescription);
            try
            {
                var client = GetGroupsClient();
                return new OktaGroup(client.Add(group));
            }
            catch (OktaException e)
            {
                // Token failures get their own handling before the generic readable exception is
                // built.
                OktaUtils.HandleInvalidTokenExceptions(e);
                throw OktaUtils.GetReadableException(e);
            }
        }

        public static OktaGroup GetGroupById(string GroupId)
        {
            try
            {
                GroupsClient client = GetGroupsClient();
                return new OktaGroup(client.Get(GroupId));
            }
            catch (OktaException e)
            {
                OktaUtils.HandleInvalidTokenExceptions(e);
                // Only this error code yields null instead of an exception, which lets callers
                // such as GetUsersInGroup test whether the group is absent.
                if (e.ErrorCode == "E0000007")
                {
                    return null; // Record not found
                }
                throw OktaUtils.GetReadableException(e);
            }
        }

        public static OktaGroup GetGroupByName(string GroupName)
        {
            try
            {
                GroupsClient client = GetGroupsClient();
                return new OktaGroup(client.GetByName(GroupName));
            }
            catch (OktaException e)
            {
                OktaUtils.HandleInvalidTokenExceptions(e);
                if (e.ErrorCode == "E0000007")
                {
                    return null; // Record not found
                }
                throw OktaUtils.GetReadableException(e);
            }
        }

        public static OktaGroup UpdateGroup(OktaGroup Group)
        {
            // The Id check runs before any client is made, so a flow-built group fails at once
            // with ArgumentException.
            VerifyGroupHasId(Group);
            try
            {
                var client = GetGroupsClient();
                // The response group is wrapped instead of the input, so the result carries the
                // values Okta returned.
                var responseGroup = client.Update(Group.ConvertToSdkType());
                return new OktaGroup(responseGroup);
            }
            catch (OktaException e)
            {
                OktaUtils.HandleInvalidTokenExceptions(e);
                throw OktaUtils.GetReadableException(e);
            }
        }
    }
}
