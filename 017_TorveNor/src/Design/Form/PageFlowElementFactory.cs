using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Linq;

namespace TorveNor.Design.Form
{
	/// <summary>
	/// Page toolbox entries that place a Run Flow button for a flow registration, found in the
	/// folders that hold flows.
	/// </summary>
	public sealed class PageFlowElementFactory : PageButtonElementFactory
	{
		/// <summary>
		/// A null root folder id starts at the root folders.
		/// </summary>
		public PageFlowElementFactory(string rootFolderId)
			: base(rootFolderId)
		{
		}

		protected override string[] RootFolderName
		{
			get { return new[] { "Flows" }; }
		}

		protected override string ButtonClassName
		{
			get { return "Welnotec.Components.Page.ActionButtons.RunFlowButton, welnotec.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"; }
		}

		protected override Folder[] GetFolders(string folderId)
		{
			ElementTypeFilter filter = new ElementTypeFilter(ElementType.Flow);
			return string.IsNullOrWhiteSpace(folderId) ? ConfigurationStorageService.Instance.FindRootFoldersWithConfigurationsByQuery(UserContextHolder.GetCurrent(), filter) : ConfigurationStorageService.Instance.FindSubFoldersWithConfigurationsByQuery(UserContextHolder.GetCurrent(), folderId, filter);
		}

		/// <summary>
		/// The flow is keyed by its registration id under "flowId"; its name and folder path are
		/// shown by the button.
		/// </summary>
		protected override Storage<string, DataPair[]>[] GetItems(Folder folder)
		{
			ElementRegistration[] flows = ConfigurationStorageService.Instance.FindConfigurationsInFolder(UserContextHolder.GetCurrent(), folder.FolderID, ElementType.Flow) ?? new ElementRegistration[0];
			return flows.Where(f => f != null).OrderBy(f => f.EntityName).Select(f => new Storage<string, DataPair[]>(f.EntityName, new[]
			{
				new DataPair("flowId", f.ComponentRegistrationId),
				new DataPair("flowName", f.EntityName),
				new DataPair("flowPath", folder.FullPath)
			})).ToArray();
		}
	}
}
