using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Flow.Service.Debugging
{
    /// <summary>
    /// Event sent to clients watching a running flow, carrying a message the flow put out.
    /// </summary>
    [DataContract]
    public class FlowMessageEvent : IPlatformEvent
    {
        public FlowMessageEvent()
        {
        }

        public FlowMessageEvent(string flowTrackingId, string message)
        {
            this.FlowTrackingId = flowTrackingId;
            this.Message = message;
        }

        [DataMember]
        public string FlowTrackingId { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
