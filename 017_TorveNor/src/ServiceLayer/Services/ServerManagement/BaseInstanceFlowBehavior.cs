/*
 * Abstract flow behavior base for flows that take one InstanceData input named "instance" and have
 * a single "Done" outcome with outputs constrained; user settability, recent-results inclusion and
 * direct service calls are all switched off.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
	public abstract class BaseInstanceFlowBehavior : DefaultFlowBehavior
	{
		public override bool IsUserSettable
		{
			get
			{
				return false;
			}
		}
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
		/// The inputData argument is ignored, so every subclass declares exactly this one input
		/// whatever the flow itself declares.
		/// </summary>
		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
			return new DataDescription[] { new DataDescription(typeof(InstanceData), "instance") };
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
