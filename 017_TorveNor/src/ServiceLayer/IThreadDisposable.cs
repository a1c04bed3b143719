/*
 * Marked obsolete; its Dispose is its own and not IDisposable's, so a using statement won't call
 * it.
 */
using System;

namespace TorveNor.ServiceLayer
{
    [Obsolete("This should be using IAsyncResettable.")]
    public interface IThreadDisposable
    {
        void Dispose();
    }
}
