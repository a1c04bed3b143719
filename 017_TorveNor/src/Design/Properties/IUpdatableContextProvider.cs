/*
 * Context provider with an Update call that returns a bool result.
 */
namespace TorveNor.Design.Properties
{
    public interface IUpdatableContextProvider : IContextProvider
    {
        bool Update();
    }
}
