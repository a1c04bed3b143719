/*
 * WCF contract through which a running container reports its health, with any ContainerErrors, and
 * receives a ContainerHealthResponse, or reports its shutdown.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;



namespace TorveNor.ServiceLayer.Containers
{
    [ServiceContract]
    public interface IDockerContainerService
    {
        [OperationContract]
        ContainerHealthResponse ContainerHealthUpdate(AbstractUserContext context, RunningContainer container, ContainerErrors[] errors);

        [OperationContract]
        void ContainerShutdown(AbstractUserContext context, string containerId, ContainerErrors[] errors);
    }

}
