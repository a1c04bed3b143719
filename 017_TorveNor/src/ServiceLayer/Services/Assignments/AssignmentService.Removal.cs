/*
 * Covers removing users, groups, folder rights and roles from assignments, completing assignments,
 * and the read queries behind the current user's assignment lists. Each removal first resolves its
 * target and finds the link row tying it to the assignment. It deletes that row, queues an
 * "Assignment Removed" notification and, for users and groups, drops the name from the
 * assignment's assigned list. Completion sets fields on the assignment record itself and stores it
 * once. The query methods check the caller's account and pass on to GetAssignmentsByAccountId,
 * GetAssignmentsByFolderId or related helpers, merging per-assignment results into sets when
 * several assignments are involved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Transactions;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using static TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService;


namespace TorveNor.ServiceLayer.Services.Assignments
{
    public partial class AssignmentService : BaseEntityService<Assignment>, IAssignmentService
    {
        /// <summary>
        /// Queues the "Assignment Added" notification unless the assignment opts out through
        /// DoNotSendDefaultNotification. If no notification type has that name, nothing is queued
        /// and no error is raised. The type is looked up with a system context, but the
        /// notification is queued under the caller's context.
        /// </summary>
        private void SendAssignmentAddNotification(AbstractUserContext usercontext, Assignment assignment)
        {
            if(assignment.DoNotSendDefaultNotification == true) return;
            NotificationType notifyType = NotificationService.Instance.GetNotificationTypeByName(new SystemUserContext(), "Assignment Added");
            if (notifyType != null)
            {
                NotificationMessage message = AssignmentNotificationHelper.GetNotificationMessage(assignment, null);
                NotificationService.Instance.QueueNotification(usercontext, notifyType.NotificationTypeID, assignment.AssignmentId, assignment.EntityFolderID, message);

            }
        }
        /// <summary>
        /// Counterpart of the add notification for "Assignment Removed", with the same opt-out and
        /// missing-type behaviour. Every removal method below calls it.
        /// </summary>
        public void SendAssignmentRemoveNotification(AbstractUserContext usercontext, Assignment assignment)
        {
            if (assignment.DoNotSendDefaultNotification == true) return;
            NotificationType notifyType = NotificationService.Instance.GetNotificationTypeByName(new SystemUserContext(), "Assignment Removed");
            if (notifyType != null)
            {
                NotificationMessage message = AssignmentNotificationHelper.GetNotificationMessage(assignment, null);
                NotificationService.Instance.QueueNotification(usercontext, notifyType.NotificationTypeID, assignment.AssignmentId, assignment.EntityFolderID, message);

            }
        }

        /// <summary>
        /// identifierType decides how identifier is read: AccountID fetches the account by key, and
        /// any other value treats it as an email address. Each lookup has its own not-found
        /// exception.
        /// </summary>
        public void RemoveAssignmentForUser(AbstractUserContext context, string assignmentID, string identifier, UserIdentifierType identifierType)
        {
            if (assignmentID == null)
            {
                throw new ArgumentNullException("assignmentID");
            }
            if (identifier == null)
            {
                throw new ArgumentNullException("identifier");
            }

            Account account;

            if(identifierType == UserIdentifierType.AccountID)
            {
                account = (Account)orm.Fetch(typeof(Account), identifier);

                if( account == null )
                {
                    throw new AccountNotFoundException(string.Format("account with id '{0} was not found'", identifier) ){ AccountID = identifier};
                }
            }
            else
            {
                account = AccountService.Instance.GetByEmail(new SystemUserContext(), identifier);

                if( account == null )
                {
                    throw new AccountEmailNotFoundException(string.Format("account with email address '{0} was not found'", identifier) ){ EmailAddress = identifier};
                }

            }

            AssignedToAccount[] accounts = this.accountAssORM.Fetch(
                new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID) {FieldConverter = new KeyFieldConverter()},
                   new FieldWhereCondition(SP_PARAM_ACCT_ID, QueryMatchType.Equals, account.AccountID) {FieldConverter = new KeyFieldConverter()});

            // An account without a link to this assignment throws before anything is deleted. When
            // several link rows match, only the first is removed.
            if (accounts.Length == 0)
            {
                throw new LoggedException(string.Format("account {2}:'{0}' doesn't have assigment '{1}'", identifier, assignmentID, identifierType));
            }

            log.Debug("removing assigment '{0}' from user {2}'{1}'", assignmentID, identifier, identifierType);

            this.accountAssORM.Delete(accounts[0]);

            // The notification is queued after the link row is gone. The account is then dropped
            // from the assignment's assigned users by email address, not by id.
            var assignment = this.orm.Fetch(assignmentID);
            SendAssignmentRemoveNotification(context, assignment);
            assignment.RemoveUserFromAssignedUsers(account.EmailAddress);

        }

        /// <summary>
        /// Group counterpart of RemoveAssignmentForUser. GroupID fetches the group by key, and
        /// otherwise identifier is a group name looked up through GroupService. The link row is
        /// matched on group_id, and the group is then dropped from the assignment's assigned groups
        /// by EntityName.
        /// </summary>
        public void RemoveAssignmentForGroup(AbstractUserContext context, string assignmentID, string identifier, GroupIdentifierType identifierType)
        {
            if (assignmentID == null)
            {
                throw new ArgumentNullException("assignmentID");
            }
            if (identifier == null)
            {
                throw new ArgumentNullException("identifier");
            }
            Group group;
            if(identifierType == GroupIdentifierType.GroupID)
            {
                group = (Group)orm.Fetch(typeof(Group), identifier);

                if( group == null )
                {
                    throw new GroupNotFoundException(
                        string.Format("group with id '{0} was not found'", identifier)
                    ){GroupID = identifier};
                }
            }
            else
            {
                group = GroupService.Instance.GetByGroupName(new SystemUserContext(),identifier);

                if( group == null )
                {
                    throw new GroupNotFoundException(
                        string.Format("group with name '{0} was not found'", identifier)
                    );
                }
            }

            AssignedToGroup[] groups = this.groupAssORM.Fetch(
                new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID) {FieldConverter = new KeyFieldConverter()},
                new FieldWhereCondition("group_id", QueryMatchType.Equals, group.GroupId) {FieldConverter = new KeyFieldConverter()}
                );

            if (groups.Length == 0)
            {
                throw new LoggedException(string.Format("group {2}:'{0}' doesn't have assigment '{1}'", identifier, assignmentID, identifierType));
            }

            log.Debug("removing assigment '{0}' from group {2}'{1}'", assignmentID, identifier, identifierType);

            this.groupAssORM.Delete(groups[0]);

            var assignment = this.orm.Fetch(assignmentID);
            SendAssignmentRemoveNotification(context, assignment);
            assignment.RemoveGroupFromAssignedGroups(group.EntityName);
        }

        /// <summary>
        /// Only the first AssignedToFolder row is read, so removing one right means deleting that
        /// row and storing a new one with the rights that remain. For example, View, Edit and Open
        /// minus Edit gives a new row with View and Open. If the removed right was the last, no row
        /// is recreated.
        /// </summary>
        public void RemoveAssignmentForFolderRights(AbstractUserContext context, string assignmentID, AssignmentFolderRights right)
        {
            if (assignmentID == null)
            {
                throw new ArgumentNullException("assignmentID");
            }

            var assignment = this.orm.Fetch(assignmentID);
            if (assignment == null)
            {
                throw new EntityNotFoundException(String.Format("assignment '{0}' was not found", assignmentID))
                { EntityID = assignmentID, EntityTypeName = typeof(Assignment).FullName };
            }


            AssignedToFolder[] folders = this.folderAssORM.Fetch(
                new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID) {FieldConverter = new KeyFieldConverter()}
                );

            if (folders.Length == 0)
            {
                throw new LoggedException(string.Format("assigment '{0}' is not assigned to folder permissions", assignmentID));
            }

            // A right the row never had leaves the set unchanged, yet the row is still deleted and
            // written again.
            var folderRights = folders[0]
                .GetRights()
                .Where(r => r != right)
                .ToArray();

            log.Debug("removing assigment '{0}' from folder permissions", assignmentID);

            this.folderAssORM.Delete(folders[0]);

            // create assignment for folder permissions.
            if (!folderRights.IsEmpty())
            {

                // Each flag is set by testing whether the remaining rights contain it, covering
                // the fixed rights and all twenty custom permissions.
                var af = new AssignedToFolder(assignmentID,
                    folderRights.Contains(AssignmentFolderRights.View),
                    folderRights.Contains(AssignmentFolderRights.Administrate),
                    folderRights.Contains(AssignmentFolderRights.Add),
                    folderRights.Contains(AssignmentFolderRights.Delete),
                    folderRights.Contains(AssignmentFolderRights.Edit),
                    folderRights.Contains(AssignmentFolderRights.Open),
                    folderRights.Contains(AssignmentFolderRights.Use),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission1),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission2),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission3),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission4),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission5),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission6),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission7),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission8),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission9),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission10),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission11),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission12),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission13),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission14),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission15),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission16),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission17),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission18),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission19),
                    folderRights.Contains(AssignmentFolderRights.CustomPermission20)
                    );

                log.Debug("adding folder assignment for assignment '{0}'", assignmentID);

                this.folderAssORM.Store(af);
            }


            // The removal notification goes out whether or not a replacement row was stored.
            SendAssignmentRemoveNotification(context, assignment);
        }

        /// <summary>
        /// Looks for the role link whose role EntityName equals roleName, compared exactly and
        /// case-sensitively. Links with no AssignedRole are skipped, and only the first match is
        /// deleted.
        /// </summary>
        public void RemoveAssignmentForRole(AbstractUserContext context, string assignmentID, string roleName)
        {
            if (assignmentID == null)
            {
                throw new ArgumentNullException("assignmentID");
            }

            var assignment = this.orm.Fetch(assignmentID);
            if (assignment == null)
            {
                throw new EntityNotFoundException(String.Format("assignment '{0}' was not found", assignmentID))
                { EntityID = assignmentID, EntityTypeName = typeof(Assignment).FullName };
            }

            var assignedRole = this.assToRoleORM.Fetch(
                new FieldWhereCondition(
                    "assignment_id",
                    QueryMatchType.Equals,
                    assignmentID)
                    {
                        FieldConverter = new KeyFieldConverter()
                    }
                )
                .Where(role => role.AssignedRole != null && string.Equals(role.AssignedRole.EntityName, roleName))
                .FirstOrDefault();

            if (assignedRole == null)
            {
                throw new LoggedException(string.Format("assigment '{0}' is not assigned to assignment role '{1}'", assignmentID, roleName));
            }

            log.Debug("removing assigment '{0}' from role assignment", assignmentID);

            this.assToRoleORM.Delete(assignedRole);

            SendAssignmentRemoveNotification(context, assignment);
        }

        /// <summary>
        /// Marks the assignment finished in one store. Completed and Hidden are set, and State
        /// becomes "Completed" only when it is exactly "Current". The completion time, the
        /// completing user and the result "Completed" are recorded.
        /// </summary>
        public void CompleteAssignment(AbstractUserContext context, string assignmentID)
        {
            if( assignmentID == null )
                throw new ArgumentNullException("assignmentID");

            var assignment = this.orm.Fetch(assignmentID);

            

            if (assignment == null)
            {

                throw new EntityNotFoundException(String.Format("Assigment '{0}' was not found", assignmentID))
                { EntityTypeName = typeof(Assignment).FullName, EntityID = assignmentID };
            }

            log.Debug("updating assigment '{0}'", assignmentID);

            assignment.Completed = true;
            if (assignment.State == "Current")
                assignment.State = "Completed";
            assignment.Hidden = true;
            assignment.CompletedDateTime = DateUtilities.Now();
            assignment.CompletedBy = context.GetCurrentUserString();
            assignment.CompletedResult = "Completed";
            this.orm.Store(assignment);
        }

        /// <summary>
        /// Unlike CompleteAssignment, this leaves State and Hidden as they are. It records the
        /// caller's notes, and resultPath becomes the completion result.
        /// </summary>
        public void CompleteAssignmentWithNotes(AbstractUserContext context, string assignmentID, string notes, string resultPath)
        {
            if (assignmentID == null)
                throw new ArgumentNullException("assignmentID");

            var assignment = this.orm.Fetch(assignmentID);

            if (assignment == null)
            {

                throw new EntityNotFoundException(string.Format("Assigment '{0}' was not found", assignmentID))
                { EntityTypeName = typeof(Assignment).FullName, EntityID = assignmentID };
            }

            log.Debug("updating assigment '{0}'", assignmentID);

            assignment.Completed = true;
            assignment.Notes = notes;
            assignment.CompletedDateTime = DateUtilities.Now();
            assignment.CompletedBy = context.GetCurrentUserString();
            assignment.CompletedResult = resultPath;

            this.orm.Store(assignment);
        }

        #region AssignmentService_Accounts_Queries

        /// <summary>
        /// Both ids must be non-empty; the answer comes from AccountRightForAssignment.
        /// </summary>
        public bool IsAccountEffectivelyAssignedTo(AbstractUserContext context, string accountId, string assignmentId)
        {
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentException("accountId cannot be null nor empty", "accountId");
            }
            if (string.IsNullOrEmpty(assignmentId))
            {
                throw new ArgumentException("assignmentId cannot be null nor empty", ASSIGNMENT_RUN_PAGE_ID_ARG);
            }

            return AccountRightForAssignment(context, accountId, assignmentId);
        }
            

        /// <summary>
        /// Counts rows in the assignment's account cross-reference subquery whose account id is in
        /// the given list; any row gives true. A null or empty list returns false without running a
        /// query.
        /// </summary>
        public bool IsAccountEffectivelyAssignedToImporsonatedUsers(AbstractUserContext context, string assignmentId, string[] imporsonatedUsersId)
        {
            if (string.IsNullOrEmpty(assignmentId))
            {
                throw new ArgumentException("assignmentId cannot be null nor empty", ASSIGNMENT_RUN_PAGE_ID_ARG);
            }

            CompositeSelectStatement selectARForAccount = new CompositeSelectStatement(new CompositeSelectStatement.TableDefinition(AssignmentSQLHelper.GetSQLAssignmentXrefForAssignment(assignmentId), "assignment_account_xref")
                                                                                             { IsSubQuery = true });
            if (imporsonatedUsersId != null && imporsonatedUsersId.Length != 0)
            {
                FieldInListCondition accountCondition = new FieldInListCondition(SP_PARAM_ACCT_ID);
                accountCondition.Values.AddRange(imporsonatedUsersId);

                selectARForAccount.WhereConditions.WhereConditions.Add(accountCondition);

                long assignmentCount = this.orm.RunQueryForCount(selectARForAccount);
                return assignmentCount > 0;
            }
            return false;
        }
        #endregion

        #region AssignmentService_Assignments_Queries
        /// <summary>
        /// A context with no account throws LoggedException instead of returning an empty array.
        /// </summary>
        public Assignment[] GetMyCurrentAssignments(AbstractUserContext userContext)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("context");
            }

            Account account = userContext.GetAccount();
            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }
            log.Debug("getting assignments for account '{0}'", account.AccountID);
            return GetAssignmentsByAccountId(account.AccountID, true, null);
        }

        public Assignment[] GetAssignmentsForFolder(AbstractUserContext context, string taskFolderID)
        {
            if (taskFolderID == null)
            {
                throw new ArgumentNullException("taskFolderID");
            }

            log.Debug("Getting all the assignments for the task {0}", taskFolderID);

            // Returns every assignment attached to the folder, with no state filter.
            return GetAssignmentsByFolderId(context, taskFolderID);

        }

        /// <summary>
        /// Both arguments must be non-null. Adds one condition so only assignments whose
        /// valid_only_in_folder_state equals stateName come back.
        /// </summary>
        public Assignment[] GetAssignmentsForFolderValidForState(AbstractUserContext context, string taskFolderID, string stateName)
        {

            if (taskFolderID == null)
            {
                throw new ArgumentNullException("taskFolderID");
            }
            if (stateName == null)
            {
                throw new ArgumentNullException("stateName");
            }


            log.Debug("Getting all the assignments for a folder {0} valid for a particular state {1}", taskFolderID, stateName);

            return GetAssignmentsByFolderId(context, taskFolderID, new FieldWhereCondition("valid_only_in_folder_state", QueryMatchType.Equals, stateName));
        }

        /// <summary>
        /// Collects the accounts of every assignment on the folder into a HashSet, so an account
        /// assigned several times appears once as far as Account equality allows. A null id list,
        /// or a null account list for one assignment, adds nothing.
        /// </summary>
        public Account[] GetAccountsWithAssignments(AbstractUserContext context, string taskFolderID)
        {
            if (string.IsNullOrEmpty(taskFolderID))
                throw new ArgumentException("taskFolderID cannot be null nor empty", "taskFolderID");

            log.Debug("Getting all the assigned accounts for the task {0}", taskFolderID);

            string[] assignIds = GetAssignmentsIdsOnFolder(taskFolderID);

            HashSet<Account> allAccounts = new HashSet<Account>();

            // get accounts for each assignment
            if (assignIds!=null)
            {
                foreach (string id in assignIds)
                {
                    log.Debug("getting accounts assigneds. AssignmentId = '{0}'", id);

                    Account[] accounts = GetAccountsByAssignment(id) ?? new Account[0];

                    log.Debug("{0} accounts found", accounts.Length);

                    // The set is rebuilt from the union on each pass, which ends the same as
                    // adding the new accounts to the existing set.
                    allAccounts = new HashSet<Account>(allAccounts.Concat(accounts));
                    
                }
            }

            return allAccounts.ToArray();
        }

        /// <summary>
        /// Same merging as GetAccountsWithAssignments, using GetGroupsWithAssignment for each
        /// assignment on the folder.
        /// </summary>
        public Group[] GetGroupAssignments(AbstractUserContext context, string taskFolderID)
        {
            if (string.IsNullOrEmpty(taskFolderID))
            {
                throw new ArgumentException("taskFolderID cannot be null nor empty", "taskFolderID");
            }

            string[] assignIds = GetAssignmentsIdsOnFolder(taskFolderID);

            HashSet<Group> allGroups = new HashSet<Group>();

            // get groups for each assignment
            if (assignIds != null)
            {
                foreach (var id in assignIds)
                {
                    log.Debug("getting groups assigneds. AssignmentId = '{0}'", id);

                    Group[] groups = GetGroupsWithAssignment(context, id) ?? new Group[0];

                    log.Debug("{0} groups found", groups.Length);

                    allGroups = new HashSet<Group>(allGroups.Concat(groups));

                }
            }

            return allGroups.ToArray();
        }

        #region AssignmentService_Assignments_MyAssignments
        /// <summary>
        /// Uses the overload of GetAssignmentsByAccountId that takes only the account id, without
        /// the extra filters the other My methods pass.
        /// </summary>
        public Assignment[] GetMyAssignments(AbstractUserContext userContext)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("context");
            }

            Account account = userContext.GetAccount();
            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }
            log.Debug("getting assignments for account '{0}'", account.AccountID);
            return GetAssignmentsByAccountId(account.AccountID);
        }

        [Obsolete]
        public Assignment[] GetMyStartupAssignments(AbstractUserContext context)
        {
            // Always returns an empty array.
            return new Assignment[0];
        }

        public string[] GetMyAssignmentsTypes(AbstractUserContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            Account account = context.GetAccount();
            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }

            // Returns each AssignmentType value once, taken from the caller's assignments.
            return GetAssignmentsByAccountId(account.AccountID, true, false).Select(x => x.AssignmentType).Distinct().ToArray();
        }

        public Assignment[] GetMyAssignmentsByType(AbstractUserContext context, string type)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            Account account = context.GetAccount();
            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }

            // Only the type filter is given; the arguments before it are passed as null.
            return GetAssignmentsByAccountId(account.AccountID, null, null, type);
        }

        public Assignment[] GetMyAssignmentsInFolder(AbstractUserContext context, string folderID)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (string.IsNullOrEmpty(folderID))
            {
                throw new ArgumentException("folderID cannot be null nor empty", "folderID");
            }

            Account account = context.GetAccount();
            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }

            log.Debug("getting assignments for account '{0}' in folder '{1}'", account.AccountID, folderID);

            // folderID goes in the last argument of the same six-argument overload
            // ReplaceAllCurrentAssignmentsForUser calls with null there.
            return GetAssignmentsByAccountId(account.AccountID, true, false, null, null, folderID);
        }

        public Assignment[] GetMyAssignmentsByState(AbstractUserContext context, AssignmentState state)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }


            Account account = context.GetAccount();


            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }


            log.Debug("getting assignments for account '{0}' by state = '{1}'", account.AccountID, state);

            // The state is passed as the name of its enum member, as text.
            return GetAssignmentsByAccountId(account.AccountID, true, false, null, state.ToString());
        }

        public Assignment[] GetMyAssignmentsByPriority(AbstractUserContext context, string priority)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }


            Account account = context.GetAccount();


            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }

            log.Debug("getting assignments for account '{0}' by priority = '{1}'", account.AccountID, priority ?? "<null>");

            // A null priority is matched with an IsNull condition on the priority column; any
            // other value must match exactly.
            if (priority == null)
                return GetAssignmentsByAccountIdWithCustomParameters(
                  account.AccountID, new FieldWhereCondition("priority", QueryMatchType.IsNull, null)
                  );

            return GetAssignmentsByAccountIdWithCustomParameters(
                  account.AccountID, new FieldWhereCondition("priority", QueryMatchType.Equals, priority)
                  );
        }

        #endregion AssignmentService_Assignments_MyAssignments

        #endregion AssignmentService_Assignments_Queries

    }

}
