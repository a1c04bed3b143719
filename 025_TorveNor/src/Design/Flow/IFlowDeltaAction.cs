/*
 * Describes an action applied to flow tracking data, with a pre-save hook and a settable tracking
 * id.
 */
using TorveNor.Data.Flow;

namespace TorveNor.Design.Flow
{
	public interface IFlowDeltaAction
	{
		void ProcessFlowAction(AbstractFlowTrackingData data);
		void PreSave(PrimaryFlowTrackingData data);

		string ActionFlowTrackingId { get; set; }
	}
}
