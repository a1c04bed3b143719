/*
 * On reset, clears the log's head and end links and sets its thread log size back to zero.
 */
using TorveNor.Utilities.Threading;

namespace TorveNor
{
    internal sealed class LogDataClear : AutoRegisteredAsyncResettable
    {
        public override void Reset()
        {
            Log.headLink = null;
            Log.endLink = null;
            Log.threadLogSize = 0;
        }
    }
}
