/*
 * Implements the operational half of the assignment service: keeping the ordered list of
 * assignment priorities, running the outcome a form assignment's response selects, reading and
 * clearing assignment roles on a folder, exposing the actions the caller may run on an assignment,
 * and moving current assignments from one user or group to another. Every priority change ends in
 * InsertPriority, which pushes neighbouring priorities up so each order number stays unique. The
 * action getters share one chain of guards (exists, has a handler, assigned to the caller, not
 * completed, current, not leased by someone else) before asking the assignment's handler for its
 * actions. Cross-reference rebuilds are handed to stored procedures run through DynamicORM.
 */
#pragma warning disable 1591
namespace TorveNor.ServiceLayer.Services.Assignments{
	using System.Linq;
	using System;
	using TorveNor.Data.DataTypes;
	using TorveNor.Data.ORMapper;
	using TorveNor.ServiceLayer;
	using TorveNor.ServiceLayer.Utilities;
	using TorveNor.ServiceLayer.Actions.Common;
	using TorveNor.Utilities;
	using TorveNor.Utilities.FrameworkUnitTests;
	
	public partial class AssignmentService : BaseEntityService<Assignment>, IAssignmentService
	{
		/// <summary>
		/// Looks the priority up by entity_name rather than by key and deletes only the first
		/// match; the other priorities keep their orders, so the deleted one's number is left free,
		/// which InsertPriority later treats as a gap.
		/// </summary>
		public void DeletePriority(AbstractUserContext context, string priorityName){
			if (string.IsNullOrEmpty(priorityName)){
				throw new ArgumentException("priorityName cannot be null nor empty", "priorityName");
			}

			// make sure the AssignmentPriority exists
			AssignmentPriority[] pris = (AssignmentPriority[]) this.orm.Fetch(typeof(AssignmentPriority), 
				new WhereCondition[]{ new FieldWhereCondition("entity_name", QueryMatchType.Equals, priorityName) },
				false, false, false
				);
			if (pris.Length == 0) {
				throw new LoggedException(string.Format("AssignmentPriority '{0}' does not exist", priorityName));
			}

			log.Debug("deleting AssigmentPriority '{0}'", priorityName);
			((DynamicORM)this.orm).Delete(pris[0]);
		}

		/// <summary>
		/// Rejects a name that already exists as a key with EntityAlreadyExistsException carrying
		/// that name. It then creates the record at order int.MaxValue and hands it to
		/// InsertPriority, which checks that order is not negative and places it at the requested
		/// slot.
		/// </summary>
		public void AddPriority(AbstractUserContext context, string priorityName, int order){
			if (string.IsNullOrEmpty(priorityName)){
				throw new ArgumentException("priorityName cannot be null nor empty", "priorityName");
			}

			// make sure the AssignmentPriority doesn't exist
			if (orm.Exists(typeof(AssignmentPriority), priorityName, false, false)){
				throw new EntityAlreadyExistsException(string.Format("AssigmentPriority '{0}' already exist", priorityName)){EntityID = priorityName};
			}

			log.Debug("creating a new priority : '{0}'", priorityName);

			var pri = new AssignmentPriority(priorityName, int.MaxValue);
			AssignmentService.InsertPriority(context, pri, order);
		}

		/// <summary>
		/// Checks the name and order here, then SetPriority repeats the order check, looks the
		/// priority up by key and hands it to InsertPriority.
		/// </summary>
		public void ChangePriorityOrder(AbstractUserContext context, string priorityName, int order){
			if (string.IsNullOrEmpty(priorityName)){
				throw new ArgumentException("priorityName cannot be null nor empty", "priorityName");
			}
			if (order<0){
				throw new ArgumentOutOfRangeException("order", order, "priority order cannot be negative");
			}
			AssignmentService.SetPriority(context, priorityName, order);
		}

