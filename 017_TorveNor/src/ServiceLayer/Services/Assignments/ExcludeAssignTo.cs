/*
 * Persists exclusions that remove specific accounts or groups from an assignment's effective
 * assignees. ExcludeAssignTo holds the row key and the indexed assignment ID.
 * ExcludeAssignToAccount and ExcludeAssignToGroup each map to their own table and add the excluded
 * account or group ID. Rows in those tables are what AssignmentSQLHelper subtracts with EXCEPT.
 * Each subclass uses a static ORM to fetch or delete one assignment's exclusions, and resolves its
 * account or group on demand for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Xml.Serialization;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Services.Email;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    [DataContract]
    public class ExcludeAssignTo: BaseORMEntity
   {
        #region privates

        /// <summary>
        /// Row key kept separate from the assignment ID, so one assignment can have many exclusion
        /// rows.
        /// </summary>
        [ORMPrimaryKeyField]
        private string id;

        /// <summary>
        /// Stored through the key converter; the assignment_id_INDEX index serves the
        /// per-assignment fetches and deletes in the subclasses.
        /// </summary>
        [ORMField(typeof(KeyFieldConverter)), ORMFieldIndex("assignment_id_INDEX")]
        private String assignmentID;

        #endregion

        #region publics

        public ExcludeAssignTo()
        { }

        /// <summary>
        /// Called by both subclass constructors to record which assignment the exclusion belongs
        /// to.
        /// </summary>
        public ExcludeAssignTo(string assignmentID)
        {
            AssignmentID = assignmentID;
        }

        [DataMember]
        public String ID
        {
            get { return id; }
            set { id = value; }
        }

        [DataMember]
        public String AssignmentID
        {
            get { return assignmentID; }
            set { assignmentID = value; }
        }

        #endregion

        #region static privates

        private static readonly Log log = new Log("Assignments");

        #endregion
    }

    [DataContract]
    [ORMEntity(TABLE_NAME)]
    public class ExcludeAssignToAccount : ExcludeAssignTo
    {
        
        public const String TABLE_NAME = "assign_to_account_exclude";

        [ORMField(typeof(KeyFieldConverter))]
        private string accountID;
        private Account account;

        public ExcludeAssignToAccount()
        { }

        /// <summary>
        /// AccountID has a private setter, so callers outside the class set it through this
        /// constructor.
        /// </summary>
        public ExcludeAssignToAccount(string assigmentID, string accountID) : base(assigmentID)
        {
            AccountID = accountID;
        }

        [DataMember]
        public String AccountID
        {
            get { return accountID; }
            private set { accountID = value; }
        }

        /// <summary>
        /// Returns null when no account ID is set. Otherwise it loads the account once through
        /// AccountUtility and keeps it in the account field, so later calls return that same cached
        /// object.
        /// </summary>
        public Account GetAccount()
        {
            if (String.IsNullOrEmpty(AccountID))
            {
                return null;
            }

            return account ?? (account = AccountUtility.GetById(AccountID, true));
        }

        /// <summary>
        /// Looks the account up again through AccountService with a system context on each call,
        /// ignoring the cached account. It falls back to the base text when the ID is empty or no
        /// account is found.
        /// </summary>
        public override String ToString()
        {
            if (!String.IsNullOrEmpty(AccountID))
            {
                Account account = AccountService.Instance.GetByID(new SystemUserContext(), AccountID);
                if(account != null)
                    return "Excluded Account: " + account.EntityName;
            }
            return base.ToString();
        }

        #region static privates

        private static ORM<ExcludeAssignToAccount> orm = new ORM<ExcludeAssignToAccount>();

        #endregion

        #region static helper functions

        /// <summary>
        /// Returns every account exclusion row whose assignment_id equals the given ID.
        /// </summary>
        internal static ExcludeAssignToAccount[] GetForAssignment(String assignmentID)
        {
            ExcludeAssignToAccount[] list = orm.Fetch(
                                            new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID));
            return list;
        }

        /// <summary>
        /// Passes the account IN-list condition to orm.Delete together with the condition on this
        /// assignment's ID, so the delete targets this assignment's rows for the listed accounts.
        /// </summary>
        internal static void DeleteList(string assignmentId, string[] accountids)
        {
            // delete items which are in the list of accounts already assigned
            FieldInListCondition whereCond = new FieldInListCondition("account_id");
            // Uses the same key converter as the account_id field, so the listed values are
            // written in the form the column stores.
            whereCond.FieldConverter = ORMHelper.GetKeyFieldConverter();
            whereCond.Values.AddRange(accountids);

            FieldWhereCondition whereCondAssn = new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentId);

            orm.Delete(whereCond, whereCondAssn);
        }

        #endregion
    }


    [DataContract]
    [ORMEntity(TABLE_NAME)]
    public class ExcludeAssignToGroup : ExcludeAssignTo
    {
        public const String TABLE_NAME = "assign_to_group_exclude";

        [ORMField(typeof(KeyFieldConverter))]
        private string groupID;
        private TorveNor.ServiceLayer.Services.Accounts.Group group;

        public ExcludeAssignToGroup()
        { }

        /// <summary>
        /// GroupID has a private setter, so callers outside the class set it through this
        /// constructor.
        /// </summary>
        public ExcludeAssignToGroup(string assigmentID, string groupID) : base(assigmentID)
        {
            GroupID = groupID;
        }

        [DataMember]
        public String GroupID
        {
            get { return groupID; }
            private set { groupID = value; }
        }

        /// <summary>
        /// Returns null without a group ID. Otherwise it loads the group once through GroupUtility
        /// and reuses the cached instance afterwards.
        /// </summary>
        public TorveNor.ServiceLayer.Services.Accounts.Group GetGroup()
        {
            if (String.IsNullOrEmpty(GroupID))
            {
                return null;
            }

            return group ?? (group = GroupUtility.GetById(GroupID, true));
        }

        /// <summary>
        /// Resolves the group through GroupService with a system context on each call, and falls
        /// back to the base text when the ID is empty or no group is found.
        /// </summary>
        public override String ToString()
        {
            if (!String.IsNullOrEmpty(GroupID))
            {
                var foundGroup = TorveNor.ServiceLayer.Services.Groups.GroupService.Instance.GetByID(new SystemUserContext(), GroupID);
                if (foundGroup != null)
                {
                    String groupName = foundGroup.EntityName;
                    return "Excluded Group: " + groupName;
                }
            }
            return base.ToString();
        }

        #region static privates

        private static ORM<ExcludeAssignToGroup> orm = new ORM<ExcludeAssignToGroup>();

        #endregion

        #region static helper functions

        /// <summary>
        /// Returns every group exclusion row whose assignment_id equals the given ID.
        /// </summary>
        internal static ExcludeAssignToGroup[] GetForAssignment(String assignmentID)
        {
            ExcludeAssignToGroup[] list = orm.Fetch(
                                            new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentID));
            
            return list;
        }

        /// <summary>
        /// Accepts any sequence of group IDs and copies it into an array before it goes into the IN
        /// list, which is combined with the assignment condition as in the account version.
        /// </summary>
        internal static void DeleteList(string assignmentId, IEnumerable<string> groupIds)
        {
            // delete items which are in the list of groups already assigned
            FieldInListCondition whereCond = new FieldInListCondition("group_id");
            whereCond.FieldConverter = ORMHelper.GetKeyFieldConverter();
            whereCond.Values.AddRange(groupIds.ToArray());
            
            FieldWhereCondition whereCondAssn = new FieldWhereCondition("assignment_id", QueryMatchType.Equals, assignmentId);

            orm.Delete(whereCond, whereCondAssn);
        }

        #endregion


    }


}
