/*
 * Lets a flow step supply a prefix string.
 */
namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    public interface IFlowPrefixProviderStep
	{
		string GetPrefix();
    }
}
