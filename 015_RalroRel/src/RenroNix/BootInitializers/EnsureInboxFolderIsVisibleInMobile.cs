/*
 * On upgrade from below 5.0.0.50278, saves the Inbox folder as a global favorite during
 * ApplicationBoot.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace RenroNix.BootInitializers
{
	public class EnsureInboxFolderIsVisibleInMobile : IBootInitializable, IInitializeUpgrade
	{
		public InitializableHost[] Environments
		{
			get { return new InitializableHost[] { InitializableHost.Unmanaged, InitializableHost.User, InitializableHost.Control }; }
		}

		public string Name
		{
			get { return "Make Inbox folder visible in mobile."; }
		}

		public Version OnlyRunIfUpgradingFrom
		{
			// BaseInstance checks this with a strict less-than, so instances upgrading from this
			// version or a later one skip the step.
			get { return new Version("5.0.0.50278"); }
		}

		public int Ordinal
		{
			get
			{
				// 1001 runs it before the JSON folder cleanup at 1500 in the same phase.
				return 1001;
			}
		}

		public InitializablePhase Phase
		{
			get { return InitializablePhase.ApplicationBoot; }
		}

		public void Initialize()
		{
			FavoritesManager.SaveAsGlobalFavorite(FavoriteReferenceType.Folder, "INBOX_FOLDER_ID", "Inbox", null, null, 0, true);
		}
	}
}
