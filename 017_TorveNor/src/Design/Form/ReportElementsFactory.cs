/*
 * Offers report registrations as toolbox entries that place a run-report button on a page.
 * GetFolders walks the report folder tree one level per call, and GetItems lists the reports of
 * one folder as named entries carrying the data the button needs. Both query the configuration
 * storage with the current user's context, so the listing follows that user's access.
 */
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
	/// Page toolbox entries that place a Run Report button for a report registration, found in
	/// the folders that hold reports.
	/// </summary>
	public sealed class ReportElementsFactory : PageButtonElementFactory
	{
		public ReportElementsFactory()
			: base(null)
		{
		}

		protected override string[] RootFolderName
		{
			get { return new[] { "Reports" }; }
		}

		protected override string ButtonClassName
		{
			get { return "Welnotec.Components.Page.ActionButtons.RunReportButton, welnotec.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"; }
		}

		protected override Folder[] GetFolders(string folderId)
		{
			ElementTypeFilter filter = new ElementTypeFilter(ElementType.Report);
			// A null, empty or whitespace folderId asks for the top-level folders, and any other
			// id asks for that folder's subfolders. Both calls pass a report-type filter, so only
			// folders holding report configurations are returned.
			return string.IsNullOrWhiteSpace(folderId) ? ConfigurationStorageService.Instance.FindRootFoldersWithConfigurationsByQuery(UserContextHolder.GetCurrent(), filter) : ConfigurationStorageService.Instance.FindSubFoldersWithConfigurationsByQuery(UserContextHolder.GetCurrent(), folderId, filter);
		}

		/// <summary>
		/// The report is keyed by its registration id under "reportId".
		/// </summary>
		protected override Storage<string, DataPair[]>[] GetItems(Folder folder)
		{
			// A null result becomes an empty array, so a folder without reports yields no entries.
			ElementRegistration[] reports = ConfigurationStorageService.Instance.FindConfigurationsInFolder(UserContextHolder.GetCurrent(), folder.FolderID, ElementType.Report) ?? new ElementRegistration[0];
			// Null registrations are skipped and the rest are sorted by EntityName, which is also
			// each entry's label.
			return reports.Where(r => r != null).OrderBy(r => r.EntityName).Select(r => new Storage<string, DataPair[]>(r.EntityName, new[]
			{
				new DataPair("reportId", r.ComponentRegistrationId),
				new DataPair("reportName", r.EntityName)
			})).ToArray();
		}
	}
}
