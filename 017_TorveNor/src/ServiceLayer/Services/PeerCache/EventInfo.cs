/*
 * Carries one client event through data contract serialization, together with a BroadCast flag
 * that travels beside the event data. Both are plain get/set properties.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    [DataContract]
    public class EventInfo
    {
        private EventData eventData;
        private bool broadCast;

        [DataMember]
        public EventData EventData
        {
            get { return eventData; }
            set { eventData = value; }
        }

        [DataMember]
        public bool BroadCast
        {
            get { return broadCast; }
            set { broadCast = value; }
        }
    }
}
