using System.Collections.Generic;
using TorveNor.ServiceLayer;

namespace TorveNor.Utilities.Service
{
    /// <summary>
    /// The thread disposables that the web host runs before each request, so that per-thread data left by one
    /// call does not carry into the next call on the same pooled thread.
    /// </summary>
    public class ApiThreadCleaner
    {
        public static ApiThreadCleaner Instance { get; } = new ApiThreadCleaner();

        private readonly List<IThreadDisposable> items = new List<IThreadDisposable>();

        private ApiThreadCleaner()
        {
        }

        public void Register(IThreadDisposable item)
        {
            lock (items)
            {
                items.Add(item);
            }
        }

        public IThreadDisposable[] GetList()
        {
            lock (items)
            {
                return items.ToArray();
            }
        }
    }
}
