/*
 * Stores in the folder_entity_association table a link between an entity, identified by id and
 * type, and a folder. The link can carry a role name and the id of its inverse association.
 * BeforeSave rejects a record without an entity type or id. The short name comes from the role
 * name when one is set. GetActions offers a single confirmed delete, which hands the id to
 * AssociationService.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;

namespace TorveNor.ServiceLayer.Services.Association
{
    [Writable()]
    [ORMEntity("folder_entity_association", OldName = "entity_folder_entity_association")]
    [Exportable]
    public class FolderEntityAssociation : AbstractFolderEntity
    {
        [WritableValue]
        [ORMPrimaryKeyField]
        private string id = null;
        /// <summary>
        /// The entity id is converted by KeyFieldConverter when it is read from or written to its
        /// column.
        /// </summary>
        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        private string entityId = null;
        [ORMField]
        [WritableValue]
        private string entityType = null;
        [ORMField]
        [WritableValue]
        private string roleName = null;
        /// <summary>
        /// The field is mapped to a column named inverse_folder_association_id, not to its own
        /// name.
        /// </summary>
        [ORMField("inverse_folder_association_id", OldNameWasDefault = true)]
        [WritableValue]
        private string inverseFolderEntityAssociationId = null;

        public string EntityId
        {
            get { return entityId; }
            set { entityId = value; }
        }

        public string EntityType
        {
            get { return entityType; }
            set { entityType = value; }
        }

        public string RoleName
        {
            get { return roleName; }
            set { roleName = value; }
        }

        public string InverseFolderEntityAssociationId
        {
            get { return inverseFolderEntityAssociationId; }
            set { inverseFolderEntityAssociationId = value; }
        }

        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        
        public override void BeforeSave()
        {
            // Base validation runs first, then a missing type or id throws LoggedException, which
            // stops the save.
            base.BeforeSave();

            if (string.IsNullOrEmpty(EntityType)) throw new LoggedException("EntityType must be set");
            if (string.IsNullOrEmpty(EntityId)) throw new LoggedException("EntityId must be set");
        }

        public override string GetEntityShortName()
        {
            // A non-empty role name takes priority, and otherwise the base class decides the short
            // name.
            if (!String.IsNullOrEmpty(roleName))
                return roleName;

            return base.GetEntityShortName();
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // These are the same checks as in BeforeSave, so an incomplete association gets an
            // exception instead of actions.
            if (string.IsNullOrEmpty(EntityType)) throw new LoggedException("EntityType must be set");
            if (string.IsNullOrEmpty(EntityId)) throw new LoggedException("EntityId must be set");

            // The list holds exactly one YesNoAction, and its confirmation text is shown before
            // the callback runs.
            return new List<BaseActionType>
			{
				new YesNoAction("Delete Association", "Deletes this association", new InvokeServiceMethod(DeleteAssociationCallback), "Delete Association", "Are you sure that you want to delete this association?")
				{
				    // After deletion, the folder that owns this association is refreshed.
				    RefreshScope = ActionRefreshScope.OwningFolder
				}
			}.ToArray();
        }

        /// <summary>
        /// This is static, so it takes the association id as a string and not an instance.
        /// </summary>
        private static void DeleteAssociationCallback(AbstractUserContext userContext, string folderEntityAssociationId)
        {
            AssociationService.Instance.DeleteFolderLinkAssociation(userContext, folderEntityAssociationId);
        }
    }
}
