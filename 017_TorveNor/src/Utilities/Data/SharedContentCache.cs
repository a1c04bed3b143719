/*
 * Keeps string-keyed values of T in a local cache and, on a local miss, asks peer servers for
 * them. CacheType decides what a miss does: a NonPortable cache throws if a peer holds the key,
 * Active and Redundant caches copy the value down, and any other type also posts a removal so only
 * one server keeps it. The indexer, TryGetValue and GetOrAdd all read through GetValue, so any
 * read can reach the network. Serialized bytes move through GetObjectContents, SetObjectContents
 * and UpdateCacheItem. These use an IDataStoreSeralizer<T> that is built on first use when it is
 * still null.
 */
using CyroTec.Data.DataStore;

using TorveNor.Design.ConfigurationStorage.Attributes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Services.Portal;
using static TorveNor.ServiceLayer.Settings;
using TorveNor.Utilities;
using TorveNor.Utilities.Profiler;
using System;

namespace TorveNor.Utilities.Data
{
    public class SharedContentCache<T> : UpdatableCache<T>, ISharedContentCache
    {
        /// <summary>
        /// Stays null for a NonPortable cache built with the two-argument constructor. Every method
        /// that serializes checks for null and creates it before use.
        /// </summary>
        private IDataStoreSeralizer<T> seralizer;

        public SharedContentCache(string name) : this(name, false)
        {

            
        }
        /// <summary>
        /// CacheType is declared in this class with no initializer, so here it holds its default
        /// value unless nonPortable sets it.
        /// </summary>
        public SharedContentCache(string name, bool nonPortable) : base(name)
        {
           
            if (nonPortable)
            {
                this.CacheType = SharedCacheType.NonPortable;
            }
            // This runs after CacheType is set, so a cache marked non-portable gets no serializer
            // while any other cache gets one up front.
            if (this.CacheType != SharedCacheType.NonPortable)
                seralizer = DataStoreSerializerUtility.GetSerializer<T>();

            
           

        }
        /// <summary>
        /// CacheType is not assigned here and keeps its default value. A null serializerToUse falls
        /// back to the utility's serializer for T.
        /// </summary>
        public SharedContentCache(string name,IDataStoreSeralizer<T> seralizerToUse) : base(name)
        {
            if (seralizerToUse != null)
            {
                this.seralizer = seralizerToUse;
            }
            else
            {
                seralizer = DataStoreSerializerUtility.GetSerializer<T>();
            }

          
            
        }

        /// <summary>
        /// Returns the serialized value, or null when no value is found. The lookup uses the
        /// overridden TryGetValue, so a local miss can first pull the item from a peer. After
        /// serializing, RemoveInternal drops the local copy without raising OnItemRemoved or
        /// sending any peer message.
        /// </summary>
        public byte[] GetObjectContents(string id)
        {
            if (CacheType == SharedCacheType.NonPortable)
            {
                throw new LoggedException("Cache is not portable, cannot serialize object");
            }
            if (seralizer == null)
                seralizer = DataStoreSerializerUtility.GetSerializer<T>();
            T value = default(T);
            if (!TryGetValue(id, out value))
            {
                return null;
            }
            byte[] contents = seralizer.GetData(value);
            // we want to remove it from the cache on this server.. otherwise we'll have duplicates everywhere
            this.RemoveInternal(id);
            return contents;
        }

        /// <summary>
        /// Deserializes the bytes and stores the result through the indexer setter. That setter
        /// ends in UpdatableCache's setter, which reports the change to peers when it replaces a
        /// value, and when it adds a new key only if UpdatePeersOnAdd is set.
        /// </summary>
        public void SetObjectContents(string id, byte[] objectContents)
        {
            if (CacheType == SharedCacheType.NonPortable)
            {
                throw new LoggedException("Cache is not portable, cannot serialize object");
            }
            if (seralizer == null)
                seralizer = DataStoreSerializerUtility.GetSerializer<T>();
            var item = seralizer.GetObject(objectContents);          
            this[id] = item;

        }

        /// <summary>
        /// The lookup can itself fetch from peers. Once a value is found, the change is reported
        /// with assumeRemove false and the current value.
        /// </summary>
        public void ObjectContentChanged(string id)
        {
            T value = default(T);
            if (!TryGetValue(id, out value))
            {
                return;
            }
            //we know the value will be cached here as we've already checked to make sure it exists

            this.InternalUpdatePeerCache(id, value, false);
        }

