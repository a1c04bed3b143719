/*
 * A step with a PreRun check over the current flow state.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
	public interface IConditionalRunStep : IStep, IDataProducer, IFlowEntity
	{
		ResultData PreRun(FlowStateData currentData);
	}
}
