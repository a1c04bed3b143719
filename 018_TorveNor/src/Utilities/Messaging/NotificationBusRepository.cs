/*
 * Process-wide registry of notification buses keyed by id, plus a list of interceptors, each
 * guarded by a lock on its own collection's SyncRoot. GetBus creates a bus on first use. Send
 * passes a message either to the matching interceptors or to the local bus, and RemoveBus drops a
 * bus from the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.SL;

namespace TorveNor.Utilities.Messaging
{
    public static class NotificationBusRepository
    {
        private static Dictionary<string, INotificationBus> buses;
        private static object busesLockObject;
        private static List<INotificationInterceptor> interceptors;
        private static object interceptorsLockObject;

        static NotificationBusRepository()
        {
            buses = new Dictionary<string, INotificationBus>();
            busesLockObject = ((System.Collections.ICollection)buses).SyncRoot;
            interceptors = new List<INotificationInterceptor>();
            interceptorsLockObject = ((System.Collections.ICollection)interceptors).SyncRoot;
        }

        public static INotificationBus Create(string id)
        {
            lock (busesLockObject)
            {
                INotificationBus bus = new NotificationBus() { Id = id };
                // An existing bus with the same id is replaced, so its registrations can no longer
                // be reached through the repository.
                buses[bus.Id] = bus;
                return bus;
            }
        }

        public static INotificationBus GetBus(string id)
        {
            lock (busesLockObject)
            {
                // Create takes the same lock again on this thread, which C# lock allows because it
                // is reentrant.
                return buses.ContainsKey(id) ? buses[id] : Create(id);
            }
        }

        public static void Send(string busId, object message)
        {
            // Matching interceptors are copied while the lock is held, so they are called after
            // the lock is released.
            List<INotificationInterceptor> currentInterceptors = new List<INotificationInterceptor>();
            lock (interceptorsLockObject)
            {
                // An interceptor whose BusIds is empty matches every bus.
                currentInterceptors.AddRange(interceptors.Where(item =>
                    ArrayUtilities.IsEmpty(item.BusIds) ||
                    item.BusIds.Contains(busId)));
            }
            System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
            // Frame 1 is the caller of Send; the interceptor whose type made this call is skipped.
            System.Diagnostics.StackFrame f = t.GetFrame(1);
            Type currentT = f.GetMethod().DeclaringType;
            currentInterceptors.RemoveAll(item => item.GetType().Equals(currentT));
            // When any other interceptor matches, the message is handed only to the interceptors
            // and not delivered to the local bus.
            if (currentInterceptors.Count > 0)
            {
                foreach (INotificationInterceptor interceptor in currentInterceptors)
                    interceptor.SendEvent(busId, message);
            }
            else
            {
                // When no interceptor is left, the message goes to the bus for busId, which is
                // created if absent.
                var bus = GetBus(busId);
                if (bus == null)
                    bus = Create(busId);
                bus.Send(message);
            }
        }

        public static void RemoveBus(INotificationBus notificationBus)
        {
            lock (busesLockObject)
            {
                // A null bus, or one whose id is not in the registry, is ignored.
                if (notificationBus == null || !buses.ContainsKey(notificationBus.Id))
                    return;
                buses.Remove(notificationBus.Id);
            }
        }

        public static void AddInterceptor(INotificationInterceptor interceptor)
        {
            if (interceptor == null)
                return;
            lock (interceptorsLockObject)
            {
                // Duplicates are allowed, so an interceptor added twice receives each message
                // twice until it has been removed twice.
                interceptors.Add(interceptor);
            }
        }

        public static void RemoveInterceptor(INotificationInterceptor interceptor)
        {
            if (interceptor == null)
                return;
            lock (interceptorsLockObject)
            {
                interceptors.Remove(interceptor);
            }
        }
    }
}
