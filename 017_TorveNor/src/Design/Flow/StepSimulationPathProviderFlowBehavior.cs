/*
 * Flow behavior for a flow whose id has the form featureId.stepId. It looks up that step through
 * FlowEditService and uses the step's outcome scenarios as the flow's default outputs and the
 * step's inputs as extra declared inputs. When the id has no dot or the lookup yields no step,
 * both methods fall back to DefaultFlowBehavior. It also constrains flow outputs, keeps these
 * flows out of recent results and is user settable.
 */
using System;
using System.Linq;
using NorbeTix.UI.Utilities;
using NorbeTix.UI;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor;
using System.Collections.Generic;

namespace TorveNor.Design.Flow
{
	public class StepSimulationPathProviderFlowBehavior : DefaultFlowBehavior
	{
		public override bool ConstrainFlowOutputs
		{
			get
			{
				return true;
			}
		}
		public override bool IncludeInRecentResults
		{
			get
			{
				return false;
			}
		}

		public override OutcomeScenarioData[] GetDefaultOutputs(Flow f)
		{
			FlowStep relevantStep = null;
			if (f.Id != null && f.Id.Contains("."))
			{
				string[] fIdSplit = f.Id.Split('.');
				string featureId = fIdSplit[0];
				// Only the first two dot-separated parts are used, and any further parts are
				// ignored. Of the steps the lookup returns, only the first is used.
				string stepId = fIdSplit[1];
				FlowStep[] stepInfo = null;
				Service.FlowEditService.GetDataDescriptionForFlowAndStep(featureId, stepId, out stepInfo);
				if (stepInfo != null)
				{
					relevantStep = stepInfo.FirstOrDefault();
				}
			}
			if (relevantStep != null)
			{
				return relevantStep.OutcomeScenarios;
			}
			else
			{
				return base.GetDefaultOutputs(f);
			}
		}

		public override DataDescription[] ProcessInputDeclaration(Flow f, DataDescription[] inputData)
		{
			List<DataDescription> result = new List<DataDescription>(inputData ?? new DataDescription[] { });
			FlowStep relevantStep = null;
			if (f.Id != null && f.Id.Contains("."))
			{
				string[] fIdSplit = f.Id.Split('.');
				string featureId = fIdSplit[0];
				string stepId = fIdSplit[1];
				FlowStep[] stepInfo;
				Service.FlowEditService.GetDataDescriptionForFlowAndStep(featureId, stepId, out stepInfo);
				if (stepInfo != null)
				{
					relevantStep = stepInfo.FirstOrDefault();
				}
			}
			if (relevantStep != null)
			{
				// Step inputs are appended without a name check, and the base class then processes
				// the combined list.
				result.AddRange(relevantStep.GetStepInputs(false) ?? new DataDescription[] { });
			}
			return base.ProcessInputDeclaration(f,result.ToArray());
		}

        public override void BeforeRemoveStep(Flow f, FlowStep fs)
        {
            base.BeforeRemoveStep(f, fs);
        }

		#region ElementEditor Overrides
		public override string Name
		{
			get
			{
				return "Step Simulation Path Provider Flow";
			}
		}
		public override bool IsUserSettable
		{
			get { return true; }
		}
		#endregion
    }
}
