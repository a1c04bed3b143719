/*
 * Manages who an assignment goes to: roles, directly linked accounts, groups and folder rights.
 * The one-per-table ORM fields read and write the link rows. GetAllAssignees concatenates the four
 * sources. SearchForAssignment pages a text search through SearchAssignees and flags excluded
 * accounts and groups. ChangeAssignment applies a whole new assignee set, notifies accounts and
 * then sets priority. SetValueForManageAssignmentRole stores folder role records and rebuilds the
 * assignments of each role it adds or updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Group = TorveNor.ServiceLayer.Services.Accounts.Group;
using TorveNor.ServiceLayer.Services.Assignments.Exclude;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    public partial class AssignmentService : BaseEntityService<Assignment>, IAssignmentService
    {
        /// <summary>
        /// Each ORM instance targets one link or role table and is shared by every method in this
        /// part of the class.
        /// </summary>
        private readonly ORM<AssignedToGroup> groupAssORM = new ORM<AssignedToGroup>();
        private readonly ORM<AssignedToAccount> accountAssORM = new ORM<AssignedToAccount>();
        private readonly ORM<AssignedToFolder> folderAssORM = new ORM<AssignedToFolder>();
        private readonly ORM<AssignedToRole> assToRoleORM = new ORM<AssignedToRole>();
        private readonly ORM<AssignmentRole> assRoleORM = new ORM<AssignmentRole>();
        private static readonly Log log = new Log("Service Layer");

        /// <summary>
        /// Returns the entity names of the roles linked to the assignment. It does not check that
        /// the assignment exists, so an unknown id gives an empty array. Links whose AssignedRole
        /// is null are dropped, and an empty or null id throws ArgumentException.
        /// </summary>
        public string[] GetAssignmentRolesForAssignment(AbstractUserContext userContext, string assignmentID)
        {
            if (string.IsNullOrEmpty(assignmentID))
            {
                throw new ArgumentException("assignmentID cannot be null nor empty", "assignmentID");
            }

            return (from role in assToRoleORM.Fetch(new FieldWhereCondition("assignment_id",
                            QueryMatchType.Equals, assignmentID)
                        { FieldConverter = new KeyFieldConverter() })
                    where role.AssignedRole != null
                    select role.AssignedRole.EntityName).ToArray();
        }

        /// <summary>
        /// Both null and empty ids throw ArgumentNullException, and an unknown assignment throws
        /// EntityNotFoundException. Only directly stored account links count here: rows with
        /// is_calculated true or logically deleted rows are left out by the query.
        /// </summary>
        public Account[] GetNonEffectiveAccountsWithAssignment(AbstractUserContext context, string assignmentID)
        {
            if (string.IsNullOrEmpty(assignmentID))
                throw new ArgumentNullException("assignmentID");

            Assignment assignment = orm.Fetch(assignmentID);
            if (assignment == null)
            {
                throw new EntityNotFoundException($"assignment '{assignmentID}' does not exist")
                {
                    EntityID = assignmentID,
                    EntityTypeName = typeof(Assignment).FullName
                };
            }

            // Selects only the account id column with Distinct, so an account linked twice yields
            // one id.
            SimpleSelectStatement simpleSql = new SimpleSelectStatement("assigned_to_account", new AbstractWhereSet[]
            {
                new AndWhereSet(new WhereCondition[]
                {
                    new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID){FieldConverter =new KeyFieldConverter()},
                    new FieldWhereCondition("is_calculated", QueryMatchType.Equals, false),
                    LogicalDeleteHelper.GetDeletedWhere("assigned_to_account")
                }
                )
            }, new List<string>(new string[] { SP_PARAM_ACCT_ID }))
            {
                Distinct = true
            };

            System.Data.DataSet ds = orm.RunQuery(simpleSql);

            List<string> acctIds = new List<string>();

            // A null DataSet, a DataSet with no tables or a null account id cell all just add
            // nothing to the list.
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                {
                    if (!dr.IsNull(SP_PARAM_ACCT_ID))
                    {
                        acctIds.Add((string)dr[SP_PARAM_ACCT_ID]);
                    }
                }
            }


            // The early return keeps an empty id list from reaching AccountUtility.GetByIds.
            if (acctIds.Count == 0)
            {
                return new Account[0];
            }

            Account[] accts = AccountUtility.GetByIds(acctIds);
            
            // The per-account exclusion check runs only when the assignment has some exclusion;
            // otherwise every loaded account is returned.
            if (assignment.HasAnyExclusion())
            {
                return accts.Where(acc => !ExcludeAssignmentHelper.IsAccountExcluded(assignment, acc)).ToArray();
            }

            return accts;
        }

        /// <summary>
        /// Filters by exact, case-sensitive equality with the assignment's State. A missing folder
        /// returns null rather than an empty array, while a folder whose entity list is null yields
        /// an empty array.
        /// </summary>
        public Assignment[] GetAssignmentsInFolderByAssignmentState(AbstractUserContext context,
            string taskFolderID, string stateName)
        {
            if (taskFolderID == null) throw new ArgumentNullException("taskFolderID");
            if (stateName == null) throw new ArgumentNullException("stateName");

            log.Debug("Getting all the assignments for a folder {0} by a particular state {1}", taskFolderID, stateName);
            Folder.Folder folder = FolderService.Instance.GetByID(context, taskFolderID);

            if (folder != null)
            {
                return (from entity in (folder.GetEntitiesOfType<Assignment>() ?? new Assignment[] { })
                        where entity.State == stateName
                        select entity).ToArray();
            }

            return null;
        }

        /// <summary>
        /// Same shape as the method above, but it matches ValidOnlyInFolderState instead of State.
        /// It also returns null when the folder is missing.
        /// </summary>
        public Assignment[] GetAssignmentsInFolderByFolderState(AbstractUserContext context,
            string taskFolderId, string stateName)
        {
            if (taskFolderId == null) throw new ArgumentNullException("taskFolderId");
            if (stateName == null) throw new ArgumentNullException("stateName");

            log.Debug("Getting all the assignments for a folder {0} by a particular state {1}", taskFolderId, stateName);
            Folder.Folder folder = FolderService.Instance.GetByID(context, taskFolderId);

            if (folder != null)
            {
                return (from assignment in (folder.GetEntitiesOfType<Assignment>() ?? new Assignment[0])
                        where assignment.ValidOnlyInFolderState == stateName
                        select assignment).ToArray();
            }
            return null;
        }

        /// <summary>
        /// obj must be a ManageFolderAssignmentRoles, or the cast throws. Work is split three ways:
        /// new entries have an empty AssignmentRoleId; removed ones are stored role infos missing
        /// from the current list under FolderAssignmentRoleInfoEqualityComparer; updated ones are
        /// marked IsDirty. They are processed as adds, then removals, then updates.
        /// </summary>
        private void SetValueForManageAssignmentRole(AbstractUserContext usercontext, object obj)
        {
            ManageFolderAssignmentRoles folderRoles = (ManageFolderAssignmentRoles)obj;
            var rolesToAdd = folderRoles.FolderAssignmentRoles.Where(ar => string.IsNullOrEmpty(ar.Role.AssignmentRoleId));
            var roleToRemove = folderRoles.GetFolderRolesInfo().Except(folderRoles.FolderAssignmentRoles,
                new FolderAssignmentRoleInfoEqualityComparer());
            var roleToUpdate = folderRoles.FolderAssignmentRoles.Where(af => af.IsDirty);

            if (rolesToAdd.Count() > 0)
            {
                foreach (FolderAssignmentRoleInfo roleToAdd in rolesToAdd)
                {
                    // A new role takes its folder id from the container before it is stored. Every
                    // entry must be an EditAssignmentRole, since the casts throw
                    // InvalidCastException for any other subtype.
                    roleToAdd.Role.EntityFolderID = folderRoles.EntityFolderId;
                    roleToAdd.Role.AssignedAccounts =  ((EditAssignmentRole)roleToAdd).GetAccounts();
                    roleToAdd.Role.AssignedGroups = ((EditAssignmentRole)roleToAdd).GetGroups();
                    var assignmentroleORM = new ORM<AssignmentRole>();
                    assignmentroleORM.Store(roleToAdd.Role);

                    // The rebuild uses the stored role's folder id and the entry's role type id,
                    // once per added role.
                    RebuildAssignmentsForRole(roleToAdd.Role.EntityFolderID, roleToAdd.RoleTypeId);
                }
            }
            if(roleToRemove.Count() >0)
            {
                // Removed roles are deleted by their AssignmentRoleId through a fresh ORM
                // instance.
                foreach (FolderAssignmentRoleInfo roleInfo in roleToRemove)
                {
                    var assignmentroleORM = new ORM<AssignmentRole>();
                    assignmentroleORM.Delete(roleInfo.Role.AssignmentRoleId);
                }
            }
            if (roleToUpdate.Count() > 0) 
            {
                // Dirty roles get their accounts and groups refreshed from the edit model, are
                // stored, and are rebuilt like new ones.
                foreach (FolderAssignmentRoleInfo roleInfo in roleToUpdate)
                {
                    roleInfo.Role.AssignedAccounts = ((EditAssignmentRole)roleInfo).GetAccounts();
                    roleInfo.Role.AssignedGroups = ((EditAssignmentRole)roleInfo).GetGroups();

                    var assignmentroleORM = new ORM<AssignmentRole>();
                    assignmentroleORM.Store(roleInfo.Role);
                    RebuildAssignmentsForRole(roleInfo.Role.EntityFolderID, roleInfo.RoleTypeId);
                }
            }
           
        }

        /// <summary>
        /// Tries the value as a key first and falls back to an entity_name match. A value that
        /// matches no id goes on to the name query, and null is returned when neither query finds a
        /// row.
        /// </summary>
        public AssignmentRoleType GetAssignmentRoleTypeByNameOrId(AbstractUserContext usercontext, string assignmentRoleTypeNameOrId)
        {
            var ormAssignmentRoleType = new ORM<AssignmentRoleType>();
            
            var assignmentRoleTypes = ormAssignmentRoleType.Fetch(new FieldWhereCondition("assignment_role_type_id", QueryMatchType.Equals, assignmentRoleTypeNameOrId){FieldConverter = new KeyFieldConverter()});
            
            var roleType = assignmentRoleTypes.FirstOrDefault();
            
            if (roleType == null)
            {
                roleType = ormAssignmentRoleType.Fetch(new FieldWhereCondition( "entity_name", QueryMatchType.Equals, assignmentRoleTypeNameOrId)).FirstOrDefault();
            }
            
            return roleType;
        }

        #region Assignee Search Methods
        /// <summary>
        /// Results come in the order roles, direct accounts, groups, folder rights, with no
        /// de-duplication. Exceptions from GetNonEffectiveAccountsWithAssignment, such as an empty
        /// id or a missing assignment, propagate.
        /// </summary>
        public AssigneeDto[] GetAllAssignees(AbstractUserContext context, string assignmentId)
        {
            List<AssigneeDto> results = new List<AssigneeDto>();

            results.AddRange(GetRolesForAssignment(context, assignmentId).ToAssigneeDtos());
            results.AddRange(GetNonEffectiveAccountsWithAssignment(context, assignmentId).ToAssigneeDtos());
            results.AddRange(GetGroupsWithAssignment(context, assignmentId).ToAssigneeDtos());
            results.AddRange(GetAssignedFolderRightsForAssignment(context, assignmentId).ToAssigneeDtos());

            return results.ToArray();
        }

        /// <summary>
        /// The text search covers all entities of the four kinds, not just those linked to this
        /// assignment. The assignment is loaded only to mark exclusions, and an unknown id throws
        /// EntityNotFoundException.
        /// </summary>
        public AssigneeDto[] SearchForAssignment(AbstractUserContext userContext, string assignmentId, string textToSearch, int skipCount, int desiredResultCount)
        {
            if (string.IsNullOrEmpty(assignmentId))
            {
                throw new ArgumentNullException(ASSIGNMENT_RUN_PAGE_ID_ARG);
            }

            ORM<Assignment> orm = new ORM<Assignment>();
            Assignment assignment = orm.Fetch(assignmentId);
            if (assignment == null)
            {
                throw new EntityNotFoundException($"assignment '{assignmentId}' does not exist")
                {
                    EntityID = assignmentId,
                    EntityTypeName = typeof(Assignment).FullName
                };
            }

            AssigneeType assigneeTypes = AssigneeType.Account | AssigneeType.Group | AssigneeType.Role | AssigneeType.AssignmentFolderRights;

            AssigneeDto[] assignees = SearchAssignees(userContext, assigneeTypes, textToSearch, skipCount, desiredResultCount);

            if (assignment.HasAnyExclusion())
            {
                // Each account or group result is reloaded by id for its exclusion check, so this
                // makes one lookup per such item. Role and folder-rights results are never marked.
                foreach (var assignee in assignees)
                {
                    if (assignee.Type == AssigneeType.Account)
                    {
                        if (ExcludeAssignmentHelper.IsAccountExcluded(assignment, AccountUtility.GetById(assignee.Id, true)))
                            assignee.State = State.Excluded;
                    }
                    else if (assignee.Type == AssigneeType.Group)
                    {
                        if (ExcludeAssignmentHelper.IsGroupExcluded(assignment, GroupUtility.GetById(assignee.Id, true)))
                            assignee.State = State.Excluded;
                    }
                }
            }

            return assignees;
        }

        /// <summary>
        /// Each kind is fetched with at most skipCount + desiredResultCount rows and only then
        /// concatenated and paged, which is enough to fill the requested page.
        /// </summary>
        public AssigneeDto[] SearchAssignees(AbstractUserContext userContext, AssigneeType assigneeType, string textToSearch, int skipCount, int desiredResultCount)
        {
            List<AssigneeDto> searchRes = new List<AssigneeDto>();
            // One case-insensitive "contains" condition on entity_name is reused for the account,
            // group and role type queries.
            FieldWhereCondition fieldWhere = new FieldWhereCondition("entity_name", QueryMatchType.ContainsWithoutCase, textToSearch);

            if ((assigneeType & AssigneeType.Account) == AssigneeType.Account)
            {
                searchRes.AddRange(new ORM<Account>().Fetch(new WhereCondition[] { fieldWhere }, skipCount + desiredResultCount).ToAssigneeDtos());
            }
            if ((assigneeType & AssigneeType.Group) == AssigneeType.Group)
            {
                var fetchGroups = new ORM<Group>().Fetch(new WhereCondition[] { fieldWhere }, skipCount + desiredResultCount);
                searchRes.AddRange(fetchGroups.ToArray().ToAssigneeDtos());
            }
            if ((assigneeType & AssigneeType.Role) == AssigneeType.Role)
            {
                searchRes.AddRange(new ORM<AssignmentRoleType>().Fetch(new WhereCondition[] { fieldWhere }, skipCount + desiredResultCount).ToArray().ToAssigneeDtos());
            }
            if ((assigneeType & AssigneeType.AssignmentFolderRights) == AssigneeType.AssignmentFolderRights)
            {
                // Folder rights are not queried by text; all of them are loaded and filtered in
                // memory on PrimaryText.
                var folderRightsAssignees = AssignmentFolderRightsHelper.GetAll().ToAssigneeDtos().Where(item => item.PrimaryText.IndexOf(textToSearch, StringComparison.OrdinalIgnoreCase) > -1).ToArray();
                searchRes.AddRange(folderRightsAssignees);
            }

            // Example: skipCount 10 and desiredResultCount 5 fetch up to 15 rows per kind. If
            // there are 15 accounts and 15 groups, the list holds 30 items with accounts first.
            // The page is items 11 to 15, all of them accounts.
            return searchRes.Skip(skipCount).Take(desiredResultCount).ToArray();
        }

        #endregion
        /// <summary>
        /// The old account ids must be captured before the four setters run, or new assignees could
        /// not be told apart. Priority is set last and always, even when no notification is sent.
        /// </summary>
        public void ChangeAssignment(AbstractUserContext context, string assignmentId, ChangeAssignmentDto changeDto)
        {
            var oldAccounts = GetAccountsByAssignment(assignmentId).Select(entity => entity.AccountID).ToArray();
            SetAssignmentForAccounts(assignmentId, changeDto.AccountIDs);
            SetAssignmentForGroups(assignmentId, changeDto.GroupIDs);
            SetAssignmentForFolderRights(assignmentId, changeDto.Permissions);
            SetAssignmentForRole(context, assignmentId, changeDto.Roles);

            var accounts = GetAccountsByAssignment(assignmentId);
            if (changeDto.NotifyOnlyNewAssignees)
            {
                // Example: old accounts {A, B} and new accounts {B, C} leave only C to notify.
                accounts = accounts.Where(acc => !oldAccounts.Contains(acc.AccountID)).ToArray();
            }

            if (accounts.Length > 0)
            {
                // The message and the cleared DoNotSendDefaultNotification flag are set on the
                // fetched instance passed to the sender. That instance is not stored here.
                var assignment = orm.Fetch(assignmentId);
                assignment.NotificationMessage = changeDto.NotificationMessage;
                assignment.DoNotSendDefaultNotification = false;

                AssignmentNotificationHelper.SendNotificationToAccounts(assignment, accounts, true);
            }

            SetPriority(context, assignmentId, changeDto.Priority);
        }
        /// <summary>
        /// Diffs the desired role type ids against the current ones. Example: current {r1, r2} and
        /// desired {r2, r3} add r3 and remove r1. Each removal goes through
        /// RemoveAssignmentForRoleByRoleId, which refetches the assignment, rebuilds and sends a
        /// removal notification per role.
        /// </summary>
        private void SetAssignmentForRole(AbstractUserContext context, string assignmentId, string[] roles)
        {
            var alreadyAssignedRoles = GetRolesForAssignment(context, assignmentId).Select(item => item.AssignmentRoleTypeId).ToArray();

            var rolesToAssign = roles.Except(alreadyAssignedRoles).ToArray();
            var rolesToUnassing = alreadyAssignedRoles.Except(roles).ToArray();

            foreach (string roleToAssign in rolesToAssign)
            {
                AddAssignmentForRole(context, assignmentId, roleToAssign);
            }

            foreach (string roleToUnassign in rolesToUnassing)
            {
                RemoveAssignmentForRoleByRoleId(context, assignmentId, roleToUnassign);
            }
        }

        /// <summary>
        /// Only a null id is rejected up front. An unknown assignment throws
        /// EntityNotFoundException, and an assignment without a matching role link throws
        /// LoggedException.
        /// </summary>
        public void RemoveAssignmentForRoleByRoleId(AbstractUserContext context, string assignmentID, string roleId)
        {
            if (assignmentID == null)
                throw new ArgumentNullException("assignmentID");

            Assignment assignment = orm.Fetch(assignmentID);
            if (assignment == null)
            {
                throw new EntityNotFoundException($"assignment '{assignmentID}' was not found")
                {
                    EntityID = assignmentID,
                    EntityTypeName = typeof(Assignment).FullName
                };
            }

            // Matches on the role type id. Links whose AssignedRole is null are skipped.
            AssignedToRole link = (from role in assToRoleORM.Fetch(new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID) { FieldConverter = new KeyFieldConverter() })
                                            where role.AssignedRole != null && string.Equals(role.AssignedRole.AssignmentRoleTypeId, roleId)
                                            select role).FirstOrDefault();

            if (link == null)
                throw new LoggedException($"assigment '{assignmentID}' is not assigned to assignment role '{roleId}'");

            log.Debug("removing assigment '{0}' from role assignment", assignmentID);
            assToRoleORM.Delete(link);

            // The rebuild and the removal notification run only after the link row has been
            // deleted.
            BuildAssignmentsForRole(assignment.EntityFolderID, assignment.AssignmentId);
            SendAssignmentRemoveNotification(context, assignment);
        }

        /// <summary>
        /// Deletes every account link of the assignment through a new ORM instance. Unlike the
        /// lookups above, no KeyFieldConverter is applied to the id.
        /// </summary>
        public static void ClearAssigmentsToAccounts(string assignmentId)
        {
            new ORM<AssignedToAccount>().Delete(new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentId));
        }

        /// <summary>
        /// Same as ClearAssigmentsToAccounts, but it clears the group link rows.
        /// </summary>
        public static void ClearAssigmentsToGroups(string assignmentId)
        {
            new ORM<AssignedToGroup>().Delete(new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentId));
        }

    }
}
