/*
 * Wraps a context pushed through RegisterAsRoot, so that disposing it undoes both the stack entry
 * and the forced root.
 */
namespace TorveNor.ServiceLayer.Utilities
{
    public sealed class DisposableRootUserContext : DisposableUserContext
    {
        public DisposableRootUserContext(AbstractUserContext context) : base(context)
        {
        }

        internal DisposableRootUserContext(AbstractUserContext context, bool autoRegister) : base(context, autoRegister)
        {
        }

        protected override void UnRegister()
        {
            UserContextHolder.UnRegisterAsRoot(context);
        }
    }
}
