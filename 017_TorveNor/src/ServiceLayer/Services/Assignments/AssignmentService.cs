/*
 * Links assignments to the accounts, groups, folder-rights sets or roles they are given to. It
 * stores one junction row per link through the class's ORM fields, and a link that already exists
 * makes the call return without change. When the assignment is current, each new link triggers a
 * notification. Folder-rights links rebuild the folder's cross references, and role links build
 * the role's assignments. GetCreateMethods offers create actions based on the caller's folder
 * permissions, and the to-do form it offers is routed through AddToDoAssignment to the matching
 * AddSimpleAssignmentFor method. Save stores through the base service, runs escalation handlers
 * when an assignment is first stored as Current, and then sends the add notification.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Assignments
{
	/// <summary>
	/// A service that manages user assignments.
	/// </summary>

	[AutoRegisterService("Assignment", typeof(IAssignmentService))]
	public partial class AssignmentService : BaseEntityService<Assignment>, IAssignmentService
	{

		/// <summary>
		/// Public names of the run page and its two query arguments, kept as constants so every
		/// caller uses the same spelling.
		/// </summary>
		public const string ASSIGNMENT_RUN_PAGE = "AssignmentRun.aspx";
		public const string ASSIGNMENT_RUN_PAGE_ID_ARG = "assignmentId";
		public const string ASSIGNMENT_RUN_PAGE_ACTION_NAME_ARG = "actionName";

		/// <summary>
		/// Stored procedure names and their parameter names; SP_PARAM_ACCT_ID also serves as the
		/// account field name in the duplicate-link query in AddAssignmentForUser.
		/// </summary>
		public const string SP_REBUILD_CROSS_REFERENCES_FOR_FOLDER = "RebuildACRForFolder";
		public const string SP_REBUILD_CROSS_REFERENCES_FOR_CHILDREN = "RebuildACRForSecurityChildren";
		public const string SP_BUILD_ASSIGNMENTS_FOR_ROLE = "BuildAssignmentsForRole";
		public const string SP_REBUILD_ASSIGNMENTS_FOR_ROLE = "RebuildAssignmentsForRole";
		public const string SP_REBUILD_ALL_ASSIGNMENTS_FOR_ROLE = "RebuildAllAssignmentsForRole";
		public const string SP_PARAM_ID = "id";
		public const string SP_PARAM_ASSIGNMENT_ID = "ass_id";
		public const string SP_PARAM_ROLE_ID = "role_id";
		public const string SP_GET_ALL_ASSIGN_FOR_ACC_ID = "GetCurrentAssignmentsForAccount";
		public const string SP_GET_ASSIGN_COUNT_FOR_ACC_ID = "GetCurrentAssignmentCountForAccount";
		public const string SP_GET_ASSIGN_XREF = "GetSQLAssignmentXrefForAssignment";
		public const string SP_GET_EXCLUDED_ASSIGNMENTS = "GetExcludedAssignmentsForAccount";
		public const string SP_IS_ACCOUNT_EXCLUDED = "IsAccountExcludedForAssignment";
		public const string SP_PARAM_ACCT_ID = "account_id";
		public const string SP_PARAM_SHOW_LOGIN = "show_at_login";
		public const string SP_PARAM_IS_COMPLETE = "is_comp";
		public const string SP_PARAM_IS_CURRENT = "is_curr";
		public const string SP_PARAM_ASSIGN_TYPE = "assign_type";
		public const string SP_PARAM_PARENT_FOLDER = "parent_folder";
		public const string SP_PARAM_ASSIGN_STATE = "assign_state";

		private const string STATE_CHANGED_BY_FIELD_NAME = "state_changed_by";

		/// <summary>
		/// Fetches the role types for the given IDs with a fresh ORM and copies the result into an
		/// array; the user context is not consulted.
		/// </summary>
		public AssignmentRoleType[] GetAllRolesByIDs(AbstractUserContext userContext, string[] ids)
		{
			ORM<AssignmentRoleType> orm = new ORM<AssignmentRoleType>();

			return orm.Fetch(ids).ToArray();
		}

		/// <summary>
		/// Turns each right from the helper into a DataPair whose name is the enum's ToString text
		/// and whose value is the enum itself, so View becomes ("View", View).
		/// </summary>
		public DataPair[] GetAllFolderRightsWithNames(AbstractUserContext userContext)
		{
			return AssignmentFolderRightsHelper.GetAll().Select(
				(item) => 
				{
					return new DataPair(item.ToString(), item);
				}).ToArray();
		}

		/// <summary>
		/// Seeds the lookup data once: the four priorities are written only when none exist, and
		/// settings are saved only when none are stored, so calling this again on a seeded store
		/// does nothing.
		/// </summary>
		public void Initialize()
		{
			ORM<AssignmentPriority> priorityORM = new ORM<AssignmentPriority>();

			AssignmentPriority[] priorities = null;

			priorities = priorityORM.Fetch();

			// A null result and an empty array both count as no priorities, and the four rows get
			// order values 0 to 3, with Urgent at 0 and Low at 3.
			if (priorities == null || priorities.Length == 0)
			{
				priorityORM.Store(new AssignmentPriority("Urgent", 0));
				priorityORM.Store(new AssignmentPriority("High", 1));
				priorityORM.Store(new AssignmentPriority("Medium", 2));
				priorityORM.Store(new AssignmentPriority("Low", 3));
			}

			// Saves settings only when GetSettings finds none, which keeps any settings already
			// stored.
			if(AssignmentSettings.GetSettings() == null)
			{
				AssignmentSettings.SaveSettings();
			}
		}

		#region Add Assignment

		/// <summary>
		/// Adds an assignment of and Account to an assignment.
		/// </summary>
		public void AddAssignmentForUser(AbstractUserContext context, string assignmentID, string identifier, UserIdentifierType identifierType)
		{
			// Both arguments are checked before any lookup, so a null fails fast with
			// ArgumentNullException instead of failing inside the ORM or account service.
			if (assignmentID == null) 
				throw new ArgumentNullException("assignmentID");

			if (identifier == null) 
				throw new ArgumentNullException("identifier");

			Account assignedTo;

			// The account is resolved by ID through the ORM, or for any other identifier type by
			// email through AccountService under a new SystemUserContext rather than the caller's
			// context; each path throws its own not-found exception carrying the identifier.
			if (identifierType == UserIdentifierType.AccountID)
			{
				assignedTo = (Account) orm.Fetch(typeof(Account), identifier);

				if (assignedTo == null)
				{
					throw new AccountNotFoundException(string.Format("account with id '{0} was not found'", identifier))
					{
						AccountID = identifier,
					};
				}
			}
			else
			{
				assignedTo = (Account)AccountService.Instance.GetByEmail(new SystemUserContext(), identifier);

				if (assignedTo == null)
				{
					throw new AccountEmailNotFoundException(string.Format("account with email address '{0} was not found'", identifier))
					{
						EmailAddress = identifier,
					};
				}
			}

			// The assignment is looked up only after the account resolves, so a bad account
			// identifier is reported before a bad assignment ID.
			Assignment assignment = this.orm.Fetch(assignmentID);

			if (assignment == null)
			{
				throw new EntityNotFoundException(string.Format("assignment '{0}' was not found", assignmentID))
				{
					EntityID = assignmentID,
					EntityTypeName = typeof(Assignment).FullName
				};
			}

			// Looks only for a manual link (is_calculated false) between this assignment and
			// account, so a calculated link for the same pair does not stop a manual row from
			// being added.
			AssignedToAccount[] currentAssignmentForUser = this.accountAssORM.Fetch(new WhereCondition[] { new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID) { FieldConverter = new KeyFieldConverter() }, new FieldWhereCondition(SP_PARAM_ACCT_ID, QueryMatchType.Equals, assignedTo.AccountID) { FieldConverter = new KeyFieldConverter() },
				new FieldWhereCondition("is_calculated", QueryMatchType.Equals, false)});

			// An existing manual link makes the call a silent no-op: nothing is stored, the cache
			// is untouched and no notification is sent.
			if (currentAssignmentForUser.Length > 0 )
				return;

			AssignedToAccount introw = new AssignedToAccount(assignmentID, assignedTo.AccountID);

			log.Debug("adding assigment {0} to user {1}", assignmentID, assignedTo.AccountID);

			// A store failure is rethrown as LoggedException with the original as its inner
			// exception, which stops the method before the cache eviction and notification.
			try
			{
				this.accountAssORM.Store(introw);
			}
			catch (Exception e)
			{
				throw new LoggedException(String.Format("error adding assigment {0} to user {1}", assignmentID, assignedTo.AccountID), e);
			}

			// Reached only after the row is stored, so the cached assignment is dropped only when
			// a new link actually exists.
			new DynamicORM().RemoveItemFromCache(typeof(Assignment), assignmentID);

			// Only a current assignment notifies, and only the newly linked account, passed as a
			// one-element array.
			if(assignment.IsCurrent)
			{
				AssignmentNotificationHelper.SendNotificationToAccounts(assignment, new Account[] { assignedTo }, false);
			}
		}

		/// <summary>
		/// Builds the create-menu actions from two separate permission checks; a caller with
		/// neither permission gets an empty array.
		/// </summary>
		public override BaseActionType[] GetCreateMethods(Folder.Folder folder, AbstractUserContext userContext)
		{
			List<BaseActionType> actionTypes = new List<BaseActionType>();
			// CanAdministrate on the folder adds the role-management editor, whose values are
			// applied by SetValueForManageAssignmentRole.
			if (FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, userContext.GetAccount(), FolderPermission.CanAdministrate))
			{
				//create a "create method" for adding an assignment role

				actionTypes.Add
				(
					new EditObjectAction
					(
						typeof(ManageFolderAssignmentRoles), //the class (of action) this action is for
						"Assignment Roles", //the name of the folder to display to the user
						"Manage Assignment Roles", //the description of the folder to display to the user
						"Add", //the button name that should be displayed on the create menu
						"Manage Assignment Roles", //the friendly name to use for this object type (like "Folder" or "Email Template")
						new ManageFolderAssignmentRoles(folder.FolderID),
						SetValueForManageAssignmentRole
					)
					{
						SubCategory = "Setup",
						OkActionName = "SAVE ROLES",
						CancelActionName = null
					}
				);
			}

			// This check is independent of the one above, so a folder administrator without CanAdd
			// gets only the role action, and a user with CanAdd but not CanAdministrate gets only
			// the to-do actions.
			if (FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, userContext.GetAccount(), FolderPermission.CanAdd))
			{

				actionTypes.Add
				(
					new GetTitleAndDescriptionAction
					(
						"To Do (Assigned To Me)", //the name of the folder to display to the user
						"Adds a to do assignment",  //the description of the folder to display to the user
						"Add", //the button name that should be displayed on the create menu
						delegate(AbstractUserContext usercontext, string folderid, TitleAndDescription toDoInfo)
						{
							// The delegate uses the captured folder's ID, not its own folderid
							// argument, and makes the invoking context's own account the assignee.
							this.AddSimpleAssignmentForUser(usercontext, folder.FolderID, toDoInfo, usercontext.GetAccount().AccountID, UserIdentifierType.AccountID);
						},
						"Add a To Do",//the friendly name to use for this object type (like "Folder" or "Email Template")
						"Add a To Do Assignment"
					)
					{
						ActionAddsType = typeof(Assignment),
						EnsureTitleNotEmpty = true,
						SubCategory = "Entity",
						OkActionName = "ADD TODO",
						CancelActionName = null
					}
				);

				// Designers and admins also get the full to-do form, which can target an account,
				// group, folder rights or role and is handled by AddToDoAssignment.
				if (AccountUtility.IsInDesignerOrAdminGroup(userContext))
				{
					actionTypes.Add
					(
						new EditObjectAction
						(
							typeof(Assignment), //the class (of action) this action is for
							"To Do",//the name of the folder to display to the user
							"Adds a to do assignment for the account",  //the description of the folder to display to the user
							"Add", //the button name that should be displayed on the create menu

							"Add To Do", //the friendly name to use for this object type (like "Folder" or "Email Template")
							new AddToDo(folder.FolderID),
							AddToDoAssignment
						)
						{
							ActionAddsType = typeof(Assignment),
							SubCategory = "Entity",
							OkActionName = "CREATE TODO",
							CancelActionName = null
						}
					);
				}
			}

			return actionTypes.ToArray();
		}

		/// <summary>
		/// Copies the groups and accounts chosen in the editor onto the role and stores it when a
		/// role is present; the role's assignments for the folder are rebuilt even when Role is
		/// null.
		/// </summary>
		private void SetCreateRoleObj(AbstractUserContext usercontext, object obj)
		{
			EditAssignmentRole editAssignmentRole = (EditAssignmentRole)obj;
            if (editAssignmentRole.Role != null)
            {
				editAssignmentRole.Role.AssignedGroups = editAssignmentRole.GetGroups();
				editAssignmentRole.Role.AssignedAccounts = editAssignmentRole.GetAccounts();
				this.assRoleORM.Store(editAssignmentRole.Role);
			}

            RebuildAssignmentsForRole(editAssignmentRole.EntityFolderId, editAssignmentRole.RoleTypeId);
        }

		/// <summary>
		/// Wraps the form's Name and Description in a TitleAndDescription and routes it by
		/// AssigneTo to the matching add method; an AssigneTo value outside the four cases does
		/// nothing.
		/// </summary>
		private void AddToDoAssignment(AbstractUserContext usercontext, object obj)
		{
			AddToDo addMeAssignment = (AddToDo)obj;
			switch (addMeAssignment.AssigneTo)
            {
				case AssigneTo.Account:
					AddSimpleAssignmentForUser(usercontext, addMeAssignment.InFolderId, new TitleAndDescription(addMeAssignment.Name, addMeAssignment.Description), addMeAssignment.Account, UserIdentifierType.AccountID);
					break;
				case AssigneTo.Group:
					AddSimpleAssignmentForGroup(usercontext, addMeAssignment.InFolderId, new TitleAndDescription(addMeAssignment.Name, addMeAssignment.Description), addMeAssignment.Group, GroupIdentifierType.GroupID);
					break;
				case AssigneTo.Folder:
					AddSimpleAssignmentForFolderRights(usercontext, addMeAssignment.InFolderId, new TitleAndDescription(addMeAssignment.Name, addMeAssignment.Description), GetAssignmentFolderRightFromAddToDo(addMeAssignment));
					break;
				case AssigneTo.Role:
					AddSimpleAssignmentForRole(usercontext, addMeAssignment.InFolderId, new TitleAndDescription(addMeAssignment.Name, addMeAssignment.Description), addMeAssignment.Role);
					break;
			}
			
		}

		/// <summary>
		/// Starts from None and ORs in one flag per ticked box, so ticking CanView and CanEdit
		/// gives View | Edit, and ticking nothing returns None.
		/// </summary>
		private AssignmentFolderRights GetAssignmentFolderRightFromAddToDo(AddToDo toDo)
        {
			AssignmentFolderRights assignmentFolderRights = AssignmentFolderRights.None;
			if (toDo.CanAdd)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.Add;
			}
			if (toDo.CanAdmin)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.Administrate;
			}
			if (toDo.CanDelete)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.Delete;
			}
			if (toDo.CanEdit)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.Edit;
			}
			if (toDo.CanView)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.View;
			}
			if (toDo.CanOpen)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.Open;
			}
			if (toDo.CanUse)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.Use;
			}
			if (toDo.AssignToUsersWithCustomPermission1)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission1;
			}
			if (toDo.AssignToUsersWithCustomPermission2)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission2;
			}
			if (toDo.AssignToUsersWithCustomPermission3)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission3;
			}
			if (toDo.AssignToUsersWithCustomPermission4)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission4;
			}
			if (toDo.AssignToUsersWithCustomPermission5)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission5;
			}
			if (toDo.AssignToUsersWithCustomPermission6)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission6;
			}
			if (toDo.AssignToUsersWithCustomPermission7)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission7;
			}
			if (toDo.AssignToUsersWithCustomPermission8)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission8;
			}
			if (toDo.AssignToUsersWithCustomPermission9)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission9;
			}
			if (toDo.AssignToUsersWithCustomPermission10)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission10;
			}
			if (toDo.AssignToUsersWithCustomPermission11)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission11;
			}
			if (toDo.AssignToUsersWithCustomPermission12)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission12;
			}
			if (toDo.AssignToUsersWithCustomPermission13)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission13;
			}
			if (toDo.AssignToUsersWithCustomPermission14)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission14;
			}
			if (toDo.AssignToUsersWithCustomPermission15)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission15;
			}
			if (toDo.AssignToUsersWithCustomPermission16)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission16;
			}
			if (toDo.AssignToUsersWithCustomPermission17)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission17;
			}
			if (toDo.AssignToUsersWithCustomPermission18)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission18;
			}
			if (toDo.AssignToUsersWithCustomPermission19)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission19;
			}
			if (toDo.AssignToUsersWithCustomPermission20)
			{
				assignmentFolderRights = assignmentFolderRights | AssignmentFolderRights.CustomPermission20;
			}
			return assignmentFolderRights;
		}

		/// <summary>
		/// Adds an assignment of and Group to an assignment.
		/// </summary>
		/// <remarks>
		/// This assigns an assignment to a Group corrosponding to Groups/<paramref name="identifier"></paramref>.
		/// 
		/// The group can be specified by the ID or the group name.
		/// </remarks>
		/// <param name="context">The context that has permissions for the assignment.</param>
		/// <param name="assignmentID">The ID of the assignment you want to add to</param>
		/// <param name="identifier">The name or ID of the group</param>
		/// <param name="identifierType">The type of identifier to interpert <paramref name="identifier"/> as.</param>
		/// <exception cref="ArgumentNullException"><paramref name="assignmentID"/> or <paramref name="identifier"/> is <code>null</code></exception>
		/// <exception cref="GroupNotFoundException">The group with an id <paramref name="identifier"/> does not exit, or the group with a name of <paramref name="identifier"/> does not exist.</exception>
		public void AddAssignmentForGroup(AbstractUserContext context, string assignmentID, string identifier, GroupIdentifierType identifierType)
		{
			if (assignmentID == null) 
				throw new ArgumentNullException("assignmentID");

			if (identifier == null) 
				throw new ArgumentNullException("identifier");

			Group assignedTo;

			// The group is resolved by ID through the ORM or by name through GroupService under a
			// SystemUserContext; a missing name throws GroupNotFoundException without GroupID set.
			if (identifierType == GroupIdentifierType.GroupID)
			{
				assignedTo = (Group) orm.Fetch(typeof(Group), identifier);

				if (assignedTo == null)
				{
					throw new GroupNotFoundException(string.Format("group with id '{0} was not found'", identifier))
					{
						GroupID = identifier,
					};
				}
			}
			else
			{
				assignedTo = GroupService.Instance.GetByGroupName(new SystemUserContext(), identifier);

				if (assignedTo == null)
				{
					throw new GroupNotFoundException(string.Format("group with name '{0} was not found'", identifier));
				}
			}

			// The assignment is fetched only after the group resolves, so a bad group is reported
			// first.
			Assignment assignment = this.orm.Fetch(assignmentID);

			if (assignment == null)
			{
				throw new EntityNotFoundException(string.Format("assignment '{0}' was not found", assignmentID))
				{
					EntityID = assignmentID,
					EntityTypeName = typeof(Assignment).FullName
				};
			}

			// As with accounts, only a manual link for this assignment and group counts as a
			// duplicate, and when one exists the method returns without storing or notifying.
			AssignedToGroup[] currentAssignmentForUser = this.groupAssORM.Fetch(new WhereCondition[] { new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID) { FieldConverter = new KeyFieldConverter() }, new FieldWhereCondition("group_id", QueryMatchType.Equals, assignedTo.GroupId) { FieldConverter = new KeyFieldConverter() },
				new FieldWhereCondition("is_calculated", QueryMatchType.Equals, false)});

			if (currentAssignmentForUser.Length > 0 )
				return;

			AssignedToGroup introw = new AssignedToGroup(assignmentID, assignedTo.GroupId);

			log.Debug("adding assigment {0} to group {1}", assignmentID, assignedTo.GroupId);

			try
			{
				this.groupAssORM.Store(introw);
			}
			catch (Exception e)
			{
				throw new LoggedException(String.Format("error adding assigment {0} to group {1}", assignmentID, assignedTo.GroupId), e);
			}

			// Only current assignments notify, and the group is identified to the helper by its
			// ID.
			if(assignment.IsCurrent)
			{
				AssignmentNotificationHelper.SendNotificationToGroup(assignment, assignedTo.GroupId);
			}
		}

		/// <summary>
		/// Adds an assignment of and Rights to an assignment.
		/// </summary>
		public void AddAssignmentForFolderRights(AbstractUserContext context, string assignmentID, AssignmentFolderRights right)
		{
			// Only assignmentID is checked; the rights value is used as given, including None.
			if (assignmentID == null) 
				throw new ArgumentNullException("assignmentID");

			//build junction object for folder
			Assignment assignmentObj = this.orm.Fetch(assignmentID);

			// The assignment must exist and sit in a folder, because the rebuild below runs
			// against that folder's ID.
			if(assignmentObj == null)
			{
				throw new EntityNotFoundException( $"assignment '{assignmentID}' was not found")
				{
					EntityID = assignmentID,
					EntityTypeName = typeof(Assignment).FullName
				};
			}

			if(assignmentObj.EntityFolderID == null)
			{
				throw new LoggedException( $"assignment '{assignmentID}' is not contained in a folder");
			}

			// Matches on assignment_id alone, so any existing folder link for this assignment
			// makes the call a no-op, whatever rights that link holds.
			AssignedToFolder[] currentAssignmentForUser = this.folderAssORM.Fetch(new WhereCondition[] { new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID) { FieldConverter = new KeyFieldConverter() } });

			// Returning here also skips the cross-reference rebuild and the notification.
			if (currentAssignmentForUser.Length > 0)
				return;

			// Each flag becomes one bool by testing (flag & right) == flag, in the order View,
			// Administrate, Add, Delete, Edit, Open, Use, then CustomPermission1 to 20, and that
			// order has to match the constructor's parameters; for right = View | Add, the View
			// and Add values are true and the rest false.
			AssignedToFolder introw = new AssignedToFolder(assignmentID, (AssignmentFolderRights.View == (AssignmentFolderRights.View & right)),
				(AssignmentFolderRights.Administrate == (AssignmentFolderRights.Administrate & right)),
				(AssignmentFolderRights.Add == (AssignmentFolderRights.Add & right)),
				(AssignmentFolderRights.Delete == (AssignmentFolderRights.Delete & right)),
				(AssignmentFolderRights.Edit == (AssignmentFolderRights.Edit & right)),
				(AssignmentFolderRights.Open == (AssignmentFolderRights.Open & right)),
				(AssignmentFolderRights.Use == (AssignmentFolderRights.Use & right)),
				(AssignmentFolderRights.CustomPermission1 == (AssignmentFolderRights.CustomPermission1 & right)),
				(AssignmentFolderRights.CustomPermission2 == (AssignmentFolderRights.CustomPermission2 & right)),
				(AssignmentFolderRights.CustomPermission3 == (AssignmentFolderRights.CustomPermission3 & right)),
				(AssignmentFolderRights.CustomPermission4 == (AssignmentFolderRights.CustomPermission4 & right)),
				(AssignmentFolderRights.CustomPermission5 == (AssignmentFolderRights.CustomPermission5 & right)),
				(AssignmentFolderRights.CustomPermission6 == (AssignmentFolderRights.CustomPermission6 & right)),
				(AssignmentFolderRights.CustomPermission7 == (AssignmentFolderRights.CustomPermission7 & right)),
				(AssignmentFolderRights.CustomPermission8 == (AssignmentFolderRights.CustomPermission8 & right)),
				(AssignmentFolderRights.CustomPermission9 == (AssignmentFolderRights.CustomPermission9 & right)),
				(AssignmentFolderRights.CustomPermission10 == (AssignmentFolderRights.CustomPermission10 & right)),
				(AssignmentFolderRights.CustomPermission11 == (AssignmentFolderRights.CustomPermission11 & right)),
				(AssignmentFolderRights.CustomPermission12 == (AssignmentFolderRights.CustomPermission12 & right)),
				(AssignmentFolderRights.CustomPermission13 == (AssignmentFolderRights.CustomPermission13 & right)),
				(AssignmentFolderRights.CustomPermission14 == (AssignmentFolderRights.CustomPermission14 & right)),
				(AssignmentFolderRights.CustomPermission15 == (AssignmentFolderRights.CustomPermission15 & right)),
				(AssignmentFolderRights.CustomPermission16 == (AssignmentFolderRights.CustomPermission16 & right)),
				(AssignmentFolderRights.CustomPermission17 == (AssignmentFolderRights.CustomPermission17 & right)),
				(AssignmentFolderRights.CustomPermission18 == (AssignmentFolderRights.CustomPermission18 & right)),
				(AssignmentFolderRights.CustomPermission19 == (AssignmentFolderRights.CustomPermission19 & right)),
				(AssignmentFolderRights.CustomPermission20 == (AssignmentFolderRights.CustomPermission20 & right))
			);

			log.Debug("setting assigment {0} to folder permissions", assignmentID);

			// A store failure is rethrown as LoggedException, so no rebuild or notification
			// follows a failed write.
			try
			{
				this.folderAssORM.Store(introw);
			}
			catch (Exception e)
			{
				throw new LoggedException(String.Format("error setting assigment {0} to folder permissions", assignmentID), e);
			}

			//execute clean up proc
			RebuildCrossReferencesForFolder(assignmentObj.EntityFolderID);

			// Notification goes only for a current assignment, and the combined flags are split
			// into single rights for the helper.
			if(assignmentObj.IsCurrent)
			{
				AssignmentNotificationHelper.SendNotificationToUsersWithPermission(context, assignmentObj, assignmentFolderRightToassignmentFolderRigths(right));
			}
		}

		/// <summary>
		/// Splits a flag value into an array of single flags in a fixed order starting with View,
		/// so Edit | View gives [View, Edit] and None gives an empty array.
		/// </summary>
		private AssignmentFolderRights[] assignmentFolderRightToassignmentFolderRigths(AssignmentFolderRights right)
		{
			List<AssignmentFolderRights> assignmentFolderRights = new List<AssignmentFolderRights>();
			if ((AssignmentFolderRights.View == (AssignmentFolderRights.View & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.View);
			}
			if ((AssignmentFolderRights.Administrate == (AssignmentFolderRights.Administrate & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.Administrate);
			}
			if ((AssignmentFolderRights.Add == (AssignmentFolderRights.Add & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.Add);
			}
			if ((AssignmentFolderRights.Delete == (AssignmentFolderRights.Delete & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.Delete);
			}
			if ((AssignmentFolderRights.Edit == (AssignmentFolderRights.Edit & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.Edit);
			}
			if ((AssignmentFolderRights.Open == (AssignmentFolderRights.Open & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.Open);
			}
			if ((AssignmentFolderRights.Use == (AssignmentFolderRights.Use & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.Use);
			}
			if ((AssignmentFolderRights.CustomPermission1 == (AssignmentFolderRights.CustomPermission1 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission1);
			}
			if ((AssignmentFolderRights.CustomPermission2 == (AssignmentFolderRights.CustomPermission2 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission2);
			}
			if ((AssignmentFolderRights.CustomPermission3 == (AssignmentFolderRights.CustomPermission3 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission3);
			}
			if ((AssignmentFolderRights.CustomPermission4 == (AssignmentFolderRights.CustomPermission4 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission4);
			}
			if ((AssignmentFolderRights.CustomPermission5 == (AssignmentFolderRights.CustomPermission5 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission5);
			}
			if ((AssignmentFolderRights.CustomPermission6 == (AssignmentFolderRights.CustomPermission6 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission6);
			}
			if ((AssignmentFolderRights.CustomPermission7 == (AssignmentFolderRights.CustomPermission7 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission7);
			}
			if ((AssignmentFolderRights.CustomPermission8 == (AssignmentFolderRights.CustomPermission8 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission8);
			}
			if ((AssignmentFolderRights.CustomPermission9 == (AssignmentFolderRights.CustomPermission9 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission9);
			}
			if ((AssignmentFolderRights.CustomPermission10 == (AssignmentFolderRights.CustomPermission10 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission10);
			}
			if ((AssignmentFolderRights.CustomPermission11 == (AssignmentFolderRights.CustomPermission11 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission11);
			}
			if ((AssignmentFolderRights.CustomPermission12 == (AssignmentFolderRights.CustomPermission12 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission12);
			}
			if ((AssignmentFolderRights.CustomPermission13 == (AssignmentFolderRights.CustomPermission13 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission13);
			}
			if ((AssignmentFolderRights.CustomPermission14 == (AssignmentFolderRights.CustomPermission14 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission14);
			}
			if ((AssignmentFolderRights.CustomPermission15 == (AssignmentFolderRights.CustomPermission15 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission15);
			}
			if ((AssignmentFolderRights.CustomPermission16 == (AssignmentFolderRights.CustomPermission16 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission16);
			}
			if ((AssignmentFolderRights.CustomPermission17 == (AssignmentFolderRights.CustomPermission17 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission17);
			}
			if ((AssignmentFolderRights.CustomPermission18 == (AssignmentFolderRights.CustomPermission18 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission18);
			}
			if ((AssignmentFolderRights.CustomPermission19 == (AssignmentFolderRights.CustomPermission19 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission19);
			}
			if ((AssignmentFolderRights.CustomPermission20 == (AssignmentFolderRights.CustomPermission20 & right)))
			{
				assignmentFolderRights.Add(AssignmentFolderRights.CustomPermission20);
			}

			return assignmentFolderRights.ToArray();
		}

		/// <summary>
		/// Adds an assignment of and Role to an assignment.
		/// </summary>
		public void AddAssignmentForRole(AbstractUserContext userContext, string assignmentID, string roleTypeId)
		{
			// IsNullOrEmpty means an empty string is also rejected with ArgumentNullException,
			// which is stricter than the null-only checks in the other add methods.
			if (string.IsNullOrEmpty(assignmentID))
				throw new ArgumentNullException("assignmentID");

			if (string.IsNullOrEmpty(roleTypeId))
				throw new ArgumentNullException("roleTypeId");

			//build junction object for folder
			Assignment assignmentObj = this.orm.Fetch(assignmentID);

			if (assignmentObj == null)
			{
				throw new EntityNotFoundException(string.Format("assignment '{0}' was not found", assignmentID))
				{
					EntityID = assignmentID,
					EntityTypeName = typeof(Assignment).FullName
				};
			}

			// Role links need a folder, because BuildAssignmentsForRole at the end is given the
			// assignment's folder ID.
			if (assignmentObj.EntityFolderID == null)
			{
				throw new BusinessRuleException("To be assigned to an Assignment Role, the assigment must be created in a Process Folder");
			}

			// The role type is fetched with a fresh ORM, and a missing role throws
			// EntityNotFoundException naming AssignmentRoleType as the entity type.
			ORM<AssignmentRoleType> roleORM = new ORM<AssignmentRoleType>();
			AssignmentRoleType role = roleORM.Fetch(roleTypeId);
			
			if (role == null)
            {
				throw new EntityNotFoundException(string.Format("Assignment Role Type '{0}' was not found", roleTypeId))
				{
					EntityID = roleTypeId,
					EntityTypeName = typeof(AssignmentRoleType).FullName
				};
			}
			

			// The duplicate check matches the assignment and role only and has no is_calculated
			// filter, unlike the account and group checks.
			AssignedToRole[] currentAssignmentForUser = this.assToRoleORM.Fetch(new WhereCondition[]
			{
				new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID) { FieldConverter = new KeyFieldConverter() },
				new FieldWhereCondition("assigned_to_role", QueryMatchType.Equals, roleTypeId) { FieldConverter = new KeyFieldConverter() }
			});


			// An existing link returns before the store and before BuildAssignmentsForRole, so
			// assignments for that role are not rebuilt.
			if (currentAssignmentForUser.Length > 0)
            {
				return;
            }

			// The junction row is built from the fetched role object, not from the raw roleTypeId
			// string.
			AssignedToRole introw = new AssignedToRole(assignmentID, role);

			log.Debug("setting assigment {0} to role {1}", assignmentID, role.EntityName);

			// A store failure is rethrown as LoggedException and skips the build step.
			try
			{
				this.assToRoleORM.Store(introw);
			}
			catch (Exception e)
			{
				throw new LoggedException(String.Format("error setting assigment {0} to role", assignmentID), e);
			}

			// Runs only after a new link is stored, passing the folder and assignment IDs so the
			// role's assignments can be built for this one assignment.
			BuildAssignmentsForRole(assignmentObj.EntityFolderID, assignmentObj.AssignmentId);
		}


		/// <summary>
		/// Saves an assignment with the specified properties. This method can be used to create or update assignments.
		/// </summary>
		/// <param name="userContext">The context that having to create/modify the assignment.</param>
		/// <param name="entity">The assignment to save. This object only needs to have the values filled in that are being modified or created. For example, when create an assignment only the name property would need to be filled in.</param>
		public override void Save(AbstractUserContext userContext, Assignment entity)
		{
			// An assignment current when first saved enters that state here, not through
			// AssignmentEscalationJob, so its escalation handlers are told once it is stored.
			bool entersState = string.IsNullOrEmpty(entity.State);
			// entersState is captured before base.Save, so it reflects the state as the caller
			// passed it, not any state the save assigns.
			base.Save(userContext, entity);
			// Handlers run only when the state started empty and is exactly "Current" after
			// saving, and a null handler list is treated as empty.
			if (entersState && entity.State == "Current")
			{
				foreach (IAssignmentEscalationHandler handler in entity.EscalationHandlers ?? new IAssignmentEscalationHandler[0])
				{
					handler.AssignmentCurrent(userContext, entity);
				}
			}

			// The add notification is sent on every Save call, whether the assignment is new or
			// updated, and after any escalation handlers have run.
			log.Debug("sending notification for assignment add");
			SendAssignmentAddNotification(userContext, entity);
		}
		#endregion
	}
}
