using TorveNor;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Threading;

namespace ZenreLia.Utilities {
    /// <summary>
    /// Disposer for the validation context
    /// </summary>
    internal sealed class ValidationContextDisposer : AutoRegisteredAsyncResettable
	{
		/// <summary>
		/// Resets the validation engine
		/// </summary>
		public override void Reset() {
			// Invalidates cached validation state so results from one request are not reused in
			// another.
			ValidationEngine.InvalidateAll();
		}
	}
}
