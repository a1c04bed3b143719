/*
 * Serializable connection and sync settings for an Active Directory or OpenLDAP server, used here
 * to check a user's password, build directory searchers and reset passwords. LDAPSchema chooses
 * between the AD and OpenLDAP forms of bind, path and filter in each method. GetSearcher binds
 * with the elevated account, derives the search root through GetPathForDirectoryEntry and loads a
 * fixed list of user attributes; SetUserPassword builds on that searcher. User names are escaped
 * by EscapeLdapFilterValue before they go into a search filter. Credential checks and password
 * resets catch directory errors, log them and report false.
 */
using System;
using System.DirectoryServices;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
    [DataContract]
    public class PortableActiveDirectoryServerRegistation
    {
        /// <summary>
        /// Returns true only when a bind with the given credentials succeeds and finds the user;
        /// every failure, including exceptions, ends in false. syncOption and orgUnits take no part
        /// in the check.
        /// </summary>
        public bool PerformInternalADLDAPAuthentication(string baseLDAPPath, LDAPSchema specifiedSchema, string domainAndUsername, string password, ActiveDirectorySyncOption syncOption, string[] orgUnits)
        {
            try
            {

                var path = String.Format("LDAP://{0}", baseLDAPPath);

                if (domainAndUsername.Contains("\\"))
                    domainAndUsername = domainAndUsername.Split('\\')[1];

                if (specifiedSchema == LDAPSchema.OpenLDAP)
                {
                    // For OpenLDAP the user's distinguished name is needed to bind, so it is read
                    // from the record GetADUserByUID returns for the bare name.
                    var user = ActiveDirectoryQueryUtility.GetADUserByUID(this, domainAndUsername);
                    // With a null user or an empty password nothing is bound and the method falls
                    // through to false; LDAP servers can treat a simple bind with an empty
                    // password as an unauthenticated bind, which would not prove the password.
                    if (user != null && !string.IsNullOrEmpty(password))
                    {
                        var userDistinguishedName = user.DistinguishedName;

                        //Create an DirectoryEntry object with the OUs path, the contextUsername and the contextPassword.
                        DirectoryEntry entry = new DirectoryEntry(path, userDistinguishedName, password);
                        // AuthenticationTypes.None makes this a simple bind with the distinguished
                        // name and password.
                        entry.AuthenticationType = AuthenticationTypes.None;

                        //Create an DirectorySearcher and pass thato object. 
                        DirectorySearcher searcher = new DirectorySearcher(entry);
                        // The search forces the bind; bad credentials raise an exception caught
                        // below, so reaching the return means the bind succeeded.
                        searcher.FindOne();
                        return true;
                    }
                }
                else
                {
                    DirectoryEntry entry = new DirectoryEntry(path, domainAndUsername, password);
                    // Reading NativeObject forces the bind, so wrong credentials throw here before
                    // any search runs.
                    object check = entry.NativeObject;

                    DirectorySearcher search = new DirectorySearcher(entry);
                    // The escaped name keeps characters such as '*' or ')' from changing the
                    // filter; the user must also be found under the bound path for true to be
                    // returned.
                    search.Filter = "(SAMAccountName=" + EscapeLdapFilterValue(domainAndUsername) + ")";
                    search.PropertiesToLoad.Add("cn");
                    SearchResult result = search.FindOne();
                    if (result != null)
                    {
                        return true;
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception from binding or searching is logged and turned into false rather
                // than passed on.
                LogConstants.LDAP.Error(e, "Error signing in to AD.  Possibly bad user name or password.  See stack trace for details.");
            }

            return false;
        }


        /// <summary>
        /// Builds a searcher that binds with ElevatedUser and ElevatedPassword, roots it at the
        /// path from GetPathForDirectoryEntry, and optionally loads the user attribute list. Unlike
        /// the credential check, exceptions from its final search are not caught here.
        /// </summary>
        public DirectorySearcher GetSearcher(string orgUnit, bool setupDefaultProperties)
        {
            DirectorySearcher searcher = new DirectorySearcher();

            // Caps how long the client waits for a search at 60 seconds.
            searcher.ClientTimeout = TimeSpan.FromSeconds(60);

            DirectoryEntry entry = new DirectoryEntry(String.Format("LDAP://{0}", BaseLDAPPath), ElevatedUser, ElevatedPassword);

            string domain;
            // Any failure reading distinguishedName, whether a failed bind or a missing value,
            // leaves domain as "" so a path can still be built from orgUnit alone.
            try
            {
                domain = entry.Properties["distinguishedName"].Value.ToString();
            }
            catch
            {
                domain = "";
            }
            var path = GetPathForDirectoryEntry(domain, orgUnit);
            entry.Path = path;

            //kind of weird. there is a server name prefix in path in some conditions
            if ( path.IndexOf("LDAP://", 7) > -1 ){
            	entry.Path = orgUnit.Substring(0, orgUnit.Length - 1);
            }
            
            if (setupDefaultProperties)
            {
                var props = AllUserProperties();
                foreach (var prop in props)
                    searcher.PropertiesToLoad.Add(prop);

                // The Contains checks add each of these attributes at most once: Name, member and
                // directReports are missing from AllUserProperties, while manager and memberOf are
                // already in it and are skipped.
                if (!searcher.PropertiesToLoad.Contains("Name"))
                    searcher.PropertiesToLoad.Add("Name");

                if (!searcher.PropertiesToLoad.Contains("member"))
                    searcher.PropertiesToLoad.Add("member");

                if (!searcher.PropertiesToLoad.Contains("memberOf"))
                    searcher.PropertiesToLoad.Add("memberOf");

                if (!searcher.PropertiesToLoad.Contains("manager"))
                    searcher.PropertiesToLoad.Add("manager");

                if (!searcher.PropertiesToLoad.Contains("directReports"))
                    searcher.PropertiesToLoad.Add("directReports");
            }


            searcher.SearchRoot = entry;
            // One search runs before the searcher is returned, using the default filter since none
            // is set here, so bind or path errors surface from this method.
            searcher.FindOne();
            return searcher;
        }

        /// <summary>
        /// Reads the upper bound from a ranged attribute name: "member;Range=0-1499" gives 1499. A
        /// name ending in "*", which marks the last range, or a null or empty name gives 0; a
        /// non-numeric bound makes Int32.Parse throw.
        /// </summary>
        private int GetNextMemberIndexFromProperty(string memberRangeVarName)
        {
            if (!String.IsNullOrEmpty(memberRangeVarName) && !memberRangeVarName.EndsWith("*"))
            {
                // member;Range=0-1499

                var index = memberRangeVarName.Substring(memberRangeVarName.LastIndexOf("-") + 1);
                return Int32.Parse(index);
            }
            return 0;
        }

        /// <summary>
        /// Replaces backslash, '*', '(', ')' and NUL with a backslash and two hex digits, as LDAP
        /// filter syntax requires, so "a*b" becomes "a\2ab"; null or empty input is returned as is.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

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

        #region User properties
        /// <summary>
        /// Builds a new list on each call, so callers may change it freely; it mixes AD attribute
        /// names with ones found in other LDAP directories.
        /// </summary>
        private static List<string> AllUserProperties()
        {
            var props = new List<string>();

            props.Add("userAccountControl");
            props.Add("assistant");
            props.Add("mobile");
            props.Add("whenChanged");
            props.Add("l");
            props.Add("co");
            props.Add("cn");
            props.Add("company");
            props.Add("whenCreated");
            props.Add("department");
            props.Add("description");
            props.Add("distinguishedName");
            props.Add("mail");
            props.Add("employeeId");
            props.Add("entryDN");
            props.Add("facsimileTelephoneNumber");
            props.Add("givenName");
            props.Add("displayName");
            props.Add("homeDirectory");
            props.Add("homeDrive");
            props.Add("homePhone");
            props.Add("ipPhone");
            props.Add("sn");
            props.Add("logonCount");
            props.Add("manager");
            props.Add("memberOf");
            props.Add("initials");
            props.Add("mobile");
            props.Add("otherMobile");
            props.Add("modifyTimestamp");
            props.Add("info");
            props.Add("objectSid");
            props.Add("objectGuid");
            props.Add("otherHomePhone");
            props.Add("otherPager");
            props.Add("otherIpPhone");
            props.Add("otherFacsimileTelephoneNumber");
            props.Add("otherTelephone");
            props.Add("physicalDeliveryOfficeName");
            props.Add("pager");
            props.Add("pwdLastSet");
            props.Add("postOfficeBox");
            props.Add("profilePath");
            props.Add("sAMAccountName");
            props.Add("scriptPath");
            props.Add("st");
            props.Add("streetAddress");
            props.Add("title");
            props.Add("telephoneNumber");
            props.Add("USNChanged");
            props.Add("userPrincipalName");

            // uid is what the OpenLDAP filters in this class match on.
            props.Add("uid");

            //found in some LDAP systems, but not AD
            props.Add("postalCode");

            return props;
        }
        #endregion

        /// <summary>
        /// Joins dnPath and containerOrOrgUnit into an LDAP URL and trims one trailing "/".
        /// </summary>
        internal virtual string GetPathForDirectoryEntry( string containerOrOrgUnit, string dnPath){
            string path = string.Empty;

            // A null or empty dnPath skips this block and the container is used unchanged.
            if (!string.IsNullOrEmpty(dnPath))
            {
                // If dnPath already ends with the container, the container is dropped so it is not
                // repeated; otherwise dnPath gets a comma separator unless it already ends with
                // "," or "/".
                if (!dnPath.EndsWith(containerOrOrgUnit))
                {
                    if (!dnPath.EndsWith(",") && !dnPath.EndsWith("/"))
                    {
                        dnPath += ",";
                    }
                }
                else
                {
                    containerOrOrgUnit = string.Empty;
                }
            }

        	// OpenLDAP ignores dnPath and addresses Server plus the container, or BaseLDAPPath
        	// alone when the container is empty; other schemas put dnPath then the container under
        	// BaseLDAPPath.
        	if (LDAPSchema == LDAPSchema.OpenLDAP)
            {
            	path = String.Format("LDAP://{0}", (!string.IsNullOrEmpty(containerOrOrgUnit) ? Server + "/" + containerOrOrgUnit : BaseLDAPPath));
        	}
            else
            {
            	path = String.Format("LDAP://{0}/{1}{2}", BaseLDAPPath,  dnPath, containerOrOrgUnit);
        	}

            if (path.EndsWith("/"))
            {
                path = path.Substring(0, path.Length - 1);
            }

            return path;
        }
        #region Sync Options
        [DataMember]
        public ActiveDirectorySyncOption SyncOption { get; set; }

        [DataMember]
        public string BaseDN { get; set; }
        [DataMember]
        public string BaseLDAPPath { get; set; }
        [DataMember]
        public string[] SelectedOrgUnits { get; set; }
        [DataMember]
        public string[] SelectedGroups { get; set; }
        [DataMember]
        public string[] SelectedGroupsObjectIds { get; set; }
        [DataMember]
        public LDAPSchema LDAPSchema { get; set; }

        #endregion

        #region Connection setup
        [DataMember]
        public string ElevatedUser { get; set; }
        [DataMember]
        public string ElevatedPassword { get; set; }
        [DataMember]
        public string Server { get; set; }
        [DataMember]
        public string Domain { get; set; }
        [DataMember]
        public string DomainLoginPrefix { get; set; }
        [DataMember]
        public bool UseBlankLoginPrefix { get; set; }
        [DataMember]
        public string ServerId { get; set; }
        #endregion

        #region Sync Options Continued
        [DataMember]
        public bool SyncOnlyUsers { get; set; }
        [DataMember]
        public int FetchLimit { get; set; }
        [DataMember]
        public bool IgnoreManagersOutOfGroup { get; set; }
        [DataMember]
        public bool IncludeUserGroupsNotInGroupList { get; set; }
        [DataMember]
        public bool SyncManagersForUsers { get; set; }
        [DataMember]
        public string UserSearchBaseString { get; set; }
        [DataMember]
        public long LastUserUSN { get; set; }
        [DataMember]
        public string GroupBaseString { get; set; }
        [DataMember]
        public string DefaultEmailDomain { get; set; }
        [DataMember]
        public string FolderID { get; set; }
        [DataMember]
        public string[] DefaultGroups { get; set; }
        [DataMember]
        public string MemberBaseString { get; set; }
        [DataMember]
        public bool UseAgent { get; set; }
        [DataMember]
        public string AgentId { get; set; }
        [DataMember]
        public bool CreateNewUsersEvenIfDisabled { get; set; }
       
        [DataMember]
        public bool SyncOnlyGroupsFromLoggedInUsers { get; set; }
        #endregion Sync Options Continued

        #region Public methods to support authentication with this instance

        /// <summary>
        /// Pad the login prefix for when users login to DHF.
        /// </summary>
        /// <returns></returns>
        public string GetLoginPrefix() {
            // UseBlankLoginPrefix wins over both other settings.
            if ( UseBlankLoginPrefix ) {
                return String.Empty;
            }

        	// DomainLoginPrefix is preferred when non-empty, otherwise Domain is used: Domain
        	// "CORP" with no prefix gives "CORP\". If both are null or empty the result is "\"
        	// alone.
        	string leftSide = !string.IsNullOrEmpty(DomainLoginPrefix) ? DomainLoginPrefix : Domain;
        	return String.Format("{0}\\", leftSide);

        }

        /// <summary>
        /// Allows the sync provider to reset a user's password.
        /// </summary>
        /// <param name="domainUserName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool SetUserPassword( string domainUserName, string password ){
        	bool success = false;
            // A null orgUnit roots the search at the base path plus the bound entry's
            // distinguished name; the using block disposes the searcher on every path out.
            using (DirectorySearcher searcher = GetSearcher(null, true))
            {
            	 // AD users are matched by sAMAccountName; any other schema matches a person entry
            	 // by uid.
            	 if (this.LDAPSchema == LDAPSchema.ActiveDirectory){
	                searcher.Filter = String.Format("(SAMAccountName={0})", EscapeLdapFilterValue(domainUserName));
	                SearchResult searchResult = searcher.FindOne();
	                if (searchResult != null)
	                {
	                    try
	                    {
	                        DirectoryEntry dirEntry = searchResult.GetDirectoryEntry();
	                        // SetPassword is run through the entry's native directory object and
	                        // only takes effect after CommitChanges.
	                        dirEntry.Invoke("SetPassword", new object[] { password });
	                        dirEntry.CommitChanges();
	                        dirEntry.Close();
	                        success = true;
	                    }
	                    catch(Exception e)
	                    {
	                        // A failed reset is logged as two warnings, the message and then the
	                        // full exception, and success stays false.
	                        LogConstants.LDAP.Warn("An error prevented setting the AD password for user.");
	                        LogConstants.LDAP.Warn(e.ToString());
	                    }
	                }
            	}else{
            		searcher.Filter = String.Format("(&(objectclass=person)(uid={0}))", EscapeLdapFilterValue(domainUserName));
            		SearchResult searchResult = searcher.FindOne();
	                if (searchResult != null)
	                {
	                    try
	                    {
	                        DirectoryEntry dirEntry = searchResult.GetDirectoryEntry();
	                        // Secure authentication is requested on this entry before the password
	                        // call; the AD branch keeps the entry's default.
	                        dirEntry.AuthenticationType = AuthenticationTypes.Secure;
	                        dirEntry.Invoke("SetPassword", new object[] { password });
	                        dirEntry.CommitChanges();
	                        dirEntry.Close();
	                        success = true;
	                    }
	                    catch(Exception e)
	                    {
	                        LogConstants.LDAP.Warn("An error prevented setting the AD password for user.");
	                        LogConstants.LDAP.Warn(e.ToString());
	                    }
	                }
            	}
            }
            // False when no matching user was found or the reset threw.
            return success;
        }

        #endregion Public methods to support authentication with this instance
    }
}
