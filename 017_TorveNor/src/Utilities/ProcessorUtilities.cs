using System;
using System.Diagnostics;
using System.Numerics;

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

        /// <summary>
        /// Processor cores the licence lets the server run on; null while no licence restricts them
        /// (the licensing plug-in that narrows the process affinity sets it).
        /// </summary>
        public static int? AllowedProcessorCores { get; set; }

        /// <summary>
        /// True when the process may run on more processors than the allowed cores, i.e. its
        /// affinity was widened after the licence narrowed it.
        /// </summary>
        public static bool CheckIfProcessorAffinityHasChangedManually(int allowedProcessorCores)
        {
            using (Process process = Process.GetCurrentProcess())
            {
                return BitOperations.PopCount((ulong)(long)process.ProcessorAffinity) > allowedProcessorCores;
            }
        }
    }
}
