/*
 * Lets a user lock a portal instance, identified by a client id, and unlock it again with their
 * password. Locks live in a static shared cache that maps each client id to the account ids that
 * locked it. Every instance of the service, including ones created elsewhere, therefore reads the
 * same state. IsPortalLocked reports true only for a user whose own account holds a lock on that
 * client id.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.PortalLock
{
    [RegisterUser]
    [AutoRegisterService("PortalLockService", typeof(IPortalLockService))]
    [RecordReplay]
    [HoldEvents]
    public sealed class PortalLockService : AuthenticatedService, IPortalLockService
    {
        public PortalLockService() : base() { }

        public static IPortalLockService Instance
        {
            get
            {
                // Registers a new instance the first time it is asked for, then returns the
                // registered service on every call.
                if (!ServicesHolder.ContainsService(typeof(IPortalLockService)))
                {
                    ServicesHolder.RegisterService(typeof(IPortalLockService), new PortalLockService());
                }
                return (ServicesHolder.GetService<IPortalLockService>());
            }
        }

        /// <summary>
        /// Guards changes to and reads of the per-client account lists.
        /// </summary>
        static object syncRoot = new object();

        /// <summary>
        /// Key is the client id and value the account ids holding a lock, serialized as a string
        /// list.
        /// </summary>
        static SharedContentCache<List<string>> locks =
        new SharedContentCache<List<string>>("PortalLockServiceCache", new CyroTec.Data.DataStore.StringListDataStoreSerializer()) { CacheType = SharedCacheType.Redundant };

        public void LockPortal(AbstractUserContext user, string clientId)
        {
            // Creates the empty list before the locked section, so the indexer read below finds an
            // entry.
            if (!locks.ContainsKey(clientId))
            {
                locks[clientId] = new List<string>();
            }
            
            Account account = user.GetAccount();
            
            lock (syncRoot)
            {
                List<string> clientLocks = locks[clientId];
                // Locking twice with the same account leaves one entry.
                if (!clientLocks.Contains(account.AccountID))
                {
                    clientLocks.Add(account.AccountID);
                }
            }
        }

        public void UnLockPortal(AbstractUserContext user, string clientId, string password)
        {
            Account account = user.GetAccount();

            lock (syncRoot)
            {
                bool success = false;
                try
                {
                    // Active Directory accounts are checked against the directory and others
                    // against their stored password; any exception counts as a wrong password.
                    if (account.AuthenticationType == UserAuthenticationType.ActiveDirectory)
                    {
                        success = AccountService.Instance.IsValidActiveDirectoryUser(account.UserIdentifier, password);
                    }
                    else
                    {
                        success = account.CheckPassword(password);
                    }
                }
                catch
                {
                    success = false;
                }

                if (!success)
                {
                    throw new InvalidOperationException("Username/Password is invalid.");
                }
                // For a client id with no locks, the call does nothing once the password is valid.
                if (locks.ContainsKey(clientId))
                {
                    List<string> clientLocks = locks[clientId];
                    if (!clientLocks.Contains(account.AccountID))
                    {
                        throw new InvalidOperationException("The portal instance can only be unlocked by the same user that locked it.");
                    }

                    clientLocks.Remove(account.AccountID);

                    // Drops the key when the last locker leaves, so IsPortalLocked returns false
                    // at once for that client.
                    if (clientLocks.Count == 0)
                    {
                        locks.Remove(clientId);
                    }
                }

            }
        }

        [IgnoreAccessRestrictions]
        [IgnoreUserContextMissing]
        public bool IsPortalLocked(AbstractUserContext user, string clientId)
        {
            // A missing user, an unknown client id or an account that cannot be read all mean the
            // portal is not locked.
            if (user == null)
            {
                return false;
            }
            if (!locks.ContainsKey(clientId))
            {
                return false;
            }
            string accountId = null;
            try
            {
                Account account = user.GetAccount();
                if (account != null)
                {
                    accountId = account.AccountID;
                }
            }
            catch
            {
                accountId = null;
            }
            bool result;
            if (accountId != null)
            {
                lock (syncRoot)
                {
                    result = (locks[clientId]).Contains(accountId);
                }
            }
            else
            {
                return false;
            }
            return result;
        }

        public void Initialize()
        {
        }
    }
}
