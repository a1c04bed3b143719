/*
 * Exposes the module's sync settings to flows and rules. The flow-id getters fall back to fixed
 * ids when the setting is empty. Group filtering applies only when SyncOnlyTheseGroups is on and
 * GroupsToSync has at least one entry; otherwise every group and every user passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;

namespace Decisions.Okta
{
    /// <summary>
    /// This methods simply exist in its own class for Intellisense clarity
    /// </summary>
    [AutoRegisterMethodsOnClass(true, "Integration", "Okta")]
    [AutoRegisterMethodsAsRuleSteps(true, new string[] { "Okta Rules" })]
    public class OktaSyncSteps
    {
        public static string GetSyncUserFlowId()
        {
            string flowId = ModuleSettingsAccessor<OktaSettings>.GetSettings().SyncUserFlowId;
            // A null or empty setting yields the built-in default id; any other value is returned
            // unchanged.
            return (String.IsNullOrEmpty(flowId)) ? "e5b41fc4-28f2-11e7-85eb-fc54fd6e1dc7" : flowId;
        }

        public static string GetSyncGroupFlowId()
        {
            string flowId = ModuleSettingsAccessor<OktaSettings>.GetSettings().SyncGroupFlowId;
            return (String.IsNullOrEmpty(flowId)) ? "a378989b-28f7-11e7-85eb-fc54fd6e1dc7" : flowId;
        }

        public static string[] GetGroupsToSync()
        {
            OktaSettings settings = ModuleSettingsAccessor<OktaSettings>.GetSettings();
            string[] groupsToSync = settings.GroupsToSync;
            // An empty array means "no filter". For example, SyncOnlyTheseGroups true with
            // GroupsToSync empty returns new string[0], not the list.
            return (settings.SyncOnlyTheseGroups && groupsToSync != null && groupsToSync.Length > 0) ? groupsToSync : new string[0];
        }

        [AutoRegisterMethodAsRuleStep("Should Sync Okta Group")]
        public static bool ShouldSyncOktaGroup(string groupName)
        {
            OktaSettings settings = ModuleSettingsAccessor<OktaSettings>.GetSettings();
            string[] groupsToSync = settings.GroupsToSync;
            // Name matching is exact and case-sensitive. With filtering on and GroupsToSync =
            // {"Sales"}, the name "sales" returns false.
            return (!settings.SyncOnlyTheseGroups || groupsToSync == null || groupsToSync.Length == 0) || groupsToSync.Contains(groupName);
        }

        [AutoRegisterMethodAsRuleStep("Should Sync Okta User")]
        public static bool ShouldSyncOktaUser(OktaUser User)
        {
            OktaSettings settings = ModuleSettingsAccessor<OktaSettings>.GetSettings();
            string[] groupsToSync = settings.GroupsToSync;
            if (!settings.SyncOnlyTheseGroups || groupsToSync == null || groupsToSync.Length == 0)
            {
                return true;
            }
            // Calls Okta to list the user's groups each time it runs, and throws through
            // VerifyUserHasId if the user has no Id. One shared group name is enough to return
            // true.
            HashSet<string> userGroupNames = new HashSet<string>(from x in OktaUserManagementMethods.GetGroupsForUser(User) select x.Name);
            return userGroupNames.Overlaps(groupsToSync);
        }
    }
}
