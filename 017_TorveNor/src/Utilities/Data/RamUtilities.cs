/*
 * Reports the running process's memory use in bytes; each property call takes a fresh Process
 * snapshot, so two reads can differ.
 */
using System.Diagnostics;

namespace TorveNor.Utilities.Data
{
    public static class RamUtilities
    {
        public static Process CurrentProcess
        {
            get
            {
                return Process.GetCurrentProcess();
            }
        }

        public static long PrivateMemorySizeBytes
        {
            get
            {
                Process currentProcess = RamUtilities.CurrentProcess;
                return currentProcess.PrivateMemorySize64;
            }
        }

        public static long PeakWorkingSetBytes
        {
            get
            {
                Process currentProcess = RamUtilities.CurrentProcess;
                // Returns the highest working set reached since the process started, not the
                // current one.
                return currentProcess.PeakWorkingSet64;
            }
        }       
    }
}
