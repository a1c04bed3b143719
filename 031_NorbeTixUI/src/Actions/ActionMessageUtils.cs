/*
 * Builds ActionMessage objects that describe an action applied to one or more entities, and turns
 * the per-entity records back into EntityAction objects. The single-entity overload wraps one
 * EntityActionInfo in an array and passes it to the array overload, which copies the action's
 * metadata onto the message. GetEntityActions maps each EntityActionInfo field by field and keeps
 * the input order.
 */
using System.Collections.Generic;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Messaging;
using TorveNor.ServiceLayer.Services.Folder;

namespace NorbeTix.UI.Actions{
    public static class ActionMessageUtils{
        /// <summary>
        /// Single-entity shortcut: the entity record gets the same folder ID as the message and a
        /// null action ID.
        /// </summary>
        public static ActionMessage BuildActionMessage(BaseActionType action, AbstractUserContext user, string entityClassName, string entityID, string folderID){
            return BuildActionMessage(action, user, new[]{BuildEntityActionInfo(folderID, entityClassName, entityID, null)}, folderID);
        }
        /// <summary>
        /// Refresh scope, name, unique name, lease-check flag and full runtime type name all come
        /// from the action. A null entity array becomes an empty one, so readers of Entities can
        /// iterate without a null check.
        /// </summary>
        public static ActionMessage BuildActionMessage(BaseActionType action, AbstractUserContext user, EntityActionInfo[] entities, string folderID){
            return new ActionMessage{
                                        FolderID = folderID, 
                                        RefreshScope = action.RefreshScope, 
                                        ActionName = action.Name, 
                                        ActionTypeName = action.GetType().FullName,
                                        RequiresLeaseCheck = action.RequiresLeaseCheck, 
                                        ActionUniqueName = action.ActionUniqueName, 
                                        Entities = entities ?? new EntityActionInfo[0],
                                    };
        }
        /// <summary>
        /// The folder ID is left null, unlike the single-entity message overload.
        /// </summary>
        public static EntityActionInfo BuildEntityActionInfo(string entityClassName, string entityID, string actionID){
            return BuildEntityActionInfo(null, entityClassName, entityID, actionID);
        }
        public static EntityActionInfo BuildEntityActionInfo(string folderId, string entityClassName, string entityID, string actionID){
            return new EntityActionInfo{
                                           FolderID = folderId,
                                           EntityClassName = entityClassName,
                                           EntityID = entityID,
                                           ActionID = actionID,
            };
        }
        /// <summary>
        /// ActionID becomes ActionUniqueName and EntityClassName becomes EntityTypeName. A null
        /// array gives an empty result.
        /// </summary>
        public static EntityAction[] GetEntityActions(EntityActionInfo[] array){
            List<EntityAction> results = new List<EntityAction>();
            EntityActionInfo[] entityActionInfos = array ?? new EntityActionInfo[0];
            foreach (EntityActionInfo entityAction in entityActionInfos) {
                results.Add(new EntityAction{
                                                ActionUniqueName = entityAction.ActionID, 
                                                EntityId = entityAction.EntityID, 
                                                EntityTypeName = entityAction.EntityClassName, 
                                                EntityFolderId = entityAction.FolderID
                });
            }
            return results.ToArray();
        }
    }
}
