using System;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// IComparable together with EvaluationOrder sets which exception handler is tried first.
	/// </summary>
	public interface IExceptionEvaluatedStep : IStep, IDataProducer, IFlowEntity, IComparable
	{
		/// <summary>
		/// Order used when several exception steps could handle the same failure.
		/// </summary>
		int EvaluationOrder { get; }

		/// <summary>
		/// Performs a test to determine whether this step is able to run after a particular
		/// step has failed by throwing an exception
		/// </summary>
		bool IsHandled(FlowStep step, Exception ex);
		
		/// <summary>
		/// Gets the combination of _shouldRun and _stop
		/// </summary>
		ResultData GetExceptionStepRunInstructions(AbstractFlowStep priorStep, FlowStateData data, Exception ex);
	}
}