        /// <summary>
        /// Handles an update pushed from another server, named by source. Active caches take every
        /// update. Redundant caches take an update only for keys they already hold. Every other
        /// CacheType falls through to the base class, which removes the local entry.
        /// </summary>
        public override void UpdateCacheItem(string id, string source, byte[] contents)
        {
            using (ProfilerService.StartProfile(ProfilerType.Method, "Peer Cache Fetch (Update)"))
            {
                if (this.CacheType == SharedCacheType.Active || (this.CacheType == SharedCacheType.Redundant && ContainsKey(id)))
                {
                    // A null payload means the contents must be pulled from the source before a
                    // value can be stored.
                    if (contents == null)
                    {
                        // The proxy is skipped if it is already marked as failed. If the fetch
                        // throws, it is marked failed and a warning is logged, contents stays null
                        // and nothing is stored.
                        var sourceProxy = NotifyClusterHelper.GetPeerCacheService(source, InstanceSettings.AppDomainName, "Source");
                        if (!sourceProxy.Failed())
                        {
                            try
                            {
                                var myServer = PlatformServer.GetMe(true);
                                contents = sourceProxy.Proxy.GetObjectContents(myServer.IpAddress, dictionaryName, id);
                            }
                            catch (Exception ex)
                            {
                                sourceProxy.AddFail();
                                log.Warn(ex, string.Format("Cannot get object contents from server {0}.", source));
                            }
                        }
                    }
                    if (contents != null)
                    {
                        if (seralizer == null)
                            seralizer = DataStoreSerializerUtility.GetSerializer<T>();
                        T value = seralizer.GetObject(contents);
                        // If the payload deserializes to null, the current entry is left
                        // unchanged.
                        if (value != null)
                        {
                            // base[id] runs UpdatableCache's setter directly rather than this
                            // class's indexer, so this store never reads through GetValue.
                            base[id] = value;
                        }
                    }
                }
                else
                {
                    base.UpdateCacheItem(id, source, contents);
                }
            }
        }


        
        /// <summary>
        /// Selects the branch taken by GetValue and UpdateCacheItem. GetObjectContents and
        /// SetObjectContents throw when it is NonPortable.
        /// </summary>
        public SharedCacheType CacheType
        {
            get;
            set;
        }


        /// <summary>
        /// Used only as the prefix of the non-portable error message. When it is null the message
        /// starts with "Item ".
        /// </summary>
        public string CacheItemDescription
        {
            get;
            set;
        }


        protected override void InternalUpdatePeerCache(string id, object value, bool assumeRemove = false)
        {
         
            base.InternalUpdatePeerCache(id, value, assumeRemove);
        }
        /// <summary>
        /// Try to get a value out of the cache.. if we don't have it then check all the peers
        /// </summary>
        public override bool TryGetValue(string key, out T value)
        {
            // Returns true only when GetValue produced a value, whether it came from the local
            // store, a peer or OnFetchedObject.
            value = this.GetValue(key);
            return value != null;
        }

        /// <summary>
        /// Stores value through the indexer only when GetValue finds nothing locally, on peers or
        /// through OnFetchedObject. Otherwise the found value is returned and value is discarded.
        /// </summary>
        public override T GetOrAdd(string key, T value)
        {
            var getVal = this.GetValue(key);
            if(getVal != null)
            {
                return getVal;
            }

            this[key] = value;
            return value;
        }

