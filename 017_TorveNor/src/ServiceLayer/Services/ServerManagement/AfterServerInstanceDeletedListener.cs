/*
 * After a server instance is deleted, this recounts and stores the server total on its instance
 * data, when there is one, and then raises a RefreshCurrentInstances client event.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class AfterServerInstanceDeletedListener: IEntitySaveListener
    {
        public void Process(AbstractEntity entity)
        {
            ServerInstance  instance = entity as ServerInstance;
            if (instance == null)
            {
                // Any entity that is not a ServerInstance throws, so this listener must only be
                // registered for ServerInstance saves.
                throw new LoggedException("entity type is not ServerInstance");
            }
            if (instance.InstanceData != null)
            {
                instance.InstanceData.UpdateNumberOfServers();
                instance.InstanceData.Store();
            }
            // The refresh event is sent even when InstanceData is null.
            ClientEventsService.SendEvent("RefreshCurrentInstances", new ObjectPlatformEvent());
        }
    }
}
