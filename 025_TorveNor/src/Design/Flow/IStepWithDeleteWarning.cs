/*
 * Lets a step supply warning text about its deletion.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
	public interface IStepWithDeleteWarning : IStep, IDataProducer, IFlowEntity
	{
		string GetDeleteWarning();
	}
}
