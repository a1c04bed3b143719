/*
 * Holds the single IInstancesManager for the process. It can be registered once, and GetManager
 * returns null until then.
 */
using System;

namespace TorveNor.ServiceLayer
{
    public static class InstancesManagerHolder
    {
        private static IInstancesManager instancesManager;

        public static IInstancesManager GetManager()
        {
            return instancesManager;
        }

        public static void RegisterManager(IInstancesManager manager)
        {
            // The already-registered check runs first, so passing null after a registration throws
            // LoggedException, not ArgumentNullException.
            if (instancesManager != null)
            {
                throw new LoggedException("instances manager has already been registered");
            }
            if (manager == null)
            {
                throw new ArgumentNullException("manager");
            }
            instancesManager = manager;
        }

        private static Log log = new Log("Utilities");
    }
}
