/*
 * Holds the Amazon EC2 connection settings as a persisted, serializable entity: either a region or
 * an explicit service URL, plus an access key pair. Attributes drive how the property editor
 * groups, orders and hides the fields. The credential and URL setters raise change notifications,
 * and validation flags a missing URL when one is required. GetServiceURL resolves the endpoint
 * that is in effect, and GetActions offers an edit action only to accounts with enough authority.
 */
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;
using System.ComponentModel;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.AmazonCloud.EC2
{
    [ORMEntity("amazon_EC2_portal_settings", OldName = "module_settings_amazon_EC_2_portal_settings", OldNameWasDefault = false)]
    [DataContract]
    [CategoryClassification(0, "Connection Settings")]
    [CategoryClassification(1, "Security Credentials")]
    [ValidationRules]
    public class AmazonEC2PortalSettings : AbstractModuleSettings, IInitializable, INotifyPropertyChanged, IValidationSource
    {
        [ORMField]
        private string keyName;
        [ORMField]
        private string secretKeyName;
        [ORMField]
        private bool specifyServiceURL;
        [ORMField]
        private string specifiedServiceURL;
        [ORMField]
        private AmazonEC2RegionEnum region = AmazonEC2RegionEnum.USEastNVirginia;

        public AmazonEC2PortalSettings()
        {
            this.EntityName = "Amazon WebServices Settings";
        }

        [DataMember]
        [PropertyClassification(new string[]
        {
            "Settings"
        }, "Select Region", 0)]
        [PropertyHiddenByValue("SpecifyServiceURL", true, true)]
        public AmazonEC2RegionEnum Region
        {
            get
            {
                return this.region;
            }
            set
            {
                this.region = value;
            }
        }

        [DataMember]
        [PropertyClassification(new string[]
        {
            "Settings"
        }, "Specify Service URL", 1)]
        public bool SpecifyServiceURL
        {
            get
            {
                return this.specifyServiceURL;
            }
            set
            {
                this.specifyServiceURL = value;
                // Raised after the field is stored, so handlers that read the property see the new
                // value.
                this.OnPropertyChanged("SpecifyServiceURL");
            }
        }
        [DataMember]
        [PropertyHiddenByValue("SpecifyServiceURL", false, true)]
        [PropertyClassification(new string[] { "Settings" }, "Service URL", 2)]
        public string SpecifiedServiceURL
        {
            get
            {
                return this.specifiedServiceURL;
            }
            set
            {
                this.specifiedServiceURL = value;
                this.OnPropertyChanged("SpecifiedServiceURL");
            }
        }
        [DataMember]
        [PropertyClassification(new string[] { "Security Credentials" }, "Access Key ID", 3)]
        [RequiredProperty("Secrete Access Key ID is required")]
        public string KeyName
        {
            get
            {
                return this.keyName;
            }
            set
            {
                this.keyName = value;
                this.OnPropertyChanged("KeyName");
            }
        }
        [DataMember]
        [PropertyClassification(new string[] { "Security Credentials" }, "Secret Access Key", 4)]
        [RequiredProperty("Secrete Access Key is required")]
        public string SecretKeyName
        {
            get
            {
                return this.secretKeyName;
            }
            set
            {
                this.secretKeyName = value;
                this.OnPropertyChanged("SecretKeyName");
            }
        }

        public string GetServiceURL()
        {
            // The explicit URL wins whenever the flag is set, even if it is empty;
            // GetValidationIssues reports that case. Otherwise the URL is looked up from Region,
            // so with the flag off the default region's URL is returned.
            return SpecifyServiceURL ? SpecifiedServiceURL : AmazonEC2Service.GetServiceURLByRegion(Region);
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {   
            Account account = userContext.GetAccount();
            // The permission is read under a system context, for this entity's folder and the
            // caller's account.
            FolderPermission permission = FolderService.Instance.GetAccountEffectivePermission(new SystemUserContext(), this.EntityFolderID, account.AccountID);

            // Authority needs any one of three things: bit 64 set in the permission flags, a
            // PortalAdministratorModuleRight on the account, or an administrator account. For
            // example, a permission value of 65 passes and 63 fails unless one of the other two
            // holds.
            bool hasAuthority = (64 == (64 & (int)permission) || account.GetUserRights<PortalAdministratorModuleRight>() != null)
                                || account.IsAdministrator();
            
            // Callers without authority get an empty array rather than null.
            return hasAuthority
                     ? new BaseActionType[]
                       {
                           new Actions.Common.EditEntityAction(typeof (AmazonEC2PortalSettings), "Edit Amazon Cloud Settings",
                                                          "Edits the Amazon settings object")
                           {
                               IsDefaultGridAction = true
                           }
                       }
                     : new BaseActionType[0];
        }
        public void Initialize()
        {
            // Calls the settings accessor for this type and discards the result, so any effect
            // comes from the accessor itself.
            ModuleSettingsAccessor<AmazonEC2PortalSettings>.GetSettings();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The check skips raising the event when there are no subscribers.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();
            // A whitespace-only URL counts as missing. The only issue is fatal and tied to
            // SpecifiedServiceURL, and an empty array means the settings are valid.
            if (SpecifyServiceURL && string.IsNullOrWhiteSpace(SpecifiedServiceURL))
                issues.Add(new ValidationIssue(this, "Service URL must be specified", "Service URL is not specified", BreakLevel.Fatal, "SpecifiedServiceURL"));
            return issues.ToArray();
        }

    }
}
