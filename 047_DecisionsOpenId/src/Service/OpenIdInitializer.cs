/*
 * At startup, creates an "OpenID" subfolder under a fixed system folder id unless one with that
 * name already exists there.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.OpenId.Service
{
	public class OpenIdInitializer : IInitializable
	{
		private const string SystemFolderId = "40f1522a-a028-47b9-a1d5-6e58c0a1ee35";

		public void Initialize()
		{
			if (!FolderService.Instance.ExistsFolderByParentIDAndName(new SystemUserContext(), SystemFolderId, "OpenID"))
			{
				FolderService.Instance.CreateSubFolder(new SystemUserContext(), null, "OpenID", typeof(DefaultFolderBehavior).FullName, SystemFolderId);
			}
		}
	}
}
