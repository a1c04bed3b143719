/*
 * Provides a single parameterless LoadComplete callback.
 */
namespace TorveNor.Design.Flow
{
    public interface IFlowLoadComplete
    {
        void LoadComplete();
    }
}
