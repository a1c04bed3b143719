/*
 * Reads role-attribute names from the stored OktaSettings and manages assignment roles through the
 * ORM, finding each role by its entity_name column. The assertion getter falls back to the profile
 * getter, which turns a blank setting into null. Each role method fetches the role afresh with its
 * own ORM. The account methods throw EntityNotFoundException for an unknown name, so a role must
 * first exist, as checked by RoleExists or made by CreateRole.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;

namespace Decisions.Okta
{
    [AutoRegisterMethodsOnClass(true, "Integration", "Roles")]
    [AutoRegisterMethodsAsRuleSteps(true,"Role Rules")]
    public static class DecisionsAccountUtilities
    {
        public static String GetProfileRoleAttributeFromOktaSettings()
        {
            string RoleAttributeName = ModuleSettingsAccessor<OktaSettings>.GetSettings().UserRoleAttributeName;
            // Empty or whitespace-only names become null, so callers test a single value; for
            // example, "  " yields null.
            if (String.IsNullOrWhiteSpace(RoleAttributeName))
                return null;
            return RoleAttributeName;
        }

        public static String GetAssertionRoleAttributeFromOktaSettings()
        {
            OktaSettings settings = ModuleSettingsAccessor<OktaSettings>.GetSettings();
            // The assertion-specific name is used only when the DifferentRoleAttributes flag is on
            // and that name is non-blank; otherwise the profile name is returned, which may be
            // null.
            if (settings.DifferentRoleAttributes && !String.IsNullOrWhiteSpace(settings.UserRoleAttributeNameInAssertion))
            {
                return settings.UserRoleAttributeNameInAssertion;
            }
            return GetProfileRoleAttributeFromOktaSettings();
        }

        [AutoRegisterMethod("Role Exists", false), AutoRegisterMethodAsRuleStep("Role Exists")]
        public static bool RoleExists(String RoleName)
        {
            ORM<AssignmentRoleType> roleORM = new ORM<AssignmentRoleType>();
            // FirstOrDefault takes the first match, so duplicate names still count as existing; no
            // match gives null and so false.
            AssignmentRoleType type = roleORM.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals, RoleName)).FirstOrDefault();

            return type != null;
        }

        public static void CreateRole(String RoleName, Account[] DefaultAccounts, Group[] DefaultGroups)
        {
            ORM<AssignmentRoleType> roleORM = new ORM<AssignmentRoleType>();
            // No check against existing names is made here; RoleExists is the separate check.
            AssignmentRoleType newRole = new AssignmentRoleType() { EntityName = RoleName };
            newRole.AssignedAccounts = DefaultAccounts;
            newRole.AssignedGroups = DefaultGroups;
            roleORM.Store(newRole);
        }

        [AutoRegisterMethod("Account Is Default For Role", false), AutoRegisterMethodAsRuleStep("Account Is Default For Role")]
        public static bool AccountIsDefaultAccountForRole(String RoleName, Account Account)
        {
            ORM<AssignmentRoleType> roleORM = new ORM<AssignmentRoleType>();
            AssignmentRoleType type = roleORM.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals, RoleName)).FirstOrDefault();
            if (type == null)
                throw new EntityNotFoundException("No role exists with name '" + RoleName + "'");
            // A null AssignedAccounts list is treated as empty, as in
            // AddAccountAsDefaultAccountForRole.
            return type.AssignedAccounts != null && type.AssignedAccounts.Contains(Account);
        }

        public static void AddAccountAsDefaultAccountForRole(String RoleName, Account Account)
        {
            ORM<AssignmentRoleType> roleORM = new ORM<AssignmentRoleType>();
            AssignmentRoleType type = roleORM.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals, RoleName)).FirstOrDefault();
            if (type == null)
                throw new EntityNotFoundException("No role exists with name '" + RoleName + "'");
            // Contains uses Account equality, so an account that is already listed only logs a
            // warning and nothing is stored.
            if (type.AssignedAccounts != null && type.AssignedAccounts.Contains(Account))
            {
                Log log = new Log("Role Utility");
                log.Warn("Account '" + Account.EntityName + "' is already a default account for '" + RoleName + "'");
            }
            else
            {
                // Appends by building a new array, with a null list treated as empty: a role with
                // two accounts ends up with three, and Store persists the changed role.
                type.AssignedAccounts = (type.AssignedAccounts ?? new Account[] { }).Concat(new Account[] { Account }).ToArray();
                roleORM.Store(type);
            }
        }
    }
}
