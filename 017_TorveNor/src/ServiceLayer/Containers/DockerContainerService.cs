/*
 * Records container check-ins and shutdowns as ActiveContainers rows and is registered as a
 * service started on initialization. Each health update upserts the container's row from what it
 * reports. It then answers whether the container may run, based on how many other non-stopped rows
 * exist. A shutdown marks the row stopped instead of deleting it. Both calls log any reported
 * errors after storing.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Containers
{
    [AutoRegisterService("ContainerHostService", typeof(IDockerContainerService), StartPolicy.OnInitialization)]
    [RegisterUser]
    public class DockerContainerService : IDockerContainerService
    {
        #region Private Variables

        static Log LOG = new Log(typeof(DockerContainerService));

        static ORM<ActiveContainers> ORM = new ORM<ActiveContainers>();

        #endregion

        #region IDockerContainerService Members

        public ContainerHealthResponse ContainerHealthUpdate(AbstractUserContext context, RunningContainer container, ContainerErrors[] errors)
        {
            var dbContainer = ORM.Fetch(container.Id);
            if (dbContainer == null)
            {
                // InitialCheckinDate is set here only for a new row, so later updates keep the
                // first value.
                dbContainer = new ActiveContainers()
                {
                    InitialCheckinDate = DateTime.Now
                };
            }
            // Counts rows not marked stopped, excluding this container's own id, and treats a null
            // result as zero. With four others CanRun is true; with five, 5 < 5 fails and CanRun
            // is false.
            var canRun = (ORM.Fetch(
                              new FieldWhereCondition("stopped", QueryMatchType.Equals, false),
                              new FieldWhereCondition("id", QueryMatchType.DoesNotEqual, container.Id)
                          )?.Count() ?? 0) < 5;

            // Builds a display name such as "node1:8080 [q1, q2]", and a null queue list gives
            // empty brackets.
            dbContainer.EntityName = $"{container.Host}:{container.Port} [{string.Join(", ", container.MessageQueues ?? new string[0])}]";
            dbContainer.Manager = container.Manager;
            dbContainer.SecondaryManager = container.SecondaryManager;
            // Copying the id also gives a new row its primary key before Store.
            dbContainer.Id = container.Id;
            dbContainer.Url = container.Url;
            dbContainer.Host = container.Host;
            dbContainer.Port = container.Port;
            dbContainer.MessageQueues = container.MessageQueues;
            dbContainer.TakingInboundRequests = container.TakeRequests;
            // Names the platform server that handled this check-in.
            dbContainer.HostService = Services.Portal.PlatformServer.GetMe(true).EntityName ;
            dbContainer.LastCheckinDate = DateTime.Now;

            dbContainer.Store();

            if (errors != null && errors.Length > 0)
            {
                foreach (var error in errors)
                {
                    LOG.Error(error.ErrorMessage);
                }
            }

            return new ContainerHealthResponse
            {
                CanRun = canRun
            };
        }

        public void ContainerShutdown(AbstractUserContext context, string containerId, ContainerErrors[] errors)
        {
            var dbContainer = ORM.Fetch(containerId);

            if (dbContainer == null)
            {
                // An unknown id is only logged: no row is created, and errors passed with it are
                // not logged.
                LOG.Warn("Unknown container shut down: '{0}'.", containerId);
                return;
            }

            dbContainer.LastCheckinDate = DateTime.Now;
            dbContainer.EntityName = dbContainer.EntityName + " [Stopped]";
            // Stopped rows drop out of the running count in ContainerHealthUpdate and lose the
            // status-URL action.
            dbContainer.Stopped = true;

            dbContainer.Store();

            if (errors != null && errors.Length > 0)
            {
                foreach (var error in errors)
                {
                    LOG.Error(error.ErrorMessage);
                }
            }
        }

        #endregion
    }
}
