using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Threading;

namespace ZenreLia.Utilities
{
	/// <summary>
	/// Disposer for log message aop
	/// </summary>
	internal sealed class LogMessageContextDisposer : AutoRegisteredAsyncResettable
    {
		/// <summary>
		/// Resets the aspect
		/// </summary>
		public override void Reset()
		{
			// Clears what the log-before-method aspect keeps for the current context between
			// requests.
			LogBeforeMethodAttribute.Clear();
		}
	}
}
