/*
 * Asks whether to update the context, and notifies after the context provider has updated.
 */
namespace TorveNor.Design.Flow
{
    public interface IUpdatableContextProviderStep
    {
        bool ShouldUpdateContext();
        void OnContextProviderUpdated();
    }
}
