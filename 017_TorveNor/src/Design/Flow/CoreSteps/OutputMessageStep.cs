/*
 * Defines a step that takes one string input named Message. It sends that string as a flow message
 * event to the client event service under the run's flow tracking ID, then finishes with Done.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Flow.CoreSteps
{
    [ShapeImageAndColorProvider(null, "flow step images|output_flow_message_2.svg")]
    [AutoRegisterStep("Output Flow Message", "Flow Management", "Debugging")]
    public class OutputMessageStep : ISyncStep, IDataConsumer
    {
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Done")
                };
            }
        }

        public ResultData Run(StepStartData data)
        {
            // A Message value that is not a string becomes null through the as cast instead of
            // throwing.
            ClientEventsService.SendEvent(data.FlowTrackingID, new FlowMessageEvent(data.FlowTrackingID, data.Data["Message"] as string));
            return new ResultData("Done");
        }

        #region IDataConsumer
        public DataDescription[] InputData
        {
            get
            {
                QuameVex type = new QuameVex(typeof(string));
                return (new DataDescription[] { new DataDescription(type, "Message") });
            }
        }
        #endregion
    }
}
