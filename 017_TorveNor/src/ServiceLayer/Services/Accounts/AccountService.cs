using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    /// <summary>
    /// Accounts of the platform: lookup by id, email address, user identifier or home folder,
    /// creation, group membership, passwords, activation, module rights and the user's culture.
    /// Accounts are kept in entity_account; group membership in the account/group join.
    /// </summary>
    public class AccountService : BaseEntityService<Account>
    {
        private static readonly Log log = new Log("Accounts");

        public static AccountService Instance => ServicesHolder.GetService(() => new AccountService());

        #region Lookup

        public Account GetByEmail(AbstractUserContext userContext, string emailAddress)
        {
            if (string.IsNullOrEmpty(emailAddress))
            {
                return null;
            }
            return orm.Fetch(new WhereCondition[] { new FieldWhereCondition("email_address", QueryMatchType.Equals, emailAddress) }).FirstOrDefault();
        }

        public static Account GetByEmail(string emailAddress)
        {
            return Instance.GetByEmail(new SystemUserContext(), emailAddress);
        }

        public Account[] GetByEmails(AbstractUserContext userContext, string[] emailAddresses)
        {
            if (emailAddresses == null || emailAddresses.Length == 0)
            {
                return new Account[0];
            }
            return emailAddresses.Select(e => GetByEmail(userContext, e)).Where(a => a != null).ToArray();
        }

        public static Account[] GetByEmails(string[] emailAddresses)
        {
            return Instance.GetByEmails(new SystemUserContext(), emailAddresses);
        }

        public static bool ExistsByEmail(AbstractUserContext userContext, string emailAddress)
        {
            return Instance.GetByEmail(userContext, emailAddress) != null;
        }

        public Account GetByUserIdentifier(AbstractUserContext userContext, string userIdentifier, bool includeDeletedAccounts = false)
        {
            if (string.IsNullOrEmpty(userIdentifier))
            {
                return null;
            }
            return orm.Fetch(new WhereCondition[] { new FieldWhereCondition("user_identifier", QueryMatchType.Equals, userIdentifier) }, includeDeletedAccounts).FirstOrDefault();
        }

        /// <summary>
        /// The account whose home folder is the given folder.
        /// </summary>
        public static Account GetAccountByFolderID(string folderId)
        {
            if (string.IsNullOrEmpty(folderId))
            {
                return null;
            }
            return new ORM<Account>().Fetch(new WhereCondition[] { new FieldWhereCondition("home_folder_id", QueryMatchType.Equals, folderId) { FieldConverter = new KeyFieldConverter() } }).FirstOrDefault();
        }

        public Account GetCurrentAccount(AbstractUserContext userContext)
        {
            return userContext.GetAccount();
        }

        public string GetCurrentAccountID(AbstractUserContext userContext)
        {
            return userContext.GetAccount()?.AccountID;
        }

        /// <summary>
        /// Sorts the ids into the accounts and the groups they name; ids that are neither are
        /// returned as BadIds.
        /// </summary>
        public AccountAndGroupsReturn GetAccountAndGroupInfo(AbstractUserContext userContext, string[] id)
        {
            List<Account> accounts = new List<Account>();
            List<Group> groups = new List<Group>();
            List<string> badIds = new List<string>();
            ORM<Group> groupOrm = new ORM<Group>();
            foreach (string each in id ?? new string[0])
            {
                Account account = orm.Fetch(each);
                if (account != null)
                {
                    accounts.Add(account);
                    continue;
                }
                Group group = groupOrm.Fetch(each);
                if (group != null)
                {
                    groups.Add(group);
                    continue;
                }
                badIds.Add(each);
            }
            return new AccountAndGroupsReturn
            {
                AccountsInfo = accounts.ToArray(),
                GroupInfo = groups.ToArray(),
                BadIds = badIds.ToArray()
            };
        }

        /// <summary>
        /// True for the system account and members of the administrators group.
        /// </summary>
        public static bool IsAdmin(string accountId)
        {
            if (accountId == Account.SystemAccountID)
            {
                return true;
            }
            Account account = new ORM<Account>().Fetch(accountId);
            return account != null && account.IsAdministrator();
        }

        #endregion

        #region Adding and updating

        /// <summary>
        /// Stores a new account with the given groups and password and gives it its home folder;
        /// returns its id. An email address already in use is refused.
        /// </summary>
        public string AddNewAccount(AbstractUserContext userContext, Account account, Group[] memberOf, string password)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            if (ExistsByEmail(userContext, account.EmailAddress))
            {
                throw new LoggedException(string.Format("an account with email address '{0}' already exists", account.EmailAddress));
            }
            if (!string.IsNullOrEmpty(password))
            {
                account.SetPassword(password);
            }
            if (memberOf != null)
            {
                account.SetGroups(memberOf);
            }
            log.Debug("adding account '{0}'", account.EmailAddress);
            orm.Store(account);
            if (account.HomeFolderID == null)
            {
                SetupAccountHomeFolder(account);
            }
            return account.AccountID;
        }

        public static string AddNewAccount(AbstractUserContext userContext, Account account)
        {
            return Instance.AddNewAccount(userContext, account, null, null);
        }

        public string UpdateAccount(AbstractUserContext userContext, Account account)
        {
            orm.Store(account);
            return account.AccountID;
        }

        public void SaveWithoutUserContext(Account account)
        {
            orm.Store(account);
        }

        public void SetPassword(AbstractUserContext userContext, string accountId, string newPassword)
        {
            Account account = GetAccountOrThrow(accountId);
            account.SetPassword(newPassword);
            account.LastPasswordResetDate = DateUtilities.Now();
            orm.Store(account);
        }

        public void ActivateAccount(AbstractUserContext userContext, string emailAddress)
        {
            SetActive(userContext, emailAddress, true);
        }

        public void DeactivateAccount(AbstractUserContext userContext, string emailAddress)
        {
            SetActive(userContext, emailAddress, false);
        }

        private void SetActive(AbstractUserContext userContext, string emailAddress, bool isActive)
        {
            Account account = GetByEmail(userContext, emailAddress);
            if (account == null)
            {
                throw new LoggedException(string.Format("account '{0}' was not found", emailAddress));
            }
            account.IsActive = isActive;
            orm.Store(account);
        }

        /// <summary>
        /// Creates the account's home folder under the accounts folder, named after its email
        /// address, and stores the account with it.
        /// </summary>
        public static void SetupAccountHomeFolder(Account account)
        {
            AbstractUserContext systemUser = new SystemUserContext();
            string accountsFolderId = FolderService.Instance.GetSystemFolderID(systemUser, Folder.SystemFolder.Accounts);
            string homeFolderId = FolderService.Instance.CreateSubFolder(systemUser, Guid.NewGuid().ToString(), account.EmailAddress, typeof(PersonFolderBehavior).FullName, accountsFolderId);
            account.HomeFolderID = homeFolderId;
            new ORM<Account>().Store(account);
        }

        #endregion

        #region Groups and rights

        public void AddAccountToGroups(AbstractUserContext userContext, String accountId, String[] groupIds)
        {
            Account account = GetAccountOrThrow(accountId);
            string[] current = Account.GetGroupsForAccount(accountId, false).Select(g => g.GroupId).ToArray();
            SetGroups(account, current.Union(groupIds ?? new string[0]).ToArray());
        }

        public void SetAccountGroups(AbstractUserContext userContext, string accountId, string[] groupsIds)
        {
            SetGroups(GetAccountOrThrow(accountId), groupsIds ?? new string[0]);
        }

        public void RemoveAccountFromGroup(AbstractUserContext userContext, string accountId, string groupId)
        {
            Account.RemoveAccountGroupJoin(accountId, groupId);
        }

        private void SetGroups(Account account, string[] groupIds)
        {
            Group[] groups = groupIds.Length == 0 ? new Group[0] : new ORM<Group>().Fetch(groupIds);
            account.SetGroups(groups);
            orm.Store(account);
        }

        /// <summary>
        /// Takes the module rights of the given class away from the account.
        /// </summary>
        public void RemoveModuleRights(AbstractUserContext userContext, string accountId, string moduleRightsClassName)
        {
            Account account = GetAccountOrThrow(accountId);
            account.Rights = (account.Rights ?? new AbstractModuleRights[0])
                .Where(r => r.GetType().FullName != moduleRightsClassName && r.GetType().Name != moduleRightsClassName)
                .ToArray();
            orm.Store(account);
        }

        #endregion

        #region Culture

        public static CultureInfo GetUserCulture(AbstractUserContext userContext)
        {
            return userContext.GetUserCulture();
        }

        /// <summary>
        /// Sets the culture of the calling user's account.
        /// </summary>
        public static void SetCulture(AbstractUserContext userContext, string cultureName)
        {
            Account account = userContext.GetAccount();
            account.UserCulture = cultureName;
            new ORM<Account>().Store(account);
        }

        #endregion

        private Account GetAccountOrThrow(string accountId)
        {
            Account account = orm.Fetch(accountId);
            if (account == null)
            {
                throw new EntityNotFoundException(string.Format("account '{0}' was not found", accountId)) { EntityTypeName = typeof(Account).FullName, EntityID = accountId };
            }
            return account;
        }
    }
}
