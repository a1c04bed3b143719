/*
 * Holds the stored license-request settings and shows them as an editable settings page. The ORM
 * fields back properties that raise PropertyChanged, and most fields are tied to RequestLicense
 * for visibility. AutoLicenseCheckThreadJob reads these stored settings, calls AreSettingsValid
 * before any request, and matches LicenseType against the installed license. GetActions offers
 * administrators check, forced-request and release commands that call back into that job and into
 * the license policy. GetValidationIssues reports the same three required fields that
 * AreSettingsValid tests.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using TorveNor;
using TorveNor.Annotations;
using TorveNor.Utilities;
using TorveNor.Utilities.LicenseRequest;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.LicensingCore;

namespace TorveNor.ServiceLayer.Services.Portal
{
    [ORMEntity]
    public class LicenseServerSettings : AbstractModuleSettings, INotifyPropertyChanged, IValidationSource
    {
        public LicenseServerSettings()
        {
            // Default display name given to every new settings instance.
            EntityName = "Licensing Settings";
        }

        #region ORM Fields

        /// <summary>
        /// requestMultiTenant starts false and the other fields take their type defaults, so a
        /// fresh instance has requests turned off.
        /// </summary>
        [ORMField]
        private bool requestLicense;

        [ORMField]
        private bool requestMultiTenant = false;

        [ORMField]
        private LicenseServerType licenseType;

        [ORMField]
        private string licenseCompanyName;

        [ORMField]
        private string licenseCompanyId;

        [ORMField]
        private string licenseContactEmail;

        [ORMField]
        private string licenseContactPhone;

        #endregion

        #region Properties


        /// <summary>
        /// Fixed explanatory text for the editor. The empty setter discards any assigned value, and
        /// no field stores it.
        /// </summary>
        [ReadonlyEditor]
        [PropertyClassification(0, "Note", new string[] { "Settings" })]
        public string Note
        {
            get { return "Checking this setting allows your Examplesoft installation to automatically request a license.  If you do not know what settings to use for any of the options on this page, please contact support@examplesoft.example."; }
            set { }
        }

        [PropertyClassification(1, "Allow License Requests", new string[] { "Settings" })]
        public bool RequestLicense
        {
            get { return requestLicense; }
            set
            {
                requestLicense = value;
                OnPropertyChanged(nameof(RequestLicense));
            }
        }

        /// <summary>
        /// Its visibility is tied to RequestLicense by the attribute. The value is compared with
        /// the installed product family by IsLicenseMatch, where an unmapped value always counts as
        /// a mismatch.
        /// </summary>
        [PropertyHiddenByValue(nameof(RequestLicense), false)]
        [PropertyClassification(3, "License Server Type", new string[] { "Settings" })]
        public LicenseServerType LicenseType
        {
            get { return licenseType; }
            set
            {
                licenseType = value;
                OnPropertyChanged(nameof(LicenseType));
            }
        }

        /// <summary>
        /// Read from the global settings on every access; used here only as the target of a
        /// visibility attribute on RequestMultiTenant.
        /// </summary>
        bool IsMultiTenantServer => Settings.GetSettings().IsMultiTenantServer;

        [PropertyHiddenByValue(nameof(IsMultiTenantServer), true)]
        [PropertyHiddenByValue(nameof(RequestLicense), false)]
        [PropertyClassification(4, "Multi Tenant License", new string[] { "Settings" })]
        public bool RequestMultiTenant
        {
            get { return requestMultiTenant; }
            set
            {
                requestMultiTenant = value;
                OnPropertyChanged(nameof(RequestMultiTenant));
            }
        }


        /// <summary>
        /// Like Note, this is fixed text whose setter ignores assignments.
        /// </summary>
        [PropertyHiddenByValue(nameof(RequestLicense), false)]
        [ReadonlyEditor]
        [PropertyClassification(5, "Id Information", new string[] { "Settings" })]
        public string Note2
        {
            get { return "This Company Id should come from your welcome email and must match your Company Id on file with Examplesoft."; }
            set { }
        }

        /// <summary>
        /// Required by both validation methods. When it is empty, GetEntityDescription returns the
        /// setup message instead of license data.
        /// </summary>
        [PropertyHiddenByValue(nameof(RequestLicense), false)]

        [PropertyClassification(6, "Licensed Company Id", new string[] { "Settings" })]
        public string LicenseCompanyId
        {
            get { return licenseCompanyId; }
            set
            {
                licenseCompanyId = value;
                OnPropertyChanged(nameof(LicenseCompanyId));
            }
        }


        [PropertyHiddenByValue(nameof(RequestLicense), false)]
        [PropertyClassification(8, "Licensed Company Name", new string[] { "Settings" })]
        public string LicenseCompanyName
        {
            get { return licenseCompanyName; }
            set
            {
                licenseCompanyName = value;
                OnPropertyChanged(nameof(LicenseCompanyName));
            }
        }

        [PropertyHiddenByValue(nameof(RequestLicense), false)]
        [PropertyClassification(11, "Email Contact for License", new string[] { "Settings" })]
        public string LicenseContactEmail
        {
            get { return licenseContactEmail; }
            set
            {
                licenseContactEmail = value;
                OnPropertyChanged(nameof(LicenseContactEmail));
            }
        }

        /// <summary>
        /// Optional: neither validation method checks the phone number.
        /// </summary>
        [PropertyHiddenByValue(nameof(RequestLicense), false)]
        [PropertyClassification(14, "License Contact Phone", new string[] { "Settings" })]
        public string LicenseContactPhone
        {
            get { return licenseContactPhone; }
            set
            {
                licenseContactPhone = value;
                OnPropertyChanged(nameof(LicenseContactPhone));
            }
        }


        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass the property name explicitly, and [CallerMemberName] fills it in only
        /// when a caller omits it. With no subscribers, the null-conditional call does nothing.
        /// </summary>
        [NotifyPropertyChangedInvocator]

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)

        {

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the actions that the current user is allowed to take on this settings
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="types"></param>
        /// <returns></returns>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            Account account = userContext.GetAccount();
            // Admin rights come from any of three sources: the CanAdministrate bits in the
            // account's effective folder permission (looked up under a system context), the portal
            // administrator module right, or the account's administrator flag. The mask test needs
            // every bit of CanAdministrate set. A user with none of the three gets an empty array.
            FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), EntityFolderID, account.AccountID);
            bool canAdmin = (((int)permission & (int)FolderPermission.CanAdministrate) == (int)FolderPermission.CanAdministrate || account.GetUserRights<PortalAdministratorModuleRight>() != null || account.IsAdministrator());

            var actions = new List<BaseActionType>();

            if (canAdmin)
            {
                actions.Add(new EditEntityAction(this.GetType(), "Edit Licensing Settings", null));
                // The license text is computed when the actions are built, so it shows the policy
                // as it was at that moment.
                actions.Add(new DisplayStringAction("Display License Data", null, CurrentLicenseData(), false));
                if (requestLicense)
                {
                    // Check For License respects the already-asked flag, so after the first
                    // request it only posts the skip notice. Force Request Now appears once that
                    // flag is set and bypasses it.
                    actions.Add(new SimpleAction("Check For License", null, () => AutoLicenseCheckThreadJob.RequestLicense(true)));
                    if (AutoLicenseCheckThreadJob.askedForLicense)
                    {
                        actions.Add(new SimpleAction("Force Request Now", null, () => AutoLicenseCheckThreadJob.RequestLicense(false)));
                    }
                }
                // Release is not offered when the installed license belongs to the Personal
                // family.
                if (LicensePolicyRegistry.GetLicensePolicy().GetProductFamily() != ProductFamily.Personal)
                    actions.Add(new SimpleAction("Release License",
                                                 "Releases the current license that is registered.",
                                                 ReleaseLicenseViaPolicy));
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Ignores both parameters and releases through the current license policy. The
        /// confirmation goes to the current user context, if there is one, whenever ReleaseLicense
        /// returns without throwing.
        /// </summary>
        private void ReleaseLicenseViaPolicy(AbstractUserContext userContext, string entityID)
        {
            LicensePolicyRegistry.GetLicensePolicy()
                                   .ReleaseLicense();

            if (UserContextHolder.GetCurrent() != null)
            {
                NotificationService.Instance.SendPopupNotificationToAccount(
                    UserContextHolder.GetCurrent(),
                    UserContextHolder.GetCurrent()
                                       .GetAccount()
                                       .AccountID, UserIdentifierType.AccountID,
                    new NotificationMessage("Release License", "License released successfully."));
            }
        }

        /// <summary>
        /// Text form of the current license policy, used by both the display action and the entity
        /// description.
        /// </summary>
        private string CurrentLicenseData()
        {
            ILicensePolicy policy = LicensePolicyRegistry.GetLicensePolicy();

            return policy.ToString();
        }

        /// <summary>
        /// Gets what the setting is used for
        /// </summary>
        /// <returns></returns>
        public override string GetEntityDescription()
        {
            // A blank company id is taken as the sign that licensing was never set up.
            if (string.IsNullOrEmpty(LicenseCompanyId))
            {
                return "License Request Settings have not been configured.  Please contact support@examplesoft.example for help.";
            }

            return CurrentLicenseData();
        }

        public ValidationIssue[] GetValidationIssues()
        {
            // With requests disabled nothing is required, so an empty array is returned rather
            // than null.
            if (!RequestLicense)
            {
                return new ValidationIssue[] { }; // no validation issues
            }
            else
            {
                // Each missing field adds one Fatal issue named after its property. For example, a
                // blank company id and a blank email with the name filled in give two issues.
                List<ValidationIssue> issues = new List<ValidationIssue>();

                // if any of the required settings are not present, show an issue
                if (string.IsNullOrEmpty(LicenseCompanyId))
                {
                    issues.Add(new ValidationIssue(this, "You should have received a Company Id in your Welcome email.  Please contact sales or support for the right value to enter here.", "Company Id is Required", BreakLevel.Fatal, nameof(LicenseCompanyId)));
                }

                if (string.IsNullOrEmpty(LicenseCompanyName))
                {
                    issues.Add(new ValidationIssue(this, "This name must match the Company Name on file with support.  You should have received a Welcome email with this name in it.  Please contact sales or support if you need to confirm the correct value.", "Licensed Customer Name is Required", BreakLevel.Fatal, nameof(LicenseCompanyName)));
                }

                if (string.IsNullOrEmpty(LicenseContactEmail))
                {
                    issues.Add(new ValidationIssue(this, "License request status will be sent to this address, please provide a valid email", "Email Address Required", BreakLevel.Fatal, nameof(LicenseContactEmail)));
                }

                return issues.ToArray();
            }
        }

        /// <summary>
        /// Checks the same three fields as GetValidationIssues, but on the backing fields and
        /// regardless of RequestLicense. GetAndInstallLicense checks RequestLicense before it calls
        /// this.
        /// </summary>
        public bool AreSettingsValid()
        {
            return (!string.IsNullOrEmpty(licenseCompanyId) &&
                !string.IsNullOrEmpty(licenseCompanyName) &&
                !string.IsNullOrEmpty(licenseContactEmail));
        }

        #endregion
    }
}
