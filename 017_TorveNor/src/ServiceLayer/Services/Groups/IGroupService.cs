using System;
using System.Security;
using System.ServiceModel;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Groups
{
    /// <summary>
    /// WCF contract for groups. Operation names must be unique within it.
    /// </summary>
    [ServiceContract]
    public interface IGroupService : IBaseEntityService<TorveNor.ServiceLayer.Services.Accounts.Group>,
        IBaseEntityActivationService
    {
        /// <summary>
        /// Adds the new group.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="group">The group.</param>
        [OperationContract]
        void AddNewGroup(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Accounts.Group group);

        /// <summary>
        /// Gets the by group name.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <returns></returns>
        [OperationContract]
        TorveNor.ServiceLayer.Services.Accounts.Group GetByGroupName(AbstractUserContext userContext, string groupName);


        /// <summary>
        /// Looks a group up by its LDAP object id rather than by name.
        /// </summary>
        [OperationContract]
        TorveNor.ServiceLayer.Services.Accounts.Group GetByGroupLDAPObjectId(AbstractUserContext userContext, string LDAPObjectId);


        /// <summary>
        /// Gets the by group names.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="groupNames">The group names.</param>
        /// <returns></returns>
        [OperationContract]
        TorveNor.ServiceLayer.Services.Accounts.Group[] GetByGroupNames(AbstractUserContext userContext, string[] groupNames);


        /// <summary>
        /// Adds the module rights.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="groupId">The group id.</param>
        /// <param name="moduleRightsClassName">Name of the module rights class.</param>
        /// <param name="isModuleRightsAdministrator">if set to <c>true</c> [is module rights administrator].</param>
        [OperationContract]
        void AddModuleRights(AbstractUserContext userContext, string groupId, string moduleRightsClassName, bool isModuleRightsAdministrator);


        /// <summary>
        /// Gets the group module rights list.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="groupId">The group id.</param>
        /// <returns></returns>
        [OperationContract]
        string[] GetGroupModuleRightsList(AbstractUserContext userContext, string groupId);


        /// <summary>
        /// Removes the module rights.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="groupId">The group id.</param>
        /// <param name="moduleRightsClassName">Name of the module rights class.</param>
        [OperationContract]
        void RemoveModuleRights(AbstractUserContext userContext, string groupId, string moduleRightsClassName);


        /// <summary>
        /// Sets the group accounts.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="groupId">The group id.</param>
        /// <param name="accountIds">The account ids.</param>
        [OperationContract]
        void SetGroupAccounts(AbstractUserContext userContext, string groupId, string[] accountIds);

        /// <summary>
        /// Find a group based on the given text and retrun a collection of groups the closest match equal to countDesired
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="text">The Searched text.</param>
        /// <param name="countDesired">The a maximum desired count the resultant collection should exclude.</param>
        /// <returns></returns>
        [OperationContract]
        GroupSearchReturn SearchGroups(AbstractUserContext userContext, string text, int countDesired);

        /// <summary>
        /// Adds a rights instance directly, where AddModuleRights takes a class name.
        /// </summary>
        [OperationContract]
        void AddModuleRightsInstance(AbstractUserContext userContext, string groupID, AbstractModuleRights rights);

        /// <summary>
        /// returns an array of accounts related to a given group
        /// </summary>
        /// <returns></returns>
        /// <param name="userContext">The user context.</param>
        /// <param name="groupID">The group id.</param>
        [OperationContract]
        Account[] GetAccountsForGroup(AbstractUserContext userContext, String groupID);

        /// <summary>
        /// Filtered by the search text and capped by count.
        /// </summary>
        [OperationContract]
        Account[] GetLimitedAccountsForGroup(AbstractUserContext userContext, String groupID, String searchText, int count);

        /// <summary>
        /// Returns the groups that the account belongs to.
        /// </summary>
        [OperationContract]
        TorveNor.ServiceLayer.Services.Accounts.Group[] GetGroupsForAccount(AbstractUserContext userContext, String accountId);

        /// <summary>
        /// Gets the groups the current user is in
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <returns></returns>
        [OperationContract]
        TorveNor.ServiceLayer.Services.Accounts.Group[] GetMyGroups(AbstractUserContext userContext);

        /// <summary>
        /// Nullable result, so callers must handle null as well as zero.
        /// </summary>
        [OperationContract]
        int? GetGroupMemberCount(AbstractUserContext userContext, string GroupId);

        /// <summary>
        /// A null Limit passes no cap.
        /// </summary>
        [OperationContract]
        TorveNor.ServiceLayer.Services.Accounts.Account[] GetUsersInGroupByGroupId(AbstractUserContext userContext, string GroupId, int? Limit);

        /// <summary>
        /// Filters the group's accounts by text. A null Limit passes no cap.
        /// </summary>
        [OperationContract]
        TorveNor.ServiceLayer.Services.Accounts.Account[] FilterAssociatedAccountsByGroupId(AbstractUserContext userContext, string GroupId, string FilterString, int? Limit);

        /// <summary>
        /// Count of abstained accounts. The result is nullable.
        /// </summary>
        [OperationContract]
        int? GetAbstainedAccountCountByGroupId(AbstractUserContext userContext, string GroupId);

        /// <summary>
        /// A null Limit passes no cap.
        /// </summary>
        [OperationContract]
        TorveNor.ServiceLayer.Services.Accounts.Account[] GetAbstainedAccountsByGroupId(AbstractUserContext userContext, string GroupId, int? Limit);

        /// <summary>
        /// Filter counterpart of GetAbstainedAccountsByGroupId.
        /// </summary>
        [OperationContract]
        TorveNor.ServiceLayer.Services.Accounts.Account[] FilterAbstainedAccountsByGroupId(AbstractUserContext userContext, string GroupId, string FilterString, int? Limit);
    }
}
