/*
 * Periodic job that drops entries from ClipboardStepFactory's shared clipboard once they are
 * flagged for deletion or past their expiry time. Initialize schedules the first run thirty
 * minutes ahead. Each Run reschedules itself for another thirty minutes in a finally block, so the
 * cycle continues even if a pass throws.
 */
using System;

using TorveNor.ServiceLayer;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    /// <summary>
    /// Thread job for cleaning up expired clip board items
    /// </summary>
    internal class CleanClipboard : IThreadJob, IInitializable
    {
        public string Id => "Clean Flow Clipboard";

        public void Run()
        {
            try
            {
                // Iterates over a snapshot array, so removing entries does not disturb the
                // enumeration.
                foreach (var pair in ClipboardStepFactory.clipboard.ToArray())
                {
                    if (pair.Value.delete || DateUtilities.FastNow() > pair.Value.expires)
                    {
                        ClipboardStepFactory.ClipboardData data = null;
                        ClipboardStepFactory.clipboard.TryRemove(pair.Key, out data);
                    }
                }
            }
            finally
            {
                ThreadJobService.AddToQueue(DateTime.Now.AddMinutes(30), this);
            }
        }

        public void Initialize()
        {
            ThreadJobService.AddToQueue(DateTime.Now.AddMinutes(30), this);
        }
    }
}
