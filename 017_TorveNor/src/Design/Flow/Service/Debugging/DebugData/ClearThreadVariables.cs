/*
 * Clears the stored debugging id list whenever Reset is called, leaving it null rather than empty.
 */
using TorveNor.Utilities.Threading;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    internal sealed class ClearThreadVariables : AutoRegisteredAsyncResettable
    {
        public override void Reset()
        {
            DebugDataStorage.debuggingIdList = null;
        }
    }
}
