using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities.Messaging
{
    /// <summary>
    /// Represents a repository for notification buses.
    /// </summary>
    public static class NotificationBusRepository
    {
        #region Initializations

        /// <summary>
        /// Keyed by bus id; every read and write of this dictionary happens under busesLockObject.
        /// </summary>
        private static Dictionary<string, INotificationBus> buses;
        private static object busesLockObject;

        /// <summary>
        /// Interceptors are matched per send, so one with no BusIds receives every bus.
        /// </summary>
        private static List<INotificationInterceptor> interceptors;
        private static object interceptorsLockObject;

        static NotificationBusRepository()
        {
            buses = new Dictionary<string, INotificationBus>();
            // The collection's own SyncRoot is used as the lock, so any code that locks the same
            // SyncRoot joins this locking.
            busesLockObject = ((System.Collections.ICollection)buses).SyncRoot;

            interceptors = new List<INotificationInterceptor>();
            interceptorsLockObject = ((System.Collections.ICollection)interceptors).SyncRoot;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Creates a new notification bus.
        /// </summary>
        /// <param name="id">The id of the notification bus to create.</param>
        /// <returns>The created notification bus.</returns>
        public static INotificationBus Create(string id)
        {
            lock (busesLockObject)
            {
                // Replaces any bus already stored under the same id, so callers holding the old
                // instance no longer reach the repository's copy.
                INotificationBus result = new NotificationBus() { Id = id };
                buses[result.Id] = result;
                return result;
            }
        }

        /// <summary>
        /// Gets existing notification bus as specified by <paramref name="id"/>.
        /// </summary>
        /// <param name="id">The notification bus id to be retrieved.</param>
        /// <returns>Either the found notification bus or a newly created notification bus.</returns>
        public static INotificationBus GetBus(string id)
        {
            lock (busesLockObject)
            {
                // Create re-enters busesLockObject on the same thread, which Monitor allows, so
                // the lookup and the create stay one atomic step.
                return buses.ContainsKey(id) ? buses[id] : Create(id);
            }
        }

        /// <summary>
        /// This method is called to send a notification along a notification bus specified by <paramref name="busId"/>.
        /// If interceptors are registered for the bus, the notification is handed to them instead of the bus.
        /// </summary>
        /// <param name="busId">The id of the bus on which notification is sent.</param>
        /// <param name="message">The notification message to be sent. This message can be a simple string message on the 
        /// notification bus.</param>        
        public static void Send(string busId, object message)
        {
            // Matches are copied out under the lock and delivered outside it, so an interceptor
            // can add or remove interceptors during SendEvent without deadlock.
            List<INotificationInterceptor> interceptorCollection = new List<INotificationInterceptor>();

            lock (interceptorsLockObject)
            {
                // An interceptor with null or empty BusIds matches every bus; otherwise the bus id
                // must appear in its list.
                interceptorCollection.AddRange(interceptors.Where(item => { return ArrayUtilities.IsEmpty(item.BusIds) || item.BusIds.Contains(busId); }));
            }

            // Frame 1 is the direct caller of Send; its declaring type is used to tell when an
            // interceptor is re-sending from inside its own code. Skipping the interceptor whose
            // type made this call keeps a re-send from looping back into that same interceptor.
            Type currentType = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().DeclaringType;
            interceptorCollection.RemoveAll(item => currentType != null && currentType.Equals(item.GetType()));

            if (interceptorCollection.Count > 0)
            {
                foreach (INotificationInterceptor interceptor in interceptorCollection)
                {
                    interceptor.SendEvent(busId, message);
                }
            }
            else
            {
                // When any other interceptor matches, the bus itself never receives the message; it
                // only gets it when none match.
                INotificationBus result = GetBus(busId);
                if (result == null) result = Create(busId);
                result.Send(message);
            }
        }

        /// <summary>
        /// Removes an existing notification bus from notification bus repository.
        /// </summary>
        /// <param name="notificationBus">The notification bus to be removed.</param>
        public static void RemoveBus(INotificationBus notificationBus)
        {
            lock (busesLockObject)
            {
                // A null bus or an unknown id is ignored rather than throwing.
                if (notificationBus == null || !buses.ContainsKey(notificationBus.Id)) return;
                buses.Remove(notificationBus.Id);
            }
        }

        /// <summary>
        /// Adds a new interceptor to the interceptor collection in interceptor repository.
        /// </summary>
        /// <param name="interceptor">The interceptor to be added to interceptor collection.</param>
        public static void AddInterceptor(INotificationInterceptor interceptor)
        {
            // Null interceptors are dropped here, so Send never sees a null entry.
            if (interceptor == null) return;

            lock (interceptorsLockObject)
            {
                interceptors.Add(interceptor);
            }
        }

        /// <summary>
        /// Removes an existing interceptor from interceptor collection in interceptor repository.
        /// </summary>
        /// <param name="interceptor">The interceptor to be removed from interceptor collection.</param>
        public static void RemoveInterceptor(INotificationInterceptor interceptor)
        {
            if (interceptor == null) return;

            lock (interceptorsLockObject)
            {
                // Only the first matching entry is removed, so an interceptor added twice stays
                // registered once.
                interceptors.Remove(interceptor);
            }
        }

        #endregion
    }
}
