/*
 * Wraps folder operations as static steps in the System / Folders group. Each method forwards to
 * the folder service singleton and passes the current context from UserContextHolder as the first
 * argument, so results and permissions follow whoever is current when the step runs. No method
 * checks arguments. Empty or unknown IDs and paths are left to the service.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps {
    [AutoRegisterMethodsOnClass(true, "System", "Folders")]
    [ShapeImageAndColorProvider(null, "flow step images|folder2.svg")]
    public static class FolderSteps {
        public static EntityHeaderData[] GetAllItemsInFolder([FolderPickerEditor] String FolderId) {
            return TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.GetAllEntities(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), FolderId);
        }

        /// <summary>
        /// Passes null as the second service argument and uses DefaultFolderBehavior's full type
        /// name as the new folder's behavior. The service's return string is handed back unchanged.
        /// </summary>
        public static String CreateSubFolder(String NewFolderName, [FolderPickerEditor] String ParentFolderId) {
            return TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.CreateSubFolder(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), null,
                NewFolderName, typeof(TorveNor.ServiceLayer.Services.Folder.DefaultFolderBehavior).FullName, ParentFolderId);
        }

        [ShapeImageAndColorProvider(null, "flow step images|list.svg")]
        public static TorveNor.ServiceLayer.Services.Folder.Folder[] ListSubFolders(String FolderId) {
            return TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.GetSubFolders(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), FolderId);
        }

        /// <summary>
        /// When DeleteAllContents is true, the folder and everything in it are deleted. Otherwise
        /// DeleteFolder is called with true as its last argument.
        /// </summary>
        public static void DeleteFolder(String FolderId, Boolean DeleteAllContents) {
            if(DeleteAllContents) {
                TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.DeleteFolderWithContent(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), FolderId);
            }
            else {
                TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.DeleteFolder(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), FolderId, true);
            }
        }

        public static TorveNor.ServiceLayer.Services.Folder.Folder GetFolderByPath(String FolderPath) {
            return TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.GetFolderByPath(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), FolderPath);
        }

        public static TorveNor.ServiceLayer.Services.Folder.FolderState[] GetFolderStates(String FolderId) {
            return TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.GetFolderStates(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), FolderId);
        }

        /// <summary>
        /// The item's runtime type name is sent along with its ID, so ItemToMove must be a non-null
        /// instance of the entity's actual type. A null item throws NullReferenceException before
        /// the service is called.
        /// </summary>
        public static void MoveToFolder(String FolderId, Object ItemToMove, String IdOfItemToMove) {
            TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.MoveToFolder(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(),
                ItemToMove.GetType().FullName, IdOfItemToMove, FolderId);
        }

        public static void SetNameAndDescription(String FolderId, String NewFolderName, String NewFolderDescription) {
            TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.SetNameAndDescription(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), FolderId, NewFolderName, NewFolderDescription);
        }
    }
}
