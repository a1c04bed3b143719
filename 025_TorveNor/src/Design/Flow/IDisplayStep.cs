/*
 * A step that returns display data as DataPair values from its start data.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow
{
	public interface IDisplayStep : IStep, IDataProducer, IFlowEntity
	{
	    DataPair[] GetDisplayData(StepStartData data);
	}
}