		/// <summary>
		/// Maps a named response on a form assignment to its outcome path and runs that outcome
		/// through the handler. Which handler call is used depends on whether the path accepts
		/// files, whether files were sent and whether a comment was given.
		/// </summary>
		public void ProcessFormAssignmentResponse(AbstractUserContext userContext, string assignmentId, string responseName, string comment, FileData[] files){
#pragma warning restore CS1591
			if(string.IsNullOrEmpty(assignmentId)){
				throw new ArgumentNullException(AssignmentService.ASSIGNMENT_RUN_PAGE_ID_ARG);
			}
			if(string.IsNullOrEmpty(responseName)){
				throw new ArgumentNullException("responseName");
			}

			// The lookup uses the context from UserContextHolder.GetCurrent(), not the userContext
			// argument.
			Assignment assignment = AssignmentService.Instance.GetByID(UserContextHolder.GetCurrent(), assignmentId);
			if(assignment == null){
				throw new LoggedException("Assignment is not found with Id: " + assignmentId);
			}

			// Only handlers implementing IFormAssignmentHandler can map a response name to an
			// outcome; any other handler type stops here.
			Design.Form.IFormAssignmentHandler handler = assignment.Handler as Design.Form.IFormAssignmentHandler;
			if(handler == null){
				throw new LoggedException("Assignment handler is not of type FormAssignmentHandler");
			}
			Design.Flow.CoreSteps.NonFormResponsePath nonFormPath = handler.GetOutcomeByResponse(responseName);
			if(nonFormPath == null){
				throw new LoggedException($"Form Assignment cannot be processed. There is no outcome path respecting the response: {responseName}");
			}
			// now continue the assignment - run the handler (or rather its outcome)
			if (nonFormPath.FilePolicy == Design.Flow.CoreSteps.ExtraFileAcceptance.Allow && files != null && files.Length > 0)
			{
				// Files are passed only when the path's policy is Allow and at least one file was
				// sent. If files arrive but the policy is not Allow, they are dropped and the
				// comment alone picks between the two calls below.
				handler.ProcessOutcomeWithCommentAndFile(nonFormPath.OutcomeName, comment, files);
			}
			else if (string.IsNullOrEmpty(comment))
			{
				// A null or empty comment runs the outcome with no comment attached.
				handler.ProcessOutcome(nonFormPath.OutcomeName);
			}
			else
			{
				handler.ProcessOutcomeWithComment(nonFormPath.OutcomeName, comment);
			}
#pragma warning disable CS1591
		}

		/// <summary>
		/// With a role name or id, deletes just that role for the folder and returns. With none,
		/// deletes every assignment role whose entity_folder_id matches the folder.
		/// </summary>
		public void ClearAssignmentRoleForFolder(AbstractUserContext userContext, string folderId, string assignmentRoleNameOrId)
		{
#pragma warning restore CS1591
			if (string.IsNullOrEmpty(folderId))
			{
				throw new ArgumentNullException("folderId");
			}

			if (!string.IsNullOrEmpty(assignmentRoleNameOrId))
			{
				var assignmentRole = GetAssignmentRoleByAssignmentRoleNameOrId(folderId, assignmentRoleNameOrId);

				// A name or id that matches no role in this folder throws instead of being treated
				// as already cleared.
				if(assignmentRole == null)
				{
					throw new LoggedException("Assignment role not found");
				}

				assRoleORM.Delete(assignmentRole);
				return;
			}

			var assignmentRoles = assRoleORM.Fetch(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId) { FieldConverter = new KeyFieldConverter() });
			// Only a null result throws; an empty array just means nothing is deleted.
			if (assignmentRoles == null)
			{
				throw new LoggedException("Assignment role for folder not found");
			}
			foreach(var assRole in assignmentRoles){
				assRoleORM.Delete(assRole);
			}
#pragma warning disable CS1591
		}

		/// <summary>
		/// Returns an empty array, not null, when no matching role exists, so callers can enumerate
		/// the result directly.
		/// </summary>
		public Services.Accounts.Group[] GetGroupsForAssignmentRoleForFolder(AbstractUserContext userContext, string folderId, string assignmentRoleNameOrId)
		{
#pragma warning restore CS1591
			if (string.IsNullOrEmpty(folderId))
			{
				throw new ArgumentNullException("folderId");
			}
			if (string.IsNullOrEmpty(assignmentRoleNameOrId))
			{
				throw new ArgumentNullException("assignmentRoleNameOrId");
			}

			AssignmentRole assignmentRole = GetAssignmentRoleByAssignmentRoleNameOrId(folderId,
				assignmentRoleNameOrId);

			return assignmentRole?.AssignedGroups ?? new Services.Accounts.Group[]{};
#pragma warning disable CS1591
		}

