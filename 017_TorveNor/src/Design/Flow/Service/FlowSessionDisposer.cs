/*
 * Clears the shared flow session id whenever this resettable is reset.
 */
using TorveNor.Utilities.Threading;

namespace TorveNor.Design.Flow.Service
{
    internal sealed class FlowSessionDisposer : AutoRegisteredAsyncResettable
    {
        public override void Reset()
        {
            FlowEditService.flowSessionId = null;
        }
    }
}
