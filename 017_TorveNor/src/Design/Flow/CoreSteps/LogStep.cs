using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Step that writes its Message input to the flow step log.
    /// </summary>
    [AutoRegisterStep("Log Step", "Flow Management", "Debugging")]
    public class LogStep : ISyncStep, IDataConsumer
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
            LogConstants.FLOW_STEP.Info("{0}", data.Data["Message"] as string);
            return new ResultData("Done");
        }

        #region IDataConsumer
        /// <summary>
        /// Declares the single string input named "Message" that Run reads.
        /// </summary>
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
