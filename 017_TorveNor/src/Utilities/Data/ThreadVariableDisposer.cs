using System;
using TorveNor.Utilities.Threading;
using Serilog;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Disposable helper that enters an AsyncLocalManager managed section and leaves it when disposed.
    /// </summary>
    [Obsolete("One should be using AsyncLocalManager instead of this.")]
    public class ThreadVariableDisposer : IDisposable
    {
        private readonly IDisposable disposer;

        public ThreadVariableDisposer()
        {
            // The managed section is entered as soon as the object is constructed, so create it
            // only where that section should begin.
            this.disposer = AsyncLocalManager.EnterManagedSection();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            // Leaves the section. The null-conditional guards against a null disposer.
            disposer?.Dispose();
        }
    }
}
