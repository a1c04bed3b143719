/*
 * Defines the FAQ knowledge-base entity, where EntityName carries the required question and
 * EntityDescription the required answer, and both are persisted through the ORM. The fast
 * accessors handle those two names directly and hand every other name to KnowledgeBaseItem.
 * GetActions reads the caller's effective permission on the containing folder and offers edit,
 * delete and move according to its flags. Edit and delete call back into EditFAQ and DeleteFAQ on
 * a new ORM<FAQ>, and move delegates to FolderService.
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
	[ValidationRules]
	[ORMEntity("FAQ", OldName="entity_faq")]
	[Exportable]
	[Writable]
	public class FAQ : KnowledgeBaseItem	, IDataAccessorSetFast
	{
		/// <summary>
		/// A non-string value becomes null through the as-cast. The method returns true only for
		/// names that this class or a base class recognises.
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
			// Starts the out value as null. The cases below overwrite it, or the base class sets
			// it in the default case.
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
		public FAQ()
		{
		}
		/// <summary>
		/// Sets only the folder that contains the FAQ. The question and answer remain unset.
		/// </summary>
		public FAQ(string folderID)
		{
			EntityFolderID = folderID;
		}
#endregion //GeneratedConstructor

#region Properties
        /// <summary>
        /// Forwards to the base property, adding the "Question" label, position 0 and the required
        /// rule.
        /// </summary>
        [PropertyClassification(new[] { "FAQ Information" }, "Question", 0)]
        [RequiredProperty("Question is required")]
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
        /// Forwards to the base property, with attributes marking the answer required and giving it
        /// a long-text editor.
        /// </summary>
        [PropertyClassification(new[] { "FAQ Information" }, "Answer", 1)]
        [RequiredProperty("Answer is required")]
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
		/// Builds the action list in the order edit, delete, move, each filtered by folder
		/// permission.
		/// </summary>
		public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
		{
            List<BaseActionType> toReturn = new List<BaseActionType>();

			// The permission is resolved under a new SystemUserContext, for the calling account on
			// the folder that holds this FAQ.
			FolderPermission eep =
				FolderService.GetAccountEffectivePermissionInternal(
					new SystemUserContext(), EntityFolderID, userContext.GetAccount().AccountID);

			// Requires every bit of CanEdit to be set. A permission with only CanDelete skips edit
			// and still gets delete and move.
			if ((eep & FolderPermission.CanEdit) == FolderPermission.CanEdit)
			{
				// The dialog is preloaded with the current question and answer, and both must be
				// non-empty. Unlike delete and move, this action sets no RefreshScope, so it keeps
				// the action type's own default.
				toReturn.Add(
					new GetTitleAndDescriptionAction(
						name: "Edit FAQ", 
						description: "Edits a FAQ", 
                        serviceParamMethod: EditFAQ,
						title: "Edit FAQ", 
						label: "FAQ Information", 
						currentAnswer: new TitleAndDescription(this.EntityName, this.EntityDescription),
						textType: TextType.HTML) 
				        { 
				            EnsureTitleNotEmpty = true,
				            EnsureDescriptionNotEmpty = true,
                            AllowGroupActions = false,
                            OkActionName = "SAVE",
                            CancelActionName = null
				        });
			}

			if ((eep & FolderPermission.CanDelete) == FolderPermission.CanDelete)
			{
		        toReturn.Add(new YesNoAction(name: "Delete", description: "Deletes FAQ", category: "Manage", 
                    invokeServiceMethod: DeleteFAQ, title: "Delete FAQ", label: "Are you sure you want to delete this FAQ?")
                    {RefreshScope = ActionRefreshScope.OwningFolder});
			}
			
			// Moving is tied to CanDelete, not CanEdit. A CanEdit-only account gets just the edit
			// action.
			if ((eep & FolderPermission.CanDelete) == FolderPermission.CanDelete)
			{
				// Moves the item by this instance's KnowledgeBaseItemID under FAQ's full type
				// name, choosing the target from beneath "SYSTEM/KNOWLEDGE BASE".
				toReturn.Add(
					new SelectFolderAction(
						name: "Move To",
						description: "Moves to a folder",
						category: "Manage",
                        invokeServiceMethod: ((context, id, folderId) => FolderService.Instance.MoveToFolder(context, typeof (FAQ).FullName, KnowledgeBaseItemID, folderId)),
                        rootFolderID: "SYSTEM/KNOWLEDGE BASE")
						{ RefreshScope = ActionRefreshScope.OwningFolder });
			}

			return toReturn.ToArray();
		} //GetActions
		
        /// <summary>
        /// Writes the new question and answer onto this instance and stores it through a fresh ORM.
        /// </summary>
        private void EditFAQ(AbstractUserContext usercontext, string entityid, TitleAndDescription answer)
        {
            var orm = new ORM<FAQ>();
            this.EntityName = answer.Title;
            this.EntityDescription = answer.Description;
            orm.Store(this);
        }

        /// <summary>
        /// Removes the record whose ID the action passes in.
        /// </summary>
        private void DeleteFAQ(AbstractUserContext usercontext, string entityid)
        {
            var orm = new ORM<FAQ>();
            orm.Delete(entityid);
        }        
#endregion //Actions
	}
}
