/*
 * Pushes account additions, removals and updates made on the Control instance out to every user
 * instance that holds the account. Each public method follows the same order: reject a null
 * account, reject calls from any instance type other than Control, register a system user context,
 * walk the InstanceUserJoin records for the account and hand the change to each one, then
 * unregister the context. Failures are logged and then rethrown.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    /// <summary>
    /// This is a class that helps to sync the accounts in the control instance with the user instances in which the account is present.
    /// </summary>
    public static class ControlAccountsSynchronization
    {
        /// <summary>
        /// Shared by all three methods to log failures before rethrowing them.
        /// </summary>
        private static Log log = new Log(typeof(ControlAccountsSynchronization));

        public static void SyncAccountAdded(Account account)
        {
            if (account == null) 
                throw new ArgumentNullException("account");

            if (Settings.InstanceSettings.TypeOfInstance != InstanceType.Control)
                throw new NotSupportedException("Operation not supported from outside Control Instance");

            // The context registered here stays in effect for everything the join records do
            // during the loop.
            var ctx = new SystemUserContext(); // systemcontext
            UserContextHolder.Register(ctx);
            try
            {
                var syncInfo = InstanceUserJoin.GetByAccount(account.AccountID);
                // Records are handled one at a time. If one throws, the rest of the list is
                // skipped and the exception reaches the caller.
                foreach (var item in syncInfo)
                {
                    item.SyncAccountAdded();
                }
            }
            catch (Exception e)
            {
                log.LogError(typeof(ControlAccountsSynchronization), e);
                throw;
            }
            finally
            {
                // Runs on success and failure alike, so the system context never stays registered
                // after the call returns.
                UserContextHolder.UnRegister(ctx);
            }
        }

        public static void SyncAccountRemoved(Account account)
        {
            if (account == null)
                throw new ArgumentNullException("account");

            if (Settings.InstanceSettings.TypeOfInstance != InstanceType.Control)
                throw new NotSupportedException("Operation not supported from outside Control Instance");

            var ctx = new SystemUserContext(); // systemcontext
            UserContextHolder.Register(ctx);
            try
            {
                // Same flow as SyncAccountAdded, with each join record told about the removal.
                var syncInfoShouldNotBeUsed = InstanceUserJoin.GetByAccount(account.AccountID);
                foreach (var item in syncInfoShouldNotBeUsed)
                {
                    item.SyncAccountRemoved();
                }
            }
            catch (Exception e)
            {
                log.LogError(typeof(ControlAccountsSynchronization), e);
                throw;
            }
            finally
            {
                UserContextHolder.UnRegister(ctx);
            }
        }

        public static void SyncAccountUpdated(Account account)
        {
            if (account == null) 
                throw new ArgumentNullException("account");

            if (Settings.InstanceSettings.TypeOfInstance != InstanceType.Control)
                throw new NotSupportedException("Operation not supported from outside Control Instance");

            var ctx = new SystemUserContext(); // systemcontext
            UserContextHolder.Register(ctx);
            try
            {
                // Same flow again, with each join record told that the account changed.
                var syncInfo = InstanceUserJoin.GetByAccount(account.AccountID);
                foreach (var item in syncInfo)
                {
                    item.SyncAccountUpdated();
                }
            }
            catch (Exception e)
            {
                log.LogError(typeof(ControlAccountsSynchronization), e);
                throw;
            }
            finally
            {
                UserContextHolder.UnRegister(ctx);
            }
        }
    }
}
