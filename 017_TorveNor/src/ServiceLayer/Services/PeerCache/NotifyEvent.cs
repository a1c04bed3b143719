using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    /// <summary>
    /// A client event raised on this server that the other servers of the cluster deliver to
    /// their own clients too (see NotifyServersJob.AddEventToList). Broadcast events go to every
    /// session, the others only to the sessions named in the event.
    /// </summary>
    [DataContract]
    [Writable]
    public class NotifyEvent : EventData
    {
        [WritableValue]
        private bool broadcast;

        public NotifyEvent()
        {
        }

        public NotifyEvent(string userId, string clientEventSessionId, string eventId, DataPair data, bool broadcast)
            : base(userId, clientEventSessionId, eventId, data)
        {
            this.broadcast = broadcast;
        }

        [DataMember]
        public bool Broadcast
        {
            get { return broadcast; }
            set { broadcast = value; }
        }
    }
}