		/// <summary>
		/// Same lookup as the groups variant, returning the role's accounts or an empty array when
		/// the role is missing.
		/// </summary>
		public Services.Accounts.Account[] GetAccountsForAssignmentRoleForFolder(AbstractUserContext userContext, string folderId, string assignmentRoleNameOrId)
		{
#pragma warning restore CS1591
			if (string.IsNullOrEmpty(folderId))
			{
				throw new ArgumentNullException("folderId");
			}
			if (string.IsNullOrEmpty(assignmentRoleNameOrId))
			{
				throw new ArgumentNullException("assignmentRoleNameOrId");
			}

			AssignmentRole assignmentRole = GetAssignmentRoleByAssignmentRoleNameOrId(folderId,
				assignmentRoleNameOrId);
			return assignmentRole?.AssignedAccounts ?? new Services.Accounts.Account[]{};
#pragma warning disable CS1591
		}

		/// <summary>
		/// True when at least one assignment references the folder through entity_folder_id. The
		/// matching rows are fetched in full just to test the length.
		/// </summary>
		public bool IsFolderAssigned(AbstractUserContext context, string folderID)
		{
#pragma warning restore CS1591
			if (string.IsNullOrEmpty(folderID))
			{
				throw new ArgumentException("folderID cannot be null nor empty", "folderID");
			}

			return orm.Fetch(
				new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderID)
				{
					FieldConverter = new KeyFieldConverter()
				}
				).Length > 0;
#pragma warning disable CS1591
		}

		#region Assignment Operations
		/// <summary>
		/// Each guard below throws, so a returned array means the calling account may act on the
		/// assignment now. Every action returned gets a unique name built from the assignment id,
		/// the Assignment type name and the action's name, category and subcategory.
		/// </summary>
		public Actions.BaseActionType[] GetAssignmentActions(AbstractUserContext context, string assignmentId)
		{
#pragma warning restore CS1591
			if (string.IsNullOrEmpty(assignmentId))
			{
				throw new ArgumentException("assignmentId cannot be null nor empty", ASSIGNMENT_RUN_PAGE_ID_ARG);
			}

			Assignment assignment = GetByID(context, assignmentId);

			if (assignment == null)
			{
				throw new EntityNotFoundException(string.Format("Assignment '{0}' does not exist", assignmentId)){EntityTypeName = typeof(Assignment).FullName, EntityID = assignmentId};
			}


			if (assignment.Handler == null)
			{
				throw new BusinessRuleException(assignment.EntityName + " : no assignment handler, assignment not current");
			}

			// Assignment is checked against the account of the calling context, not against any
			// account named by the caller.
			if (!IsAccountEffectivelyAssignedTo(context, context.GetAccount().AccountID, assignmentId))
			{
				throw new BusinessRuleException(assignment.EntityName + " : assignment was not assigned to you");
			}

			if(assignment.Completed)
			{
				throw new BusinessRuleException(assignment.EntityName + " : assignment is already completed");
			}

			if (!assignment.IsCurrent)
			{
				throw new BusinessRuleException(assignment.EntityName + " : assignment is not current");
			}

			// When the caller does not hold the lease, the call fails only if a lock record is
			// found. Without a lock record it goes on as if the assignment were unleased. The lock
			// is read with the root user context.
			if (!assignment.AmILeaseHolderOrUnleased(false))
			{
				var lockInfo = Services.ObjectLockService.ObjectLockService.Instance.GetLockInfo(UserContextHolder.GetRootUserContext(), assignment.AssignmentId);

				if (lockInfo != null)
				{
					throw new BusinessRuleException(assignment.EntityName + " : assignment is leased by " + lockInfo.LockedByEmail);
				}
			}

			// A handler returning null yields an empty array instead of an exception.
			return (assignment.Handler.GetAssignmentActions(context, assignment) ?? new Actions.BaseActionType[]{}).Select(action =>
			{
				action.ActionUniqueName = TorveNor.Utilities.Service.ActionIdentifierHelper.MakeEntityActionUniqueName(assignmentId, typeof(Assignment).FullName, action.Name, action.Category, action.SubCategory);
				return action;

			}).ToArray();

		}

		/// <summary>
		///	Returns the allowed primary action for an assignment.  In most cases, these will be the same as the actions
		/// that will be returned by GetAssignmentActions, but if a flow assignment provides a RunForm action, only the first RunFormAction will be returned.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="assignmentId"></param>
		/// <returns></returns>
		public Actions.BaseActionType[] GetPrimaryAssignmentActions(AbstractUserContext context, string assignmentId)
		{
			// Same guards and order as GetAssignmentActions. Each failure also records a token
			// with UnitTestController, the not-assigned case throws
			// AssignmentNotAssignedToUserException, and the completed message names who completed
			// it.
			if (string.IsNullOrEmpty(assignmentId))
			{
				throw new ArgumentException("assignmentId cannot be null nor empty", ASSIGNMENT_RUN_PAGE_ID_ARG);
			}

			Assignment assignment = GetByID(context, assignmentId);

			if (assignment == null)
			{
				UnitTestController.AddToken("ASSIGNMENT_DOES_NOT_EXISTS", string.Format("Assignment '{0}' does not exist", assignmentId));
				throw new EntityNotFoundException(string.Format("Assignment '{0}' does not exist", assignmentId)){EntityTypeName = typeof(Assignment).FullName, EntityID = assignmentId};
			}

			if (assignment.Handler == null)
			{
				throw new BusinessRuleException(assignment.EntityName + " : no assignment handler, assignment not current");
			}

			if (!IsAccountEffectivelyAssignedTo(context, context.GetAccount().AccountID, assignmentId))
			{
				UnitTestController.AddToken("ASSIGNMENT_NOT_ASSIGNED", assignment.EntityName + " : assignment was not assigned to you");
				throw new AssignmentNotAssignedToUserException(assignment.EntityName + " : assignment was not assigned to you");
			}

			if(assignment.Completed)
			{
				UnitTestController.AddToken("ASSIGNMENT_ALREADY_COMPLETED", assignment.EntityName + " : assignment is already completed ");
				throw new BusinessRuleException($"{assignment.EntityName} : assignment is already completed by '{assignment.CompletedBy}'");
			}

			if (!assignment.IsCurrent)
			{
				throw new BusinessRuleException(assignment.EntityName + " : assignment is not current");
			}
			if (!assignment.AmILeaseHolderOrUnleased(false))
			{
				var lockInfo = Services.ObjectLockService.ObjectLockService.Instance.GetLockInfo(UserContextHolder.GetRootUserContext(), assignment.AssignmentId);

				if (lockInfo != null)
				{
					UnitTestController.AddToken("ASSIGNMENT_LEASED", assignment.EntityName + " : assignment is leased by " + lockInfo.LockedByEmail);
					throw new BusinessRuleException(assignment.EntityName + " : assignment is leased by " + lockInfo.LockedByEmail);
				}
			}

			var actions = (assignment.Handler.GetAssignmentActions(context, assignment) ?? new Actions.BaseActionType[]{}).Select(action =>
			{
				action.ActionUniqueName = TorveNor.Utilities.Service.ActionIdentifierHelper.MakeEntityActionUniqueName(assignmentId, typeof(Assignment).FullName, action.Name, action.Category, action.SubCategory);
				return action;
			}).ToArray();

			// If any action is a RunFlowWithFormAction, only the first such one is returned. For
			// example, [Approve, RunForm1, RunForm2] gives [RunForm1], while [Approve, Reject]
			// comes back unchanged.
			var firstFormAction = actions.FirstOrDefault(action => action is Design.Form.RunFlowWithFormAction) as Design.Form.RunFlowWithFormAction;

			if (firstFormAction != null)
				return new Actions.BaseActionType[] { firstFormAction };

			return actions;
		}

		/// <summary>
		/// Returns the first non-null action whose Name equals actionName exactly, or null if none
		/// does. All assignment guards apply through GetAssignmentActions, which also reports an
		/// empty assignmentId.
		/// </summary>
		public Actions.BaseActionType GetAssignmentAction(AbstractUserContext context, string assignmentId, string actionName)
		{
			if (string.IsNullOrEmpty(actionName))
			{
				throw new ArgumentException("actionName cannot be null nor empty", ASSIGNMENT_RUN_PAGE_ACTION_NAME_ARG);
			}

			Actions.BaseActionType ret = null;

			var actions = GetAssignmentActions(context, assignmentId) ?? new Actions.BaseActionType[]{};
			foreach (var action in actions)
			{
				if (action != null && action.Name == actionName)
				{
					ret = action;
					// Uses the same inputs GetAssignmentActions already used for this action, so
					// the unique name comes out the same.
					ret.ActionUniqueName = TorveNor.Utilities.Service.ActionIdentifierHelper.MakeEntityActionUniqueName(assignmentId, typeof(Assignment).FullName, action.Name, action.Category, action.SubCategory);
					break;
				}
			}

			return ret;
		}

		/// <summary>
		/// Gives a read-only form view only for completed assignments: the first
		/// ViewReadOnlyFormAction among the folder service's Mvc actions for this assignment, or
		/// null if there is none. Assignments that are not completed always get null.
		/// </summary>
		public Actions.BaseActionType GetViewOnlyAssignmentAction(AbstractUserContext context, string assignmentId)
		{
			if (string.IsNullOrEmpty(assignmentId))
			{
				throw new ArgumentException("assignmentId cannot be null nor empty", ASSIGNMENT_RUN_PAGE_ID_ARG);
			}

			Assignment assignment = GetByID(context, assignmentId);

			if (assignment == null)
			{
				UnitTestController.AddToken("ASSIGNMENT_DOES_NOT_EXISTS", string.Format("Assignment '{0}' does not exist", assignmentId));
				throw new EntityNotFoundException(string.Format("Assignment '{0}' does not exist", assignmentId)){EntityTypeName = typeof(Assignment).FullName, EntityID = assignmentId};
			}

			if (assignment.Completed)
			{
				return (Services.Folder.FolderService.Instance.GetActionsForAnyEntity(context, new Actions.EntityActionType[] { Actions.EntityActionType.Mvc }, typeof(Assignment).FullName, assignmentId) ?? new Actions.BaseActionType[] { })
					.FirstOrDefault(s => s is Actions.Common.ViewReadOnlyFormAction);
			}

			return null;
		}
