/*
 * Defines the InternalLink knowledge-base entity, which pairs a required name and an optional
 * rich-text description with a required target folder kept in its own ORM field. Two folder IDs
 * are involved: EntityFolderID is where the link lives, and FolderID is the folder it points to.
 * The fast accessors handle the name, the description and both spellings of the target-folder key,
 * and defer everything else to KnowledgeBaseItem. GetActions offers navigation to every caller and
 * adds edit, delete and move according to the caller's permission on the containing folder.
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
	[ORMEntity("internal_link", OldName="entity_internal_link")]
	[Exportable]
	[Writable]
	public class InternalLink : KnowledgeBaseItem	, IDataAccessorSetFast
	{
		/// <summary>
		/// "FolderID" and "folderID" are separate case-sensitive keys, but both write the same
		/// backing field. As with the other keys, a non-string value becomes null.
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
			case "FolderID":
				FolderID = value___UniqueName as string;
				return true;
			case "folderID":
			    folderID = value___UniqueName as string;
			    return true;
			default:
				return base.SetValueFast(name, value___UniqueName);
			}
		}
		public override bool GetValueFast(string name, out object accessResultValue___UniqueName)
		{
			// Starts as null. Each matching case replaces it, and unknown names fall through to
			// the base class.
			accessResultValue___UniqueName = null;
			switch (name)
			{
			case "folderID":
			    accessResultValue___UniqueName = folderID;
			    return true;
			case "EntityDescription":
				accessResultValue___UniqueName = EntityDescription;
				return true;
			case "EntityName":
				accessResultValue___UniqueName = EntityName;
				return true;
			case "FolderID":
				accessResultValue___UniqueName = FolderID;
				return true;
			default:
				return base.GetValueFast(name, out accessResultValue___UniqueName);
			}
		}

#region Fields
		/// <summary>
		/// This field holds the target folder. It is persisted by the ORM and serialised through
		/// the FolderID property.
		/// </summary>
		[ORMField]
		[WritableValue]
		private string folderID;

#endregion //Fields
#region Generated Constructor
		public InternalLink()
		{
		}
		/// <summary>
		/// Although the parameter shares its name with the folderID field, it sets EntityFolderID,
		/// which is the containing folder. The target FolderID stays null until it is assigned.
		/// </summary>
		public InternalLink(string folderID)
		{
			EntityFolderID = folderID;
		}
#endregion //GeneratedConstructor

#region Properties
        /// <summary>
        /// Only forwards to the base property. It adds the "Name" label, position 0 and the
        /// required rule.
        /// </summary>
        [PropertyClassification(new[] { "Internal Link Information" }, "Name", 0)]
        [RequiredProperty("Name is required")]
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
        /// Forwards to the base property. Unlike the name, it has no required rule and uses a
        /// rich-text editor.
        /// </summary>
        [PropertyClassification(new[] { "Internal Link Information" }, "Description", 1)]
        [RichTextInputEditor()]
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

		/// <summary>
		/// A plain wrapper over folderID that is exposed as a required folder-picker property at
		/// position 2.
		/// </summary>
		[DataMember]
        [PropertyClassification(new[] { "Internal Link Information" }, "Folder", 2)]
		[RequiredProperty("Folder selection is required")] 
        [FolderPickerEditor()]
		public string FolderID
		{
			get
			{
				return folderID;
			}
			set
			{
				folderID = value;
			}
		}
#endregion //Properties

#region Actions
		/// <summary>
		/// Edit, delete and move depend on folder permission, but navigation is always included.
		/// The order is edit, navigate, delete, move.
		/// </summary>
		public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			List<BaseActionType> toReturn = new List<BaseActionType>();

			// Resolves the caller's effective permission on the containing folder
			// (EntityFolderID), not on the target FolderID.
			FolderPermission eep =
				FolderService.GetAccountEffectivePermissionInternal(
					new SystemUserContext(), EntityFolderID, userContext.GetAccount().AccountID);
			// Edit uses the generic entity editor for InternalLink instead of a custom dialog.
			if ((eep & FolderPermission.CanEdit) == FolderPermission.CanEdit)
			{
				toReturn.Add(new EditEntityAction(typeof(InternalLink), "Edit Internal Link", "Edits the Internal Link"));
			}
            // Added regardless of permission, and it points at the target FolderID, which may
            // still be null on a link that has not been filled in.
            toReturn.Add(new NavigateToFolderAction("Navigate to Folder", "Navigates to the selected folder", null, FolderID)
            {
                AllowGroupActions = false
            });

			if ((eep & FolderPermission.CanDelete) == FolderPermission.CanDelete)
			{
		        toReturn.Add(new YesNoAction(name: "Delete",  description: "Deletes InternalLink",  category: "Manage", invokeServiceMethod: DeleteInternalLink, title: "Delete InternalLink",  label: "Are you sure you want to delete this Internal Link?")
                { RefreshScope = ActionRefreshScope.OwningFolder });
			}

		
			// Move is gated on CanDelete, the same flag as deletion.
			if ((eep & FolderPermission.CanDelete) == FolderPermission.CanDelete)
			{
				// Moves this link by its KnowledgeBaseItemID. This changes where the link lives,
				// while its target FolderID is left unchanged.
				toReturn.Add(
					new SelectFolderAction(
						name: "Move To", 
						description: "Moves to a folder", 
						category: "Manage",
						invokeServiceMethod: ((context, id, folderId) => FolderService.Instance.MoveToFolder(context, typeof (InternalLink).FullName, KnowledgeBaseItemID, folderId)),
						rootFolderID: "SYSTEM/KNOWLEDGE BASE")
				        {RefreshScope = ActionRefreshScope.OwningFolder});
			}

			return toReturn.ToArray();
			
		} //GetActions

        /// <summary>
        /// Deletes the record named by the entityId that the action passes in.
        /// </summary>
        private void DeleteInternalLink(AbstractUserContext userContext, string entityId)
        {
            var orm = new ORM<InternalLink>();
            orm.Delete(entityId);
        }
#endregion //Actions
	}
}
