/*
 * Workflow steps for groups and organizational units. Each lookup builds a DirectorySearcher from
 * the connection settings and hands it to ActiveDirectoryMethods or ActiveDirectoryUserMethods,
 * while group creation goes through System.DirectoryServices.AccountManagement instead. Group
 * membership is read in two passes: first the group is found by name, then a second searcher built
 * from that group reads its member attribute in a numbered range. The overloads that take server,
 * user and password only wrap them in ADStepSettings and delegate.
 */
using System;
using TorveNor;
using TorveNor.Design.Flow;
using System.DirectoryServices;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory;
using System.DirectoryServices.AccountManagement;

namespace ActiveDirectory
{
    [AutoRegisterMethodsOnClass(true, "Integration/Active Directory", RegisterForAgents = true)]
    public class ActiveDirectorySteps
    {
        [Obsolete]
        [ExcludeMethodOnAutoRegister]
        public static ADGroup[] ListGroupsInActiveDirectory(string serverIp, string userName, string pwd)
        {
            return ListGroupsInActiveDirectory(new ADStepSettings(serverIp, userName, pwd));
        }

        public static ADGroup[] ListGroupsInActiveDirectory(ADStepSettings ConnectionSettings)
        {
            DirectorySearcher searcher = ActiveDirectoryMethods.GetSearcher(ConnectionSettings);
            var result = ActiveDirectoryMethods.ListAllGroups(searcher);
            return result;
        }

        /// <summary>
        /// Reads the value as a Windows file time in UTC, counted in 100-nanosecond ticks; a
        /// negative value makes FromFileTimeUtc throw ArgumentOutOfRangeException.
        /// </summary>
        public DateTime ConvertActiveDirectoryUTCTimeToDateTime(Int64 longValue)
        {
            var converted = System.DateTime.FromFileTimeUtc(longValue);
            return converted;
        }

        /// <summary>
        /// The name search can return several groups, so only one whose Name equals groupName
        /// exactly, case included, is used. The member range is fixed at 0-1500; a caller that sees
        /// EndOfListFound false can continue with ListUsersInGroupWithRange from NextIndex.
        /// </summary>
        public static ADUserResultWithRange ListUsersInGroup(ADStepSettings ConnectionSettings, string groupName)
        {
            DirectorySearcher searcher = ActiveDirectoryMethods.GetSearcher(ConnectionSettings);
            var groups = ActiveDirectoryMethods.FindGroupByName(searcher, groupName);
            var thegroup = groups.FirstOrDefault(x => x.Name == groupName);
            if (thegroup == null)
                throw new BusinessRuleException("Group not found.");

            DirectorySearcher searcher2 = ActiveDirectoryMethods.GetSearcher(ConnectionSettings, thegroup);
            return ActiveDirectoryUserMethods.GetAllUsersInGroup(searcher2, ConnectionSettings, 0, 1500);
        }
        /// <summary>
        /// The check limits only the width of the range. StartIndex 1500 with EndIndex 2999 passes
        /// with a difference of 1499, while 0 with 2000 throws; the indices are otherwise passed
        /// through unchanged.
        /// </summary>
        public static ADUserResultWithRange ListUsersInGroupWithRange(ADStepSettings ConnectionSettings, string groupName, int StartIndex, int EndIndex)
        {
            if ((EndIndex - StartIndex) > 1500)
                throw new BusinessRuleException("AD fetches are limited to 1500 entries at a time.");

            DirectorySearcher searcher = ActiveDirectoryMethods.GetSearcher(ConnectionSettings);
            var groups = ActiveDirectoryMethods.FindGroupByName(searcher, groupName);
            var thegroup = groups.FirstOrDefault(x => x.Name == groupName);
            if (thegroup == null)
                throw new BusinessRuleException("Group not found.");

            DirectorySearcher searcher2 = ActiveDirectoryMethods.GetSearcher(ConnectionSettings, thegroup);
            return ActiveDirectoryUserMethods.GetAllUsersInGroup(searcher2, ConnectionSettings, StartIndex, EndIndex);
        }
        [ExcludeMethodOnAutoRegister]
        public static ADOrgUnit[] ListOrgUnitInActiveDirectory(string serverIp, string userName, string pwd)
        {
            return ListOrgUnitInActiveDirectory(new ADStepSettings(serverIp, userName, pwd));
        }

        public static ADOrgUnit[] ListOrgUnitInActiveDirectory(ADStepSettings ConnectionSettings)
        {
            DirectorySearcher searcher = ActiveDirectoryMethods.GetSearcher(ConnectionSettings);
            var result = ActiveDirectoryMethods.ListAllOUs(searcher);
            return result;
        }

        [ExcludeMethodOnAutoRegister]
        public static void CreateGroup(string serverIpOrDomain, string optionalContainer, string userName, string pwd, string newGroupName, bool isSecurityGroup, string description)
        {
            CreateGroup(new ADStepSettings(serverIpOrDomain, userName, pwd), optionalContainer, newGroupName, isSecurityGroup, description);
        }
        /// <summary>
        /// Every group created here gets local scope whatever the inputs are. Save writes it under
        /// optionalContainer in the domain named by ServerIPorName, using the account in the
        /// settings.
        /// </summary>
        public static void CreateGroup(ADStepSettings ConnectionSettings, string optionalContainer, string newGroupName, bool isSecurityGroup, string description)
        {
            PrincipalContext context = new PrincipalContext(ContextType.Domain, ConnectionSettings.ServerIPorName, optionalContainer, ConnectionSettings.User, ConnectionSettings.Password);
            GroupPrincipal group = new GroupPrincipal(context);
            group.GroupScope = GroupScope.Local;
            group.Name = newGroupName;
            group.Description = description;
            group.IsSecurityGroup = isSecurityGroup;
            group.Save();
        }

    }
}