#pragma warning disable CS1591

		/// <summary>
		/// Moves each assignment found for the old account to the new one, one at a time. A failed
		/// removal is logged and the add is still tried, so the old account can keep an assignment
		/// while the new one gains it. Only successful adds are counted: with 3 assignments where
		/// the second add throws, the result is 2.
		/// </summary>
		public int ReplaceAllCurrentAssignmentsForUser(AbstractUserContext userContext, string oldUserAccountId, string newUserAccountId)
		{
#pragma warning restore CS1591
			Assignment[] assignments = GetAssignmentsByAccountId(oldUserAccountId, true, false, null, null, null);
			log.Debug("Replacing assignments for {0} to {1} will impact {2} assignments.", oldUserAccountId, newUserAccountId, assignments.Length);
			int result = 0;
			foreach (Assignment assign in assignments)
			{
				try
				{
					RemoveAssignmentForUser(userContext, assign.AssignmentId, oldUserAccountId, UserIdentifierType.AccountID);
				}
				catch (Exception e)
				{
					log.Warn(e, "An error during reassignment prevented assignment " + assign.AssignmentId + " from being removed from " + oldUserAccountId);
				}

				try
				{
					AddAssignmentForUser(userContext, assign.AssignmentId, newUserAccountId, UserIdentifierType.AccountID);
					result++;
				}
				catch (Exception e)
				{
					log.Warn(e, "An error during reassignment prevented assignment " + assign.AssignmentId + " from being assigned to " + newUserAccountId);
				}
			}
			return result;
		}
