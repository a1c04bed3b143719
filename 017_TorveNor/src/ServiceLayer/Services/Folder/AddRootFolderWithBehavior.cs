/*
 * Action that prompts for a required folder name and, on confirmation, creates a root folder with
 * the behavior type name given at construction. The constructor hooks AddRootFolderActionCallBack
 * onto serviceParamMethod, so the entered text reaches the callback as subFolderName together with
 * the user context. The constructor also sets the Silverlight and MVC handlers to
 * AddRootFolderActionHandler and labels the OK button.
 */
using TorveNor;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Folder
{
	[DataContract]
	public class AddRootFolderWithBehavior : GetStringAction
	{
		private Log log = new Log("Service Layer");

		private string folderBehaviorTypeName = null;

		/// <summary>
		/// Delegates to the full constructor with the title "Add Root Folder".
		/// </summary>
		public AddRootFolderWithBehavior(string folderBehaviorTypeName, string name, string description, string category) : this(folderBehaviorTypeName, name, description, category, "Add Root Folder")
		{
		}

		public AddRootFolderWithBehavior(string folderBehaviorTypeName, string name, string description, string category, string title)
			: base(name, description, category, null, title, "Input Folder Name ", "", GetTextType.RequiredText)
		{
			ActionAddsType = typeof (Folder);
			// += combines the callback with any delegate that serviceParamMethod already holds
			// instead of replacing it.
			serviceParamMethod += AddRootFolderActionCallBack;
			this.folderBehaviorTypeName = folderBehaviorTypeName;
			EnforceNotEmptyRule = true;

			SilverLightActionHandler = SilverLightActionHandler
				.GetDefaultTypeAssemblyQualifiedName("AddRootFolderActionHandler");
			MvcActionHandler = new MvcActionHandler("AddRootFolderActionHandler", true);
			OkActionName = "ADD FOLDER";
			CancelActionName = null;
		}

		public string FolderBehaviorTypeName
		{
			get
			{
				return folderBehaviorTypeName;
			}
		}

		/// <summary>
		/// Throws ArgumentNullException for a null name; otherwise it creates the root folder as
		/// the calling user. The debug lines are written before and after creation, so a failing
		/// CreateRootFolder leaves only the first line.
		/// </summary>
		private void AddRootFolderActionCallBack(AbstractUserContext userContext, string entityId, string subFolderName)
		{
			if (subFolderName == null)
			{
				throw new ArgumentNullException("subFolderName");
			}
			log.Debug("adding root with name " + subFolderName + " with folderbehavior " + FolderBehaviorTypeName);
			string id = FolderService.Instance.CreateRootFolder(userContext, null, subFolderName, FolderBehaviorTypeName);
			log.Debug("folder with name " + subFolderName + " successfully added with folderbehavior " + FolderBehaviorTypeName);
		}
	}
}
