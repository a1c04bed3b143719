/*
 * Saves profiler data when the flow completes, then sends the client an event naming the current
 * flow's tracking ID, and asks to be removed. For any other action type it returns Keep and does
 * nothing.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;

namespace TorveNor.Utilities.Profiler
{
    [Writable]
    public class EndProfileSessionOnEndFlow : IFlowExecutionAction
    {
        public ActionResult Run(ActionType typeOfAction)
        {
            if (typeOfAction == ActionType.Complete)
            {
                ProfilerService.SaveProfileData();
                SendFlowProfileCompleteEvent();
                return ActionResult.Remove;
            }
            return ActionResult.Keep;
        }

        private static void SendFlowProfileCompleteEvent()
        {
            // If no engine is returned or the tracking ID is blank, no event is sent. The same ID
            // is used as the event's target and as its payload.
            string? flowTrackingId = FlowEngine.GetCurrentEngine(false)?.FlowTrackingID;
            if (!string.IsNullOrWhiteSpace(flowTrackingId))
            {
                ClientEventsService.SendEvent(flowTrackingId, new FlowProfilingEndedMessage { FlowTrackingId = flowTrackingId });
            }
        }
    }

    [DataContract]
    public class FlowProfilingEndedMessage : IPlatformEvent
    {
        [DataMember]
        public string FlowTrackingId { get; set; }
    }
}
