/*
 * Records check-ins from containers in a service registered as IContainerHost. ServiceAlive looks
 * up a ContainerAlive record by id. When none exists, it creates one with both dates set to now,
 * the given URL and the current platform server's name; otherwise it only refreshes
 * LastCheckinDate. Either way the record is then stored. ContainerAlive is the ORM entity holding
 * these fields.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Containers
{
    [AutoRegisterService("ContainerHostService", typeof(IContainerHost), StartPolicy.OnInitialization)]
    [TorveNor.ServiceLayer.Utilities.RegisterUser]
    public class ContainerHostService : IContainerHost
    {
        ORM<ContainerAlive> orm = new ORM<ContainerAlive>();


        public void ServiceAlive(AbstractUserContext context, string id, string url)
        {
            ContainerAlive aliveCheck = orm.Fetch(id, false, false);
            // A null fetch result means this id has never checked in.
            if (aliveCheck == null)
            {
                aliveCheck = new ContainerAlive();
                aliveCheck.LastCheckinDate = DateTime.Now;
                aliveCheck.InitialCheckinDate = DateTime.Now;
                aliveCheck.Id = id;
                aliveCheck.Url = url;

                aliveCheck.HostService = TorveNor.ServiceLayer.Services.Portal.PlatformServer.GetMe().EntityName;

            } else
            {
                // On later check-ins the stored URL and host service are kept, even if a different
                // url is passed.
                aliveCheck.LastCheckinDate = DateTime.Now;
            }

            aliveCheck.Store();
        }
    }

    [ORMEntity]
    public class ContainerAlive : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        private string id;

        [ORMField]
        private string url;

        /// <summary>
        /// ServiceAlive never sets this field, so records created there leave it empty.
        /// </summary>
        [ORMField]
        private string ipAddress;

        [ORMField]
        DateTime initialCheckinDate;

        [ORMField]
        DateTime lastCheckinDate;

        [ORMField]
        private string hostService;

        public ContainerAlive() : base()
        {
            // Every new record goes into the same fixed folder.
            EntityFolderID = "CONTAINERS FOLDER";
        }


        public string Id { get => id; set => id = value; }
        public string IpAddress { get => ipAddress; set => ipAddress = value; }
        public string Url { get => url; set => url = value; }
        public DateTime InitialCheckinDate { get => initialCheckinDate; set => initialCheckinDate = value; }
        public DateTime LastCheckinDate { get => lastCheckinDate; set => lastCheckinDate = value; }
        public string HostService { get => hostService; set => hostService = value; }

    }
}
