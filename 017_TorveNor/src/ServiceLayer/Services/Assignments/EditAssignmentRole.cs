/*
 * Form model for assigning accounts and groups to an assignment role of a chosen type within one
 * folder. Setting RoleTypeId loads the type, then either loads the existing role in EntityFolderId
 * or prepares an unsaved one. The Accounts and Groups lists are filled from whichever of the two
 * was found. Accounts are kept as email addresses and groups as names, and GetAccounts and
 * GetGroups turn them back into entities. IsDirty is raised by every setter, and validation
 * requires at least one account or group.
 */
namespace TorveNor.ServiceLayer.Services.Assignments
{
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.ServiceLayer.Services.Accounts;
    using TorveNor.ServiceLayer.Services.Groups;
    using TorveNor.ServiceLayer.Utilities;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    [ValidationRules]
    public class EditAssignmentRole : IValidationSource, INotifyPropertyChanged
    {
        private string roleTypeId;
        private string[] _accounts, _groups;

        /// <summary>
        /// The lists are set through their setters, so IsDirty is already true after construction
        /// whenever an argument is non-null, as it is with the parameterless constructor.
        /// </summary>
        public EditAssignmentRole(Account[] accounts, Group[] groups)
        {            
            if (accounts != null)
            {
                List<string> list = new List<string>();
                foreach (Account acc in accounts)
                {
                    list.Add(acc.EmailAddress);
                }
                this.Accounts = list.ToArray();
            }
            if (groups != null)
            {
                List<string> list = new List<string>();
                foreach (Group group in groups)
                {
                    list.Add(group.EntityName);
                }
                this.Groups = list.ToArray();
            }
        }

        public EditAssignmentRole() : this (new Account[] { }, new Group[] { })
        {            
        }

        /// <summary>
        /// The picker lists AssignmentRoleType entities from the folder that AssignmentRoleType's
        /// constructor assigns.
        /// </summary>
        [PropertyClassification(new[] { "Role Data" }, "Pick Assignment Role", 1)]
        [EntityPickerEditor(new Type[] {typeof(AssignmentRoleType)}, "ASSIGNMENT ROLE TYPES FOLDER", "Assignment Role")]
        [RequiredProperty("Role is required")]
        public string RoleTypeId
        {
            get
            {
                return this.roleTypeId;
            }
            // EntityFolderId must be set before this property. Otherwise the lookup of an existing
            // role is skipped and a new role is prepared with a null folder.
            set
            {                
                this.roleTypeId = value;
                if (!String.IsNullOrWhiteSpace(this.roleTypeId))
                {
                    // A non-blank id that matches no stored type throws LoggedException, and
                    // IsDirty and the change event are then skipped.
                    this.RoleType = new ORM<AssignmentRoleType>().Fetch(this.roleTypeId);
                    if (this.RoleType == null)
                    {
                        throw new LoggedException(string.Format("Assignment Role Type not found By Id: {0}", this.roleTypeId));
                    }

                    if (this.EntityFolderId != null)
                    {
                        this.Role = AssignmentService.Instance.GetAssignmentRoleInFolder(this.EntityFolderId, this.roleTypeId);
                    }
                    else
                    {
                        this.Role = null;
                    }

                    // For an existing role, its own links win. A null link list leaves the
                    // matching picks as they were.
                    if (this.Role != null)
                    {
                        if (this.Role.AssignedAccounts != null)
                        {
                            this.Accounts = this.Role.AssignedAccounts.Select(a => a.EmailAddress).ToArray();
                        }
                        if (this.Role.AssignedGroups != null)
                        {
                            this.Groups = this.Role.AssignedGroups.Select(g => g.EntityName).ToArray();
                        }
                    }
                    else
                    {
                        // No role exists yet in this folder, so an unsaved one is built with the
                        // same "[Assignment Role] " label that renaming a type applies. Its picks
                        // start from the type's default accounts and groups.
                        this.Role = new AssignmentRole
                        {
                            EntityName = "[Assignment Role] " + this.RoleType.EntityName,
                            RoleType = this.RoleType,
                            EntityFolderID = this.EntityFolderId
                        };

                        if (this.RoleType.AssignedAccounts != null)
                        {
                            this.Accounts = this.RoleType.AssignedAccounts.Select(a => a.EmailAddress).ToArray();
                        }
                        if (this.RoleType.AssignedGroups != null)
                        {
                            this.Groups = this.RoleType.AssignedGroups.Select(g => g.EntityName).ToArray();
                        }
                    }
                }
                else
                {
                    // A null or whitespace id clears both lists to empty arrays. Role and RoleType
                    // keep whatever they held before.
                    this.Accounts = new string[] { };
                    this.Groups = new string[] { };
                }
                // Set even when the value is unchanged or cleared.
                this.IsDirty = true;
                OnPropertyChanged(this, new PropertyChangedEventArgs("RoleTypeId"));
            }
        }

        /// <summary>
        /// Folder in which the role is looked up or created. It must be assigned before RoleTypeId.
        /// </summary>
        [PropertyHidden]
        public string EntityFolderId { get; set; }

        [PropertyHidden]
        public AssignmentRole Role { get; set; }

        [PropertyHidden]
        public AssignmentRoleType RoleType { get; set; }

        [PropertyHidden]
        public bool IsDirty { get; set; }

        /// <summary>
        /// Holds email addresses. Setting it marks the form dirty and raises changes for both
        /// lists, since validation treats the two together.
        /// </summary>
        [SelectAccountsEditor]
        [PropertyClassification(new[] { "Role Data" }, 2)]
        public string[] Accounts
        {
            get
            {
                return _accounts;
            }
            set
            {
                _accounts = value;
                this.IsDirty = true;
                OnPropertyChanged(this, new PropertyChangedEventArgs("Accounts"));
                OnPropertyChanged(this, new PropertyChangedEventArgs("Groups"));
            }
        }

        [SelectGroupsEditor]
        [PropertyClassification(new[] { "Role Data" }, 3)]
        public string[] Groups
        {
            get
            {
                return this._groups;
            }
            set
            {
                _groups = value;
                this.IsDirty = true;
                OnPropertyChanged(this, new PropertyChangedEventArgs("Groups"));
                OnPropertyChanged(this, new PropertyChangedEventArgs("Accounts"));
            }
        }

        /// <summary>
        /// Resolves each email in the current user context. The first unknown email throws
        /// AccountNotFoundException.
        /// </summary>
        public Account[] GetAccounts()
        {
            if (this.Accounts == null)
            {
                return new Account[] { };
            }

            List<Account> accList = new List<Account>();
            foreach (string email in this.Accounts)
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
        /// Resolves each name. The first unknown name throws GroupNotFoundException.
        /// </summary>
        public Group[] GetGroups()
        {
            if (this.Groups == null)
            {
                return new Group[] { };
            }

            List<Group> groupList = new List<Group>();
            foreach (string name in this.Groups)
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
        /// Groups are resolved first, and accounts only when no groups are picked. Both Fatal
        /// issues name the same rule, one per list.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            if (this.GetGroups().Length == 0
                && this.GetAccounts().Length == 0)
            {
                return new[] { 
                    new ValidationIssue(this, "Assignment is required", "An assignment is required for this object", BreakLevel.Fatal, "Groups"), 
                    new ValidationIssue(this, "Assignment is required", "An assignment is required for this object", BreakLevel.Fatal, "Accounts")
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
