/*
 * Tells a peer node to drop cached data: a whole named cache dictionary, every entity cache for
 * one type, or both. Apply checks each field on its own, so setting both clears both, and setting
 * neither does nothing.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.Caching;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    [DataContract]
    [Writable]
    public class ClearPeerCacheData : IPeerUpdateEvent
    {
        public ClearPeerCacheData()
        {
        }

        [WritableValue]
        [DataMember]
        public string CacheName { get; set; }
        [WritableValue]
        [DataMember]
        public string TypeName { get; set; }

        private object _o;

        public void Apply( string sourceIp )
        {
            // CacheName is checked first, so the named dictionary is cleared before the type's
            // entity caches.
            if (this.CacheName != null)
            {
                this.ClearCache(sourceIp, this.CacheName);
            }
            if (this.TypeName != null)
            {
                this.ClearCacheOfType(sourceIp, this.TypeName);
            }
        }

        public void ClearCache( string source, string cacheName )
        {
            CacheDictionary.ClearDictionaryItem( cacheName );
        }

        public void ClearCacheOfType( string source, string typeName )
        {
            // An unknown type name yields null and the type step is skipped without error. Any
            // named-cache clearing has already happened by then.
            Type typeFromName = TypeUtilities.FindTypeByFullName( typeName, false );
            if (typeFromName != null)
            {
                EntityCacheHelper.ClearCaches(typeFromName, false);
            }
        }

        public override string ToString()
        {
            return "Clear Cache: " + TypeName + " " + CacheName;
        }
    }
}
