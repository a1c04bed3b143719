/*
 * Folder behaviors for the CMS tree decide which entities each folder may hold and which add
 * actions it offers. Every CanAddEntity throws on null and accepts access rights. The CMS folder
 * accepts only folders carrying the templates, CSS or snippet behavior, while those three accept
 * any folder plus their own item type. Each GetFolderActions starts from the base class actions,
 * using an empty list when the base returns null, and appends one add action.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
	public class CMSFolderBehavior : Utilities.SystemFolderBehavior
	{
		/// <summary>
		/// The CMS folder takes no plain folders and no items directly, only the three typed child
		/// folders.
		/// </summary>
		public override bool CanAddEntity(AbstractFolderEntity folderEntity)
		{
			if ( folderEntity == null )
				throw new ArgumentNullException("folderEntity");

			if (folderEntity is AbstractFolderAccessRight)
				return true;
			else if(folderEntity is Services.Folder.Folder &&
				((folderEntity as Services.Folder.Folder).FolderBehaviorType == typeof(TemplatesFolderBehavior).FullName || 
				(folderEntity as Services.Folder.Folder).FolderBehaviorType == typeof(CSSFolderBehavior).FullName || 
				(folderEntity as Services.Folder.Folder).FolderBehaviorType == typeof(SnippetFolderBehavior).FullName))
			{
				return true;
			}

			return false;
		}
	}

	public class TemplatesFolderBehavior : Utilities.SystemFolderBehavior
	{
		public override bool CanAddEntity(AbstractFolderEntity folderEntity)
		{
			if (folderEntity == null)
				throw new ArgumentNullException("folderEntity");

			if (folderEntity is AbstractFolderAccessRight)
				return true;
			else if (folderEntity is Services.Folder.Folder || 
				folderEntity is Templates.PageTemplate)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// The template add action appears only when the current user's account has CanAdministrate
		/// on this folder; other users see just the base actions.
		/// </summary>
		public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
		{
			var resultList = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);
			if (FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent().GetAccount(), FolderPermission.CanAdministrate))
			resultList.Add(new AddPageTemplateAction(folder.FolderID, "Add Template", "Adds new template", null, "Add Template"));

			return resultList.ToArray();
		}
	}

	public class CSSFolderBehavior : Utilities.SystemFolderBehavior
	{
		public override bool CanAddEntity(AbstractFolderEntity folderEntity)
		{
			if (folderEntity == null)
				throw new ArgumentNullException("folderEntity");

			if (folderEntity is AbstractFolderAccessRight)
				return true;
			else if (folderEntity is Services.Folder.Folder ||
				folderEntity is CSS.CssData)
			{
				return true;
			}
			return false;
		}

		public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
		{
			// The CSS add action is appended for every caller, with no permission check here.
			return new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0])
			{
				new GetTitleDescriptionAndFileAction(
					"Add CSS From File",
					"Add new css from a file",
					new InvokeServiceParamMethod<TitleDescriptionAndFile>(ContentService.AddCSSFromFile), "New CSS", "CSS File",
					null, TextType.HTML, false, false, true)
				{
					// Set through an object initializer inside the collection initializer, this
					// keeps the action out of group actions.
					AllowGroupActions = false
				}

			}.ToArray();
		}
	}

	public class SnippetFolderBehavior : Utilities.SystemFolderBehavior
	{
		public override bool CanAddEntity(AbstractFolderEntity folderEntity)
		{
			if (folderEntity == null)
				throw new ArgumentNullException("folderEntity");

			if (folderEntity is AbstractFolderAccessRight)
				return true;
			if (folderEntity is Services.Folder.Folder ||
				folderEntity is Snippet.SnippetData)
				return true;
			return false;
		}

		public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
		{
			// The snippet action edits a fresh SnippetData instance and passes it to
			// ContentService.Instance.AddSnippet.
			return new List<BaseActionType> (base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0])
				{
					
					new EditObjectAction(typeof(Snippet.SnippetData), "Add Snippet", "Adds a Snippet", null, "Add Snippet", new Snippet.SnippetData(), ContentService.Instance.AddSnippet),
					

				}.ToArray();
				
		}
	}
}
