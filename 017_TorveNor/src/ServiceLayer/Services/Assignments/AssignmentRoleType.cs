/*
 * Defines an assignment role type, a named folder entity linked through join tables to accounts
 * and groups, and the form used to create one. A type offers three actions: one edits its
 * assignments, one renames it, and one deletes it. Saving new assignments stores the type and then
 * rebuilds the assignments for its id. Deleting it removes the rows that point at it and then runs
 * the same rebuild. CreateAssignmentRoleType holds the new type's name and its default picks as
 * plain strings, and it resolves them into entities only when asked.
 */
namespace TorveNor.ServiceLayer.Services.Assignments
{
    using Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using ServiceLayer.Actions;
    using ServiceLayer.Actions.Common;
    using ServiceLayer.Services.Accounts;
    using ServiceLayer.Services.Groups;
    using ServiceLayer.Utilities;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    [Writable]
    [Exportable]
    [DataContract]
    public class AssignmentRoleType : AbstractFolderEntity
    {
        /// <summary>
        /// Primary key of the stored row. It is also the value matched against role_type_id and
        /// assigned_to_role when renaming and deleting.
        /// </summary>
        [WritableValue]
        [ORMPrimaryKeyField]
        private string assignmentRoleTypeId;

        /// <summary>
        /// Many-to-many link kept in assignment_role_account_join, keyed by assignment_role_id and
        /// account_id. AssignedAccounts reads and writes its Items.
        /// </summary>
        private ORMManyToManyRelationship<Account> accounts = new ORMManyToManyRelationship<Account>("assignment_role_account_join", "assignment_role_id", "account_id");
        /// <summary>
        /// Same layout as the account link, using assignment_role_group_join and group_id.
        /// </summary>
        private ORMManyToManyRelationship<Group> groups = new ORMManyToManyRelationship<Group>("assignment_role_group_join", "assignment_role_id", "group_id");

        public AssignmentRoleType()
        {
            // Places every new instance in the role types folder. EditAssignmentRole's picker
            // names this same folder string when it lists role types.
            EntityFolderID = "ASSIGNMENT ROLE TYPES FOLDER";
        }

        [DataMember]
        [ExcludeInDescription]
        public string AssignmentRoleTypeId
        {
            get
            {
                return this.assignmentRoleTypeId;
            }

            set
            {
                this.assignmentRoleTypeId = value;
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
        /// Builds the same three actions whatever context or action types are passed: edit
        /// assignments, rename and delete. The edit action opens an editor from GetAssignmentEditor
        /// and commits it through SetAssignments.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[]
            {
                new EditObjectAction(this.GetType(), "Edit Assignments", "", "Edit Assignments", this.GetAssignmentEditor, this.SetAssignments)
                {
                    OkActionName = "SAVE",
                    CancelActionName = null
                },
                new GetStringAction(
                    "Change Role Name",
                    null,
                    null,
                    (context, id, answer) =>
                        {
                            // The type is stored before its roles are renamed, so each role label
                            // is built from the name that was just saved.
                            this.EntityName = answer;
                            this.Store();

                            // Fetches every AssignmentRole whose role_type_id equals this type's
                            // id, so all roles of this type are relabelled.
                            var assignmentRoles = new ORM<AssignmentRole>().Fetch(new WhereCondition[] { new FieldWhereCondition("role_type_id", QueryMatchType.Equals, AssignmentRoleTypeId) });

                            foreach (AssignmentRole role in assignmentRoles)
                            {
                                // Keeps the "[Assignment Role] " prefix that EditAssignmentRole
                                // uses when it creates a role. For example, the new name
                                // "Reviewer" gives "[Assignment Role] Reviewer".
                                role.EntityName = "[Assignment Role] " + this.EntityName;
                                role.Store();
                            }
                        },
                    "Assignment Role",
                    "New Name",
                    this.EntityName,
                    GetTextType.ShortText),
                new DeleteEntityAction(typeof(AssignmentRoleType), "Delete", "Deletes Assignment Role Type")
            };
        }

        /// <summary>
        /// Receives the object built by GetAssignmentEditor after the user confirms. An email or
        /// group name that cannot be resolved throws before anything is stored.
        /// </summary>
        private void SetAssignments(AbstractUserContext usercontext, object obj)
        {
            PickAccountsAndGroupsBase picked = (PickAccountsAndGroupsBase)obj;
            this.AssignedAccounts = picked.GetAccounts();
            this.AssignedGroups = picked.GetGroups();

            // Storing comes first, so the rebuild for this role type id runs after the new account
            // and group lists have been persisted.
            new ORM<AssignmentRoleType>().Store(this);
            AssignmentService.RebuildAllAssignmentsForRole(this.AssignmentRoleTypeId);
        }

        private object GetAssignmentEditor()
        {
            // Seeds the editor with the current links. The editor turns accounts into emails and
            // groups into names, and they are resolved back when it is saved.
            return new PickAccountsAndGroupsBase(this.AssignedAccounts, this.AssignedGroups);
        }

        public override void AfterDelete()
        {
            // The base cleanup runs first. Then the AssignedToRole rows whose assigned_to_role
            // matches this id are deleted one at a time.
            base.AfterDelete();

            ORM<AssignedToRole> assignedToRoleORM = new ORM<AssignedToRole>();
            foreach (AssignedToRole atr in assignedToRoleORM.Fetch(new WhereCondition[] { new FieldWhereCondition("assigned_to_role", QueryMatchType.Equals, this.AssignmentRoleTypeId) }))
            {
                assignedToRoleORM.Delete(atr);
            }

            ORM<AssignmentRole> assignmentRoleORM = new ORM<AssignmentRole>();
            // Removes in one conditional delete every AssignmentRole whose role_type_id is this
            // type's id.
            assignmentRoleORM.Delete(new WhereCondition[] { new FieldWhereCondition("role_type_id", QueryMatchType.Equals, AssignmentRoleTypeId) });

            // Rebuilds for the deleted id once its dependent rows are gone.
            AssignmentService.RebuildAllAssignmentsForRole(this.AssignmentRoleTypeId);
        }        
    }

