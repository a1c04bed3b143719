/*
 * On reset, drops the log's activity log and restarts its item numbering at zero.
 */
using TorveNor.Utilities.Threading;

namespace TorveNor
{
    internal sealed class ClearActivity : AutoRegisteredAsyncResettable
    {
        public override void Reset()
        {
            Log.activityLog = null;
            Log.itemNumber = 0;
        }
    }
}
