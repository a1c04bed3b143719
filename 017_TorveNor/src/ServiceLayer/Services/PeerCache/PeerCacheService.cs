/*
 * Receives calls from peer nodes and applies them on this node: cache reads, cache changes, queued
 * updates, server events, client events, configuration imports and restarts. Batch methods treat a
 * null array as empty and catch each item's exception separately, logging it so one bad item does
 * not stop the rest. While applying, they set one of two static flags or the NotifyClusterHelper
 * do-not-update scope, and they always clear it in finally.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Agent;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.ServiceModel;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    [AutoRegisterService("PeerCacheService", typeof(IPeerCacheService))]
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class PeerCacheService : IPeerCacheService
    {
        private static Log log = new Log("PeerCache");

        /// <summary>
        /// Set while data received from a peer is applied here, so NotifyServersJob does not send
        /// the resulting changes back around the cluster.
        /// </summary>
        internal static bool deliveringCache = false;

        /// <summary>
        /// Set while server events received from a peer are applied here; events raised meanwhile
        /// are not queued again.
        /// </summary>
        internal static bool deliveringServerEvents = false;

        public byte[] GetObjectContents( string source, string cacheName, string id )
        {
            return CacheDictionary.GetObjectContents(source, cacheName, id);
        }

        public bool HasObjectInCache( string source, string cacheName, string id )
        {
            return CacheDictionary.HasObjectInCache(cacheName, id);
        }

        public string InstallConfigurations(AbstractUserContext context, string source, FileData data, bool doCheckComparisonCheck, string[] moduleNames, int versionNumber)
        {
            var serverVersion = ZenriVia.CODE_VERSION;


            // The check ignores case: "conf" becomes "conf.zip", while "CONF.ZIP" is left as it
            // is.
            if (!data.FileName.ToLower().EndsWith(".zip"))
                data.FileName = data.FileName + ".zip";

            // With checks on, the import is refused when the sending version is newer. A server at
            // 5 refuses versionNumber 6, a server at 6 accepts versionNumber 5, and equal versions
            // pass.
            if (doCheckComparisonCheck)
            {
                if (serverVersion < versionNumber)
                {
                    return $"Cannot install because the version that the configurations are coming from a later version than target server  {serverVersion}/{versionNumber}";
                }
                var serverModules = RenroNix.ModuleResource.AllModuleNames;
                // The install is refused when ContainsAll fails. The message lists each incoming
                // module name that is absent from the server's list.
                if (!serverModules.ContainsAll( moduleNames ))
                {
                    return $"Cannot install because there are different modules on target server: {String.Join(",",moduleNames.Where(mn=>!serverModules.Contains(mn)).ToArray())}";
                }
            }

            // Returns null on success. Any failure, whether a refusal above or an import
            // exception, comes back as a message string rather than a thrown fault.
            try
            {
                ImportExportService.Instance.ImportFromZip(context, data);
            }
            catch (Exception e)
            {
                new Log("Import").Info(e);
                return e.Message;
            }
            
            return null;
        }

        public void RemoveCacheItem( string ipAddress, string dictionaryName, string key )
        {
           CacheDictionary.RemoveCacheItem( dictionaryName, key, ipAddress );
        }

        /// <summary>
        /// Changes made while applying are not sent back to the peers.
        /// </summary>
        public void ApplyUpdates(string sourceIp, IPeerUpdateEvent[] updates)
        {
            // This uses the helper's start and end calls instead of a static flag. EndDoNotUpdate
            // runs in finally, so a failure cannot leave the scope open.
            NotifyClusterHelper.StartDoNotUpdate();
            try
            {
                foreach (IPeerUpdateEvent update in updates ?? new IPeerUpdateEvent[0])
                {
                    try
                    {
                        update.Apply(sourceIp);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, "Cannot apply update from " + sourceIp + ": " + update);
                    }
                }
            }
            finally
            {
                NotifyClusterHelper.EndDoNotUpdate();
            }
        }

        public void ServerEvent(string sourceIp, NotifyServerEvent serverEvent)
        {
            // A failure here is only logged. The flag is reset in finally whether Apply succeeds
            // or throws.
            deliveringServerEvents = true;
            try
            {
                serverEvent.Apply(sourceIp);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Cannot apply server event from " + sourceIp + ": " + serverEvent);
            }
            finally
            {
                deliveringServerEvents = false;
            }
        }

        public void PublishEvent(string sourceIp, EventInfo[] events)
        {
            // Client events are delivered with deliveringCache set, the same flag used for cache
            // changes.
            deliveringCache = true;
            try
            {
                foreach (EventInfo eventInfo in events ?? new EventInfo[0])
                {
                    try
                    {
                        ClientEventsService.DeliverEvent(eventInfo.EventData, eventInfo.BroadCast);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, "Cannot deliver event from " + sourceIp);
                    }
                }
            }
            finally
            {
                deliveringCache = false;
            }
        }

        public void CachedEntitiesChanged(string sourceIp, PeerCacheData[] changes)
        {
            deliveringCache = true;
            try
            {
                // Changes are applied in array order. A failure logs that change's ToString text
                // and moves on to the next.
                foreach (PeerCacheData change in changes ?? new PeerCacheData[0])
                {
                    try
                    {
                        change.Apply(sourceIp);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, "Cannot apply cache change from " + sourceIp + ": " + change);
                    }
                }
            }
            finally
            {
                deliveringCache = false;
            }
        }

        public void ClearCache(string sourceIp, string cacheName)
        {
            // There is no catch here, so an exception from ClearDictionaryItem reaches the caller
            // after the flag is reset.
            deliveringCache = true;
            try
            {
                CacheDictionary.ClearDictionaryItem(cacheName);
            }
            finally
            {
                deliveringCache = false;
            }
        }

        public void RestartInstance(string sourceIp, InstanceType instanceType, string instanceId)
        {
            // Runs the restart directly on this node, with no delivery flag or do-not-update scope
            // set.
            new RestartInstanceEvent(instanceType, instanceId).Apply(sourceIp);
        }

        public bool TestEncryptionKey(byte[] value, string key)
        {
            try
            {
                // A null decrypted value compares as an empty string. Any decryption exception
                // yields false rather than a fault.
                return string.Equals(EncryptedConverter.GetDecryptedValue<string>(value)?.ToString() ?? "", key);
            }
            catch
            {
                return false;
            }
        }
    }
}