#pragma warning disable 1591

		/// <summary>
		/// Same pattern for groups, over the old group's current assignments. Removal errors are
		/// logged and do not stop the add, and only successful adds are counted.
		/// </summary>
		public int ReplaceAllCurrentAssignmentsForGroup(AbstractUserContext userContext, string oldGroupId, string newGroupId)
		{
#pragma warning restore 1591
			Assignment[] assignments = GetCurrentAssignmentsForGroup(userContext, oldGroupId);
			log.Debug("Replacing assignments for {0} to {1} will impact {2} assignments.", oldGroupId, newGroupId, assignments.Length);
			int result = 0;
			foreach (Assignment assign in assignments)
			{
				try
				{
					RemoveAssignmentForGroup(userContext, assign.AssignmentId, oldGroupId, GroupIdentifierType.GroupID);
				}
				catch (Exception e)
				{
					log.Warn(e, "An error during reassignment prevented assignment " + assign.AssignmentId + " from being removed from " + oldGroupId);
				}

				try
				{
					AddAssignmentForGroup(userContext, assign.AssignmentId, newGroupId, GroupIdentifierType.GroupID);
					result++;
				}
				catch (Exception e)
				{
					log.Warn(e, "An error during reassignment prevented assignment " + assign.AssignmentId + " from being assigned to " + newGroupId);
				}
			}
			return result;
		}
		#endregion

		
