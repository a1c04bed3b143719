/*
 * Persists one record per container that has checked in, with each private field mapped to a
 * column through the ORM attributes. Each instance is filed under a fixed folder set in the
 * constructor. DockerContainerService fills and stores these records, and the properties pass
 * values through without validation. GetActions adds a link to the container's status page unless
 * the record is marked stopped.
 */
using System;
using TorveNor.Utilities.Xml;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Containers
{
    [ORMEntity]
    public class ActiveContainers : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        private string id;
        [ORMField]
        private string host;
        [ORMField]
        private string manager;
        [ORMField]
        private string secondaryManager;
        [ORMField]
        private string url;
        [ORMField]
        private int port;
        [ORMField]
        private string ipAddress;
        [ORMField]
        private DateTime initialCheckinDate;
        [ORMField]
        private DateTime lastCheckinDate;
        [ORMField]
        private string hostService;
        /// <summary>
        /// The array is stored through the named converter rather than as a plain column.
        /// </summary>
        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] messageQueues;
        [ORMField]
        private bool takingInboundRequests;
        [ORMField]
        private bool stopped;
        [ORMField]
        private bool installed;

        public ActiveContainers() : base()
        {
            // Every record built through this constructor lands in the same folder, including the
            // new rows that ContainerHealthUpdate creates on a first check-in.
            base.EntityFolderID = "CONTAINERS FOLDER";
        }

        #region PROPERTIES

        public string Id { get => id; set => id = value; }

        public string Host { get => host; set => host = value; }

        public string Manager { get => manager; set => manager = value; }

        public string SecondaryManager { get => secondaryManager; set => secondaryManager = value; }

        public string IpAddress { get => ipAddress; set => ipAddress = value; }

        public string Url { get => url; set => url = value; }

        public DateTime InitialCheckinDate { get => initialCheckinDate; set => initialCheckinDate = value; }

        public DateTime LastCheckinDate { get => lastCheckinDate; set => lastCheckinDate = value; }

        public int Port { get => port; set => port = value; }

        public string[] MessageQueues { get => messageQueues; set => messageQueues = value; }

        public string HostService { get => hostService; set => hostService = value; }

        public bool TakingInboundRequests { get => takingInboundRequests; set => takingInboundRequests = value; }

        public bool Stopped { get => stopped; set => stopped = value; }

        public bool Installed { get => installed; set => installed = value; }

        #endregion
        
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            var retVal = base.GetActions(userContext, types);
            return Stopped
                ? retVal
                : retVal.ArrayAppend(new OpenUrlAction("Open Status URL", "", string.IsNullOrWhiteSpace(Url) ? $"http://{Host}:{Port}/api/status" : Url));
        }
    }
}
