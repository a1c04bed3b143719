/*
 * Upgrade initializer that overwrites the portal help URL with a fixed address and saves the
 * settings, whatever value was stored before.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using System;

namespace RenroNix.BootInitializers
{
	public class UpdatePortalSettingsHelpUrl : IBootInitializable, IInitializeUpgrade
	{
		public void Initialize()
		{
			// The value is set on the object GetSettings returns, and SaveSettings is called
			// afterwards to write it.
			ModuleSettingsAccessor<PortalSettings>.GetSettings().HelpURL = "http://documentation.product.example";
			ModuleSettingsAccessor<PortalSettings>.SaveSettings();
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
				return "Update Portal Settings Help Url";
			}
		}

		public Version OnlyRunIfUpgradingFrom
		{
			get
			{
				return new Version("3.0.0.15923");
			}
		}
	}
}
