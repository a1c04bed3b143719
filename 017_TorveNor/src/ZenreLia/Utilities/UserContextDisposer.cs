using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Threading;

namespace ZenreLia.Utilities {
	

    /// <summary>
    /// Disposer for login context holder
    /// </summary>
    internal sealed class UserContextDisposer : AutoRegisteredAsyncResettable
    {
		/// <summary>
		/// Resets the context holder
		/// </summary>
		public override void Reset()
		{
			// Drops the current user context so the next request on this thread cannot act as the
			// previous user.
			UserContextHolder.Clear();
		}
	}
}
