/*
 * Command on a context provider that can be rolled back.
 */
namespace TorveNor.Design.Properties.Internal.Commands
{
    public interface IContextProviderCommand
    {
        void Rollback();
    }
}
