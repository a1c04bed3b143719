using TorveNor.Data.Utilities;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;


namespace TorveNor.ServiceLayer.Services.Assignments
{
    /// <summary>
    /// The primary service for managing assignments in the system
    /// </summary>
    [ServiceContract]
    public interface IAssignmentService : IBaseEntityService<Assignment>, IBaseEntityActivationService, IAuthenticatedService
    {
        /// <summary>
        /// Associates an assignment with a portal account
        /// </summary>
        /// <param name="context"></param>
        /// <param name="assignmentID">The assignment ID</param>
        /// <param name="identifier">The identifier of the portal account</param>
        /// <param name="identifierType">The kind of identifier that is passed</param>
        [OperationContract]
        void AddAssignmentForUser(AbstractUserContext context, string assignmentID, string identifier, UserIdentifierType identifierType);

        /// <summary>
        /// Associates an assignment with a group
        /// </summary>
        /// <param name="context"></param>
        /// <param name="assignmentID">The assignment ID</param>
        /// <param name="identifier">The identifier of the group</param>
        /// <param name="identifierType">The kind of identifier that is passed</param>
        [OperationContract]
        void AddAssignmentForGroup(AbstractUserContext context, string assignmentID, string identifier, GroupIdentifierType identifierType);

        /// <summary>
        /// Associates an assignment with every portal account that has the given right for the given folder.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="assignmentID">The assignment ID</param>
        /// <param name="right">The right to filter by</param>
        [OperationContract]
        void AddAssignmentForFolderRights(AbstractUserContext context, string assignmentID, AssignmentFolderRights right);

        /// <summary>
        /// Creates a simple assignment and assigns it to user. People that receive assignments cannot be admin, so you need to pass userid or email so the assignment can be assigned
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="entityID"></param>
        /// <param name="toDo"></param>
        /// <param name="identifier"></param>
        /// <param name="identifierType"></param>
        [OperationContract]
        void AddSimpleAssignmentForUser(AbstractUserContext userContext, string entityID, TitleAndDescription toDo, string identifier, UserIdentifierType identifierType);

        /// <summary>
        /// Adds assignment to users with role.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="assignmentID"></param>
        /// <param name="roleTypeId"></param>
        [OperationContract]
        void AddAssignmentForRole(AbstractUserContext context, string assignmentID, string roleTypeId);

        /// <summary>
        /// Creates a simple assignment and assigns it to a group. The identifierType tells the
        /// service how to read identifier, as in AddAssignmentForUser and AddAssignmentForGroup.
        /// </summary>
        [OperationContract]
        void AddSimpleAssignmentForGroup(AbstractUserContext userContext, string entityID, TitleAndDescription toDo, string identifier, GroupIdentifierType identifierType);

        /// <summary>
        /// Creates a simple assignment and assigns it to every portal account that holds the given
        /// right for the folder. Nothing here names individual users, so who receives it depends on
        /// the folder's rights.
        /// </summary>
        [OperationContract]
        void AddSimpleAssignmentForFolderRights(AbstractUserContext userContext, string entityID, TitleAndDescription toDo, AssignmentFolderRights right);

        /// <summary>
        /// Creates assignment with no assignee. Will be seen by all admins.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="entityID"></param>
        /// <param name="toDo"></param>
        [OperationContract]
        void AddSimpleAssignment(AbstractUserContext userContext, string entityID, TitleAndDescription toDo);

        /// <summary>
        /// Creates a simple assignment and assigns it to a role.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="entityID"></param>
        /// <param name="toDo"></param>
        /// <param name="roleTypeId"></param>
        [OperationContract]
        void AddSimpleAssignmentForRole(AbstractUserContext userContext, string entityID, TitleAndDescription toDo, string roleTypeId);

        /// <summary>
        /// Sends a reminder for an existing assignment. The assignment is named by its ID alone, so
        /// the recipients are whoever is linked to it at the moment of the call.
        /// </summary>
        [OperationContract]
        void SendReminderforAssignment(AbstractUserContext userContext, string assignmentId);

        /// <summary>
        /// Removes the link between the assignment and a user
        /// </summary>
        /// <param name="context"></param>
        /// <param name="assignmentID"></param>
        /// <param name="identifier"></param>
        /// <param name="identifierType"></param>
        [OperationContract]
        void RemoveAssignmentForUser(AbstractUserContext context, string assignmentID, string identifier, UserIdentifierType identifierType);

