/*
 * Holds the account ids and group ids of one assignment and raises PropertyChanged when either
 * array is replaced. The other public properties are derived from these two arrays on every read,
 * and their setters ignore any value assigned to them. Accounts and Groups load entities through
 * the ORM on each access. AccountEmails and GroupNames read those properties, so every read of
 * either one also queries the data layer.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    [Writable]
    [DataContract]
    public class AccountAndGroupList : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing store for AccountIds; it is null until it is assigned.
        /// </summary>
        [WritableValue]
        private string[] accountIds;
        [DataMember]
        public string[] AccountIds
        {
            get { return accountIds; }
            // Replacing the array raises PropertyChanged, but changing an element inside the
            // existing array does not.
            set {
                this.accountIds = value;
                this.OnPropertyChanged(nameof(AccountIds));
            }
        }
        [WritableValue]
        private string[] groupIds;
        [DataMember]
        public string[] GroupIds
        {
            get { return groupIds; }
            set {
                this.groupIds = value;
                this.OnPropertyChanged(nameof(GroupIds));
            }
        }

        #region PropertyChangedCode
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both setters pass nameof explicitly, so CallerMemberName only applies when no name is
        /// given.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        [DataMember]
        [PropertyHidden(true)]
        public string[] AccountEmails
        {
            get 
            {
                // Reading this runs the Accounts getter, which fetches from the ORM whenever
                // AccountIds has entries.
                return this.Accounts?.Select(account => account.EmailAddress).ToArray();
            }
            // The assigned value is dropped, and the next read recomputes the result from
            // AccountIds.
            set
            {
            }
        }
        [DataMember]
        [PropertyHidden(true)]
        public string[] GroupNames
        {
            get
            {
                return this.Groups?.Select(group => group.EntityName).ToArray();
            }
            set
            {
            }
        }

        [DataMember]
        [PropertyHidden(true)]
        public string[] AllIds
        {
            get
            {
                // A null array counts as empty, and account ids come before group ids. For
                // example, ["a1"] with null GroupIds gives ["a1"].
                return (this.AccountIds ?? new string[0]).Concat(this.GroupIds ?? new string[0]).ToArray();
            }
            set
            {
            }
        }
        
        [DataMember]
        [PropertyHidden(true)]
        public Account[] Accounts
        {
            get
            {
                // When the ids fail ArrayUtilities.IsNotEmpty, an empty array is returned and no
                // query is made.
                if (!ArrayUtilities.IsNotEmpty(this.AccountIds))
                {
                    return new Account[0];
                }

                // A new ORM instance runs a fresh fetch on each read, and the result is not
                // cached.
                return new ORM<Account>().Fetch(this.AccountIds, false, false);
            }
            set
            {
            }
        }

        [DataMember]
        [PropertyHidden(true)]
        public Group[] Groups
        {
            get
            {
                if (!ArrayUtilities.IsNotEmpty(this.GroupIds))
                {
                    return new Group[0];
                }

                return new ORM<Group>().Fetch(this.GroupIds, false, false);
            }
            set
            {
            }
        }
    }
}
