/*
 * Supplies the form designer toolbox with saved user controls and data repeaters, drawn from the
 * configuration store and grouped by folder. The base factory walks the folder tree through
 * GetSubFolders and caches the node paths it resolves; GetCategories uses that walk, and
 * GetStepsInformation turns a cached node path back into a folder id and lists that folder's
 * controls. Both the folder walk and the listing use the same type filter, so only folders holding
 * matching configurations appear. The flow-step members of the base class return nothing here, and
 * search and favorites return empty arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.StepFactories;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Form
{
	/// <summary>
	/// Provides the user controls and data repeaters that show up in the form designer toolbox.
	/// </summary>
	internal sealed class UserControlsFactory : AbstractORMEntityFactory<Folder>, IFormElementFactory
	{
		string[] allowedBehaviorTypes;

		public UserControlsFactory(string rootFolderId = null)
			: base(rootFolderId, true, true, true)
		{
			allowedBehaviorTypes = new string[] { typeof(TorveNor.ComponentData.UserDefinedFormBehavior).FullName, typeof(TorveNor.ComponentData.DataRepeaterFormBehavior).FullName}; 
		}

		protected override string[] RootFolderName
		{
			get
			{
				return new string[] { "User Controls", "[Existing User Controls]"};
			}
		}

		/// <summary>
		/// The flow designer toolbox gets nothing from this factory, so a null result stands for no
		/// entries.
		/// </summary>
		public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
		{
			return null;
		}

		public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
		{
			// Steps of this kind are never created as flow steps, so any call fails with
			// NotSupportedException.
			throw new NotSupportedException();
		}

		protected override FlowStepToolboxInformation[] GetInfoForEntity(Folder entity, string[] nodes, string designerEntityId)
		{
			return null;
		}

		/// <summary>
		/// Matches registrations of either control type. A new filter is built on each read, and
		/// the same filter is shared by the folder lookup and the element listing.
		/// </summary>
		private BaseElementRegistrationFilter TypeFilter
		{
			get
			{
				return new UnionFilter(new ElementTypeFilter(ElementType.UserControl), new ElementTypeFilter(ElementType.UserControlRepeater));
			}
		}

		protected override TorveNor.Utilities.Storage<string, string>[] GetSubFolders(string folderId)
		{
			Folder[] folders;

			// A blank or whitespace id means the tree root, which uses the root-folder query
			// instead of the subfolder query.
			if (string.IsNullOrWhiteSpace(folderId))
			{
				folders = ConfigurationStorageService.Instance.FindRootFoldersWithConfigurationsByQuery(UserContextHolder.GetCurrent(), TypeFilter);
			}
			else
			{
				folders = ConfigurationStorageService.Instance.FindSubFoldersWithConfigurationsByQuery(UserContextHolder.GetCurrent(), folderId, TypeFilter);
			}
			
			if (folders == null)
			{
				folders = new Folder[] { };
			}

			// Null entries and folders that are hidden or not shown in the tree are dropped. Each
			// remaining folder becomes a pair of display name and folder id.
			return folders.Where(f => f != null &&  f.ShowInTree && !f.Hidden).Select(f => new TorveNor.Utilities.Storage<string, string>(f.EntityName, f.FolderID)).ToArray();
		}

		public string[] GetCategories(string[] nodes, string currentFolderId)
		{
			if (nodes == null || nodes.Length == 0)
			{
				// Without nodes the listing starts at the root. Otherwise the node path is
				// resolved under its parent categories.
				return this.GetRootCategories(String.Empty, currentFolderId);
			}
			else
			{
				return this.GetSubCategories(nodes, String.Empty, currentFolderId);
			}
		}

		public FormToolboxInformation[] GetStepsInformation(string[] nodes, string currentFolderId)
		{
			// The folder id comes only from the cache the base class fills while categories are
			// walked. Unknown nodes leave it null, and the result is an empty array.
			String folderid = this.cachedFolderIds.ContainsKey(nodes) ? this.cachedFolderIds[nodes] : null;

			List<FormToolboxInformation> info = new List<FormToolboxInformation>();

			if (folderid != null)
			{
				Folder folder = FolderService.Instance.GetByID<Folder>(UserContextHolder.GetCurrent(), folderid, false);

				if (folder != null)
				{

					var elements = ConfigurationStorageService.Instance.FindConfigurationsInFolderByQuery(UserContextHolder.GetCurrent(), folderid, TypeFilter);
					foreach (var element in elements)
					{
						// We don't show control templates here.
						if (!(element.ElementAttribute ?? new ElementType[] { }).Contains(ElementType.Template))
						{
							// One entry is added per element, because CreateToolboxInformation
							// returns a single-item array for valid input.
							info.AddRange(CreateToolboxInformation(folder, element));
						}
					}
				}
			}

			return info.ToArray();
		}

		public FormToolboxInformation[] SearchSteps(string searchString, int maxRecords, string currentFolderId)
		{
			return new FormToolboxInformation[] { };
		}

		public FormToolboxInformation[] GetFavoriteSteps()
		{
			return new FormToolboxInformation[] { };
		}

		private FormToolboxInformation[] CreateToolboxInformation(Folder folder, ElementRegistration element)
		{
			if (folder == null || element == null)
			{
				return new FormToolboxInformation[] { };
			}

			// The label prefix comes from an exact match on the behavior type name. For example,
			// DataRepeaterFormBehavior with EntityName "Orders" gives "Data Repeater: Orders",
			// while any other type, null included, gives "User Defined: Orders".
			string stepName = String.Format(element.BehaviorType == "TorveNor.ComponentData.DataRepeaterFormBehavior" ? "Data Repeater: {0}" : "User Defined: {0}", element.EntityName);

			List<DataPair> configData = new List<DataPair>();
			// The registration id is passed as "formId" so the placed control can find its saved
			// definition.
			configData.Add(new DataPair("formId", element.ComponentRegistrationId));

			string stepTypeName = element.BehaviorType == "TorveNor.ComponentData.DataRepeaterFormBehavior" ? typeof(Welnotec.Components.DataRepeater).FullName : typeof(Welnotec.Components.UserDefined).FullName;

			var imageurl = FormToolboxImageInfo.GetFormControlImageInfo(stepTypeName);

			// The icon tuple supplies the two image arguments. Entries are filed under the
			// folder's full path and are never offered as favorites.
			return new FormToolboxInformation[] { new FormToolboxInformation(stepName, folder.FullPath, stepTypeName, String.Empty, imageurl.Item1, imageurl.Item2){ConfigurationData = configData.ToArray(), CanBeFavorite = false} };
		}
	}
}
