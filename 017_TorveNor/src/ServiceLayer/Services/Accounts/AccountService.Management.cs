using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Services.Relations;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    /// <summary>
    /// Account management, module rights, group membership, lookups and searches of the account
    /// service. Group membership is counted as GroupService counts it from the group side: an
    /// account is in the groups it is joined to and in the groups those publish to; the other
    /// groups are its abstained groups.
    /// </summary>
    public partial class AccountService
    {
        private const string ACCOUNT_TABLE = "entity_account";

        #region Account management

        /// <summary>
        /// Adds the account as AddNewAccount does, with the groups given by their ids; an unknown
        /// group id is refused before anything is stored.
        /// </summary>
        public void AddNewAccountByGroupsIDs(AbstractUserContext userContext, Account account, string[] memberOf, string password)
        {
            Group[] groups = memberOf == null ? null : GroupUtility.GetByIds(memberOf);
            AddNewAccount(userContext, account, groups, password);
        }

        /// <summary>
        /// Gives the importer account the configuration of the exporter account: its groups, copies
        /// of its own module rights, and its language, culture and time zone. Only callers who may
        /// assign module rights can do this.
        /// </summary>
        public void CloneAccountConfiguration(AbstractUserContext userContext, string importerAccountId, string exporterAccountId)
        {
            CheckCanAssignModuleRights(userContext);
            Account importer = GetAccountOrThrow(importerAccountId);
            Account exporter = GetAccountOrThrow(exporterAccountId);
            if (importer.AccountID == exporter.AccountID)
            {
                return;
            }

            importer.Rights = (exporter.Rights ?? new AbstractModuleRights[0]).Where(r => r != null).Select(CopyModuleRights).ToArray();
            importer.LanguageName = exporter.LanguageName;
            importer.UserCulture = exporter.UserCulture;
            importer.TimezoneName = exporter.TimezoneName;
            SetGroups(importer, Account.GetGroupsForAccount(exporter.AccountID, false).Select(g => g.GroupId).ToArray());
            if ((importer.Rights ?? new AbstractModuleRights[0]).OfType<CanSeeAuditHistory>().Any())
            {
                FolderService.Instance.AddAccountPermission(UserContextHolder.GetCurrent(), Constants.AUDITING_FOLDER_ID, importer.AccountID, FolderPermission.CanOpen);
            }

            if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().UserLogin)
            {
                AuditSteps.PostAuditMessageWithEntityName(typeof(Account).FullName, importer.AccountID, importer.EntityName, ChangeType.Updated, string.Format("Account configuration cloned from account {0}", exporter.AccountID));
            }
        }

        #endregion

        #region Managers

        public bool AccountHasManager(AbstractUserContext userContext, string accountId)
        {
            return GetAccountManager(userContext, accountId) != null;
        }

        /// <summary>
        /// The account's manager (the target of its manager relation); null when it has none.
        /// </summary>
        public Account GetAccountManager(AbstractUserContext userContext, string accountId)
        {
            GetAccountOrThrow(accountId);
            return RelationsSteps.GetManager(accountId);
        }

        #endregion

        #region Module rights

        /// <summary>
        /// Gives the account a new instance of the module rights class. An account holds at most
        /// one instance per class; a second one is refused.
        /// </summary>
        public void AddModuleRights(AbstractUserContext userContext, string accountId, string moduleRightsClassName, bool isModuleRightsAdministrator)
        {
            Type moduleRightsType = TypeUtilities.FindTypeByFullName(moduleRightsClassName, true);
            if (moduleRightsType == null)
            {
                throw new EntityTypeNotFoundException() { EntityTypeName = moduleRightsClassName };
            }
            if (!typeof(AbstractModuleRights).IsAssignableFrom(moduleRightsType) || moduleRightsType.IsAbstract)
            {
                throw new LoggedException("invalid module rights type");
            }
            AddModuleRightsInstance(userContext, accountId, (AbstractModuleRights)Activator.CreateInstance(moduleRightsType));
        }

        /// <summary>
        /// Gives the account the given module rights instance; the audit history right also opens
        /// the auditing folder to the account.
        /// </summary>
        public void AddModuleRightsInstance(AbstractUserContext userContext, String accountID, AbstractModuleRights rights)
        {
            if (rights == null)
            {
                throw new ArgumentNullException("rights");
            }
            CheckCanAssignModuleRights(userContext);
            Account account = GetAccountOrThrow(accountID);
            if (account.GetUserRights(rights.GetType(), false) != null)
            {
                throw new AccountModuleRightsAlreadyAssignedException() { ModuleRightsClassName = rights.GetType().FullName, AccountID = accountID };
            }

            List<AbstractModuleRights> accountRights = new List<AbstractModuleRights>(account.Rights ?? new AbstractModuleRights[0]);
            accountRights.Add(rights);
            account.Rights = accountRights.ToArray();
            orm.Store(account);

            if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().UserLogin)
            {
                AuditSteps.PostAuditMessageWithEntityName(typeof(Account).FullName, accountID, account.EntityName, ChangeType.Updated, string.Format("Account module right added for module {0}", rights.GetType().FullName));
            }
            if (rights is CanSeeAuditHistory)
            {
                FolderService.Instance.AddAccountPermission(UserContextHolder.GetCurrent(), Constants.AUDITING_FOLDER_ID, accountID, FolderPermission.CanOpen);
            }
        }

        /// <summary>
        /// The class names of the account's own module rights; empty unless the caller may assign
        /// module rights or is an administrator.
        /// </summary>
        public string[] GetAccountModuleRightsList(AbstractUserContext userContext, string accountId)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            Account target = GetAccountOrThrow(accountId);
            if (!CanAssignModuleRights(userContext.GetAccount()))
            {
                return new string[0];
            }
            return (target.Rights ?? new AbstractModuleRights[0]).Where(r => r != null).Select(r => r.GetType().FullName).ToArray();
        }

        /// <summary>
        /// The class names of every module rights class the platform knows.
        /// </summary>
        public string[] GetAllModuleRights(AbstractUserContext userContext)
        {
            return TypeUtilities.FindAllPublicTypes(typeof(AbstractModuleRights), true)
                .Where(t => !t.IsAbstract)
                .Select(t => t.FullName)
                .Distinct()
                .OrderBy(n => n)
                .ToArray();
        }

        private static bool CanAssignModuleRights(Account account)
        {
            return account != null && (account.IsAdministrator() || PortalAdministratorModuleRight.VerifyCanAssignModuleRights(account));
        }

        private static void CheckCanAssignModuleRights(AbstractUserContext userContext)
        {
            if (userContext == null)
            {
                throw new NullContextException();
            }
            if (!CanAssignModuleRights(userContext.GetAccount()))
            {
                throw new UserNotAuthorizedException("the user may not assign module rights");
            }
        }

        /// <summary>
        /// A new instance of the rights' class with the same settings (the data members that the
        /// rights classes declare), not yet stored.
        /// </summary>
        private static AbstractModuleRights CopyModuleRights(AbstractModuleRights source)
        {
            AbstractModuleRights copy = (AbstractModuleRights)Activator.CreateInstance(source.GetType());
            for (Type t = source.GetType(); t != typeof(AbstractModuleRights); t = t.BaseType)
            {
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.IsDefined(typeof(DataMemberAttribute), true))
                    {
                        p.SetValue(copy, p.GetValue(source, null), null);
                    }
                }
            }
            return copy;
        }

        #endregion

        #region Group membership

        /// <summary>
        /// Number of groups the account is in; null when it cannot be read.
        /// </summary>
        public int? GetGroupCountByAccountId(AbstractUserContext userContext, string AccountId)
        {
            try
            {
                return Account.GetGroupsForAccount(AccountId, true).Length;
            }
            catch (Exception ex)
            {
                LogConstants.SERVICE_LAYER.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// The groups the account is in, by name; a null Limit gives them all. Null when they
        /// cannot be read.
        /// </summary>
        public Group[] GetGroupsByAccountId(AbstractUserContext userContext, string AccountId, int? Limit)
        {
            return FilterAssociatedGroupsByAccountId(userContext, AccountId, null, Limit);
        }

        /// <summary>
        /// The groups the account is in whose id or name contains the filter (case aside).
        /// </summary>
        public Group[] FilterAssociatedGroupsByAccountId(AbstractUserContext userContext, string AccountId, string FilterString, int? Limit)
        {
            try
            {
                IEnumerable<Group> groups = Account.GetGroupsForAccount(AccountId, true)
                    .Where(g => g != null && (string.IsNullOrEmpty(FilterString)
                        || (g.GroupId ?? string.Empty).IndexOf(FilterString, StringComparison.OrdinalIgnoreCase) >= 0
                        || (g.EntityName ?? string.Empty).IndexOf(FilterString, StringComparison.OrdinalIgnoreCase) >= 0))
                    .OrderBy(g => g.EntityName, StringComparer.OrdinalIgnoreCase)
                    .ThenBy(g => g.GroupId, StringComparer.Ordinal);
                return (Limit.HasValue ? groups.Take(Math.Max(Limit.Value, 0)) : groups).ToArray();
            }
            catch (Exception ex)
            {
                LogConstants.SERVICE_LAYER.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// Number of groups the account is not in; null when it cannot be read.
        /// </summary>
        public int? GetAbstainedGroupCountByAccountId(AbstractUserContext userContext, string AccountId)
        {
            try
            {
                return (int)new ORM<Group>().GetCount(AbstainedGroupConditions(AccountId, null));
            }
            catch (Exception ex)
            {
                LogConstants.SERVICE_LAYER.Error(ex);
            }
            return null;
        }

        public Group[] GetAbstainedGroupsByAccountId(AbstractUserContext userContext, string AccountId, int? Limit)
        {
            return FilterAbstainedGroupsByAccountId(userContext, AccountId, null, Limit);
        }

        /// <summary>
        /// The groups the account is not in whose id or name contains the filter (case aside), by
        /// name; a null Limit gives them all. Null when they cannot be read.
        /// </summary>
        public Group[] FilterAbstainedGroupsByAccountId(AbstractUserContext userContext, string AccountId, string FilterString, int? Limit)
        {
            try
            {
                if (Limit.HasValue && Limit.Value <= 0)
                {
                    return new Group[0];
                }
                WhereCondition[] conditions = AbstainedGroupConditions(AccountId, FilterString);
                ORM<Group> groupOrm = new ORM<Group>();
                // An empty condition list would give an empty "( )" where set.
                Group[] groups = conditions.Length == 0
                    ? groupOrm.Fetch(Limit ?? -1, "entity_name", ORMResultOrder.Ascending)
                    : groupOrm.Fetch(conditions, Limit ?? -1, "entity_name", ORMResultOrder.Ascending);
                return groups ?? new Group[0];
            }
            catch (Exception ex)
            {
                LogConstants.SERVICE_LAYER.Error(ex);
            }
            return null;
        }

        private static WhereCondition[] AbstainedGroupConditions(string accountId, string filterString)
        {
            List<WhereCondition> conditions = new List<WhereCondition>();
            string[] memberOf = Account.GetGroupsForAccount(accountId, true).Select(g => g.GroupId).ToArray();
            if (memberOf.Length > 0)
            {
                FieldNotInListCondition notMember = new FieldNotInListCondition("group_id") { FieldConverter = new KeyFieldConverter() };
                notMember.Values.AddRange(memberOf);
                conditions.Add(notMember);
            }
            if (!string.IsNullOrEmpty(filterString))
            {
                conditions.Add(new OrWhereSet(
                    new FieldWhereCondition("group_id", QueryMatchType.ContainsWithoutCase, filterString),
                    new FieldWhereCondition("entity_name", QueryMatchType.ContainsWithoutCase, filterString)));
            }
            return conditions.ToArray();
        }

        #endregion

        #region Lookup

        public Account GetAccountByHomeFolderId(AbstractUserContext userContext, string homeFolderId)
        {
            return GetAccountByFolderID(homeFolderId);
        }

        /// <summary>
        /// The account whose contact info (in its home folder) holds the phone number; null when
        /// none does.
        /// </summary>
        public Account GetAccountByPhoneNumber(AbstractUserContext userContext, string phoneNumber)
        {
            if (string.IsNullOrEmpty(phoneNumber))
            {
                return null;
            }
            Phone[] phones = new ORM<Phone>().Fetch(new FieldWhereCondition("phone_number", QueryMatchType.Equals, phoneNumber.Trim())) ?? new Phone[0];
            foreach (string ownerId in phones.Select(p => p.OwnerID).Where(id => !string.IsNullOrEmpty(id)).Distinct())
            {
                Account account = GetAccountByFolderID(ownerId);
                if (account != null)
                {
                    return account;
                }
            }
            return null;
        }

        /// <summary>
        /// The account with the given employee id; null when none has it.
        /// </summary>
        public Account GetAccountsByEmployeeId(AbstractUserContext userContext, string employeeId)
        {
            if (string.IsNullOrEmpty(employeeId))
            {
                return null;
            }
            return orm.Fetch(new WhereCondition[] { new FieldWhereCondition("employee_id", QueryMatchType.Equals, employeeId) }).FirstOrDefault();
        }

        /// <summary>
        /// The accounts with the given first and last name (case aside); a name left empty is not
        /// matched on, and with both empty none is returned.
        /// </summary>
        public Account[] GetAccountsByFirstAndLastName(AbstractUserContext userContext, string firstName, string lastName)
        {
            List<WhereCondition> conditions = new List<WhereCondition>();
            if (!string.IsNullOrEmpty(firstName))
            {
                conditions.Add(new FieldWhereCondition("first_name", QueryMatchType.EqualsWithoutCase, firstName));
            }
            if (!string.IsNullOrEmpty(lastName))
            {
                conditions.Add(new FieldWhereCondition("last_name", QueryMatchType.EqualsWithoutCase, lastName));
            }
            if (conditions.Count == 0)
            {
                return new Account[0];
            }
            return orm.Fetch(conditions.ToArray()) ?? new Account[0];
        }

        #endregion

        #region Search and folders

        /// <summary>
        /// The accounts stored in the folder: how many there are, and the first desiredCount of
        /// them by name.
        /// </summary>
        public AccountSearchReturn GetAccountsForFolder(AbstractUserContext userContext, string folderid, int desiredCount)
        {
            if (string.IsNullOrEmpty(folderid))
            {
                throw new ArgumentNullException("folderid");
            }
            return RunAccountSearch(AccountSearchStatement(null, new string[] { folderid }, null), desiredCount);
        }

        /// <summary>
        /// The accounts whose name or email address contains the text (case aside), stored in the
        /// folder and members of the group when those are given: how many there are, and the first
        /// desiredCount of them by name (none when desiredCount is not positive).
        /// </summary>
        public AccountSearchReturn SearchAccounts(AbstractUserContext userContext, string searchText, string folderId, string groupId, int desiredCount)
        {
            string[] folderIds = string.IsNullOrEmpty(folderId) ? null : new string[] { folderId };
            return RunAccountSearch(AccountSearchStatement(searchText, folderIds, groupId), desiredCount);
        }

        /// <summary>
        /// Like SearchAccounts, in the folder and every folder below it.
        /// </summary>
        public AccountSearchReturn SearchAccountsInFolderAndSubFolders(AbstractUserContext userContext, string searchText, string folderId, string groupId, int desiredCount)
        {
            string[] folderIds = null;
            if (!string.IsNullOrEmpty(folderId))
            {
                folderIds = new string[] { folderId }.Concat(FolderParentXref.GetAllChildrenOrderbyNestingLevel(folderId).Select(f => f.FolderID)).Distinct().ToArray();
            }
            return RunAccountSearch(AccountSearchStatement(searchText, folderIds, groupId), desiredCount);
        }

        /// <summary>
        /// Name, id and email address of the accounts whose name or email address contains the text
        /// (case aside), by name; at most desiredCount of them when it is positive.
        /// </summary>
        public AccountInfo[] SearchAccountsAndReturnInfos(AbstractUserContext userContext, string searchText, int desiredCount)
        {
            SimpleSelectStatement sql = AccountSearchStatement(searchText, null, null);
            if (desiredCount > 0)
            {
                sql.Top = desiredCount;
            }
            sql.Fields.Add("entity_name");
            sql.Fields.Add("account_id");
            sql.Fields.Add("email_address");
            sql.OrderBy.Add(new ORMOrderBy("entity_name", ORMResultOrder.Ascending));
            DataSet data = orm.RunQuery(sql);
            return data == null ? new AccountInfo[0] : AccountInfo.ParseDataSet(data);
        }

        /// <summary>
        /// The select of the live accounts that match; null when the group has no members, so that
        /// nothing can match.
        /// </summary>
        private static SimpleSelectStatement AccountSearchStatement(string searchText, string[] folderIds, string groupId)
        {
            List<AbstractWhereSet> where = new List<AbstractWhereSet> { LogicalDeleteHelper.GetDeletedWhere(null) };
            if (!string.IsNullOrEmpty(searchText))
            {
                where.Add(new OrWhereSet(
                    new FieldWhereCondition("entity_name", QueryMatchType.ContainsWithoutCase, searchText),
                    new FieldWhereCondition("email_address", QueryMatchType.ContainsWithoutCase, searchText)));
            }
            if (folderIds != null)
            {
                FieldInListCondition inFolders = new FieldInListCondition("entity_folder_id") { FieldConverter = new KeyFieldConverter() };
                inFolders.Values.AddRange(folderIds);
                where.Add(new AndWhereSet(inFolders));
            }
            if (!string.IsNullOrEmpty(groupId))
            {
                string[] memberIds = GetGroupMemberAccountIds(groupId);
                if (memberIds.Length == 0)
                {
                    return null;
                }
                FieldInListCondition inGroup = new FieldInListCondition("account_id") { FieldConverter = new KeyFieldConverter() };
                inGroup.Values.AddRange(memberIds);
                where.Add(new AndWhereSet(inGroup));
            }
            return new SimpleSelectStatement(ACCOUNT_TABLE, where.ToArray(), new List<string>());
        }

        private AccountSearchReturn RunAccountSearch(SimpleSelectStatement sql, int desiredCount)
        {
            AccountSearchReturn result = new AccountSearchReturn { AccountIdentifiers = new AccountIdentifier[0] };
            if (sql == null)
            {
                return result;
            }
            result.TotalCountAvailable = orm.RunQueryForCount(sql);
            if (desiredCount > 0 && result.TotalCountAvailable > 0)
            {
                sql.Top = desiredCount;
                sql.Fields.Add("entity_name");
                sql.Fields.Add("account_id");
                sql.OrderBy.Add(new ORMOrderBy("entity_name", ORMResultOrder.Ascending));
                DataSet data = orm.RunQuery(sql);
                if (data != null)
                {
                    result.AccountIdentifiers = AccountIdentifier.ParseDataSet(data);
                }
            }
            return result;
        }

        /// <summary>
        /// The accounts joined to the group or to a group that publishes to it.
        /// </summary>
        private static string[] GetGroupMemberAccountIds(string groupId)
        {
            List<string> groupIds = new List<string> { groupId };
            groupIds.AddRange(ReadColumn(GroupLinkXref.TableName, "publishing_group_id", "target_group_id", new string[] { groupId }));
            return ReadColumn(Account.ACCOUNT_GROUP_JOIN_TABLE, "account_id", "group_id", groupIds.Distinct().ToArray());
        }

        private static string[] ReadColumn(string tableName, string column, string keyColumn, string[] keys)
        {
            FieldInListCondition inKeys = new FieldInListCondition(keyColumn) { FieldConverter = new KeyFieldConverter() };
            inKeys.Values.AddRange(keys);
            DataSet result = new DynamicORM().RunQuery(new SimpleSelectStatement(tableName, new AbstractWhereSet[] { new AndWhereSet(inKeys) }, new List<string> { column }));
            if (result == null || result.Tables.Count == 0)
            {
                return new string[0];
            }
            return result.Tables[0].Rows.Cast<DataRow>()
                .Where(r => !r.IsNull(column))
                .Select(r => r[column].ToString())
                .Distinct()
                .ToArray();
        }

        #endregion
    }
}
