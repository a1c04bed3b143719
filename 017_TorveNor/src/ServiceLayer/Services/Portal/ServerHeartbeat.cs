/*
 * Stores the last check-in time of a server in the server_heartbeat table, one row per server IP,
 * with ORM caching turned off for this entity.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.ServiceLayer.Services.Portal
{
    [ORMEntity("server_heartbeat", CachePolicy = ORMCachePolicy.DoNotCache)]
    public class ServerHeartbeat : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        private String _serverIp;
        public String ServerIp 
        {
            get { return _serverIp; }
            set { _serverIp = value; }
        }

        [ORMField]
        private DateTime lastCheckin;
        public DateTime LastCheckin
        {
            get { return lastCheckin; }
            set { lastCheckin = value; }
        }

        
    }
}
