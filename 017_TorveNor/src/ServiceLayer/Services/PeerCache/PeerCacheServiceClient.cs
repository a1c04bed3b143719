/*
 * Client side of IPeerCacheService: each method posts its arguments over REST to the matching
 * endpoint on a peer node. The URL is ServiceBaseUrl from the base class, followed by
 * /API/PeerCacheService/JS/ and the method name. Every argument is sent as a RestParameter under
 * the same name the interface uses, so renaming a parameter here changes what the peer receives.
 * Methods that return a value read it through RestServiceHelper.Call with that type; void methods
 * use the untyped Call.
 */
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.RESTServices;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    public class PeerCacheServiceClient : BaseRestService, IPeerCacheService
    {
        /// <summary>
        /// Only hands the base URL, which includes the instance name, to BaseRestService.
        /// </summary>
        public PeerCacheServiceClient(string baseUrlWithInstanceName)
            : base(baseUrlWithInstanceName)
        {
        }

        /// <summary>
        /// Sends the key bytes and the expected string to the peer, whose TestEncryptionKey
        /// decrypts and compares them. The boolean answer is returned unchanged.
        /// </summary>
        public bool TestEncryptionKey(byte[] value, string key)
        {
            string url = this.ServiceBaseUrl + "/API/PeerCacheService/JS/TestEncryptionKey";
            System.Collections.Generic.List<RestParameter> paramsList = new System.Collections.Generic.List<RestParameter>();
            
			paramsList.Add(new RestParameter("value", value));
            paramsList.Add(new RestParameter("key", key));
            
            return RestServiceHelper.Call<bool>(url, paramsList.ToArray());
        }

        /// <summary>
        /// Returns the raw bytes that the peer's CacheDictionary holds for cacheName and id, read
        /// back as a byte array.
        /// </summary>
        public byte[] GetObjectContents(string source, string cacheName, string id)
        {
            string url = this.ServiceBaseUrl + "/API/PeerCacheService/JS/GetObjectContents";
            System.Collections.Generic.List<RestParameter> paramsList = new System.Collections.Generic.List<RestParameter>();
            
			paramsList.Add(new RestParameter("source", source));
            paramsList.Add(new RestParameter("cacheName", cacheName));
            paramsList.Add(new RestParameter("id", id));
            
            return RestServiceHelper.Call<byte[]>(url, paramsList.ToArray());
        }

        /// <summary>
        /// Only asks whether the peer holds the item; no contents are transferred.
        /// </summary>
        public bool HasObjectInCache(string source, string cacheName, string id)
        {
            string url = this.ServiceBaseUrl + "/API/PeerCacheService/JS/HasObjectInCache";
            System.Collections.Generic.List<RestParameter> paramsList = new System.Collections.Generic.List<RestParameter>();
            
			paramsList.Add(new RestParameter("source", source));
            paramsList.Add(new RestParameter("cacheName", cacheName));
            paramsList.Add(new RestParameter("id", id));
            
            return RestServiceHelper.Call<bool>(url, paramsList.ToArray());
        }

        /// <summary>
        /// Sends the whole FileData together with the user context, module list and version. The
        /// returned string is the peer's refusal or error message, or null on success.
        /// </summary>
        public string InstallConfigurations(AbstractUserContext context, string source, FileData data, bool doCheckComparisonCheck, string[] moduleNames, int versionNumber)
        {
            string url = this.ServiceBaseUrl + "/API/PeerCacheService/JS/InstallConfigurations";
            System.Collections.Generic.List<RestParameter> paramsList = new System.Collections.Generic.List<RestParameter>();
            
			paramsList.Add(new RestParameter("context", context));
            paramsList.Add(new RestParameter("source", source));
            paramsList.Add(new RestParameter("data", data));
            paramsList.Add(new RestParameter("doCheckComparisonCheck", doCheckComparisonCheck));
            paramsList.Add(new RestParameter("moduleNames", moduleNames));
            paramsList.Add(new RestParameter("versionNumber", versionNumber));
            
            return RestServiceHelper.Call<string>(url, paramsList.ToArray());
        }

        /// <summary>
        /// Asks the peer to remove one key from a named cache dictionary, giving ipAddress as the
        /// origin.
        /// </summary>
        public void RemoveCacheItem(string ipAddress, string dictionaryName, string key)
        {
            string url = this.ServiceBaseUrl + "/API/PeerCacheService/JS/RemoveCacheItem";
            System.Collections.Generic.List<RestParameter> paramsList = new System.Collections.Generic.List<RestParameter>();
            
			paramsList.Add(new RestParameter("ipAddress", ipAddress));
            paramsList.Add(new RestParameter("dictionaryName", dictionaryName));
            paramsList.Add(new RestParameter("key", key));
            
            RestServiceHelper.Call(url, paramsList.ToArray());
        }

        /// <summary>
        /// The updates array is sent as a single parameter, and the peer applies each update with
        /// its own error handling.
        /// </summary>
        public void ApplyUpdates(string sourceIp, IPeerUpdateEvent[] updates)
        {
            string url = this.ServiceBaseUrl + "/API/PeerCacheService/JS/ApplyUpdates";
            System.Collections.Generic.List<RestParameter> paramsList = new System.Collections.Generic.List<RestParameter>();
            
			paramsList.Add(new RestParameter("sourceIp", sourceIp));
            paramsList.Add(new RestParameter("updates", updates));
            
            RestServiceHelper.Call(url, paramsList.ToArray());
        }

        /// <summary>
        /// Sends one event. The peer resolves its concrete subclass from the known types declared
        /// on NotifyServerEvent.
        /// </summary>
        public void ServerEvent(string sourceIp, NotifyServerEvent serverEvent)
        {
            string url = this.ServiceBaseUrl + "/API/PeerCacheService/JS/ServerEvent";
            System.Collections.Generic.List<RestParameter> paramsList = new System.Collections.Generic.List<RestParameter>();
            
			paramsList.Add(new RestParameter("sourceIp", sourceIp));
            paramsList.Add(new RestParameter("serverEvent", serverEvent));
            
            RestServiceHelper.Call(url, paramsList.ToArray());
        }

        /// <summary>
        /// Client events are sent in one call, and the peer delivers them one at a time.
        /// </summary>
        public void PublishEvent(string sourceIp, EventInfo[] events)
        {
            string url = this.ServiceBaseUrl + "/API/PeerCacheService/JS/PublishEvent";
            System.Collections.Generic.List<RestParameter> paramsList = new System.Collections.Generic.List<RestParameter>();
            
			paramsList.Add(new RestParameter("sourceIp", sourceIp));
            paramsList.Add(new RestParameter("events", events));
            
            RestServiceHelper.Call(url, paramsList.ToArray());
        }

        /// <summary>
        /// Sends a batch of PeerCacheData. Only their data members reach the peer, never any held
        /// Object.
        /// </summary>
        public void CachedEntitiesChanged(string sourceIp, PeerCacheData[] changes)
        {
            string url = this.ServiceBaseUrl + "/API/PeerCacheService/JS/CachedEntitiesChanged";
            System.Collections.Generic.List<RestParameter> paramsList = new System.Collections.Generic.List<RestParameter>();
            
			paramsList.Add(new RestParameter("sourceIp", sourceIp));
            paramsList.Add(new RestParameter("changes", changes));
            
            RestServiceHelper.Call(url, paramsList.ToArray());
        }

        /// <summary>
        /// Asks the peer to clear the whole named cache dictionary.
        /// </summary>
        public void ClearCache(string sourceIp, string cacheName)
        {
            string url = this.ServiceBaseUrl + "/API/PeerCacheService/JS/ClearCache";
            System.Collections.Generic.List<RestParameter> paramsList = new System.Collections.Generic.List<RestParameter>();
            
			paramsList.Add(new RestParameter("sourceIp", sourceIp));
            paramsList.Add(new RestParameter("cacheName", cacheName));
            
            RestServiceHelper.Call(url, paramsList.ToArray());
        }

        /// <summary>
        /// The peer restarts the given instance on itself; no reply value is read.
        /// </summary>
        public void RestartInstance(string sourceIp, InstanceType instanceType, string instanceId)
        {
            string url = this.ServiceBaseUrl + "/API/PeerCacheService/JS/RestartInstance";
            System.Collections.Generic.List<RestParameter> paramsList = new System.Collections.Generic.List<RestParameter>();
            
			paramsList.Add(new RestParameter("sourceIp", sourceIp));
            paramsList.Add(new RestParameter("instanceType", instanceType));
            paramsList.Add(new RestParameter("instanceId", instanceId));
            
            RestServiceHelper.Call(url, paramsList.ToArray());
        }
    }
}
