using System.Collections.Generic;
using System.Security.Cryptography;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Threading;

namespace ZenreLia.Utilities {
    /// <summary>
    ///     Binding to reset the AOP Stack
    /// </summary>
    internal sealed class AOPDisposer : AutoRegisteredAsyncResettable
    {
        /// <summary>
        ///     Resets the AOP Stack
        /// </summary>
        public override void Reset()
        {
            // Zeroes the aspect proxy call depth so a pooled thread does not start the next
            // request with a stale nesting count.
            AspectProxyFactory.CallStack = 0;
        }
    }
}
