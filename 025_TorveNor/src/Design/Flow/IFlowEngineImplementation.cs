/*
 * Loads a Flow object given its flow id string.
 */
namespace TorveNor.Design.Flow
{
	public interface IFlowEngineImplementation
	{
		Flow LoadFlowById(string flowId);
	}
}