        /// <summary>
        /// Removes the link between the assignment and a group
        /// </summary>
        /// <param name="context"></param>
        /// <param name="assignmentID"></param>
        /// <param name="identifier"></param>
        /// <param name="identifierType"></param>
        [OperationContract]
        void RemoveAssignmentForGroup(AbstractUserContext context, string assignmentID, string identifier, GroupIdentifierType identifierType);

        /// <summary>
        /// Removes the link between the assignment and a folder right
        /// </summary>
        /// <param name="context"></param>
        /// <param name="assignmentID"></param>
        /// <param name="right"></param>
        [OperationContract]
        void RemoveAssignmentForFolderRights(AbstractUserContext context, string assignmentID, AssignmentFolderRights right);


        /// <summary>
        /// Removes the link between assignment and role
        /// </summary>
        /// <param name="context"></param>
        /// <param name="assignmentID"></param>
        /// <param name="roleName"></param>
        [OperationContract]
        void RemoveAssignmentForRole(AbstractUserContext context, string assignmentID, string roleName);


        /// <summary>
        /// Marks the assignment as complete
        /// </summary>
        /// <param name="context"></param>
        /// <param name="assignmentID"></param>
        [OperationContract]
        void CompleteAssignment(AbstractUserContext context, string assignmentID);

        /// <summary>
        /// Marks the assignment as complete and adds note
        /// </summary>
        /// <param name="context"></param>
        /// <param name="assignmentID"></param>
        /// <param name="notes"></param>
        /// <param name="resultPath"></param>
        [OperationContract]
        void CompleteAssignmentWithNotes(AbstractUserContext context, string assignmentID, string notes, string resultPath);

        /// <summary>
        /// Gets the portal accounts that are linked to the specified assignment
        /// </summary>
        /// <param name="context"></param>
        /// <param name="assignmentID"></param>
        /// <returns></returns>
        [OperationContract]
        Account[] GetAccountsWithAssignment(AbstractUserContext context, string assignmentID);

        /// <summary>
        /// Checks whether an assignment is for the given account or any group assigned to that assignment that account is in
        /// </summary>
        /// <param name="context"></param>
        /// <param name="accountId"></param>
        /// <param name="assignmentId"></param>
        /// <returns></returns>
        [OperationContract]
        bool AccountRightForAssignment(AbstractUserContext context, string accountId, string assignmentId);

        /// <summary>
        /// Gets the portal accounts that are linked to the specified assignment
        /// </summary>
        /// <param name="context"></param>
        /// <param name="assignmentID"></param>
        /// <returns></returns>
        [OperationContract]
        Account[] GetNonEffectiveAccountsWithAssignment(AbstractUserContext context, string assignmentID);

        /// <summary>
        /// Gets an array of the current version of assignments in the folder. 
        /// This is based on getting the task folder and then the assignment. 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="taskFolderID"></param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetAssignmentsForFolder(AbstractUserContext context, string taskFolderID);

        /// <summary>
        /// Gets the current assignments for the given folder and the current activity state for the assignment.
        /// For the folder's current activity state, use GetAssignmentsInFolderByFolderState
        /// </summary>
        /// <param name="context"></param>
        /// <param name="taskFolderID"></param>
        /// <param name="stateName">Name of state to get assignments in</param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetAssignmentsForFolderValidForState(AbstractUserContext context, string taskFolderID, string stateName);

        /// <summary>
        /// Gets an array of the assignments in the folder at the assignments current state
        /// This is based on getting the task folder and then the assignment. 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="taskFolderID"></param>
        /// <param name="stateName">Name of state to get assignments in</param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetAssignmentsInFolderByAssignmentState(AbstractUserContext context, string taskFolderID, string stateName);

        /// <summary>
        /// Gets an array of the assignments in the folder at the current state of the folders current activity state.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="taskFolderID"></param>
        /// <param name="stateName">Name of state to get assignments in</param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetAssignmentsInFolderByFolderState(AbstractUserContext context, string taskFolderID, string stateName);

