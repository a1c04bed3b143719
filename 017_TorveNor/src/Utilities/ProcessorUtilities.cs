using System;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Figures about the processors of the machine the server runs on.
    /// </summary>
    public static class ProcessorUtilities
    {
        /// <summary>
        /// Number of worker threads to run side by side: one per logical processor.
        /// </summary>
        public static readonly int NO_OF_THREADS = Environment.ProcessorCount;
    }
}
