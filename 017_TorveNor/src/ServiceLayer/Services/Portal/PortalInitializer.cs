/*
 * Keeps a process-wide, lock-guarded set of initializer class names; registering the same name
 * twice has no effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Portal
{
    public class PortalInitializer
    {
        private HashSet<string> registeredInitializers = new HashSet<string>();
        private static PortalInitializer instance = new PortalInitializer();

        public static PortalInitializer Instance
        {
            get { return instance; }
        }

        private object listLock = new object();

        public void Register(string className)
        {
            lock (listLock)
            {
                if (registeredInitializers.Contains(className) == false)
                {
                    registeredInitializers.Add(className);
                }
            }
        }

        /// <summary>
        /// Returns a copy made under the lock, so callers can iterate it while other threads
        /// register names.
        /// </summary>
        public string[] GetRegisteredInitializers()
        {
            lock (listLock)
            {
                return registeredInitializers.ToArray();
            }
        }
    }
}
