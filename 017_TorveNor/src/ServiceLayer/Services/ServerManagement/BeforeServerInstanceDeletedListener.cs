/*
 * Guards deletion of a server instance by rejecting anything that is not a ServerInstance or that
 * CanBeDeleted refuses. It then stops an instance that is Started or Starting and uninstalls any
 * that is not yet Disabled. After each request it blocks until the remote status is reached.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ServerManagement;
using System.Security;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class BeforeServerInstanceDeletedListener : IEntitySaveListener
    {        
        public void Process(AbstractEntity entity)
        {
            ServerInstance serverInstance = entity as ServerInstance;
            if (serverInstance == null)
                throw new LoggedException("entity type is not ServerInstance");

            if (!serverInstance.CanBeDeleted())
                throw new LoggedException(string.Format("Server instance {0} can not be deleted", serverInstance));

            // Stopping comes before the uninstall check. WaitForStatus throws a LoggedException if
            // Stopped is not reached within its default ten minutes, so the exception leaves
            // Process and no uninstall is requested.
            if (serverInstance.Status == InstanceStatus.Started || serverInstance.Status == InstanceStatus.Starting)
            {
                ServerInstanceService.Instance.StopServerInstance(UserContextHolder.GetCurrent(), serverInstance);
            
                // WAIT FOR INSTANCE TO BE STOPPED
                serverInstance.WaitForStatus( InstanceStatus.Stopped); //TIMEOUT 10 MINS
            }

            // Status here holds the value last polled by WaitForStatus when a stop was issued. A
            // Stopped or Failed instance is therefore uninstalled and awaited until Disabled.
            if (serverInstance.Status != InstanceStatus.Disabled)
            {
                ServerInstanceService.Instance.UninstallServerInstance(UserContextHolder.GetCurrent(), serverInstance);

                // WAIT FOR INSTANCE TO BE DISABLED
                serverInstance.WaitForStatus(InstanceStatus.Disabled); //TIMEOUT 10 MINS
            }
        }
    }
}
