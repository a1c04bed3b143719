/*
 * Upgrade initializer that rewrites the portal confirmation page location when it still refers to
 * ConfirmAccount.aspx, then saves the settings.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using System;

namespace RenroNix.BootInitializers
{
	public class UpdatePortalSettingsConfirmationPage : IBootInitializable, IInitializeUpgrade
	{
		public void Initialize()
		{
			string currentConfirmationPageLocation = ModuleSettingsAccessor<PortalSettings>.GetSettings().ConfirmationPageLocation;

			// Contains is ordinal and case-sensitive. "/portal/ConfirmAccount.aspx" is replaced as
			// a whole, prefix included, while "/confirmaccount.aspx" is left alone. A null
			// location throws here. Settings are saved only when a change is made.
			if (currentConfirmationPageLocation.Contains("/ConfirmAccount.aspx"))
			{
				currentConfirmationPageLocation = "/Account/ConfirmAccount";
				ModuleSettingsAccessor<PortalSettings>.GetSettings().ConfirmationPageLocation = currentConfirmationPageLocation;
				ModuleSettingsAccessor<PortalSettings>.SaveSettings();
			}
		}

		public int Ordinal
		{
			get
			{
				return 960;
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
				return "Update Portal Settings Confirmation Page Location";
			}
		}

		public Version OnlyRunIfUpgradingFrom
		{
			get
			{
				return new Version("7.1.0.66971");
			}
		}
	}
}
