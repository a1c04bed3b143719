/*
 * Pushes the new bytes of a named encryption key to a peer, which stores them under KeyName in
 * EncryptionKeys.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    [Writable]
    [DataContract]
    public class NewEncryptionKeyEvent : NotifyServerEvent
    {
        [WritableValue]
        [DataMember]
        public byte[] NewKey { get; set; }
        [WritableValue]
        [DataMember]
        public string KeyName { get; set; }

        public override void Apply( string sourceIp )
        {
            // KeyName must be set, because Equals is called on it. Only for the name ORM does
            // ReplaceKeyByName with ORM-OLD run, and it always runs before the new data is
            // written.
            if (this.KeyName.Equals("ORM"))
            {
                EncryptionKeys.Instance.ReplaceKeyByName("ORM", "ORM-OLD");
            }
            EncryptionKeys.Instance.ReplaceKeyData(this.KeyName, this.NewKey);
        }

        public override string ToString()
        {
            return "New Encryption Key " + this.KeyName + " Event";
        }
    }
}
