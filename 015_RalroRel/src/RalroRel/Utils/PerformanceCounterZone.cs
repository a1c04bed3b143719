using TorveNor.Utilities;
using System;

namespace RalroRel.Utils
{
    internal sealed class PerformanceCounterZone : IDisposable
    {
        private readonly DateTime start;
        private readonly string name;
        public PerformanceCounterZone(String name)
        {
            this.name = name;
            this.start = DateUtilities.FastNow();
            Console.WriteLine("Executing '" + this.name + "'...");
        }

        // Implement IDisposable.
        public void Dispose()
        {
            DateTime stop = DateUtilities.FastNow();
            Console.WriteLine(String.Format("Execution time for '{0}': {1}s", name, (stop - start).TotalSeconds));
        }
    }
}
