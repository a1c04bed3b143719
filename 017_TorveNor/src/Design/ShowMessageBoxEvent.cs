/*
 * Serializable client event that carries a message box title and message, with
 * ShowMessageBoxEventID as its event name constant.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design
{
    [DataContract]
    public class ShowMessageBoxEvent : IPlatformEvent, ILocalPlatformEvent
    {
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public string Message { get; set; }

        public const string ShowMessageBoxEventID = "ShowMessageBoxEvent";
    }
}
