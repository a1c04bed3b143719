/*
 * Group, org-unit and user-listing steps that AutoRegisterMethodsOnClass registers, for agents as
 * well, under the Active Directory integration category. Overloads that take a raw server, user
 * and password are excluded from registration and only wrap those values in ADStepSettings. Each
 * step gets a DirectorySearcher from ActiveDirectoryMethods.GetSearcher, in some calls passing a
 * group or org unit as the second argument, and hands it to ActiveDirectoryMethods or
 * ActiveDirectoryUserMethods. Listing a group's members first finds the group by exact name, then
 * searches from that group and reads its member attribute in ranges.
 */
using ActiveDirectory;
using TorveNor;
using TorveNor.Design.Flow;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;

namespace ActiveDirectory
{
    [AutoRegisterMethodsOnClass(true, "Integration/Active Directory", RegisterForAgents = true)]
    public class ActiveDirectorySteps
    {

        [ExcludeMethodOnAutoRegister]
        [Obsolete]
        public static ADGroup[] ListGroupsInActiveDirectory(string serverIp, string userName, string pwd)
        {
            return ListGroupsInActiveDirectory(new ADStepSettings(serverIp, userName, pwd));
        }

        public static ADGroup[] ListGroupsInActiveDirectory(ADStepSettings ConnectionSettings)
        {
            var searcher = ActiveDirectoryMethods.GetSearcher(ConnectionSettings);
            return ActiveDirectoryMethods.ListAllGroups(searcher);
        }

        public static ADGroup[] FindGroupsByName(ADStepSettings ConnectionSettings, string groupName)
        {
            var searcher = ActiveDirectoryMethods.GetSearcher(ConnectionSettings, null);
            return ActiveDirectoryMethods.FindGroupByName(searcher, groupName);
        }
        
        /// <summary>
        /// The name match is exact and case-sensitive, so a hit that differs only in casing still
        /// ends in "Group not found."; the first equal name wins.
        /// </summary>
        public static ADGroup FindGroupByName(ADStepSettings ConnectionSettings, string groupName)
        {
            ADGroup[] groups = FindGroupsByName(ConnectionSettings, groupName);
            var result = groups.FirstOrDefault(x => x.Name == groupName);
            if (result == null)
                throw new BusinessRuleException("Group not found.");
            return result;
        }

        /// <summary>
        /// Unlike the other methods here, this one is an instance method. It reads the value as a
        /// Windows file time in 100-nanosecond UTC ticks; negative values, and values past
        /// DateTime.MaxValue such as Int64.MaxValue, throw ArgumentOutOfRangeException.
        /// </summary>
        public DateTime ConvertActiveDirectoryUTCTimeToDateTime(long longValue)
        {
            return DateTime.FromFileTimeUtc(longValue);
        }

        /// <summary>
        /// Returns only the first chunk, members 0 to 1500; callers that need more use
        /// ListUsersInGroupWithRange with NextIndex.
        /// </summary>
        public static ADUserResultWithRange ListUsersInGroup(ADStepSettings ConnectionSettings, string groupName)
        {
            var searcher = ActiveDirectoryMethods.GetSearcher(ConnectionSettings, null);
            // This first search only locates the group; a second searcher, built from the group
            // that was found, reads its members.
            ADGroup[] groups = ActiveDirectoryMethods.FindGroupByName(searcher, groupName);
            var result = groups.FirstOrDefault(x => x.Name == groupName);
            if (result == null)
                throw new BusinessRuleException("Group not found.");
            var searcherForGroupMembers = ActiveDirectoryMethods.GetSearcher(ConnectionSettings, result);
            return ActiveDirectoryUserMethods.GetAllUsersInGroup(searcherForGroupMembers, ConnectionSettings, 0, 1500);
        }

