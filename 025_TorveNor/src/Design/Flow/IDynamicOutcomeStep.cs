/*
 * A flow step, data producer and flow entity with one parameterless hook,
 * OutcomeConnectionsChanged, for changes to its outcome connections.
 */
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Runtime;
using TorveNor.Utilities.Ranges;

namespace TorveNor.Design.Flow
{
	public interface IDynamicOutcomeStep : IStep, IDataProducer, IFlowEntity
	{
		void OutcomeConnectionsChanged();
	}
}
