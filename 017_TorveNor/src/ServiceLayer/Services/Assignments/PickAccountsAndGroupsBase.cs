/*
 * Editor model that shows an assignment's accounts as email addresses and its groups as names, and
 * resolves them back into entities. AssignmentRoleType builds one from its current links, and when
 * the edit is confirmed it reads GetAccounts and GetGroups to replace those links. Each setter
 * raises change events for both lists, and validation passes only when at least one account or
 * group resolves.
 */
namespace TorveNor.ServiceLayer.Services.Assignments
{
    using TorveNor.Design.Properties;
    using System.Collections.Generic;
    using System.Linq;
    using TorveNor.Design.Properties.Attributes;
    using ServiceLayer.Services.Accounts;
    using ServiceLayer.Utilities;
    using ServiceLayer.Services.Groups;
    using System.ComponentModel;

    [ValidationRules]
    public class PickAccountsAndGroupsBase : IValidationSource, INotifyPropertyChanged
    {
        private string[] _accounts;
        private string[] _groups;

        /// <summary>
        /// Stores the arrays as given. Null stays null, and the getters of resolved entities then
        /// return empty arrays.
        /// </summary>
        public PickAccountsAndGroupsBase(string[] accounts, string[] groups)
        {
            this.Accounts = accounts;
            this.Groups = groups;
        }

        /// <summary>
        /// Converts entities to strings: each account to its EmailAddress and each group to its
        /// EntityName. A null argument leaves that list null.
        /// </summary>
        public PickAccountsAndGroupsBase(Account[] accounts, Group[] groups)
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

        /// <summary>
        /// Both lists use classification order 10 in the "Role Data" section.
        /// </summary>
        [SelectAccountsEditor]
        [PropertyClassification(new[] { "Role Data" }, 10)]
        public string[] Accounts
        {
            get
            {
                return this._accounts;
            }
            // Notifies for Groups as well, because the validation outcome depends on both lists.
            set
            {
                this._accounts = value;
                this.OnPropertyChanged(this, new PropertyChangedEventArgs("Accounts"));
                this.OnPropertyChanged(this, new PropertyChangedEventArgs("Groups"));
            }
        }

        [SelectGroupsEditor]
        [PropertyClassification(new[] { "Role Data" }, 10)]
        public string[] Groups
        {
            get
            {
                return this._groups;
            }
            set
            {
                this._groups = value;
                this.OnPropertyChanged(this, new PropertyChangedEventArgs("Accounts"));
                this.OnPropertyChanged(this, new PropertyChangedEventArgs("Groups"));
            }
        }

        /// <summary>
        /// Each email is looked up through AccountService in the current user context. An unknown
        /// email throws AccountNotFoundException, so SetAssignments never stores a partial list.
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
        /// Each name is looked up through GroupService. An unknown name throws
        /// GroupNotFoundException instead of being dropped.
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
        /// For example, with groups = [] and accounts = ["a@x"], GetGroups returns an empty array,
        /// GetAccounts returns one account, and no issue is raised. If both lists are empty, two
        /// Fatal issues come back, one on Groups and one on Accounts.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            if (this.GetGroups().Length == 0
                && this.GetAccounts().Length == 0)
            {
                return new[] { 
                    new ValidationIssue(this, "Assignment is Required", "An assignment is required for this object", BreakLevel.Fatal, "Groups"), 
                    new ValidationIssue(this, "Assignment is Required", "An assignment is required for this object", BreakLevel.Fatal, "Accounts")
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
