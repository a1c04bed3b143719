using TorveNor.Design.Properties;
using NorbeTix.UI.Core;

namespace NorbeTix.UI.Controls.PropertyGrid
{
    /// <summary>
    /// This class provides a context that already exists.
    /// Callers will occassionally need a context AND a context builder.
    /// This class is a context builder wrapper for an existing context.
    /// </summary>
    public sealed class KnownContextBuilder : ContextBuilder
    {
        private IContextProvider context;

        public KnownContextBuilder(IContextProvider context)
        {
            this.context = context;
        }

        /// <summary>
        /// Raises ContextCreated synchronously with the wrapped context. If this builder is
        /// disposed before Context is read, that existing context is cancelled and disposed.
        /// </summary>
        public override void CreateContext()
        {
            OnContextCreated(context);
        }
    }
}
