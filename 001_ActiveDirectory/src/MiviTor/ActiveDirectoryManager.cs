using System;
using System.Collections.Generic;
using System.Text;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties;
using System.DirectoryServices;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties.Attributes;
using TorveNor;
using System.Net.NetworkInformation;

namespace MiviTor
{
    [AutoRegisterMethodsOnClass(true, new[] { "Integration", "Active Directory" }, RegisterForAgents = true)]
    public class ActiveDirectoryManager
    {
        // Selects which search filter GetObjectDistinguishedName builds; only User, Group and
        // Computer have a filter case there.
        public enum ADObjectType
        {
            User,
            Group,
            Computer,
            OrganizationalUnit
        }

        private static string domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;

        // These names are shared by the PropertyClassification attributes on every credentials
        // parameter below, so every step passes the identical node path and the indexes 0, 1 and 2
        // for its user name, password and server address.
        private const string PROPERTY_NODE_ROOT = "Inputs";
        private const string PROPERTY_NODE_LDAP_SETTINGS = "LDAP Server Settings";
        private const string INPUT_NAME_SYSTEM_USER_NAME = "System User Name";
        private const string INPUT_NAME_SYSTEM_PASSWORD = "System Password";
        private const string INPUT_NAME_LDAP_SERVER_ADDRESS = "LDAP Server Address";

        // Creates an enabled user under the base path or under ouPath; the object is written
        // twice, first with only its names and a disabled, password-optional flag value, then with
        // profile attributes, its password and normal flags.
        public static void CreateUserAdvanced(
            string ouPath, 
            string loginName, 
            string userPassword, 
            string email, 
            string firstName, 
            string lastName, 
            string department,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string systemUserName,
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            [PasswordText]
            string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string ldapServerAddress)
        {
            var ldapPathwOutUser = ConvertLdapServerAddressToBaseLdapPath(ldapServerAddress);
            DirectoryEntry ldapRootEntry = new DirectoryEntry(ldapPathwOutUser, systemUserName, systemPassword);
            DirectoryEntry ouEntry = ldapRootEntry;
            if (!string.IsNullOrEmpty(ouPath))
            {
                // ouPath is a relative name looked up among the base entry's children, for example
                // OU=Staff; when it is empty the user is created directly under the base entry.
                ouEntry = ldapRootEntry.Children.Find(ouPath);
            }
            // The login name doubles as the CN, so jdoe is created as CN=jdoe in the chosen
            // container; nothing reaches the server until CommitChanges.
            DirectoryEntry ouEntryForUser = ouEntry.Children.Add(("CN=" + loginName), "user");
            ouEntryForUser.Properties["samAccountName"].Value = loginName;
            // userPrincipalName receives the bare login name, with no @ suffix added.
            ouEntryForUser.Properties["userPrincipalName"].Value = loginName;
            // 546 is 0x222, NORMAL_ACCOUNT (0x200) plus PASSWD_NOTREQD (0x20) plus ACCOUNTDISABLE
            // (0x2), so the account can be committed before any password exists and stays
            // disabled until the password has been set.
            ouEntryForUser.Properties["userAccountControl"].Value = 546;
            // This first commit creates the object; SetPassword below works on an existing object,
            // so the password and the final flag value must follow it.
            ouEntryForUser.CommitChanges();
            ouEntryForUser.Properties["givenname"].Value = firstName;
            ouEntryForUser.Properties["sn"].Value = lastName;
            ouEntryForUser.Properties["displayName"].Value = firstName + " " + lastName;
            ouEntryForUser.Properties["mail"].Value = email;
            ouEntryForUser.Properties["Department"].Value = department;
            // Calls the native SetPassword method through Invoke with the new password as its
            // single argument.
            ouEntryForUser.Invoke("SetPassword", new object[] { userPassword });
            // 512 is NORMAL_ACCOUNT alone, so this clears both the disabled and the
            // password-optional bits set at creation; the second commit writes it together with
            // the profile attributes.
            ouEntryForUser.Properties["userAccountControl"].Value = 512;
            ouEntryForUser.CommitChanges();
            ouEntry.Close();
            ouEntryForUser.Close();
        }


