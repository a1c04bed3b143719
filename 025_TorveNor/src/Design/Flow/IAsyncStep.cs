/*
 * A flow step, data producer and flow entity started via Start with StepStartData.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
	public interface IAsyncStep : IStep, IDataProducer, IFlowEntity
	{
		void Start(StepStartData data);
	}
}
