using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Linq;

namespace TorveNor.Design.Form
{
	/// <summary>
	/// Page toolbox entries that place a Run Folder Action button for one of the actions a folder
	/// offers.
	/// </summary>
	public sealed class PageActionElementFactory : PageButtonElementFactory
	{
		/// <summary>
		/// A null root folder id starts at the root folders.
		/// </summary>
		public PageActionElementFactory(string rootFolderId)
			: base(rootFolderId)
		{
		}

		protected override string[] RootFolderName
		{
			get { return new[] { "Folder Actions" }; }
		}

		protected override string ButtonClassName
		{
			get { return "Welnotec.Components.Page.ActionButtons.RunFolderActionButton, welnotec.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"; }
		}

		protected override Folder[] GetFolders(string folderId)
		{
			return string.IsNullOrWhiteSpace(folderId) ? FolderService.Instance.GetRootFolders(UserContextHolder.GetCurrent()) : FolderService.Instance.GetSubFolders(UserContextHolder.GetCurrent(), folderId);
		}

		/// <summary>
		/// The actions are those the folder offers to the portal, keyed by their unique name under
		/// "actionUniqueName" together with the folder.
		/// </summary>
		protected override Storage<string, DataPair[]>[] GetItems(Folder folder)
		{
			BaseActionType[] actions = FolderService.Instance.GetActionsForAnyEntity(UserContextHolder.GetCurrent(), new[] { EntityActionType.Mvc }, typeof(Folder).FullName, folder.FolderID) ?? new BaseActionType[0];
			return actions.Where(a => a != null && !string.IsNullOrEmpty(a.ActionUniqueName)).Select(a => new Storage<string, DataPair[]>(string.Format("ACTION: {0}", a.Name), new[]
			{
				new DataPair("actionUniqueName", a.ActionUniqueName),
				new DataPair("actionName", a.Name),
				new DataPair("folderId", folder.FolderID),
				new DataPair("folderName", folder.EntityName),
				new DataPair("folderPath", folder.FullPath)
			})).ToArray();
		}
	}
}
