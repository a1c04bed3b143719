/*
 * Abstract flow behavior base for flows that take one ServerInstance input named "serverInstance"
 * and have a single "Done" outcome with constrained outputs. Unlike BaseInstanceFlowBehavior it
 * leaves IncludeInRecentResults to DefaultFlowBehavior.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
	public abstract class BaseServerInstanceFlowBehavior : DefaultFlowBehavior
	{
		public override bool IsUserSettable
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
		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
			return new DataDescription[] { new DataDescription(typeof(ServerInstance), "serverInstance") };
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
			return new OutcomeScenarioData[] { new OutcomeScenarioData("Done") };
		}
		public override bool AllowDirectServiceCall
		{
			get { return false; }
		}
	}
}
