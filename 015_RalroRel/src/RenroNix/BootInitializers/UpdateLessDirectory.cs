/*
 * Upgrade step run at system boot that backs up a stored LESS styles zip and deletes CSS files.
 * Initialize fetches the zip from the designer repository for the configured server and writes its
 * bytes into the LESS backup directory. It then removes the resource from the Trunk branch unless
 * it is already marked deleted. Last, it deletes every .css file in the theme style directory.
 * GetServerName supplies the server name for each repository call.
 */
using System;
using System.IO;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using Decisions.DesignerRepository;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Theme;
using Decisions.DesignerRepository.Actions;

namespace RenroNix.BootInitializers
{
	internal class UpdateLessDirectory : IBootInitializable, IInitializeUpgrade
	{
		public Version OnlyRunIfUpgradingFrom => new Version("7.0.0.66862");

		public InitializableHost[] Environments => new InitializableHost[] { InitializableHost.Unmanaged, InitializableHost.User };

		public InitializablePhase Phase => InitializablePhase.SystemBoot;

		public string Name => "Backing up custom LESS files";

		public int Ordinal => 1090;

		public void Initialize()
		{
			AbstractUserContext currentUserContext = new SystemUserContext();
			ServerFileData serverFile = BaseDesignerRepositoryService.Instance.GetServerFile(currentUserContext, GetServerName(), "LessStyles.zip");
			// With no stored zip there is nothing to back up, but the CSS cleanup below still
			// runs.
			if (serverFile != null)
			{
				// Save existing file to Backup Folder					
				Directory.CreateDirectory(LessFileUtilities.LessResourceBackupDirectory);
				// CreateDirectory does nothing if the folder exists, and WriteAllBytes overwrites
				// an earlier backup with the same file name.
				File.WriteAllBytes(Path.Combine(LessFileUtilities.LessResourceBackupDirectory, serverFile.FileName), serverFile.Contents);


				// Ensure we're not saving a deleted resource
				ServerModuleInfoFile serverFileInfo = BaseDesignerRepositoryService.Instance.GetServerFileInfo(currentUserContext, GetServerName(), "LessStyles.zip");
				// The resource's folder id is looked up from the file info's Id and TypeName. Both
				// the deleted check and the branch delete act on that folder id.
				string styleFolderId = BaseDesignerRepositoryService.Instance.GetResourceFolderId(currentUserContext, GetServerName(), serverFileInfo.Id, serverFileInfo.TypeName);
				if (!DesignerRepositoryActionsService.Instance.IsResourceDeleted(currentUserContext, styleFolderId))
				{
					//Delete Backup from designer if not dereferenced 
					DesignerRepositoryActionsService.Instance.DeleteResourceFromBranches(currentUserContext, styleFolderId, new string[] { "Trunk" });
				}
			}

			// GetFiles searches only the top folder and throws if the style directory does not
			// exist. When no file matches it returns an empty array, not null.
			string[] cssFiles = Directory.GetFiles(ThemeService.StyleFileDirectory, "*.css");
			if (cssFiles != null)
			{
				foreach (string file in cssFiles)
				{
					File.Delete(file);
				}
			}
		}

		private string GetServerName()
		{
			string serverName = Settings.GetSettings().ServerName;
			// A null or empty setting falls back to the fixed name; a whitespace-only name is
			// kept.
			if (string.IsNullOrEmpty(serverName))
			{
				serverName = "Local Server";
			}

			return serverName;
		}
	}
}
