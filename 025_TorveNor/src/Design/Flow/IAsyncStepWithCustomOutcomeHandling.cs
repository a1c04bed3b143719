/*
 * Handles a named outcome and its DataPair results for a running step.
 */
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow
{
	public interface IAsyncStepWithCustomOutcomeHandling
	{
		void HandleCustomOutcome(RunningStepData runData, string resultName, DataPair[] resultData);
	}
}
