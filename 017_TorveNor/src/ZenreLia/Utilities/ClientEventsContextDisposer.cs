using System.ServiceModel;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Threading;

namespace ZenreLia.Utilities {
    /// <summary>
    ///     Client event disposer
    /// </summary>
    internal sealed class ClientEventsContextDisposer : AutoRegisteredAsyncResettable
    {
        /// <summary>
        ///     Resets the client events
        /// </summary>
        public override void Reset()
        {
           // Restores the default broadcast policy so a suppression set during one request does
           // not leak into the next on this thread.
           ClientEventsService.SetThreadBroadcastPolicy(ThreadBroadcastPolicy.Broadcast);
        }
    }
}
