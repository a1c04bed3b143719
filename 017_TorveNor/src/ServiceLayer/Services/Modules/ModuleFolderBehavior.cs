/*
 * Supplies the folder behavior for folders that carry a ModuleInstallation as extension data: such
 * a folder never appears among recent folders, shows in the tree view, cannot be set or unset by a
 * user and cannot be a root folder. GetFolderActions adds module actions for administrators, and
 * the installed and imported flags of that extension data decide which ones.
 * GetFolderEntityDescription builds an HTML summary from the folder name and the same extension
 * data.
 */
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

namespace TorveNor.ServiceLayer.Services.Modules
{
	public class ModuleFolderBehavior : SystemFolderBehavior
	{
		public override bool CanBeRecent
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// Starts from the base class actions, using an empty array if the base returns null.
		/// Module actions are added only when the current account has the portal administrator
		/// module right or administrate permission on this folder. For example, an installed,
		/// non-imported module gets install, export, load and remove actions, while an imported one
		/// gets none.
		/// </summary>
		public override BaseActionType[] GetFolderActions(TorveNor.ServiceLayer.Services.Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
		{
			var moduleActions = new List<BaseActionType>();
			moduleActions.AddRange(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);
			Account a = UserContextHolder.GetCurrent().GetAccount();
			if (a.GetUserRights<PortalAdministratorModuleRight>() != null || FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, a, FolderPermission.CanAdministrate))
			{
				ModuleInstallation data = folder.GetExtensionData<ModuleInstallation>();
				// An administrator on a folder without a ModuleInstallation gets this exception
				// instead of the base action list.
				if (data == null)
				{
					throw new LoggedException("data cannot be null");
				}
				if (!data.IsImported)
				{
					moduleActions.Add(new InstallServiceAction("Install Service", "Uploads service dll and put it in module", false, true, false, false, false));
					moduleActions.Add(new DownloadFileAction("Export Module", "Exports module", ModuleInstallationService.Instance.ExportModule, new FileInfoData()));
					moduleActions.Add(new InstallServiceAction("Load dll/file into module", "Upload plugin or library", false, false, true, true, true));
				}
				// Remove needs both flags, so a non-imported module that is not installed gets
				// only the three actions above.
				if (data.IsInstalled && !data.IsImported)
				{
					moduleActions.Add(new UninstallServiceAction("Remove Service", null));
				}
			}
			return moduleActions.ToArray();
		}

		/// <summary>
		/// Names the extension data type this behavior works with, the same type that
		/// GetFolderActions and GetFolderEntityDescription read back.
		/// </summary>
		public override Type GetFolderExtensionDataType()
		{
			return typeof(ModuleInstallation);
		}

		public override bool CanAddEntity(AbstractFolderEntity folderEntity)
		{
			return true;
		}

		public override bool CanRemoveEntity(AbstractFolderEntity folderEntity)
		{
			return true;
		}

		public override bool CanBeUnset()
		{
			return false;
		}

		public override bool? ShowInTreeView()
		{
			return true;
		}

		public override bool CanBeSetByUser()
		{
			return false;
		}

		public override bool? CanBeRootFolder()
		{
			return false;
		}
        /// <summary>
        /// Every value is HTML-encoded before it is appended, and currentDescription and forHeader
        /// are not read. The compile date and server rows appear only when those values have been
        /// set.
        /// </summary>
        public override string GetFolderEntityDescription(Folder.Folder f, string currentDescription, bool forHeader)
        {
            ModuleInstallation ins = f.GetExtensionData<ModuleInstallation>();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<html><body>");
            sb.Append("<p><span style=\"font-weight:bold\">Name: </span><span>");
            if (f.EntityName != null)
            {
                sb.Append(HttpUtility.HtmlEncode(f.EntityName));
            }
            sb.Append("<p><span style=\"font-weight:bold\">Version: </span><span>");
            if (ins.Version != null)
            {
                sb.Append(HttpUtility.HtmlEncode(ins.Version));
            }
            // An unassigned DateTime field holds DateTime.MinValue, so this skips a compile date
            // that was never set.
            if (ins.ModuleCompiledOnDate > DateTime.MinValue)
            {
                sb.Append("<p><span style=\"font-weight:bold\">Compiled On: </span><span>");
                sb.Append(HttpUtility.HtmlEncode(ins.ModuleCompiledOnDate));
            }
            if(!string.IsNullOrEmpty(ins.ModuleCompiledOnServer))
            {
                sb.Append("<p><span style=\"font-weight:bold\">Built on Server: </span><span>");
                sb.Append(HttpUtility.HtmlEncode(ins.ModuleCompiledOnServer));
            }
            sb.Append("</span></p>");
            sb.Append("</body></html>");
            return sb.ToString();
        }
    }
}
