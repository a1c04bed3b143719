using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// An interface extending the AsyncStep that allows for a set of outputs to execute against a different named state that defined by the step.
    /// This interface should be chosen when a particular async step knows what outcomes it should force the flow to execute with when an external call
    /// is made.
    /// </summary>
    public interface IAsyncStepWithCustomOutcomeHandling
    {
        /// <summary>
        /// This method should determine how to handle the customer outcome mappings for a particular outcome.
        /// </summary>
        /// <param name="runData">Tracking data showing the state of the running async step.</param>
        /// <param name="resultName">The phrase to map to.</param>
        /// <param name="resultData">The data to populate the phrase with.</param>
        void HandleCustomOutcome(RunningStepData runData, string resultName, DataPair[] resultData);
    }
}
