using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// The permissions of an account on a folder; its id is FolderPermissionHelper.MakeFolderAccessRightID(folder, account).
    /// </summary>
    [ORMEntity("account_folder_access_right")]
    [DataContract]
    [Writable]
    public class AccountFolderAccessRight : AbstractFolderAccessRight
    {
        [ORMPrimaryKeyField("user_access_rights_id")]
        private string userAccessRightsId;

        [WritableValue, ORMField("account_id", typeof(KeyFieldConverter))]
        private string accountId;

        [DataMember]
        public string UserAccessRightsId
        {
            get { return userAccessRightsId; }
            set { userAccessRightsId = value; }
        }

        [DataMember]
        public string AccountId
        {
            get { return accountId; }
            set { accountId = value; }
        }

        /// <summary>
        /// The account the right is for, fetched by AccountId; null when the account does not exist.
        /// </summary>
        public Account Account
        {
            get { return string.IsNullOrEmpty(accountId) ? null : new ORM<Account>().Fetch(accountId); }
            set { accountId = value == null ? null : value.AccountID; }
        }
    }
}
