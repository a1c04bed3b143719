/*
 * Serializable platform event that carries a help key and a HelpEventType, both set by the
 * constructor; the constant ID is static and is not part of the serialized data.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
namespace TorveNor.ServiceLayer.Services.Translation
{
    [DataContract]
    public sealed class HelpEvent : IPlatformEvent
    {
        public const string ID = "CD59EA1A-7E04-4F79-A3CF-A65C73D85665";

        public HelpEvent(string key, HelpEventType type)
        {
            this.Key = key;
            this.EventType = type;
        }

        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public HelpEventType EventType { get; set; }
    }
}
