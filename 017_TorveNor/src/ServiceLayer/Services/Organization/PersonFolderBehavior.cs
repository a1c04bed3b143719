/*
 * Folder behavior for the documents folder that belongs to one account. It hides the folder from
 * the tree view and blocks renaming, unsetting and use as a root. It removes the delete action,
 * supplies the account's profile fields, and offers self-service actions. GetFolderActions builds
 * the action list, and each action is wired to a callback in this class that runs when the user
 * submits the form. CommitAdditionalFolderData maps the edited DataPair values onto the folder's
 * owning Account, its primary Address and its Twitter contact, then saves them. Accounts are
 * resolved from the current or root user context, while elevated lookups and writes use a fresh
 * SystemUserContext.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TorveNor;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Translation;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.Organization
{
    using Folder = TorveNor.ServiceLayer.Services.Folder.Folder;

    /// <summary>
    /// The flag overrides below return constants, so every folder using this behavior gets the same
    /// tree, root, rename and permission rules.
    /// </summary>
    public class PersonFolderBehavior : DefaultFolderBehavior
    {
        public override string GetFolderShortTypeName(Folder f)
        {
            return "User Documents Folder";
        }

        public override bool? CanBeRootFolder()
        {
            return false;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool? ShowInTreeView()
        {
            return false;
        }

        public override bool? ShowBrowseView()
        {
            return true;
        }

        public override bool IgnoreShowInTreeForSubFolders => true;

        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissionsExclusive;
            }
        }

        /// <summary>
        /// A ScratchPad comment is marked hidden before the base check runs, so it stays hidden
        /// even if base.CanAddEntity then refuses it. Every other entity goes straight to the base
        /// decision unchanged.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            if (folderEntity is Comment.Comment && ((folderEntity as Comment.Comment).EntityName == "ScratchPad"))
            {
                folderEntity.Hidden = true;
            }

            return base.CanAddEntity(folderEntity);
        }

        public override bool CanChangeNameAndDescription()
        {
            return false;
        }

        public override Type GetFolderExtensionDataType()
        {
            return typeof(PersonData);
        }

        /// <summary>
        /// Builds the action list on a copy of the proposed actions. It first adds the conditional
        /// edit and notification actions, then strips unwanted ones, then adds the contact,
        /// password, security, language and culture actions. Order matters only for the removals:
        /// they run after the notification action is added, so they can strip proposed items but
        /// never the actions added further down.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // A null proposal is treated as empty, and the caller's array is never changed because
            // all edits go to this list.
            List<BaseActionType> result = new List<BaseActionType>(proposedActions ?? new BaseActionType[0]);
            if (LookAndFeelHelper.IsUserAllowedToEdit())
            {
                result.Add(LookAndFeelHelper.GetEditAction(folder));
            }

            Account account = UserContextHolder.GetCurrent().GetAccount();
            // The user counts as an administrator when the account holds a
            // PortalAdministratorModuleRight.
            bool isAdmin = account.GetUserRights<PortalAdministratorModuleRight>() != null;
            // The effective permission is read under a new SystemUserContext for the current
            // account on this folder, not under the caller's own context.
            FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, account.AccountID);

            if (PortalSettingsService.GetInternalPortalSettings().AllowUsersToOptOutOfNotifications)
            {
                result.Add(new EditObjectAction(typeof(ManageNotifications), "Manage Notifications", "Allows you to manage the Notifications", null, "Manage My Notifications", new ManageNotifications(), new SetValueDelegate(SetMyNotifcations))
                {
                    OkActionName = "ADD NOTIFICATION",
                    CancelActionName = null
                });
            }

            if (PortalSettingsService.GetInternalPortalSettings().TurnOffNotifyToMe)
            {
                // FirstOrDefault yields null when no action has that name, and List.Remove(null)
                // then returns false, so a missing action is no error.
                result.Remove(result.FirstOrDefault(actionItem => actionItem.Name == "Notification To Me"));
            }

            // Delete Folder is always stripped, whatever the proposed list held.
            result.Remove(result.FirstOrDefault(act => act.Name == "Delete Folder"));

            // The contact action always targets the current account.
            result.Add(new EditContactAction("Edit Contact Info", "Edits Contact Info", null)
            {
                InvokeEntityType = typeof(Account).FullName,
                InvokeEntityId = account.AccountID
            });

            // The mask test requires every bit of CanAdministrate to be set in the effective
            // permission. Portal administrators skip this test.
            if (isAdmin || (FolderPermission.CanAdministrate == (FolderPermission.CanAdministrate & permission)))
            {
                if (
                    account.AccountID != Constants.GUEST_ACCOUNT_ID &&
                    account.AuthenticationType == UserAuthenticationType.Password &&
                    !account.IsSSOAccount()
                    ) // this is a local password account (not from ldap or web service)
                {
                    // A null handler is treated like one that keeps passwords in the system. Only
                    // an installed handler reporting false hides both actions.
                    if (
                        PasswordCredentialsUserContext.PasswordHandler == null ||
                        PasswordCredentialsUserContext.PasswordHandler.PasswordsMaintainedInSystem
                        )
                    {
                        // The form is seeded with the root user context's email, which
                        // SetNewPassword resolves again on submit. The permission checks above, by
                        // contrast, ran against the current account.
                        result.Add(new EditObjectAction(typeof(ChangePasswordEditObject), "Change Password", "Changes Password", null, "Change Password", new ChangePasswordEditObject(UserContextHolder.GetRootUserContext().GetAccount().EmailAddress), new SetValueDelegate(SetNewPassword))
                        {
                            OkActionName = "CHANGE PASSWORD",
                            CancelActionName = null
                        });

                        result.Add(new EditObjectAction(typeof(SecurityQuestionEditObject), "Setup Account Security", "Setup Account Security", null, "Setup Account Security", new SecurityQuestionEditObject(UserContextHolder.GetCurrent().GetAccount().AccountID), new SetValueDelegate(SetSecurityQuestionAndAnswer))
                        {
                            OkActionName = "SAVE",
                            CancelActionName = null
                        });
                    }
                }
            }

            string[] languages = TranslationService.Instance.GetLanguages(new SystemUserContext());
            // The language action is offered only when the system context returns at least one
            // language.
            if (languages != null && languages.Length != 0)
            {
                result.Add(new MakeStringSelectionAction("Set Language",
                    "",
                    null,
                    new InvokeServiceParamMethod<string>(this.SetLanguage),
                    MakeSelectionType.RadioGroup,
                    "Set Language",
                    "Language",
                    "Set",
                    UserContextHolder.GetRootUserContext().GetAccount().LanguageName,
                    languages)
                {
                    DisplayType = ActionDisplayType.Primary
                });
            }

            // AllCultures rebuilds and sorts the full culture list on every read, and this block
            // reads it twice.
            if (AllCultures is not null && AllCultures.Length != 0)
            {
                result.Add(new MakeStringSelectionAction("Set Culture",
                    "",
                    null,
                    new InvokeServiceParamMethod<string>(this.SetCulture),
                    MakeSelectionType.DropDown,
                    "Set Culture",
                    "Culture",
                    "Set",
                    UserContextHolder.GetRootUserContext().GetAccount().UserCulture,
                    AllCultures)
                {
                    DisplayType = ActionDisplayType.Primary
                });
            }

            return result.ToArray();
        }

        /// <summary>
        /// The entityid argument is not used. The chosen culture name is passed on with the
        /// callback's own context.
        /// </summary>
        private void SetCulture(AbstractUserContext usercontext, string entityid, string answer)
        {
            AccountService.SetCulture(usercontext, answer);
        }

        public static string[] AllCultures
        {
            get
            {
                // The names are sorted with the default string comparer.
                return CultureInfo.GetCultures(CultureTypes.AllCultures).Select(s => s.Name).OrderBy(n => n).ToArray();
            }
        }

        /// <summary>
        /// The choice is saved on the root context's account, and only the language_name column is
        /// written. The usercontext and entityid arguments are not used.
        /// </summary>
        private void SetLanguage(AbstractUserContext usercontext, string entityid, string answer)
        {
            var account = UserContextHolder.GetRootUserContext().GetAccount();
            account.LanguageName = answer;
            var orm = new DynamicORM();
            orm.Store(account, false, false, "language_name");
        }

        /// <summary>
        /// Updates the DoNotNotify list of each default notification so that it matches the user's
        /// selection. Example: with defaults A, B and C and a selection of [A], the user is removed
        /// from A's list if present, and added to B's and C's lists if absent. Each notification is
        /// stored only when its list actually changes. CurrentNotifications and every DoNotNotify
        /// array must be non-null, since both are read without checks.
        /// </summary>
        public static void SetMyNotifcations(AbstractUserContext userContext, object manageNotifyData)
        {
            var manageNotifications = manageNotifyData as ManageNotifications;
            // A null or wrongly typed argument makes the call a silent no-op.
            if (manageNotifications is null)
            {
                return;
            }

            Notification[] allDefaultNotifications = NotificationService.Instance.GetDefaultNotification(userContext);
            var loggedInAccount = userContext.GetAccount();
            // Entries in DoNotNotify are matched by the account's email address.
            var accountId = loggedInAccount.EmailAddress;
            var orm = new ORM<Notification>();
            //Check if user wants to opt-out of all notifications
            if (manageNotifications.CurrentNotifications.Length == 0)
            {
                //Loop through all DefaultNotifications
                //Set up user as DoNotNotify User for all notifications
                foreach (var entityName in allDefaultNotifications)
                {
                    var doNotNotifyList = new List<string>(entityName.DoNotNotify);
                    // Skips defaults that already list the user, so repeated opt-outs do not
                    // create duplicate entries.
                    if (!doNotNotifyList.Contains(accountId))
                    {
                        doNotNotifyList.Add(accountId);
                        entityName.DoNotNotify = doNotNotifyList.ToArray();
                        orm.Store(entityName);
                    }
                }
                return;
            }

            //Loop through default notifications, subscribe user to any notifications they want, check if the user wants it but is set as DoNotNotify user
            foreach (var defaultNotification in allDefaultNotifications.Where(defaultnotifications => manageNotifications.CurrentNotifications.Contains(defaultnotifications.EntityName)))
            {
                var doNotNotifyList = new List<string>(defaultNotification.DoNotNotify);
                if (defaultNotification.DoNotNotify.Any(notifyId => notifyId == accountId))
                {
                    // Remove deletes only the first match, so duplicate entries of the same email
                    // would leave one behind.
                    doNotNotifyList.Remove(accountId);
                    defaultNotification.DoNotNotify = doNotNotifyList.ToArray();
                    orm.Store(defaultNotification);
                }
            }

            //Loop through default notifications the user did not select, and set up the user as DoNotNotify user for them
            foreach (var defaultNotification in allDefaultNotifications.Where(defaultnotifications => !manageNotifications.CurrentNotifications.Contains(defaultnotifications.EntityName)))
            {
                var doNotNotifyList = new List<string>(defaultNotification.DoNotNotify);
                if (!defaultNotification.DoNotNotify.Contains(accountId))
                {
                    doNotNotifyList.Add(accountId);
                    defaultNotification.DoNotNotify = doNotNotifyList.ToArray();
                    orm.Store(defaultNotification);
                }
            }
        }

        /// <summary>
        /// Ignores both the passed context and the form's email, and looks up the account by the
        /// root user context's email. If no account has that email, nothing happens.
        /// </summary>
        public void SetNewPassword(AbstractUserContext userContext, object obj)
        {
            ChangePasswordEditObject changePass = (ChangePasswordEditObject)obj;
            string accountEmail = UserContextHolder.GetRootUserContext().GetAccount().EmailAddress;
            Account account = AccountService.Instance.GetByEmail(new SystemUserContext(), accountEmail);
            if (account != null)
            {
                AccountService.Instance.SetPassword(new SystemUserContext(), account.AccountID, changePass.NewPassword);
            }
        }

        public void SetSecurityQuestionAndAnswer(AbstractUserContext userContext, object obj)
        {
            // The cast throws InvalidCastException for any other type; a null argument would fail
            // at the property reads further down.
            SecurityQuestionEditObject sq = (SecurityQuestionEditObject)obj;
            SystemUserContext su = new SystemUserContext();
            // The account is reloaded by the current account's ID, and all six question and answer
            // fields are overwritten, blanks included, before the save.
            Account account = AccountService.Instance.GetByID(su, UserContextHolder.GetCurrent().GetAccount().AccountID);
            
            if (account != null)
            {
                account.SecurityQuestion = sq.SecurityQuestion;
                account.SecurityAnswer = sq.SecurityAnswer;
                account.SecurityQuestion2 = sq.SecurityQuestion2;
                account.SecurityAnswer2 = sq.SecurityAnswer2;
                account.SecurityQuestion3 = sq.SecurityQuestion3;
                account.SecurityAnswer3 = sq.SecurityAnswer3;
                AccountService.Instance.Save(su, account);
            }
        }

		/// <summary>
		/// This always returns an empty array, so the folder view gets no extra fields from here.
		/// </summary>
		public override DataPair[] GetAdditionalFolderViewData(Folder f)
        {
            return new List<DataPair>()
                .ToArray();
        }


        private Address GetDefaultAddress(string accountId)
        {
            // May return null. The caller then falls back to a new Address.
            return AddressService.Instance.GetPrimaryOrFirstAddressForOwner(UserContextHolder.GetCurrent(), accountId);
        }

        /// <summary>
        /// Runs the base commit first, then applies the pairs to the account owning the folder.
        /// Pairs with unrecognised names are ignored, and a non-string OutputValue becomes null
        /// through the as-cast.
        /// </summary>
        public override void CommitAdditionalFolderData(Folder folder, DataPair[] data)
        {
            base.CommitAdditionalFolderData(folder, data);

            Account account = AccountService.GetAccountByFolderID(folder.FolderID);
            // When the owner has no address yet, a blank Address collects the fields and is passed
            // to UpdateAddress below.
            Address primaryAddress = GetDefaultAddress(account.AccountID) ?? new Address();

            //this section pulls out the values from the controls and puts them into the proper fields.
            string newTwitterValue = null;
            bool updatedTwitterValue = false;
            foreach (DataPair pair in data)
            {
                switch (pair.Name)
                {
                    case "FirstName":
                        account.FirstName = pair.OutputValue as string;
                        break;
                    case "LastName":
                        account.LastName = pair.OutputValue as string;
                        break;
                    case "MiddleInitial":
                        account.MiddleInitial = pair.OutputValue as string;
                        break;
                    case "AddressLine1":
                        primaryAddress.AddressLine1 = pair.OutputValue as string;
                        break;
                    case "AddressLine2":
                        primaryAddress.AddressLine2 = pair.OutputValue as string;
                        break;
                    case "City":
                        primaryAddress.City = pair.OutputValue as string;
                        break;
                    case "State":
                        primaryAddress.State = pair.OutputValue as string;
                        break;
                    case "Country":
                        primaryAddress.Country = pair.OutputValue as string;
                        break;
                    case "PostalCode":
                        primaryAddress.PostalCode = pair.OutputValue as string;
                        break;
                    case "EmailAddress":
                        string newVal = pair.OutputValue as string;
                        // An email is rejected only if it differs from the current one and already
                        // belongs to another account. The exception leaves earlier pairs applied
                        // to the objects in memory, but nothing is saved, because every save
                        // follows the loop.
                        if ((account.EmailAddress != newVal) && (AccountService.Instance.GetByEmail(new SystemUserContext(), newVal) != null))
                        {
                            throw new BusinessRuleException("Email already in use");
                        }
                        account.EmailAddress = newVal;
                        break;
                    case "TwitterID":
                        newTwitterValue = pair.OutputValue as string;
                        // A TwitterID pair marks an update even when its value is null, so the
                        // stored handle is then cleared.
                        updatedTwitterValue = true;
                        break;
                }
            }

            //save out the Account and Primary Address information
            FolderService.Instance.Save(UserContextHolder.GetCurrent(), folder);
            account.Store();
            AddressService.Instance.UpdateAddress(UserContextHolder.GetCurrent(),primaryAddress, account.AccountID);

            if (updatedTwitterValue)
            {
                //save out the Twitter Account information, if we need to
                ORM<OtherContactType> orm = new ORM<OtherContactType>();
                // First() throws InvalidOperationException if no contact type named Twitter
                // exists.
                string twitterTypeId = orm.Fetch(new FieldWhereCondition("entity_name",QueryMatchType.Equals,"Twitter")).First().OtherContactTypeId;
                OtherContact twitterOtherContact = OtherContactService.Instance.GetTwitterOtherContactForOwner(UserContextHolder.GetCurrent(),account.AccountID);
                // If the owner has no Twitter contact yet, a new one is created and given the type
                // ID and handle.
                if (twitterOtherContact == null)
                {
                    twitterOtherContact = new OtherContact();
                }

                twitterOtherContact.Account = newTwitterValue;
                twitterOtherContact.OtherContactTypeId = twitterTypeId;

                OtherContactService.Instance.UpdateOtherContact(UserContextHolder.GetCurrent(), twitterOtherContact, account.AccountID);
            }
        }
        protected override string GetCacheConfigurationNameForType(Type t)
        {
            // ElementRegistration entries use the Default.MemoryCache configuration, and every
            // other type defers to the base.
            if (t == typeof(Services.ConfigurationStorage.ElementRegistration))
            {
                return "Default.MemoryCache";
            }
            return base.GetCacheConfigurationNameForType(t);
        }
    }
}
