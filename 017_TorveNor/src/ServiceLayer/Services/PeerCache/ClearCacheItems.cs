using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    /// <summary>
    /// Items of one named cache that a peer is asked to drop.
    /// </summary>
    [DataContract]
    public class ClearCacheItems
    {
        [DataMember]
        public string CacheName { get; set; }

        [DataMember]
        public string[] Ids { get; set; }
    }
}
