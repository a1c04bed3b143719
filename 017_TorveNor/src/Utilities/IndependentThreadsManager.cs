using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace TorveNor.Utilities
{
    public static class IndependentThreadsManager
    {
        private static CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Created on first read and reused afterwards. The DomainUnload handler cancels it so work
        /// watching its token can stop when the domain goes away.
        /// </summary>
        public static CancellationTokenSource CancellationTokenSource
        {
            get
            {
                // Make sure no one created one
                if (cancellationTokenSource == null)
                {
                    // create a new one
                    cancellationTokenSource = new CancellationTokenSource();

                    // Handle exits (including unloads) to cancel any threads that don't respect the cancellation token
                    AppDomain.CurrentDomain.DomainUnload += (sender, e) =>
                    {
                        cancellationTokenSource.Cancel();
                    };
                }

                // return it
                return cancellationTokenSource;
            }
        }
    }
}
