using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    /// <summary>
    /// Tells the other servers of a cluster what changed on this one: cache entries that changed or
    /// went away, caches to clear and server events. The updates are queued and sent in batches,
    /// about every half second, to every live peer through its peer cache service, which applies
    /// each update (IPeerUpdateEvent.Apply). Nothing is queued while clustering is off, while the
    /// instance is not started, while there is no peer, or on a thread that is itself applying
    /// updates received from a peer (StartDoNotUpdate), so that updates do not bounce back.
    /// </summary>
    public static class NotifyClusterHelper
    {
        private static Log log = new Log("PeerCache");

        private const string IpRegexPattern = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";

        /// <summary>
        /// Changes keyed by cache name plus id, so repeated changes of one entry between two
        /// sends go out once, as the latest.
        /// </summary>
        private static ConcurrentDictionary<string, IPeerUpdateEvent> changes = new ConcurrentDictionary<string, IPeerUpdateEvent>();
        private static ConcurrentQueue<IPeerUpdateEvent> clearings = new ConcurrentQueue<IPeerUpdateEvent>();
        private static ConcurrentQueue<IPeerUpdateEvent> serverEvents = new ConcurrentQueue<IPeerUpdateEvent>();

        /// <summary>
        /// Proxies per server address plus instance name; a proxy keeps its failure history.
        /// </summary>
        private static ConcurrentDictionary<string, ServerProxy> proxies = new ConcurrentDictionary<string, ServerProxy>();

        private static PlatformServer[] noServers = new PlatformServer[0];

        private static readonly object sendLock = new object();
        private static SendUpdatesJob job;

        [ThreadStatic]
        private static bool doNotUpdate;

        private const int BatchSize = 200;

        public static void AddChangeToList(PeerCacheData change, bool sendNow, bool evenWhenClusteringIsOff)
        {
            if (!CanQueue(evenWhenClusteringIsOff))
                return;

            // Entities whose type opts out of peer updates are not sent.
            ORMEntityAttribute entityAttribute = change.Object is BaseORMEntity ? ORMEntityAttribute.Of(change.Object.GetType()) : null;
            if (entityAttribute != null && entityAttribute.DoNotUpdatePeerCache)
                return;

            changes[(change.CacheName ?? change.TypeName) + change.CacheId] = change;
            Queued(sendNow);
        }

        public static void AddClearingToList(ClearPeerCacheData clearing, bool sendNow)
        {
            if (!CanQueue(false))
                return;

            clearings.Enqueue(clearing);
            Queued(sendNow);
        }

        public static void AddServerEventToList(NotifyServerEvent serverEvent, bool sendNow = false)
        {
            if (!CanQueue(false))
                return;

            serverEvents.Enqueue(serverEvent);
            Queued(sendNow);
        }

        /// <summary>
        /// While set on a thread, nothing that thread changes is passed to the peers.
        /// </summary>
        public static void StartDoNotUpdate()
        {
            doNotUpdate = true;
        }

        public static void EndDoNotUpdate()
        {
            doNotUpdate = false;
        }

        /// <summary>
        /// The live peers (they checked in lately) that have a dotted IPv4 address other than
        /// localhost; none while clustering is off. The server list is read at most once a minute.
        /// </summary>
        public static PlatformServer[] GetServersToBeNotified()
        {
            if (!ModuleSettingsAccessor<ClusteringSettings>.GetSettings().TurnOnClustering)
                return noServers;

            PlatformServer[] servers = EntityCache<PlatformServer>.GetCache().GetFreshEntities(TimeSpan.FromMinutes(1)) ?? noServers;
            return servers
                .Where(server => !string.IsNullOrEmpty(server.IpAddress)
                                 && !IPVerifier.IPIsLocalHost(server.IpAddress)
                                 && Regex.IsMatch(server.IpAddress, IpRegexPattern)
                                 && server.IsAlive)
                .ToArray();
        }

        public static ServerProxy GetPeerCacheServiceProxy(PlatformServer server)
        {
            return GetPeerCacheService(server.IpAddress, Settings.InstanceSettings.AppDomainName, server.EntityName);
        }

        /// <summary>
        /// The peer cache service of the given server and instance; the proxy is made once per
        /// address and instance and then reused.
        /// </summary>
        public static ServerProxy GetPeerCacheService(string serverAddress, string instanceName, string machineName)
        {
            return proxies.GetOrAdd(serverAddress + instanceName, key => new ServerProxy
            {
                IpAddress = serverAddress,
                InstanceName = instanceName,
                ServerName = machineName,
                Proxy = new PeerCacheServiceClient(GetPortalBaseURL(serverAddress, instanceName))
            });
        }

        /// <summary>
        /// The portal address of a server with the instance name, which the REST clients of the
        /// platform's services take: the cluster portal address the server saved, else its portal
        /// address, else one made of its IP address. A null instance name means this instance's.
        /// </summary>
        public static string GetServerPortalBaseURL(PlatformServer server, string instanceName = null)
        {
            instanceName = instanceName ?? Settings.InstanceSettings.AppDomainName;
            string portalUrl = !string.IsNullOrWhiteSpace(server.ClusterPortalBaseUrl) ? server.ClusterPortalBaseUrl : server.BaseUrlToPortal;
            if (string.IsNullOrWhiteSpace(portalUrl))
                return GetPortalBaseURL(server.IpAddress, instanceName);

            return portalUrl.TrimEnd('/') + "/" + instanceName;
        }

        private static string GetPortalBaseURL(string serverAddress, string instanceName)
        {
            return string.Format("{0}://{1}/{2}/{3}",
                ModuleSettingsAccessor<ClusteringSettings>.GetSettings().UseHttps ? "https" : "http",
                serverAddress,
                PeerCacheServiceHost.DECISIONS_CONSTANT,
                instanceName);
        }

        private static bool CanQueue(bool evenWhenClusteringIsOff)
        {
            if (doNotUpdate)
                return false;
            if (Settings.InstanceSettings == null || Settings.InstanceSettings.Status != InstanceStatus.Started)
                return false;
            if (!evenWhenClusteringIsOff && !ModuleSettingsAccessor<ClusteringSettings>.GetSettings().TurnOnClustering)
                return false;

            // With clustering off the peers are still the live servers of the cluster.
            PlatformServer[] servers = evenWhenClusteringIsOff ? GetAliveServers() : GetServersToBeNotified();
            return servers.Length > 0;
        }

        private static PlatformServer[] GetAliveServers()
        {
            PlatformServer[] servers = EntityCache<PlatformServer>.GetCache().GetFreshEntities(TimeSpan.FromMinutes(1)) ?? noServers;
            return servers.Where(server => !string.IsNullOrEmpty(server.IpAddress) && !IPVerifier.IPIsLocalHost(server.IpAddress)
                                           && Regex.IsMatch(server.IpAddress, IpRegexPattern) && server.IsAlive).ToArray();
        }

        private static void Queued(bool sendNow)
        {
            if (sendNow)
            {
                SendQueued();
                return;
            }

            lock (sendLock)
            {
                if (job == null)
                {
                    job = new SendUpdatesJob();
                    ThreadJobService.AddToQueue(DateUtilities.Now().AddMilliseconds(500), job, "Cluster Jobs");
                }
            }
        }

        /// <summary>
        /// Sends what is queued: clearings first, so a peer drops a whole cache before it gets
        /// entries of it, then changes, then server events.
        /// </summary>
        private static void SendQueued()
        {
            List<IPeerUpdateEvent> updates = new List<IPeerUpdateEvent>();
            IPeerUpdateEvent update;
            while (clearings.TryDequeue(out update))
                updates.Add(update);

            ConcurrentDictionary<string, IPeerUpdateEvent> sentChanges = Interlocked.Exchange(ref changes, new ConcurrentDictionary<string, IPeerUpdateEvent>());
            updates.AddRange(sentChanges.Values);

            while (serverEvents.TryDequeue(out update))
                updates.Add(update);

            if (updates.Count == 0)
                return;

            PlatformServer me = PlatformServer.GetMe();
            foreach (PlatformServer server in GetAliveServers())
            {
                ServerProxy proxy = GetPeerCacheServiceProxy(server);
                // A server that failed often in the last seconds is skipped rather than waited on.
                if (proxy.Failed())
                    continue;

                try
                {
                    for (int i = 0; i < updates.Count; i += BatchSize)
                    {
                        proxy.Proxy.ApplyUpdates(me.IpAddress, updates.Skip(i).Take(BatchSize).ToArray());
                    }
                }
                catch (Exception ex)
                {
                    proxy.AddFail();
                    log.Error(ex, string.Format("Cannot send updates to {0}[{1}].  Turn on debug logging to see more details.", server.IpAddress, server.EntityName));
                }
            }
        }

        public class ServerProxy
        {
            public string IpAddress;
            public string ServerName;
            public string InstanceName;
            public IPeerCacheService Proxy;

            private TimeBoundCache<string, DateTime> fails = new TimeBoundCache<string, DateTime>(TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5));

            /// <summary>
            /// Failures are counted per second.
            /// </summary>
            public void AddFail()
            {
                fails[DateTime.UtcNow.ToString()] = DateTime.UtcNow;
            }

            /// <summary>
            /// True while more than 10 failure seconds are remembered; each is forgotten after 5
            /// seconds, so a failing server is tried again soon.
            /// </summary>
            public bool Failed()
            {
                return fails.Size > 10;
            }
        }

        private class SendUpdatesJob : IThreadJob
        {
            private string id = SequentialGuid.NewGuid().ToString();

            public string Id
            {
                get { return id; }
            }

            public void Run()
            {
                lock (sendLock)
                {
                    job = null;
                }

                try
                {
                    SendQueued();
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Cannot send updates to the servers of the cluster");
                }
            }
        }
    }
}
