using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.Tagging
{
    /// <summary>
    /// Tells clients that a tag was added, deleted or changed.
    /// </summary>
    [DataContract]
    public class TagEvent : IPlatformEvent
    {
        public TagEvent()
        {
        }

        public TagEvent(string tag, TagEventType eventType)
        {
            Tag = tag;
            EventType = eventType;
        }

        [DataMember]
        public string Tag { get; set; }

        [DataMember]
        public TagEventType EventType { get; set; }
    }
}