        /// <summary>
        /// Gets the accounts linked to the assignments in the folder.
        /// This is based on getting the task folder and then the assignment. 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="taskFolderID"></param>
        /// <returns></returns>
        [OperationContract]
        Account[] GetAccountsWithAssignments(AbstractUserContext context, string taskFolderID);

        /// <summary>
        /// Gets the groups linked to the assignments in the folder.
        /// This is based on getting the task folder and then the assignment. 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="taskFolderID"></param>
        /// <returns></returns>
        [OperationContract]
        Group[] GetGroupAssignments(AbstractUserContext context, string taskFolderID);

        /// <summary>
        /// Gets the system settings for assignments such as AllowFileUploads, AllowEmailLinks etc.
        /// </summary>
        /// <param name="userContext"></param>
        /// <returns></returns>
        [OperationContract]
        AssignmentSettings GetAssignmentSettings(AbstractUserContext userContext);

        /// <summary>
        /// Gets the groups for the given assignment
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="assignmentID"></param>
        /// <returns></returns>
        [OperationContract]
        Group[] GetGroupsWithAssignment(AbstractUserContext userContext, string assignmentID);

        /// <summary>
        /// Gets the folder rights for the given assignment
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="assignmentID"></param>
        /// <returns></returns>
        [OperationContract]
        AssignmentFolderRights[] GetAssignedFolderRightsForAssignment(AbstractUserContext userContext, string assignmentID);

        /// <summary>
        /// Returns all defined Assignment Roles in the system.
        /// </summary>
        /// <param name="userContext"></param>
        /// <returns></returns>
        [OperationContract]
        AssignmentRoleType[] GetAllRoles(AbstractUserContext userContext);


        /// <summary>
        /// Returns all assignment roles with the given id's
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        [OperationContract]
        AssignmentRoleType[] GetAllRolesByIDs(AbstractUserContext userContext, string[] ids);


        /// <summary>
        /// Gets all folder rights names, and ids of folder rights.
        /// </summary>
        /// <param name="userContext"></param>
        /// <returns></returns>
        [OperationContract]
        DataPair[] GetAllFolderRightsWithNames(AbstractUserContext userContext);
        

        /// <summary>
        /// Returns all roles assigned to an assignment.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="assignmentID"></param>
        /// <returns></returns>
        [OperationContract]
        AssignmentRoleType[] GetRolesForAssignment(AbstractUserContext userContext, string assignmentID);

        /// <summary>
        /// Returns all roles assigned to an assignment.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="assignmentID"></param>
        /// <returns></returns>
        [OperationContract]
        string[] GetAssignmentRolesForAssignment(AbstractUserContext userContext, string assignmentID);
        
        /// <summary>
        /// Checks if the account is assigned directly or indirectly to the assignment.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="accountId"></param>
        /// <param name="assignmentId"></param>
        /// <returns></returns>
        [OperationContract]
        bool IsAccountEffectivelyAssignedTo(AbstractUserContext context, string accountId, string assignmentId);

        /// <summary>
        /// Checks if the account is assigned directly or indirectly to the assignment supports impersonation.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="assignmentId"></param>
        /// <param name="imporsonatedUsersId"></param>
        /// <returns></returns>
        [OperationContract]
        bool IsAccountEffectivelyAssignedToImporsonatedUsers(AbstractUserContext context, string assignmentId, string[] imporsonatedUsersId);

        /// <summary>
        /// Gets all current assignments for a user (including those where the user is part of one of the assignment's roles).
        /// </summary>
        /// <param name="userContext"></param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetMyCurrentAssignments(AbstractUserContext userContext);

        /// <summary>
        /// Gets all assignments for a user (including those where the user is part of one of the assignment's roles).
        /// </summary>
        /// <param name="userContext"></param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetMyAssignments(AbstractUserContext userContext);

        /// <summary>
        /// Gets all startup assignments for a user (including those where the user is part of one of the assignment's roles).
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        [OperationContract]
        [Obsolete]
        Assignment[] GetMyStartupAssignments(AbstractUserContext context);

        /// <summary>
        /// Gets the assignment types of the current user's assignments
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        [OperationContract]
        string[] GetMyAssignmentsTypes(AbstractUserContext context);

