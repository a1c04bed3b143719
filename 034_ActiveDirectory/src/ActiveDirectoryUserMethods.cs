/*
 * Directory operations on users. The instance methods change one account through a DirectoryEntry
 * opened on the given path under the caller's own security context. The static methods search with
 * a DirectorySearcher the caller has prepared; each one sets its Filter and adds to its
 * PropertiesToLoad, and these changes stay on the searcher. GetAllUsersInGroup reads a group's
 * member attribute one numbered range at a time and binds to each member with the settings'
 * credentials to build its ADUser.
 */
using System;
using System.DirectoryServices;
using System.Collections.Generic;

namespace ActiveDirectory
{
    public class ActiveDirectoryUserMethods
    {
        /// <summary>
        /// The directory names ranged values with this prefix, as in member;range=0-1499, or
        /// member;range=1500-* for the last part.
        /// </summary>
        private const string MEMBER_RANGE_PREFIX = "member;range=";

        public void Enable(string userDn)
        {
            // Only the error code named in the catch filter is swallowed; other directory errors
            // reach the caller.
            try
            {
                DirectoryEntry de = new DirectoryEntry(userDn);
                // Clearing bit 0x2 keeps every other flag: 514 (0x202) becomes 512 (0x200), and an
                // account that is already enabled is left unchanged.
                int userAccountControl = (int)de.Properties["userAccountControl"].Value;
                de.Properties["userAccountControl"].Value = userAccountControl & ~0x2;
                de.CommitChanges();
                de.Close();
            }
            catch (DirectoryServicesCOMException ex) when (ex.ErrorCode == unchecked((int)0x80072030)) { } //dont freak out if users doesn't exist
        }

        public void Disable(string userDn)
        {
            try
            {
                DirectoryEntry de = new DirectoryEntry(userDn);
                int userAccountControl = (int)de.Properties["userAccountControl"].Value;
                // Setting bit 0x2 disables the account: 512 becomes 514, and an account that is
                // already disabled keeps 514.
                de.Properties["userAccountControl"].Value = userAccountControl | 0x2;
                de.CommitChanges();
                de.Close();
            }
            catch (DirectoryServicesCOMException ex) when (ex.ErrorCode == unchecked((int)0x80072030)) { } //dont freak out if users doesn't exist

        }

        public void Unlock(string userDn)
        //To reset the lockoutTime and unlock the account
        {
            try
            {
                // Unlike Enable and Disable, this method swallows every
                // DirectoryServicesCOMException, so a failed unlock gives no signal.
                DirectoryEntry de = new DirectoryEntry(userDn);
                de.Properties["LockOutTime"].Value = 0;
                //0 unlocks the account
                de.CommitChanges();
                de.Close();
            }
            catch (DirectoryServicesCOMException) { } //dont freak out if users doesn't exist
        }

        public void ResetPassword(string userDn, string password)
        {
            DirectoryEntry uEntry = new DirectoryEntry(userDn);
            // SetPassword is invoked through ADSI on the bound entry, and then the lockout time is
            // cleared and committed. Nothing is caught, so a rejected password or a missing user
            // throws to the caller.
            uEntry.Invoke("SetPassword", new object[] { password });
            uEntry.Properties["LockOutTime"].Value = 0;
            //unlock account
            uEntry.CommitChanges();
            uEntry.Close();
        }

        public static ADUser[] SearchUserByName(DirectorySearcher searcher, string userName)
        {
            List<ADUser> users = new List<ADUser>();

            // anr is ambiguous name resolution, so the escaped term is matched against several
            // naming attributes rather than one.
            searcher.Filter = string.Format("(&(objectCategory=person)(anr={0}))", EscapeFilterValue(userName));
            SetupSearcherPropertiesForUser(searcher);
            using var result = searcher.FindAll();

            foreach (SearchResult r in result)
            {
                users.Add(new ADUser(r));
            }
            return users.ToArray();
        }

        public static ADUser[] SearchUsersByProperty(DirectorySearcher searcher, string propertyName,
            string propertyValue)
        {
            List<ADUser> users = new List<ADUser>();

            // propertyName goes into the filter as given and must be a valid attribute name; only
            // the value is escaped.
            searcher.Filter = string.Format("(&(objectCategory=person)({0}={1}))", propertyName, EscapeFilterValue(propertyValue));
            SetupSearcherPropertiesForUser(searcher);

            using var result = searcher.FindAll();

            foreach (SearchResult r in result)
            {
                users.Add(new ADUser(r));
            }

            return users.ToArray();
        }

        /// <summary>
        /// Backslash is replaced first so that the backslashes added by later replacements are not
        /// escaped again: a(b) becomes a\28b\29. An asterisk is left alone and still acts as a
        /// wildcard, and null or empty input comes back unchanged.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            return value.Replace("\\", "\\5c").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
        }

