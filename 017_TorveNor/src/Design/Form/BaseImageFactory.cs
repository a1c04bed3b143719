/*
 * Presents stored images to the form designer toolbox as a browsable tree of image folders.
 * GetSubFolders lists the visible image folders and, below the root, each image as a leaf node
 * whose ID carries the "_image:" prefix. GetStepsInformation recognises that prefix on the cached
 * folder ID and passes the bare image ID to the subclass's CreateImageLinks. Search and favorites
 * always return empty arrays, and the flow-step members either return null or throw.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.StepFactories;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Form
{
	public abstract class BaseImageFactory : AbstractORMEntityFactory<Folder>, IFormElementFactory
	{
		/// <summary>
		/// This marks a tree node as an image rather than a folder; it is added in GetSubFolders
		/// and stripped in GetStepsInformation.
		/// </summary>
		private const string IMAGE_PREFIX = "_image:";

		protected abstract FormToolboxInformation[] CreateImageLinks(string imageId, string[] nodes, string currentFolderId);

		public BaseImageFactory(string rootFolderId = "SHARED IMAGES FOLDER")
			: base(rootFolderId, false, false, false) { }

		protected override string[] RootFolderName
		{
			get { return new[] { "Images" }; }
		}

		public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId) { return null; }
		public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo) { throw new NotSupportedException(); }
		protected override FlowStepToolboxInformation[] GetInfoForEntity(Folder entity, string[] nodes, string designerEntityId) { return null; }

		protected override Storage<string, string>[] GetSubFolders(string folderId)
		{
			// Image nodes are leaves, so asking for their children returns nothing.
			if (folderId != null && folderId.StartsWith(IMAGE_PREFIX))
			{
				return new Storage<string, string>[0];
			}
			Folder[] subFolders = (string.IsNullOrWhiteSpace(folderId) ? FolderService.Instance.GetRootFolders(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent()) : FolderService.Instance.GetSubFolders(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), folderId)) ?? new Folder[0];
			IEnumerable<Storage<string, string>> normalFolders =
				from f in subFolders
				where f != null && f.ShowInTree && !f.Hidden && f.FolderBehaviorType == typeof(ImageFolder).FullName
				select new Storage<string, string>(f.EntityName, f.FolderID);
			// At the root level only image folders are listed, with no images beside them.
			if (string.IsNullOrWhiteSpace(folderId))
				return normalFolders.ToArray();

			// Images are sorted by name and labelled "IMAGE: " plus the name; their node IDs are
			// the prefix followed by the image ID.
			IEnumerable<Storage<string, string>> images =
				from i in (ImageService.Instance.GetStoredImages(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), folderId) ?? new ImageDocument[0]).OrderBy(i => i.Name)
				select new TorveNor.Utilities.Storage<string, string>(string.Format("IMAGE: {0}", i.Name), string.Format("{0}{1}", BaseImageFactory.IMAGE_PREFIX, i.ImageId));
			return normalFolders.Concat(images).ToArray();
		}

		public string[] GetCategories(string[] nodes, string currentFolderId)
		{
			if (nodes == null || nodes.Length == 0)
			{
				return base.GetRootCategories(string.Empty, currentFolderId);
			}
			return base.GetSubCategories(nodes, string.Empty, currentFolderId);
		}

		public FormToolboxInformation[] GetStepsInformation(string[] nodes, string currentFolderId)
		{
			string folderId = this.cachedFolderIds.ContainsKey(nodes) ? this.cachedFolderIds[nodes] : null;
			if (string.IsNullOrWhiteSpace(folderId))
			{
				return new FormToolboxInformation[0];
			}
			string imageId = string.Empty;
			if (folderId.StartsWith(BaseImageFactory.IMAGE_PREFIX))
			{
				// The 7-character prefix is removed, so "_image:abc" yields the image ID "abc".
				imageId = folderId.Substring(BaseImageFactory.IMAGE_PREFIX.Length);
				return this.CreateImageLinks(imageId, nodes, currentFolderId);
			}
			return null;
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
