using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.StepFactories;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Form
{
	/// <summary>
	/// Offers the entities of a folder tree (reports, folders, folder actions, catalog items,
	/// flows) as page buttons. Each entity is presented as a pseudo-folder under its folder, and
	/// its entries place the button as an action button, a link or an image button.
	/// </summary>
	public abstract class PageButtonElementFactory : AbstractORMEntityFactory<Folder>, IFormElementFactory
	{
		/// <summary>
		/// Marks ids that refer to an entity rather than a folder.
		/// </summary>
		private const string ITEM_PREFIX = "_item:";

		/// <summary>
		/// Configuration of each entity listed so far, by its pseudo-folder id.
		/// </summary>
		private Dictionary<string, DataPair[]> cachedItems = new Dictionary<string, DataPair[]>();

		protected PageButtonElementFactory(string rootFolderId)
			: base(rootFolderId, false, false, false) { }

		/// <summary>
		/// Assembly-qualified name of the button the entries place.
		/// </summary>
		protected abstract string ButtonClassName { get; }

		/// <summary>
		/// Sub folders of folderId to offer; a blank id means the root.
		/// </summary>
		protected abstract Folder[] GetFolders(string folderId);

		/// <summary>
		/// Entities of the folder, each as its display name and the data the button is configured
		/// with. The name and the first pair of the data tell the entities of a folder apart.
		/// </summary>
		protected abstract Storage<string, DataPair[]>[] GetItems(Folder folder);

		public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId) { return null; }
		public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo) { throw new NotSupportedException(); }
		protected override FlowStepToolboxInformation[] GetInfoForEntity(Folder entity, string[] nodes, string designerEntityId) { return null; }

		/// <summary>
		/// An entity pseudo-folder has no children. The root lists folders only; a folder lists its
		/// sub folders, then its entities.
		/// </summary>
		protected override Storage<string, string>[] GetSubFolders(string folderId)
		{
			if (folderId != null && folderId.StartsWith(ITEM_PREFIX))
			{
				return new Storage<string, string>[0];
			}
			IEnumerable<Storage<string, string>> folders =
				from f in GetFolders(folderId) ?? new Folder[0]
				where f != null && f.ShowInTree && !f.Hidden
				select new Storage<string, string>(f.EntityName, f.FolderID);
			if (string.IsNullOrWhiteSpace(folderId))
				return folders.ToArray();

			Folder folder = FolderService.Instance.GetByID(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), folderId);
			if (folder == null)
				return folders.ToArray();

			List<Storage<string, string>> items = new List<Storage<string, string>>();
			foreach (Storage<string, DataPair[]> item in GetItems(folder) ?? new Storage<string, DataPair[]>[0])
			{
				string itemId = string.Format("{0}{1}/{2}/{3}", ITEM_PREFIX, folderId, item.First, item.Second[0].GetValue<string>());
				cachedItems[itemId] = item.Second;
				items.Add(new Storage<string, string>(item.First, itemId));
			}
			return folders.Concat(items).ToArray();
		}

		public string[] GetCategories(string[] nodes, string currentFolderId)
		{
			if (nodes == null || nodes.Length == 0)
			{
				return base.GetRootCategories(string.Empty, currentFolderId);
			}
			return base.GetSubCategories(nodes, string.Empty, currentFolderId);
		}

		/// <summary>
		/// Only entity nodes listed by a category lookup produce items: the button as action
		/// button, as link and as image button, told apart by "linkType".
		/// </summary>
		public FormToolboxInformation[] GetStepsInformation(string[] nodes, string currentFolderId)
		{
			string itemId = nodes != null && this.cachedFolderIds.ContainsKey(nodes) ? this.cachedFolderIds[nodes] : null;
			if (string.IsNullOrWhiteSpace(itemId) || !cachedItems.ContainsKey(itemId))
			{
				return new FormToolboxInformation[0];
			}
			string path = string.Join(".", nodes);
			var imageInfo = FormToolboxImageInfo.GetFormControlImageInfo(ButtonClassName);
			return new FormToolboxInformation[]
			{
				CreateLink("As Button", "button", path, cachedItems[itemId], imageInfo),
				CreateLink("As Link", "link", path, cachedItems[itemId], imageInfo),
				CreateLink("As Image Button", "image", path, cachedItems[itemId], imageInfo)
			};
		}

		private FormToolboxInformation CreateLink(string label, string linkType, string path, DataPair[] data, (ImageInfo defaultImage, ImageInfo hoveredImage) imageInfo)
		{
			return new FormToolboxInformation(label, path, ButtonClassName, string.Empty, imageInfo.Item1, imageInfo.Item2)
			{
				ConfigurationData = data.Concat(new[] { new DataPair("linkType", linkType) }).ToArray()
			};
		}

		public FormToolboxInformation[] SearchSteps(string searchString, int maxRecords, string currentFolderId)
		{
			return new FormToolboxInformation[0];
		}

		public FormToolboxInformation[] GetFavoriteSteps()
		{
			return new FormToolboxInformation[0];
		}
	}
}
