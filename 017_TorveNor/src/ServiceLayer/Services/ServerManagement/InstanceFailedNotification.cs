/*
 * A notification entity for a failed instance. It looks up its EntityID as a server instance and,
 * when found, offers a download of that instance's log file. The fetcher builds the entity from an
 * id without any lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    [DataContract]
    public class InstanceFailedNotification : IPlatformEntity
    {
        [DataMember]
        public string EntityID { get; set; }

        public string GetEntityShortName()
        {
            return "Instance Failed";
        }

        public string GetEntityDescription()
        {
            return "Instance Failed Notification";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            // An empty id or an unknown server instance gives an empty action array rather than an
            // error.
            if (!string.IsNullOrEmpty(EntityID)) 
            {
                ServerInstance serverInstanceRecord = ServerInstanceService.Instance.GetByID(userContext, EntityID);
                if (serverInstanceRecord != null)
                {
                    // The download goes through ServerInstanceService.RequestLogFile, with file
                    // info built from the record's LogFileName path.
                    actions.Add(new DownloadFileAction("Download Log File", "Download log file", new InvokeServiceMethodWithReturn<FileData>(ServerInstanceService.Instance.RequestLogFile), new FileInfoData(new FileInfo(serverInstanceRecord.LogFileName))));
                }
            }
            return actions.ToArray();
        }
    }

    public class InstanceFailedNotificationEntityFetcher : IPlatformEntityFetcher
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            return new InstanceFailedNotification() { EntityID = id };
        }
    }
}
