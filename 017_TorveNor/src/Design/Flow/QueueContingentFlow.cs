/*
 * Hands a new flow run to ContingentStepManager instead of starting it, so that flow runs only
 * when RunContingentSteps is later called.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// Allows you to queue a new flow that executes after the current flow completes.
	/// </summary>
	[AutoRegisterStep("[Queue Contingent Flow]", "Flow Management", "Contingent Steps")]
	[Writable]
	[ShapeImageAndColorProvider(null, "flow step images|system.svg")]
	public sealed class QueueContingentFlow : BaseLinkedFlowStep, ISyncStep, IDataProducer
	{
		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[] {
					new OutcomeScenarioData("Done")
				};
			}
		}

		#region Runnable
		public ResultData Run(StepStartData data)
		{
			// The job gets the registration ID resolved from the start data, a fresh sequential
			// GUID string and the same start data; the step reports Done without waiting for that
			// flow.
			ContingentStepManager.AddContingentStep(new RunWorkJob(this.GetRegistrationID(data), TorveNor.Utilities.SequentialGuid.NewGuid().ToString(), data, null));
			return new ResultData("Done");
		}

		#endregion
	}
}
