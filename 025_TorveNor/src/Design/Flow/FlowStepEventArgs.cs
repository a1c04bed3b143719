/*
 * Generic event handler and arguments carrying one step constrained to AbstractFlowStep, exposed
 * as a public field set by the constructor.
 */
using System;

namespace TorveNor.Design.Flow
{
	public delegate void FlowStepEventHandler<StepType>(object sender, FlowStepEventArgs<StepType> args)
		where StepType : AbstractFlowStep;

	public class FlowStepEventArgs<StepType> : EventArgs
		where StepType : AbstractFlowStep
	{
		public FlowStepEventArgs(StepType step)
		{
			this.step = step;
		}

		public StepType step;
	}
}
