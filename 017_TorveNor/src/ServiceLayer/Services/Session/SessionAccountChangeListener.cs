/*
 * Keeps the session service's fetched-account cache current. Initialize registers a new listener
 * with the audit service, and from then on each audited change to an Account removes that
 * account's cache entry by id and email address.
 */
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.ServiceLayer.Services.Session
{
    public class SessionAccountChangeListener: IAuditListener, IInitializable
    {
        #region IAuditListener Members
        public void EntityChanged(AbstractUserContext userContext, IORMEntity entity, ChangeType type)
        {
            // Any exception thrown during the removal is swallowed here, so it never reaches the
            // code that reported the change.
            try
            {
                if (entity != null)
                {
                    if (entity is Account acc)
                    {
                        SessionService.RemoveFromFetchedAccountCache(acc.AccountID, acc.EmailAddress);
                    }
                }
            }
            catch
            {
                // yeah... do nothing here.
            }
        }

        public void Initialize()
        {
            AuditService.AuditService.Instance.RegisterListener(new SessionAccountChangeListener());
        }
        #endregion
    }
}
