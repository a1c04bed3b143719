/*
 * Defines the Article knowledge-base entity, which is persisted through the ORM and holds a
 * required title in EntityName and a required description in EntityDescription. SetValueFast and
 * GetValueFast read and write these two names directly and pass every other name to
 * KnowledgeBaseItem. GetActions looks up the caller's effective permission on the containing
 * folder and offers the edit, delete and move actions that permission allows. Edit and delete call
 * back into EditArticle and DeleteArticle, which each use a fresh ORM<Article>; move goes through
 * FolderService.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;

namespace TorveNor.ServiceLayer.Services.KnowledgeBase
{
	[DataContract]
	[ORMEntity("article", OldName="entity_article")]
	[Exportable]
	[Writable]
	public class Article : KnowledgeBaseItem	, IDataAccessorSetFast
	{
		/// <summary>
		/// Returns true when this class or a base class knows the name. Because of the as-cast, a
		/// value that is not a string (for example an int) is stored as null rather than throwing.
		/// </summary>
		public override bool SetValueFast(string name, object value___UniqueName)
		{
			switch (name)
			{
			case "EntityName":
				EntityName = value___UniqueName as string;
				return true;
			case "EntityDescription":
				EntityDescription = value___UniqueName as string;
				return true;
			default:
				return base.SetValueFast(name, value___UniqueName);
			}
		}
		public override bool GetValueFast(string name, out object accessResultValue___UniqueName)
		{
			// The out value starts as null, and each case overwrites it. In the default case the
			// base class assigns it and reports whether it knew the name.
			accessResultValue___UniqueName = null;
			switch (name)
			{
			case "EntityDescription":
				accessResultValue___UniqueName = EntityDescription;
				return true;
			case "EntityName":
				accessResultValue___UniqueName = EntityName;
				return true;
			default:
				return base.GetValueFast(name, out accessResultValue___UniqueName);
			}
		}

#region Fields

#endregion //Fields
#region Generated Constructor
		public Article()
		{
		}
		/// <summary>
		/// Sets only the containing folder. Title and description stay unset until they are
		/// assigned.
		/// </summary>
		public Article(string folderID)
		{
			EntityFolderID = folderID;
		}
#endregion //GeneratedConstructor

#region Properties
        /// <summary>
        /// The getter and setter just forward to the base property. The override exists to attach
        /// the "Title" label, its display position 0 and the required rule.
        /// </summary>
        [PropertyClassification(new[] { "Article Information" }, "Title", 0)]
        [RequiredProperty("Title is required")]
		public override string EntityName
		{
			get
			{
				return base.EntityName;
			}
			set
			{
				base.EntityName = value;
			}
		}

        /// <summary>
        /// This forwards to the base property in the same way. Its attributes make the description
        /// required and give it a long-text editor at position 1.
        /// </summary>
        [PropertyClassification(new[] { "Article Information" }, "Description", 1)]
        [RequiredProperty("Description is required")]
        [LongTextPropertyEditor(100)]
		public override string EntityDescription
		{
			get
			{
				return base.EntityDescription;
			}
			set
			{
				base.EntityDescription = value;
			}
		}
#endregion //Properties

#region Actions
		/// <summary>
		/// Actions are added in a fixed order (edit, then delete, then move), and each is included
		/// only when the folder permission carries the flag it checks.
		/// </summary>
		public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			List<BaseActionType> toReturn = new List<BaseActionType>();

			// The lookup runs under a new SystemUserContext. The account whose rights are
			// evaluated is taken from the caller's context, and the folder checked is the one
			// holding this article.
			FolderPermission eep =
				FolderService.GetAccountEffectivePermissionInternal(
					new SystemUserContext(), EntityFolderID, userContext.GetAccount().AccountID);
			// The bitwise test needs every bit of CanEdit to be set. For example, a permission
			// holding only CanDelete skips this branch but still gets delete and move.
			if ((eep & FolderPermission.CanEdit) == FolderPermission.CanEdit)
			{
				// The dialog opens with the current title and description as its answer. On SAVE
				// it hands the new TitleAndDescription to EditArticle, and it requires both fields
				// to be non-empty.
				toReturn.Add(
					new GetTitleAndDescriptionAction(
						name: "Edit Article", 
						description: "Edits an article", 
                        serviceParamMethod: EditArticle,
						title: "Edit Article", 
						label: "Article Information", 
						currentAnswer: new TitleAndDescription(this.EntityName, this.EntityDescription),
						textType: TextType.HTML) 
				        { 
				            EnsureTitleNotEmpty = true,
				            EnsureDescriptionNotEmpty = true, 
							RefreshScope = ActionRefreshScope.OwningFolder,
							AllowGroupActions = false,
							OkActionName = "SAVE",
							CancelActionName = null
				        });
			}

			if ((eep & FolderPermission.CanDelete) == FolderPermission.CanDelete)
			{
		        toReturn.Add(new YesNoAction(name: "Delete Article", description: "Deletes Article", category: "Manage", 
                    invokeServiceMethod: DeleteArticle, title: "Delete Article", label: "Are you sure you want to delete this article?")
                    {RefreshScope = ActionRefreshScope.OwningFolder});
			}

			// Moving is gated on CanDelete, the same flag as deletion. An account that has only
			// CanEdit therefore gets neither delete nor move.
			if ((eep & FolderPermission.CanDelete) == FolderPermission.CanDelete)
			{
				// The lambda moves the item identified by this instance's KnowledgeBaseItemID and
				// names its type by Article's full name. The folder chooser is rooted at
				// "SYSTEM/KNOWLEDGE BASE".
				toReturn.Add(
					new SelectFolderAction(
						name: "Move To", 
						description: "Moves to a folder", 
						category: "Manage",
						invokeServiceMethod: ((context, id, folderId) => FolderService.Instance.MoveToFolder(context, typeof (Article).FullName, KnowledgeBaseItemID, folderId)),
						rootFolderID: "SYSTEM/KNOWLEDGE BASE")
				        {RefreshScope = ActionRefreshScope.OwningFolder});
			}

			return toReturn.ToArray();
		} //GetActions

        /// <summary>
        /// Copies the answer onto this same instance (the one whose actions were built) and then
        /// stores it.
        /// </summary>
        private void EditArticle(AbstractUserContext usercontext, string entityid, TitleAndDescription answer)
        {
            var orm = new ORM<Article>();
            this.EntityName = answer.Title;
            this.EntityDescription = answer.Description;
            orm.Store(this);
        }

        /// <summary>
        /// Deletes by the entityid that the action supplies, not by a field of this instance.
        /// </summary>
        private void DeleteArticle(AbstractUserContext usercontext, string entityid)
        {
            var orm = new ORM<Article>();
            orm.Delete(entityid);
        }        
#endregion //Actions
	}
}
