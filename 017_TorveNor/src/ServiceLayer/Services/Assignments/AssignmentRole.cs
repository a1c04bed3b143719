namespace TorveNor.ServiceLayer.Services.Assignments
{
    using Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using ServiceLayer.Actions;
    using ServiceLayer.Services.Accounts;
    using ServiceLayer.Services.Groups;
    using ServiceLayer.Utilities;
    using System.Runtime.Serialization;

    /// <summary>
    /// A folder's own holders of a role type: the accounts and groups that an assignment given to
    /// the role reaches in that folder. Its members are kept in the role join tables under its own
    /// id; the type is stored in role_type_id.
    /// </summary>
    [Writable]
    [Exportable]
    [DataContract]
    public class AssignmentRole : AbstractFolderEntity
    {
        [WritableValue]
        [ORMPrimaryKeyField]
        private string assignmentRoleId;

        private ORMRelationship<AssignmentRoleType> roleType = new ORMRelationship<AssignmentRoleType>("role_type_id", ORMRelationshipType.KeyContained, false);

        private ORMManyToManyRelationship<Account> accounts = new ORMManyToManyRelationship<Account>("assignment_role_account_join", "assignment_role_id", "account_id");
        private ORMManyToManyRelationship<Group> groups = new ORMManyToManyRelationship<Group>("assignment_role_group_join", "assignment_role_id", "group_id");

        [DataMember]
        public string AssignmentRoleId
        {
            get
            {
                return this.assignmentRoleId;
            }

            set
            {
                this.assignmentRoleId = value;
            }
        }

        public AssignmentRoleType RoleType
        {
            get
            {
                return this.roleType.Value;
            }

            set
            {
                this.roleType.Value = value;
            }
        }

        public Group[] AssignedGroups
        {
            get
            {
                return this.groups.Items;
            }

            set
            {
                this.groups.Items = value;
            }
        }

        public Account[] AssignedAccounts
        {
            get
            {
                return this.accounts.Items;
            }

            set
            {
                this.accounts.Items = value;
            }
        }

        /// <summary>
        /// Folder roles are edited through the folder's Manage Assignment Roles action, so the
        /// role itself offers none.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[0];
        }
    }
}