        /// <summary>
        /// Gets all current assignments for a user that are in task folders whose names match the given type parameter.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="type">Name of the type to filter by</param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetMyAssignmentsByType(AbstractUserContext context, string type);

        /// <summary>
        /// Gets all current assignments for a user that are in task folders whose IDs match the given folderID parameter.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="folderID"></param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetMyAssignmentsInFolder(AbstractUserContext context, string folderID);

        /// <summary>
        /// Gets all current assignments for a user that match the state passed, if not null or empty
        /// </summary>
        /// <param name="context"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetMyAssignmentsByState(AbstractUserContext context, AssignmentState state);

        /// <summary>
        /// Gets all current assignments with a priority that matches the passed in priority
        /// </summary>
        /// <param name="context"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetMyAssignmentsByPriority(AbstractUserContext context, string priority);

        /// <summary>
        /// Gets all current assignments for a user on which the supplied days, hours, and mins are the periods indicated by the assignmentDateParms passed in. The assignment date parms indicate which period to
        /// consider. Can pass Start, Escalate, Expire, Late, or Warn. Will not return Completed, Deleted, Inactive, or Assigned Assignments.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="days"></param>
        /// <param name="hours"></param>
        /// <param name="mins"></param>
        /// <param name="assignmentDateParms"></param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetMyAssignmentsByAge(AbstractUserContext context, int days, int hours, int mins, AssignmentAgeParms assignmentDateParms);

        /// <summary>
        /// Gets all current assignments for a user on which the first date and second date are within the date parms indicated by the AssignmentDateParms passed in. The assignment date parms indicate which period to
        /// consider. Can pass Start, Escalate, Expire, Late, or Warn. Will not return Completed, Deleted, Inactive, or Assigned Assignments.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="firstDate"></param>
        /// <param name="secondDate"></param>
        /// <param name="assignmentDateParms"></param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetMyAssignmentsByDate(AbstractUserContext context, DateTime firstDate, DateTime secondDate, AssignmentDateParms assignmentDateParms);

        /// <summary>
        /// This method and the date and priority setters below carry no OperationContract
        /// attribute. WCF therefore leaves them out of the service contract, and remote clients
        /// cannot call them through this interface. Add the attribute before expecting a proxy to
        /// expose them.
        /// </summary>
        void SetExpireDate(AbstractUserContext context, string assignmentID, DateTime date);

        /// <summary>
        /// Takes a non-nullable DateTime, so a caller must always supply a start date. The same
        /// holds for the expire date above.
        /// </summary>
        void SetStartDate(AbstractUserContext context, string assignmentID, DateTime date);

        /// <summary>
        /// Unlike the start and expire setters, this one takes a nullable DateTime, so callers may
        /// pass null here. The late and escalate setters below follow the same pattern. Keep the
        /// signatures as they are if callers depend on that difference.
        /// </summary>
        void SetWarnDate(AbstractUserContext context, string assignmentID, DateTime? date);

        /// <summary>
        /// Nullable like the warn date, so null is an accepted argument.
        /// </summary>
        void SetLateDate(AbstractUserContext context, string assignmentID, DateTime? date);

        /// <summary>
        /// Nullable like the warn and late dates, so null is an accepted argument.
        /// </summary>
        void SetEscalateDate(AbstractUserContext context, string assignmentID, DateTime? date);

        /// <summary>
        /// The priority is passed as a plain string rather than a typed value. It is matched
        /// against the names returned by GetAllPriorities.
        /// </summary>
        void SetPriority(AbstractUserContext context, string assignmentID, string priority);

        /// <summary>
        /// Returns the priority names as plain strings. These are the values that SetPriority and
        /// GetMyAssignmentsByPriority take.
        /// </summary>
        [OperationContract]
        string[] GetAllPriorities(AbstractUserContext context);

        /// <summary>
        /// Priorities are addressed by name, so the name works as the key both here and in
        /// ChangePriorityOrder.
        /// </summary>
        [OperationContract]
        void DeletePriority(AbstractUserContext context, string priorityName);

        /// <summary>
        /// The order value sets the priority's position among the others, alongside its name.
        /// </summary>
        [OperationContract]
        void AddPriority(AbstractUserContext context, string priorityName, int order);

