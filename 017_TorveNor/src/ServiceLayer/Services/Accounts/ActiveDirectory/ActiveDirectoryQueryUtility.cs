/*
 * Runs LDAP searches against a directory server registration to find users, groups, organizational
 * units and group memberships, and turns each SearchResult into an ActiveDirectoryMember inside a
 * search-result object. Many public methods first check server.UseAgent and hand the whole request
 * to ActiveDirectoryQueryUtilityAgentInstructor. Otherwise they build an escaped filter, open a
 * DirectorySearcher from server.GetSearcher and convert the hits. Large member attributes are read
 * in ranges, and the HasMore and Index fields tell the caller where the next range starts, so
 * paging is driven by repeated calls. Two static time-bound caches hold group lookups by object id
 * and group ids by distinguished name.
 */
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory.ADSearchDataTypes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Runtime;
using System.Security.Principal;
using System.Text;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
    /// <summary>
    /// Stateless apart from the static caches, the log and the cached searcher field, so every
    /// method works only from the server registration and the arguments it is given.
    /// </summary>
    public static class ActiveDirectoryQueryUtility
    {
        /// <summary>
        /// Only GetGroups and GetOUs write to this log, to record the original exception before
        /// throwing a generic one; the other methods log through LogConstants.LDAP.
        /// </summary>
        private static Log log = new Log(typeof(ActiveDirectoryQueryUtility));

        /// <summary>
        /// Returns the first user whose sAMAccountName equals the escaped name, or null when no
        /// allowed OU yields a match; later matches are dropped.
        /// </summary>
        public static ActiveDirectoryMember GetUserDetail(PortableActiveDirectoryServerRegistation server, string UserSAMAcctName)
        {
            if (server.UseAgent)
            {
                return ActiveDirectoryQueryUtilityAgentInstructor.GetUserDetail(server, UserSAMAcctName);
            }

            // With the name jdoe the filter becomes "(&(sAMAccountName=jdoe))"; any parentheses,
            // asterisks, backslashes or NULs in the name are hex-escaped first, so they match
            // literally.
            string filterString = $"(&(sAMAccountName={LDAPEscapeGroupName(UserSAMAcctName)}))";

            ADUserSearchResult result = GetActiveDirectoryUserFromAllowedOUs(server, filterString);

            if (result.Users.Count > 0)
            {
                return result.Users[0];
            }
            return null;
        }

        /// <summary>
        /// Unlike GetUserDetail, this always queries the directory directly, with no agent branch,
        /// matching person entries on the uid attribute.
        /// </summary>
        public static ActiveDirectoryMember GetADUserByUID(PortableActiveDirectoryServerRegistation server, string domainAndUsername)
        {
            string filterString = $"(&(objectclass=person)(uid={LDAPEscapeGroupName(domainAndUsername)}))";

            ADUserSearchResult result = GetActiveDirectoryUserFromAllowedOUs(server, filterString);

            if (result.Users.Count > 0)
            {
                return result.Users[0];
            }

            return null;
        }

        /// <summary>
        /// Tries each selected OU in turn and stops at the first one that returns any users, so a
        /// match in an earlier OU hides matches in later ones. The filter is applied with subtree
        /// scope under each OU root.
        /// </summary>
        private static ADUserSearchResult GetActiveDirectoryUserFromAllowedOUs(PortableActiveDirectoryServerRegistation server, string filterString)
        {
            // A single empty entry makes the loop run once when the registration selects no OUs.
            string[] ous = new string[] { string.Empty };
            if (server.SelectedOrgUnits != null && server.SelectedOrgUnits.Length > 0)
            {
                ous = server.SelectedOrgUnits;
            }

            //Go through array of searchable OUs until you find a match, if one exists.
            ADUserSearchResult returnObj = new ADUserSearchResult();
            foreach (string myOU in ous)
            {
                using (DirectorySearcher searcher = server.GetSearcher(myOU, true))
                {
                    searcher.Filter = filterString;
                    searcher.SearchScope = SearchScope.Subtree;
                    if (LogConstants.LDAP.IsDebugEnabled)
                    {
                        LogConstants.LDAP.Debug(
                        "Applying filter to searcher for filter string = {0}, with scope: {1}", filterString, searcher.SearchScope);
                    }

                    // A FetchLimit of zero or less leaves the searcher's own size limit in place.
                    if (server.FetchLimit > 0)
                    {
                        searcher.SizeLimit = server.FetchLimit;
                    }

                    using (SearchResultCollection results = searcher.FindAll())
                    {
                        LogConstants.LDAP.Debug("Checking through {0} results", results.Count);
                        foreach (SearchResult result in results)
                        {
                            ActiveDirectoryMember member = new ActiveDirectoryMember(result.Properties, server);
                            returnObj.Users.Add(member);
                            if (member.HasMoreMembers)
                            {
                                returnObj.HasMore = true;
                                // One past the parsed upper bound, e.g. member;range=0-1499 gives
                                // Index 1500; HasMore and Index reflect the last user in the list
                                // that has more members.
                                returnObj.Index = GetNextMemberIndexFromProperty(member.MemberRangeVarName) + 1;
                            }
                        }

                        // Leaving the loop here, after the using blocks dispose the result
                        // collection and searcher, is what limits the search to the first OU with
                        // hits.
                        if (returnObj.Users.Count > 0)
                        {
                            break;
                        }
                    }
                }
            }

            return returnObj;
        }

        /// <summary>
        /// Keyed by object id alone, so a cached result is returned whatever server is passed;
        /// built with two 60-minute spans. Results from both the agent and the direct path are
        /// stored.
        /// </summary>
        private static TimeBoundCache<string, ADGroupSearchResult> GROUP_BY_OBJECTID_CACHE = 
            new TimeBoundCache<string, ADGroupSearchResult>(TimeSpan.FromMinutes(60), TimeSpan.FromMinutes(60));
        /// <summary>
        /// Checks the cache first; on a miss it queries through the agent or directly, then stores
        /// and returns the result.
        /// </summary>
        public static ADGroupSearchResult GetGroupByObjectId(PortableActiveDirectoryServerRegistation server, string objectId)
        {
            ADGroupSearchResult result = null;
            if(GROUP_BY_OBJECTID_CACHE.TryGetValue(objectId, out result))
                return result;

            if (server.UseAgent)
            {
                result = ActiveDirectoryQueryUtilityAgentInstructor.GetGroupByObjectIdAgent(server, objectId);
            }
            else
            {
                result = InternalGetGroupByObjectIdDirect(server, objectId);
            }

            GROUP_BY_OBJECTID_CACHE[objectId] = result;
            return result;
        }

        /// <summary>
        /// Maps group distinguished names to object ids for GetGroupIdsByGroupNames; entries with a
        /// null id for groups that were not found are stored here as well.
        /// </summary>
        private static TimeBoundCache<string, string> GROUPIDCACHE =
            new TimeBoundCache<string, string>(TimeSpan.FromMinutes(30), TimeSpan.FromMinutes(30));
        /// <summary>
        /// Passes a one-element array through the cached bulk lookup and returns the id from the
        /// first pair, which may be null when the group was not found; an empty array, possible
        /// when server is null and nothing is cached, also gives null.
        /// </summary>
        public static string GetGroupIdByGroupName(PortableActiveDirectoryServerRegistation server, string groupDN)
        {
            ADNameValuePairResult[] results = GetGroupIdsByGroupNames(server, new string[] { groupDN });

            if (results.Any())
            {
                return results[0].Value;
            }

            return null;
        }

        private static ADGroupSearchResult InternalGetGroupByObjectIdDirect(PortableActiveDirectoryServerRegistation server, string objectId)
        {
            ADGroupSearchResult result = new ADGroupSearchResult();

            // new Guid throws a FormatException when objectId is not a GUID string, so bad ids
            // fail before any search.
            Guid objectGuid = new Guid(objectId);
            byte[] src = objectGuid.ToByteArray();
            StringBuilder dst = new StringBuilder();
            // Each byte of Guid.ToByteArray becomes a backslash and two upper-case hex digits,
            // e.g. byte 10 becomes \0A, which is how a binary attribute such as objectGuid is
            // matched byte for byte in an LDAP filter.
            foreach (byte p in src)
            {
                dst.Append(string.Format("\\{0}", p.ToString("X2")));
            }
            string raw = dst.ToString();

            // A searcher is created for each call from the calling server and disposed afterwards.
            using (DirectorySearcher searcher = server.GetSearcher(null, true))
            {
                searcher.Filter = "(&(objectClass=group))";

                if(raw != null)
                {
                    searcher.Filter = "(&(objectClass=group)(objectGuid=" + raw + "))";
                }

                // Passes false so the group entries are built without loading all properties.
                SearchGroupAndReturnInternal(result, searcher, false);
            }

            return result;
        }

        /// <summary>
        /// Disposes and clears the shared GROUP_SEARCHER; when the field is already null the call
        /// only sets it to null again.
        /// </summary>
        internal static void CleanCachedSearcher()
        {
            if(GROUP_SEARCHER != null)
                GROUP_SEARCHER.Dispose();

            GROUP_SEARCHER = null;
        }

        private static DirectorySearcher GROUP_SEARCHER;

        /// <summary>
        /// Uses one searcher for every name and one reusable result whose Groups list is cleared
        /// each pass, so each name's hits never mix with the previous name's. It returns one pair
        /// per input name, in input order, with a null value when the id could not be determined.
        /// </summary>
        private static ADNameValuePairResult[] InternalGetGroupIdsByGroupNames(PortableActiveDirectoryServerRegistation server, IEnumerable<string> groupDNs)
        {
            List<ADNameValuePairResult> results = new List<ADNameValuePairResult>();

            using (DirectorySearcher searcher = server.GetSearcher(null, true))
            {
                ADGroupSearchResult result = new ADGroupSearchResult();
                foreach (string eachDN in groupDNs)
                {
                    result.Groups.Clear();
                    string fixedDN = LDAPEscapeGroupName(eachDN);
                    LogConstants.LDAP.Debug("Searching for group id by DN {0}", fixedDN);
                    searcher.Filter = "(&(objectClass=group)(distinguishedName=" + fixedDN + "))";
                    // SearchGroupAndReturnInternal appends to result.Groups, which is why the
                    // Clear above must run first on every pass.
                    SearchGroupAndReturnInternal(result, searcher, false);
                    if (result.Groups.Any())
                    {
                        // Equals here is an ordinal, case-sensitive comparison against the
                        // unescaped input; when any returned group's DN matches exactly, the id of
                        // the first returned group is recorded.
                        if (result.Groups.FirstOrDefault(y => y.DistinguishedName.Equals(eachDN)) != null)
                        {
                            results.Add(new ADNameValuePairResult(eachDN, result.Groups[0].ObjectId));
                        }
                        else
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

        /// <summary>
        /// Searches groups by a substring of cn, or lists every group when groupFilter is null. Any
        /// failure is logged and replaced with a generic exception, so callers see only the message
        /// and the original stays in the log.
        /// </summary>
        public static ADGroupSearchResult GetGroups(PortableActiveDirectoryServerRegistation server, string groupFilter)
        {
            if (server.UseAgent)
            {
                return ActiveDirectoryQueryUtilityAgentInstructor.GetGroups(server, groupFilter);
            }

            try
            {
                // Escaping before the value is wrapped in wildcards makes special characters in
                // the user's text match literally; only the asterisks added below act as
                // wildcards.
                groupFilter = EscapeFilterString(groupFilter);
                ADGroupSearchResult result = new ADGroupSearchResult();

                using (DirectorySearcher searcher = server.GetSearcher(null, true))
                {
                    // Getting all groups by default
                    searcher.Filter = "(&(objectClass=group))";


                    if (groupFilter != null)
                    {
                        // For the input Sales the filter is "(&(objectClass=group)(cn=*Sales*))",
                        // matching any group whose cn contains Sales.
                        searcher.Filter = "(&(objectClass=group)(cn=*" + groupFilter + "*))";
                    }

                    // Uses the default loadAllProperties of true, unlike the id lookups, which
                    // pass false.
                    SearchGroupAndReturnInternal(result, searcher);
                }

                return result;
            }
            catch (Exception e)
            {
                log.Exception(e);
                throw new Exception("Invalid search parameter or server is not operational");
            }
        }

        /// <summary>
        /// Runs the searcher's filter with subtree scope and appends one member per hit to
        /// result.Groups without clearing it first. HasMore and Index are set from the last group
        /// reporting more members, with Index one past that group's range upper bound.
        /// </summary>
        private static void SearchGroupAndReturnInternal(ADGroupSearchResult result, DirectorySearcher searcher, bool loadAllProperties = true)
        {
            searcher.SearchScope = SearchScope.Subtree;
            using (SearchResultCollection foundGroupSearchResults = searcher.FindAll())
            {
                foreach (SearchResult searchResult in foundGroupSearchResults)
                {
                    ActiveDirectoryMember foundGroup = new ActiveDirectoryMember(searchResult.Properties, null, loadAllProperties);
                    if (foundGroup.HasMoreMembers)
                    {
                        result.HasMore = true;
                        result.Index = GetNextMemberIndexFromProperty(foundGroup.MemberRangeVarName) + 1;
                    }
                    result.Groups.Add(foundGroup);
                }
            }
        }

        /// <summary>
        /// Reads the number after the last hyphen of a ranged attribute name, e.g.
        /// member;range=0-1499 gives 1499. Null, empty or a name ending in * (the last range, as in
        /// member;range=1500-*) gives 0; a non-numeric tail makes int.Parse throw.
        /// </summary>
        private static int GetNextMemberIndexFromProperty(string memberRangeVarName)
        {
            if (!string.IsNullOrEmpty(memberRangeVarName) && !memberRangeVarName.EndsWith("*"))
            {
                return int.Parse(memberRangeVarName.Substring(memberRangeVarName.LastIndexOf("-") + 1));
            }
            return 0;
        }

        /// <summary>
        /// Looks up one user by SID string; always goes directly to the directory, whatever
        /// UseAgent is set to.
        /// </summary>
        public static ActiveDirectoryMember GetADUserBySID(PortableActiveDirectoryServerRegistation server, string UserSID)
        {
            //// Create a security identifier object from the SID string of the user
            SecurityIdentifier sid = new SecurityIdentifier(UserSID);
            using (DirectorySearcher searcher = server.GetSearcher(null, true))
            {
                searcher.SearchScope = SearchScope.Subtree;
                // SecurityIdentifier.ToString yields the S-1-... string form, which is placed into
                // the objectSID clause.
                searcher.Filter = string.Format("(&(objectClass=user)(objectSID={0}))", sid);
                // FindOne returns null when nothing matches, and null is then returned.
                SearchResult found = searcher.FindOne();
                return found == null ? null : new ActiveDirectoryMember(found.Properties, server);
            }
        }

        /// <summary>
        /// Returns one range of a group's members as user entries; the caller passes the returned
        /// Index back in as rangeIndex to read the next range while HasMore is true.
        /// </summary>
        public static ADUserSearchResult GetUsersInGroup(PortableActiveDirectoryServerRegistation server, ActiveDirectoryMember group, int rangeIndex)
        {
            if (server.UseAgent)
            {
                return ActiveDirectoryQueryUtilityAgentInstructor
                    .InternalGetUsersInGroupAgent(server, group, rangeIndex);
            }

            return InternalGetUsersInGroupDirect(server, group, rangeIndex);
        }

        /// <summary>
        /// Reads the group's member attribute for one range, then resolves those DNs to users in
        /// batches by a separate OR search.
        /// </summary>
        private static ADUserSearchResult InternalGetUsersInGroupDirect(PortableActiveDirectoryServerRegistation server, ActiveDirectoryMember group, int rangeIndex)
        {
            ADUserSearchResult result = new ADUserSearchResult();
            using (DirectorySearcher searcher = server.GetSearcher(null, true))
            {
                string filterString = "(&(objectClass=group)(distinguishedName=" + LDAPEscapeGroupName(group.DistinguishedName) + "))";
                searcher.Filter = filterString;

                // For rangeIndex 0 this requests member;range=0-1000; the server answers under its
                // own ranged name, which newADGroupResult.MemberRangeVarName is then used to read.
                string memberRangeVarName = "member;range=" + rangeIndex + "-" + (rangeIndex + 1000);
                // A non-empty PropertiesToLoad makes DirectorySearcher return only the listed
                // attributes, so the group entry comes back with just this member range.
                searcher.PropertiesToLoad.Add(memberRangeVarName);
                try
                {
                    using (SearchResultCollection searchResults = searcher.FindAll())
                    {
                        if (searchResults.Count > 0)
                        {
                            ActiveDirectoryMember newADGroupResult = new ActiveDirectoryMember(searchResults[0].Properties, null);
                            ResultPropertyValueCollection members = searchResults[0].Properties[newADGroupResult.MemberRangeVarName];
                            List<string> members50 = new List<string>();
                            foreach (String member in members)
                            {
                                members50.Add(member);

                                // The check runs after the add, so a batch is sent when it reaches
                                // 51 DNs; 120 members are resolved as 51, 51 and then the
                                // remaining 18 below.
                                if (members50.Count > 50)
                                {
                                    // Members whose DN is not a person entry, such as nested
                                    // groups, are not returned by the batch search and so are
                                    // dropped from the result.
                                    ActiveDirectoryMember[] newADGroupResults = GetUsersUsingUserCNList(server, members50.ToArray());
                                    result.Users.AddRange(newADGroupResults);
                                    members50.Clear();
                                }
                            }

                            if (members50.Count > 0)
                            {
                                ActiveDirectoryMember[] newADGroupResults = GetUsersUsingUserCNList(server, members50.ToArray());
                                result.Users.AddRange(newADGroupResults);
                            }

                            // A ranged name ending in * marks the final range, so paging stops
                            // here.
                            if (newADGroupResult.MemberRangeVarName != null && newADGroupResult.MemberRangeVarName.EndsWith("*"))
                            {
                                result.HasMore = false;
                            }
                            else
                            {
                                result.HasMore = true;
                                // Index is the upper bound of the range just read, e.g. 1499 from
                                // member;range=0-1499, with no +1 added, so the next call's range
                                // starts at that value.
                                result.Index = GetNextMemberIndexFromProperty(newADGroupResult.MemberRangeVarName);
                            }

                        }
                    }
                }
                catch(Exception ex)
                {
                    // The warning names the group, while the exception detail goes only to debug
                    // logging before it is rethrown unchanged.
                    LogConstants.LDAP.Warn("AD/LDAP failure looking up users that belong to group {0}, enable debug logging for details.", group.Name);
                    LogConstants.LDAP.Debug(ex);
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Escape the LDAP filter special characters if they exist, return the string unchanged otherwise. 
        /// </summary>
        /// <param name="distinguishedName">Fully specified AD group identifier</param>
        /// <returns>Distinguished name with LDAP filter special characters escaped</returns>
        private static string LDAPEscapeGroupName(string distinguishedName)
        {
            string fixedGroupName = distinguishedName;
            if (!string.IsNullOrEmpty(fixedGroupName))
            {
                return fixedGroupName.Replace("\\", "\\5c").
                    Replace("*", "\\2a").
                    Replace("(", "\\28").
                    Replace(")", "\\29").
                    Replace("\0", "\\00");
            }
            return fixedGroupName;
        }

        /// <summary>
        /// Resolves a list of distinguished names to person entries with a single OR filter, e.g.
        /// two DNs give (&amp;(objectClass=person)(|(distinguishedName=A)(distinguishedName=B))).
        /// Results come back in directory order, not input order, and DNs with no person entry
        /// yield nothing.
        /// </summary>
        private static ActiveDirectoryMember[] GetUsersUsingUserCNList(PortableActiveDirectoryServerRegistation server, string[] userCNValues)
        {
            List<ActiveDirectoryMember> results = new List<ActiveDirectoryMember>();
            try
            {
                StringBuilder builder = new StringBuilder();
                foreach (String userCN in userCNValues)
                {
                    builder.Append("(distinguishedName=").Append(LDAPEscapeGroupName(userCN)).Append(")");
                }

                using (DirectorySearcher searcher = server.GetSearcher(null, true))
                {
                    string filterString = "(&(objectClass=person)(|" + builder.ToString() + "))";
                    searcher.Filter = filterString;

                    using (SearchResultCollection searchResultCollection = searcher.FindAll())
                    if (searchResultCollection != null)
                    {
                        foreach (SearchResult searchResult in searchResultCollection)
                        {
                            results.Add(new ActiveDirectoryMember(searchResult.Properties, server));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the error is logged and passed on to the caller.
                LogConstants.LDAP.Error(e, "Exception getting SAM account name");
                throw;
            }
            return results.ToArray();
        }

        /// <summary>
        /// Returns users changed since a marker: the modifyTimestamp attribute for OpenLDAP schemas
        /// and USNChanged for all others. The comparison is &gt;=, so the entry at the marker
        /// itself is returned again; with 12345 the AD filter is
        /// (&amp;(objectCategory=person)(objectClass=user)(USNChanged&gt;=12345)).
        /// </summary>
        public static ADUserSearchResult GetUsersSinceLastUSN(PortableActiveDirectoryServerRegistation server, long lastUSNValue, int rangeIndex, string optionalOrgUnit)
        {
            string filterString = string.Format("(&(objectCategory=person)(objectClass=user)({1}>={0}))",
                lastUSNValue, server.LDAPSchema == LDAPSchema.OpenLDAP ? "modifyTimestamp" : "USNChanged");

            // The filter built above is used only on the direct path; the agent receives the raw
            // marker, range index and OU.
            if (server.UseAgent)
            {
                return ActiveDirectoryQueryUtilityAgentInstructor
                    .InternalGetUsersSinceLastUSNAgent(server, lastUSNValue, rangeIndex, optionalOrgUnit);
            }

            return InternalGetUsersSinceLastUSNDirect(server, lastUSNValue, rangeIndex, optionalOrgUnit, filterString);
        }

        private static ADUserSearchResult InternalGetUsersSinceLastUSNDirect(
            PortableActiveDirectoryServerRegistation server, 
            long lastUSNValue, 
            int rangeIndex, 
            string optionalOrgUnit,
            string filterString)
        {

            ADUserSearchResult result = new ADUserSearchResult();

            LogConstants.LDAP.Debug(string.Format("Searching since USN: {0}", lastUSNValue));
            using (DirectorySearcher searcher = server.GetSearcher(optionalOrgUnit, true))
            {
                
                searcher.Filter = filterString;
                // A non-zero PageSize turns on paged searching, so result sets larger than the
                // server's per-query limit still come back in full, subject to SizeLimit.
                searcher.PageSize = 1000;
                searcher.SearchScope = SearchScope.Subtree;
                if (server.FetchLimit > 0)
                {
                    searcher.SizeLimit = server.FetchLimit;
                }
                // Only a positive rangeIndex restricts the loaded attributes to a member range; at
                // zero every attribute is loaded.
                if (rangeIndex > 0)
                {
                    string memberRangeVarName = "member;range=" + rangeIndex + "-" + (rangeIndex + 1000);
                    searcher.PropertiesToLoad.Add(memberRangeVarName);
                }
                using (SearchResultCollection resultColl = searcher.FindAll())
                {

                    LogConstants.LDAP.Debug("Checking through {0} results", resultColl.Count);
                    foreach (SearchResult aResult in resultColl)
                    {
                        ActiveDirectoryMember newADMemberResult = new ActiveDirectoryMember(aResult.Properties, server);
                        result.Users.Add(newADMemberResult);
                        // The member is already in the list, so replacing its Manager here updates
                        // the same object the result holds.
                        newADMemberResult.Manager = SetManagerValueToSAMAccountName(server, newADMemberResult);
                        if (newADMemberResult.HasMoreMembers)
                        {
                            result.HasMore = true;
                            // No +1 is added here, unlike the OU-by-OU user search, so Index
                            // equals the parsed upper bound.
                            result.Index = GetNextMemberIndexFromProperty(newADMemberResult.MemberRangeVarName);
                        }
                    }
                }
                LogConstants.LDAP.Debug(string.Format("Finishing LDAP Queries with a total of {0} results to sync", result.Users.Count));
            }
            return result;
        }

        /// <summary>
        /// Returns the manager's sAMAccountName only when manager sync is on and the stored value
        /// starts with CN; otherwise, or when the lookup yields nothing, the original value is
        /// kept.
        /// </summary>
        private static string SetManagerValueToSAMAccountName(PortableActiveDirectoryServerRegistation server, ActiveDirectoryMember newADMemberResult)
        {
            if (server.SyncManagersForUsers && !string.IsNullOrEmpty(newADMemberResult.Manager) && newADMemberResult.Manager.StartsWith("CN"))
            {
                string samAccountName = GetSAMAccountNameFromCN(server, newADMemberResult.Manager);
                if (!string.IsNullOrEmpty(samAccountName))
                {
                    return samAccountName;
                }
            }

            return newADMemberResult.Manager;
        }

        /// <summary>
        /// Lists every entry under the given OU with subtree scope; no filter is set here, so the
        /// searcher's default from GetSearcher applies. Manager values are resolved the same way as
        /// in the USN search.
        /// </summary>
        public static ADUserSearchResult GetUsersInOU(PortableActiveDirectoryServerRegistation server,  string OU, int rangeIndex)
        {
            ADUserSearchResult results = new ADUserSearchResult();

            LogConstants.LDAP.Debug("Searching OU: " +OU);
            using (DirectorySearcher searcher = server.GetSearcher(OU, true))
            {
                searcher.PageSize = 1000;
                searcher.SearchScope = SearchScope.Subtree;
                if (server.FetchLimit > 0)
                {
                    searcher.SizeLimit = server.FetchLimit;
                }
                if (rangeIndex > 0)
                {
                    string memberRangeVarName = "member;range=" + rangeIndex + "-" + (rangeIndex + 1000);
                    searcher.PropertiesToLoad.Add(memberRangeVarName);
                }
                using (SearchResultCollection searchResultCollection = searcher.FindAll())
                {
                    LogConstants.LDAP.Debug("Checking through {0} results", searchResultCollection.Count);
                    foreach (SearchResult searchResult in searchResultCollection)
                    {
                        ActiveDirectoryMember adMember = new ActiveDirectoryMember(searchResult.Properties, server);
                        results.Users.Add(adMember);
                        adMember.Manager = SetManagerValueToSAMAccountName(server, adMember);
                        if (adMember.HasMoreMembers)
                        {
                            results.HasMore = true;
                            results.Index = GetNextMemberIndexFromProperty(adMember.MemberRangeVarName);
                        }
                    }
                    LogConstants.LDAP.Debug("Continuing to next OU.");
                }
                LogConstants.LDAP.Debug(string.Format("Finishing LDAP Queries with a total of {0} results to sync", results.Users.Count));
            }
            return results;
        }

        /// <summary>
        /// Returns the groups named in the user's MemberOf values, each as a member with only
        /// DistinguishedName set. An empty name or an unknown user gives an empty result without
        /// error.
        /// </summary>
        public static ADGroupSearchResult GetGroupsForUser(PortableActiveDirectoryServerRegistation server, string userSAMAccountName)
        {
            ADGroupSearchResult adGroupSearchResult = new ADGroupSearchResult();
            if (!string.IsNullOrEmpty(userSAMAccountName))
            {
                using (DirectorySearcher searcher = server.GetSearcher(null, true))
                {
                    // The filter has no objectClass clause, so FindOne takes the first entry of
                    // any class with this sAMAccountName.
                    searcher.Filter = "(sAMAccountName=" + LDAPEscapeGroupName(userSAMAccountName) + ")";
                    SearchResult searchResult = searcher.FindOne();
                    if (searchResult != null)
                    {
                        foreach (Object memberOfPropertyValue in searchResult.Properties["MemberOf"])
                        {
                            ActiveDirectoryMember member = new ActiveDirectoryMember();
                            member.DistinguishedName = memberOfPropertyValue as string;
                            adGroupSearchResult.Groups.Add(member);
                        }
                    }
                }
            }
            return adGroupSearchResult;
        }

        public static string GetSAMAccountNameFromCN(PortableActiveDirectoryServerRegistation server, string userCN)
        {
            string results = string.Empty;
            try
            {
                using (DirectorySearcher searcher = new DirectorySearcher(
                    new DirectoryEntry(
                        string.Format("LDAP://{0}/{1}", server.Domain, userCN), server.ElevatedUser, server.ElevatedPassword)))
                {
                    using (SearchResultCollection searchResults = searcher.FindAll())
                    foreach (SearchResult searchResult in searchResults) {
                        if (searchResult.Properties.Contains("sAMAccountName"))
                        {
                            results = searchResult.Properties["sAMAccountName"][0] as string;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                LogConstants.LDAP.Error(e, "Exception getting SAM account name");
            }
            return results;
        }

        /// <summary>
        /// Like LDAPEscapeGroupName but with upper-case hex, no NUL replacement, and null returned
        /// as null, which callers use to mean no filter.
        /// </summary>
        private static string EscapeFilterString(String filterString)
        {
            if (filterString == null)
            {
                return null;
            }
            return filterString.
                Replace("\\", "\\5C").
                Replace("*", "\\2A").
                Replace("(", "\\28").
                Replace(")", "\\29");
        }

        /// <summary>
        /// Returns DirectoryEntry objects for OUs whose OU attribute contains the escaped text, or
        /// all OUs when ouFilter is null. The entries are returned undisposed, so the caller must
        /// dispose them.
        /// </summary>
        public static DirectoryEntry[] GetOUs(PortableActiveDirectoryServerRegistation server, String ouFilter)
        {
            try
            {
                ouFilter = EscapeFilterString(ouFilter);

                using (DirectorySearcher searcher = server.GetSearcher(null, true))
                {
                    // Getting all groups by default
                    searcher.Filter = "(&(objectClass=organizationalUnit))";


                    if (ouFilter != null)
                    {
                        searcher.Filter = "(&(objectClass=organizationalUnit)(OU=*" + ouFilter + "*))";
                    }

                    searcher.SearchScope = SearchScope.Subtree;
                    SearchResultCollection foundOUSearchResults = searcher.FindAll();
                    List<DirectoryEntry> result = new List<DirectoryEntry>();
                    for (int i = 0; i < foundOUSearchResults.Count; i++)
                    {
                        SearchResult searchResult = foundOUSearchResults[i];
                        DirectoryEntry entry = searchResult.GetDirectoryEntry();

                        result.Add(entry);
                    }

                    return result.ToArray();
                }
            }
            catch (Exception e)
            {
                log.Exception(e);
                throw new Exception("Invalid search parameter or server is not operational");
            }
        }

        /// <summary>
        /// Lists entries under a parent for settings screens with a caller-supplied filter, capped
        /// at maxSizeOfResult and a 20-second server time limit. Filters containing class=group
        /// search the whole subtree; any other filter sees only the parent's direct children.
        /// </summary>
        public static ActiveDirectoryMember[] GetActiveDirectoryMembersFromParentForADSettings(PortableActiveDirectoryServerRegistation server, string parent, string filterString, int maxSizeOfResult)
        {
            List<ActiveDirectoryMember> result = new List<ActiveDirectoryMember>();

            if (server.UseAgent)
            {
                return ActiveDirectoryQueryUtilityAgentInstructor.InternalGetActiveDirectoryMembersFromParent(
                server,
                parent,
                filterString,
                maxSizeOfResult);
            }

            using (DirectorySearcher searcher = server.GetSearcher(parent, false))
            {
                searcher.Filter = filterString;
                searcher.PageSize = 1000;
                searcher.SizeLimit = maxSizeOfResult;
                searcher.ServerTimeLimit = new TimeSpan(0, 0, 20);

                // Contains is case-sensitive, so objectClass=group and objectclass=group both
                // match but ObjectClass=Group does not.
                if (filterString.Contains("class=group"))
                {
                    searcher.SearchScope = SearchScope.Subtree;
                }
                else
                {
                    searcher.SearchScope = SearchScope.OneLevel;
                }

                using (SearchResultCollection collection = searcher.FindAll())
                {
                    foreach (SearchResult Aresult in collection)
                    {
                        ActiveDirectoryMember member = new ActiveDirectoryMember(Aresult.Properties, server);
                        //if managerCN references this, resolve it to SAMAccoutName here
                        if (!string.IsNullOrEmpty(member.Manager) && member.Manager.StartsWith("CN"))
                        {
                            //get sam account name
                            string samAccountName = GetSAMAccountNameFromCN(server, member.Manager);
                            if (!string.IsNullOrEmpty(samAccountName))
                            {
                                member.Manager = samAccountName;
                            }
                        }
                        result.Add(member);
                    }
                    searcher.SearchScope = SearchScope.Subtree;
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Answers cached names first and looks the rest up through the agent or directly, then
        /// caches every fetched pair, including those with a null id. Cached pairs come before
        /// fetched ones, so output order can differ from input order. With a null server, uncached
        /// names are left out.
        /// </summary>
        public static ADNameValuePairResult[] GetGroupIdsByGroupNames(PortableActiveDirectoryServerRegistation server, string[] groupDNs)
        {
            List<string> needToGetGroupDetail = new List<string>();
            List<ADNameValuePairResult> groupResult = new List<ADNameValuePairResult>();
            foreach (string eachDN in groupDNs)
            {
                string foundId;
                if (GROUPIDCACHE.TryGetValue(eachDN, out foundId))
                {
                    groupResult.Add(new ADNameValuePairResult(eachDN, foundId));
                }
                else
                {
                    needToGetGroupDetail.Add(eachDN);
                }
            }

            if (needToGetGroupDetail.Any() && server != null)
            {
                ADNameValuePairResult[] groupInfoResult = null;
                if (server.UseAgent)
                {
                    groupInfoResult = ActiveDirectoryQueryUtilityAgentInstructor.GetGroupIdsByGroupNames(server, needToGetGroupDetail.ToArray());
                }
                else
                {
                    groupInfoResult = InternalGetGroupIdsByGroupNames(server, needToGetGroupDetail);
                }

                foreach (ADNameValuePairResult item in groupInfoResult)
                {
                    GROUPIDCACHE[item.Name] = item.Value;
                    groupResult.Add(item);
                }
            }

            return groupResult.ToArray();
        }
    }
}
