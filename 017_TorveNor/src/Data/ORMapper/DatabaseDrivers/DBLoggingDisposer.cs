/*
 * Clears the per-thread SQL profile prefix, so the next WriteSql on that thread rebuilds it.
 */
using TorveNor.Utilities.Threading;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    internal sealed class DBLoggingDisposer : AutoRegisteredAsyncResettable
    {
		public override void Reset() {
			DBAdapterLoggin.threadHeader = null;
		}
    }
}
