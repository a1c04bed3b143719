using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory.ADSearchDataTypes;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Security.Principal;
using System.Text;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
    public static class ActiveDirectoryQueryUtility
    {
        private const int PAGESIZE = 1000;

        /// <summary>
        /// Queries the LDAP server for the AD user tied to the provided SAM account name (from current domain).
        /// </summary>
        /// <param name="server"></param>
        /// <param name="UserSAMAcctName"></param>
        /// <returns></returns>
        public static ActiveDirectoryMember GetUserDetail(PortableActiveDirectoryServerRegistation server, string UserSAMAcctName)
        {
            if (server.UseAgent)
            {
                return ActiveDirectoryQueryUtilityAgentInstructor.GetUserDetail(server, UserSAMAcctName);
            }
            else
            {

                string filterString = string.Format("(&(sAMAccountName={0}))", LDAPEscapeGroupName(UserSAMAcctName));
                var searchResults = GetActiveDirectoryUserFromAllowedOUs(server, filterString);
                if (searchResults.Users.Count > 0)
                {
                    return searchResults.Users[0];
                }

                return null;
            }
        }

        public static ActiveDirectoryMember GetADUserByUID(PortableActiveDirectoryServerRegistation server, string domainAndUsername)
        {
            string filterString = string.Format("(&(objectclass=person)(uid={0}))", LDAPEscapeGroupName(domainAndUsername));
            var searchResults = GetActiveDirectoryUserFromAllowedOUs(server, filterString);
            if (searchResults.Users.Count > 0) {
                return searchResults.Users[0];
            }
            return null;
        }

        private static ADUserSearchResult GetActiveDirectoryUserFromAllowedOUs(PortableActiveDirectoryServerRegistation server,string filterString)
        {
            // A single empty OU stands for the searcher's default root. It is used when no OUs are
            // selected, so the loop below always runs at least once.
            string[] OUSearchList = new string[]{ string.Empty };
            if (server.SelectedOrgUnits != null && server.SelectedOrgUnits.Length != 0)
            {
                OUSearchList = server.SelectedOrgUnits;
            }
            ADUserSearchResult result = new ADUserSearchResult();

            foreach (string eachOU in OUSearchList)
            {
                using (DirectorySearcher searcher = server.GetSearcher(eachOU, true))
                {
                    searcher.Filter = filterString;
                    searcher.SearchScope = SearchScope.Subtree;
                    if (LogConstants.LDAP.IsDebugEnabled){
                        LogConstants.LDAP.Debug("Applying filter to searcher for filter string = {0}, with scope: {1}", filterString,searcher.SearchScope);
                    }
                    // A FetchLimit of zero or less leaves SizeLimit at its default.
                    if (server.FetchLimit > 0)
                    {
                        searcher.SizeLimit = server.FetchLimit;
                    }
                    using (SearchResultCollection searchResults = searcher.FindAll())
                    {
                        LogConstants.LDAP.Debug("Checking through {0} results", searchResults.Count);
                        foreach (SearchResult resultDetail in searchResults)
                        {
                            ActiveDirectoryMember member = new ActiveDirectoryMember(resultDetail.Properties, server);
                            result.Users.Add(member);
                            if (member.HasMoreMembers)
                            {
                                result.HasMore = true;
                                // Ranged attributes come back as "member;range=0-999", so the
                                // parsed upper bound is inclusive. With 999 parsed, the next page
                                // has to start at 1000.
                                result.Index = GetNextMemberIndexFromProperty(member.MemberRangeVarName) + 1; // The plus one is because the range is inclusive, so if we have retrieved 1 - 999 in the previous query we need to start at 1000 in the next.
                            }
                        }
                        if (result.Users.Count > 0)
                        {
                            // The first OU that yields any match wins, and later OUs are never
                            // queried. If the same account exists in several selected OUs, the
                            // result depends on the order of SelectedOrgUnits.
                            break; // return out because we actually found something;
                        }
                    }
                }
            }

            return result;
            
        }

        public static ADGroupSearchResult GetGroupByObjectId(PortableActiveDirectoryServerRegistation server, string objectId)
        {
            if (server.UseAgent)
            {
                return ActiveDirectoryQueryUtilityAgentInstructor.GetGroupByObjectIdAgent(server, objectId);
            }
            else
            {
                return InternalGetGroupByObjectIdDirect(server, objectId);
            }
        }

        /// <summary>
        /// This is sort of a messy function. It is implicitly tied to AD-specific group identification.
        /// </summary>
        /// <param name="server"></param>
        /// <param name="groupDN"></param>
        /// <returns></returns>
        public static string GetGroupIdByGroupName(PortableActiveDirectoryServerRegistation server, string groupDN)
        {
            ADNameValuePairResult[] existingResult = GetGroupIdsByGroupNames(server, new string[] { groupDN });
            if (existingResult.Any())
            {
                return existingResult[0].Value;
            }

            return null;
        }

        private static ADGroupSearchResult InternalGetGroupByObjectIdDirect(PortableActiveDirectoryServerRegistation server, string objectId)
        {
            ADGroupSearchResult groups = new ADGroupSearchResult();

            // new Guid throws FormatException when objectId is not a valid GUID string, and the
            // exception is not caught in this method.
            Guid guidSearch = new Guid(objectId);
            byte[] binaryVal = guidSearch.ToByteArray();
            StringBuilder filterBinaryGUUID = new StringBuilder();
            foreach (byte b in binaryVal)
            {
                // Every byte of the GUID goes into the filter as an escaped "\XX" hex pair, in
                // Guid.ToByteArray order. That order is the binary layout an objectGuid match
                // compares against, so the 16 bytes give 16 pairs.
                filterBinaryGUUID.Append(string.Format(@"\{0}", b.ToString("X2")));
            }

            string filterBinaryGuid = filterBinaryGUUID.ToString();

            using (DirectorySearcher searcher = server.GetSearcher(null, true))
            {
                searcher.Filter = "(&(objectClass=group))";
                // filterBinaryGuid is built by a StringBuilder and is never null, so the
                // objectGuid filter always replaces the plain group filter above.
                if (filterBinaryGuid != null)
                {

                    searcher.Filter = "(&(objectClass=group)(objectGuid=" + filterBinaryGuid + "))";
                }


                SearchGroupAndReturnInternal(groups, searcher, false);
            }

            return groups;
        }



        private static ADNameValuePairResult[] InternalGetGroupIdsByGroupNames(PortableActiveDirectoryServerRegistation server, IEnumerable<string> groupDNs)
        {
            List<ADNameValuePairResult> results = new List<ADNameValuePairResult>();
            var groups = new ADGroupSearchResult();
            using (var searcher = server.GetSearcher(null, true))
            {
                foreach (string eachDN in groupDNs)
                {
                    // The same result object is reused for every DN, so it is cleared first.
                    // Otherwise matches from earlier DNs would leak into this lookup.
                    groups.Groups.Clear();
                    string filterDN = LDAPEscapeGroupName(eachDN);

                    LogConstants.LDAP.Debug("Searching for group id by DN {0}", filterDN);

                    
                    
                    searcher.Filter = "(&(objectClass=group)(distinguishedName=" + filterDN + "))";
                    SearchGroupAndReturnInternal(groups, searcher, false);

                    if (groups.Groups.Any())
                    {
                        // Since this is just filter matching, even with dn, we don't know exactly if this is the group we asked for,
                        // We can assume it's the one that matches the DN exactly.
                        var group = groups.Groups.FirstOrDefault(y => y.DistinguishedName.Equals(eachDN)); //Group Names here have been issues before.
                        if (group != null)
                        {
                            results.Add(new ADNameValuePairResult(eachDN, group.ObjectId));
                        } else
                        {
                            results.Add(new ADNameValuePairResult(eachDN, null));
                            LogConstants.LDAP.Debug("Found multiple results in AD, but could not find group id by name, DN = {0}", eachDN);
                        }
                    }
                    else
                    {
                        LogConstants.LDAP.Debug("Could not find group id by name, DN = {0}", eachDN);
                        results.Add(new ADNameValuePairResult(eachDN, null));
                    }
                }
            }
            return results.ToArray();
        }

        public static ADGroupSearchResult GetGroups(PortableActiveDirectoryServerRegistation server, string groupFilter)
        {
            if (server.UseAgent)
            {
                return ActiveDirectoryQueryUtilityAgentInstructor.GetGroups(server, groupFilter);
            }
            else
            {
                var groupResult = new ADGroupSearchResult();
                using (var searcher = server.GetSearcher(null, true))
                {
                    searcher.Filter = "(&(objectClass=group))";
                    if (groupFilter != null)
                    {
                        // Adding a * at the end of the filter, doesn't work with some servers.
                        searcher.Filter = "(&(objectClass=group)(cn=*" + LDAPEscapeGroupName(groupFilter) + "*))";
                    }
                    SearchGroupAndReturnInternal(groupResult, searcher);
                }

                return groupResult;
            }
        }

        private static void SearchGroupAndReturnInternal(ADGroupSearchResult result, DirectorySearcher searcher, bool loadAllProperties = true)
        {
            searcher.SearchScope = SearchScope.Subtree;
            using (SearchResultCollection groups = searcher.FindAll())
            {
                foreach (SearchResult gp in groups)
                {
                    ActiveDirectoryMember member = new ActiveDirectoryMember(gp.Properties,null,loadAllProperties);
                    if (member.HasMoreMembers)
                    {
                        result.HasMore = true;
                        result.Index = GetNextMemberIndexFromProperty(member.MemberRangeVarName) + 1; // The plus one is because the range is inclusive, so if we have retrieved 1 - 999 in the previous query we need to start at 1000 in the next.
                    }
                    result.Groups.Add(member);
                }
            }
        }

        private static int GetNextMemberIndexFromProperty(string memberRangeVarName)
        {
            // Returns 0 for a missing range name and for one ending in "*", because "*" marks the
            // last page of a ranged attribute. Otherwise it parses the text after the last "-".
            // For "member;range=1000-1999" that gives 1999, and int.Parse throws if that text is
            // not numeric.
            if (!string.IsNullOrEmpty(memberRangeVarName) && !memberRangeVarName.EndsWith("*")){
                
                string valueFromMemberRange = memberRangeVarName.Substring(memberRangeVarName.LastIndexOf("-") + 1);
                int nextNumber = int.Parse(valueFromMemberRange);
                return nextNumber;
            }

            return 0;
        }
        
	    /// <summary>
	    /// Queries the LDAP server for the AD user tied to the provided SID.
	    /// Returns null if nothing is found.
	    /// </summary>
	    /// <param name="server"></param>
	    /// <param name="UserSID"></param>
	    /// <returns></returns>
        public static ActiveDirectoryMember GetADUserBySID(PortableActiveDirectoryServerRegistation server, string UserSID)
        {
            // SecurityIdentifier throws on a malformed SID string. Its ToString gives the
            // "S-1-..." form, which is what the filter matches against.
            SecurityIdentifier sidObject = new SecurityIdentifier(UserSID);
            using (var searcher = server.GetSearcher(null, true))
            {
                searcher.SearchScope = SearchScope.Subtree;
                searcher.Filter = string.Format("(&(objectClass=user)(objectSID={0}))", sidObject);

                // FindOne returns null when no entry matches, and this method passes that on as
                // null.
                SearchResult value = searcher.FindOne();
                if (value == null)
                {
                    return null;
                }
                return new ActiveDirectoryMember(value.Properties,server);
            }
        }
        
        /// <summary>
        /// The get detail function for group membership. 
        /// </summary>
        /// <param name="server"></param>
        /// <param name="group"></param>
        /// <param name="rangeIndex"></param>
        /// <returns></returns>
        public static ADUserSearchResult GetUsersInGroup(PortableActiveDirectoryServerRegistation server, ActiveDirectoryMember group, int rangeIndex)
        {
            if (server.UseAgent)
            {
                return ActiveDirectoryQueryUtilityAgentInstructor.InternalGetUsersInGroupAgent(server, group, rangeIndex);
            }
            else
            {
                return InternalGetUsersInGroupDirect(server, group,rangeIndex);
            }
        }
        
        private static ADUserSearchResult InternalGetUsersInGroupDirect(PortableActiveDirectoryServerRegistation server, ActiveDirectoryMember group, int rangeIndex)
        {
            ADUserSearchResult searchResult = new ADUserSearchResult();

            using (DirectorySearcher searcher = server.GetSearcher(null, true))
            {
                string filter = "(&(objectClass=group)(distinguishedName="+LDAPEscapeGroupName(group.DistinguishedName)+"))";
                searcher.Filter = filter;


                // The requested window spans rangeIndex to rangeIndex+1000, for example
                // "member;range=0-1000". The server may return fewer values than this and reports
                // the real bound in the returned attribute name.
                string rangeString = string.Format("{0}{1}-{2}", "member;range=", rangeIndex, rangeIndex + 1000);
                searcher.PropertiesToLoad.Add(rangeString);

                // Any failure is logged and swallowed, so the caller gets whatever users were
                // gathered so far. HasMore is left false in that case.
                try
                {
                    using (SearchResultCollection results = searcher.FindAll())
                    {
                        if (results.Count > 0)
                        {
                            ActiveDirectoryMember member = new ActiveDirectoryMember(results[0].Properties);
                            ResultPropertyValueCollection col = results[0].Properties[member.MemberRangeVarName];
                            List<string> buffer = new List<string>();
                            // We need to split this into groups of 50 and get multiple users because the LDAP 
                            // specification limits the length of the filter string in a search.  When we have greater
                            // than ~75-100 results, we can get the following exception "LdapException: The search 
                            // filter is not valid.", which is why we search in groups of 50.  In .NET 4.5, there is
                            // a flag to switch the search to use the parent/child, filter finding algorithm, but
                            // that flag "System.DirectoryServices.Protocols.SearchOption.PhantomRoot"
                            foreach (var item in col)
                            {
                                buffer.Add((string)item);
                                // Values are flushed to the lookup once the buffer holds 51, which
                                // keeps each OR filter short enough for the server to accept.
                                // Whatever is left after the loop is flushed below, so no member
                                // is dropped.
                                if (buffer.Count > 50)
                                {
                                    var usersFetched = GetUsersUsingUserCNList(server, buffer.ToArray());
                                    searchResult.Users.AddRange(usersFetched);
                                    buffer.Clear();
                                }
                            }
                            if (buffer.Count > 0)
                            {
                                var usersFetched = GetUsersUsingUserCNList(server, buffer.ToArray());
                                searchResult.Users.AddRange(usersFetched);
                            }

                            if (member.MemberRangeVarName != null && member.MemberRangeVarName.EndsWith("*"))
                            {
                                searchResult.HasMore = false;
                            } else
                            {
                                searchResult.HasMore = true;
                                // No +1 is added here, unlike the searches over allowed OUs and
                                // groups. For "member;range=0-1000" the next index is 1000, so the
                                // caller re-requests the last value of each page. A trailing "*"
                                // means the final page was returned, so HasMore is cleared above
                                // and no index is set.
                                searchResult.Index = GetNextMemberIndexFromProperty(member.MemberRangeVarName); // The 0 mark is the starting point to scan for the member range, and lines up with the next search. 0 used because this function keys off count.
                            }
                            
                        }
                    }
                }
                catch (Exception e)
                {
                    LogConstants.LDAP.Warn("AD/LDAP failure looking up users that belong to group {0}, enable debug logging for details.",group.Name);
                    LogConstants.LDAP.Debug(e);
                }
            }
            return searchResult;
            
        }

        private static string LDAPEscapeGroupName(string distinguishedName){
            if (!string.IsNullOrEmpty(distinguishedName))
            {
                // Backslash is replaced first; doing it later would escape the backslashes that
                // the other replacements introduce. For example, "a*b" becomes "a\2ab". Null and
                // empty input are returned unchanged.
                return distinguishedName.Replace("\\", "\\5c").Replace("*","\\2a").Replace("(","\\28").Replace(")","\\29").Replace("\0","\\00");
            }
            return distinguishedName;
        }

        private static ActiveDirectoryMember[] GetUsersUsingUserCNList(PortableActiveDirectoryServerRegistation server, string[] userCNValues){
            List<ActiveDirectoryMember> returnList = new List<ActiveDirectoryMember>();
            try
            {
                // Using OR filter to combine the users so that we can pull them all at once. 
                
                StringBuilder filterString = new StringBuilder();
                foreach (var line in userCNValues)
                {
                    filterString.Append("(distinguishedName=").Append(LDAPEscapeGroupName(line)).Append(")");
                }

                using (var searcher = server.GetSearcher(null,true))
                {
                    // The person filter also keeps group DNs, which can be members, out of the
                    // user list. A DN that matches nothing is simply absent from the result.
                    searcher.Filter = "(&(objectClass=person)(|" + filterString.ToString() + "))";
                    
                    using (SearchResultCollection values = searcher.FindAll())
                    if (values != null)
                    {
                        foreach (SearchResult singleValue in values)
                        {
                            returnList.Add(new ActiveDirectoryMember(singleValue.Properties, server));
                        }
                    }
                }
                
            } catch (Exception ex){
                // Errors are logged and yield an empty or partial array instead of throwing.
                LogConstants.LDAP.Error(ex, "Exception getting SAM account name");
               
            }
            return returnList.ToArray();
        }
        
        /// <summary>
        /// Gets the ObjectID for the users that have a modified value since the specified USNChanged value. The USN is a 
        /// Needs to be ordered numerically in AD, as that is the way USNs are calculated.
        /// 
        /// Do note, this is AD only.
        /// </summary>
        /// <param name="server"></param>
        /// <param name="lastUSNValue"></param>
        /// <param name="rangeIndex"></param>
        /// <param name="optionalOrgUnit"></param>
        /// <returns></returns>
        public static ADUserSearchResult GetUsersSinceLastUSN(PortableActiveDirectoryServerRegistation server, long lastUSNValue, int rangeIndex, string optionalOrgUnit)
        {
            // {1} picks the attribute: modifyTimestamp for OpenLDAP and USNChanged otherwise. {0}
            // is the last value already seen. The >= comparison means the entry at that exact
            // value is returned again on the next sync, so nothing at the boundary is skipped.
            string filterString = string.Format("(&(objectCategory=person)(objectClass=user)({1}>={0}))", lastUSNValue, server.LDAPSchema == LDAPSchema.OpenLDAP ? "modifyTimestamp" // Let's us capture uid changes, which is the light weight sync that we want.
            : "USNChanged");      // found that using > instead of >= was leaving one user out during each sync, thus modified the search to include the "last" update on the next check in. this is the max USN after AD creation/changes since the server is used anyway.
            
            if (server.UseAgent)
            {
                return ActiveDirectoryQueryUtilityAgentInstructor.InternalGetUsersSinceLastUSNAgent(server, lastUSNValue, rangeIndex, optionalOrgUnit);
            }
            else
            {
                return InternalGetUsersSinceLastUSNDirect(server, lastUSNValue, rangeIndex, optionalOrgUnit, filterString);
            }
        }
        
        private static ADUserSearchResult InternalGetUsersSinceLastUSNDirect(PortableActiveDirectoryServerRegistation server, long lastUSNValue, int rangeIndex, string optionalOrgUnit, string filterString)
        {
            ADUserSearchResult result = new ADUserSearchResult();

            LogConstants.LDAP.Debug(string.Format("Searching since USN: {0}", lastUSNValue));

            using (DirectorySearcher searcher = server.GetSearcher(optionalOrgUnit, true))
            {
                searcher.Filter = filterString;
                searcher.PageSize = PAGESIZE;
                searcher.SearchScope = SearchScope.Subtree;
                if (server.FetchLimit > 0)
                {
                    searcher.SizeLimit = server.FetchLimit; 
                }
                if (rangeIndex > 0){
                    string rangeString = string.Format("{0}{1}-{2}", "member;range=", rangeIndex, rangeIndex + 1000);
                    searcher.PropertiesToLoad.Add(rangeString);
                }
                
                using (SearchResultCollection search = searcher.FindAll())
                {
                    LogConstants.LDAP.Debug("Checking through {0} results", search.Count);
                    foreach (SearchResult values in search)
                    {
                        


                        ActiveDirectoryMember newADMemberResult = new ActiveDirectoryMember(values.Properties, server);
                        result.Users.Add(newADMemberResult);
                        // The manager is resolved after the member is already in the list. Because
                        // the same object is updated in place, the listed entry sees the new
                        // value.
                        newADMemberResult.Manager = SetManagerValueToSAMAccountName(server, newADMemberResult);
                        if (newADMemberResult.HasMoreMembers)
                        {
                            result.HasMore = true;
                            result.Index = GetNextMemberIndexFromProperty(newADMemberResult.MemberRangeVarName); // The 0 mark is the starting point to scan for the member range, and lines up with the next search. 0 used because this function keys off count.
                        }
                    }
                }
                LogConstants.LDAP.Debug(string.Format("Finishing LDAP Queries with a total of {0} results to sync", result.Users.Count));
            }

            return result;
        }

        


        private static string SetManagerValueToSAMAccountName(PortableActiveDirectoryServerRegistation server, ActiveDirectoryMember newADMemberResult) {
            if (server.SyncManagersForUsers && !string.IsNullOrEmpty(newADMemberResult.Manager))
            {
                // Only DN-form values are looked up. If the lookup returns empty, the original DN
                // is kept.
                if (newADMemberResult.Manager.StartsWith("CN")){
                    string managerSAMAccountname = GetSAMAccountNameFromCN(server, newADMemberResult.Manager);
                    if (!string.IsNullOrEmpty(managerSAMAccountname)){
                        return managerSAMAccountname;
                    }
                }
            }
            return newADMemberResult.Manager;
        }

        /// <summary>
        /// Retrieves a set of users in the specified ou, up to 1000 users at a time (This number is determined by the PAGESIZE value). 
        /// Override the 0 value for rangeIndex so that it specifies the starting point of the search.
        /// </summary>
        /// <param name="server"></param>
        /// <param name="OU"></param>
        /// <param name="rangeIndex"></param>
        /// <returns></returns>
        public static ADUserSearchResult GetUsersInOU(PortableActiveDirectoryServerRegistation server, string OU, int rangeIndex)
        {
            ADUserSearchResult result = new ADUserSearchResult();
            
            LogConstants.LDAP.Debug("Searching OU: " + OU);
            using (DirectorySearcher searcher = server.GetSearcher(OU, true))
            {
                searcher.PageSize = PAGESIZE;
                searcher.SearchScope = SearchScope.Subtree;
                if (server.FetchLimit > 0)
                {
                    searcher.SizeLimit = server.FetchLimit;
                }

                if (rangeIndex > 0){
                    string rangeString = string.Format("{0}{1}-{2}", "member;range=", rangeIndex, rangeIndex + 1000);
                    searcher.PropertiesToLoad.Add(rangeString);
                }
                
                using (SearchResultCollection searchResults = searcher.FindAll())
                {
                    LogConstants.LDAP.Debug("Checking through {0} results", searchResults.Count);
                    foreach (SearchResult resultDetail in searchResults)
                    {
                        
                        ActiveDirectoryMember memberResult = new ActiveDirectoryMember(resultDetail.Properties, server);
                        result.Users.Add(memberResult);
                        memberResult.Manager = SetManagerValueToSAMAccountName(server, memberResult);
                        if (memberResult.HasMoreMembers)
                        {
                            result.HasMore = true;
                            result.Index = GetNextMemberIndexFromProperty(memberResult.MemberRangeVarName); // The 0 mark is the starting point to scan for the member range, and lines up with the next search. 0 used because this function keys off count.
                        }
                    }
                    LogConstants.LDAP.Debug("Continuing to next OU.");
                }

                LogConstants.LDAP.Debug(string.Format("Finishing LDAP Queries with a total of {0} results to sync", result.Users.Count));
                // HasMore is ignored by callers of this method, so every page of this OU is
                // returned in one call.
                return result; // for this, we are going to disregard that they do not have more, because as we do not know how many OUs are left to sync, we have to return them all to be safe, instead of only returning the first X and assuming that is all we need.

            }
        }
        
        public static ADGroupSearchResult GetGroupsForUser(PortableActiveDirectoryServerRegistation server, string userSAMAccountName){
            ADGroupSearchResult result = new ADGroupSearchResult();
            if (!string.IsNullOrEmpty(userSAMAccountName))
            {
                using (DirectorySearcher searcher = server.GetSearcher(null, true))
                {
                    searcher.Filter = "(sAMAccountName=" + LDAPEscapeGroupName(userSAMAccountName) + ")";
                    SearchResult wantedItemDetail = searcher.FindOne();

                    if (wantedItemDetail != null)
                    {
                        // Only DistinguishedName is set on each group. Object ids must be resolved
                        // separately, for example through GetGroupIdsByGroupNames.
                        foreach (var item in wantedItemDetail.Properties["MemberOf"])
                        {
                            result.Groups.Add(new ActiveDirectoryMember() { DistinguishedName = item as string });
                        }
                    }
                }
            }
            return result;
        }
        
        public static string GetSAMAccountNameFromCN(PortableActiveDirectoryServerRegistation server, string userCN)
        {
            string returnValue = string.Empty;
            try
            {
                // The static authentication is used as this value can potentially be in a different domain.

                DirectoryEntry entry = new DirectoryEntry(string.Format(@"LDAP://{0}/{1}", server.Domain, userCN), server.ElevatedUser, server.ElevatedPassword);

                using (DirectorySearcher searcher = new DirectorySearcher(entry))
                {
                    using (SearchResultCollection results = searcher.FindAll())
                    foreach (SearchResult result in results)
                    {
                        if (result.Properties.Contains("sAMAccountName")){
                           returnValue = result.Properties["sAMAccountName"][0]  as string;
                        }
                    }
                }

            } catch (Exception e)
            {
                LogConstants.LDAP.Error(e, "Exception getting SAM account name");
            }

            return returnValue;
        }
        
        public static DirectoryEntry[] GetOUs(PortableActiveDirectoryServerRegistation server, string ouFilter)
        {
            using (var searcher = server.GetSearcher(null, true))
            {
                searcher.Filter = "(&(objectClass=organizationalUnit))";
                if (ouFilter != null)
                {
                    // Adding a * at the end of the filter, doesn't work with some servers.
                    searcher.Filter = "(&(objectClass=organizationalUnit)(OU=*" + LDAPEscapeGroupName(ouFilter) + "*))";
                }
                searcher.SearchScope = SearchScope.Subtree;
                SearchResultCollection directories = searcher.FindAll();


                List<DirectoryEntry> result = new List<DirectoryEntry>();
                for (int i = 0; i < directories.Count; i++)
                {
                    DirectoryEntry entry = directories[i].GetDirectoryEntry();
                    result.Add(entry);
                }

                return result.ToArray();

            }
        }

        public static ActiveDirectoryMember[] GetActiveDirectoryMembersFromParentForADSettings(PortableActiveDirectoryServerRegistation server, string parent, string filterString
            , int maxSizeOfResult)
        {
            List<ActiveDirectoryMember> container = new List<ActiveDirectoryMember>();
            if (server.UseAgent)
            {
                return ActiveDirectoryQueryUtilityAgentInstructor.InternalGetActiveDirectoryMembersFromParent(server, parent, filterString, maxSizeOfResult);
            }
            else
            {
                using (DirectorySearcher searcher = server.GetSearcher(parent, false))
                {
                    searcher.Filter = filterString;
                    searcher.PageSize = PAGESIZE;
                    searcher.SizeLimit = maxSizeOfResult;
                    searcher.ServerTimeLimit = new TimeSpan(0,0,20);
                    // Group filters search the whole subtree, while other filters list only direct
                    // children of parent. The server is given a 20-second time limit and results
                    // are capped at maxSizeOfResult.
                    if (filterString.Contains("class=group"))
                    {
                        searcher.SearchScope = SearchScope.Subtree;
                    } else {
                        searcher.SearchScope = SearchScope.OneLevel;
                    }

                    using (SearchResultCollection searchResults = searcher.FindAll())
                    {
                        foreach (SearchResult result in searchResults)
                        {
                            
                            ActiveDirectoryMember member = new ActiveDirectoryMember(result.Properties, server); 

                            if (!string.IsNullOrEmpty(member.Manager))
                            {
                                if (member.Manager.StartsWith("CN"))
                                {
                                    string managerSAMAccountname = GetSAMAccountNameFromCN(server, member.Manager);
                                    if (!string.IsNullOrEmpty(managerSAMAccountname))
                                    {
                                        member.Manager = managerSAMAccountname;
                                    }
                                }
                            }
                            
                            container.Add(member);
                        }
                    }


                    // This runs after the results are read, so it does not affect the search
                    // above.
                    searcher.SearchScope = SearchScope.Subtree;
                }
                return container.ToArray();
            }
        }
        
        public static ADNameValuePairResult[] GetGroupIdsByGroupNames(PortableActiveDirectoryServerRegistation server, string[] groupDNs)
        {
            List<string> needsLookup = new List<string>();
            List<ADNameValuePairResult> results = new List<ADNameValuePairResult>();
            foreach (string eachDN in groupDNs)
            {
                string id;
                // Cache hits are appended first and lookups after, so the order of the results can
                // differ from the order of groupDNs. Callers match results by Name.
                if (GROUPIDCACHE.TryGetValue(eachDN, out id))
                {
                    results.Add(new ADNameValuePairResult(eachDN, id));
                }
                else
                {
                    needsLookup.Add(eachDN);
                }
            }
            
            // With a null server, only cached ids are returned, and uncached names are left out of
            // the result.
            if (needsLookup.Any() && server != null)
            {
                ADNameValuePairResult[] output = null;
                if (server.UseAgent)
                {
                    output =  ActiveDirectoryQueryUtilityAgentInstructor.GetGroupIdsByGroupNames(server, needsLookup.ToArray());                  
                }
                else
                {
                    output = InternalGetGroupIdsByGroupNames(server, needsLookup);
                }
                foreach (var line in output)
                {
                    // Null ids for groups that were not found are cached as well, so a missing
                    // group is not looked up again until its entry expires.
                    GROUPIDCACHE[line.Name] = line.Value;
                    results.Add(line);
                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// Entries are shared across all servers and keyed by DN only, with 30-minute time bounds.
        /// </summary>
        private static TimeBoundCache<string, string> GROUPIDCACHE = new TimeBoundCache<string , string >(TimeSpan.FromMinutes(30),TimeSpan.FromMinutes(30));
    }
}
