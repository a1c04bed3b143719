/*
 * Stores the OpenID module settings: an enabled flag, a list of identity providers held in an ORM
 * one-to-many relationship, and which provider is primary, kept as an id but edited by name. Edits
 * go through property setters that raise change events. BeforeSave deletes providers removed since
 * load, maps the chosen name back to an id, falls back to a sole provider and, when enabled, moves
 * qualifying local accounts onto the primary provider. AfterSave registers or clears the OpenID
 * SSO handler, and Save/Read write the providers as numbered serialized entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.SSO;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace Decisions.OpenId
{
    [Writable]
    [TorveNor.Data.ORMapper.ORMEntity]
    [Exportable]
    [DataContract]
    public class OpenIdSettings : AbstractModuleSettings, INotifyPropertyChanged, IValidationSource
    {
        private const string OPENID_SETTINGS_MAIN_SECTION = "OpenID Settings";

        /// <summary>
        /// Guards the one-time account migration in CheckForOldAccounts; once set true and stored,
        /// that migration does not run again.
        /// </summary>
        [ORMField] [WritableValue] private bool isEnabled;
        /// <summary>
        /// The primary provider is persisted by Id, while the editor works by name through
        /// PrimaryIdentityProviderName; BeforeSave copies the name back into this field.
        /// </summary>
        [ORMField] [WritableValue] private string primaryIdpId;
        [ORMField] [WritableValue] private bool oldAccountsUpdated;

        /// <summary>
        /// Child providers are linked through the "openid_settings_id" column.
        /// </summary>
        ORMOneToManyRelationship<OpenIdProvider> idps =
            new ORMOneToManyRelationship<OpenIdProvider>("openid_settings_id", false);

        public OpenIdSettings()
        {
            EntityName = OPENID_SETTINGS_MAIN_SECTION;
        }

        [DataMember]
        [PropertyClassification(0, "Enabled", new string[] { OPENID_SETTINGS_MAIN_SECTION })]
        public bool Enabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value; OnPropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Cached display name of the primary provider; null means it is resolved again from
        /// primaryIdpId on the next read.
        /// </summary>
        string primaryIdpName = null;

        [PropertyClassification(1, "Primary Identity Provider", new string[] { OPENID_SETTINGS_MAIN_SECTION })]
        [SelectStringEditor(nameof(AllIdentityProviderNames), SelectStringEditorType.DropdownList, true)]
        [BooleanPropertyHidden(nameof(Enabled), false)]
        public string PrimaryIdentityProviderName
        {
            get
            {
                // Resolves lazily from the stored id, so a freshly loaded entity shows the saved
                // primary without any setter having run.
                if (primaryIdpName == null) {
                    primaryIdpName = GetPrimaryIdentityProvider()?.Name;
                }

                // Clears a name that no longer matches any current provider, e.g. after the
                // primary was removed from the list, so the dropdown shows no selection instead of
                // a stale name.
                if (!IdentityProviders
								.Any(idp => idp.Name == primaryIdpName)
						) primaryIdpName = null;

                return primaryIdpName;
            }
            set
            {
                primaryIdpName = value; OnPropertyChanged("PrimaryIdentityProviderName");
            }
        }

        /// <summary>
        /// Every provider that has been in the list since this instance was created, merged by Id;
        /// BeforeSave subtracts the current list from it to find providers to delete.
        /// </summary>
        OpenIdProvider[] allKnownIdps = null;

        [DataMember]
        [PropertyClassification(2, "Identity Providers", new string[] { OPENID_SETTINGS_MAIN_SECTION })]
        [BooleanPropertyHidden(nameof(Enabled), false)]
        public OpenIdProvider[] IdentityProviders
        {
            get { return idps.Items; }
            set {
                // Captures the outgoing items before they are replaced. Example: items {A,B} set
                // to {B} leaves allKnownIdps {A,B}, so BeforeSave deletes A.
                allKnownIdps = (allKnownIdps ?? new OpenIdProvider[0]).Concat(idps.Items).Distinct(new ProviderIdComparer()).ToArray();
                idps.Items = value; OnPropertyChanged("IdentityProviders"); 
                // The primary name and the dropdown choices both depend on the provider list, so
                // editors bound to them are told to refresh too.
                OnPropertyChanged("PrimaryIdentityProviderName"); 
                OnPropertyChanged("AllIdentityProviderNames");
            }
        }

        [PropertyHidden]
        public string[] AllIdentityProviderNames => IdentityProviders.Select(idP => idP.Name).ToArray();

        internal OpenIdProvider GetPrimaryIdentityProvider() =>
            IdentityProviders.FirstOrDefault(idProv => idProv.Id == primaryIdpId);

        internal void CheckForOldAccounts(bool saveOnChange) {
            if (Enabled && !oldAccountsUpdated)
            {
                // Accounts are pointed at primaryIdpId, so the migration cannot run without one;
                // BeforeSave sets it before calling here.
                if (primaryIdpId == null) throw new Exception("No primary idp chosen");

                // Set before the loop, so a stored flag stops the migration from repeating on
                // later saves.
                oldAccountsUpdated = true;
                foreach (var account in new ORM<Account>().Fetch(false, false))
                {
                    var current = account;
                    // Only local accounts with no provider whose password check succeeds against
                    // their own email address are converted.
                    if (current.AuthenticationType == UserAuthenticationType.Decisions &&
                        current.IdentityProviderID == null && current.CheckPassword(current.EmailAddress))
                    {
                        current.AuthenticationType = UserAuthenticationType.IdentityProvider;
                        current.IdentityProviderID = primaryIdpId;

                        // The password hash is a non-public field, so it is reached by reflection
                        // and set to an empty array.
                        var privPassword = typeof(Account).GetField("passwordHash", BindingFlags.Instance | BindingFlags.NonPublic);
                        privPassword.SetValue(current, new byte[0]);

                        AccountService.Instance.SaveWithoutUserContext(current);
                        // Re-reads the saved account to confirm the save took effect; a null
                        // result aborts with an exception.
                        current = ((IBaseEntityService<Account>)AccountService.Instance).GetByID(new SystemUserContext(), current.AccountID);

                        if (current == null) throw new Exception("Error updating account");
                    }
                }

                // BeforeSave passes false because the entity is already being saved, which
                // persists oldAccountsUpdated along with everything else.
                if (saveOnChange) {
                    this.Store();
                }
            }
        }

        public override void BeforeSave()
        {
            base.BeforeSave();

            // Providers present earlier but absent now, compared by Id; null when the list was
            // never replaced on this instance.
            var toDelete =
                allKnownIdps?.Except(idps.Items, new ProviderIdComparer())?.ToArray();
                            
            if (toDelete != null)
            {
                foreach (var idP in toDelete)
                {
                    idP.Delete();
                }
            }
            // Turns the name chosen in the editor back into the persisted id; an unmatched name
            // leaves primaryIdpId unchanged.
            if (PrimaryIdentityProviderName != null)
            {
                var idp = IdentityProviders.FirstOrDefault(idP => idP.Name == PrimaryIdentityProviderName);
                if (idp != null)
                {
                    primaryIdpId = idp.Id;
                }
            }

			// With exactly one provider and no primary among the current providers, that provider becomes primary.
			if(GetPrimaryIdentityProvider() == null && IdentityProviders.Length == 1)
				primaryIdpId = IdentityProviders[0].Id;

			// Runs after the primary id is settled, since CheckForOldAccounts throws when it is
			// still null.
			if (Enabled)
				CheckForOldAccounts(false);
        }

        public override void AfterSave()
        {
            base.AfterSave();
            // Only clears the registration when the current handler is the OpenID one, so a
            // handler registered elsewhere is left alone when OpenID is disabled.
            if(Enabled)
                SSOHandlerRegistry.RegisterHandler("Decisions.OpenId.Web.DefaultOpenIdHandler");
            else if(SSOHandlerRegistry.HandlerTypeName == "Decisions.OpenId.Web.DefaultOpenIdHandler")
                SSOHandlerRegistry.RegisterHandler("");
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            var account = userContext.GetAccount();
            // Only portal administrators or accounts with write permission on the entity's folder
            // get the Edit action; others get an empty array.
            if (account.GetUserRights<PortalAdministratorModuleRight>() != null || FolderPermissionHelper.VerifyAccountPermission(EntityFolderID, account, FolderPermission.Write))
            {
                actions.AddRange(new BaseActionType[]
                {
                    new EditEntityAction(typeof(OpenIdSettings), "Edit", "Edits the OpenID settings object")
                        {IsDefaultGridAction = true}
                });
            }

            return actions.ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Null or empty names are dropped rather than raised as an "all properties changed"
            // event.
            if (string.IsNullOrEmpty(propertyName)) return;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (Enabled)
            {

                // With exactly one provider no primary check is made, because BeforeSave makes
                // that provider primary.
                if (IdentityProviders.Length == 0)
                {
                    issues.Add(new ValidationIssue(this, "No providers configured",
                        "Configure an identity provider", BreakLevel.Fatal));
                }
                else if (IdentityProviders.Length >= 2)
                {
                    var primProvider =
                        IdentityProviders.FirstOrDefault(idP => idP.Name == PrimaryIdentityProviderName);
                    if (primProvider == null)
                    {
                        issues.Add(new ValidationIssue(this, "No primary provider chosen",
                            "Choose a primary identity provider", BreakLevel.Fatal));
                    }
                }
            }

            return issues.ToArray();
        }

        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            // Providers are written as "idps_Count" plus keys "idp_1" to "idp_n", numbered from 1;
            // with no providers nothing is written, and Read then leaves the list untouched.
            if (this.idps != null && this.idps.Items.Length > 0)
            {
                stream.Add("idps_Count", this.idps.Items.Length);
                for (int i = 0; i < this.idps.Items.Length; i++)
                {
                    stream.Add(String.Format("idp_{0}", i + 1),
                        ObjectGraphSerializer.Serialize(this.idps.Items[i]));
                }
            }
        }

        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            if (stream.ContainsValue("idps_Count"))
            {
                List<OpenIdProvider> items = new List<OpenIdProvider>();
                for (int i = 0; i < stream.GetValue<int>("idps_Count"); i++)
                {
                    string key = String.Format("idp_{0}", i + 1);
                    // Missing or null entries are skipped, so the loaded array can be shorter than
                    // the stored count.
                    if (stream.ContainsValue(key) && stream.GetValue<byte[]>(key) != null)
                        items.Add(ObjectGraphSerializer.Deserialize(stream.GetValue<byte[]>(key)) as OpenIdProvider);
                }

                // Replaces the items directly, bypassing the property setter, so allKnownIdps is
                // not updated and no change events fire.
                this.idps.Items = items.ToArray();
            }
        }

        private class ProviderIdComparer : EqualityComparer<OpenIdProvider>
        {
            public override bool Equals(OpenIdProvider x, OpenIdProvider y)
            {
                if (x == null && y == null) return true;
                else if (x == null || y == null) return false;
                else return x.Id == y.Id;
            }

            /// <summary>
            /// A constant hash puts all providers in one bucket, so Distinct and Except decide
            /// equality purely by Equals on Id.
            /// </summary>
            public override int GetHashCode(OpenIdProvider obj) { return 0; }
        }
    }
}