        /// <summary>
        /// Only the order changes here; the priority keeps its name, and the name is what
        /// identifies it.
        /// </summary>
        [OperationContract]
        void ChangePriorityOrder(AbstractUserContext context, string priorityName, int order);

        /// <summary>
        /// The three operations below look up assignments by the calling user's own state changes.
        /// The plain form applies no extra filter. The others narrow the result by a starting date
        /// or by a target state.
        /// </summary>
        [OperationContract]
        Assignment[] GetAssignmentsWithStateChangedByMe(AbstractUserContext user);

        /// <summary>
        /// Narrows the result to state changes on or after sinceDate.
        /// </summary>
        [OperationContract]
        Assignment[] GetAssignmentsWithStateChangedByMeSince(AbstractUserContext user, DateTime sinceDate);

        /// <summary>
        /// This overload takes a typed AssignmentState, whereas GetAssignmentsOfState below takes
        /// the state as a string.
        /// </summary>
        [OperationContract]
        Assignment[] GetAssignmentsWithStateChangedByMeForState(AbstractUserContext user, AssignmentState state);

        /// <summary>
        /// Returns all assignments in the given state
        /// </summary>
        /// <param name="user"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetAssignmentsOfState(AbstractUserContext user, string state);

        /// <summary>
        /// Returns all assignments that carry extension data of the given type
        /// </summary>
        /// <param name="context"></param>
        /// <param name="extensionDataTypeName">the full name of the extension data type</param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetAllAssignmentsWithExtensionData(AbstractUserContext context, string extensionDataTypeName);

        /// <summary>
        /// Returns a single Assignment rather than an array, so only one current assignment is
        /// handed back for a folder.
        /// </summary>
        [OperationContract]
        Assignment GetCurrentAssignmentByTaskFolderId(AbstractUserContext context, string taskFolderID);

        /// <summary>
        /// returns assignments by a given accountId
        /// </summary>
        /// <param name="user"></param>
        /// <param name="accountId"></param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetAssignmentsByAccountId(AbstractUserContext user, string accountId);

        /// <summary>
        /// returns assignments by the email address of a user
        /// </summary>
        /// <param name="user"></param>
        /// <param name="emailAddress"></param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetAssignmentsByUserEmail(AbstractUserContext user, string emailAddress);

        /// <summary>
        /// returns current assignments by a given accountId
        /// </summary>
        /// <param name="user"></param>
        /// <param name="accountId"></param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetCurrentAssignmentsByAccountId(AbstractUserContext user, string accountId);

        /// <summary>
        /// returns current assignments by the email address of a user
        /// </summary>
        /// <param name="user"></param>
        /// <param name="emailAddress"></param>
        /// <returns></returns>
        [OperationContract]
        Assignment[] GetCurrentAssignmentsByUserEmail(AbstractUserContext user, string emailAddress);

        /// <summary>
        /// returns current assignment count by a given accountId / email
        /// </summary>
        /// <param name="user"></param>
        /// <param name="emailAddress"></param>
        /// <returns></returns>
        [OperationContract]
        int GetCurrentAssignmentCountByAccountId(AbstractUserContext user, string emailAddress);

        /// <summary>
        /// The three operations below return the actions a user can take on an assignment. They
        /// return all actions, only the primary ones, or a single action picked by name.
        /// </summary>
        [OperationContract]
        BaseActionType[] GetAssignmentActions(AbstractUserContext context, string assignmentId);

        /// <summary>
        /// Returns only the actions marked as primary, a subset of what GetAssignmentActions
        /// returns.
        /// </summary>
        [OperationContract]
        BaseActionType[] GetPrimaryAssignmentActions(AbstractUserContext context, string assignmentId);

        /// <summary>
        /// Looks up one action by its name. The DoAssignment URL operations below also accept an
        /// action name.
        /// </summary>
        [OperationContract]
        BaseActionType GetAssignmentAction(AbstractUserContext context, string assignmentId, string actionName);


        /// <summary>
        /// Returns one action used for viewing an assignment without changing it.
        /// </summary>
        [OperationContract]
        BaseActionType GetViewOnlyAssignmentAction(AbstractUserContext context, string assignmentId);