        /// <summary>
        /// Limit becomes the searcher's PageSize, so it sets the page size for paged retrieval
        /// rather than capping how many users come back. Both -1 and 0 leave paging off, so the
        /// server's own size limit applies; any other negative value makes the PageSize setter
        /// throw ArgumentException.
        /// </summary>
        public static ADUser[] ListUsersInOU(ADStepSettings ConnectionSettings, string OU,int Limit )
        {
            if (Limit == -1)
            {
                Limit = 0;
            }
            ADStepSettings userSettings = ConnectionSettings;
            // Only Path is set on the org unit, so the OU string is all that GetSearcher receives
            // from it; both the searcher and its root entry are disposed when the method returns.
            using (var searcherOU = ActiveDirectoryMethods.GetSearcher(userSettings, new ADOrgUnit() { Path = OU }))
            using (var searchRoot = searcherOU.SearchRoot)
            {
                searcherOU.PageSize = Limit;
                searcherOU.Filter = "(&(objectCategory=person))";
                // The other ADUser fields are filled only if GetSearcher already listed them in
                // PropertiesToLoad.
                searcherOU.PropertiesToLoad.Add("samAccountName");
                searcherOU.PropertiesToLoad.Add("distinguishedname");

                List<ADUser> resultList = new List<ADUser>();
                using (SearchResultCollection results = searcherOU.FindAll())
                {
                    foreach (SearchResult r in results)
                    {
                        resultList.Add(new ADUser(r));
                    }
                }
                return resultList.ToArray();
            }
        }

        public static ADUserResultWithRange ListUsersInGroupWithRange(ADStepSettings ConnectionSettings, string groupName, int StartIndex, int EndIndex)
        {
            // Only the span between the indexes is checked here: 0 to 1500 passes (a difference of
            // 1500), while 0 to 1501 throws.
            if ((EndIndex - StartIndex) > 1500)
            {
                throw new BusinessRuleException("AD fetches are limited to 1500 entries at a time.");
            }
            var searcher = ActiveDirectoryMethods.GetSearcher(ConnectionSettings, null);
            ADGroup[] groups = ActiveDirectoryMethods.FindGroupByName(searcher, groupName);
            var result = groups.FirstOrDefault(x => x.Name == groupName);
            if (result == null)
                throw new BusinessRuleException("Group not found.");
            var searcherForGroupMembers = ActiveDirectoryMethods.GetSearcher(ConnectionSettings, result);
            // To read the whole list, pass the returned NextIndex as the next StartIndex until
            // EndOfListFound is true.
            return ActiveDirectoryUserMethods.GetAllUsersInGroup(searcherForGroupMembers, ConnectionSettings, StartIndex, EndIndex);
        }

        [ExcludeMethodOnAutoRegister]
        public static ADOrgUnit[] ListOrgUnitInActiveDirectory(string serverIp, string userName, string pwd)
        {
            return ListOrgUnitInActiveDirectory(new ADStepSettings(serverIp, userName, pwd));
        }

        public static ADOrgUnit[] ListOrgUnitInActiveDirectory(ADStepSettings ConnectionSettings)
        {
            var searcher = ActiveDirectoryMethods.GetSearcher(ConnectionSettings);
            return ActiveDirectoryMethods.ListAllOUs(searcher);
        }

        [ExcludeMethodOnAutoRegister]
        public static void CreateGroup(string serverIpOrDomain, string optionalContainer, string userName, string pwd, string newGroupName, bool isSecurityGroup, string description)
        {
            CreateGroup(new ADStepSettings(serverIpOrDomain, userName, pwd), optionalContainer, newGroupName, isSecurityGroup, description);
        }
        /// <summary>
        /// Creates a domain-local group that uses newGroupName as both Name and SamAccountName; an
        /// isSecurityGroup of false gives a distribution group. optionalContainer is the container
        /// the context binds to, and Save commits the group to the directory, throwing if it cannot
        /// be created.
        /// </summary>
        public static void CreateGroup(ADStepSettings ConnectionSettings,string optionalContainer, string newGroupName, bool isSecurityGroup, string description)
        {     
            PrincipalContext ctx = new PrincipalContext(ContextType.Domain,
                    ConnectionSettings.ServerIPorName, optionalContainer,
                    ConnectionSettings.User, ConnectionSettings.Password);

            var grp = new GroupPrincipal(ctx)
            {
                GroupScope = GroupScope.Local,
                Name = newGroupName,
                SamAccountName = newGroupName,
                Description = description,
                IsSecurityGroup = isSecurityGroup
            };
            grp.Save();
        }
    }
}