        public static void DeleteUser(string loginName,[PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string systemUserName,
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            [PasswordText]
            string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string ldapServerAddress)
        {
            // The user is located by sAMAccountName anywhere under the base path; an empty result
            // means no match and leads to the exception below.
            var userDn = GetObjectDistinguishedName(ADObjectType.User, loginName, systemUserName, systemPassword, ldapServerAddress);
            if (!string.IsNullOrEmpty(userDn))
            {
                var entryToDelete = new DirectoryEntry(userDn, systemUserName, systemPassword);
                // Deletion goes through the parent container, which holds the child collection,
                // and is followed by a commit on the parent.
                var parentEntry = entryToDelete.Parent;
                parentEntry.Children.Remove(entryToDelete);
                parentEntry.CommitChanges();
            }
            else
            {
                throw new Exception(string.Format("Unable to find user with login name: '{0}' in the AD", loginName));
            }
        }

        public static bool UserExists(string loginName,[PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string systemUserName,
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            [PasswordText]
            string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string ldapServerAddress)
        {
            // Unlike the other user steps, this searches directly and returns a bool instead of
            // throwing when no account matches.
            var directoryEntry = new DirectoryEntry(ConvertLdapServerAddressToBaseLdapPath(ldapServerAddress), systemUserName, systemPassword);
            var directorySearcher = new DirectorySearcher(directoryEntry)
            {
                SearchScope = SearchScope.Subtree,
                Filter = "(&(objectClass=User)(sAMAccountName=" + EscapeLdapFilterValue(loginName) + "))"
            };
            // FindOne returns null when nothing matches, so only a found account yields true;
            // several matches still give true.
            var result = directorySearcher.FindOne();
            return result != null;
        }

        public static void EnableUser(string loginName,[PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string systemUserName,
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            [PasswordText]
            string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string ldapServerAddress)
        {

            var userDn = GetObjectDistinguishedName(ADObjectType.User, loginName, systemUserName, systemPassword, ldapServerAddress);
            if (!string.IsNullOrEmpty(userDn))
            {
                var userEntry = new DirectoryEntry(userDn, systemUserName, systemPassword);
                // userAccountControl is read as an int and treated as a bit set, so only the
                // disable bit changes and every other flag is kept.
                var val = (int) userEntry.Properties["userAccountControl"].Value;
                // Clearing bit 0x2 enables the account, for example 514 becomes 512; a value
                // without that bit is written back unchanged.
                userEntry.Properties["userAccountControl"].Value = val & ~0x2;
                userEntry.CommitChanges();
                userEntry.Close();

            }
            else
            {
                throw new Exception(string.Format("Unable to find user with login name: '{0}' in the AD", loginName));
            }
        }
        public static void DisableUser(string loginName, [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string systemUserName,
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            [PasswordText]
            string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string ldapServerAddress)
        {
            var userDn = GetObjectDistinguishedName(ADObjectType.User, loginName, systemUserName, systemPassword, ldapServerAddress);
            if (!string.IsNullOrEmpty(userDn))
            {
                var userEntry = new DirectoryEntry(userDn, systemUserName, systemPassword);
                var val = (int) userEntry.Properties["userAccountControl"].Value;
                // Setting bit 0x2 disables the account, for example 512 becomes 514; an already
                // disabled account keeps its value.
                userEntry.Properties["userAccountControl"].Value = val | 0x2;
                userEntry.CommitChanges();
                userEntry.Close();
            }
            else
            {
                throw new Exception(string.Format("Unable to find user with login name: '{0}' in the AD", loginName));
            }
        }

        public static void UnlockUser(string loginName,[PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string systemUserName,
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            [PasswordText]
            string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string ldapServerAddress)
        {
            var userDn = GetObjectDistinguishedName(ADObjectType.User, loginName, systemUserName, systemPassword, ldapServerAddress);
            if (!string.IsNullOrEmpty(userDn))
            {
                var userEntry = new DirectoryEntry(userDn, systemUserName, systemPassword);
                // Writing 0 to lockoutTime clears an existing lockout; an account that is not
                // locked simply keeps the value 0.
                userEntry.Properties["LockOutTime"].Value = 0; //unlock account
                userEntry.CommitChanges();
                userEntry.Close();
            }
            else
            {
                throw new Exception(string.Format("Unable to find user with login name: '{0}' in the AD", loginName));
            }
        }

        public static void UpdateUser(string loginName, string email, string firstName, string lastName, string department,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string systemUserName,
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            [PasswordText]
            string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string ldapServerAddress)
        {
            var userDn = GetObjectDistinguishedName(ADObjectType.User, loginName, systemUserName, systemPassword, ldapServerAddress);
            if (!string.IsNullOrEmpty(userDn))
            {
                var userEntry = new DirectoryEntry(userDn, systemUserName, systemPassword);

                // Overwrites given name, surname, display name, mail and department in one commit;
                // displayName is rebuilt from the two name parts, so Ann and Lee give Ann Lee.
                userEntry.Properties["givenname"].Value = firstName;
                userEntry.Properties["sn"].Value = lastName;
                userEntry.Properties["displayName"].Value = firstName + " " + lastName;
                userEntry.Properties["mail"].Value = email;
                userEntry.Properties["Department"].Value = department;
                userEntry.CommitChanges();
                userEntry.Close();
            }
            else
            {
                throw new Exception(string.Format("Unable to find user with login name: '{0}' in the AD", loginName));
            }
        }

        public static void AddUserToGroup(string loginName, string groupName,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string systemUserName,
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            [PasswordText]
            string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string ldapServerAddress)
        {
            // Both lookups run before any change, so a missing user or group throws without
            // touching membership.
            var userDn = GetObjectDistinguishedName(ADObjectType.User, loginName, systemUserName, systemPassword, ldapServerAddress);
            if (string.IsNullOrEmpty(userDn))
            {
                throw (new Exception(string.Format("Unable to find user with login name: '{0}' in the AD", loginName)));
            }
            var groupDn = GetObjectDistinguishedName(ADObjectType.Group, groupName, systemUserName, systemPassword, ldapServerAddress);
            if (string.IsNullOrEmpty(groupDn))
            {
                throw (new Exception(string.Format("Unable to find group with name: '{0}' in the AD", groupName)));
            }
            var groupEntry = new DirectoryEntry(groupDn, systemUserName, systemPassword);
            groupEntry.Invoke("Add", new object[] { userDn });
            groupEntry.CommitChanges();
            groupEntry.Close();
        }

        public static void RemoveUserFromGroup(string loginName, string groupName,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string systemUserName,
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            [PasswordText]
            string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string ldapServerAddress)
        {
            var userDn = GetObjectDistinguishedName(ADObjectType.User, loginName, systemUserName, systemPassword, ldapServerAddress);
            if (string.IsNullOrEmpty(userDn))
            {
                throw (new Exception(string.Format("Unable to find user with login name: '{0}' in the AD", loginName)));
            }
            var groupDn = GetObjectDistinguishedName(ADObjectType.Group, groupName, systemUserName, systemPassword, ldapServerAddress);
            if (string.IsNullOrEmpty(groupDn))
            {
                throw (new Exception(string.Format("Unable to find group with name: '{0}' in the AD", groupName)));
            }
            var groupEntry = new DirectoryEntry(groupDn, systemUserName, systemPassword);
            // Mirrors AddUserToGroup with the native Remove method and the same full user path.
            groupEntry.Invoke("Remove", new object[] { userDn });
            groupEntry.CommitChanges();
            groupEntry.Close();
        }

        // Returns the sAMAccountName of each group under ouPath, or under the base path when
        // ouPath is empty.
        public static string[] GetGroupsList(
            string ouPath,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string systemUserName,
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            [PasswordText]
            string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string ldapServerAddress)
        {
            var returnList = new List<string>();
            var ldapRootEntry = new DirectoryEntry(ConvertLdapServerAddressToBaseLdapPath(ldapServerAddress), systemUserName, systemPassword);
            var ouEntryToSearch = ldapRootEntry;
            if (!string.IsNullOrEmpty(ouPath))
            {
                ouEntryToSearch = ldapRootEntry.Children.Find(ouPath);
            }
            // A non-zero PageSize turns on paged searching, so results beyond the server's
            // per-query size limit still arrive page by page; the default subtree scope covers
            // nested containers.
            var groupsSearcher = new DirectorySearcher
            {
                SearchRoot = ouEntryToSearch,
                Filter = "(&(objectCategory=group))",
                PageSize = 20000
            };
            // The using statement covers the whole if and loop, so the result collection is
            // disposed only after every name has been copied out.
            using (var groups = groupsSearcher.FindAll())
            if (groups != null)
                for (int i = 0; i < groups.Count; i++)
                {
                    // Only groups with exactly one sAMAccountName value are listed; the as-cast
                    // adds null for a value that is not a string.
                    if (groups[i].Properties["samAccountName"] != null && groups[i].Properties["samAccountName"].Count == 1)
                    {
                        returnList.Add(groups[i].Properties["samAccountName"][0] as string);
                    }
                }
            return returnList.ToArray();
        }

        public static void AddGroup(string name, string ouPath,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string systemUserName,
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            [PasswordText]
            string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string ldapServerAddress)
        {
            // Resolves the container the same way as GetGroupsList, then refuses to create a group
            // whose CN path already exists there.
            var ldapCompleteServerAddress = ConvertLdapServerAddressToBaseLdapPath(ldapServerAddress);
            var ldapRootEntry = new DirectoryEntry(ldapCompleteServerAddress, systemUserName, systemPassword);
            var ouEntryToSearch = ldapRootEntry;
            if (!string.IsNullOrEmpty(ouPath))
            {
                ouEntryToSearch = ldapRootEntry.Children.Find(ouPath);
            }
            var groupPath = GetChildLdapPath(ouEntryToSearch, "CN=" + name);
            var groupExists = LdapPathExists(groupPath,systemUserName,systemPassword);
            if (!groupExists)
            {
                var groupEntry = ouEntryToSearch.Children.Add(("CN=" + name), "group");
                // sAMAccountName is set to the same name as the CN, so the two stay equal for
                // groups created here.
                groupEntry.Properties["samAccountName"].Value = name;
                groupEntry.CommitChanges();
            }
            else
            {
                throw new Exception(string.Format("Group with name '{0}' already exists", name));
            }
        }

        public static void RemoveGroup(string name, string ouPath,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string systemUserName,
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            [PasswordText]
            string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string ldapServerAddress)
        {
            var ldapCompleteServerAddress = ConvertLdapServerAddressToBaseLdapPath(ldapServerAddress);
            var ldapRootEntry = new DirectoryEntry(ldapCompleteServerAddress, systemUserName, systemPassword);
            var ouEntryToSearch = ldapRootEntry;
            if (!string.IsNullOrEmpty(ouPath))
            {
                ouEntryToSearch = ldapRootEntry.Children.Find(ouPath);
            }
            var groupPath = GetChildLdapPath(ouEntryToSearch, "CN=" + name);
            // The existence check uses the same built path as AddGroup, so the group must sit
            // directly in the chosen container; one held elsewhere is reported as missing.
            if (LdapPathExists(groupPath,systemUserName,systemPassword))
            {
                var groupEntry = new DirectoryEntry(groupPath, systemUserName, systemPassword);
                // The group is removed through the container that holds it.
                ouEntryToSearch.Children.Remove(groupEntry);
                groupEntry.CommitChanges();
            }
            else
            {
                throw new Exception(string.Format("Unable to find group with name: '{0}' in the AD", name));
            }
        }

        // Finds one object of the given kind below the base path and returns its full path as
        // base/DN, or an empty string when nothing matches; callers test the result with
        // IsNullOrEmpty.
        private static string GetObjectDistinguishedName(ADObjectType objectCls, string objectName,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string systemUserName,
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            [PasswordText]
            string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, new[] { PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS })]
            string ldapServerAddress)
        {
            var returnPath = string.Empty;
            DirectoryEntry entry = null;
            DirectorySearcher searcher = null;
            var ldapCompleteServerAddress = ConvertLdapServerAddressToBaseLdapPath(ldapServerAddress);
            entry = new DirectoryEntry(ldapCompleteServerAddress, systemUserName, systemPassword);
            searcher = new DirectorySearcher(entry);
            var escapedName = EscapeLdapFilterValue(objectName);
            // OrganizationalUnit has no case, so for it the searcher keeps the DirectorySearcher
            // default filter.
            switch (objectCls)
            {
                case ADObjectType.User:
                    // Users match on sAMAccountName, the login name.
                    searcher.Filter = ("(&(objectClass=user)((sAMAccountName=" + escapedName + ")))");
                    break;
                case ADObjectType.Group:
                    // Groups match when cn or dn equals the escaped name, so the membership steps
                    // look groups up by their CN.
                    searcher.Filter = ("(&(objectClass=group)(|(cn=" + escapedName + ")(dn=" + escapedName + ")))");
                    break;
                case ADObjectType.Computer:
                    searcher.Filter = ("(&(objectClass=computer)(|(cn=" + escapedName + ")(dn=" + escapedName + ")))");
                    break;
            }

            // With several matches FindOne returns only the first one the server sends.
            SearchResult result = searcher.FindOne();
            if (result != null)
            {
                var foundEntry = result.GetDirectoryEntry();
                returnPath = string.Format("{0}/{1}", ldapCompleteServerAddress, foundEntry.Properties["distinguishedName"].Value);
            }
            if (entry != null)
            {
                entry.Close();
                entry.Dispose();
            }
            searcher.Dispose();
            return returnPath;
        }

        private static string ConvertLdapServerAddressToBaseLdapPath(string ldapServerAddress)
        {
            if (!ldapServerAddress.StartsWith("LDAP://", StringComparison.InvariantCultureIgnoreCase))
            {
                return string.Format("LDAP://{0}", ldapServerAddress);
            }
            else
            {
                return ldapServerAddress;
            }
        }

        // Same escaping as in ActiveDirectoryMethods: backslash, *, (, ) and NUL become \5c, \2a,
        // \28, \29 and \00, so a*b is searched as a\2ab.
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            var builder = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': builder.Append("\\5c"); break;
                    case '*': builder.Append("\\2a"); break;
                    case '(': builder.Append("\\28"); break;
                    case ')': builder.Append("\\29"); break;
                    case '\0': builder.Append("\\00"); break;
                    default: builder.Append(c); break;
                }
            }
            return builder.ToString();
        }

