/*
 * Changes the state of user accounts and runs the user searches behind the step classes. Enable,
 * Disable and Unlock bind a DirectoryEntry from the given path, change one attribute and commit,
 * while ResetPassword sets the password through ADSI before clearing the lockout. The search
 * helpers build an LDAP filter from escaped input, load the attributes that ADUser reads and wrap
 * each hit. GetAllUsersInGroup instead reads a group's member attribute one range at a time and
 * binds each member to build its ADUser.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Text;

namespace ActiveDirectory
{
    public class ActiveDirectoryUserMethods
    {
        /// <summary>
        /// Prefix of the attribute name used to fetch member values in ranges; the server replies
        /// with a key such as "member;range=0-1499" or, for the last chunk, "member;range=1500-*".
        /// </summary>
        private const string MEMBER_RANGE_PREFIX = "member;range=";

        /// <summary>
        /// Enables a user in Active Directory
        /// </summary>
        /// <param name="userDn"> Distinguished name of the user to enable </param>
        public void Enable(string userDn)
        {
            // Directory COM errors are passed on to the caller.
            try
            {
                // Binds with the process's own credentials, since no user name or password is
                // passed.
                DirectoryEntry uEntry = new DirectoryEntry(userDn);
                int userAccountControl = (int)uEntry.Properties["userAccountControl"].Value;
                // Example: 0x202 & ~0x2 = 0x200, and every other flag keeps its value.
                uEntry.Properties["userAccountControl"].Value = userAccountControl & ~0x2; //clear ADS_UF_ACCOUNTDISABLE;
                uEntry.CommitChanges();
                uEntry.Close();
            }
            catch (DirectoryServicesCOMException e)
            {
                throw;
            }
        }

        /// <summary>
        /// Disables a user in Active Directory
        /// </summary>
        /// <param name="userDn"> Distinguished name of the user to disable </param>
        public void Disable(string userDn)
        {
            // The same rethrow as in Enable: directory COM errors reach the caller with their
            // stack intact.
            try
            {
                DirectoryEntry uEntry = new DirectoryEntry(userDn);
                int userAccountControl = (int)uEntry.Properties["userAccountControl"].Value;
                // Example: 0x200 | 0x2 = 0x202; an account that is already disabled stays
                // unchanged.
                uEntry.Properties["userAccountControl"].Value = userAccountControl | 0x2; //ADS_UF_ACCOUNTDISABLE;              
                uEntry.CommitChanges();
                uEntry.Close();
            }
            catch (DirectoryServicesCOMException e)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlocks a locked out user
        /// </summary>
        /// <param name="userDn"> Distinguished name of the user to unlock </param>
        public void Unlock(string userDn)
        {
            try
            {
                DirectoryEntry uEntry = new DirectoryEntry(userDn);
                // A lockout time of 0 marks the account as not locked; badPwdCount is not changed
                // here.
                uEntry.Properties["LockOutTime"].Value = 0; //unlock account
                uEntry.CommitChanges();
                uEntry.Close();
            }
            catch (DirectoryServicesCOMException e)
            {
                throw;
            }
        }

        /// <summary>
        /// Resets a user's password and unlocks the account
        /// </summary>
        /// <param name="userDn">Distinguished name of the user</param>
        /// <param name="password">New password for the user</param>
        public void ResetPassword(string userDn, string password)
        {
            // This method lets exceptions propagate. The unlock is
            // committed after SetPassword has already been applied.
            DirectoryEntry uEntry = new DirectoryEntry(userDn);
            // Invoke runs the ADSI SetPassword method, and errors from it arrive wrapped in a
            // TargetInvocationException.
            uEntry.Invoke("SetPassword", new object[] { password });
            uEntry.Properties["LockOutTime"].Value = 0;//unlock account
            uEntry.CommitChanges();
            uEntry.Close();
        }

        /// <summary>
        /// Uses ambiguous name resolution (anr), which the server matches against several naming
        /// attributes, so one name can return many users; since '*' is not escaped, wildcards pass
        /// through.
        /// </summary>
        public static ADUser[] SearchUserByName(DirectorySearcher searcher, string userName)
        {
            List<ADUser> resultList = new List<ADUser>();
            searcher.Filter = string.Format("(&(objectCategory=person)(anr={0}))", EscapeFilterValue(userName));
            SetupSearcherPropertiesForUser(searcher);
            // The using statement covers the loop, so the collection is disposed only after every
            // ADUser has been built.
            using (SearchResultCollection results = searcher.FindAll())
            foreach (SearchResult r in results)
            {
                resultList.Add(new ADUser(r));
            }
            return resultList.ToArray();
        }

        public static ADUser[] SearchUsersByProperty(DirectorySearcher searcher, string propertyName, string propertyValue)
        {
            // The attribute name goes into the filter unescaped, so it must pass the name check
            // first; "mail" passes, while "mail)(x" throws ArgumentException.
            if (!IsValidAttributeName(propertyName))
                throw new ArgumentException("Invalid attribute name.", nameof(propertyName));
            List<ADUser> resultList = new List<ADUser>();
            searcher.Filter = string.Format("(&(objectCategory=person)({0}={1}))", propertyName, EscapeFilterValue(propertyValue));
            SetupSearcherPropertiesForUser(searcher);
            using (SearchResultCollection results = searcher.FindAll())
            foreach (SearchResult r in results)
            {
                resultList.Add(new ADUser(r));
            }
            return resultList.ToArray();
        }

        public static ADUser[] GetAllUsers(DirectorySearcher searcher)
        {
            List<ADUser> resultList = new List<ADUser>();
            searcher.Filter = string.Format("(&(objectCategory=person)(objectClass=user))");
            SetupSearcherPropertiesForUser(searcher);
            using (SearchResultCollection results = searcher.FindAll())
            foreach (SearchResult r in results)
            {
                resultList.Add(new ADUser(r));
            }
            return resultList.ToArray();
        }

        // An LDAP attribute description: a name or OID, optionally followed by ";option" parts.
        private static bool IsValidAttributeName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            foreach (char c in name)
            {
                // The c < 128 test is needed because char.IsLetterOrDigit also accepts non-ASCII
                // letters; '=' fails, so "member;range=0-10" is rejected.
                if (!(c < 128 && (char.IsLetterOrDigit(c) || c == '-' || c == ';' || c == '.')))
                    return false;
            }
            return true;
        }

        // Escapes characters that would change the structure of an LDAP filter; wildcards are kept.
        internal static string EscapeFilterValue(string value)
        {
            // Null and empty values come back unchanged; string.Format writes null as an empty
            // string, so the value slot in the filter ends up empty.
            if (string.IsNullOrEmpty(value))
                return value;
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    // Each special character becomes a backslash followed by its two-digit hex
                    // code; "a(b)" becomes "a\28b\29".
                    case '\\': sb.Append("\\5c"); break;
                    case '(': sb.Append("\\28"); break;
                    case ')': sb.Append("\\29"); break;
                    case '\0': sb.Append("\\00"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Appends to PropertiesToLoad, so it must run before FindAll. The list covers every
        /// attribute that ADUser's search-result constructor reads, plus name and
        /// dscorepropagationdata.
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
            searcher.PropertiesToLoad.Add("telephoneNumber");
            searcher.PropertiesToLoad.Add("description");
            searcher.PropertiesToLoad.Add("uid");
        }

        /// <summary>
        /// Expects a searcher whose search yields the group entry itself, as ListUsersInGroup
        /// builds it from the group that was found; the objectCategory=* filter matches any object
        /// in that scope.
        /// </summary>
        public static ADUserResultWithRange GetAllUsersInGroup(DirectorySearcher searcher, ADStepSettings settings , int start, int end)
        {
            ADUserResultWithRange result = new ADUserResultWithRange();
            result.EndOfListFound = false;
            List<ADUser> resultList = new List<ADUser>();
            searcher.Filter = string.Format("(objectCategory=*)");
            SetupSearcherPropertiesForUser(searcher);
            // Asks for members start through end, both inclusive; the server may return fewer and
            // names the range it actually sent in the returned key.
            searcher.PropertiesToLoad.Add($"{MEMBER_RANGE_PREFIX}{start}-{end}");
                
            using (SearchResultCollection results = searcher.FindAll())
            foreach (SearchResult r in results)
            {
                // ResultPropertyCollection keys come back in lower case, which matches the
                // lower-case prefix.
                foreach (string propKey in r.Properties.PropertyNames)
                {
                    if (propKey.StartsWith(MEMBER_RANGE_PREFIX))
                    {
                        //Last range of members reached
                        if(propKey.EndsWith("*"))
                        {
                            // For the final chunk, EndIndex and NextIndex keep their default of 0.
                            result.EndOfListFound = true;
                        }
                        else
                        {
                            //Grab end index guide next search 
                            int isEntIdx = -1;
                            // Example: the key "member;range=0-1499" gives EndIndex 1499 and
                            // NextIndex 1500. If parsing fails, TryParse sets the out value to 0
                            // over the -1, giving EndIndex 0 and NextIndex 1.
                            int.TryParse(propKey.Substring(propKey.LastIndexOf("-") + 1), out isEntIdx);
                            result.EndIndex = isEntIdx;
                            result.NextIndex = isEntIdx + 1;
                        }

                        foreach (string dnString in r.Properties[propKey])
                        {
                            // Each value is a member DN. The code builds a path to that DN on the
                            // configured server with the step's credentials, then binds it and
                            // reads it attribute by attribute, so each member costs one bind.
                            // Members that are groups or computers are also wrapped as ADUser.
                            DirectoryEntry de = new DirectoryEntry("LDAP://" + settings.ServerIPorName + "/" + dnString, settings.User, settings.Password);

                            resultList.Add(new ADUser(de));
                        }
                    }
                }
            }
            // If no range key comes back, as for a group with no members, Users is empty,
            // EndOfListFound stays false and both indexes stay 0.
            result.Users = resultList.ToArray();
            return result;
        }
    }
}
