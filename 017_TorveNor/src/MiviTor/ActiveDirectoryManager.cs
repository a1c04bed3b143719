using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.DirectoryServices;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace MiviTor
{
    [AutoRegisterMethodsOnClass(true, "Integration", "Microsoft", "Active Directory", RegisterForAgents = true) ]
	public class ActiveDirectoryManager
	{
		/// <summary>
		/// These five names label the three connection parameters of every operation: each
		/// parameter is marked with PropertyClassification, an index of 0, 1 or 2 and the same two
		/// node names, and the password also carries PasswordText.
		/// </summary>
		private const string PROPERTY_NODE_ROOT = "Inputs";
        private const string PROPERTY_NODE_LDAP_SETTINGS = "LDAP Server Settings";
        private const string INPUT_NAME_SYSTEM_USER_NAME = "System User Name";
        private const string INPUT_NAME_SYSTEM_PASSWORD = "System Password";
        private const string INPUT_NAME_LDAP_SERVER_ADDRESS = "LDAP Server Address";

		#region create/delete/search/enumerable/authenticate user and group
        /// <summary>
        /// Creates the user in two commits: the first writes the object with only its login names
        /// and a disabled flag, the second writes the personal attributes, the password and the
        /// enabled flag. An empty or null ouPath puts the user straight under the base path;
        /// otherwise ouPath is looked up as a child of the base entry. The login name serves as CN,
        /// sAMAccountName and userPrincipalName alike.
        /// </summary>
        public static void CreateUserAdvanced(string ouPath, string loginName, string userPassword, string email, string firstName, string lastName, string department,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemUserName,
            [PasswordText]
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string ldapServerAddress)
        {
            string objecGuid = string.Empty;
            //ouPath does not include base path: "dc=serverName", "dc=comName"
            string ldapPath = ConvertLdapServerAddressToBaseLdapPath(ldapServerAddress);

            DirectoryEntry baseDirectoryEntry = new DirectoryEntry(ldapPath, systemUserName, systemPassword);
            DirectoryEntry dirEntry = string.IsNullOrEmpty(ouPath) ? baseDirectoryEntry : baseDirectoryEntry.Children.Find(ouPath);
            DirectoryEntry newUser = dirEntry.Children.Add("CN=" + loginName, "user");
            newUser.Properties["samAccountName"].Value = loginName;
            newUser.Properties["userPrincipalName"].Value = loginName;
            // Sets flags 0x0200, 0x0020 and 0x2 together (0x0200 | 0x0020 | 0x2 = 0x0222), so the
            // account stays disabled until its password has been set.
            newUser.Properties["userAccountControl"].Value = 0x0222;
            // The object must exist in the directory before SetPassword can be invoked on it, so
            // this first commit cannot be merged with the later one.
            newUser.CommitChanges();
            objecGuid = newUser.Guid.ToString();

            newUser.Properties["givenname"].Value = firstName;
            newUser.Properties["sn"].Value = lastName;
            // For example, first name "Ann" and last name "Lee" give the display name "Ann Lee".
            newUser.Properties["displayName"].Value = firstName + " " + lastName;
            newUser.Properties["mail"].Value = email;
            newUser.Properties["Department"].Value = department;

            newUser.Invoke("SetPassword", new object[] { userPassword });
            // Writing 0x0200 alone drops the 0x0020 and 0x2 bits set earlier, so the account is
            // enabled only after SetPassword has succeeded; if SetPassword throws, the user
            // already exists in the directory but stays disabled.
            newUser.Properties["userAccountControl"].Value = 0x0200;
            newUser.CommitChanges();

            dirEntry.Close();
            newUser.Close();
        }

        /// <summary>
        /// Resolves the login name to a full LDAP path, binds to that object and removes it through
        /// its parent's child collection, committing on the parent. A name that matches no user
        /// throws.
        /// </summary>
        public static void DeleteUser(string loginName,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemUserName,
            [PasswordText]
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string ldapServerAddress)
        {
            string distinguishedName = GetObjectDistinguishedName(ADObjectType.User, loginName, systemUserName, systemPassword, ldapServerAddress);
            if (!string.IsNullOrEmpty(distinguishedName))
            {
                DirectoryEntry dirEntry = new DirectoryEntry(distinguishedName, systemUserName, systemPassword);
                DirectoryEntry parentEntry = dirEntry.Parent;
                parentEntry.Children.Remove(dirEntry);
                parentEntry.CommitChanges();
            }
            else
            {
                throw new Exception(string.Format("Unable to find user with login name: '{0}' in the AD", loginName));
            }
        }

        /// <summary>
        /// Returns true when at least one user object anywhere below the base path has the given
        /// sAMAccountName; the name is escaped first, so characters such as * match literally
        /// instead of acting as wildcards.
        /// </summary>
        public static bool UserExists(string loginName,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemUserName,
            [PasswordText]
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string ldapServerAddress)
        {
            string ldapPath = ConvertLdapServerAddressToBaseLdapPath(ldapServerAddress);
            DirectoryEntry baseDirectoryEntry = new DirectoryEntry(ldapPath, systemUserName, systemPassword);
            DirectorySearcher directorySearcher = new DirectorySearcher(baseDirectoryEntry);
            directorySearcher.SearchScope = SearchScope.Subtree;
            directorySearcher.Filter = "(&(objectClass=User)(" + "sAMAccountName" + "=" + EscapeLdapFilterValue(loginName) + "))";

            System.DirectoryServices.SearchResult result = directorySearcher.FindOne();
            if (result != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Clears only the 0x2 bit of userAccountControl and keeps every other bit, e.g. 0x0202
        /// &amp; ~0x2 gives 0x0200. The unboxing cast to int fails if the attribute is missing or
        /// not stored as an int.
        /// </summary>
        public static void EnableUser(string loginName,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemUserName,
            [PasswordText]
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string ldapServerAddress)
        {
            string distinguishedName = GetObjectDistinguishedName(ADObjectType.User, loginName, systemUserName, systemPassword, ldapServerAddress);
            if (!string.IsNullOrEmpty(distinguishedName))
            {
                DirectoryEntry oEntry = new DirectoryEntry(distinguishedName, systemUserName, systemPassword);
                int val = (int)oEntry.Properties["userAccountControl"].Value;
                oEntry.Properties["userAccountControl"].Value = val & ~0x2;
                oEntry.CommitChanges();
                oEntry.Close();
            }
            else
            {
                throw new Exception(string.Format("Unable to find user with login name: '{0}' in the AD", loginName));
            }
        }

        /// <summary>
        /// Sets the 0x2 bit and keeps the others, e.g. 0x0200 | 0x2 gives 0x0202; on an account
        /// that is already disabled the value stays the same.
        /// </summary>
        public static void DisableUser(string loginName,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemUserName,
            [PasswordText]
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string ldapServerAddress)
        {
            string distinguishedName = GetObjectDistinguishedName(ActiveDirectoryManager.ADObjectType.User, loginName, systemUserName, systemPassword, ldapServerAddress);
            if (!string.IsNullOrEmpty(distinguishedName))
            {
                DirectoryEntry oEntry = new DirectoryEntry(distinguishedName, systemUserName, systemPassword);
                int val = (int)oEntry.Properties["userAccountControl"].Value;
                oEntry.Properties["userAccountControl"].Value = val | 0x2;
                oEntry.CommitChanges();
                oEntry.Close();
            }
            else
            {
                throw new Exception(string.Format("Unable to find user with login name: '{0}' in the AD", loginName));
            }
        }

        /// <summary>
        /// Unlocks by writing 0 to LockOutTime; the enabled or disabled state in userAccountControl
        /// is left as it is.
        /// </summary>
        public static void UnlockUser(string loginName,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemUserName,
            [PasswordText]
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string ldapServerAddress)
        {
            string distinguishedName = GetObjectDistinguishedName(ActiveDirectoryManager.ADObjectType.User, loginName, systemUserName, systemPassword, ldapServerAddress);
            if (!string.IsNullOrEmpty(distinguishedName))
            {
                DirectoryEntry oEntry = new DirectoryEntry(distinguishedName, systemUserName, systemPassword);
                int val = (int)oEntry.Properties["userAccountControl"].Value;
                oEntry.Properties["LockOutTime"].Value = 0;
                oEntry.CommitChanges();
                oEntry.Close();
            }
            else
            {
                throw new Exception(string.Format("Unable to find user with login name: '{0}' in the AD", loginName));
            }
        }

        /// <summary>
        /// Overwrites all five attributes at once, so a caller that wants to keep a value must pass
        /// its current one; displayName is rebuilt from first and last name as in
        /// CreateUserAdvanced. The login name itself is not changed.
        /// </summary>
        public static void UpdateUser(string loginName, string email, string firstName, string lastName, string department,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemUserName,
            [PasswordText]
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string ldapServerAddress)
        {
            string distinguishedName = GetObjectDistinguishedName(ActiveDirectoryManager.ADObjectType.User, loginName, systemUserName, systemPassword, ldapServerAddress);
            if (!string.IsNullOrEmpty(distinguishedName))
            {
                DirectoryEntry oEntry = new DirectoryEntry(distinguishedName, systemUserName, systemPassword);

                oEntry.Properties["givenname"].Value = firstName;
                oEntry.Properties["sn"].Value = lastName;
                oEntry.Properties["displayName"].Value = firstName + " " + lastName;
                oEntry.Properties["mail"].Value = email;
                oEntry.Properties["Department"].Value = department;

                oEntry.CommitChanges();
                oEntry.Close();
            }
            else
            {
                throw new Exception(string.Format("Unable to find user with login name: '{0}' in the AD", loginName));
            }
        }

        /// <summary>
        /// Looks up the user first and then the group, so a missing user is reported even when the
        /// group is also missing. The group's Add method receives the user's full LDAP path as
        /// returned by GetObjectDistinguishedName, not a bare distinguished name.
        /// </summary>
        public static void AddUserToGroup(string loginName, string groupName,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemUserName,
            [PasswordText]
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string ldapServerAddress)
        {
            string distinguishedName = GetObjectDistinguishedName(ADObjectType.User, loginName, systemUserName, systemPassword, ldapServerAddress);
            if (string.IsNullOrEmpty(distinguishedName))
            {
                throw new Exception(string.Format("Unable to find user with login name: '{0}' in the AD", loginName));
            }
            string groupDN = GetObjectDistinguishedName(ADObjectType.Group, groupName, systemUserName, systemPassword, ldapServerAddress);
            if (string.IsNullOrEmpty(groupDN))
            {
                throw new Exception(string.Format("Unable to find group with name: '{0}' in the AD", groupName));
            }
            DirectoryEntry dirEntry = new DirectoryEntry(groupDN, systemUserName, systemPassword);
            dirEntry.Invoke("Add", new object[] { distinguishedName });
            dirEntry.CommitChanges();
            dirEntry.Close();
        }

        /// <summary>
        /// Mirrors AddUserToGroup with the group's Remove method; the same lookups, order and
        /// errors apply.
        /// </summary>
        public static void RemoveUserFromGroup(string loginName, string groupName,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemUserName,
            [PasswordText]
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string ldapServerAddress)
        {
            string distinguishedName = GetObjectDistinguishedName(ADObjectType.User, loginName, systemUserName, systemPassword, ldapServerAddress);
            if (string.IsNullOrEmpty(distinguishedName))
            {
                throw new Exception(string.Format("Unable to find user with login name: '{0}' in the AD", loginName));
            }
            string groupDN = GetObjectDistinguishedName(ADObjectType.Group, groupName, systemUserName, systemPassword, ldapServerAddress);
            if (string.IsNullOrEmpty(groupDN))
            {
                throw new Exception(string.Format("Unable to find group with name: '{0}' in the AD", groupName));
            }
            DirectoryEntry dirEntry = new DirectoryEntry(groupDN, systemUserName, systemPassword);
            dirEntry.Invoke("Remove", new object[] { distinguishedName });
            dirEntry.CommitChanges();
            dirEntry.Close();
        }

        /// <summary>
        /// Returns the sAMAccountName of every group at or below ouPath, or below the base path
        /// when ouPath is empty. A group whose sAMAccountName is absent or has more than one value
        /// is left out, and an empty array comes back when nothing matches.
        /// </summary>
        public static string[] GetGroupsList(string ouPath,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemUserName,
            [PasswordText]
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string ldapServerAddress)
        {
            List<string> groupNames = new List<string>();
            //ouPath does not include base path: "dc=serverName", "dc=comName"
            string ldapPath = ConvertLdapServerAddressToBaseLdapPath(ldapServerAddress);

            DirectoryEntry baseDirectoryEntry = new DirectoryEntry(ldapPath, systemUserName, systemPassword);
            DirectoryEntry dirEntry = string.IsNullOrEmpty(ouPath) ? baseDirectoryEntry : baseDirectoryEntry.Children.Find(ouPath);
            DirectorySearcher dirSearcher = new DirectorySearcher();
            dirSearcher.SearchRoot = dirEntry;
            dirSearcher.Filter = "(&(objectCategory=group))";
            // A non-zero page size makes the searcher fetch results in pages, so results beyond a
            // server's per-query size limit are still returned.
            dirSearcher.PageSize = 20000;

            using SearchResultCollection dirSearchResults = dirSearcher.FindAll();
            if (dirSearchResults != null)
            {
                for (int i = 0; i < dirSearchResults.Count; i++)
                {
                    if (dirSearchResults[i].Properties["samAccountName"] != null &&
                        dirSearchResults[i].Properties["samAccountName"].Count == 1)
                        groupNames.Add(dirSearchResults[i].Properties["samAccountName"][0] as string);
                }
            }

            return groupNames.ToArray();
        }

        /// <summary>
        /// Creates a group named CN=name, with the same sAMAccountName, in the container given by
        /// ouPath. The duplicate check only tests that exact path in that container, so a group of
        /// the same name elsewhere does not stop creation.
        /// </summary>
        public static void AddGroup(string name, string ouPath,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemUserName,
            [PasswordText]
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string ldapServerAddress)
        {
            //ouPath does not include base path: "dc=serverName", "dc=comName"
            string ldapPath = ConvertLdapServerAddressToBaseLdapPath(ldapServerAddress);

            DirectoryEntry baseDirectoryEntry = new DirectoryEntry(ldapPath, systemUserName, systemPassword);
            DirectoryEntry dirEntry = string.IsNullOrEmpty(ouPath) ? baseDirectoryEntry : baseDirectoryEntry.Children.Find(ouPath);
            string currentLdapPath = GetChildLdapPath(dirEntry, "CN=" + name);
            if (!LdapPathExists(currentLdapPath, systemUserName, systemPassword))
            {
                DirectoryEntry newGroup = dirEntry.Children.Add("CN=" + name, "group");
                newGroup.Properties["samAccountName"].Value = name;
                newGroup.CommitChanges();
            }
            else
            {
                throw new Exception(string.Format("Group with name '{0}' already exists", name));
            }
        }

        /// <summary>
        /// Removes the group CN=name from the ouPath container, or from the base path when ouPath
        /// is empty, and throws when that exact path does not exist.
        /// </summary>
        public static void RemoveGroup(string name, string ouPath,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemUserName,
            [PasswordText]
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string ldapServerAddress)
        {
            //ouPath does not include base path: "dc=serverName", "dc=comName"
            string ldapPath = ConvertLdapServerAddressToBaseLdapPath(ldapServerAddress);

            DirectoryEntry baseDirectoryEntry = new DirectoryEntry(ldapPath, systemUserName, systemPassword);
            DirectoryEntry dirEntry = string.IsNullOrEmpty(ouPath) ? baseDirectoryEntry : baseDirectoryEntry.Children.Find(ouPath);
            string currentLdapPath = GetChildLdapPath(dirEntry, "CN=" + name);
            if (LdapPathExists(currentLdapPath, systemUserName, systemPassword))
            {
                DirectoryEntry groupDirEntry = new DirectoryEntry(currentLdapPath, systemUserName, systemPassword);
                dirEntry.Children.Remove(groupDirEntry);
                groupDirEntry.CommitChanges();
            }
            else
            {
                throw new Exception(string.Format("Unable to find group with name: '{0}' in the AD", name));
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Chooses the search filter in GetObjectDistinguishedName: users are matched on
        /// sAMAccountName, groups and computers on cn or dn.
        /// </summary>
        public enum ADObjectType
        {
            User,
            Group,
            Computer,
            OrganizationalUnit
        }
        private static string GetObjectDistinguishedName(ADObjectType objectCls, string objectName,
            [PropertyClassification(0, INPUT_NAME_SYSTEM_USER_NAME, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemUserName,
            [PasswordText]
            [PropertyClassification(1, INPUT_NAME_SYSTEM_PASSWORD, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string systemPassword,
            [PropertyClassification(2, INPUT_NAME_LDAP_SERVER_ADDRESS, PROPERTY_NODE_ROOT, PROPERTY_NODE_LDAP_SETTINGS)]string ldapServerAddress)
        {
            string result = string.Empty;
            DirectoryEntry entry = null;
            DirectorySearcher searcher = null;
            string ldapPath = ConvertLdapServerAddressToBaseLdapPath(ldapServerAddress);
            entry = new DirectoryEntry(ldapPath, systemUserName, systemPassword);
            searcher = new DirectorySearcher(entry);
            // The name is escaped before going into any filter so that *, parentheses, backslash
            // and NUL in it are matched literally.
            string escapedName = EscapeLdapFilterValue(objectName);
            switch (objectCls)
            {
                case ADObjectType.User:
                    searcher.Filter = "(&(objectClass=user)((sAMAccountName=" + escapedName + ")))";
                    break;
                case ADObjectType.Group:
                    searcher.Filter = "(&(objectClass=group)(|(cn=" + escapedName + ")(dn=" + escapedName + ")))";
                    break;
                case ADObjectType.Computer:
                    searcher.Filter = "(&(objectClass=computer)(|(cn=" + escapedName + ")(dn=" + escapedName + ")))";
                    break;
            }
            System.DirectoryServices.SearchResult oResult = searcher.FindOne();
            if (oResult != null)
            {
                DirectoryEntry oEntry = oResult.GetDirectoryEntry();
                result = string.Format("{0}/{1}", ldapPath, oEntry.Properties["distinguishedName"].Value);
            }
            if (entry != null)
            {
                entry.Close();
                entry.Dispose();
            }
            searcher.Dispose();
            return result;
        }
        /// <summary>
        /// Replaces each filter metacharacter with a backslash and two hex digits and copies every
        /// other character unchanged, e.g. "a*(b)" becomes "a\2a\28b\29". Null or empty input is
        /// returned as it is.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            StringBuilder escaped = new StringBuilder();
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '\\':
                        escaped.Append("\\5c");
                        break;
                    case '*':
                        escaped.Append("\\2a");
                        break;
                    case '(':
                        escaped.Append("\\28");
                        break;
                    case ')':
                        escaped.Append("\\29");
                        break;
                    case '\0':
                        escaped.Append("\\00");
                        break;
                    default:
                        escaped.Append(ch);
                        break;
                }
            }
            return escaped.ToString();
        }
        private static string ConvertLdapServerAddressToBaseLdapPath(string ldapServerAddress)
        {
            if (!ldapServerAddress.StartsWith("LDAP://", StringComparison.InvariantCultureIgnoreCase))
            {
                return string.Format("LDAP://{0}", ldapServerAddress);
            }
            else
                return ldapServerAddress;
        }
        /// <summary>
        /// Builds the path of a child object from the parent's server part and distinguished name.
        /// </summary>
        private static string GetChildLdapPath(DirectoryEntry parent, string rdn)
        {
            string path = parent.Path;
            int start = path.IndexOf("://", StringComparison.Ordinal) + 3;
            int slash = path.IndexOf('/', start);
            string hostPart = slash >= 0 ? path.Substring(0, slash + 1) : (path.IndexOf('=', start) >= 0 ? path.Substring(0, start) : path + "/");
            // The rdn is joined with a comma to the parent's distinguishedName attribute, which is
            // read from the directory, so the parent entry must be bindable at this point.
            return hostPart + rdn + "," + parent.Properties["distinguishedName"].Value;
        }
        /// <summary>
        /// Forces a bind by reading NativeObject; a null object or a COMException with the error
        /// code tested below counts as absent, and every other COMException is passed on to the
        /// caller.
        /// </summary>
        private static bool LdapPathExists(string ldapPath, string systemUserName, string systemPassword)
        {
            bool exists = true;
            DirectoryEntry entry = new DirectoryEntry(ldapPath, systemUserName, systemPassword);
            try
            {
                if (entry.NativeObject == null)
                {
                    entry.Close();
                    return false;
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (ex.ErrorCode == -2147016656)
                {
                    entry.Close();
                    return false;
                }
                else
                    throw;
            }
            return exists;
        }

        /// <summary>
        /// Holds the domain name reported by the local machine's network configuration, read once
        /// when the class is initialized.
        /// </summary>
        private static string domain = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName;
        #endregion
    }
}
