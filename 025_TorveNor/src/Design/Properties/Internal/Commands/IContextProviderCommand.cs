/*
 * Command against a context provider that can be undone through Rollback.
 */
namespace TorveNor.Design.Properties.Internal.Commands {
    public interface IContextProviderCommand {
        void Rollback();
    }
}
