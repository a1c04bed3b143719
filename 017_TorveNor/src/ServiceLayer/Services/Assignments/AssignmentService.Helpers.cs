/*
 * Holds the lookup and creation members of the partial AssignmentService, all built on the ORM
 * query types. Private helpers find assignment ids in a folder, accounts linked to an assignment,
 * and assignments for an account, using simple selects, stored procedures or composite joins.
 * Public members send reminders, build run-page URLs, create quick to-do assignments and read back
 * the groups, folder rights and roles an assignment is given to. Each to-do creator builds an
 * Assignment the same way, saves it through Save and only then links it to a user, group, folder
 * right or role, because the link uses the new assignment id. Reads that go through the shared orm
 * field use the service's own mapper, while others create a fresh ORM<T> or DynamicORM for that
 * one call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Assignments.Exclude;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities;


namespace TorveNor.ServiceLayer.Services.Assignments
{
    public partial class AssignmentService : BaseEntityService<Assignment>, IAssignmentService
    {
        /// <summary>
        /// Sends the assignment's notification again to every account that currently holds it. The
        /// order is validate the id, load the assignment, collect its accounts, then notify.
        /// </summary>
        public void SendReminderforAssignment(AbstractUserContext userContext, string assignmentId)
        {
            // A null or empty id fails here as ArgumentNullException, before any database work.
            if (String.IsNullOrEmpty(assignmentId))
                throw new ArgumentNullException(ASSIGNMENT_RUN_PAGE_ID_ARG);

            // The "as" cast gives null both when no row exists and when the fetched entity is not
            // an Assignment, so the check below covers both cases.
            Assignment assignment = orm.Fetch(assignmentId) as Assignment;
            // The exception carries the id and the full type name so callers can report which
            // entity was missing.
            if (assignment == null)
                throw new EntityNotFoundException(string.Format("assignment '{0}' does not exist", assignmentId))
                {
                    EntityID = assignmentId,
                    EntityTypeName = typeof (Assignment).FullName
                };

            // Goes through the AssignmentService.Instance singleton rather than this instance, so
            // the account list comes from whatever that instance resolves.
            Account[] accounts = AssignmentService.Instance.GetAccountsWithAssignment(userContext, assignmentId);

            // Passing true resets the per-account email-sent flag, so accounts already notified
            // are emailed again rather than skipped.
            AssignmentNotificationHelper.SendNotificationToAccounts(assignment, accounts, true /* resetEmailSentFlag */);
        }

        #region Helper methods

        #region Public Helper Methods
        /// <summary>
        /// Returns the ids of assignments whose entity_folder_id matches the folder, excluding
        /// logically deleted rows. If the query returns no table, the result is an empty array
        /// rather than null.
        /// </summary>
        private String[] GetAssignmentsIdsOnFolder(String folderId)
        {
            // Rejects null and empty ids with ArgumentException, so the query never runs with a
            // blank key.
            if (String.IsNullOrEmpty(folderId))
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");

            log.Debug("getting Ids of assignments in folder '{0}'", folderId);

            // Selects only the assignment_id column from entity_assignment. The folder id goes
            // through KeyFieldConverter so it matches the stored key format, and the
            // logical-delete filter is joined with AND.
            SimpleSelectStatement assignmentsForFolderQuery = new SimpleSelectStatement(
                "entity_assignment",
                new AndWhereSet(
                    new FieldWhereCondition(
                        "entity_folder_id",
                        QueryMatchType.Equals,
                        folderId) { FieldConverter = new KeyFieldConverter() },
                    LogicalDeleteHelper.GetDeletedWhere()),
                new List<string>(new[] { "assignment_id" }));

            // RunQuery returns a raw DataSet; only the first table is read below.
            DataSet foldersIdsSet = orm.RunQuery(assignmentsForFolderQuery);

            List<string> idListToReturn = new List<string>();
            // Guards against a null DataSet or one with no tables; both end in an empty array.
            if (foldersIdsSet != null && foldersIdsSet.Tables.Count > 0)
            {
                foreach (DataRow ids in foldersIdsSet.Tables[0].Rows)
                {
                    // Rows whose assignment_id is DBNull are skipped, so the array holds no null
                    // entries. For example, rows "a1", DBNull, "a2" produce ["a1", "a2"].
                    if (!ids.IsNull("assignment_id"))
                        idListToReturn.Add((string) ids["assignment_id"]);
                }
            }

            return idListToReturn.ToArray();
        }

        /// <summary>
        /// Returns the accounts linked to an assignment by running the SP_GET_ASSIGN_XREF stored
        /// procedure and mapping its rows to Account.
        /// </summary>
        private Account[] GetAccountsByAssignment(String assignmentId)
        {
            // The parameter name reported is the ASSIGNMENT_RUN_PAGE_ID_ARG constant, not the
            // literal "assignmentId".
            if (String.IsNullOrEmpty(assignmentId))
                throw new ArgumentException("assignmentId cannot be null nor empty", ASSIGNMENT_RUN_PAGE_ID_ARG);

            // The id is sent as the procedure's assignment_id parameter, converted with
            // KeyFieldConverter the same way as the other key filters in this file.
            ExecuteStoredProcedureWithReturn returnQuery = new ExecuteStoredProcedureWithReturn(SP_GET_ASSIGN_XREF,
                                                                                                new ProcedureParam(
                                                                                                    "assignment_id",
                                                                                                    assignmentId,
                                                                                                    new
                                                                                                        KeyFieldConverter
                                                                                                        ()));
            // The cast assumes the ORM returns an Account array for the Account type; a result of
            // another array type would throw InvalidCastException here.
            return (Account[]) orm.Fetch(typeof (Account), returnQuery);
        }

        /// <summary>
        /// Returns the assignments held in a folder by delegating to Folder.GetEntitiesInFolder for
        /// the Assignment type.
        /// </summary>
        private Assignment[] GetAssignmentsByFolderId(
            AbstractUserContext context,
            string folderId,
            params WhereCondition[] conditions)
        {
            // Null or empty folder ids are rejected before the folder lookup.
            if (String.IsNullOrEmpty(folderId))
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");

            // The qualified Folder.Folder name points to the Folder class inside the Folder
            // namespace.
            return Folder.Folder.GetEntitiesInFolder<Assignment>(folderId);
        }

        /// <summary>
        /// Returns the assignments for an account through the SP_GET_ALL_ASSIGN_FOR_ACC_ID stored
        /// procedure. All filters after the account id are optional and default to null.
        /// </summary>
        private Assignment[] GetAssignmentsByAccountId(
            String accountId,
            bool? isCurrentOnly = null,
            bool? includeCompleted = null,
            string assignmentType = null,
            string stateValue = null,
            string parentFolderId = null)
        {
            // Only the account id is required; the optional filters are not checked here.
            if (String.IsNullOrEmpty(accountId))
                throw new ArgumentException("accountId cannot be null nor empty", "accountId");

            //Return initialized assignments for account 
            return
                (Assignment[])
                new DynamicORM()
                    .Fetch(
                        typeof (Assignment),
                        new ExecuteStoredProcedureWithReturn(
                            SP_GET_ALL_ASSIGN_FOR_ACC_ID,
                            new ProcedureParam(SP_PARAM_ACCT_ID, accountId),
                            new ProcedureParam(SP_PARAM_IS_CURRENT, isCurrentOnly),
                            new ProcedureParam(SP_PARAM_IS_COMPLETE, includeCompleted),
                            new ProcedureParam(SP_PARAM_ASSIGN_TYPE, assignmentType),
                            new ProcedureParam(SP_PARAM_ASSIGN_STATE, stateValue),
                            new ProcedureParam(SP_PARAM_PARENT_FOLDER, parentFolderId)));
        }

        /// <summary>
        /// Gathers the assignments an account holds, either assigned to it directly or through a
        /// group it belongs to, using two composite joins whose results are merged without repeats.
        /// The extra conditions are applied to the assignment table in both queries.
        /// </summary>
        private Assignment[] GetAssignmentsByAccountIdWithCustomParameters(string accountId, params WhereCondition[] assignmentTableConditions)
        {
            if (String.IsNullOrEmpty(accountId))
                throw new ArgumentException("accountId cannot be null nor empty", "accountId");

            #region Params
            // A null params array is replaced by an empty one, so the AddRange calls below never
            // get null.
            if (assignmentTableConditions == null)
                assignmentTableConditions = new WhereCondition[0];
            #endregion

            // sql joins and dynamic orm does not combine specifically to provide a select with many parameters to one column
            // so instead we take the dynaic orm approach but do multiple queries to get all the assignment and dont 
            // return duplicates so that the results are what they should be

            List<Assignment> assignmentList = new List<Assignment>();
            // A typed ORM is created for this call and serves both composite fetches.
            ORM<Assignment> assignmentOrm = new ORM<Assignment>();

            // Table names are read from each entity's ORM attribute instead of being written as
            // literals, so a mapping change carries through to these joins.
            var assignmentTableName = ORMEntityAttribute.Of(typeof (Assignment)).GetTableName(typeof (Assignment));
            var assignedToAccountTableName = ORMEntityAttribute.Of(typeof (AssignedToAccount)).GetTableName(typeof (AssignedToAccount));
            var assignedToGroupTableName = ORMEntityAttribute.Of(typeof (AssignedToGroup)).GetTableName(typeof (AssignedToGroup));
            // The account-to-group join table name comes from a constant on Account rather than
            // from an ORM attribute.
            var accountGroupJoinTableName = Account.ACCOUNT_GROUP_JOIN_TABLE;
            var assignedToRoleTableName = ORMEntityAttribute.Of(typeof (AssignedToRole)).GetTableName(typeof (AssignedToRole));

            // get those from the individual, assigned to user

            var assignmentTable = new CompositeSelectStatement.TableDefinition(assignmentTableName);
            // Both composite statements below use this same assignment TableDefinition as their
            // root table.
            var compositeSelectStatement = new CompositeSelectStatement(assignmentTable);

            var assignedToAccountTable = new CompositeSelectStatement.TableDefinition(assignedToAccountTableName);
            // Turning off AllFields on a joined table keeps the select from taking all of that
            // table's fields, so the rows still map onto Assignment.
            assignedToAccountTable.AllFields = false;

            // Every join in this method is an inner join, so an assignment appears only when each
            // joined row matches.
            var joinType = CompositeSelectStatement.JoinType.InnerJoin;
            // Matches assignment rows to assigned_to_account rows on assignment_id, limited to
            // this account id and to link rows that are not logically deleted.
            var joinDefinition = new CompositeSelectStatement.JoinDefinition(
                joinType,
                assignedToAccountTable,
                new AndWhereSet(
                    new FieldToFieldWhereCondition(assignmentTable.TableName + ".assignment_id",
                        assignedToAccountTable.TableName + ".assignment_id", QueryMatchType.Equals),
                    new FieldWhereCondition(assignedToAccountTable.TableName + ".account_id", QueryMatchType.Equals,
                        accountId) { FieldConverter = new KeyFieldConverter() },
                    LogicalDeleteHelper.GetDeletedWhere(assignedToAccountTable.TableName)
                ));

            // The join is added first, then the caller's conditions are appended to the
            // statement's WHERE set.
            compositeSelectStatement.JoinList.Add(joinDefinition);
            // The caller's conditions are copied into this statement and again into the second
            // one, so both queries are filtered the same way.
            compositeSelectStatement.WhereConditions.WhereConditions.AddRange(assignmentTableConditions);
            var assignments = assignmentOrm.Fetch(compositeSelectStatement);
            // A null fetch result is treated as no rows.
            if (assignments != null)
                assignmentList.AddRange(assignments);



            // get those from the indivudal assigned to my group

            // the following info is for help with where the records are
            // look at 
            //          -  account => to see the group that they are a part of
            //          -  group => to see the group infor for that particular account 
            //                      (ie those strings that cannot be changed because they are OOB - from group)
            //          -  assigned to group => the group and assignment link
            //          -  assignment => the assignment




            var compositeSelectStatement2 = new CompositeSelectStatement(assignmentTable);
            // The second query starts from the group-assignment link table, again without taking
            // all of its fields.
            var assignedToGroupTable = new CompositeSelectStatement.TableDefinition(assignedToGroupTableName);
            assignedToGroupTable.AllFields = false;
            // Links assignments to assigned_to_group rows on assignment_id and drops logically
            // deleted link rows.
            var joinDefinition2 = new CompositeSelectStatement.JoinDefinition(
                joinType,
                assignedToGroupTable,
                new AndWhereSet(
                    new FieldToFieldWhereCondition(assignmentTable.TableName + ".assignment_id",
                        assignedToGroupTable.TableName + ".assignment_id", QueryMatchType.Equals),
                LogicalDeleteHelper.GetDeletedWhere(assignedToGroupTable.TableName)));

            // The account-group join table limits the query to groups of this account.
            var accountGroupJoinTable = new CompositeSelectStatement.TableDefinition(accountGroupJoinTableName);
            // Its fields are not selected either; it only filters.
            accountGroupJoinTable.AllFields = false;

            //join on account
            var joinDefinition3 = new CompositeSelectStatement.JoinDefinition(
                joinType,
                accountGroupJoinTable,
                new AndWhereSet(
                    new FieldWhereCondition(accountGroupJoinTable.TableName + ".account_id", QueryMatchType.Equals,
                        accountId) { FieldConverter = new KeyFieldConverter() }));

            // group_link_xref connects a group an assignment targets to the group an account
            // belongs to.
            var groupXrefStatement = new CompositeSelectStatement.TableDefinition("group_link_xref");
            // Like the other joined tables, its fields are not selected.
            groupXrefStatement.AllFields = false;

            //join on account & public group (means that it gets groups for the user that they are not the main group for)
            var joinDefinition4 = new CompositeSelectStatement.JoinDefinition(
                joinType,
                groupXrefStatement,
                new AndWhereSet(
                    new FieldToFieldWhereCondition(
                        groupXrefStatement.TableName + ".target_group_id",
                        assignedToGroupTable.TableName + ".group_id",
                        QueryMatchType.Equals)
                    { FieldConverter = new KeyFieldConverter() },
                    new FieldToFieldWhereCondition(
                        groupXrefStatement.TableName + ".publishing_group_id",
                        accountGroupJoinTable.TableName + ".group_id",
                        QueryMatchType.Equals)
                    { FieldConverter = new KeyFieldConverter() }
                ));


            // The joins are added in this order. The account-group filter has no link to other
            // tables on its own; the fourth join ties it to the assigned group through the xref
            // table.
            compositeSelectStatement2.JoinList.Add(joinDefinition2);
            compositeSelectStatement2.JoinList.Add(joinDefinition3);
            compositeSelectStatement2.JoinList.Add(joinDefinition4);

            // The same caller conditions are added to the group query.
            compositeSelectStatement2.WhereConditions.WhereConditions.AddRange(assignmentTableConditions);
            var assignmentGroups = assignmentOrm.Fetch(compositeSelectStatement2);

            // prevent adding duplicates of assignemnts
            HashSet<string> assignmentIDsList = new HashSet<string>(assignmentList.Select(a => a.AssignmentId));
            // A null group result adds nothing.
            if (assignmentGroups != null)
            {
                // the question here is whether this entire method is faster than just doing this check after retrieving all the 
                // assignments to this user
                var filteredAssignments = assignmentGroups.Where(a => assignmentIDsList.Add(a.AssignmentId));
                // Direct assignments stay first in the list, and group assignments follow in the
                // order the fetch returned them.
                assignmentList.AddRange(filteredAssignments);
            }

            // The merged list is returned as an array; it is empty, not null, when neither query
            // finds anything.
            return assignmentList.ToArray();        
        }
        #endregion

        #endregion

        #region TemporaryAssignmentSettings

        /// <summary>
        /// Returns the settings from the static AssignmentSettings.GetSettings; the user context
        /// plays no part in the result.
        /// </summary>
        public AssignmentSettings GetAssignmentSettings(AbstractUserContext userContext)
        {
            return AssignmentSettings.GetSettings();
        }


        #endregion

        #region IAssignmentService Members

        /// <summary>
        /// <see cref="IAssignmentService.GetDoAssignmentUrl(AbstractUserContext, string)"/>
        /// </summary>        
        public string GetDoAssignmentUrl(AbstractUserContext context, String assignmentId)
        {
            // The exception names the ASSIGNMENT_RUN_PAGE_ID_ARG constant as the parameter.
            if (String.IsNullOrEmpty(assignmentId))
                throw new ArgumentException("assignmentId cannot be null nor empty", ASSIGNMENT_RUN_PAGE_ID_ARG);

            // The direct cast throws InvalidCastException if the fetched entity is not an
            // Assignment.
            Assignment assignment = (Assignment)orm.Fetch(assignmentId);

            // The URL stored on the assignment itself is returned as is.
            return assignment.URL;
        }


        /// <summary>
        /// Builds a portal URL to AssignmentRun.aspx that carries the assignment id and action name
        /// as query arguments. The assignment is not loaded, so the id is not checked against the
        /// database.
        /// </summary>
        public string GetDoAssignmentUrlByActionName(AbstractUserContext context, String assignmentId, String actionName)
        {
            // The id and the action name are both required; each failure names its own query
            // argument constant.
            if (String.IsNullOrEmpty(assignmentId))
                throw new ArgumentException("assignmentId cannot be null nor empty", ASSIGNMENT_RUN_PAGE_ID_ARG);

            if (String.IsNullOrEmpty(actionName))
                throw new ArgumentException("actionName cannot be null nor empty", ASSIGNMENT_RUN_PAGE_ACTION_NAME_ARG);

            // Both values are URL-encoded before they are joined in. For example, id "a b" with
            // action "Run" gives "AssignmentRun.aspx?" plus the id argument "=a+b&" and the action
            // argument "=Run", which MakePortalUrl then turns into a portal address.
            return PortalHelper.MakePortalUrl("AssignmentRun.aspx?" +
                                              ASSIGNMENT_RUN_PAGE_ID_ARG + "=" + HttpUtility.UrlEncode(assignmentId) +
                                              "&" + ASSIGNMENT_RUN_PAGE_ACTION_NAME_ARG + "=" + HttpUtility.UrlEncode(actionName));
        }

        /// <summary>
        /// <see cref="IAssignmentService.AddSimpleAssignment"/>
        /// </summary>        
        public void AddSimpleAssignment(AbstractUserContext userContext, String entityID, TitleAndDescription toDo)
        {
            // Only null is rejected here; an empty entity id is passed on.
            if (entityID == null)
            {
                throw new ArgumentNullException("entityID");
            }

            // The to-do is assigned to the caller's own account, found through the context and
            // identified by AccountID.
            AddSimpleAssignmentForUser(userContext, entityID, toDo, userContext.GetAccount().AccountID,
                                       UserIdentifierType.AccountID);
        }

        /// <summary>
        /// <see cref="IAssignmentService.AddSimpleAssignmentForUser"/>
        /// </summary>        
        public void AddSimpleAssignmentForUser(AbstractUserContext userContext, String entityID, TitleAndDescription toDo, string identifier, UserIdentifierType identifierType)
        {
            // entityID and identifier are required; identifierType tells AddAssignmentForUser how
            // to read the identifier.
            if (entityID == null)
            {
                throw new ArgumentNullException("entityID");
            }

            if (identifier == null)
            {
                throw new ArgumentNullException("identifier");
            }
            Assignment assignment = new Assignment();
            assignment.AssignmentId = SequentialGuid.NewGuid().ToString();
            assignment.EntityName = toDo.Title;
            assignment.EntityDescription = toDo.Description;
            // The entity id is stored as EntityFolderID.
            assignment.EntityFolderID = entityID;
            assignment.Priority = "High";
            assignment.StartDate = DateUtilities.Now();
            assignment.Handler = new ToDoAssignmentHandler();

            log.Debug("creating to do assignment");
            // The assignment is saved before it is linked, so the link below points to a stored
            // assignment id.
            Save(userContext, assignment);

            log.Debug("Assigning to the user {0}", identifier);
           
            // Links the saved assignment to the user that the identifier and its type resolve to.
            this.AddAssignmentForUser(userContext, assignment.AssignmentId, identifier, identifierType);

            return;
        }

        /// <summary>
        /// <see cref="IAssignmentService.AddSimpleAssignmentForGroup"/>
        /// </summary>        
        public void AddSimpleAssignmentForGroup(AbstractUserContext userContext, String entityID, TitleAndDescription toDo, string identifier, GroupIdentifierType identifierType)
        {
            // Same checks as the user variant: null entity id and null group identifier are
            // rejected.
            if (entityID == null)
            {
                throw new ArgumentNullException("entityID");
            }

            if (identifier == null)
            {
                throw new ArgumentNullException("identifier");
            }
            // The assignment is built with the same values as the user variant; only the final
            // link step differs.
            Assignment assignment = new Assignment();
            assignment.AssignmentId = SequentialGuid.NewGuid().ToString();
            assignment.EntityName = toDo.Title;
            assignment.EntityDescription = toDo.Description;
            assignment.EntityFolderID = entityID;
            assignment.Priority = "High";
            assignment.StartDate = DateUtilities.Now();
            assignment.Handler = new ToDoAssignmentHandler();

            log.Debug("creating to do assignment");
            // Saving first gives the group link a stored assignment to point to.
            Save(userContext, assignment);

            log.Debug("Assigning to the user {0}", identifier);
            
            // Links the new assignment to the group that the identifier and identifierType resolve
            // to.
            this.AddAssignmentForGroup(userContext, assignment.AssignmentId, identifier, identifierType);

            return;
        }

        /// <summary>
        /// <see cref="IAssignmentService.AddSimpleAssignmentForFolderRights"/>
        /// </summary>
        public void AddSimpleAssignmentForFolderRights(AbstractUserContext userContext, String entityID, TitleAndDescription toDo, AssignmentFolderRights right)
        {
            // Only the entity id is checked; the right is an enum value passed straight through.
            if (entityID == null)
            {
                throw new ArgumentNullException("entityID");
            }
            // Built the same way as the other to-do assignments.
            Assignment assignment = new Assignment();
            assignment.AssignmentId = SequentialGuid.NewGuid().ToString();
            assignment.EntityName = toDo.Title;
            assignment.EntityDescription = toDo.Description;
            assignment.EntityFolderID = entityID;
            assignment.Priority = "High";
            assignment.StartDate = DateUtilities.Now();
            assignment.Handler = new ToDoAssignmentHandler();
            log.Debug("creating to do assignment");
            // Saved before the folder-rights link is made.
            Save(userContext, assignment);

            // Assigns the to-do to users holding the given folder right.
            this.AddAssignmentForFolderRights(userContext, assignment.AssignmentId, right);

            return;
        }

        /// <summary>
        /// Creates a to-do assignment and links it to the role id given. Only entityID is checked
        /// for null; roleTypeId goes to AddAssignmentForRole unchecked.
        /// </summary>
        public void AddSimpleAssignmentForRole(AbstractUserContext userContext, String entityID, TitleAndDescription toDo, string roleTypeId)
        {
            if (entityID == null)
            {
                throw new ArgumentNullException("entityID");
            }
            // Built with the same values as the other to-do creators.
            Assignment assignment = new Assignment();
            assignment.AssignmentId = SequentialGuid.NewGuid().ToString();
            assignment.EntityName = toDo.Title;
            assignment.EntityDescription = toDo.Description;
            assignment.EntityFolderID = entityID;
            assignment.Priority = "High";
            assignment.StartDate = DateUtilities.Now();
            assignment.Handler = new ToDoAssignmentHandler();
            log.Debug("creating to do assignment");
            // Saved before the role link so the link has a stored id.
            Save(userContext, assignment);

            this.AddAssignmentForRole(userContext, assignment.AssignmentId, roleTypeId);

        }

        /// <summary>
        /// <see cref="IAssignmentService.GetGroupsWithAssignment"/>
        /// </summary>        
        public Group[] GetGroupsWithAssignment(AbstractUserContext userContext, string assignmentID)
        {
            // Empty ids are also reported as ArgumentNullException here.
            if (String.IsNullOrEmpty(assignmentID))
            {
                throw new ArgumentNullException("assignmentID");
            }


            // The assignment is loaded first because its exclusions are needed at the end.
            var assignment = orm.Fetch(assignmentID) as Assignment;

            if (assignment == null)
                throw new EntityNotFoundException(string.Format("assignment '{0}' does not exist", assignmentID))
                {
                    EntityID = assignmentID,
                    EntityTypeName = typeof(Assignment).FullName
                };


            // Selects distinct group_id values from assigned_to_group for this assignment, only
            // rows with is_calculated false and not logically deleted.
            SimpleSelectStatement selectStatement = new SimpleSelectStatement(
                "assigned_to_group",
                new AndWhereSet(
                  new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID) { FieldConverter = new KeyFieldConverter() },
                  new FieldWhereCondition("is_calculated", QueryMatchType.Equals, false),
                  LogicalDeleteHelper.GetDeletedWhere("assigned_to_group")),
                new List<string>(new[] { "group_id" }));

            // Distinct keeps a group linked more than once from appearing twice.
            selectStatement.Distinct = true;

            DataSet groupIdsSet = orm.RunQuery(selectStatement);

            List<string> groupIdList = new List<string>();
            // A missing DataSet or table is the same as no links.
            if (groupIdsSet != null && groupIdsSet.Tables.Count > 0)
            {
                foreach (DataRow groupIds in groupIdsSet.Tables[0].Rows)
                {
                    // DBNull group ids are skipped.
                    if (!groupIds.IsNull("group_id"))
                        groupIdList.Add((string)groupIds["group_id"]);
                }
            }

            // With no group ids, an empty array is returned without calling GroupUtility.
            if (groupIdList.Count == 0)
            {
                return new Group[0];
            }

            // The ids are turned into Group objects in a single GroupUtility call.
            Group[] groups = GroupUtility.GetByIds(groupIdList);


            // Exclusions are checked per group only when the assignment has some. For example,
            // groups G1 and G2 with G2 excluded give [G1].
            if (assignment.HasAnyExclusion())
            {
                return groups.Where(g => !ExcludeAssignmentHelper.IsGroupExcluded(assignment, g)).ToArray();
            }

            return groups;

        }

        /// <summary>
        /// <see cref="IAssignmentService.GetAssignedFolderRightsForAssignment"/>
        /// </summary>
        public AssignmentFolderRights[] GetAssignedFolderRightsForAssignment(AbstractUserContext userContext, string assignmentID)
        {

            // Reads the folder-rights link for an assignment and returns one
            // AssignmentFolderRights value for each permission flag set on it.
            if (String.IsNullOrEmpty(assignmentID))
                throw new ArgumentException("assignmentID cannot be null nor empty", "assignmentID");

            

            // A new typed ORM is created for this one query.
            ORM<AssignedToFolder> assToFolderORM = new ORM<AssignedToFolder>();
            List<AssignmentFolderRights> folderRightsList = new List<AssignmentFolderRights>();
            // Fetches every AssignedToFolder row for this assignment id, key-converted.
            var folders = assToFolderORM.Fetch(new WhereCondition[] {
                    new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID) { FieldConverter = new KeyFieldConverter() },
                  }, false, false);
            // With no rows, the method returns an empty array.
            if (folders != null && folders.Length > 0)
            {

                // Only the first fetched row is read; the flags of any later rows are ignored.
                var assignmentFolder = folders.FirstOrDefault();
                // The flags are checked in a fixed order, Add, View, Administrate, Edit, Delete,
                // Open, Use, then custom permissions 1 to 20, and the array keeps that order. For
                // example, Edit and Add set give [Add, Edit].
                if (assignmentFolder.AssignToUsersWithAddPermissions)
                {
                    folderRightsList.Add(AssignmentFolderRights.Add);
                }
                if (assignmentFolder.AssignToUsersWithViewPermissions)
                {
                    folderRightsList.Add(AssignmentFolderRights.View);
                }
                if (assignmentFolder.AssignToUsersWithAdministratePermissions)
                {
                    folderRightsList.Add(AssignmentFolderRights.Administrate);
                }
                if (assignmentFolder.AssignToUsersWithEditPermissions)
                {
                    folderRightsList.Add(AssignmentFolderRights.Edit);
                }
                if (assignmentFolder.AssignToUsersWithDeletePermissions)
                {
                    folderRightsList.Add(AssignmentFolderRights.Delete);
                }
                if (assignmentFolder.AssignToUsersWithOpenPermissions)
                {
                    folderRightsList.Add(AssignmentFolderRights.Open);
                }
                if (assignmentFolder.AssignToUsersWithUsePermissions)
                {
                    folderRightsList.Add(AssignmentFolderRights.Use);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission1)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission1);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission2)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission2);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission3)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission3);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission4)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission4);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission5)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission5);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission6)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission6);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission7)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission7);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission8)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission8);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission9)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission9);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission10)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission10);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission11)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission11);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission12)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission12);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission13)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission13);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission14)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission14);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission15)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission15);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission16)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission16);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission17)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission17);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission18)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission18);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission19)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission19);
                }
                if (assignmentFolder.AssignToUsersWithCustomPermission20)
                {
                    folderRightsList.Add(AssignmentFolderRights.CustomPermission20);
                }
            }
            // Each flag adds at most one value, so the array has no repeats and at most 27
            // entries.
            return folderRightsList.ToArray();
           
        }

        /// <summary>
        /// <see cref="IAssignmentService.GetAssignedToRole"/>
        /// </summary>        
        public AssignmentRoleType[] GetAssignedToRole(AbstractUserContext userContext, string assignmentID)
        {

            // Returns the distinct roles linked to an assignment, skipping link rows with no role.
            if (String.IsNullOrEmpty(assignmentID))
                throw new ArgumentException("assignmentID cannot be null nor empty", "assignmentID");

            // Fetches the assignment's role links through the shared assToRoleORM, drops those
            // whose AssignedRole is null and removes repeats with Distinct.
            return
              assToRoleORM.Fetch(new WhereCondition[] {
                                 new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID)
                                 {
                                     // The id is key-converted like the other assignment_id
                                     // filters.
                                     FieldConverter = new KeyFieldConverter()
                                 } }, false, false)
                  .Where(role => role.AssignedRole != null)
                  .Select(assignedTo => assignedTo.AssignedRole)
                  .Distinct()
                  .ToArray();
        }
        /// <summary>
        /// <see cref="IAssignmentService.GetAllRoles"/>
        /// </summary>        
        public AssignmentRoleType[] GetAllRoles(AbstractUserContext userContext)
        {
            // Returns every AssignmentRoleType the ORM fetch yields, with no filter.
            return new ORM<AssignmentRoleType>().Fetch(false,false).ToArray();
        }

        /// <summary>
        /// <see cref="IAssignmentService.GetRolesByIDs"/>
        /// </summary>        
        public AssignmentRoleType[] GetRolesByIDs(AbstractUserContext userContext, string[] ids)
        {
            // Fetches role types by the given ids; the array goes straight to the ORM without a
            // check.
            return new ORM<AssignmentRoleType>().Fetch(ids, false, false);
        }

        /// <summary>
        /// <see cref="IAssignmentService.GetRolesForAssignment"/>
        /// </summary>        
        public AssignmentRoleType[] GetRolesForAssignment(AbstractUserContext userContext, string assignmentID)
        {
            // Runs the same role-link query as GetAssignedToRole: role links for the id, null
            // roles dropped, repeats removed.
            if (String.IsNullOrEmpty(assignmentID))
                throw new ArgumentException("assignmentID cannot be null nor empty", "assignmentID");

            // Distinct compares the role objects themselves, so it removes repeats only as far as
            // AssignmentRoleType equality treats them as equal.
            return
              assToRoleORM.Fetch(new WhereCondition[] {
                                 new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID) { FieldConverter = new KeyFieldConverter() } }, false, false)
                  .Where(role => role.AssignedRole != null)
                  .Select(assignedTo => assignedTo.AssignedRole)
                  .Distinct()
                  .ToArray();
        }
        #endregion
    }
}
