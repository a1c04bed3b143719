/*
 * A notification entity for a started instance that treats EntityID as the instance's folder id.
 * When clustering is off, it offers the open actions of the first started server instance. It
 * always adds a secondary "Go To Instance" action that navigates to that folder. The fetcher
 * builds the entity from an id without any lookup.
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
    public class InstanceStartedNotification : IPlatformEntity
    {
        [DataMember]
        public string EntityID { get; set; }

        public string GetEntityShortName()
        {
            return "Instance Started";
        }

        public string GetEntityDescription()
        {
            return "Instance Started Notification";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            InstanceData instance = InstanceData.GetByFolderID(EntityID);
            // A null EnableClustering counts as false, so it takes the non-clustered path.
            if (!instance.EnableClustering.GetValueOrDefault(false))
            {
                // will only handle the most common cases. A server may be started after the instance was started, in that case it is not going to be handled here. 
                ServerInstance[] servers = ServerInstanceService.Instance.GetStartedServerInstances(userContext, EntityID);
                if (servers.Length > 0)
                {
                    // Only the first started server gets open actions, even when several are
                    // running.
                    actions.AddRange(ServerInstanceActionsHelper.GetOpenActions(servers[0]));
                }
            }
                        
            // Added in every case, so the notification always has at least this action.
            actions.Add(new NavigateToFolderAction("Go To Instance", "Opens instance folder", null, EntityID)
            {
                DisplayType = ActionDisplayType.Secondary,
                Order = 1
            });

            return actions.ToArray();
        }
    }

    public class InstanceStartedNotificationEntityFetcher : IPlatformEntityFetcher
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            return new InstanceStartedNotification() { EntityID = id };
        }
    }

}
