/*
 * A step that supplies an IContextProvider for a given FlowStep.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow
{
	public interface IContextProviderStep : IStep, IDataProducer, IFlowEntity
	{
		IContextProvider GetContextProvider(FlowStep fs);
	}
}
