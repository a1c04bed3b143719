namespace TorveNor.Design.Properties.Internal.Commands
{
    /// <summary>
    /// Describes any list based action that can be undone.
    /// </summary>
    public interface IContextProviderCommand
    {
        /// <summary>
        /// Reverses an applied list change. The interface declares no way to apply or redo the
        /// change.
        /// </summary>
        void Rollback();
    }
}
