/*
 * Base for resettable state that adds itself to AsyncLocalManager's registry when Initialize is
 * called; Clear disposes a subclass that implements IDisposable and otherwise falls back to Reset.
 */
using System;
using TorveNor.ServiceLayer;

namespace TorveNor.Utilities.Threading
{
    /// <summary>
    /// Automatically registes on initialization.
    /// </summary>
    public abstract class AutoRegisteredAsyncResettable : IAsyncResettable, IInitializable
    {
        /// <inheritdoc />
        public abstract void Reset();

        /// <inheritdoc />
        public virtual void Clear()
        {
            if (this is IDisposable)
            {
                (this as IDisposable).Dispose();
            }
            else
            {
                this.Reset();
            }
        }

        /// <inheritdoc />
        public void Initialize()
        {
            AsyncLocalManager.RegisterResettable(this);
        }
    }
}
