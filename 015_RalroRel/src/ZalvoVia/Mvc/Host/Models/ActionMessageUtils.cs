/*
 * Builds the action messages that describe a requested action and the entities it targets, and
 * turns entity descriptors back into service-layer entity actions. The single-entity
 * BuildActionMessage wraps one EntityActionInfo in an array and hands it to the array overload.
 * That overload copies the action's name, type, refresh scope and lease flag. GetEntityActions
 * maps the same descriptors field by field into EntityAction objects.
 */
using System.Linq;
using System.Xml.Serialization;
using TorveNor;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.Xml;
using TorveNor.Utilities.Messaging;

namespace ZalvoVia.Mvc.Host.Models
{
	public static class ActionMessageUtils
	{
		public static ActionMessage BuildActionMessage(BaseActionType action, string entityClassName, string entityID, string folderID)
		{
			// The same folderID goes on both the message and its one entity.
			return BuildActionMessage(action, new [] {BuildEntityActionInfo(folderID, entityClassName, entityID, null)}, folderID);
		}

		public static ActionMessage BuildActionMessage(BaseActionType action, EntityActionInfo[] entities, string folderID)
		{
			return new ActionMessage()
			{
				FolderID = folderID,
				RefreshScope = action.RefreshScope,
				ActionName = action.Name,
				ActionTypeName = action.GetType().FullName,
				RequiresLeaseCheck = action.RequiresLeaseCheck,
				ActionUniqueName = action.ActionUniqueName, 
				Entities = entities ?? new EntityActionInfo[0]
			};
		}
		public static EntityActionInfo BuildEntityActionInfo(string entityClassName, string entityID, string actionID)
		{
			return BuildEntityActionInfo(null, entityClassName, entityID, actionID);
		}

		public static EntityActionInfo BuildEntityActionInfo(string folderId, string entityClassName, string entityID, string actionID)
		{
			return new EntityActionInfo()
			{
				FolderID = folderId,
				EntityClassName = entityClassName,
				EntityID = entityID,
				ActionID = actionID
			};
		}

		public static EntityAction[] GetEntityActions(EntityActionInfo[] array)
		{
			// A null array yields an empty result, and each item's ActionID becomes the
			// EntityAction's ActionUniqueName.
			var actions =  from item in (array ?? new EntityActionInfo[0])
				select new EntityAction()
				{
				    ActionUniqueName = item.ActionID,
				    EntityId = item.EntityID,
				    EntityTypeName = item.EntityClassName,
				    EntityFolderId = item.FolderID
				};

			return actions.ToArray();
		}
	}
}
