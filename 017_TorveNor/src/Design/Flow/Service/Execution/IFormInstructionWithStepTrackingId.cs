/*
 * Exposes flow and step tracking ids and a callback taking AbstractFlowTrackingData.
 */
namespace TorveNor.Design.Flow.Service.Execution
{
	public interface IFormInstructionWithStepTrackingId
	{
		string FlowTrackingId { get; }

		string StepTrackingId { get; }

		void InstructionPushed(AbstractFlowTrackingData data);
	}
}
