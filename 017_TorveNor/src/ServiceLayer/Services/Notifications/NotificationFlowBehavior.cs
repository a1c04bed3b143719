using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.ServiceLayer.Services.Notifications
{
	/// <summary>
	/// Behaviour of flows that process a notification message before it is sent: the flow
	/// receives the message as "message" and hands the (changed) message back on its single
	/// outcome "Done".
	/// </summary>
	public class NotificationFlowBehavior : DefaultFlowBehavior
	{
		public const string MESSAGE_INPUT = "message";

		public override bool IncludeInRecentResults
		{
			get
			{
				return false;
			}
		}
		public override bool ShowFlowInputData(Flow f)
		{
			return true;
		}
		/// <summary>
		/// Replaces any declared inputs; NotificationService binds the message to the first one.
		/// </summary>
		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
			return new DataDescription[] { new DataDescription(typeof(NotificationMessage), MESSAGE_INPUT) };
		}
		public override bool ConstrainFlowOutputs
		{
			get
			{
				return true;
			}
		}
		public override OutcomeScenarioData[] GetDefaultOutputs(Flow f)
		{
			return new OutcomeScenarioData[] { new OutcomeScenarioData("Done", new DataDescription(typeof(NotificationMessage), MESSAGE_INPUT)) };
		}
		public override bool AllowDirectServiceCall
		{
			get { return false; }
		}
	}
}
