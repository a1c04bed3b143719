/*
 * A server event with no fields. On a peer, Apply clears ConfigurationExtensionCache, and ToString
 * gives the label used when logging a failed apply.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;
using TorveNor.Design.EntityActions;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    [Writable]
    [DataContract]
    public class ResetConfigurationActionCache : NotifyServerEvent
    {
        public override void Apply( string sourceIp )
        {
            ConfigurationExtensionCache.ClearCache();
        }

        public override string ToString()
        {
            return "Reset Configuration Cache";
        }
    }
}