#pragma warning disable CS1591
		/// <summary>
		/// Builds one select over the assignment table (alias assign) inner-joined to
		/// assigned_to_group (alias assigngroup) on assignment_id. It keeps rows where is_current
		/// is true and assigngroup.group_id equals groupId. NoLock is set on the statement before
		/// it is fetched.
		/// </summary>
		internal static Assignment[] GetCurrentAssignmentsForGroup(AbstractUserContext userContext, string groupId)
		{
#pragma warning restore CS1591
			var sqlstatement = new CompositeSelectStatement(
				new CompositeSelectStatement.TableDefinition(ORMEntityAttribute.Of(typeof(Assignment)).TableName)
				{ AllFields = true, AliasName = "assign"});
			sqlstatement.NoLock = true;

			sqlstatement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(
				CompositeSelectStatement.JoinType.InnerJoin,
				new CompositeSelectStatement.TableDefinition("assigned_to_group", "assigngroup"),
				new AndWhereSet(
					new FieldToFieldWhereCondition("assign.assignment_id", "assigngroup.assignment_id", QueryMatchType.Equals))));

			sqlstatement.WhereConditions.WhereConditions.Add(new FieldWhereCondition("is_current", QueryMatchType.Equals, true));
			sqlstatement.WhereConditions.WhereConditions.Add(new FieldWhereCondition("assigngroup.group_id", QueryMatchType.Equals, groupId));

			return (Assignment[])(new ORM<Assignment>().Fetch(typeof(Assignment), sqlstatement, false, false));
		}

		#region Priority DB operations
		/// <summary>
		/// given the priority object, update the order of all other priorities and also the priority
		/// </summary>
		/// <param name="priority">the AssignmentPriority that should be put in the specific order</param>
		/// <param name="order">the specific order place</param>
		static void InsertPriority(AbstractUserContext userContext, AssignmentPriority priority, int order){
			// Keeps priority orders unique by pushing existing ones up into the nearest free slot.
			// Example: A=2, B=3, C=5, and X goes to 2. The map from 2 upward is {2:A, 3:B, 5:C}
			// and the first free slot is 4. B moves from 3 to 4, A from 2 to 3, and X is stored at
			// 2. C keeps 5 because the gap at 4 took the shift.
			if (priority == null){
				throw new System.ArgumentNullException("priority");
			}
			if(order<0){
				throw new System.ArgumentOutOfRangeException("order", order, "priority order cannot be negative");
			}

			ORM<AssignmentPriority> assignmentPriorityORM = new ORM<AssignmentPriority>();

			// if the priority is already where we want it, return.
			if (priority.PriorityOrder == order){
				log.Debug("AssignmentPriority '{0}' already have order '{1}'", priority.EntityName, order);
				return;
			}

			log.Debug("looking for other priorities with same order");

			// do we in fact already have a priority with that order number?
			long count = assignmentPriorityORM.RunQueryForCount(new SimpleSelectStatement("assignment_priority",
				new AndWhereSet(
					new FieldWhereCondition("priority_order", QueryMatchType.Equals, order),
					LogicalDeleteHelper.GetDeletedWhere()
					)));

			if (count>0){
				// at least one priority has our order, and we need to shift the others out of our way
				// we need to shift up every priority one place until there is an "empty slot", since that is
				// what we are intersted in inserting the new one

				// get all higher order priorities (with any luck we wont need to get all of them
				// if we do, we are screwed since we have to get them all into memory)
				var poridities = new System.Collections.Generic.Dictionary<int, AssignmentPriority>();
				// Loads every other priority at or above the target order into a map keyed by
				// order. The priority being placed is left out by its name, so it never shifts
				// itself. Two rows with the same order stop the operation with a LoggedException
				// before anything is stored.
				foreach (var priorityEntity in assignmentPriorityORM.Fetch(
					new FieldWhereCondition("priority_order", QueryMatchType.GreaterThanOrEqualTo, order),
					new FieldWhereCondition("priority_id", QueryMatchType.DoesNotEqual, priority.EntityName))){

					if (poridities.ContainsKey(priorityEntity.PriorityOrder)){
						throw new LoggedException(string.Format("duplicated priority order #{0}", priorityEntity.PriorityOrder));
					}
					poridities.Add(priorityEntity.PriorityOrder, priorityEntity);
				}

				// find the first goap
				int i = order;
				while (poridities.ContainsKey(i)) i++;

				// now shift up every priority
				while (i>order){
					// i starts at the first free order at or above the target. Each pass moves the
					// priority at i-1 into i and stores it, highest first, so no two stored rows
					// share an order at any point. The map is updated after each move to stay in
					// step.
					var entity = poridities[i-1];
					poridities.Remove(i-1);
					entity.PriorityOrder = i;

					log.Debug("updating priority '{0}' order to #{1}", entity.EntityName ?? "", entity.PriorityOrder);
					// not the greatest database performance but ok
					assignmentPriorityORM.Store(entity);
					poridities.Add(i, entity);
					i--;
				}
				// now our order is free for the taking
			}

			// The target slot is now free, either because nobody held it or because the shift
			// emptied it.
			priority.PriorityOrder = order;

			log.Debug("updating assignment priority '{0}'", priority.EntityName);
			assignmentPriorityORM.Store(priority);
		}

		/// <summary>
		/// set the order for an entity
		/// </summary>
		/// <param name="userContext">user context</param>
		/// <param name="entityId">entity id - the guid we are getting</param>
		/// <param name="order">the priority order</param>
		public static void SetPriority(AbstractUserContext userContext, string entityId, int order){
			// Only null is rejected; the id is fetched as the primary key, which for priorities is
			// the name. A missing priority throws EntityNotFoundException carrying the type name
			// and id.
			if( entityId == null){
				throw new System.ArgumentNullException("entityId");
			}
			if(order<0){
				throw new System.ArgumentOutOfRangeException("order", order, "priority order cannot be negative");
			}

			ORM<AssignmentPriority> extORM = 
				new ORM<AssignmentPriority>();
			AssignmentPriority extEntity = extORM.Fetch( entityId, false, false);
			if (extEntity == null){
				throw new Data.ORMapper.EntityNotFoundException(string.Format("AssignmentPriority '{0}' was not found", entityId)){EntityTypeName = typeof(AssignmentPriority).FullName, EntityID = entityId};
			}
			InsertPriority(userContext, extEntity, order);
		}
		#endregion
		#region singleton

		/// <summary>
		/// Access point to the singelton implementation of this service.
		/// </summary>
		public static IAssignmentService Instance{
			get{
				// ServicesHolder supplies the registered IAssignmentService, using the lambda to
				// create an AssignmentService when it needs one.
				return ServicesHolder.GetService<IAssignmentService>(
					() => new AssignmentService());
			}
		}