        // Builds the path of a child object from the parent's server part and distinguished name.
        private static string GetChildLdapPath(DirectoryEntry parent, string rdn)
        {
            var path = parent.Path;
            var start = path.IndexOf("://", StringComparison.Ordinal) + 3;
            var slash = path.IndexOf('/', start);
            var hostPart = slash >= 0 ? path.Substring(0, slash + 1) : (path.IndexOf('=', start) >= 0 ? path.Substring(0, start) : path + "/");
            // Reading the parent's distinguishedName binds the parent entry; with parent DN
            // OU=Sales,DC=example,DC=com and rdn CN=Team the result is the host part followed by
            // CN=Team,OU=Sales,DC=example,DC=com.
            return hostPart + rdn + "," + parent.Properties["distinguishedName"].Value;
        }

        // Returns true when the path binds, false for a missing object, and rethrows other COM
        // failures.
        private static bool LdapPathExists(string ldapPath, string systemUserName,string systemPassword)
        {
            var entry = new DirectoryEntry(ldapPath, systemUserName, systemPassword);
            try
            {
                // Reading NativeObject forces a bind with the given credentials, so a missing
                // object usually surfaces here as a COMException instead of as null.
                if (entry.NativeObject == null)
                {
                    entry.Close();
                    return false;
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // Only this one COM error code is treated as absence and returns false; any other
                // error, including a credential or server failure, is rethrown to the caller.
                if (ex.ErrorCode == -2147016656)
                {
                    entry.Close();
                    return false;
                }
                else
                    throw;
            }

            return true;
        }
    }

}