        /// <summary>
        /// Builds the URL without an action name. GetDoAssignmentUrlByActionName below documents
        /// what happens when the name is null: the primary action is chosen.
        /// </summary>
        [OperationContract]
        String GetDoAssignmentUrl(AbstractUserContext context, string assignmentId);

        /// <summary>
        /// Determines what assignment action to use when generating a DoAssignment URL. Each state in the folder is linked to an action name.
        /// If the action name is null (which is the default), then the action marked as primary on the actions tab is chosen. (Also, if there is
        /// no action with the given name, the primary action is chosen.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="assignmentId"></param>
        /// <param name="actionName"></param>
        /// <returns></returns>
        [OperationContract]
        String GetDoAssignmentUrlByActionName(AbstractUserContext context, string assignmentId, string actionName);

        /// <summary>
        /// Moves all current assignments of one user to another user.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="oldUserAccountId"></param>
        /// <param name="newUserAccountId"></param>
        /// <returns></returns>
        [OperationContract]
        int ReplaceAllCurrentAssignmentsForUser(AbstractUserContext userContext, string oldUserAccountId, string newUserAccountId);

        /// <summary>
        /// Moves all current assignments of one group to another group.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="oldGroupId"></param>
        /// <param name="newGroupId"></param>
        /// <returns></returns>
        [OperationContract]
        int ReplaceAllCurrentAssignmentsForGroup(AbstractUserContext userContext, string oldGroupId, string newGroupId);

        /// <summary>
        /// Processes the response given to a form assignment.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="assignmentId"></param>
        /// <param name="response"></param>
        /// <param name="comment"></param>
        /// <param name="files"></param>
        [OperationContract]
        void ProcessFormAssignmentResponse(AbstractUserContext userContext, string assignmentId, string response, string comment, FileData[] files);

        /// <summary>
        /// Sets the groups of an assignment role in the given folder.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderId"></param>
        /// <param name="assignmentRoleNameOrId"></param>
        /// <param name="groupIdsOrNames"></param>
        /// <param name="replaceExisting"></param>
        [OperationContract]
        void SetAssignmentRoleForGroups(AbstractUserContext userContext, string folderId, string assignmentRoleNameOrId, string[] groupIdsOrNames, bool replaceExisting);

        /// <summary>
        /// Sets the users of an assignment role in the given folder.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderId"></param>
        /// <param name="assignmentRoleNameOrId"></param>
        /// <param name="useridsOrEmails"></param>
        /// <param name="replaceExisting"></param>
        [OperationContract]
        void SetAssignmentRoleForUsers(AbstractUserContext userContext, string folderId, string assignmentRoleNameOrId, string[] useridsOrEmails, bool replaceExisting);

        /// <summary>
        /// Clears an assignment role in the given folder.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderId"></param>
        /// <param name="assignmentRoleNameOrId"></param>
        [OperationContract]
        void ClearAssignmentRoleForFolder(AbstractUserContext userContext, string folderId, string assignmentRoleNameOrId);

        /// <summary>
        /// Gets the groups of an assignment role in the given folder.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderId"></param>
        /// <param name="assignmentRoleNameOrId"></param>
        /// <returns></returns>
        [OperationContract]
        Group[] GetGroupsForAssignmentRoleForFolder(AbstractUserContext userContext, string folderId, string assignmentRoleNameOrId);

        /// <summary>
        /// Gets the accounts of an assignment role in the given folder.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderId"></param>
        /// <param name="assignmentRoleNameOrId"></param>
        /// <returns></returns>
        [OperationContract]
        Account[] GetAccountsForAssignmentRoleForFolder(AbstractUserContext userContext, string folderId, string assignmentRoleNameOrId);

        /// <summary>
        /// Checks whether the folder has an assignment.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="folderID"></param>
        /// <returns></returns>
        [OperationContract]
        bool IsFolderAssigned(AbstractUserContext context, string folderID);

        /// <summary>
        /// The four operations below set the account or group assignees of an assignment. Each
        /// plain form has a WithoutNotification twin with the same parameters. Callers choose
        /// between them only by whether a notification should go out.
        /// </summary>
        [OperationContract]
        void SetAssignmentForAccounts(AbstractUserContext context, string assignmentID, string[] accountIds);

