using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.PortalLock
{
    /// <summary>
    /// Service contract for defining locking.
    /// </summary>
    [ServiceContract(Namespace = ServiceLayerServicesCommon.DecisionsNamespace)]
    public interface IPortalLockService : IAuthenticatedService, IInitializableService
    {
        /// <summary>
        /// Lock portal
        /// </summary>
        /// <param name="user">user</param>
        /// <param name="clientId">client id</param>
        [OperationContract]
        void LockPortal(AbstractUserContext user,string clientId);

        /// <summary>
        /// Unlock portal
        /// </summary>
        /// <param name="user">user</param>
        /// <param name="clientId">client id</param>
        /// <param name="password">password</param>
        [OperationContract]
        void UnLockPortal(AbstractUserContext user, string clientId, string password);

        /// <summary>
        /// Is portal locked
        /// </summary>
        /// <param name="user">user</param>
        /// <param name="clientId">client id</param>
        [OperationContract]
        bool IsPortalLocked(AbstractUserContext user, string clientId);
    }

    /// <summary>
    /// Service contract for defining locking utils
    /// </summary>
    [ServiceContract(Namespace = ServiceLayerServicesCommon.DecisionsNamespace)]
    public interface IPortalLockUtilsService : IAuthenticatedService,IInitializableService
    {
        /// <summary>
        /// Is portal locked
        /// </summary>
        /// <param name="user">user</param>
        /// <param name="clientId">client id</param>
        [OperationContract]
        bool IsPortalLocked(AbstractUserContext user, string clientId);
    }
}
