/*
 * A step that decides how to run from the prior step and flow state, and can add recommended next
 * steps through the ref list, which it may also replace.
 */
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
	public interface IEvaluatedStep : IStep, IDataProducer, IFlowEntity
	{
		EvaluatedResultData GetStepRunInstructions(AbstractFlowStep priorStep, FlowStateData data, ref List<AbstractFlowStep> nextRecomendedSteps);
	}
}
