/*
 * Configures a folder-selection action that moves one entity into the folder the user picks, using
 * the FolderService singleton with the entity type and ID captured at construction.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class MoveEntityToFolderAction : SelectFolderAction
    {
        /// <summary>
        /// The lambda captures entityType and entityId, so the move target is fixed when the action
        /// is built; only the folder comes from the picker, and the lambda's id argument is not
        /// used.
        /// </summary>
        public MoveEntityToFolderAction(string entityId, string entityType, string category, string description = null, string rootFolderId = null) : base("Move To", description, category, null, rootFolderId, 
            (context, id, folderId) =>
            {
                FolderService.Instance.MoveToFolder(context, entityType, entityId, folderId);
            })
        {
            OkActionName = "MOVE";
            // Null label leaves the picker with only the "MOVE" button.
            CancelActionName = null;
            RefreshScope = ActionRefreshScope.TreeAndOwningFolder;
        }
    }
}
