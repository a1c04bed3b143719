/*
 * Upgrade initializer that sets the show-actions-on-header option to true for the base, container,
 * child and chromeless silver part kinds, then saves the portal settings.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using System;

namespace RenroNix.BootInitializers
{
	public class UpdatePortalSettingToShowActionHeader : IBootInitializable, IInitializeUpgrade
	{
		public void Initialize()
		{
			// All four flags are set on the object GetSettings returns, overriding any stored
			// value, and SaveSettings is called only after the last assignment.
			PortalSettings portalSettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
			portalSettings.SilverPartBaseShowActionsOnHeader = true;
			portalSettings.SilverPartContainerShowActionsOnHeader = true;
			portalSettings.SilverPartChildShowActionsOnHeader = true;
			portalSettings.SilverPartChromelessShowActionsOnHeader = true;
			ModuleSettingsAccessor<PortalSettings>.SaveSettings();
		}

		public int Ordinal
		{
			get
			{
				return 1500;
			}
		}

		public InitializableHost[] Environments
		{
			get
			{
				return new InitializableHost[]
				{
					InitializableHost.Unmanaged,
					InitializableHost.Control,
					InitializableHost.User
				};
			}
		}

		public InitializablePhase Phase
		{
			get
			{
				return InitializablePhase.ImportComplete;
			}
		}

		public string Name
		{
			get
			{
				return "Update PortalSetting To ShowActionHeader";
			}
		}

		public Version OnlyRunIfUpgradingFrom
		{
			get
			{
				return new Version("3.5.0.28255");
			}
		}
	}
}
