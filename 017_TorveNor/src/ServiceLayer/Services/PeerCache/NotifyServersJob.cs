/*
 * Collects cache changes, cache clearings, events and server events passed to it and sends them in
 * batches to the other live servers of the cluster over WCF. The static Add methods drop an item
 * when clustering is off, the instance is not started, a peer-cache delivery is in progress or no
 * peer qualifies. Otherwise they put it in a static concurrent collection and call EnsureQueued. A
 * static job instance, run through ThreadJobService, drains those collections in Run. It pushes
 * their contents to the peers from GetServersToBeNotified through proxies cached per server and
 * instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text.RegularExpressions;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    public class NotifyServersJob : IThreadJob
    {
        static Log log = new Log("PeerCache");
        /// <summary>
        /// Per entity type, whether its ORMEntityAttribute has DoNotUpdatePeerCache set; filled
        /// lazily by AddChangeToList so the attribute is read once per type.
        /// </summary>
        static ConcurrentDictionary<Type, bool> doNotUpdateForType = new ConcurrentDictionary<Type, bool>();
        /// <summary>
        /// Pending changes keyed by CacheName followed by CacheId, so a later change to the same
        /// entry replaces the earlier one before it is sent.
        /// </summary>
        static ConcurrentDictionary<string, PeerCacheData> cacheChangesList = new ConcurrentDictionary<string, PeerCacheData>();
        /// <summary>
        /// Run replaces this bag and the other pending collections with new instances instead of
        /// clearing them.
        /// </summary>
        static ConcurrentBag<PeerCacheData> cacheClearingList = new ConcurrentBag<PeerCacheData>();
        static ConcurrentBag<NotifyEvent> eventsToSend = new ConcurrentBag<NotifyEvent>();
        static ConcurrentBag<NotifyServerEvent> serverEventList = new ConcurrentBag<NotifyServerEvent>();
        static ORM<PlatformServer> orm = new ORM<PlatformServer>();
        /// <summary>
        /// Shared empty result returned by GetServersToBeNotified when clustering is off.
        /// </summary>
        static PlatformServer[] emptyList = new PlatformServer[0];

        static ConcurrentDictionary<string, ServerProxy> proxies = new ConcurrentDictionary<string, ServerProxy>();

        /// <summary>
        /// Loaded on first use and kept in _cSettings for the process lifetime, so later changes to
        /// ClusteringSettings are not seen through this property.
        /// </summary>
        static TorveNor.ServiceLayer.Services.Portal.ClusteringSettings CSettings
        {
            get
            {
                return _cSettings ?? (_cSettings = ModuleSettingsAccessor<TorveNor.ServiceLayer.Services.Portal.ClusteringSettings>.GetSettings()); 
            }
        }
        static TorveNor.ServiceLayer.Services.Portal.ClusteringSettings _cSettings;


        /// <summary>
        /// ThreadStatic: StartDoNotUpdate and EndDoNotUpdate affect only the calling thread, and
        /// only AddChangeToList consults it.
        /// </summary>
        [ThreadStatic]
        static bool doNotUpdateCache = false;

        public static void AddServerEventToList(NotifyServerEvent serverEvent)
        {
            // The same gates appear in each Add method: nothing is queued during a peer-cache
            // delivery, before the instance is started, or with clustering off.
            if (PeerCacheService.deliveringCache || Settings.InstanceSettings.Status != InstanceStatus.Started || !CSettings.TurnOnClustering)
                return;

            // With no qualifying peer nothing is stored, so the collections do not fill with items
            // no one would receive.
            if (GetServersToBeNotified().Length == 0)
                return; 

            // While PeerCacheService is delivering server events, new server events are dropped
            // instead of queued.
            if (!PeerCacheService.deliveringServerEvents)
            {
                serverEventList.Add(serverEvent);
                EnsureQueued();
            }
            
        }

        public static void AddChangeToList(PeerCacheData change)
        {
            if (PeerCacheService.deliveringCache || Settings.InstanceSettings.Status != InstanceStatus.Started || !CSettings.TurnOnClustering)
                return; 
            
            if (doNotUpdateCache)
                return; 
            
            bool ignore = false; 
            
            object entity = change.Object; 
            
            // Only BaseORMEntity objects are checked; for null or other objects ignore stays false
            // and the change is queued.
            if (entity != null && entity is BaseORMEntity)
            {
                // On a cache hit ignore takes the stored value; on a miss the attribute is read
                // and the result stored for the type.
                if (!doNotUpdateForType.TryGetValue(entity.GetType(), out ignore))
                {
                    var attr = entity.GetType().GetCustomAttribute<TorveNor.Data.ORMapper.ORMEntityAttribute>(); 

                    if (attr != null && attr.DoNotUpdatePeerCache)
                    {
                        ignore = true; 
                        doNotUpdateForType[entity.GetType()] = true; 
                    }
                    else
                    {
                        doNotUpdateForType[entity.GetType()] = false; 
                    }
                }
            }


            if (ignore)
                return; 
           
            if (GetServersToBeNotified().Length == 0)
                return; 

            // For CacheName Users and CacheId 42 the key is Users42; the write replaces any change
            // already queued under it.
            cacheChangesList[change.CacheName + change.CacheId] = change;
            EnsureQueued();
        }

        public static void AddClearingToList(PeerCacheData change)
        {
            // Unlike the other Add methods, a null InstanceSettings passes the status gate here.
            if (PeerCacheService.deliveringCache || ( Settings.InstanceSettings !=null &&  Settings.InstanceSettings.Status != InstanceStatus.Started )|| !CSettings.TurnOnClustering)
                return;

            if (GetServersToBeNotified().Length == 0)
                return; 

            cacheClearingList.Add(change);
            EnsureQueued();
        }

        public static void AddEventToList(NotifyEvent eventData)
        {
            if (PeerCacheService.deliveringCache || Settings.InstanceSettings.Status != InstanceStatus.Started || !CSettings.TurnOnClustering)
                return;

            if (GetServersToBeNotified().Length == 0)
                return; 
            
            eventsToSend.Add(eventData);
            EnsureQueued();
        }

        private static void EnsureQueued()
        {
            // The constructor assigns instance and queues a first run 15 seconds ahead; running is
            // still false afterwards, so UpdateNextRun also queues one at the 500 ms interval.
            if (instance == null)
                instance = new NotifyServersJob(TimeSpan.FromMilliseconds(500));

            if (!instance.running)
                instance.UpdateNextRun();
        }

        /// <summary>
        /// True from UpdateNextRun until a Run ends with nothing left to send; while true,
        /// EnsureQueued schedules nothing.
        /// </summary>
        bool running = false; 

        static NotifyServersJob instance;
        TimeSpan interval;

        string id = SequentialGuid.NewGuid().ToString();
        
        public NotifyServersJob(TimeSpan interval)
        {
            instance = this;
            this.interval = interval;
            ThreadJobService.AddToQueue(DateUtilities.Now().AddSeconds(15), this);
        }

        public string Id
        {
            get 
            {
                return id;
            }
        }

        public void Run()
        {
            // Before the instance is started nothing is sent; the job only reschedules and running
            // stays true.
            if (Settings.InstanceSettings.Status != InstanceStatus.Started)
            {
                UpdateNextRun();
            }
            else if (GetServersToBeNotified().Length == 0) 
            {
                // With no peers left, all pending items are discarded by swapping in empty
                // collections, and the job stops until the next Add call.
                cacheClearingList = new ConcurrentBag<PeerCacheData>();
                cacheChangesList = new ConcurrentDictionary<string, PeerCacheData>();
                eventsToSend = new ConcurrentBag<NotifyEvent>();
                serverEventList = new ConcurrentBag<NotifyServerEvent>();
                running = false;
            }
            else
            {
                try
                {
                    log.LogDebug(this, "Notifying cache clearing to servers in cluster");
                    // Each collection is captured and replaced before sending, so items added
                    // during the sends land in the new collection and are handled by a later run.
                    var last50ClearList = cacheClearingList;
                    cacheClearingList = new ConcurrentBag<PeerCacheData>();
                    foreach (var cacheToClear in last50ClearList)
                    {
                        NotifyCacheClearingToCluster(cacheToClear.CacheName);
                    }

                    log.LogDebug(this, "Notifying cache changes / removal to servers in cluster");
                    
                    // Per run the order is clearings, then changes, then events, then server
                    // events.
                    var last50ChangeList = new List<PeerCacheData>();
                    var tempChangesList = cacheChangesList;
                    cacheChangesList = new ConcurrentDictionary<string, PeerCacheData>();


                    last50ChangeList.AddRange(tempChangesList.Values);
                    if (last50ChangeList.Count != 0)
                    {
                        NotifyCacheChangeToCluster(last50ChangeList.ToArray());
                    }



                    var last50EventList = eventsToSend; 
                    eventsToSend = new ConcurrentBag<NotifyEvent>();
                    if (last50EventList.Count != 0)
                    {
                        NotifyServersOfEvents(last50EventList.ToList());
                    }

                    var last50ServerEvents = serverEventList;
                    serverEventList = new ConcurrentBag<NotifyServerEvent>();

                    if (last50ServerEvents.Count > 0)
                    {
                        NotifyServerEvents(last50ServerEvents.ToList());
                    }
                }
                finally
                {
                    // Items that arrived while sending keep the job scheduled; otherwise running
                    // is cleared so the next Add call schedules a run. Items already drained are
                    // not put back when a send fails.
                    if (eventsToSend.Count != 0 || cacheChangesList.Count != 0 || cacheClearingList.Count != 0 || serverEventList.Count != 0)
                    {
                        UpdateNextRun();
                    }
                    else 
                    {
                        running = false; 
                    }
                }
                

            }
        }

        /// <summary>
        /// Each usable peer gets one ServerEvent call per event; an exception stops the remaining
        /// events for that peer, records a fail and moves on to the next peer.
        /// </summary>
        private void NotifyServerEvents(List<NotifyServerEvent> copyServerEventList)
        {
            PlatformServer Me = PlatformServer.GetMe();
            PlatformServer[] servers = GetServersToBeNotified();

            foreach (PlatformServer server in servers)
            {
                ServerProxy proxy = GetPeerCacheServiceProxy(server);
                // Peers whose proxy reports Failed are skipped for this batch.
                if (proxy.Failed())
                {
                    continue;
                }
                try
                {
                    foreach (var serverEvent in copyServerEventList)
                    {
                        proxy.Proxy.ServerEvent(Me.IpAddress, serverEvent);
                    }
                }
                catch (Exception ex)
                {
                    proxy.AddFail();

                    log.Error(ex, String.Format("Cannot send event to {0}[{1}].  Turn on debug logging to see more details.", server.IpAddress, server.Name));
                    log.LogDebug(this, ex.ToString());
                }
            }
        }

        private void NotifyServersOfEvents(List<NotifyEvent> copyEventList)
        {
            PlatformServer Me = PlatformServer.GetMe();
            PlatformServer[] servers = GetServersToBeNotified();

            foreach (PlatformServer server in servers)
            {
                ServerProxy proxy = GetPeerCacheServiceProxy(server);
                if (proxy.Failed())
                {
                    continue;
                }
                try
                {
                    if (copyEventList != null && copyEventList.Count() > 0)
                    {
                        var eSends = (copyEventList ?? new List<NotifyEvent>()).Select(s => new EventInfo { BroadCast = s.Broadcast, EventData = s }).ToArray();
                        // Batches hold at most 100: 450 events give counts 4, so items 0 to 399 go
                        // in four calls and the remaining 50 are copied from index 400. 100 or
                        // fewer go in a single call.
                        int maxSize = 100;
                        if (eSends != null && eSends.Count() > maxSize)
                        {
                            int counts = eSends.Count() / maxSize;
                            for (int i = 0; i < counts; i++)
                            {
                                var eSendsTempData = new EventInfo[maxSize];
                                Array.Copy(eSends, maxSize * (i), eSendsTempData, 0, maxSize);
                                proxy.Proxy.PublishEvent(Me.IpAddress, eSendsTempData);
                            }
                            if (eSends.Count() % maxSize > 0)
                            {
                                var remainingEsends = eSends.Count() % maxSize;
                                var eSendsTempData = new EventInfo[remainingEsends];
                                Array.Copy(eSends, eSends.Count() - remainingEsends, eSendsTempData, 0, remainingEsends);
                                proxy.Proxy.PublishEvent(Me.IpAddress, eSendsTempData);
                            }

                        }
                        else
                        {
                            proxy.Proxy.PublishEvent(Me.IpAddress, eSends);
                        }
                    }

                }
                catch (Exception ex)
                {
                    proxy.AddFail();
                    log.Error(ex, String.Format("Cannot notify server of events {0}[{1}].  Turn on debug logging to see more details.", server.IpAddress, server.Name));
                    log.LogDebug(this, ex.ToString());
                }
            }
        }



        void UpdateNextRun()
        {
            running = true;
            DateTime nextRun = DateUtilities.Now().Add(interval);
            ThreadJobService.AddToQueue(nextRun, this, "Cluster Jobs");
        }

        private void NotifyCacheChangeToCluster(PeerCacheData[] peerCacheDatas)
        {
            PlatformServer Me = PlatformServer.GetMe();
            PlatformServer[] servers = GetServersToBeNotified();

            // Same batching as events with 200 per call: 450 changes give two full chunks and a
            // 50-item chunk starting at index 400.
            const int chunkSize = 200;

            foreach (PlatformServer server in servers)
            {
                ServerProxy proxy = GetPeerCacheServiceProxy(server);
                if (proxy.Failed())
                {
                    continue;
                }
                try
                {
                    if (peerCacheDatas != null)
                    {
                        // The listing of every CacheName[CacheId] is built only when debug logging
                        // is on.
                        if (log.IsDebugEnabled) log.LogDebug(this, "Changed Entities - Sending[" + peerCacheDatas.Length + "] : " + string.Join(Environment.NewLine, peerCacheDatas.Select(e => e.CacheName + "[" + e.CacheId + "]").ToArray()));

                        int chunkCount = peerCacheDatas.Count() / chunkSize;
                        for (int i = 0; i < chunkCount; i++)
                        {
                            var chunk = new PeerCacheData[chunkSize];
                            Array.Copy(peerCacheDatas, chunkSize * (i), chunk, 0, chunkSize);
                            proxy.Proxy.CachedEntitiesChanged(Me.IpAddress, chunk);
                        }
                        if (peerCacheDatas.Count() % chunkSize > 0)
                        {
                            int remainderChunkSize = peerCacheDatas.Length % chunkSize;
                            var remainderChunk = new PeerCacheData[remainderChunkSize];
                            Array.Copy(peerCacheDatas, peerCacheDatas.Length - remainderChunkSize, remainderChunk, 0, remainderChunkSize);
                            proxy.Proxy.CachedEntitiesChanged(Me.IpAddress, remainderChunk);
                        }
                    }
                }
                catch (Exception ex)
                {
                    proxy.AddFail();
                    log.Error(ex, String.Format("Cannot send change to cached server {0}[{1}].  Turn on debug logging to see more details.", server.IpAddress, server.Name));
                    log.LogDebug(this, ex.ToString());
                }
            }
        }

        /// <summary>
        /// One ClearCache call per usable peer for the given cache name; a failure records a fail
        /// and the loop continues.
        /// </summary>
        private void NotifyCacheClearingToCluster(string cacheName)
        {
            PlatformServer Me = PlatformServer.GetMe();
            PlatformServer[] servers = GetServersToBeNotified();


            foreach (PlatformServer server in servers)
            {
                ServerProxy proxy = GetPeerCacheServiceProxy(server);
                if (proxy.Failed())
                {
                    continue;
                }

                try
                {
                    proxy.Proxy.ClearCache(Me.IpAddress, cacheName);
                }
                catch (Exception ex)
                {
                    proxy.AddFail();
                    log.Error(ex, String.Format("Cannot notify cache to clear {0}[{1}].  Turn on debug logging to see more details.", server.IpAddress, server.Name));
                    log.LogDebug(this, ex.ToString());
                }
            }
        }

        #region Static
      

        /// <summary>
        /// Unlike the batched senders, this does not check Failed or record a fail; an error for
        /// one server is logged and the loop continues.
        /// </summary>
        internal static void NotifyInstanceRestartToCluster(TorveNor.ServiceLayer.Utilities.InstanceType instanceType, string instanceId)
        {
            PlatformServer Me = PlatformServer.GetMe();
            PlatformServer[] servers = GetServersToBeNotified();

            foreach (PlatformServer server in servers)
            {
                try
                {
                    ServerProxy proxy = GetPeerCacheServiceProxy(server);
                    proxy.Proxy.RestartInstance(Me.IpAddress, instanceType, instanceId);
                }
                catch (Exception ex)
                {
                    log.Error(ex, "can't send restart notification to clustered server: " + server.IpAddress);
                }
            }
        }

        /// <summary>
        /// Peers come from the entity cache via GetFreshEntities with a one-minute span. They are
        /// kept only if not local host, with a non-empty address matching the IPv4 pattern, and
        /// alive.
        /// </summary>
        internal static PlatformServer[] GetServersToBeNotified()
        {
            if (!CSettings.TurnOnClustering)
                return emptyList; 

            // Dotted-quad IPv4 with first octet 1 to 255 and the other three 0 to 255, no leading
            // zeros, so 0.x.x.x addresses and host names do not match.
            const string ipRegexPattern = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
            
            var data = EntityCache<PlatformServer>.GetCache().GetFreshEntities(TimeSpan.FromMinutes(1));
            PlatformServer[] servers = (data ?? new PlatformServer[0])
                .Where(server =>
                            !IPVerifier.IPIsLocalHost(server.IpAddress) && 
                            !String.IsNullOrEmpty(server.IpAddress) &&
                            Regex.IsMatch(server.IpAddress, ipRegexPattern) &&
                            server.IsAlive
                    ).ToArray();

            return servers; 
        }

        /// <summary>
        /// Pairs a WCF channel to one peer with a short-lived record of its send failures.
        /// </summary>
        public class ServerProxy
        {
            public string IpAddress;
            public string ServerName;
            public string InstanceName;
            public IPeerCacheService Proxy;

            public void AddFail() 
            {
                // Each failure is stored under the current UTC time in text form, in a
                // TimeBoundCache built with two five-second spans.
                fails[DateTime.UtcNow.ToString()] = DateTime.UtcNow;
            }

            public bool Failed() 
            {
                // True once more than 10 failure entries are held, that is from the 11th.
                return fails.CacheCount > 10;
            }

            public TimeBoundCache<string,DateTime> fails = new TimeBoundCache<string, DateTime>(TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5));
        }

        internal static ServerProxy GetPeerCacheServiceProxy(PlatformServer platformServer)
        {
            // This instance's AppDomainName is used as the instance name on the peer.
            return GetPeerCacheService(platformServer.IpAddress, Settings.InstanceSettings.AppDomainName, platformServer.EntityName);
        }


        /// <summary>
        /// The proxy is cached on first creation; later calls return it even if the HTTPS setting
        /// has since changed, and only a faulted channel is rebuilt on the same cached entry.
        /// </summary>
        public static ServerProxy GetPeerCacheService(string serverIP, string instanceName, string machineName)
        {
            string key = serverIP + instanceName; 
            ServerProxy proxyTalkToPeerCache = null;
            if (proxies.TryGetValue(key, out proxyTalkToPeerCache))
            {
                if (((ICommunicationObject)proxyTalkToPeerCache.Proxy).State != CommunicationState.Faulted)
                    return proxyTalkToPeerCache;
                ((ICommunicationObject)proxyTalkToPeerCache.Proxy).Abort();
            }

            // Read fresh here, unlike CSettings, but only when a proxy is built or rebuilt.
            var settings = ModuleSettingsAccessor<ClusteringSettings>.GetSettings(); 

            // The URL is scheme, server IP, a fixed path segment, the instance name, then
            // API/ClusteredPeerCacheService.
            string url = String.Format("{0}://{1}/{2}/{3}/API/{4}",
                                        (settings.UseHttps ? "https" : "http"),
                                        serverIP, 
                                        "DECISIONS",
                                        instanceName,
                                        "ClusteredPeerCacheService");

 
            EndpointAddress address = new EndpointAddress(url);
            BasicHttpBinding binding = new BasicHttpBinding();
            // Transport security goes with the https scheme; plain http uses none.
            if (settings.UseHttps)
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
            else
                binding.Security.Mode = BasicHttpSecurityMode.None;
            // 20971520 bytes is 20 MiB for both message size and array length; the 1200-second
            // timeouts are 20 minutes.
            binding.MaxReceivedMessageSize = 20971520;
            binding.ReaderQuotas.MaxArrayLength = 20971520; 
            binding.ReceiveTimeout = TimeSpan.FromSeconds(1200);
            binding.SendTimeout = TimeSpan.FromSeconds(1200);
            binding.Name = "BasicHttpBinding_IPeerCacheService";

            ChannelFactory<IPeerCacheService> factory = new ChannelFactory<IPeerCacheService>(binding, address);

            IPeerCacheService proxy = factory.CreateChannel();

            // A faulted entry found above is reused with only its channel replaced, so its fail
            // history is kept.
            if (proxyTalkToPeerCache != null)
            {
                proxyTalkToPeerCache.Proxy = proxy;
                return proxyTalkToPeerCache;
            }

            proxyTalkToPeerCache = new ServerProxy { InstanceName = instanceName, IpAddress = serverIP, ServerName = machineName, Proxy = proxy };
            proxies[key] = proxyTalkToPeerCache;
            return proxyTalkToPeerCache;
        }

        public static void StartDoNotUpdate()
        {
            doNotUpdateCache = true;
        }

        public static void EndDoNotUpdate()
        {
            doNotUpdateCache = false;
        }
        #endregion
    }
}
