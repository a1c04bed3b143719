using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.Tagging
{
    /// <summary>
    /// Tells clients that the tags of one entity changed.
    /// </summary>
    [DataContract]
    public class EntityTagChangedEvent : IPlatformEvent
    {
        public EntityTagChangedEvent()
        {
        }

        public EntityTagChangedEvent(string entityId)
        {
            EntityId = entityId;
        }

        [DataMember]
        public string EntityId { get; set; }
    }
}
