using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Agent;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.ServiceModel;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.ImportExport;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    [AutoRegisterService("PeerCacheService", typeof(IPeerCacheService))]
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class PeerCacheService : IPeerCacheService
    {
        private static Log log = new Log("PeerCache");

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


            if (!data.FileName.ToLower().EndsWith(".zip"))
                data.FileName = data.FileName + ".zip";

            if (doCheckComparisonCheck)
            {
                if (serverVersion < versionNumber)
                {
                    return $"Cannot install because the version that the configurations are coming from a later version than target server  {serverVersion}/{versionNumber}";
                }
                var serverModules = RenroNix.ModuleResource.AllModuleNames;
                if (!serverModules.ContainsAll( moduleNames ))
                {
                    return $"Cannot install because there are different modules on target server: {String.Join(",",moduleNames.Where(mn=>!serverModules.Contains(mn)).ToArray())}";
                }
            }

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

        public bool TestEncryptionKey(byte[] value, string key)
        {
            try
            {
                return string.Equals(EncryptedConverter.GetDecryptedValue<string>(value)?.ToString() ?? "", key);
            }
            catch
            {
                return false;
            }
        }
    }
}
