using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
	/// <summary>
	/// Step that starts another flow and completes without waiting for it; its single "Done"
	/// outcome carries the started flow's tracking id as a string.
	/// </summary>
	[AutoRegisterStep("[Start Linked Flow Async]", "Flows"), Writable, EmbeddedElement]
	public sealed class FireAndForgetLinkedFlowStep : BaseLinkedFlowStep
	{
		public FireAndForgetLinkedFlowStep()
			: this(string.Empty, false)
		{
		}

		public FireAndForgetLinkedFlowStep(string flowId, bool avoidRefreshingRegistration)
		{
			// When avoidRefreshingRegistration is true the id is set without the refresh the
			// RegistrationId setter performs.
			if (avoidRefreshingRegistration)
				SetRegistrationIdWithoutRefresh(flowId);
			else
				this.RegistrationId = flowId;
		}

		public FireAndForgetLinkedFlowStep(string flowId)
			: base(flowId)
		{
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[] {
					new OutcomeScenarioData("Done", new DataDescription(typeof(string), "trackingId")),
				};
			}
		}
	}
}
