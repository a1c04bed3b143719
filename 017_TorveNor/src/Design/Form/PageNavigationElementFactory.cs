using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Form
{
	/// <summary>
	/// Page toolbox entries that place a Navigate button: to a folder, or to one of the pages of
	/// that folder.
	/// </summary>
	public sealed class PageNavigationElementFactory : PageButtonElementFactory
	{
		/// <summary>
		/// A null root folder id starts at the root folders.
		/// </summary>
		public PageNavigationElementFactory(string rootFolderId)
			: base(rootFolderId)
		{
		}

		protected override string[] RootFolderName
		{
			get { return new[] { "Navigation" }; }
		}

		protected override string ButtonClassName
		{
			get { return "Welnotec.Components.Page.ActionButtons.NavigateButton, welnotec.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"; }
		}

		protected override Folder[] GetFolders(string folderId)
		{
			return string.IsNullOrWhiteSpace(folderId) ? FolderService.Instance.GetRootFolders(UserContextHolder.GetCurrent()) : FolderService.Instance.GetSubFolders(UserContextHolder.GetCurrent(), folderId);
		}

		/// <summary>
		/// The folder itself comes first, then each of its pages by order; "pageName" stays empty
		/// for the folder.
		/// </summary>
		protected override Storage<string, DataPair[]>[] GetItems(Folder folder)
		{
			List<Storage<string, DataPair[]>> items = new List<Storage<string, DataPair[]>>();
			items.Add(new Storage<string, DataPair[]>("[Folder]", CreateData(folder, string.Empty)));
			PageData[] pages = Folder.GetEntitiesInFolder<PageData>(folder.FolderID) ?? new PageData[0];
			foreach (PageData page in pages.Where(p => p != null).OrderBy(p => p.Order))
			{
				items.Add(new Storage<string, DataPair[]>(string.Format("PAGE: {0}", page.EntityName), CreateData(folder, page.EntityName)));
			}
			return items.ToArray();
		}

		private static DataPair[] CreateData(Folder folder, string pageName)
		{
			return new[]
			{
				new DataPair("folderId", folder.FolderID),
				new DataPair("folderName", folder.EntityName),
				new DataPair("folderPath", folder.FullPath),
				new DataPair("pageName", pageName)
			};
		}
	}
}
