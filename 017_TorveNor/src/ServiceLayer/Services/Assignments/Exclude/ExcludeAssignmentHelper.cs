/*
 * Keeps the set of accounts and groups excluded from an assignment and answers whether a given
 * account or group is excluded. StoreExclusion resolves the given ids through the account service
 * into accounts and groups. For each kind it compares the wanted ids with the stored exclusion
 * records, deletes those no longer wanted and stores the new ones. Lookups for a single account or
 * a list of assignments go through stored procedures, and group checks go through the
 * de-duplicated stored exclusions.
 */
namespace TorveNor.ServiceLayer.Services.Assignments.Exclude
{
    using TorveNor.Data.ORMapper;
    using TorveNor.ServiceLayer.Services.Accounts;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class ExcludeAssignmentHelper
    {
        private static ORM<Assignment> assignmentOrm = new ORM<Assignment>();
        public static void StoreExclusion(string assignmentID, IEnumerable<string> accountsAndgroups)
        {
            // A null id throws, and an id with no stored assignment throws EntityNotFoundException
            // carrying that id and the type name.
            if (assignmentID == null) { throw new ArgumentNullException("assignmentID"); }
            if (!assignmentOrm.Exists(assignmentID))
            { throw new EntityNotFoundException($"assignment '{assignmentID}' does not exist") { EntityID = assignmentID, EntityTypeName = (typeof(Assignment)).FullName }; }
            // An empty list returns without changes, so it does not clear existing exclusions; a
            // null list throws from Count.
            if (accountsAndgroups.Count() == 0) { return; }
            var accountsAndGroupHashSet = new HashSet<string>(accountsAndgroups);
            // Duplicate ids are removed before the lookup.
            AccountAndGroupsReturn accountAndGroup = AccountService.Instance.GetAccountAndGroupInfo(new SystemUserContext(), new HashSet<string>(accountsAndGroupHashSet).ToArray());

            var accounts = accountAndGroup.AccountsInfo?.Select(ai => ai.AccountID).ToArray();
            // Each kind is synced only when the lookup returned at least one id of that kind.
            // Example: input holding only groups leaves the account exclusions untouched.
            if (ArrayUtilities.IsNotEmpty(accounts)) { StoreAccountExclusion(assignmentID, accounts); }

            var groups = accountAndGroup.GroupInfo?.Select(gi => gi.GroupId).ToArray();
            if (ArrayUtilities.IsNotEmpty(groups)) { StoreGroupExclusion(assignmentID, groups); }
        }
        private static void StoreAccountExclusion(string assignmentID, IEnumerable<string> accountIds)
        {
            var accountHashSet = new HashSet<string>(accountIds);
            IEnumerable<string> exclusions = GetAccountsExcludedForAssignment(assignmentID).Select(a => a.AccountID);

            // Example: stored {a, b} and wanted {b, c} give removed {a} and added {c}, while b is
            // kept as is.
            var accountRemoved = exclusions.Except(accountHashSet).ToArray();
            var accountsAdded = accountHashSet.Except(exclusions).ToArray();

            if (accountRemoved.Any()) { ExcludeAssignToAccount.DeleteList(assignmentID, accountRemoved); }
            foreach (var account in accountsAdded)
            {
                new ExcludeAssignToAccount(assignmentID, account).Store();
            }
        }
        private static void StoreGroupExclusion(string assignmentID, IEnumerable<string> groupIds)
        {
            var groupHashSet = new HashSet<string>(groupIds);
            IEnumerable<string> exclusions = GetGroupsExcludedForAssignment(assignmentID).Select(g => g.GroupId);

            // These stay lazy sequences over the list already fetched, so enumerating them again
            // repeats the set difference but not the database read.
            IEnumerable<string> groupRemoved = exclusions.Except(groupHashSet);
            IEnumerable<string> groupAdded = groupHashSet.Except(exclusions);

            if (groupRemoved.Any()) { ExcludeAssignToGroup.DeleteList(assignmentID, groupRemoved); }
            foreach (string groupId in groupAdded)
            {
                new ExcludeAssignToGroup(assignmentID, groupId).Store();
            }
        }
        public static bool IsAccountExcluded(this Assignment assignment, string accountId)
        {
            return IsAccountExcludedForAssignment(assignment.AssignmentId, accountId);
        }
        public static bool IsAccountExcluded(this Assignment assignment, Account account)
        {
            return IsAccountExcludedForAssignment(assignment.AssignmentId, account.AccountID);
        }
        internal static bool IsGroupExcluded(this Assignment assignment, Group group)
        {
            // Checks the group against the de-duplicated exclusion list for this assignment.
            return GroupUtility.HasGroup(GetGroupsExcludedForAssignment(assignment.AssignmentId), group);
        }
        private static IEnumerable<Account> GetAccountsExcludedForAssignment(string assignmentId)
        {
            List<Account> accountsExcludedForAssignment = new List<Account>();
            foreach (ExcludeAssignToAccount excludedAccount in ExcludeAssignToAccount.GetForAssignment(assignmentId))
            {
                // Records that resolve to an account already in the list are skipped, so each
                // account appears once.
                if (!AccountUtility.HasAccount(accountsExcludedForAssignment, excludedAccount.GetAccount()))
                {
                    accountsExcludedForAssignment.Add(excludedAccount.GetAccount());
                }
            }
            return accountsExcludedForAssignment;
        }
        private static IEnumerable<Group> GetGroupsExcludedForAssignment(string assignmentId)
        {
            List<Group> groupsExcludedForAssignment = new List<Group>();
            foreach (ExcludeAssignToGroup excludedGroup in ExcludeAssignToGroup.GetForAssignment(assignmentId))
            {
                if (!GroupUtility.HasGroup(groupsExcludedForAssignment, excludedGroup.GetGroup()))
                {
                    groupsExcludedForAssignment.Add(excludedGroup.GetGroup());
                }
            }
            return groupsExcludedForAssignment;
        }
        public static Assignment[] GetExcludedAssignmentsForAccount(string accountId)
        {
            // A null or empty account id throws ArgumentNullException.
            if (String.IsNullOrEmpty(accountId)) { throw new ArgumentNullException("accountId"); }
            // The account id goes through KeyFieldConverter here, while
            // IsAccountExcludedForAssignment passes its ids unconverted.
            var assignmentSqlStatement = new ExecuteStoredProcedureWithReturn("GetExcludedAssignmentsForAccount", new ProcedureParam("account_id", accountId, new KeyFieldConverter()));
            var orm = new ORM<Assignment>();
            return (Assignment[])orm.Fetch(typeof(Assignment), assignmentSqlStatement);
        }
        public static bool IsAccountExcludedForAssignment(string assignmentId, string accountId)
        {
            // Only the assignment id is checked; the account id is passed as given, even if null.
            if (String.IsNullOrEmpty(assignmentId)) { throw new ArgumentNullException("assignmentId"); }
            var assignmentSqlStatement = new ExecuteStoredProcedureWithReturn("IsAccountExcludedForAssignment",
                new ProcedureParam("ass_id", assignmentId),
                new ProcedureParam("account_id", accountId));
            var dynamicOrm = new DynamicORM();
            var dataSet = dynamicOrm.RunQuery(assignmentSqlStatement);
            // Reads the first cell of the first row of the first table.
            var result = dataSet?.Tables?[0].Rows?[0][0];
            // A boolean result is used directly; an int result counts as excluded when above 0, so
            // 1 gives true and 0 gives false, and null or any other type gives false.
            if (result is bool)
            {
                return (bool)result;
            }
            else return ((result as int?).GetValueOrDefault() > 0);
        }
    }
}
