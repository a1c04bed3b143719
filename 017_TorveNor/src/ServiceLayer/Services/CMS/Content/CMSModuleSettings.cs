/*
 * Holds the CMS settings as an entity that is stored through the ORM, serialized and exportable,
 * plus a small serializable page-header tree. The settings constructor sets PublishPath to a sites
 * folder under the web host's local path. GetActions offers a single Edit action, and only to
 * accounts that can administrate the entity's folder.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using System.Web;
using System.IO;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
	[ORMEntity("cms_settings", OldName = "module_settings_cmsmodule_settings")]	
	[DataContract]
	[Exportable]
	public class CMSModuleSettings : AbstractModuleSettings
	{
		public const string SITES_DIRECTORY_NAME = "sites";

		public CMSModuleSettings()
			: base()
		{
			this.EntityName = "CMS Settings";
			// This stays null only when locating the web host throws; a null result from the
			// locator becomes an empty string instead.
			string zalvoViaHostAbsolutePath = null;
			try
			{
				zalvoViaHostAbsolutePath = WebHostLocator.GetWebHostLocalPath() ?? "";
			}
			catch (Exception ex)
			{
				// The failure is logged, not rethrown, so building the settings never fails on
				// this lookup, and PublishPath keeps its default of null.
				Log log = new Log("CMS");
				log.LogError(null, ex, "error getting web host directory path");
			}

			// With an empty host path, Path.Combine("", "sites") gives the relative path "sites";
			// with a host path of C:\web it gives C:\web\sites.
			if (zalvoViaHostAbsolutePath != null)
				this.PublishPath = Path.Combine(zalvoViaHostAbsolutePath, SITES_DIRECTORY_NAME);

			this.SiteRoot = "";
		}

		#region Properties
		private string publishPath;
		[DataMember]
		[PropertyClassification(0, "Publication Directory", new string[] {"CMS Settings"} )]
		[ORMField]
		public string PublishPath
		{
			get { return publishPath; }
			set { publishPath = value; }
		}

		private string siteRoot;
		[DataMember]
		[PropertyClassification(1, "Site Root", new string[] { "CMS Settings" })]
		[ORMField]
		public string SiteRoot
		{
			get { return siteRoot; }
			set { siteRoot = value; }
		}

		private CMSSortField sortByField;
		[DataMember]
		[ORMField]
		[PropertyClassification(2, "Sort By Field", new string[] { "CMS Settings" })]
		public CMSSortField SortByField
		{
			get { return sortByField; }
			set { sortByField = value; }
		}

		private SortOrder sortByOrder;
		[DataMember]
		[PropertyClassification(3, "Sort By Order", new string[] { "CMS Settings" })]
		[ORMField]
		public SortOrder SortByOrder
		{
			get { return sortByOrder; }
			set { sortByOrder = value; }
		}

		private bool allowCMSRootFolders;
		[DataMember]
		[PropertyClassification(4, "Allow CMS Root Folders", new string[] { "CMS Settings" })]
		[ORMField]
		public bool AllowCMSRootFolders
		{
			get { return allowCMSRootFolders; }
			set { allowCMSRootFolders = value; }
		}
		#endregion

		#region AbstractSettings implementation

		public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			// Permission is checked on the folder holding this settings entity, for the current
			// user's account; without CanAdministrate the result is an empty array, not null.
			if (FolderPermissionHelper.VerifyAccountPermission(this.EntityFolderID, userContext.GetAccount(), FolderPermission.CanAdministrate))
			{
				return new BaseActionType[] { 
					new EditEntityAction(typeof(CMSModuleSettings), "Edit", "Edits the cms settings object"){
						IsDefaultGridAction = true
					}
				};
			}
			else
				return new BaseActionType[0];
		}
		#endregion
	}

	/// <summary>
	/// A serializable node of a page tree: each entry carries its base URL, title, URL and creation
	/// time, and ChildPages nests further entries of the same type.
	/// </summary>
	[DataContract]
	public class CMSPageHeaderData
	{
		[DataMember]
		public string BaseURL { get; set; }
		[DataMember]
		public string PageTitle { get; set; }
		[DataMember]
		public string PageURL { get; set; }
		[DataMember]
		public DateTime PageCreatedOn { get; set; }
		[DataMember]
		public CMSPageHeaderData[] ChildPages { get; set; }
	}
}