        /// <summary>
        /// Must run before FindAll, since a SearchResult carries only the attributes that were
        /// requested; a field added to ADUser's search constructor needs its name here as well.
        /// </summary>
        internal static void SetupSearcherPropertiesForUser(DirectorySearcher searcher)
        {
            searcher.PropertiesToLoad.Add("givenname");
            searcher.PropertiesToLoad.Add("samaccountname");
            searcher.PropertiesToLoad.Add("cn");
            searcher.PropertiesToLoad.Add("pwdlastset");
            searcher.PropertiesToLoad.Add("whencreated");
            searcher.PropertiesToLoad.Add("badpwdcount");
            searcher.PropertiesToLoad.Add("displayname");
            searcher.PropertiesToLoad.Add("lastlogon");
            searcher.PropertiesToLoad.Add("samaccounttype");
            searcher.PropertiesToLoad.Add("countrycode");
            searcher.PropertiesToLoad.Add("objectguid");
            searcher.PropertiesToLoad.Add("usnchanged");
            searcher.PropertiesToLoad.Add("whenchanged");
            searcher.PropertiesToLoad.Add("name");
            searcher.PropertiesToLoad.Add("mail");
            searcher.PropertiesToLoad.Add("objectsid");
            searcher.PropertiesToLoad.Add("logoncount");
            searcher.PropertiesToLoad.Add("badpasswordtime");
            searcher.PropertiesToLoad.Add("accountexpires");
            searcher.PropertiesToLoad.Add("primarygroupid");
            searcher.PropertiesToLoad.Add("objectcategory");
            searcher.PropertiesToLoad.Add("userprincipalname");
            searcher.PropertiesToLoad.Add("useraccountcontrol");
            searcher.PropertiesToLoad.Add("dscorepropagationdata");
            searcher.PropertiesToLoad.Add("distinguishedname");
            searcher.PropertiesToLoad.Add("objectclass");
            searcher.PropertiesToLoad.Add("usncreated");
            searcher.PropertiesToLoad.Add("adspath");
            searcher.PropertiesToLoad.Add("lastlogoff");
            searcher.PropertiesToLoad.Add("instancetype");
            searcher.PropertiesToLoad.Add("codepage");
        }

        /// <summary>
        /// The match-all filter relies on the searcher being built from the group, so the results
        /// carry the requested range of member values, and members from every result are merged
        /// into one list. start and end go into the range text as given: 0 and 1500 ask for
        /// member;range=0-1500.
        /// </summary>
        public static ADUserResultWithRange GetAllUsersInGroup(DirectorySearcher searcher, ADStepSettings settings, int start, int end)
        {
            ADUserResultWithRange ResultWithRange = new ADUserResultWithRange();
            ResultWithRange.EndOfListFound = false;

            List<ADUser> users = new List<ADUser>();
            searcher.Filter = "(objectCategory=*)";
            SetupSearcherPropertiesForUser(searcher);
            searcher.PropertiesToLoad.Add(string.Format("{0}{1}-{2}", MEMBER_RANGE_PREFIX, start, end));
            using var result = searcher.FindAll();
            foreach (SearchResult r in result)
            {
                foreach (string propertyName in r.Properties.PropertyNames)
                {
                    if (propertyName.StartsWith(MEMBER_RANGE_PREFIX))
                    {
                        // A name ending in * marks the last part of the list; in that case
                        // EndIndex and NextIndex keep their default of 0.
                        if (propertyName.EndsWith("*"))
                        {
                            ResultWithRange.EndOfListFound = true;
                        }
                        else
                        {
                            int endIndex = -1;
                            // For "member;range=0-1499" this yields 1499, so NextIndex becomes
                            // 1500; if parsing fails endIndex is 0 and NextIndex 1.
                            int.TryParse(propertyName.Substring(propertyName.LastIndexOf("-") + 1), out endIndex);
                            ResultWithRange.EndIndex = endIndex;
                            ResultWithRange.NextIndex = endIndex + 1;
                        }
                        foreach (string user in r.Properties[propertyName])
                        {
                            // Each value is a member's distinguished name. A new entry is bound
                            // for each member with the settings' credentials, so a page of 1500
                            // members means 1500 binds, and a member that is not a user still
                            // becomes an ADUser.
                            DirectoryEntry userEntry = new DirectoryEntry("LDAP://" + settings.ServerIPorName + "/" + user, settings.User, settings.Password);
                            users.Add(new ADUser(userEntry));
                        }
                    }
                }
            }

            ResultWithRange.Users = users.ToArray();
            return ResultWithRange;
        }
    }
}