    /// <summary>
    /// Form model for a new role type. Accounts are held as email addresses and groups as group
    /// names, so the editors can bind to strings.
    /// </summary>
    [ValidationRules]
    public class CreateAssignmentRoleType : IValidationSource, INotifyPropertyChanged
    {
        private string name;
        private string[] _accounts;
        private string[] _groups;

        /// <summary>
        /// Empty arrays, not null, so a fresh form starts with both default lists empty.
        /// </summary>
        public CreateAssignmentRoleType() : this (new Account[] { }, new Group[] { })
        {            
        }
      
        /// <summary>
        /// Keeps the arrays as given, null included. GetAccounts and GetGroups treat a null list as
        /// empty.
        /// </summary>
        public CreateAssignmentRoleType(string[] accounts, string[] groups)
        {
            this.DefaultAccounts = accounts;
            this.DefaultGroups = groups;
        }
      
        /// <summary>
        /// A null argument leaves its list null rather than empty. Each account is reduced to its
        /// EmailAddress and each group to its EntityName.
        /// </summary>
        public CreateAssignmentRoleType(Account[] accounts, Group[] groups)
        {            
            if (accounts != null)
            {
                List<string> list = new List<string>();
                foreach (Account acc in accounts)
                {
                    list.Add(acc.EmailAddress);
                }
                this.DefaultAccounts = list.ToArray();
            }
            if (groups != null)
            {
                List<string> list = new List<string>();
                foreach (Group group in groups)
                {
                    list.Add(group.EntityName);
                }
                this.DefaultGroups = list.ToArray();
            }
        }

        [PropertyClassification(new[] { "Role Data" }, 0)]
        [RequiredProperty("Name is required")]
        public string Name 
        { 
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                this.OnPropertyChanged(this, new PropertyChangedEventArgs("Name"));
            }
        }

        [SelectAccountsEditor]
        [PropertyClassification(new[] { "Role Data" }, "Default Accounts", 1)]
        public string[] DefaultAccounts
        {
            get
            {
                return this._accounts;
            }
            // Raises a change for both lists, because validation depends on the two together: one
            // non-empty list clears the issue on the other.
            set
            {
                this._accounts = value;
                this.OnPropertyChanged(this, new PropertyChangedEventArgs("DefaultAccounts"));
                this.OnPropertyChanged(this, new PropertyChangedEventArgs("DefaultGroups"));
            }
        }

        [SelectGroupsEditor]
        [PropertyClassification(new[] { "Role Data" }, "Default Groups", 2)]
        public string[] DefaultGroups
        {
            get
            {
                return this._groups;
            }
            set
            {
                this._groups = value;
                this.OnPropertyChanged(this, new PropertyChangedEventArgs("DefaultAccounts"));
                this.OnPropertyChanged(this, new PropertyChangedEventArgs("DefaultGroups"));
            }
        }

        /// <summary>
        /// Looks up each email through AccountService in the current user context. The first email
        /// with no match throws AccountNotFoundException, so a result is either complete or not
        /// returned at all.
        /// </summary>
        public Account[] GetAccounts()
        {
            if (this.DefaultAccounts == null)
            {
                return new Account[] { };
            }

            List<Account> accList = new List<Account>();
            foreach (string email in this.DefaultAccounts)
            {
                Account acc = AccountService.Instance.GetByEmail(UserContextHolder.GetCurrent(), email);
                if (acc == null)
                {
                    throw new AccountNotFoundException(string.Format("Account not found by email '{0}'", email));
                }

                accList.Add(acc);
            }
            
            return accList.ToArray();
        }

        /// <summary>
        /// Resolves each name through GroupService. An unknown name throws GroupNotFoundException
        /// instead of being skipped.
        /// </summary>
        public Group[] GetGroups()
        {
            if (this.DefaultGroups == null)
            {
                return new Group[] { };
            }

            List<Group> groupList = new List<Group>();
            foreach (string name in this.DefaultGroups)
            {
                Group grp = GroupService.Instance.GetByGroupName(UserContextHolder.GetCurrent(), name);
                if (grp == null)
                {
                    throw new GroupNotFoundException(string.Format("Group not found by name '{0}'", name));
                }

                groupList.Add(grp);
            }

            return groupList.ToArray();
        }

        /// <summary>
        /// At least one account or group is required. Because &amp;&amp; short-circuits, accounts
        /// are only resolved when the groups list is empty. Both issues are Fatal and each is tied
        /// to one property. An unresolvable entry throws from the lookup instead of becoming an
        /// issue.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            if (this.GetGroups().Length == 0
                && this.GetAccounts().Length == 0)
            {
                return new[] { 
                    new ValidationIssue(this, "Default Accounts or Default Groups is required", "Default Accounts or Default Groups is required for this object", BreakLevel.Fatal, "DefaultGroups"),
                    new ValidationIssue(this, "Default Accounts or Default Groups is required", "Default Accounts or Default Groups is required for this object", BreakLevel.Fatal, "DefaultAccounts")
                };
            }

            return new ValidationIssue[] { };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(sender, args);
            }
        }
    }


}