#pragma warning disable 1591
		#endregion

		/// <summary>
		/// Runs the SP_REBUILD_CROSS_REFERENCES_FOR_CHILDREN stored procedure with the folder id as
		/// its only parameter; nothing is returned.
		/// </summary>
		public static void RebuildCrossReferencesForFolder(string folderId)
		{
#pragma warning restore 1591
			if(folderId == null){
				throw new System.ArgumentNullException("folderId");
			}

			log.Debug("rebuild assignments cross references for folder '{0}'", folderId);

			DynamicORM svcData = new DynamicORM();
			svcData.RunUpdateQuery(
				new ExecuteStoredProcedureNoReturn(SP_REBUILD_CROSS_REFERENCES_FOR_CHILDREN,
				new ProcedureParam(
				/*field name*/ AssignmentService.SP_PARAM_ID,
				/*value*/ folderId,
				/*type*/ typeof(string))));
		}

#pragma warning disable 1591
		/// <summary>
		/// Passes the folder id and the assignment id to SP_BUILD_ASSIGNMENTS_FOR_ROLE. Only the
		/// folder id is checked for null; assignmentId is sent as given.
		/// </summary>
		public static void BuildAssignmentsForRole(string entityFolderId, string assignmentId)
		{
#pragma warning restore 1591
			if(entityFolderId == null){
				throw new System.ArgumentNullException("entityFolderId");
			}

			log.Debug("build assignments cross references for assigned to role '{0}'", assignmentId);

			DynamicORM svcData = new DynamicORM();
			svcData.RunUpdateQuery(
				new ExecuteStoredProcedureNoReturn(SP_BUILD_ASSIGNMENTS_FOR_ROLE,
				new ProcedureParam(
				/*field name*/ AssignmentService.SP_PARAM_ID,
				/*value*/ entityFolderId,
				/*type*/ typeof(string)),
				new ProcedureParam(
				/*field name*/ AssignmentService.SP_PARAM_ASSIGNMENT_ID,
				/*value*/ assignmentId,
				/*type*/ typeof(string))
				));
		}

