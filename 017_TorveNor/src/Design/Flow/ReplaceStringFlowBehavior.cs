/*
 * Configures a flow that receives an extra InputString input and ends in a single OutputString
 * outcome. Its outputs are constrained and its runs are left out of recent results. Assigning the
 * behavior renames the flow's end step to match that outcome.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
    public class ReplaceStringFlowBehavior : DefaultFlowBehavior
	{
		/// <summary>
		/// This override is empty, so input values pass through unchanged.
		/// </summary>
		public override void ProcessInputValues(Flow flow, FlowStateData data)
		{
		}

		public override bool ConstrainFlowOutputs
		{
			get { return true; }
		}

		public override bool IncludeInRecentResults
		{
			get { return false; }
		}

		public override OutcomeScenarioData[] DefaultOutputs
		{
			get
			{
				// The single outcome has no data descriptions attached.
				return new OutcomeScenarioData[]
				{
					new OutcomeScenarioData("OutputString")
				};
			}
		}		

		/// <summary>
		/// Only the first EndStep found is renamed. Both its display name and its outcome become
		/// OutputString, so they match DefaultOutputs.
		/// </summary>
		public override void OnBehaviorAssigned(Flow flow)
		{
			if (flow.Steps.Where(f => f.Step is EndStep).Any())
			{
				var end = flow.Steps.Where(f => f.Step is EndStep).FirstOrDefault();
				if (end != null)
				{
					EndStep step = end.Step as EndStep;
					if (step != null)
					{
						end.Name = "OutputString";
						step.OutcomeName = "OutputString";
					}
				}
			}
		}

		/// <summary>
		/// Returns an empty array, so these flows get no validation issues from the behavior.
		/// </summary>
		public override TorveNor.ValidationIssue[] RunFlowValidation(Flow flow)
		{
			return new ValidationIssue[]
			{
				
			};
		}

		public override string Name => "Replace String Flow";		

		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
			DataDescription[] ret = inputData.ToList().Concat(
				new DataDescription[1] 
				{ 
					new DataDescription(new QuameVex(typeof(String)), "InputString")
				}).ToArray();

			return ret;
		}

		public override string GetDescription()
		{
			return null;
		}
	}
}
