/*
 * Wraps a flow id and its input data pairs in a serializable client event. SendMe sends it as
 * RunFlowEvent to the account and client event session of the root user context.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design
{
    [DataContract]
    public class RunFlowMessage : IPlatformEvent, ILocalPlatformEvent
    {
        public RunFlowMessage() { }
        public RunFlowMessage(string flowId, DataPair[] inputData)
        {
            this.FlowId = flowId;
            // The array reference is stored as given, so later changes to the caller's array show
            // in the message.
            this.InputData = inputData;
        }

        [DataMember]
        public string FlowId { get; set; }

        [DataMember]
        public DataPair[] InputData { get; set; }

        public static void SendMe(string flowId, DataPair[] inputData)
        {
            // The target account and session come only from the root user context.
            ClientEventsService.SendEvent(
                UserContextHolder.GetRootUserContext().GetAccount().AccountID,
                UserContextHolder.GetRootUserContext().ClientEventSessionId,
                "RunFlowEvent",
                new Design.RunFlowMessage(flowId, inputData));
        }
    }
}
