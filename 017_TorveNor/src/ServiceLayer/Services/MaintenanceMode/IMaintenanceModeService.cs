/*
 * Declares a WCF service contract with two operations, entering and exiting maintenance mode, each
 * given the caller's user context.
 */
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.MaintenanceMode
{
    [ServiceContract]
    public interface IMaintenanceModeService
    {
        [OperationContract]
        void EnterMaintenanceMode(AbstractUserContext userContext);

        [OperationContract]
        void ExitMaintenanceMode(AbstractUserContext userContext);
    }

}