#pragma warning disable 1591
		/// <summary>
		/// Passes the folder id and the role id to SP_REBUILD_ASSIGNMENTS_FOR_ROLE. As above, only
		/// the folder id is checked for null.
		/// </summary>
		public static void RebuildAssignmentsForRole(string entityFolderId, string roleId)
		{
#pragma warning restore 1591
			if(entityFolderId == null){
				throw new System.ArgumentNullException("entityFolderId");
			}

			log.Debug("re-build assignments cross references for role '{0}'", roleId);

			DynamicORM svcData = new DynamicORM();
			svcData.RunUpdateQuery(
				new ExecuteStoredProcedureNoReturn(SP_REBUILD_ASSIGNMENTS_FOR_ROLE,
				new ProcedureParam(
				/*field name*/ AssignmentService.SP_PARAM_ID,
				/*value*/ entityFolderId,
				/*type*/ typeof(string)),
				new ProcedureParam(
				/*field name*/ AssignmentService.SP_PARAM_ROLE_ID,
				/*value*/ roleId,
				/*type*/ typeof(string))
				));
		}

#pragma warning disable 1591
		/// <summary>
		/// Runs SP_REBUILD_ALL_ASSIGNMENTS_FOR_ROLE with the role id as its only parameter, so no
		/// folder is named.
		/// </summary>
		public static void RebuildAllAssignmentsForRole(string roleId)
		{
#pragma warning restore 1591
			if(roleId == null){
				throw new System.ArgumentNullException("roleId");
			}

			log.Debug("re-build ALL assignments cross references for role '{0}'", roleId);

			DynamicORM svcData = new DynamicORM();
			svcData.RunUpdateQuery(
				new ExecuteStoredProcedureNoReturn(SP_REBUILD_ALL_ASSIGNMENTS_FOR_ROLE,
				new ProcedureParam(
				/*field name*/ AssignmentService.SP_PARAM_ROLE_ID,
				/*value*/ roleId,
				/*type*/ typeof(string))
				));
		}
		
		/// <summary>
		/// This is where we'll send notifications
		/// </summary>
		public void SetAssignmentForAccounts(AbstractUserContext context, string assignmentID, string[] accountIds)
		{
			// do set assignment
			SetAssignmentForAccountsWithoutNotification(context, assignmentID, accountIds);

			// at this point, we need to figure out who has been added 
			// so we can send them notifications
			log.Debug("Sending notifications to assigned accounts");
			// The accounts to notify are worked out from accountIds after the assignment has been
			// set. The assignment is then fetched by id to build the notification, which is sent
			// to every account GetNewAccountsToAssign returns.
			string[] notifyAccounts = GetNewAccountsToAssign(accountIds, assignmentID);
				// send notification
			AssignmentNotificationHelper.SendNotificationToAccounts(
					orm.Fetch(assignmentID, false, false),
					Services.Accounts.AccountUtility.GetByIds(notifyAccounts), false);
		}
	}
}
