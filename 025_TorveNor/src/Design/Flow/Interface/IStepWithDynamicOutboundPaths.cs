/*
 * Exposes a settable array of outcome path names for a step.
 */
namespace TorveNor.Design.Flow.Interface
{
	public interface IStepWithDynamicOutboundPaths
	{
		string[] OutcomePaths { get; set; }            
	}
}
