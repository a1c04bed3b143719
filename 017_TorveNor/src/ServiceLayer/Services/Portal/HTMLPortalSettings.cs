/*
 * Holds the persisted settings of the HTML portal: the page name prefix and suffix, the browser
 * compatibility check and the browser behavior. Each setting is a persisted field, exposed through
 * a property that is serialized and classified for editing. GetActions offers an edit action only
 * to accounts that can administrate. GetSettings reads the stored instance through the module
 * settings accessor. AfterSave raises two client events once the base save logic has run.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Portal
{
    [DataContract]
	[CategoryClassification(0, new[] { "Html Portal Settings" })]
    [CategoryClassification(1, new[] { "Configuration Options" })]
    public class HTMLPortalSettings : AbstractModuleSettings, IPlatformEvent, INotifyPropertyChanged
    {
        // These ORM fields are the persisted state, and each public property reads and writes one
        // of them directly.
        [ORMField]
        private string htmlPageNamePrefix;
		[ORMField]
		private string htmlPageNameSuffix;

        // Starting values for a new instance: the compatibility check is on and the browser
        // behavior is UseHTML.
        [ORMField]
        private Boolean checkBrowserCompatibility = true;
        [ORMField]
        private BrowserSilverlightBehavior browserSilverlightBehavior = BrowserSilverlightBehavior.UseHTML;
        
		public HTMLPortalSettings()
        {
            EntityName = "HTML Portal Settings";
        }

        [PropertyClassification(1, "Browser Behavior", new[] { "Html Portal Settings" })]
        [DataMember]
        public BrowserSilverlightBehavior BrowserSilverlightBehavior
        {
            get
            {
                return browserSilverlightBehavior;
            }

            set
            {
                browserSilverlightBehavior = value;
            }
        }

        [PropertyClassification(1, "Check Browser Compatibility", new[] { "Html Portal Settings" })]
        [DataMember]
        public Boolean CheckBrowserCompatibility
        {
            get
            {
                return checkBrowserCompatibility;
            }

            set
            {
                checkBrowserCompatibility = value;
            }
        }

        [PropertyClassification(0, "Prefix", new[] { "Configuration Options", "Html Pages" })]
		[DataMember]
		public string HtmlPageNamePrefix
		{
			get
			{
				return htmlPageNamePrefix;
			}

			set
			{
				htmlPageNamePrefix = value;
			}
		}

        [PropertyClassification(1, "Suffix", new[] { "Configuration Options", "Html Pages" })]
        [DataMember]
		public string HtmlPageNameSuffix
		{
			get
			{
				return htmlPageNameSuffix;
			}

			set
			{
				htmlPageNameSuffix = value;
			}
		}

		public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			Account account = userContext.GetAccount();
			// Gets the calling account's effective permission on this entity's folder, queried
			// under a SystemUserContext rather than the caller's context.
			FolderPermission permission = FolderService.Instance.GetAccountEffectivePermission(new SystemUserContext(), this.EntityFolderID, account.AccountID);
			// Any one of three conditions grants administration. The first is the CanAdministrate
			// bit in the permission flags; the mask test still passes when other flags are set
			// too. The second is a PortalAdministratorModuleRight on the account, and the third is
			// an administrator account.
			bool canAdministrate = (permission & FolderPermission.CanAdministrate) == FolderPermission.CanAdministrate ||
				account.GetUserRights<PortalAdministratorModuleRight>() != null ||
				account.IsAdministrator();	
			if (canAdministrate)
			{
				// The single edit action is marked as the default grid action.
				return new BaseActionType[] {
					new EditEntityAction(typeof(HTMLPortalSettings), "Edit", "Edit HTML Settings") { IsDefaultGridAction = true },
				};
			}
			else
			{
				// Accounts that cannot administrate get an empty array, not null.
				return new BaseActionType[] { };
			}
		}

		public static HTMLPortalSettings GetSettings()
		{
			return ModuleSettingsAccessor<HTMLPortalSettings>.GetSettings();
		}

        public override void AfterSave()
        {
            // The base save handling runs before either event is sent.
            base.AfterSave();
            // The instance-aware event is sent first, with a false flag, and then the general save
            // event; both carry this settings object.
            InstanceAwareClientEventHelper.SendEvent("HTML.PortalSettings.Save.FOR_INSTANCE", this, false);
            ClientEventsService.SendEvent("HTML.PortalSettings.Save", this);
		}

        public event PropertyChangedEventHandler PropertyChanged;

        // One overload forwards the given sender and args. The other builds the args from a
        // property name with this as sender. Both skip the call when there are no subscribers.
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, args);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
