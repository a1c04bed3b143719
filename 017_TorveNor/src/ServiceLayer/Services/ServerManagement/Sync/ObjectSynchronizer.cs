using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ServerManagement.Communication;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement.Sync
{
    /// <summary>
    /// An utility to sync data between all instances.
    /// </summary>
    public static class ObjectSynchronizer
    {
        private static Log log = new Log(typeof(ObjectSynchronizer));

        /// <summary>
        /// The deny list is per thread, so denying an id here never blocks syncs started on other
        /// threads, and each thread begins with an empty list.
        /// </summary>
        [ThreadStatic]
        private static List<string> wontSyncObjects;

        //synchronization should not run within a synchronization thread
        private static List<string> WontSyncObjects => wontSyncObjects ?? (wontSyncObjects = new List<string>());

        /// <summary>
        /// Marks an id so that every sync call on this thread skips it until it is allowed again;
        /// denying twice keeps one entry.
        /// </summary>
        public static void DenyObjectToSync(string id)
        {
            if (!WontSyncObjects.Contains(id))
                WontSyncObjects.Add(id);
        }
        
        /// <summary>
        /// Lifts a deny on this thread; allowing an id that was never denied does nothing.
        /// </summary>
        public static void AllowObjectToSync(string id)
        {
            if (WontSyncObjects.Contains(id))
                WontSyncObjects.Remove(id);
        }

        private static bool CanSyncObject(string id)
        {
            return !WontSyncObjects.Contains(id);
        }

        /// <summary>
        /// Synchronizes the entity to all instances
        /// </summary>
        /// <param name="entity">The entity to sync.</param>
        /// <param name="options">The options to control syncing.</param>
        public static void SyncObject(BaseORMEntity entity, SyncOptions options)
        {
            SyncObject(WritableHelper.Write(entity), options);
        }

        /// <summary>
        /// Synchronizes the raw entity data to all instances
        /// </summary>
        /// <param name="data">The raw entity data to sync.</param>
        /// <param name="options">The options to control syncing.</param>
        public static void SyncObject(byte[] data, SyncOptions options)
        {
            //check if the object is allowed to sync
            if (!CanSyncObject(options.ID))
                return;

            //Account
            if (options.Type == typeof(Account).FullName)
            {
                // Queues one job per instance the account is joined to; an account with no joins
                // queues nothing and returns quietly.
                foreach (var join in InstanceUserJoin.GetByAccount(options.ID))
                {
                    // Each job is queued to run now and creates its own history record, so every
                    // instance retries independently.
                    ThreadJobService.AddToQueue(DateUtilities.Now(), new SyncDataJob(join.Instance.FolderID, data, options), SyncDataJob.QUEUE_NAME);
                }
                return;
            }

            // Only accounts are routed here; any other type name fails loudly instead of being
            // dropped.
            throw new NotSupportedException($"The unknown type encountered to sync data");
        }

        /// <summary>
        /// Synchronizes an entity to a specific instance
        /// </summary>
        /// <param name="entity">The entity to sync.</param>
        /// <param name="options">The options to control syncing.</param>
        /// <param name="instanceId">The instance id.</param>
        public static void SyncObjectToInstance(object entity, SyncOptions options, string instanceId)
        {
            SyncObjectToInstance(WritableHelper.Write(entity), options, instanceId);
        }

        /// <summary>
        /// Synchronizes an raw entity data to a specific instance
        /// </summary>
        /// <param name="data">The raw data of an entity to sync.</param>
        /// <param name="options">The options to control syncing.</param>
        /// <param name="instanceId">The instance id.</param>
        public static void SyncObjectToInstance(byte[] data, SyncOptions options, string instanceId)
        {
            //check if the object is allowed to sync
            if (!CanSyncObject(options.ID))
                return;

            //Account
            if (options.Type == typeof(Account).FullName)
            {
                // Queued to the given instance even if the account has no join to it.
                ThreadJobService.AddToQueue(DateUtilities.Now(), new SyncDataJob(instanceId, data, options), SyncDataJob.QUEUE_NAME);
                return;
            }

            // Unlike SyncObject, an unsupported type raises NotImplementedException here.
            throw new NotImplementedException($"The unknown type encountered to sync data");
        }

        /// <summary>
        /// Syncs entity to the control instance
        /// </summary>
        /// <param name="obj">The object to sync.</param>
        /// <param name="options">The options to control syncing.</param>
        public static void SyncToControl(object obj, SyncOptions options)
        {
            SyncToControl(WritableHelper.Write(obj), options);
        }

        /// <summary>
        /// Syncs raw entity data to the control instance
        /// </summary>
        /// <param name="data">The raw entity data of an entity to sync.</param>
        /// <param name="options">The options to control syncing.</param>
        public static void SyncToControl(byte[] data, SyncOptions options)
        {
            //check if the object is allowed to sync
            if (!CanSyncObject(options.ID))
                return;

            // Sent straight to the control instance, with no queue, history record or retry.
            Communication.ControlInstanceCommunicationProxy.SyncObject(data, options);
        }

        /// <summary>
        /// Syncs the pending objects to the instance.
        /// </summary>
        /// <param name="instanceId">The instance id.</param>
        public static void SyncPendingObjectsToInstance(string instanceId)
        {
            //needs a user context. but that's allright, because typically this function is called from a synchronous source... which requries a context
            var uc = new SystemUserContext();
            // The context must be registered before pending records are read and replayed, and it
            // is unregistered in finally even if a replay throws.
            UserContextHolder.Register(uc);
            try
            {
                // A null result is treated as nothing pending.
                var syncHistoryCollection = SyncHistory.GetPendingSyncToInstance(instanceId) ?? new SyncHistory[0];

                foreach (var syncHistory in syncHistoryCollection)
                {
                    syncHistory.SyncMe();
                }
            }
            finally
            {
                UserContextHolder.UnRegister(uc, true);
            }
        }
    }
}
