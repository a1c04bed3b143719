/*
 * Event handler and arguments for relinking steps: the source step, the new target step and the
 * transition name, all public fields assigned in the constructor, so handlers can read or change
 * them directly.
 */
using System;

namespace TorveNor.Design.Flow
{
	public delegate void FlowStepLinkEventHandler<StepType>(object sender, FlowStepLinkEventArgs<StepType> args)
		where StepType : AbstractFlowStep;

	public class FlowStepLinkEventArgs<StepType> : EventArgs
		where StepType : AbstractFlowStep
	{
		public FlowStepLinkEventArgs(StepType sourceStep, StepType newTargetStep, string transitionName)
		{
			this.sourceStep = sourceStep;
			this.newTargetStep = newTargetStep;
			this.transitionName = transitionName;
		}

		public StepType sourceStep;
		public StepType newTargetStep;
		public string transitionName;
	}
}