        public override T this[string key]
        {
            get
            {
                return this.GetValue(key);
            }
            set
            {
                base[key] = value;
            }
        }
        /// <summary>
        /// Checks the local dictionary first. Peers are contacted only when that yields null. If
        /// nothing is found, OnFetchedObject is the last fallback. A value copied from a peer is
        /// returned at once, so the handler is not called for it.
        /// </summary>
        private T GetValue(string key)
        {
            T value = default(T);
            //do a local check first
            base.TryGetValue(key, out value);
            if (value == null)
            {
                using (ProfilerService.StartProfile(ProfilerType.Method, "Peer Cache Fetch (Cache)"))
                {
                    var myServer = PlatformServer.GetMe(true);
                    // Peers are asked only whether they hold the key. A hit means the item is
                    // stuck on that server, so the call throws instead of copying it.
                    if (this.CacheType == SharedCacheType.NonPortable)
                    {
                        //the variable is set to say it can not be spread around the network
                        foreach (var foundServer in NotifyClusterHelper.GetServersToBeNotified())
                        {
                            var peerCacheProxy = NotifyClusterHelper.GetPeerCacheServiceProxy(foundServer);
                            try
                            {
                                // Each peer call is timed by a StopwatchTimer with a 1000
                                // threshold, matching the one-second wording of its message.
                                using (new StopwatchTimer("Peer service took more than one second " + peerCacheProxy.IpAddress + "[" + peerCacheProxy.ServerName + "].  Turn on debug logging to see more details.", true, 1000, true))
                                {
                                    if (!peerCacheProxy.Failed() && peerCacheProxy.Proxy.HasObjectInCache(myServer.IpAddress, dictionaryName, key))
                                    {
                                        throw new BusinessRuleException((CacheItemDescription ?? "Item ") + key + " is on server " + foundServer.Name + "[" + foundServer.IpAddress + "] and is not portable.  This is often caused by a load balancer not keeping a users session on the same server.");
                                    }
                                }
                            }
                            catch (BusinessRuleException)
                            {
                                // Rethrown so that the general catch below does not turn the
                                // business error into a logged warning and let the loop continue.
                                throw;
                            }
                            catch (Exception ex)
                            {
                                // Any other peer error marks the proxy as failed and moves on to
                                // the next server. A lookup that finds nothing falls through to
                                // OnFetchedObject.
                                peerCacheProxy.AddFail();
                                log.Warn(ex, string.Format("Cannot check server for object {0}[{1}].", peerCacheProxy.IpAddress, peerCacheProxy.ServerName));
                            }
                        }
                    }
                    else if ((this.CacheType == SharedCacheType.Active) || (this.CacheType == SharedCacheType.Redundant))
                    {
                        // The first peer that has the key and returns contents that deserialize to
                        // a non-null value wins. Peers after it are not asked.
                        foreach (var foundServer in NotifyClusterHelper.GetServersToBeNotified())
                        {
                            
                            var peerCacheProxy = NotifyClusterHelper.GetPeerCacheServiceProxy(foundServer);
                            try
                            {
                                using (new StopwatchTimer("Peer service took more than one second " + peerCacheProxy.IpAddress + "[" + peerCacheProxy.ServerName + "].  Turn on debug logging to see more details.", true, 1000, true))
                                {
                                    if (!peerCacheProxy.Failed() && peerCacheProxy.Proxy.HasObjectInCache(myServer.IpAddress, dictionaryName, key))
                                    {
                                        //the object is already cached remotely, fetch it and bring it down into the local cache
                                        byte[] objectContents = peerCacheProxy.Proxy.GetObjectContents(myServer.IpAddress, dictionaryName, key);
                                        if (objectContents != null)
                                        {
                                            if (seralizer == null)
                                                seralizer = DataStoreSerializerUtility.GetSerializer<T>();
                                            var val = seralizer.GetObject(objectContents);
                                            if (val != null)
                                            {
                                                // Goes through the indexer setter and so through
                                                // UpdatableCache's setter. A new key is reported to
                                                // peers only when UpdatePeersOnAdd is set.
                                                this[key] = val;
                                                return val;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                peerCacheProxy.AddFail();
                                log.Warn(ex, string.Format("Cannot check server for cached object {0}[{1}].", peerCacheProxy.IpAddress, peerCacheProxy.ServerName));
                            }
                        }
                    }
                    else //the variable is set to shared on fetch
                    {
                        // Reached for any CacheType that is not NonPortable, Active or Redundant.
                        foreach (var foundServer in NotifyClusterHelper.GetServersToBeNotified())
                        {
                            var peerCacheProxy = NotifyClusterHelper.GetPeerCacheServiceProxy(foundServer);
                            try
                            {
                                using (new StopwatchTimer("Peer service took more than one second " + peerCacheProxy.IpAddress + "[" + peerCacheProxy.ServerName + "].  Turn on debug logging to see more details.", true, 1000, true))
                                {
                                    if (!peerCacheProxy.Failed() && peerCacheProxy.Proxy.HasObjectInCache(myServer.IpAddress, dictionaryName, key))
                                    {
                                        //the object is already cached remotely, fetch it and bring it down into the local cache
                                        byte[] objectContents = peerCacheProxy.Proxy.GetObjectContents(myServer.IpAddress, dictionaryName, key);
                                        if (objectContents != null)
                                        {
                                            if (seralizer == null)
                                                seralizer = DataStoreSerializerUtility.GetSerializer<T>();
                                            var val = seralizer.GetObject(objectContents);
                                            if (val != null)
                                            {
                                                //we are telling the other servers to clear the cache for this item so 
                                                //there aren't 2+ copies in the cache
                                                PeerCacheData removeData = new PeerCacheData();
                                                removeData.AssumeRemove = true;
                                                removeData.CacheId = key;
                                                removeData.TypeName = typeof(T).FullName;
                                                NotifyClusterHelper.AddChangeToList(removeData, false, false);
                                                this[key] = val;
                                                return val;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                peerCacheProxy.AddFail();
                                log.Warn(ex, string.Format("Cannot check server for cached object {0}[{1}].", peerCacheProxy.IpAddress, peerCacheProxy.ServerName));
                            }
                        }
                    }
                }
            }
            
            // value still holds only the local result here, because the peer branches return
            // directly on success. The handler's result is returned but not stored in the cache.
            if (value == null && OnFetchedObject != null)
            {
                return OnFetchedObject(key);
            }
            else
            {
                return value;
            }
        }

        public event SharedObjectFetch<T> OnFetchedObject;

        /// <summary>
        /// Because this is a static field in a generic class, each closed type
        /// SharedContentCache&lt;T&gt; has its own Log.
        /// </summary>
        private static Log log = new Log("Peer Cache");
    }
}
