using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Threading;

namespace ZenreLia.Utilities
{
	/// <summary>
	/// Disposer for logging
	/// </summary>
	internal sealed class LogDisposer : AutoRegisteredAsyncResettable
    {
		/// <summary>
		/// Resets the logger
		/// </summary>
		public override void Reset()
		{
			// Same depth reset as the AOP disposer; running it twice is harmless since it only
			// assigns zero.
			AspectProxyFactory.CallStack = 0;
		}
	}
}
