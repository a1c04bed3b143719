/*
 * Clears the shared DateUtilities.offset whenever this resettable is reset.
 */
using System.Runtime.Serialization.Json;
using TorveNor.Utilities.Threading;
using TorveNor.Data.ORMapper;

namespace TorveNor.Utilities
{
    internal sealed class TimeSpanClear : AutoRegisteredAsyncResettable
    {
        public override void Reset()
        {
            // Null discards any offset that other code assigned earlier.
            DateUtilities.offset = null;
        }
    }
}
