/*
 * Offers the lock check as a separate service. Each call builds a fresh PortalLockService, which
 * sees the same static lock cache as every other instance, so the answer matches
 * PortalLockService.Instance.
 */
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.PortalLock
{
    [AutoRegisterService("PortalLockUtilsService", typeof(IPortalLockUtilsService))]
    public class PortalLockUtilsService : AuthenticatedService, IPortalLockUtilsService
    {

        [IgnoreAccessRestrictions]
        [IgnoreUserContextMissing]
        public bool IsPortalLocked(AbstractUserContext user, string clientId)
        {
            return new PortalLockService().IsPortalLocked(user, clientId);
        }

        public void Initialize()
        {
        }
    }
}
