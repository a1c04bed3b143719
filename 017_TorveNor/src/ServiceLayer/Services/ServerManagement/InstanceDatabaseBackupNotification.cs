/*
 * A notification entity for a finished instance database backup. Its EntityID is offered as the
 * text to copy under "Copy Backup File Path". The fetcher rebuilds the entity from an id without
 * any lookup.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    [DataContract]
    public class InstanceDatabaseBackupNotification : IPlatformEntity
    {

        [DataMember]
        public string EntityID { get; set; }

        public string GetEntityShortName()
        {
            return "Instance Database Backup Done";
        }

        public string GetEntityDescription()
        {
            return "Instance Database Backup Notification";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            // The action depends on the root user context's display type. Silverlight clients get
            // a copy-text action, and any other client gets a short-text prompt prefilled with
            // EntityID. That prompt has only a DONE button, since its cancel name is null.
            if(UserContextHolder.GetRootUserContext().DisplayType == DisplayType.Silverlight)
                actions.Add(new CopyTextAction("Copy Backup File Path", "", "", EntityID));
            else
                actions.Add(new GetStringAction("Copy Backup File Path", null, "Manage", null, "Copy Backup File Path", "File Path", EntityID, GetTextType.ShortText) { OkActionName = "DONE", CancelActionName = null });

            return actions.ToArray();
        }
    }

    public class InstanceDatabaseBackupNotificationEntityFetcher : IPlatformEntityFetcher
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            // Any id yields an entity; nothing checks that it refers to an existing backup.
            return new InstanceDatabaseBackupNotification() { EntityID = id };
        }
    }
}
