/*
 * Exposes the wrapped service instance through ServiceInstance.
 */
namespace TorveNor.Utilities.AOP
{
    public interface IAspectWrapper
    {
        object ServiceInstance { get; }
    }
}