        /// <summary>
        /// Takes the same arguments as SetAssignmentForAccounts; only the notification behaviour
        /// differs by name.
        /// </summary>
        [OperationContract]
        void SetAssignmentForAccountsWithoutNotification(AbstractUserContext context, string assignmentID, string[] accountIds);

        /// <summary>
        /// Groups are passed by ID here, while the role-for-groups operations above accept IDs or
        /// names.
        /// </summary>
        [OperationContract]
        void SetAssignmentForGroups(AbstractUserContext context, string assignmentID, string[] groupsIds);

        /// <summary>
        /// Takes the same arguments as SetAssignmentForGroups; only the notification behaviour
        /// differs by name.
        /// </summary>
        [OperationContract]
        void SetAssignmentForGroupsWithoutNotification(AbstractUserContext context, string assignmentID, string[] groupsIds);

        /// <summary>
        /// Takes an array of AssignmentFolderRights, while the Add and Remove operations above
        /// handle one right per call.
        /// </summary>
        [OperationContract]
        void SetAssignmentForFolderRights(AbstractUserContext context, string assignmentID, AssignmentFolderRights[] rights);

        /// <summary>
        /// Takes a single role type ID. SetAssignmentForRoles below takes an array of roles.
        /// </summary>
        [OperationContract]
        void SetAssignmentForRole(AbstractUserContext context, string assignmentID, string roleTypeID);

        /// <summary>
        /// The array form of SetAssignmentForRole.
        /// </summary>
        [OperationContract]
        void SetAssignmentForRoles(AbstractUserContext context, string assignmentId, string[] roles);

        /// <summary>
        /// Takes a task folder ID and accepts either a role type name or an ID in one string.
        /// </summary>
        [OperationContract]
        void SetAssignmentRoleForAssignment(AbstractUserContext usercontext, string taskFolderId, string assignmentRoleTypeNameOrId);

        /// <summary>
        /// Takes no AbstractUserContext parameter, unlike every other operation in this contract.
        /// Callers pass only the folder ID and the role type ID.
        /// </summary>
        [OperationContract]
        AssignmentRole GetAssignmentRoleInFolder(string folderId, string roleTypeId);

        /// <summary>
        /// Accepts a role type name or an ID in the same string parameter. Inputs of either kind
        /// must therefore resolve without ambiguity.
        /// </summary>
        [OperationContract]
        AssignmentRoleType GetAssignmentRoleTypeByNameOrId(AbstractUserContext usercontext, string assignmentRoleTypeNameOrId);

        /// <summary>
        /// Applies all changes carried in the DTO to the assignment named by assignmentId.
        /// </summary>
        [OperationContract]
        void ChangeAssignment(AbstractUserContext context, string assignmentId, ChangeAssignmentDto changeDto);
        /// <summary>
        /// Search for all members of any group associated with the assignment 
        /// AND allow them to search for "Me".
        /// The "Me" option will also includes any members of an associated group.
        /// If no match, search for all other accounts on the portal.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="assignmentId"></param>
        /// <param name="textToSearch"></param>
        /// <param name="skipCount"></param>
        /// <param name="desiredResultCount"></param>
        /// <returns></returns>
        [OperationContract]
        AssigneeDto[] SearchForAssignment(AbstractUserContext userContext, string assignmentId, string textToSearch,
            int skipCount, int desiredResultCount);

        /// <summary>
        /// The count of users associated to the email cannot be greater than [desiredResultCount].
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="assigneeType"></param>
        /// <param name="textToSearch"></param>
        /// <param name="skipCount">Not Used </param>
        /// <param name="desiredResultCount"></param>
        /// <returns></returns>
        [OperationContract]
        AssigneeDto[] SearchAssignees(AbstractUserContext userContext, AssigneeType assigneeType,
            string textToSearch, int skipCount, int desiredResultCount);


        /// <summary>
        /// Returns every assignee of the assignment, with no search text, skip or count limits.
        /// </summary>
        [OperationContract]
        AssigneeDto[] GetAllAssignees(AbstractUserContext context, string assignmentId);
    }

    /// <summary>
    /// The members get their numeric values from their position, starting with Initial at 0.
    /// Reordering or inserting members changes those numbers for any code that stores or compares
    /// them.
    /// </summary>
    public enum State
    {
        Initial,
        Added,
        Removed,
        Excluded
    }
}
