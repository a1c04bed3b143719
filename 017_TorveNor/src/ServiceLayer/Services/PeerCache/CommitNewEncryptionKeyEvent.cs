/*
 * A server event with no fields, sent to peers through ServerEvent. Its ToString returns a fixed
 * label that the service uses in its error log lines.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    [Writable]
    [DataContract]
    public class CommitNewEncryptionKeyEvent : NotifyServerEvent
    {
        public override void Apply( string sourceIp )
        {
        }

        public override string ToString()
        {
            return "Commit New Encryption Key Event";
        }
    }
}
