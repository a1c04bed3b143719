using System;

namespace TorveNor.Utilities.Threading
{
    /// <summary>
    /// Interface for anything that can be reset asynchronously.
    /// </summary>
    public interface IAsyncResettable
    {
        /// <summary>
        /// Resets the object.
        /// </summary>
        void Reset();

        /// <summary>
        /// Clears the object.
        /// </summary>
        /// <remarks>Calls disposal if the value is an <see cref="IDisposable" />.</remarks>
        void Clear()
        {
            // The default clear disposes a disposable implementer and otherwise just resets it;
            // implementers may override this with their own Clear.
            if (this is IDisposable)
            {
                (this as IDisposable).Dispose();
            }
            else
            {
                this.Reset();
            }
        }
    }
}
