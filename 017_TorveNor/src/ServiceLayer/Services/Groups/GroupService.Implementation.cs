/*
 * Manages user groups on top of the inherited entity service and its `orm` field. Read paths
 * either call named stored procedures and map the first result table into partial `Account`
 * objects, or build select statements through the ORM classes. Write paths load the `Group`,
 * change its member accounts or its `Rights` array, and store the whole entity again. After a
 * successful store, most writes post an audit message when the `UserLogin` audit setting is on.
 * Creation also queues a "Group Created" notification. Static helpers open their own `ORM<Group>`
 * or `DynamicORM`, so callers can use them without a service instance.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using System.Data;

namespace TorveNor.ServiceLayer.Services.Groups
{
    [AutoRegisterService("GroupService", typeof(IGroupService))]
    public class GroupService : BaseEntityService<Group>, IGroupService
    {
        public static IGroupService Instance
        {
            // Resolves the service through `ServicesHolder` and passes a factory that builds a
            // plain `GroupService`, so callers get whatever instance is registered under
            // `IGroupService`.
            get { return ServicesHolder.GetService<IGroupService>(() => new GroupService()); }
        }

        public Int32? GetGroupMemberCount(AbstractUserContext userContext, string GroupId)
        {
            try{
                // Reads a single scalar from the stored procedure, found at cell [0][0] of the
                // first table. An empty table makes `Rows[0]` throw, and so does a value that is
                // not a boxed `Int32`, because the cast is an unboxing. Both cases land in the
                // catch and come back as null.
                DataSet result = orm.RunQuery(
                    new ExecuteStoredProcedureWithReturn(
                        "GetUserCountByGroupId",
                            new ProcedureParam("groupId", GroupId, typeof(string))));

                // The explicit `(Int32)` unboxing requires the procedure to return exactly an
                // `int` column. A `bigint` or `decimal` would throw here and the method would
                // return null instead of a count.
                return (Int32)result.Tables[0].Rows[0].ItemArray[0];
                
            }catch(Exception ex){
                // Errors are logged and swallowed, so a null result means the query failed, not
                // that the group has zero members.
                LogConstants.SERVICE_LAYER.Error(ex);
            }
            return null;
        }


        public Account[] GetUsersInGroupByGroupId(AbstractUserContext userContext, string GroupId, Int32? Limit)
        {
            try
            {
                // `Limit` is passed as a nullable `Int32`, so a null limit reaches the procedure
                // as a null `maximum` parameter. How that is handled is up to the procedure.
                DataSet result = orm.RunQuery(
                    new ExecuteStoredProcedureWithReturn(
                        "GetUsersInGroupByGroupId",
                            new ProcedureParam("groupId", GroupId, typeof(string)), new ProcedureParam("maximum", Limit, typeof(Int32))));

                List<Account> accounts = new List<Account>();
                // Each row is read by position: column 0 becomes `AccountID` and column 1 becomes
                // `EmailAddress`. No other `Account` fields are filled. The sibling methods below
                // use the same column order.
                for (int i = 0; i < result.Tables[0].Rows.Count; i++)
                {
                    Account a = new Account();
                    a.EmailAddress = result.Tables[0].Rows[i].ItemArray[1].ToString();
                    a.AccountID = result.Tables[0].Rows[i].ItemArray[0].ToString();
                    accounts.Add(a);
                }
                return accounts.ToArray();
            }
            catch (Exception ex)
            {
                LogConstants.SERVICE_LAYER.Error(ex);
            }
            // An empty array means no rows. Null means the query threw and was logged.
            return null;
        }

        public Account[] FilterAssociatedAccountsByGroupId(AbstractUserContext userContext, string GroupId, string FilterString, Int32? Limit)
        {
            try
            {
                // The filter is wrapped in SQL `LIKE` wildcards, so "ann" is sent as "%ann%" and
                // matches any address containing it. A null `FilterString` concatenates to "%%".
                DataSet result = orm.RunQuery(
                    new ExecuteStoredProcedureWithReturn(
                        "FilterAssociatedAccountsByGroupId",
                            new ProcedureParam("groupId", GroupId, typeof(string)), new ProcedureParam("filterStr", "%" + FilterString + "%", typeof(string)), new ProcedureParam("maximum", Limit, typeof(Int32))));

                List<Account> accounts = new List<Account>();
                for (int i = 0; i < result.Tables[0].Rows.Count; i++)
                {
                    Account a = new Account();
                    a.EmailAddress = result.Tables[0].Rows[i].ItemArray[1].ToString();
                    a.AccountID = result.Tables[0].Rows[i].ItemArray[0].ToString();
                    accounts.Add(a);
                }
                return accounts.ToArray();
            }
            catch (Exception ex)
            {
                LogConstants.SERVICE_LAYER.Error(ex);
            }
            return null;
        }

        public Int32? GetAbstainedAccountCountByGroupId(AbstractUserContext userContext, string GroupId)
        {
            try
            {
                // Same scalar pattern as `GetGroupMemberCount`. An empty result or a non-`Int32`
                // value is caught and returns null.
                DataSet result = orm.RunQuery(
                    new ExecuteStoredProcedureWithReturn(
                        "GetAbstainedAccountCountByGroupId",
                            new ProcedureParam("groupId", GroupId, typeof(string))));

                return (Int32)result.Tables[0].Rows[0].ItemArray[0];

            }
            catch (Exception ex)
            {
                LogConstants.SERVICE_LAYER.Error(ex);
            }
            return null;
        }

        public Account[] GetAbstainedAccountsByGroupId(AbstractUserContext userContext, string GroupId, Int32? Limit)
        {
            try
            {
                // Maps rows exactly as `GetUsersInGroupByGroupId` does (column 0 is the id, column
                // 1 is the email). Failures return null, not an empty array.
                DataSet result = orm.RunQuery(
                    new ExecuteStoredProcedureWithReturn(
                        "GetAbstainedAccountsByGroupId",
                            new ProcedureParam("groupId", GroupId, typeof(string)), new ProcedureParam("maximum", Limit, typeof(Int32))));

                List<Account> accounts = new List<Account>();
                for (int i = 0; i < result.Tables[0].Rows.Count; i++)
                {
                    Account a = new Account();
                    a.EmailAddress = result.Tables[0].Rows[i].ItemArray[1].ToString();
                    a.AccountID = result.Tables[0].Rows[i].ItemArray[0].ToString();
                    accounts.Add(a);
                }
                return accounts.ToArray();
            }
            catch (Exception ex)
            {
                LogConstants.SERVICE_LAYER.Error(ex);
            }
            return null;
        }
        public Account[] FilterAbstainedAccountsByGroupId(AbstractUserContext userContext, string GroupId, string FilterString, Int32? Limit)
        {
            try
            {
                // Combines the wildcard-wrapped filter string with the `maximum` limit. The column
                // order and the null-on-failure behaviour match the other account-list methods.
                DataSet result = orm.RunQuery(
                    new ExecuteStoredProcedureWithReturn(
                        "FilterAbstainedAccountsByGroupId",
                            new ProcedureParam("groupId", GroupId, typeof(string)), new ProcedureParam("filterStr", "%" + FilterString + "%", typeof(string)), new ProcedureParam("maximum", Limit, typeof(Int32))));

                List<Account> accounts = new List<Account>();
                for (int i = 0; i < result.Tables[0].Rows.Count; i++)
                {
                    Account a = new Account();
                    a.EmailAddress = result.Tables[0].Rows[i].ItemArray[1].ToString();
                    a.AccountID = result.Tables[0].Rows[i].ItemArray[0].ToString();
                    accounts.Add(a);
                }
                return accounts.ToArray();
            }
            catch (Exception ex)
            {
                LogConstants.SERVICE_LAYER.Error(ex);
            }
            return null;

        }

        [CheckAuthorizationSettingIsTrue("CanAddGroups")]
        public void AddNewGroup(AbstractUserContext userContext, Group group)
        {
            // Validation runs in order: null group, empty name, an explicit `GroupId` that already
            // exists, then a duplicate `entity_name`. Each check throws before anything is stored.
            // A null `GroupId` skips the id check.
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }
            if (string.IsNullOrEmpty(group.EntityName))
            {
                throw new ArgumentException("group name cannot be empty nor null", "group");
            }
            if (group.GroupId != null && orm.Exists(group.GroupId, false, false))
            {
                throw new EntityAlreadyExistsException(string.Format("group with id '{0}' already exist", group.GroupId)) { EntityID = group.GroupId };
            }

            // Name uniqueness is checked with an exact-match fetch on `entity_name`. Any existing
            // row with that name raises `GroupNameAlreadyExistsException` carrying the rejected
            // name.
            if (GetORM().Fetch(new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, group.EntityName) }, false, false).Length > 0)
            {
                throw new GroupNameAlreadyExistsException() { GroupName = group.EntityName };
            }

            // Every new group is placed in the fixed groups folder, overwriting any folder the
            // caller set. `Delete` checks permissions against the same folder id, and
            // `SendNotification` looks it up.
            group.EntityFolderID = "GROUPS FOLDER";

            log.Debug("storing new group...");

            try
            {
                // The store happens before the notification and the audit message. If either of
                // those throws, the catch still raises `LoggedException` even though the group has
                // already been persisted.
                orm.Store(group);
                SendNotification(userContext, group);

                if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().UserLogin)
                {

                    // The audit entry is written only when the `UserLogin` flag of
                    // `DefaultAuditSettings` is set. The same gate guards every audit call in this
                    // class.
                    AuditSteps.PostAuditMessageWithEntityName(typeof(Group).FullName, group.GroupId, group.EntityName, ChangeType.Inserted, "Group added ");
                }

            }
            catch (Exception ex)
            {
                throw new LoggedException("error storing new group", ex);
            }

        }

        public Group GetByGroupName(AbstractUserContext userContext, string groupName)
        {
            return GetByGroupName(groupName);
        }

        public static Group GetByGroupName(string groupName)
        {
            ORM<Group> orm = new ORM<Group>();
            // Looks the group up through the "GroupName" alternative key backed by the
            // `entity_name` column.
            return orm.FetchByAlternativeKey("GroupName", groupName, "entity_name");
        }

        public Group GetByGroupLDAPObjectId(AbstractUserContext userContext, string groupName)
        {
            // The `groupName` argument is passed on as an LDAP object id, not a group name.
            return GetByGroupLDAPObjectId(groupName);
        }

        public static Group GetByGroupLDAPObjectId(string LDAPObjectId)
        {
            ORM<Group> orm = new ORM<Group>();
            // Matches on `ldap_object_id`. With several matches it logs a security warning and
            // still returns the first row. With none it returns null.
            Group[] result = orm.Fetch(new WhereCondition[] { new FieldWhereCondition("ldap_object_id", QueryMatchType.Equals, LDAPObjectId) }, false, false);
            if (result.Length > 0)
            {
                if (result.Length > 1)
                {
                    LogConstants.SECURITY.Warn("There is more than one group in the database with the same LDAP Object Id which should not be possible.  This may mean that you have conflicting groups and may cause confusion with permissions.");
                }
                return result[0];
            }
            return null;
        }

        public Group[] GetByGroupNames(AbstractUserContext userContext, string[] groupNames)
        {
            return GetByGroupNames(groupNames);
        }

        public static Group[] GetByGroupNames(string[] groupNames)
        {
            ORM<Group> orm = new ORM<Group>();            
            // Runs one alternative-key fetch per name, so the result array has one entry per input
            // name, in the same order. A null `groupNames` array makes LINQ's `Select` throw
            // `ArgumentNullException`.
            return groupNames.Select(name => orm.FetchByAlternativeKey("GroupName", name, "entity_name")).ToArray();
        }

        public Account[] GetAccountsForGroup(AbstractUserContext userContext, string groupID)
        {
            // The group is fetched and asked for its accounts directly. If no group has this id,
            // the null fetch result causes a `NullReferenceException`.
            return orm.Fetch(groupID, false, false).GetAccountsForCurrentGroup();
        }

        public Account[] GetLimitedAccountsForGroup(AbstractUserContext userContext, string groupID, string searchText, int count)
        {
            // A `count` of zero means "no limit" and falls back to the full, unfiltered member
            // list. In that case `searchText` is ignored.
            if (count == 0)
            {
                return GetAccountsForGroup(userContext, groupID);
            }
            // Builds "select TOP count account.* from account inner join the account/group join
            // table on `account_id`, where the join row's `group_id` equals `groupID`". The
            // `KeyFieldConverter` converts the id before comparison.
            string accountTableName = ORMEntityAttribute.Of(typeof(Account)).GetTableName(typeof(Account));
            var accountTableDef = new CompositeSelectStatement.TableDefinition(accountTableName) { AllFields = true };
            var select = new CompositeSelectStatement(accountTableDef);
                    
            select.Top = count;

            string accountGroupTableName = Account.ACCOUNT_GROUP_JOIN_TABLE;
            // The join table contributes no columns (`AllFields` is false), so each row maps back
            // to a plain `Account`.
            var accountGroupTableDef = new CompositeSelectStatement.TableDefinition(accountGroupTableName) { AllFields = false };
            select.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, accountGroupTableDef, new AndWhereSet(
                new FieldToFieldWhereCondition(string.Format("{0}.{1}", accountTableDef.AliasName, "account_id"),
                                               string.Format("{0}.{1}", accountGroupTableDef.AliasName, "account_id"),
                                               QueryMatchType.Equals),
                new FieldWhereCondition(string.Format("{0}.{1}", accountGroupTableDef.AliasName, "group_id"), QueryMatchType.Equals, groupID) { FieldConverter = new KeyFieldConverter() }))
                );

            if (!string.IsNullOrEmpty(searchText))
            {
                // The optional email filter is case-insensitive and wrapped in wildcards. For
                // example, `searchText` "smith" with `count` 5 yields at most five members whose
                // address contains "smith".
                select.WhereConditions.WhereConditions.Add(new FieldWhereCondition(string.Format("{0}.email_address", accountTableDef.AliasName), QueryMatchType.ContainsWithoutCase, string.Format("%{0}%", searchText)));
            }

            // A fresh `ORM<Account>` is used here because the class's `orm` field is bound to
            // `Group`. A null fetch result is turned into an empty array.
            var orm = new ORM<Account>();
            return orm.Fetch(select, false, false) ?? new Account[0];
        }

        public Group[] GetGroupsForAccount(AbstractUserContext userContext, string accountId)
        {
            // Delegates to `Account.GetGroupsForAccount` with `true` as the second argument;
            // `GetMyGroups` does the same for the caller's own account.
            return Account.GetGroupsForAccount(accountId, true);
        }

        [IgnoreAccessRestrictions]
        public Group[] GetMyGroups(AbstractUserContext userContext)
        {
            // Marked to ignore access restrictions so that any signed-in user can list their own
            // groups, using the account from the supplied context.
            return Account.GetGroupsForAccount(userContext.GetAccount().AccountID, true);
        }

        [CheckAuthorizationSettingIsTrue("CanAssignModuleRights")]
        public void AddModuleRights(AbstractUserContext userContext, string groupId, string moduleRightsClassName, bool isModuleRightsAdministrator)
        {
            // The class name must resolve to a concrete subclass of `AbstractModuleRights`,
            // otherwise the method throws before touching the group. A name that resolves to no
            // type raises `EntityTypeNotFoundException`.
            Type moduleRightsType = TorveNor.Utilities.TypeUtilities.FindTypeByFullName(moduleRightsClassName, true);
            if (moduleRightsType == null)
            {
                throw new EntityTypeNotFoundException() { EntityTypeName = moduleRightsClassName };
            }
            if (!typeof(AbstractModuleRights).IsAssignableFrom(moduleRightsType) || moduleRightsType.IsAbstract)
            {
                throw new LoggedException("invalid module rights type");
            }

            Group group = orm.Fetch(groupId, false, false);
            if (group == null)
            {
                throw new GroupNotFoundException() { GroupID = groupId };
            }
            // At most one rights object per concrete type is allowed in a group. A second add of
            // the same type raises `GroupModuleRightsAlreadyAssignedException`.
            if (group.GetGroupRights(moduleRightsType) != null)
            {
                throw new GroupModuleRightsAlreadyAssignedException() { ModuleRightsClassName = moduleRightsClassName };
            }

            // The rights object is created through its parameterless constructor with default
            // values. This runs outside the try block, so a constructor failure propagates
            // unwrapped.
            AbstractModuleRights newModuleRights = (AbstractModuleRights)Activator.CreateInstance(moduleRightsType);

            // `Rights` is an array, so it is copied into a list, extended, and assigned back. The
            // change is only persisted by the `Store` call below.
            List<AbstractModuleRights> rights = new List<AbstractModuleRights>(group.Rights);
            rights.Add(newModuleRights);
            group.Rights = rights.ToArray();

            log.Debug("saving changes...");
            try
            {
                orm.Store(group);

                if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().UserLogin)
                {
                    AuditSteps.PostAuditMessageWithEntityName(typeof(Group).FullName, groupId, group.EntityName, ChangeType.Updated, string.Format("Group module right added for module {0}", moduleRightsClassName));
                }
            }
            catch (Exception)
            {
                // Any store or audit failure is rethrown as a `LoggedException` with a fixed
                // message.
                throw new LoggedException("error saving changes");
            }
        }

        public string[] GetGroupModuleRightsList(AbstractUserContext userContext, string groupId)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (groupId == null)
            {
                throw new ArgumentNullException("groupId");
            }

            Account account;
            try
            {
                // A `SecurityException` is rethrown unchanged so that access failures keep their
                // type. Any other failure while reading the account is wrapped with the context in
                // the message.
                account = userContext.GetAccount();
            }
            catch (SecurityException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new LoggedException(string.Format("error getting account from user context '{0}'", userContext), e);
            }

            // The permission test does not depend on the loop variable. The result is therefore
            // either every rights type name of the group, when the caller can assign module rights
            // or is an administrator, or an empty array.
            bool canAssignModuleRights = PortalAdministratorModuleRight.VerifyCanAssignModuleRights(account);

            {
                // A missing group raises `GroupNotFoundException` even for callers who would
                // receive an empty list anyway.
                Group targetGroup = orm.Fetch(groupId, false, false);
                if (targetGroup == null)
                {
                    throw new GroupNotFoundException() { GroupID = groupId };
                }

                List<string> retVal = new List<string>();

                foreach (var groupRights in targetGroup.Rights)
                {
                    if (canAssignModuleRights || account.IsAdministrator())
                    {
                        retVal.Add(groupRights.GetType().FullName);
                    }                    
                }

                return retVal.ToArray();
            }
                        
        }

        [CheckAuthorizationSettingIsTrue("CanAssignModuleRights")]
        public void RemoveModuleRights(AbstractUserContext userContext, string groupId, string moduleRightsClassName)
        {
            // Same type resolution as `AddModuleRights`, but the abstract case and the
            // wrong-base-type case get separate messages.
            Type moduleRightsType = TorveNor.Utilities.TypeUtilities.FindTypeByFullName(moduleRightsClassName, true);
            if (moduleRightsType == null)
            {
                throw new EntityTypeNotFoundException() { EntityTypeName = moduleRightsClassName };
            }
            if (moduleRightsType.IsAbstract)
            {
                throw new LoggedException(string.Format("type '{0}' is abstract", moduleRightsClassName));                
            }
            if (!typeof(AbstractModuleRights).IsAssignableFrom(moduleRightsType))
            {
                throw new LoggedException(string.Format("type '{0}' is not derived from AbstractModuleRights", moduleRightsClassName));
            }

            Group group;
            try
            {                                
                // Fetch errors are wrapped with the group id. A successful fetch that returns null
                // is reported separately as `GroupNotFoundException`.
                group = orm.Fetch(groupId, false, false); 
            }
            catch (Exception e)
            {
                throw new LoggedException(string.Format("error fetching group '{0}'", groupId), e);
            }

            if (group == null)
            {
                throw new GroupNotFoundException() { GroupID = groupId };
            }

            // The existing instance of that type is looked up first, so the removal below acts on
            // that exact object. If the group holds no such rights,
            // `AccountModuleRightsNotAssignedException` is raised.
            AbstractModuleRights existingModuleRights = group.GetGroupRights(moduleRightsType);
            if (existingModuleRights == null)
            {
                throw new AccountModuleRightsNotAssignedException() { ModuleRightsClassName = moduleRightsClassName };
            }

            log.Debug("deleting module rigths " + moduleRightsClassName + " from group " + groupId);
            // Copies the array, drops the matched instance and assigns the shorter array back.
            // Nothing changes in storage until `Store` succeeds.
            List<AbstractModuleRights> rights = new List<AbstractModuleRights>(group.Rights);
            rights.Remove(existingModuleRights);
            group.Rights = rights.ToArray();

            log.Debug("saving group " + groupId);
            try
            {
                orm.Store(group);

                if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().UserLogin)
                    AuditSteps.PostAuditMessageWithEntityName(typeof(Group).FullName, groupId, group.EntityName, ChangeType.Updated, string.Format("Group module right removed for module {0}", moduleRightsClassName));

            }
            catch (Exception e)
            {
                throw new LoggedException("error saving group " + groupId, e);
            }
        }

        [CheckFolderPermission("GROUPS FOLDER", FolderPermission.CanDelete)]
        public override void Delete(AbstractUserContext userContext, string id)
        {

            // Existence is checked up front so that deleting an unknown id raises
            // `GroupNotFoundException` rather than relying on the base deletion's behaviour.
            if (!orm.Exists(id, false, false))
            {
                throw new GroupNotFoundException(string.Format("group '{0}' does not exist", id)) { GroupID = id };          
            }
            base.Delete(userContext, id);

            if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().UserLogin)
            {
                // The group is fetched again after deletion so the audit entry can carry its name.
                // This fetch passes `true` as its first flag, unlike the fetches before deletion.
                var group = orm.Fetch(id, true, false);
                AuditSteps.PostAuditMessageWithEntityName(typeof(Group).FullName, id, group.EntityName, ChangeType.Deleted, "Group deleted");
            }
        }

        public override void Save(AbstractUserContext userContext, Group entity)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            // Routes to creation when the entity has no id or its id is not stored yet, and to the
            // base update otherwise. Creation goes through `Instance`, so it runs on the
            // registered service object.
            if (((entity.GroupId == null) || !(orm.Exists(entity.GroupId, false, false))))
            {
                log.Debug("adding new group");
                GroupService.Instance.AddNewGroup(userContext, entity);
            }
            else
            {
                log.Debug("saving group");
                base.Save(userContext, entity);
            }
        }

        public void SetGroupAccounts(AbstractUserContext userContext, string groupId, string[] accountIds)
        {
            if (string.IsNullOrEmpty(groupId))
            {
                throw new ArgumentException("groupId cannot be null nor empty", "groupId");
            }
            // A null `accountIds` is treated as an empty list, which removes every member from the
            // group.
            if (accountIds == null)
            {
                accountIds = new string[] { };
            }

            Group group = orm.Fetch(groupId, false, false);
            if (group == null)
            {
                throw new GroupNotFoundException(string.Format("group '{0}' was not found", groupId)) { GroupID = groupId };
            }

            // The incoming ids are collected into sets, so duplicates collapse. `receivedAccounts`
            // is later consumed to detect unknown ids, while `receivedAccountIds` keeps the full
            // requested set.
            HashSet<string> receivedAccounts = new HashSet<string>(accountIds);
            HashSet<string> currentAccounts = new HashSet<string>();
            HashSet<string> receivedAccountIds = new HashSet<string>();

            Account[] oldAccounts = group.GetAccountsForCurrentGroup() ?? new Account[]{};
            foreach (var a in oldAccounts)
            {
                if (!currentAccounts.Contains(a.AccountID))
                {
                    currentAccounts.Add(a.AccountID);
                }
            }

            foreach (var h in receivedAccounts)
            {
                if (!receivedAccountIds.Contains(h))
                {
                    receivedAccountIds.Add(h);
                }
            }                        
            
            // If the current and requested member sets are equal, nothing is fetched or written.
            if (ArrayUtilities.AreEqual<string>(currentAccounts, receivedAccountIds))
            {
                log.Debug("there's no need to update group '{0}'", groupId);
                return;
            }

            // A group that came from an LDAP source and is marked deleted there may only be
            // emptied. Any non-empty target membership raises `BusinessRuleException`.
            if (!String.IsNullOrEmpty(group.LDAPSourceServerId) && group.IsDeletedOnLDAPServer && receivedAccountIds.Count > 0)
            {
                throw new BusinessRuleException(string.Format("SetGroupAccounts: Group '{0}' has been deleted on the AD LDAP server.  Accounts cannot be added to it.", group.EntityName));
            }
            
            // All requested accounts are loaded in one fetch. Every id that was found is then
            // removed from `receivedAccounts`, so whatever remains was not found.
            Account[] accounts = (Account[])orm.Fetch(typeof(Account), receivedAccounts.ToArray(), false, false) ?? new Account[] { };

            foreach (var item in accounts)
            {
                receivedAccounts.Remove(item.AccountID);
            }
            if (receivedAccounts.Count > 0)
            {
                // Only one missing id is reported, taken from the set's enumeration order rather
                // than the caller's order. The exception is thrown before any join row is changed.
                string firstMissingAccount = receivedAccounts.ToArray()[0];
                throw new AccountNotFoundException(string.Format("account '{0}' does not exist", firstMissingAccount)) { AccountID = firstMissingAccount };
            }
            // Join rows are deleted one by one for accounts that are members now but not
            // requested. For example, current {a, b} and requested {b, c} remove only a's join,
            // and then b and c are set below.
            foreach (string accountId in currentAccounts.Except(receivedAccountIds))
            {
                Account.RemoveAccountGroupJoin(accountId, groupId);
            }

            log.Debug("updating account_group_join for group '{0}'...", groupId);

            // Assigns the loaded accounts and stores the group, which writes the join rows for the
            // requested members.
            group.SetAccounts(accounts);
            group.Store();
        }

        [IgnoreAccessRestrictions]
        public GroupSearchReturn SearchGroups(AbstractUserContext userContext, string text, int countDesired)
        {

            log.Debug("preparing sql statement");
            // Matches `entity_name` case-insensitively against `text` and adds the logical-delete
            // filter, so rows that are marked deleted are excluded.
            SimpleSelectStatement sql = new SimpleSelectStatement("entity_group", new AbstractWhereSet[] { new AndWhereSet(new FieldWhereCondition("entity_name", QueryMatchType.ContainsWithoutCase, text)), LogicalDeleteHelper.GetDeletedWhere(null) }, new List<string>());
            GroupSearchReturn result = new GroupSearchReturn();

            log.Debug("running query to count all groups matching '{0}'", text);
            // The count runs before `Top` and the field list are set on the same statement object,
            // so `TotalCountAvailable` reflects every match, not just the returned page.
            result.TotalCountAvailable = orm.RunQueryForCount(sql);
            log.Debug("we have {1} groups matching '{0}'", text, result.TotalCountAvailable);

            List<GroupIdentifier> ids = new List<GroupIdentifier>();
            // With `countDesired` at zero or below, only the count is returned and
            // `GroupIdentifiers` is empty. For example, 37 matches with `countDesired` 10 give a
            // total of 37 and ten identifiers.
            if (countDesired > 0)
            {
                log.Debug("running query to get the name,id of the first {0} groups matching '{1}'", countDesired, text);
                sql.Top = countDesired;
                sql.Fields.Add("entity_name");
                sql.Fields.Add("group_id");
                DataSet data = orm.RunQuery(sql);
                if (data != null && data.Tables != null && data.Tables.Count > 0)
                {
                    foreach (DataRow dr in data.Tables[0].Rows)
                    {
                        // `DBNull` columns are mapped to null instead of being cast, so a row with
                        // a missing name still produces an identifier.
                        string name = dr.IsNull("entity_name")?null : (string)dr["entity_name"];
                        string id = dr.IsNull("group_id") ? null : (string)dr["group_id"];
                        ids.Add(new GroupIdentifier() { Id = id, Name = name });
                    }
                }
                
            }
            result.GroupIdentifiers = ids.ToArray();
            return result;
        }

        internal static Group GetAllUsersGroup()
        {
            // Loads the built-in all-users group by its fixed id. The result is whatever the fetch
            // returns, including null if the group is absent.
            return new ORM<Group>().Fetch("ALL USERS GROUP", false, false);
        }

        /// <summary>
        /// Instance logger for the debug messages written by the service methods.
        /// </summary>
        private Log log = new Log("Service Layer");
        public void SendNotification(AbstractUserContext userContext, Group group)
        {

            // Without a registered "Group Created" notification type, nothing is queued and the
            // method returns silently.
            NotificationType nt = NotificationService.Instance.GetNotificationTypeByName(userContext, "Group Created");

            if(nt != null){
                TorveNor.ServiceLayer.Services.Notifications.NotificationMessage message = new TorveNor.ServiceLayer.Services.Notifications.NotificationMessage();

                message.Subject = String.Format("'{0}' Group Created", group.EntityName);

                StringBuilder html = new StringBuilder();
                html.AppendLine("<html><body>");

                html.Append("<p><span style=\"font-weight:bold\">Group Created by: </span><span>");
                // Values are HTML-encoded before they are appended to the HTML.
                html.Append(System.Net.WebUtility.HtmlEncode(userContext.GetAccount().EmailAddress));
                html.Append("</span></p>");

                html.Append("<p><span style=\"font-weight:bold\">Description : </span><span>");
                html.Append(System.Net.WebUtility.HtmlEncode(group.EntityDescription));
                html.Append("</span></p>");

                html.Append("<p><span style=\"font-weight:bold\">Folder path: </span><span>");
                // The folder is looked up once for the HTML body and again for `FolderPath`. If
                // `GetByID` returns null, `.FullPath` throws, and inside `AddNewGroup` that
                // surfaces as `LoggedException`.
                html.Append(System.Net.WebUtility.HtmlEncode(FolderService.Instance.GetByID(userContext, group.EntityFolderID).FullPath));
                html.Append("</span></p>");
                
                html.Append("</body></html>");
                
                message.Text = html.ToString();
                message.FolderId = group.EntityFolderID;
                message.FolderPath = FolderService.Instance.GetByID(userContext, group.EntityFolderID).FullPath;
                message.ResponseUrl = FolderService.Instance.GetFolderUrl(userContext, group.EntityFolderID);

                // Queues the message under the notification type, keyed by the new group's id and
                // its folder.
                NotificationService.Instance.QueueNotification(userContext, nt.NotificationTypeID, group.GroupId, group.EntityFolderID, message, null);
            }
        }

        [CheckAuthorizationSettingIsTrue("CanAssignModuleRights")]
        public void AddModuleRightsInstance(AbstractUserContext userContext, string groupId, AbstractModuleRights rights)
        {

            // Unlike `AddModuleRights`, this takes a ready-made rights object with its own
            // settings instead of creating one by type name. A null `rights` fails at the
            // `GetType` call below.
            Group group = orm.Fetch(groupId, false, false);
            if (group == null)
            {
                throw new GroupNotFoundException() { GroupID = groupId };
            }
            // The duplicate check uses the runtime type of the supplied object, so a group still
            // holds at most one instance per rights type.
            if (group.GetGroupRights(rights.GetType()) != null)
            {
                throw new GroupModuleRightsAlreadyAssignedException() { ModuleRightsClassName = rights.GetType().FullName };
            }

            List<AbstractModuleRights> gRights = new List<AbstractModuleRights>(group.Rights);
            gRights.Add(rights);
            group.Rights = gRights.ToArray();

            log.Debug("saving changes...");
            try
            {
                orm.Store(group);
            }
            catch (Exception)
            {
                throw new LoggedException("error saving changes");
            }

            // After a successful store, holders of `CanSeeAuditHistory` also receive open
            // permission on the auditing folder. The grant runs under the current thread's user
            // context from `UserContextHolder`, not the `userContext` argument.
            if (rights is CanSeeAuditHistory)
            {
                FolderService.Instance.AddGroupPermission(UserContextHolder.GetCurrent(), Constants.AUDITING_FOLDER_ID, group.GroupId, FolderPermission.CanOpen);
            }
            
        }

        public void Initialize()
        {
        }

        public static Group GetAdminGroup()
        {
            ORM<Group> orm = new ORM<Group>();
            // Loads the administrators group by its fixed id and throws `LoggedException` when it
            // is missing, so callers never receive null from this helper.
            Group result = orm.Fetch("ADMINISTRATORS GROUP", false, false);

            if (result == null)
            {
                throw new LoggedException("there is no Administrator Group");
            }
            return result;
        }

        public static bool ExistsByName(AbstractUserContext userContext, string groupName, bool includeDeleted = false)
        {
            DynamicORM orm = new DynamicORM();

            // Counts exact `entity_name` matches. When `includeDeleted` is false, the
            // logical-delete filter is added to the same AND set, so only rows that are not marked
            // deleted are counted.
            return includeDeleted ?
                orm.RunQueryForCount(new SimpleSelectStatement("entity_group", new AbstractWhereSet[] { new AndWhereSet(
                    new FieldWhereCondition("entity_name", QueryMatchType.Equals, groupName)
                    ) }, new List<string>())) > 0 :
                orm.RunQueryForCount(new SimpleSelectStatement("entity_group", new AbstractWhereSet[] { new AndWhereSet(
                    new FieldWhereCondition("entity_name", QueryMatchType.Equals, groupName),
                    LogicalDeleteHelper.GetDeletedWhere(null)
                    ) }, new List<string>())) > 0;
        }

        public static Group GetDesignersGroup()
        {
            var orm = new ORM<Group>();
            // Loads the designers group by its fixed id. A missing group is returned as whatever
            // the fetch yields, without throwing.
            return orm.Fetch("DESIGNERS GROUP", false, false);
        }
    }
}
