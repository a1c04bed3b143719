/*
 * On upgrade, deletes the empty direct subfolders of the fixed Json Data Structures designer
 * folder, using a new system user context for every folder call.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;

namespace RenroNix.BootInitializers
{
	public class CleanupJSONDataStructureFolders : IBootInitializable, IInitializeUpgrade
	{
		public void Initialize()
		{
			//Delete all the old JSON Datastructures folder structure, if the is empty.
			Folder jsonDataStructureFoldersFolder = FolderService.Instance.GetFolderByPath(new SystemUserContext(), "System/Designers/Data Structures/Json Data Structures");
			// If the path doesn't resolve to a folder, nothing is deleted.
			if (jsonDataStructureFoldersFolder != null)
			{
				foreach (Folder f in FolderService.Instance.GetSubFolders(new SystemUserContext(),jsonDataStructureFoldersFolder.FolderID))
				{
					// Only subfolders with no entities are deleted; the parent folder itself is
					// kept.
					if (f.AllFolderEntities.IsEmpty())
					{
						FolderService.Instance.DeleteFolder(new SystemUserContext(), f.FolderID, false);
					}
				}
			}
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
			get { return new InitializableHost[] { InitializableHost.Unmanaged, InitializableHost.User, InitializableHost.Control }; }
		}

		public InitializablePhase Phase
		{
			get { return InitializablePhase.ApplicationBoot; }
		}

		public string Name
		{
			get { return "Cleanup Old Json Datastructure Folders"; }
		}

		public Version OnlyRunIfUpgradingFrom
		{
			// BaseInstance runs the step only when the upgrade-from version is lower, e.g.
			// 3.5.0.24000 runs it and 3.5.0.24348 skips it.
			get { return new Version("3.5.0.24348"); }
		}
	}
}
