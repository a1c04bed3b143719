/*
 * Defines the stored tag entity (table tag_list) and the actions a user can run on one tag.
 * GetActions checks the current account for portal-administrator rights or for permissions on a
 * fixed folder ID, then offers delete, rename and edit actions. Each action calls back into a
 * private method on this instance, and that method passes the work to TaggingService. BeforeSave
 * puts a tag that has no folder into the same fixed folder and rejects a tag that has no name.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Administration;

namespace TorveNor.ServiceLayer.Services.Tagging
{
    /// <summary>
    /// Entity representing a single Tag
    /// </summary>
    [ORMEntity("tag_list",OldName="entity_tag_list")]
    [DataContract]
    [ValidationRules]
    [Exportable]
    [Writable]
    public class TagList : AbstractFolderEntity, IManualArchiveEntity, IArchivedEntity, ILogicalDeleteEntity
    {
        /// <summary>
        /// The primary key of the tag
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string id;

        /// <summary>
        /// Exposes the ORM primary-key field id to data contracts and property editors.
        /// </summary>
        [DataMember]
        [PropertyHidden(false)]
        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// The name and description are stored by the base class; these overrides only add display
        /// order, grouping and the required-name rule.
        /// </summary>
        [DataMember]
        [PropertyClassification(0, "Name", new string[] { "Tag Info" })]
        [RequiredProperty("Name is a required field")]
        public override string EntityName
        {
            get { return base.EntityName; }
            set { base.EntityName = value; }
        }

        [DataMember]
        [PropertyClassification(1, "Description", new string[] { "Tag Info" })]
        [RichTextInputEditor]
        public override string EntityDescription
        {
            get{ return base.EntityDescription; } 
            set { base.EntityDescription = value; }
        }
        /// <summary>
        /// The category of the tag
        /// </summary>
        [ORMField]
        [WritableValue]
        private string category;

        [DataMember]
        [PropertyClassification(2, "Category", new string[] { "Tag Info" })]
        public string Category
        {
            get { return category; }
            set { category = value; }
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // The account is read from the current context holder, not from the userContext
            // argument.
            Account acc = UserContextHolder.GetCurrent().GetAccount();
            // A portal administrator gets every action, whatever the folder permissions are.
            bool portaladmin = acc.GetUserRights<PortalAdministratorModuleRight>() != null;

            List<BaseActionType> actions = new List<BaseActionType>();
            // Delete needs CanDelete on the same folder ID that BeforeSave assigns to tags that
            // have no folder.
            if (portaladmin || FolderPermissionHelper.VerifyAccountPermission("4F1EBEEE-8FEB-4544-8671-61C0CFFED0C4", acc, FolderPermission.CanDelete))
            {
                actions.Add(new ConfirmAction("Delete Tag", "Deletes tag", new InvokeServiceMethod(DeleteTagAction), "Delete Tag", "Are you sure you want to delete the '" + this.EntityName + "' tag? It will remove the tag from all associated objects.", "Yes", "No"));
            }
            if (portaladmin || FolderPermissionHelper.VerifyAccountPermission("4F1EBEEE-8FEB-4544-8671-61C0CFFED0C4", acc, FolderPermission.CanEdit))
            {
                // Rename fills in the current name, and the text the user enters arrives in
                // RenameTag.
                actions.Add(new GetStringAction("Rename Tag", "Renames a tag", new InvokeServiceParamMethod<string>(RenameTag), "Rename Tag", "New Tag Name", EntityName, GetTextType.ShortText) { OkActionName = "RENAME TAG", CancelActionName = null });
                actions.Add(new EditObjectAction(typeof(TagList), "Edit Tag", "Edits a Tag", null, "Edit Tag", this, UpdateTag) { OkActionName = "SAVE", CancelActionName = null });
            }
            return actions.ToArray();
        }

        /// <summary>
        /// entityid is ignored; the tag renamed is always this instance, which is then saved
        /// through TaggingService.
        /// </summary>
        private void RenameTag(AbstractUserContext usercontext, string entityid, string answer)
        {
            EntityName = answer;
            TaggingService.Instance.SaveTag(usercontext, this);
        }

        /// <summary>
        /// Saves the edited object handed back by the edit action, not this instance.
        /// </summary>
        private void UpdateTag(AbstractUserContext userContext, object obj)
        {
            TagList fileObj = (TagList)obj;
            TaggingService.Instance.SaveTag(userContext, fileObj);
        }

        /// <summary>
        /// Deletion goes by EntityName, not by ID.
        /// </summary>
        private void DeleteTagAction(AbstractUserContext usercontext, string entityid)
        {
            TaggingService.Instance.DeleteTag(usercontext, EntityName);
        }

        public override void BeforeSave()
        {
            // The folder default is set before the name check, so a tag that fails the check still
            // has its folder filled in memory.
            base.BeforeSave();
            if (string.IsNullOrEmpty(EntityFolderID))
            {
                EntityFolderID = "4F1EBEEE-8FEB-4544-8671-61C0CFFED0C4";
            }

            if (string.IsNullOrEmpty(this.EntityName))
            {
                throw new BusinessRuleException("Tag Name can not be empty");
            }
        }
    }
}
