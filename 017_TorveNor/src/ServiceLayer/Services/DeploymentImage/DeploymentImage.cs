/*
 * Models a deployment image as a stored, exportable folder entity with a file name and a building
 * flag, and offers its user actions. GetActions picks actions from the building flag and from
 * whether the image's zip exists in the local export directory. Rebuild and download hand off to
 * the shared deployment image service, and validation asks that service for issues and renders
 * them as HTML.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Services.DeploymentImage
{
	[DataContract]
	[Writable]
	[RestrictEntityFolder(DeploymentImageFolder.FOLDER_ID)]
	[Exportable]
	public class DeploymentImage : AbstractFolderEntity
	{
		/// <summary>
		/// Primary key, exposed read-only through ID; the folder's create callback passes it to the
		/// package build after storing.
		/// </summary>
		[ORMPrimaryKeyField("deployment_image_id")]
		[WritableValue]
		private string deploymentImageId = null;
		public string ID => deploymentImageId;


		private string fileName = null;
		[DataMember]
		[PropertyHidden]
		[WritableValue]
		[ORMField("file_name")]
		public string FileName
		{
			get
			{
				return fileName;
			}
			set
			{
				fileName = value;
			}
		}


		/// <summary>
		/// While true, the rebuild action becomes an inert label and the folder refuses removal.
		/// </summary>
		private bool isBuilding = false;
		[DataMember]
		[PropertyHidden]
		[WritableValue]
		[ORMField("is_building")]
		public bool IsBuilding
		{
			get
			{
				return isBuilding;
			}
			set
			{
				isBuilding = value;
			}
		}


		//actions
		public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
		{

			List<BaseActionType> ret = new List<BaseActionType>();
			ret.Add(new EditEntityAction(typeof(DeploymentImage), "Rename Deployment Image", null));
			// A rebuild is offered only when no build is running; otherwise a do-nothing action
			// shows the status in its place.
			if (!isBuilding)
			{
				ret.Add(new DownloadFileAction("Rebuild Deployment Image"
					, ""
					, BuildDeploymentImagePackage
					, new FileInfoData() { FileExtension = "zip" }));
			}
			else {
				ret.Add(new SimpleAction("--- Image file being built ---"
					, ""
					, () => { }));
			}
			// Download and validate appear only when a file name is set and a file exists at the
			// export base directory, then the Deployment_Images subfolder, then that name.
			if (!string.IsNullOrEmpty(this.FileName) && System.IO.File.Exists(System.IO.Path.Combine(ExportDescription.GetLocalExportDirectoryBase().FullName, DeploymentImageFolder.EXPORT_DIRECTORY, this.FileName)))
			{
				ret.Add(new DownloadFileAction("Download Deployment Image"
				, ""
				, DownloadDeploymentImagePackage
				, new FileInfoData() { FileExtension = "zip" }));
				ret.Add(new DisplayHtmlTextAction("Validate Deployment Image"
				, ""
				, DisplayValidationIssues));
			}
			
			return ret.ToArray();
		}
		private TorveNor.Data.DataTypes.FileData BuildDeploymentImagePackage(AbstractUserContext usercontext, string entityid) {
			return BaseDeploymentImageService.Instance.BuildDeploymentImagePackage(usercontext, entityid);
		}
		private TorveNor.Data.DataTypes.FileData DownloadDeploymentImagePackage(AbstractUserContext usercontext, String entityid)
		{
			return BaseDeploymentImageService.Instance.DownloadDeploymentImage(usercontext, entityid);
		}

		/// <summary>
		/// Returns HTML for display. A null or empty issue list keeps the default text. For
		/// example, three issues give a heading with the encoded entity and file names, a line
		/// reading "3 issues found" and a three-row table. Any exception, including the unknown ID
		/// case, becomes an encoded error message instead of propagating.
		/// </summary>
		private String DisplayValidationIssues(AbstractUserContext userContext, String entityId)
		{
			String msg = "No issues found";
			try
			{
				ORM<DeploymentImage> orm = new ORM<DeploymentImage>();
				DeploymentImage di = orm.Fetch(deploymentImageId);
				if (di == null)
				{
					throw new LoggedException(String.Format("Unknown Deployment Image ID {0}", entityId));
				}
				String[] issues = BaseDeploymentImageService.Instance.ValidateDeploymentImage(userContext, entityId);
				if (issues != null && issues.Length > 0)
				{
					StringBuilder sb = new StringBuilder();
					sb.Append(String.Format("<h2>{0} - {1}</h2>", System.Net.WebUtility.HtmlEncode(di.EntityName), System.Net.WebUtility.HtmlEncode(di.FileName)));
					sb.Append(String.Format("<h5>{0} issues found</h5>", issues.Length));
					sb.Append("<table>");
					foreach (String s in issues)
					{
						sb.Append(String.Format("<tr><td style='border:1px solid darkgrey;'>{0}</td></tr>", System.Net.WebUtility.HtmlEncode(s)));
					}
					sb.Append("</table>");
					msg = sb.ToString();
				}

			}
			catch (Exception ex)
			{
				msg = "Could not validate the deployment image.  Details: <br/>" + System.Net.WebUtility.HtmlEncode(ex.Message);
			}
			return msg;
		}

	}
}
