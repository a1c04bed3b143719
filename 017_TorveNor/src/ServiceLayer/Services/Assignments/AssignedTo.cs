/*
 * Links one assignment to an assignee, with subclasses that name a group or an account. Every save
 * or delete of a link runs a stored procedure through DynamicORM. The procedure's refreshed folder
 * tracking row is attached to the fetched folder, and the assignment is refetched so cached copies
 * stay current. BuildAllAssignTo turns each link's display text into a comma-separated summary and
 * writes it to the assignment row. The ToString overrides of the subclasses supply that display
 * text.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    /// <summary>
    /// Base persisted link row, keyed by assignedToID and pointing at its assignment through
    /// assignmentID.
    /// </summary>
    [ORMEntity]
    public class AssignedTo : BaseORMEntityWithLogicalDelete
    {
        [ORMPrimaryKeyField]
        private string assignedToID;

        /// <summary>
        /// Stored through KeyFieldConverter and indexed, so the links of one assignment can be
        /// looked up by this key.
        /// </summary>
        [ORMField(typeof(KeyFieldConverter))]
        [ORMFieldIndex("assignment_id_INDEX")]
        private string assignmentID;


        public AssignedTo(string assignmentID)
        {
            this.AssignmentID = assignmentID;
        }
        public AssignedTo() { }

        public string AssignedToID
        {
            get {return assignedToID;}
            set { this.assignedToID = value; }
        }
        public string AssignmentID
        {
            get { return assignmentID; }
            set { this.assignmentID = value; }
        }

        /// <summary>
        /// The base hook runs first, then the assigned flags are recalculated, so every persisted
        /// change to a link resyncs folder and assignment state.
        /// </summary>
        public override void AfterSave()
        {
            base.AfterSave();
            this.SetUnsetIsAssigned();
        }
        
        #region SetUnsetIsAssigned

        private static readonly Log log = new Log("Assignments");
        public const string SP_SET_IS_ASSIGNED_FOR_FOLDER = "SetUnsetIsAssigned";
        /// <summary>
        /// Passes the assignment key to the SetUnsetIsAssigned procedure and refetches
        /// FlowTrackingFolderData from its result. It then pushes the first returned row onto the
        /// matching folder and refetches the assignment.
        /// </summary>
        private void SetUnsetIsAssigned()
        {
            
            log.Debug("Set or Unset IsAssigned for Assignment '{0}'", this.AssignmentID);
            DynamicORM orm = new DynamicORM();

            // First check if the folder updates
            IORMEntity[] result = orm.UpdateAndRefetch(typeof(FlowTrackingFolderData), new ExecuteStoredProcedureWithReturn(SP_SET_IS_ASSIGNED_FOR_FOLDER,
                new ProcedureParam("id", this.AssignmentID, new KeyFieldConverter())),
                false, false, false);
            
            // The procedure may return nothing, and then the folder step is skipped. When rows
            // come back, only the first one is used.
            if (result != null && result.Length > 0)
            {
                FlowTrackingFolderData data = result[0] as FlowTrackingFolderData;

                // The folder is looked up by the tracking row's EntityId and may not exist, hence
                // the null check below.
                TorveNor.ServiceLayer.Services.Folder.Folder folder = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>().Fetch(data.EntityId);
                // We get refresh data, assign it to the folder so that it's cached. 
                if (folder != null)
                {
                    folder.ExtensionData = data;
                }
            }

            // If the Assignment updates, we want to refetch the assignment to clear the object cache
            Assignment assign = orm.Fetch(typeof(Assignment), this.AssignmentID) as Assignment;
            
            if (assign != null)
            {
                // A plain Fetch may return a cached instance, so Refetch reloads it with the
                // columns the procedure just changed.
                orm.Refetch(assign);
            }
        }

        /// <summary>
        /// Deleting a link triggers the same recalculation, so the procedure sees that the assignee
        /// was removed.
        /// </summary>
        public override void AfterDelete()
        {
            base.AfterDelete();
            this.SetUnsetIsAssigned();
        }

        #endregion

        /// <summary>
        /// For links whose text is "Group: Sales" and "Account: Admin", this writes and returns
        /// "Sales, Admin". Texts without a colon are skipped. With no usable links, an empty string
        /// is stored.
        /// </summary>
        public static string BuildAllAssignTo(string assignmentId)
        {
            List<AssignedTo> assignTos = Assignment.GetAllAssignedTos(assignmentId);
            List<string> assignments = new List<string>();
            foreach (AssignedTo assignTo in assignTos)
            {
                string s = assignTo.ToString();

                // Only text after the first colon is kept, so "Group: A:B" contributes "A:B".
                if (s.Contains(":"))
                    assignments.Add(s.Substring(s.IndexOf(":") + 1).Trim());
            }

            string assignmentStr = string.Join(", ", assignments.ToArray());
            var updateStmt = new UpdateStatement("entity_assignment",
                new FieldSetValue[] { new FieldSetValue("all_assignments", assignmentStr) },
                new WhereCondition[] { new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentId) { FieldConverter = new KeyFieldConverter() } }
                );
            DynamicORM orm = new DynamicORM();
            orm.RunUpdateQuery(updateStmt);
            // Evicts the cached assignment so the next fetch reads the new all_assignments value.
            orm.RemoveItemFromCache(typeof(Assignment), assignmentId);

            return assignmentStr;
        }
    }

    /// <summary>
    /// Link to a group, whose display text comes from the group's name.
    /// </summary>
    [ORMEntity]
    public class AssignedToGroup : AssignedTo
    {
        
        [ORMField(typeof(KeyFieldConverter))]
        private string groupID;
        /// <summary>
        /// Persisted flag that is set and read only through IsCalculated.
        /// </summary>
        [ORMField]
        private bool isCalculated;

        public AssignedToGroup(string assigmentID, string groupID)
            : base(assigmentID)
        {
            this.GroupID = groupID;
        }

        public AssignedToGroup()
        {
            
        }


        public string GroupID
        {
            get { return groupID; }
            set { this.groupID = value; }
        }

        public bool IsCalculated
        {
            set
            {
                this.isCalculated = value;
            }
            get { return this.isCalculated; }
        }

        /// <summary>
        /// Uses a system user context to resolve the group. The result is "Group: name" when the
        /// group is found; otherwise it falls back to the base text, which BuildAllAssignTo ignores
        /// if it has no colon.
        /// </summary>
        public override string ToString()
        {

            if (GroupID != null && GroupID != "")
            {
                var group = GroupService.Instance.GetByID(new SystemUserContext(), this.GroupID);
                if (group != null)
                {
                    return "Group" + $": {group.EntityName}";
                }
            }
            return base.ToString();
        }
    }

    /// <summary>
    /// Link to an account, whose display text comes from the account's name.
    /// </summary>
    [ORMEntity]
    public class AssignedToAccount : AssignedTo
    {

        [ORMField(typeof(KeyFieldConverter))]
        private string accountID;

        [ORMField]
        private bool isCalculated;

        public AssignedToAccount(string assigmentID, string accountID)
            : base(assigmentID)
        {
            this.AccountID = accountID;
        }

        public AssignedToAccount()
        {

        }


        public string AccountID
        {
            get { return accountID; }
            set { this.accountID = value; }
        }

        public bool IsCalculated
        {
            set
            {
                this.isCalculated = value;
            }
            get { return this.isCalculated; }
        }

        /// <summary>
        /// Same pattern as the group link: an "Account: name" label when the account is found,
        /// otherwise the base text.
        /// </summary>
        public override string ToString()
        {

            if (AccountID != null && AccountID != "")
            {
                Account user = AccountService.Instance.GetByID(new SystemUserContext(), this.AccountID);
                if (user != null)
                {
                    return "Account" + $": {user.EntityName}";
                }
                
            }
            return base.ToString();
        }
    }
}
