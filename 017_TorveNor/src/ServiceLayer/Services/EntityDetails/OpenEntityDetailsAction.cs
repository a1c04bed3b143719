/*
 * Defines the "See Entity Details" URL action in the Manage group. It points at the entity-details
 * page with the entity ID, the runtime type name and the ID of the containing folder.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;

namespace TorveNor.ServiceLayer.Services.EntityDetails
{
    #region OpenEntityDetailsAction

    [DataContract]
    public class OpenEntityDetailsAction : OpenUrlAction
    { 
        public OpenEntityDetailsAction() : base("See Entity Details", "See Entity Details", "Manage") {}

        /// <summary>
        /// For example, ID 42 on a folder entity in folder F1 gives the path
        /// "/EntityDetails/?id=42&amp;typeName=&lt;type&gt;&amp;currentFolderId=F1". The path is
        /// then made absolute by PortalHelper.
        /// </summary>
        public OpenEntityDetailsAction(IPlatformEntity entity, string entityId) : base("See Entity Details", "See Entity Details", "Manage", PortalHelper.GetAbsolutePath("/EntityDetails/?id="+ entityId + "&typeName="+ entity.GetType() + "&currentFolderId=" + GetEntityFolderId(entity)))
        { 
        }

        /// <summary>
        /// Entities that are not folder entities leave the currentFolderId parameter empty.
        /// </summary>
        static string GetEntityFolderId(IPlatformEntity entity)
        {
            AbstractFolderEntity folderEntity = entity as AbstractFolderEntity;
            if (folderEntity != null)
            {
                return folderEntity.EntityFolderID;
            }

            return string.Empty;
        }
    }
    #endregion
}
