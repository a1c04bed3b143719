/*
 * A client event that asks for a user session to be logged out. Two such events with the same
 * session id count as mergeable, and merging changes neither event.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;

namespace TorveNor.ServiceLayer.Services.Session
{
    [DataContract]
    public class LogoutUserEvent : IPlatformEvent, IMergeableEvent
    {
        public const string EVENT_NAME = "LogoutUser";

        [DataMember]
        public string SessionId { get; set; }

        public bool CanMergeInto(IMergeableEvent ev)
        {
            return (ev as LogoutUserEvent)?.SessionId == SessionId;
        }

        public void MergeInto(IMergeableEvent ev) { }
    }
}
