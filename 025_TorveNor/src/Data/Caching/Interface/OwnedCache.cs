/*
 * Plain holder for a cache's configuration name, instance name and cache Type, with no checks on
 * what is assigned.
 */
using System;

namespace TorveNor.Data.Caching.Interface
{
    public class OwnedCache
    {
        /// <summary>
        /// All three fields start null, and each setter stores whatever it is given, null included.
        /// </summary>
        private string configName;
        private string instanceName;
        private Type type;

        public string ConfigName
        {
            get
            {
                return configName;
            }
            set
            {
                configName = value;
            }
        }

        public string InstanceName
        {
            get
            {
                return instanceName;
            }
            set
            {
                instanceName = value;
            }
        }


        public Type CacheType
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }
    }
}
