/*
 * Folder behavior for the shared images. Besides what the base system folder allows, it accepts
 * stored documents and adds an Upload Image action for accounts that hold add permission on the
 * folder.
 */
using System.Collections.Generic;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using StoredDocument = TorveNor.ServiceLayer.Services.Document.Document;

namespace TorveNor.ServiceLayer.Services.Image
{
	/// <summary>
	/// The folder of the shared images: its documents are the stored images that ImageService
	/// reads by folder, and accounts that may add to it can upload one.
	/// </summary>
	public class ImageFolder : SystemFolderBehavior
	{
		public override bool CanAddEntity(AbstractFolderEntity folderEntity)
		{
			return folderEntity is StoredDocument || base.CanAddEntity(folderEntity);
		}

		public override BaseActionType[] GetFolderActions(TorveNor.ServiceLayer.Services.Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
		{
			List<BaseActionType> proposed = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

			// Permission is read with a system context for the current account, and every CanAdd
			// bit must be set. Otherwise only the base actions are returned.
			if ((FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, UserContextHolder.GetCurrent().GetAccount().AccountID) & FolderPermission.CanAdd)
				== FolderPermission.CanAdd)
			{
				// Only the id is captured, so the upload callback later stores the file as a new
				// document in this folder without holding on to the Folder object.
				string folderId = folder.FolderID;
				proposed.Add(new GetFileAction("Upload Image", "Adds an image to this folder", null,
					(userContext, entityID, answer) => DocumentService.Instance.AddDocumentInFolder(userContext, new StoredDocument { EntityFolderID = folderId }, answer),
					"Upload Image", "Image", true, null) { DisplayType = ActionDisplayType.Primary });
			}
			return proposed.ToArray();
		}
	}
}
