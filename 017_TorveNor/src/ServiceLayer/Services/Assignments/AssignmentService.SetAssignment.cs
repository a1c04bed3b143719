/*
 * Keeps the links between an assignment and its accounts, groups, folder rights and role types in
 * step with lists supplied by callers, and attaches groups or accounts to an assignment role
 * inside a folder. Account and group links are reconciled by set difference: currently stored ids
 * are read from the link table, ids no longer wanted are removed in one conditional delete, and
 * new ids are stored one at a time. Public entry points check the assignment id and existence,
 * then hand off to private overloads that check again before writing. The notifying variants work
 * out the newly added ids before anything is stored, so only those receive notices. Folder rights
 * are replaced wholesale by one row of flags, and role links are added one by one with cross
 * references rebuilt and a notice sent when the assignment has a folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    public partial class AssignmentService : BaseEntityService<Assignment>, IAssignmentService
    {
        /// <summary>
        /// Reconciles account links without sending any notice. The existence check here fetches
        /// the whole assignment; the private overload it calls repeats the check with Exists before
        /// writing.
        /// </summary>
        public void SetAssignmentForAccountsWithoutNotification(AbstractUserContext context, string assignmentID, string[] accountIds)
        {
            if (assignmentID == null)
            {
                throw new ArgumentNullException("assignmentID");
            }
            // Fetch yields null for an unknown id, which becomes an EntityNotFoundException
            // carrying the id and the Assignment type name so callers can tell which entity was
            // missing.
            if (orm.Fetch(assignmentID) == null)
            {
                throw new EntityNotFoundException(String.Format("assignment '{0}' does not exist", assignmentID))
                {
                    EntityID = assignmentID,
                    EntityTypeName = typeof(Assignment).FullName
                };
            } 
            SetAssignmentForAccounts(assignmentID, accountIds);
        }

        /// <summary>
        /// Stores established account assignments for an assignment. This method will not throw an exception if <paramref name="accountIds"/> is null. If this is the case, an empty list of
        /// accounts will be derived.
        /// </summary>
        /// <param name="assignmentID"></param>
        /// <param name="accountIds"></param>
        void SetAssignmentForAccounts(string assignmentID, string[] accountIds)
        {
            if (assignmentID == null)
            {
                throw new ArgumentNullException("assignmentID");
            }

            // With an empty list, the set difference below marks every current account link for
            // deletion and creates none, so the assignment ends up with no accounts.
            if (accountIds == null)
            {
                accountIds = new string[0];
            }

            if (!orm.Exists(assignmentID))
            {
                throw new EntityNotFoundException(String.Format("assignment '{0}' does not exist", assignmentID))
                {
                    EntityID = assignmentID,
                    EntityTypeName = typeof(Assignment).FullName
                };
            }

            // Building a set drops repeated ids in the input, so an account listed twice still
            // gets only one stored link.
            HashSet<string> newIdsAccount = new HashSet<string>(accountIds);

            // fetch ids of the currently assigned accounts.
            HashSet<string> currentIdsAccount = GetCurrentIdsAssignedAccounts(assignmentID);

            // Both differences are computed against the same snapshot of current links. Example:
            // current {a, b}, requested {b, c} gives delete {a} and create {c}; b is left
            // untouched.
            string[] idsToDeleteAssignmentAccount = currentIdsAccount.Except(newIdsAccount).ToArray();
            string[] idsToCreateAssignmentAccount = newIdsAccount.Except(currentIdsAccount).ToArray();

            // delete any assignment from accounts that are not in the established list.
            if (idsToDeleteAssignmentAccount.Length > 0)
            {
                // One IN condition covers all account ids to remove. Together with the
                // assignment_id equality passed to Delete, it removes only this assignment's links
                // to those accounts, not links those accounts have to other assignments.
                FieldInListCondition accCondition = new FieldInListCondition(SP_PARAM_ACCT_ID)
                {
                    FieldConverter = ORMHelper.GetKeyFieldConverter()
                };
                accCondition.Values.AddRange(idsToDeleteAssignmentAccount);
                log.Debug("deleting old account assignments");
                accountAssORM.Delete(accCondition, new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID));
            }

            // add any account that is not currently assigned to this.
            foreach (string accountID in idsToCreateAssignmentAccount)
            {
                // Each new link is a separate store, after the deletes, so a failure partway
                // leaves the earlier links already written.
                accountAssORM.Store(new AssignedToAccount(assignmentID, accountID));
            }
        }

        /// <summary>
        /// Returns the requested account ids that are not yet linked, using the same difference as
        /// the create step of SetAssignmentForAccounts, without writing anything.
        /// </summary>
        private string[] GetNewAccountsToAssign(string[] newIdsAccount, string assignmentId)
        {
            HashSet<string> newIdsAccountHash = new HashSet<string>(newIdsAccount);
            // fetch ids of the currently assigned accounts.
            HashSet<string> currentIdsAccount = GetCurrentIdsAssignedAccounts(assignmentId);

            return newIdsAccountHash.Except(currentIdsAccount).ToArray();
        }

        /// <summary>
        /// Selects the account id column from assigned_to_account for this assignment, with the
        /// filter from LogicalDeleteHelper added, so only rows that filter admits count as current.
        /// </summary>
        private HashSet<string> GetCurrentIdsAssignedAccounts(string assignmentID)
        {
            HashSet<string> currentIdsAccount = new HashSet<string>();
            DataSet result = orm.RunQuery(new SimpleSelectStatement(
                "assigned_to_account",
                new AndWhereSet(
                    new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID)
                    {
                        FieldConverter = new KeyFieldConverter()
                    },
                    LogicalDeleteHelper.GetDeletedWhere("assigned_to_account")
                ),
                new List<string>(new string[] { SP_PARAM_ACCT_ID })));

            // A null result or one without tables yields an empty set, which makes every requested
            // id count as new.
            if (result != null && result.Tables.Count > 0)
            {
                foreach (DataRow row in result.Tables[0].Rows)
                {
                    // Rows with a null account id are skipped and never reach the delete list.
                    if (!row.IsNull(SP_PARAM_ACCT_ID))
                    {
                        string accountID = (string)row[SP_PARAM_ACCT_ID];
                        if (!currentIdsAccount.Contains(accountID))
                        {
                            currentIdsAccount.Add(accountID);
                        }
                    }
                }
            }


            return currentIdsAccount;
        }

        /// <summary>
        /// Order matters: new groups are computed before the store, because afterwards every
        /// requested group would already count as current and none would be notified. Example:
        /// current {g1}, requested {g1, g2} notifies only g2. The assignment is fetched again to
        /// build the notice.
        /// </summary>
        public void SetAssignmentForGroups(AbstractUserContext context, string assignmentID, string[] groupsIds)
        {
            var newGroupsToAssign = GetNewGroupsToAssign(assignmentID, groupsIds);
            SetAssignmentForGroupsWithoutNotification(context, assignmentID, groupsIds);

            log.Debug("Sending notifications to assigned groups");
            AssignmentNotificationHelper.SendNotificationToGroups(orm.Fetch(assignmentID), GroupUtility.GetByIds(newGroupsToAssign,
                    true));
        }

        /// <summary>
        /// Group counterpart of SetAssignmentForAccountsWithoutNotification: checks the id and
        /// existence, then reconciles group links with no notice.
        /// </summary>
        public void SetAssignmentForGroupsWithoutNotification(AbstractUserContext context, string assignmentID, string[] groupsIds)
        {
            if (assignmentID == null)
            {
                throw new ArgumentNullException("assignmentID");
            }
 
            // An unknown id raises EntityNotFoundException here, before any link is touched.
            if (orm.Fetch(assignmentID) == null)
            {
                throw new EntityNotFoundException(String.Format("assignment '{0}' does not exist", assignmentID))
                {
                    EntityID = assignmentID,
                    EntityTypeName = typeof (Assignment).FullName
                };
            }

            SetAssignmentForGroups(assignmentID, groupsIds);
        }

        /// <summary>
        /// Stores established group assignments for an assignment. This method will not throw an exception if <paramref name="groupsIds"/> is null. If this is the case, an empty list of
        /// groups will be derived.
        /// </summary>
        /// <param name="assignmentID"></param>
        /// <param name="groupsIds"></param>
        void SetAssignmentForGroups(string assignmentID, string[] groupsIds)
        {
            if (assignmentID == null)
            {
                throw new ArgumentNullException("assignmentID");
            }

            // As with accounts, an empty list removes every current group link.
            if (groupsIds == null)
            {
                groupsIds = new string[0];
            }

            if (!orm.Exists(assignmentID))
            {
                throw new EntityNotFoundException(String.Format("assignment '{0}' does not exist", assignmentID))
                {
                    EntityID = assignmentID,
                    EntityTypeName = typeof (Assignment).FullName
                };
            }

            // Duplicate group ids collapse in the set. Example: current {g1, g2}, requested {g2,
            // g3} deletes g1 and stores g3.
            HashSet<string> newIdsGroup = new HashSet<string>(groupsIds);

            // fetch ids of the currently assigned groups.
            HashSet<string> currentIdsGroup = GetCurrentAssignedGroups(assignmentID);
            
            string[] idsToDeleteAssignmentGroup = currentIdsGroup.Except(newIdsGroup).ToArray();
            string[] idsToCreateAssignmentGroup = newIdsGroup.Except(currentIdsGroup).ToArray();                


            // delete any assignment from groups that are not in the established list.
            if (idsToDeleteAssignmentGroup.Length > 0)
            {
                // Deletion matches group_id in the list and, through the second condition, this
                // assignment only.
                FieldInListCondition grpCondition = new FieldInListCondition("group_id")
                {
                    FieldConverter = ORMHelper.GetKeyFieldConverter()
                };
                grpCondition.Values.AddRange(idsToDeleteAssignmentGroup);
                log.Debug("deleting old group assignments");
                groupAssORM.Delete(grpCondition, new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID));
            }

            // add any group that is not currently assigned to this.
            foreach (string groupID in idsToCreateAssignmentGroup)
            {
                // New group links are stored one per group after the deletes have run.
                groupAssORM.Store(new AssignedToGroup(assignmentID, groupID));
            }
        }

        /// <summary>
        /// Returns requested group ids not already linked to the assignment, read from stored links
        /// at call time.
        /// </summary>
        private string[] GetNewGroupsToAssign(string assignmentID, string[] groupIds)
        {
            var newIdsGroup = new HashSet<string>(groupIds);
            // fetch ids of the currently assigned groups.
            HashSet<string> currentIdsGroup = GetCurrentAssignedGroups(assignmentID);
            return newIdsGroup.Except(currentIdsGroup).ToArray();
        }
        
        /// <summary>
        /// Same read as GetCurrentIdsAssignedAccounts, over assigned_to_group and its group_id
        /// column, with the logical-delete filter for that table; null ids are skipped.
        /// </summary>
        private HashSet<string> GetCurrentAssignedGroups(string assignmentID)
        {
            HashSet<string> currentIdsGroup = new HashSet<string>();
            DataSet result = orm.RunQuery(new SimpleSelectStatement(
                "assigned_to_group",
                new AndWhereSet(
                    new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID)
                    {
                        FieldConverter = new KeyFieldConverter()
                    },
                    LogicalDeleteHelper.GetDeletedWhere("assigned_to_group")
                ),
                new List<string>(new string[] { "group_id" })));

            // Missing result or tables give an empty set.
            if (result != null && result.Tables.Count > 0)
            {
                foreach (DataRow row in result.Tables[0].Rows)
                {
                    if (!row.IsNull("group_id"))
                    {
                        string groupID = (string)row["group_id"];
                        if (!currentIdsGroup.Contains(groupID))
                        {
                            currentIdsGroup.Add(groupID);
                        }
                    }
                }
            }
            
            return currentIdsGroup;
        }


        /// <summary>
        /// Returns without doing anything when the assignment has no folder. Otherwise stores the
        /// rights and then sends notifications.
        /// </summary>
        public void SetAssignmentForFolderRights(AbstractUserContext context, string assignmentID, AssignmentFolderRights[] rights)
        {
            // The assignment is loaded through the service instance with the caller's context; the
            // same object is later handed to the notification helper.
            var assignment = Instance.GetByID(context, assignmentID);
            if (assignment.EntityFolderID == null)
                return;
            
            // The private overload does its own null and existence checks and replaces all
            // folder-rights rows for the assignment.
            SetAssignmentForFolderRights(assignmentID, rights);

            log.Debug("Sending Notifications to Users with Permission");
            // Rights go to the notification helper exactly as the caller passed them.
            AssignmentNotificationHelper.SendNotificationToUsersWithPermission(context, assignment, rights);
        }
        /// <summary>
        /// Replaces every folder-rights row of the assignment with a single row of flags built from
        /// the rights array.
        /// </summary>
        private void SetAssignmentForFolderRights(string assignmentID, AssignmentFolderRights[] rights)
        {
            if (assignmentID == null)
            {
                throw new ArgumentNullException("assignmentID");
            }

            // A null array yields a row whose flags are all false; a row is still stored.
            if (rights == null)
            {
                rights = new AssignmentFolderRights[0];
            }

            if (!orm.Exists(assignmentID))
            {
                throw new EntityNotFoundException(String.Format("assignment '{0}' does not exist", assignmentID))
                {
                    EntityID = assignmentID,
                    EntityTypeName = typeof (Assignment).FullName
                };
            }

            log.Debug("deleting any folder assignment for assignment '{0}'", assignmentID);
            // Existing rows for the assignment are fetched and deleted one by one before the new
            // row is stored, so this method leaves only the row it writes.
            AssignedToFolder[] existingAssignments = folderAssORM.Fetch(
                new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID)
                {
                    FieldConverter = new KeyFieldConverter()
                }
                );
            foreach (
                AssignedToFolder af in existingAssignments)
            {
                folderAssORM.Delete(af);
            }

            // Each flag is true when that enum value appears in the array, so order and duplicates
            // in rights do not matter. The argument order must match the AssignedToFolder
            // constructor: View, Administrate, Add, Delete, Edit, Open, Use, then
            // CustomPermission1 to 20. Example: [Edit, View] sets the first and fifth flags and
            // leaves the rest false.
            AssignedToFolder newAssignment = new AssignedToFolder(assignmentID,
                 rights.Contains(AssignmentFolderRights.View), 
                 rights.Contains(AssignmentFolderRights.Administrate),
                 rights.Contains(AssignmentFolderRights.Add), 
                 rights.Contains(AssignmentFolderRights.Delete),
                 rights.Contains(AssignmentFolderRights.Edit), 
                 rights.Contains(AssignmentFolderRights.Open),
                 rights.Contains(AssignmentFolderRights.Use),

                 rights.Contains(AssignmentFolderRights.CustomPermission1),
                 rights.Contains(AssignmentFolderRights.CustomPermission2),
                 rights.Contains(AssignmentFolderRights.CustomPermission3),
                 rights.Contains(AssignmentFolderRights.CustomPermission4),
                 rights.Contains(AssignmentFolderRights.CustomPermission5),
                                                                  
                 rights.Contains(AssignmentFolderRights.CustomPermission6),
                 rights.Contains(AssignmentFolderRights.CustomPermission7),
                 rights.Contains(AssignmentFolderRights.CustomPermission8),
                 rights.Contains(AssignmentFolderRights.CustomPermission9),
                 rights.Contains(AssignmentFolderRights.CustomPermission10),
                                            
                 rights.Contains(AssignmentFolderRights.CustomPermission11),
                 rights.Contains(AssignmentFolderRights.CustomPermission12),
                 rights.Contains(AssignmentFolderRights.CustomPermission13),
                 rights.Contains(AssignmentFolderRights.CustomPermission14),
                 rights.Contains(AssignmentFolderRights.CustomPermission15),
                                           
                 rights.Contains(AssignmentFolderRights.CustomPermission16),
                 rights.Contains(AssignmentFolderRights.CustomPermission17),
                 rights.Contains(AssignmentFolderRights.CustomPermission18),
                 rights.Contains(AssignmentFolderRights.CustomPermission19),
                 rights.Contains(AssignmentFolderRights.CustomPermission20));

            log.Debug("adding folder assignment for assignment '{0}'", assignmentID);
            folderAssORM.Store(newAssignment);
        }

        /// <summary>
        /// Adds one role link. It is idempotent: if the link already exists it returns early, with
        /// no cross-reference rebuild and no notice.
        /// </summary>
        public void SetAssignmentForRole(AbstractUserContext context, string assignmentID, string roleTypeID)
        {
            // The assignment id is rejected when null or empty, the role type id only when null.
            if (string.IsNullOrEmpty(assignmentID))
            {
                throw new ArgumentNullException("assignmentID");
            }

            if (roleTypeID == null)
            {
                throw new ArgumentNullException("roleTypeID");
            }

            Assignment assignment = Instance.GetByID(context, assignmentID);

            if (assignment == null)
            {
                throw new EntityNotFoundException(String.Format("assignment '{0}' does not exist", assignmentID))
                {
                    EntityID = assignmentID,
                    EntityTypeName = typeof(Assignment).FullName
                };
            }

            // The role type is read by id through its own ORM; an unknown id raises
            // LoggedException before anything is written.
            ORM<AssignmentRoleType> assRoleTypeORM = new ORM<AssignmentRoleType>();
            AssignmentRoleType roleType = assRoleTypeORM.Fetch(roleTypeID);

            if (roleType == null)
            {
                throw new LoggedException(string.Format("Assignment role type not found by id: {0}",roleTypeID));
            }

            // The existing-link lookup matches both the assignment id and the role type id in the
            // assigned_to_role column.
            AssignedToRole existingAssignment = assToRoleORM.Fetch(
                new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID)
                {
                    FieldConverter = new KeyFieldConverter()
                },
                new FieldWhereCondition("assigned_to_role", QueryMatchType.Equals, roleTypeID)
                {
                    FieldConverter = new KeyFieldConverter()
                }
                ).FirstOrDefault();

            if (existingAssignment != null)
            {
                log.Debug("the assignment role '{0}' already set for assignment {1}", roleType.EntityName, assignmentID);
                return;
            }

            // The link is built from the fetched role type object rather than from the raw id.
            AssignedToRole newAssignment = new AssignedToRole(assignmentID, roleType);

            log.Debug("adding role assignment for assignment '{0}'", assignmentID);
            assToRoleORM.Store(newAssignment);


            // The link is already stored at this point; an assignment without a folder only skips
            // the cross-reference rebuild and the notice.
            if (assignment.EntityFolderID == null)
                return;
            log.Debug("updating role assignment cross references tables for role '{0}'", assignment.EntityFolderID);
            BuildAssignmentsForRole(assignment.EntityFolderID, assignment.AssignmentId);


            log.Debug("Sending Notifications to Role");
            // The role type's EntityName identifies the role in the notice.
            AssignmentNotificationHelper.SendNotificationToRole(context, assignment, roleType.EntityName);
        }

        /// <summary>
        /// Reconciles role links by set difference: requested roles not current are added through
        /// AddAssignmentForRole, then current roles not requested are removed. Example: current
        /// [r1, r2], requested [r2, r3] adds r3 and removes r1.
        /// </summary>
        public void SetAssignmentForRoles(AbstractUserContext context, string assignmentId, string[] roles)
        {
            var currentRoles = GetRolesForAssignment(context, assignmentId)
                .Select(item => item.AssignmentRoleTypeId)
                .ToArray();

            // Except also drops repeated ids, so a role listed twice is added once.
            var rolesToSet =
                roles.Except(currentRoles)
                .ToArray();

            var rolesToRemove = currentRoles.Except(roles).ToArray();

            foreach (var role in rolesToSet)
            {
                AddAssignmentForRole(context, assignmentId, role);
            }

            foreach (var role in rolesToRemove)
            {
                RemoveAssignmentForRoleByRoleId(context, assignmentId, role);
            }
        }

        /// <summary>
        /// Resolves the current assignment of the task folder and the role type by name or id; if
        /// either comes back null the call does nothing, otherwise it delegates to
        /// SetAssignmentForRole, which may also notify.
        /// </summary>
        public void SetAssignmentRoleForAssignment(AbstractUserContext usercontext,string taskFolderId, string assignmentRoleTypeNameOrId)
        {
            Assignment currentAssignment =  Instance.GetCurrentAssignmentByTaskFolderId(usercontext, taskFolderId);
            AssignmentRoleType assignmentRoleType = GetAssignmentRoleTypeByNameOrId(usercontext, assignmentRoleTypeNameOrId);
            if (currentAssignment != null && assignmentRoleType != null)
            {
                SetAssignmentForRole(usercontext, currentAssignment.AssignmentId, assignmentRoleType.AssignmentRoleTypeId);
            }
        }


        /// <summary>
        /// Returns the first assignment role in the folder with the given role type, or null when
        /// none matches. Both arguments are rejected when null or empty.
        /// </summary>
        public AssignmentRole GetAssignmentRoleInFolder(string folderId, string roleTypeId)
        {
            if (string.IsNullOrEmpty(folderId))
            {
                throw new ArgumentNullException("folderId");
            }

            if (string.IsNullOrEmpty(roleTypeId))
            {
                throw new ArgumentNullException("roleTypeId");
            }

            // The folder id condition uses the key field converter; the role type condition is
            // compared without one.
            return (
                assRoleORM.Fetch(
                    new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId)
                    {
                        FieldConverter = new KeyFieldConverter()
                    },
                    new FieldWhereCondition("role_type_id", QueryMatchType.Equals, roleTypeId))
                ).FirstOrDefault();
        }

        /// <summary>
        /// Sets the groups of an assignment role in a folder. The role is looked up by id or type
        /// name; if none is found, a new unsaved role is built and then persisted by the Store at
        /// the end.
        /// </summary>
        public void SetAssignmentRoleForGroups(AbstractUserContext userContext, string folderId, 
            string assignmentRoleNameOrId, string[] groupIdsOrNames, bool replaceExisting)
        {
            if (string.IsNullOrEmpty(folderId))
            {
                throw new ArgumentNullException("folderId");
            }

            if (groupIdsOrNames == null)
            {
                throw new ArgumentNullException("groupIdsOrNames");
            }
            if (string.IsNullOrEmpty(assignmentRoleNameOrId))
            {
                throw new ArgumentNullException("assignmentRoleNameOrId");
            }

            var assRole = GetAssignmentRoleByAssignmentRoleNameOrId(folderId, assignmentRoleNameOrId)
                ?? CreateAssignmentRoleByAssignmentTypeNameInFolder(folderId, assignmentRoleNameOrId);

            if (assRole != null)
            {
                List<Group> userGroups = new List<Group>();
                // With replaceExisting false the role keeps its groups and the listed ones are
                // appended; with true, only the listed groups remain. Example: existing {A}, list
                // [B], false gives {A, B}.
                if (!replaceExisting && assRole.AssignedGroups != null)
                {
                    userGroups.AddRange(assRole.AssignedGroups);
                }

                foreach (string item in groupIdsOrNames)
                {
                    // Each item is tried first as a group id and then as a group name; if neither
                    // matches, GroupNotFoundException is thrown.
                    Group group = GroupService.Instance.GetByID(userContext, item);
                    if (group == null)
                    {
                        group = GroupService.Instance.GetByGroupName(userContext, item);
                        if (group == null)
                            {
                                throw new GroupNotFoundException();
                            }
                    }
                    // A group already present, whether kept from before or listed earlier, throws
                    // GroupNameAlreadyExistsException. Because Store runs after the loop, nothing
                    // is saved in that case.
                    if (userGroups.FirstOrDefault(p => p.GroupId == group.GroupId) != null)
                    {
                        throw new GroupNameAlreadyExistsException();
                    }
                    userGroups.Add(group);
                }
                // The whole group array is replaced and stored in one write.
                assRole.AssignedGroups = userGroups.ToArray();
                assRoleORM.Store(assRole);
            }
        }

        /// <summary>
        /// Lookup order: first an assignment role whose id equals the argument in this folder;
        /// failing that, role types whose entity_name equals the argument, then roles in this
        /// folder with that type id. The loop stops at the first fetch that returns non-null, and
        /// the first role in it, or null, is returned.
        /// </summary>
        private AssignmentRole GetAssignmentRoleByAssignmentRoleNameOrId(string folderId, string assignmentRoleNameOrId)
        {
            var assRoles = assRoleORM.Fetch(
                new FieldWhereCondition("assignment_role_id", QueryMatchType.Equals, assignmentRoleNameOrId)
                {
                    FieldConverter = new KeyFieldConverter()
                },
                new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId)
                {
                    FieldConverter = new KeyFieldConverter()
                }
                );
            var assRole = assRoles.FirstOrDefault();
            if (assRole == null)
            {
                var assRoleAssignableORM = new ORM<AssignmentRoleType>();
                var assRoleAssignable =
                    assRoleAssignableORM.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals,
                        assignmentRoleNameOrId));
                if (assRoleAssignable != null)
                {
                    foreach (AssignmentRoleType item in assRoleAssignable)
                    {
                        assRoles = assRoleORM.Fetch(
                            new FieldWhereCondition("role_type_id", QueryMatchType.Equals,
                                item.AssignmentRoleTypeId),
                            new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId)
                            {
                                FieldConverter = new KeyFieldConverter()
                            });
                        if (assRoles != null)
                            break;
                    }
                    if (assRoles != null)
                        assRole = assRoles.FirstOrDefault();
                }
            }
            return assRole;
        }

        /// <summary>
        /// Finds the first role type whose entity_name equals the argument, throwing
        /// LoggedException if there is none, and builds a new AssignmentRole for the folder. The
        /// role is not stored here; the callers' Store persists it with its groups or accounts.
        /// </summary>
        private AssignmentRole CreateAssignmentRoleByAssignmentTypeNameInFolder(string folderId, string assignmentRoleNameOrId)
        {
            var assRoleAssignableORM = new ORM<AssignmentRoleType>();
            var assRoleType =
                assRoleAssignableORM.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals,
                    assignmentRoleNameOrId))
                .FirstOrDefault();

            if (assRoleType == null)
            {
                throw new LoggedException(string.Format("Assignment Role Type not found By Name: {0}",
                    assignmentRoleNameOrId));
            }

            // The id is a fresh Guid string. Example: type named Reviewer gives the name
            // "[Assignment Role] Reviewer".
            AssignmentRole newAssignmentRole = new AssignmentRole
            {
                AssignmentRoleId = Guid.NewGuid().ToString(),
                EntityName = "[Assignment Role] " + assRoleType.EntityName,
                RoleType = assRoleType,
                EntityFolderID = folderId
            };

            return newAssignmentRole;
        }

        /// <summary>
        /// Account counterpart of SetAssignmentRoleForGroups: same role lookup or creation, same
        /// replaceExisting rule, and a single store at the end.
        /// </summary>
        public void SetAssignmentRoleForUsers(AbstractUserContext userContext, string folderId, 
            string assignmentRoleNameOrId, string[] useridsOrEmails, bool replaceExisting)
        {
            if (string.IsNullOrEmpty(folderId))
            {
                throw new ArgumentNullException("folderId");
            }

            if (useridsOrEmails == null)
            {
                throw new ArgumentNullException("useridsOrEmails");
            }

            if (string.IsNullOrEmpty(assignmentRoleNameOrId))
            {
                throw new ArgumentNullException("assignmentRoleNameOrId");
            }

            var assRole = GetAssignmentRoleByAssignmentRoleNameOrId(folderId, assignmentRoleNameOrId)
                ?? CreateAssignmentRoleByAssignmentTypeNameInFolder(folderId, assignmentRoleNameOrId);

            if (assRole != null)
            {
                List<Account> userAccounts = new List<Account>();
                if (!replaceExisting && assRole.AssignedAccounts != null)
                {
                    userAccounts.AddRange(assRole.AssignedAccounts);
                }

                foreach (string item in useridsOrEmails)
                {
                    // Each item is tried first as an account id and then as an email; if neither
                    // matches, AccountNotFoundException is thrown.
                    Account account = AccountService.Instance.GetByID(userContext, item);
                    if (account == null)
                    {
                        account = AccountService.Instance.GetByEmail(userContext, item);
                        if (account == null)
                        {
                            throw new AccountNotFoundException();
                        }
                    }
                    // An account already in the list throws AccountEmailAlreadyExistsException
                    // before anything is stored.
                    if (userAccounts.FirstOrDefault(p => p.AccountID == account.AccountID) != null)
                    {
                        throw new AccountEmailAlreadyExistsException();
                    }
                    userAccounts.Add(account);
                }
                // The full account array replaces the role's accounts, and the role, new or
                // existing, is written once.
                assRole.AssignedAccounts = userAccounts.ToArray();
                assRoleORM.Store(assRole);
            }
        }
    }
}
