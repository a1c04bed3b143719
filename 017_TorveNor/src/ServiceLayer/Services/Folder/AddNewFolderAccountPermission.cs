/*
 * Provides an edit action that collects an AccountPermissionInfo for one folder. On save, it
 * checks that the chosen account exists and adds that account's permission to the folder through
 * FolderService. The folder ID is fixed when the action is built and copied into each fresh info
 * object that getValue returns.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    public class AddNewFolderAccountPermission : EditObjectAction
    {
        private String folderId;

        public AddNewFolderAccountPermission(String folderId, string name, string description, string category, string title)
            : base(name, description, category, title)
        {
            this.folderId = folderId;
            SetHandlers();
            // Each edit starts from a new info object with only FolderId filled, so values from an
            // earlier edit do not carry over.
            getValue = () => new AccountPermissionInfo { FolderId = this.folderId };
            setValue = AddNewFolderAccountPermissionCallBack;
            OkActionName = "SAVE PERMISSION";
            // A null CancelActionName leaves the dialog with no named cancel action.
            CancelActionName = null;
        }


        private void AddNewFolderAccountPermissionCallBack(AbstractUserContext userContext, object info)
        {
            // info must be an AccountPermissionInfo; any other type fails the cast below with
            // InvalidCastException.
            if (info == null)
                throw new ArgumentNullException("info");
            
            AccountPermissionInfo permInfo = (AccountPermissionInfo) info;
            
            // validate that the account exists
            Account account = AccountService.Instance.GetByID(new SystemUserContext(), permInfo.Account);
            // The lookup runs under a SystemUserContext, so it does not depend on what the calling
            // user may see; the permission itself is added under the caller's userContext.
            if (account == null)
                throw new AccountNotFoundException(string.Format("account with id '{0}' was not found", permInfo.Account)){ AccountID = permInfo.Account };

            // Uses the AccountID from the fetched account rather than the raw input string.
            FolderService.Instance.AddAccountPermission(userContext, folderId, account.AccountID, permInfo.GetPermission());
        }

        private void SetHandlers()
        {
        }


    }

    /// <summary>
    /// Form model for a new account permission; the Account property is required before saving.
    /// </summary>
    [ValidationRules()]
    public class AccountPermissionInfo : PermissionInfo
    {
        private String account;

        [SelectAccountEditor]
        [PropertyClassification(new string[] { "New Account Permission", "Account" }, 0)]
        [RequiredProperty("Account is Required Field")]
        public string Account
        {
            get { return account; }
            set
            {
                account = value;
                // IsDirty is set on every assignment, even when the value does not change.
                IsDirty = true;
            }
        }

        [PropertyHidden]
        public string FolderId { get; set; }

        public override string ToString()
        {
            // An unset account shows as an empty string; otherwise it shows the account's
            // EntityName, looked up under a system context on each call.
            if(!string.IsNullOrEmpty(account))
                return AccountService.Instance.GetByID(new SystemUserContext(), account).EntityName;
            else
                return string.Empty;
        }
    }
}
