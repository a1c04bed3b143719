using System.ServiceModel;
using System.ServiceModel.Description;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Xml.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.Logging;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    /// <summary>
    /// Peer cache service - for sharing state between different clustered instance
    /// </summary>
    public interface IPeerCacheListener
    {
        /// <summary>
        /// Item changed callback
        /// </summary>
        /// <param name="id">id of the item type</param>
        void ItemChanged(string id);
    }

    /// <summary>
    /// Service contract to define peer cache service
    /// </summary>
    [ServiceContract(Namespace = ServiceLayerServicesCommon.DecisionsNamespace)]
    public interface IPeerCacheService
    {
        /// <summary>
        /// Test encryption key
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="key">key</param>
        [OperationContract]
        bool TestEncryptionKey(byte[] value, string key);

        /// <summary>
        /// Get object contents
        /// </summary>
        /// <param name="source">source</param>
        /// <param name="cacheName">cache name</param>
        /// <param name="id">id</param>
        [OperationContract]
        byte[] GetObjectContents(string source, string cacheName, string id);

        /// <summary>
        /// Has object in cache
        /// </summary>
        /// <param name="source">source</param>
        /// <param name="cacheName">cache name</param>
        /// <param name="id">id</param>
        [OperationContract]
        bool HasObjectInCache(string source, string cacheName, string id);

        /// <summary>
        /// Install configurations
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="source">source</param>
        /// <param name="data">data</param>
        /// <param name="doCheckComparisonCheck">do check comparison check</param>
        /// <param name="moduleNames">module names</param>
        /// <param name="versionNumber">version numbers</param>
        [OperationContract]
        string InstallConfigurations(AbstractUserContext context, string source, FileData data, bool doCheckComparisonCheck, string[] moduleNames, int versionNumber);

        /// <summary>
        /// Remove cache item
        /// </summary>
        /// <param name="ipAddress">ip address</param>
        /// <param name="dictionaryName">dictionary name</param>
        /// <param name="key">key</param>
        [OperationContract(IsOneWay = true)]
        void RemoveCacheItem(string ipAddress, string dictionaryName, string key);

        /// <summary>
        /// Applies the updates that a peer sends (see NotifyClusterHelper).
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ApplyUpdates(string sourceIp, IPeerUpdateEvent[] updates);

        /// <summary>
        /// Server event
        /// </summary>
        /// <param name="sourceIp">source ip address</param>
        /// <param name="serverEvent">server event</param>
        [OperationContract(IsOneWay = true)]
        void ServerEvent(string sourceIp, NotifyServerEvent serverEvent);

        /// <summary>
        /// Publish event
        /// </summary>
        /// <param name="sourceIp">source ip address</param>
        /// <param name="events">events</param>
        [OperationContract(IsOneWay = true)]
        void PublishEvent(string sourceIp, EventInfo[] events);

        /// <summary>
        /// Cached entities changed
        /// </summary>
        /// <param name="sourceIp">source ip address</param>
        /// <param name="changes">changes</param>
        [OperationContract(IsOneWay = true)]
        void CachedEntitiesChanged(string sourceIp, PeerCacheData[] changes);

        /// <summary>
        /// Clear cache
        /// </summary>
        /// <param name="sourceIp">source ip address</param>
        /// <param name="cacheName">cache name</param>
        [OperationContract(IsOneWay = true)]
        void ClearCache(string sourceIp, string cacheName);

        /// <summary>
        /// Restart instance
        /// </summary>
        /// <param name="sourceIp">source ip address</param>
        /// <param name="instanceType">instance type</param>
        /// <param name="instanceId">instance id</param>
        [OperationContract(IsOneWay = true)]
        void RestartInstance(string sourceIp, InstanceType instanceType, string instanceId);
    }

    /// <summary>
    /// Service contract to defining configuration peer cache service
    /// </summary>
    [ServiceContract(Namespace = ServiceLayerServicesCommon.DecisionsNamespace)]
    public interface IPeerConfigurationService
    {
        /// <summary>
        /// Clear cache
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="name">name</param>
        [OperationContract(IsOneWay = true)]
        void ClearCache(AbstractUserContext context, string name);

        /// <summary>
        /// Clear cache items
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="items">items</param>
        [OperationContract(IsOneWay = true)]
        void ClearCacheItems(AbstractUserContext context, ClearCacheItems[] items);
    }

    /// <summary>
    /// Peer update event interface
    /// </summary>
    public interface IPeerUpdateEvent
    {
        /// <summary>
        /// Apply
        /// </summary>
        /// <param name="sourceIp">source ip address</param>
        void Apply(string sourceIp);
    }

    /// <summary>
    /// Updatable cache interface
    /// </summary>
    public interface IUpdatableCache
    {
        /// <summary>
        /// Remove cache item
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="source">source</param>
        void RemoveCacheItem(string id, string source);

        /// <summary>
        /// Update cache item
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="source">source</param>
        /// <param name="contents">contents</param>
        void UpdateCacheItem(string id, string source, byte[] contents);

        /// <summary>
        /// Clear cache item
        /// </summary>
        void ClearCacheItem();

        /// <summary>
        /// Number of items currently held by this cache.
        /// </summary>
        int CacheCount { get; }

        /// <param name="id">id</param>
        bool Exists(string id);

        /// <summary>
        /// Unregister
        /// </summary>
        void Unregister();
    }

    /// <summary>
    /// Peer Cache Service Host
    /// </summary>
    public static class PeerCacheServiceHost
    {
        /// <summary>
        /// Joined with the suffix below to name the peer cache endpoint; changing either value
        /// changes the name that clustered servers must agree on.
        /// </summary>
        internal const string DECISIONS_CONSTANT = "DECISIONS";
        internal const string PEER_CACHE_SERVICE_SUFFIX = "ClusteredPeerCacheService";
    }
}
