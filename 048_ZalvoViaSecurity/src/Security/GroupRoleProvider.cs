/*
 * Serves ASP.NET role queries from groups. A role name is a group's EntityName and a user is
 * identified by email address. Only lookups reach the services; the methods that change roles, and
 * ApplicationName, throw NotImplementedException. Every lookup passes the UserContext property to
 * the account and group services, so the caller must set it before querying. Both service clients
 * are created on first use and reused for the lifetime of the provider instance.
 */
using System;
using System.Linq;
using System.Web.Security;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Accounts;

namespace ZalvoVia.Security.Security
{
    public class GroupRoleProvider : RoleProvider
    {
        #region Fields
        /// <summary>
        /// Lazy&lt;T&gt; with the default mode builds each client at most once, even when threads
        /// race on Value.
        /// </summary>
        private Lazy<AccountServiceClient> _accountService = new Lazy<AccountServiceClient>(() => new AccountServiceClient());
        private Lazy<GroupServiceClient> _groupService = new Lazy<GroupServiceClient>(() => new GroupServiceClient());
        protected static TorveNor.Log log = new TorveNor.Log(typeof(GroupRoleProvider));
        #endregion

        #region Properties
        /// <summary>
        /// Passed unchanged to every service call, and nothing in this class assigns it.
        /// </summary>
        public AbstractUserContext UserContext
        {
            get;
            set;
        }
        #endregion

        #region Methods
        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            throw new NotImplementedException();
        }

        public override string ApplicationName
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override void CreateRole(string roleName)
        {
            throw new NotImplementedException();
        }

        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            throw new NotImplementedException();
        }

        public override string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            throw new NotImplementedException();
        }

        public override string[] GetAllRoles()
        {
            // A null result from the service becomes an empty array, so callers never receive
            // null.
            var groups = _groupService.Value.GetAll(UserContext);
            if (groups == null)
                return new string[0];
            return groups.Select(g => g.EntityName).ToArray();
        }

        public override string[] GetRolesForUser(string username)
        {
            if (String.IsNullOrWhiteSpace(username))
                throw new ArgumentException("username");
            var uc = UserContext;
            // The username is looked up as an email address; a null account yields no roles.
            Account acc = _accountService.Value.GetByEmail(uc, username);
            if (acc == null)
                return new string[0];
            // A null or empty group list both give an empty array. Otherwise the roles are the
            // group names, in the order the service returned them.
            Group[] groups = _groupService.Value.GetGroupsForAccount(uc, acc.AccountID);
            if (groups != null && groups.Length > 0)
                return groups.Select(g => g.EntityName).ToArray();

            return new string[0];
        }

        public override string[] GetUsersInRole(string roleName)
        {
            if (String.IsNullOrWhiteSpace(roleName))
                throw new ArgumentException("roleName");
            var uc = UserContext;
            // An unknown role throws ArgumentException instead of returning an empty list, unlike
            // GetRolesForUser for an unknown user.
            Group group = _groupService.Value.GetByGroupName(uc, roleName);
            if (group == null)
                throw new ArgumentException("roleName");

            Account[] accounts = _groupService.Value.GetAccountsForGroup(uc, group.GroupId);
            // Members are reported by email address, the same form GetRolesForUser accepts as a
            // username.
            return accounts.Select(a => a.EmailAddress).ToArray();
        }

        public override bool IsUserInRole(string username, string roleName)
        {
            if (String.IsNullOrWhiteSpace(username))
                throw new ArgumentException("username");
            if (String.IsNullOrWhiteSpace(roleName))
                throw new ArgumentException("roleName");

            // Reuses GetRolesForUser, so this costs one account lookup and one group lookup.
            // Contains compares with default string equality, which is case-sensitive.
            return GetRolesForUser(username).Contains(roleName);
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            throw new NotImplementedException();
        }

        public override bool RoleExists(string roleName)
        {
            if (String.IsNullOrWhiteSpace(roleName))
                throw new ArgumentException("roleName");
            var uc = UserContext;
            Group[] groups = _groupService.Value.GetAll(uc);
            if (groups == null)
                return false;
            // String.Equals is ordinal and case-sensitive, so "Admins" does not match a group
            // named "admins".
            return groups.Any(g => String.Equals(g.EntityName, roleName));
        }

        #endregion
    }
}
