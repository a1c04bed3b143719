using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ServiceCatalog;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Linq;

namespace TorveNor.Design.Form
{
	/// <summary>
	/// Page toolbox entries that place a Service Catalog button for a catalog item, found under
	/// the service catalog folders.
	/// </summary>
	public sealed class PageServiceCatalogElementFactory : PageButtonElementFactory
	{
		public PageServiceCatalogElementFactory(string rootFolderId)
			: base(rootFolderId)
		{
		}

		protected override string[] RootFolderName
		{
			get { return new[] { "Service Catalog" }; }
		}

		protected override string ButtonClassName
		{
			get { return "Welnotec.Components.Page.ActionButtons.ServiceCatalogButton, welnotec.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"; }
		}

		/// <summary>
		/// The catalogs are the sub folders of the root folder given at construction.
		/// </summary>
		protected override Folder[] GetFolders(string folderId)
		{
			return FolderService.Instance.GetSubFolders(UserContextHolder.GetCurrent(), string.IsNullOrWhiteSpace(folderId) ? RootFolderId : folderId);
		}

		/// <summary>
		/// Only the items the current user may use are listed, keyed under "catalogItemId".
		/// </summary>
		protected override Storage<string, DataPair[]>[] GetItems(Folder folder)
		{
			ServiceCatalogItem[] items = ServiceCatalogService.Instance.GetServiceCatalogItemsByFolderId(UserContextHolder.GetCurrent(), folder.FolderID) ?? new ServiceCatalogItem[0];
			return items.Where(i => i != null).Select(i => new Storage<string, DataPair[]>(i.EntityName, new[]
			{
				new DataPair("catalogItemId", i.ServiceCatalogId),
				new DataPair("catalogItemName", i.EntityName)
			})).ToArray();
		}
	}
}
