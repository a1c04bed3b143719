using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Claims;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.SSO;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.OpenId
{
    [Writable]
    [ORMEntity]
    [Exportable]
    [DataContract]
    public class OpenIdSettings : AbstractModuleSettings, INotifyPropertyChanged, IValidationSource
    {
        private const string OPENID_SETTINGS_MAIN_SECTION = "OpenID Settings";
        /// <summary>
        /// Providers are linked to these settings through the "openid_settings_id" column.
        /// </summary>
        private ORMOneToManyRelationship<OpenIdProvider> idps = new ORMOneToManyRelationship<OpenIdProvider>("openid_settings_id", false);
        [ORMField]
        [WritableValue]
        private bool isEnabled;
        [ORMField]
        [WritableValue]
        private bool logOpenID;
        [ORMField]
        [WritableValue]
        private string primaryIdpId;
        [ORMField]
        [WritableValue]
        private bool oldAccountsUpdated;
        private string primaryIdpName;
        private OpenIdProvider[] allKnownIdps;


        public OpenIdSettings() { EntityName = OPENID_SETTINGS_MAIN_SECTION; }

        /// <summary>
        /// The stored module settings (created with defaults the first time).
        /// </summary>
        public static OpenIdSettings GetSettings()
        {
            return ModuleSettingsAccessor<OpenIdSettings>.GetSettings();
        }
        [DataMember]
        [PropertyClassification(0, "Enabled", new[] { "OpenID Settings" })]
        public bool Enabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        [PropertyClassification(1, "Primary Identity Provider", new[] { "OpenID Settings" })]
        [SelectStringEditor("AllIdentityProviderNames")]
        [BooleanPropertyHidden(nameof(Enabled), false)]
        public string PrimaryIdentityProviderName
        {
            get
            {
                // The name is filled lazily from the stored Id. It is reset to null when no
                // current provider carries that name, for example after a removal or rename.
                if (primaryIdpName == null)
                {
                    primaryIdpName = GetPrimaryIdentityProvider()?.Name;
                }

                if (!IdentityProviders.Any(idp => idp.Name == primaryIdpName))
                {
                    primaryIdpName = null;
                }

                return primaryIdpName;
            }
            set
            {
                primaryIdpName = value;
                OnPropertyChanged("PrimaryIdentityProviderName");
            }
        }

        [DataMember]
        [PropertyClassification(2, "Identity Providers", new[] { "OpenID Settings" })]
        [BooleanPropertyHidden(nameof(Enabled), false)]
        public OpenIdProvider[] IdentityProviders
        {
            get
            {
                return idps.Items;
            }
            set
            {
                // The current items are added to allKnownIdps before idps.Items is replaced, so
                // BeforeSave can delete providers dropped from the list. Swapping these two steps
                // would lose the old items. For example, replacing providers A and B with B alone
                // leaves A in allKnownIdps, and A is deleted on save.
                allKnownIdps = (allKnownIdps ?? new OpenIdProvider[0])
                    .Concat(idps.Items)
                    .Distinct(new ProviderIdComparer())
                    .ToArray();
                idps.Items = value;
                OnPropertyChanged("IdentityProviders");
                // The primary name and the name list are derived from the providers, so they are
                // raised as changed as well.
                OnPropertyChanged("PrimaryIdentityProviderName");
                OnPropertyChanged("AllIdentityProviderNames");
            }
        }
        
        [PropertyHidden]
        public string[] AllIdentityProviderNames
        {
            get
            {
                return IdentityProviders.Select(idP => idP.Name).ToArray();
            }
        }

        [DataMember]
        [PropertyClassification(3, "Log OpenID Requests & Responses", new[] { "OpenID Settings" })]
        [BooleanPropertyHidden(nameof(Enabled), false)]
        public bool LogOpenID
        {
            get
            {
                return logOpenID;
            }
            set
            {
                logOpenID = value;
                OnPropertyChanged("LogOpenID");
            }
        }

        

        internal OpenIdProvider GetPrimaryIdentityProvider()
        {
            return this.IdentityProviders.FirstOrDefault(idProv => idProv.Id == this.primaryIdpId);
        }

        internal void CheckForOldAccounts(bool saveOnChange)
        {
            if (Enabled && !oldAccountsUpdated)
            {
                if(primaryIdpId == null)
                    throw new Exception("No primary idp chosen");
                // The flag is set before the loop, so this instance converts accounts at most
                // once, even if the loop throws partway through.
                oldAccountsUpdated = true;
                // possible that there were accounts that pre-date the enabling of the idp, and
                // so didn't get idp support when created.  loop through all accounts to see
                // if they should have handling updated.  Note this will happen when save
                // is invoked, so won't be invoked right at login time, but first time the
                // entity is accessed after enabling idp can slow down a bit.  This property
                // is saved, so shouldn't happen more than first enabling idp.
                foreach (var fetchedAccount in new ORM<Account>().Fetch())
                {
                    var account = fetchedAccount;
                    // Only Basic accounts with no provider and a password equal to their email
                    // address are moved to the primary provider.
                    if (account.AuthenticationType == UserAuthenticationType.Password &&
                        account.IdentityProviderID == null && account.CheckPassword(account.EmailAddress))
                    {
                        // as a precaution, change to IdProvLogin for the use of the email address, but with the idP ID set.
                        // password has been successfully validated as being the email address - a rather silly
                        // password as the IdpLogin is really only intended to work from external user directories,
                        // but if that is still what we're trying to do by them keeping the email address as the password,
                        // there is no reason to block them from remaining able to login.
                        // also clear the password, for security.  if they want to set up an external password, they
                        // should use the external system / reset email functionality.
                        account.AuthenticationType = UserAuthenticationType.OpenID;
                        account.IdentityProviderID = primaryIdpId;
                        // This clears the private field "passwordHash" by name. If Account renames
                        // that field, GetField returns null and this line throws.
                        typeof(Account)
                            .GetField("passwordHash", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                            .SetValue(account, new byte[0]);
                        AccountService.Instance.SaveWithoutUserContext(account); // immediately commit it out
                        // The account is re-read after saving so that later use sees the stored
                        // state. A null result aborts the rest of the pass.
                        account = AccountService.Instance.GetByID(new SystemUserContext(), account.AccountID) as Account;
                        // force refresh - so if someone is trying to login now, they get the latest data
                        if (account == null)
                            throw new Exception("Error updating account");
                    }
                }

                if (saveOnChange)
                    Store();
            }
        }

        public override void BeforeSave()
        {
            base.BeforeSave();
            // update the identity provider collection if changed
            var extraIdPs = allKnownIdps?.Except(idps.Items, new ProviderIdComparer()).ToArray();
            if (extraIdPs != null)
                foreach(var extraIdP in extraIdPs)
                    extraIdP.Delete();

            if (PrimaryIdentityProviderName != null)
            {
                // note - could be a rename, but could also just be missing
                var identityProvider = IdentityProviders.FirstOrDefault(idP => idP.Name == PrimaryIdentityProviderName);
                // If no provider has the chosen name, the previously stored Id is kept.
                if (identityProvider != null)
                {
                    primaryIdpId = identityProvider.Id;
                }
            }

            // When exactly one provider exists and it is not the primary (none set, or the primary
            // was removed), that provider becomes the primary. This is why validation only asks for
            // a primary when there are two or more.
            if (GetPrimaryIdentityProvider() == null && IdentityProviders.Length == 1)
                primaryIdpId = IdentityProviders[0].Id;

            // This runs after the primary Id is resolved, because CheckForOldAccounts throws when
            // primaryIdpId is null. It passes false because a save is already under way.
            if (Enabled)
            {
                CheckForOldAccounts(false);
            }
        }

        public override void AfterSave()
        {
            base.AfterSave();
            if (Enabled)
            {
                SSOHandlerRegistry.RegisterHandler("Decisions.OpenId.DefaultOpenIdHandler");
            }
            else if (SSOHandlerRegistry.HandlerTypeName == "Decisions.OpenId.DefaultOpenIdHandler")
            {
                SSOHandlerRegistry.RegisterHandler("");
            }
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            Account account = userContext.GetAccount();
            // Editing is offered to portal administrators or to accounts with Execute permission
            // on the entity's folder.
            if (account.GetUserRights<PortalAdministratorModuleRight>() != null
                || FolderPermissionHelper.VerifyAccountPermission(EntityFolderID, account,
                    FolderPermission.CanUse))
            {
                actions.AddRange(new BaseActionType[]
                {
                    new EditEntityAction(typeof(OpenIdSettings), "Edit", "Edits the OpenID settings object")
                    {
                        IsDefaultGridAction = true
                    },
                });
            }

            return actions.ToArray();
        }

        private class ProviderIdComparer : EqualityComparer<OpenIdProvider>
        {
            public override bool Equals(OpenIdProvider x, OpenIdProvider y)
            {
                if (x == null && y == null)
                    return true;
                if (x == null || y == null)
                    return false;
                return x.Id == y.Id;
            }

            /// <summary>
            /// Every provider hashes to the same value, so Distinct and Except decide by Equals
            /// alone, which compares only Id. Any other hash must give providers with equal Ids
            /// equal hashes.
            /// </summary>
            public override int GetHashCode(OpenIdProvider obj)
            {
                return 0;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (Enabled)
            {
                if (IdentityProviders.Length == 0)
                {
                    issues.Add(new ValidationIssue(this, "No providers configured", "Configure an identity provider", BreakLevel.Fatal));
                }
                else if(IdentityProviders.Length >= 2 && 
                        IdentityProviders.FirstOrDefault(idP => idP.Name == this.PrimaryIdentityProviderName) == null)
                {
                    issues.Add(new ValidationIssue(this, "No primary provider chosen", "Choose a primary identity provider", BreakLevel.Fatal));
                }
            }
            return issues.ToArray();
        }

        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            // Keys are numbered from 1. For example, three providers are written as idps_Count = 3
            // and idp_1 through idp_3. Nothing is written when the list is empty.
            if (idps != null && idps.Items.Length > 0)
            {
                stream.Add("idps_Count", idps.Items.Length);
                for (int i = 0; i < idps.Items.Length; i++)
                {
                    stream.Add(string.Format("idp_{0}", i + 1), ObjectGraphSerializer.Serialize(idps.Items[i]));
                }
            }
        }

        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            // If idps_Count is absent, the existing providers are left untouched. Keys that are
            // missing or null are skipped, so the list can come out shorter than the count.
            if (stream.ContainsValue("idps_Count"))
            {
                var list = new List<OpenIdProvider>();
                for (int i = 0; i < stream.GetValue<int>("idps_Count"); i++)
                {
                    var key = string.Format("idp_{0}", i + 1);
                    if (stream.ContainsValue(key) && stream.GetValue<byte[]>(key) != null)
                    {
                        list.Add(ObjectGraphSerializer.Deserialize(stream.GetValue<byte[]>(key)) as OpenIdProvider);
                    }
                }
                idps.Items = list.ToArray();
            }
        }
    }
}
