/*
 * Keeps one lazily created logger shared by the whole program. Setup replaces it with a file
 * logger named after the instance, and Instance creates the "Primary" one on first use if Setup
 * has not run.
 */
using System.IO;
using Decisions.Logging;
using Serilog;

namespace ObbeLio
{
    public class Logger
    {
        private static ILogger _log;
        public static void Setup(string instanceName = "Primary")
        {
            // The relative "Logs" folder resolves against the current working directory, and a
            // null name falls back to "Primary".
            var file = Path.Combine("Logs", (instanceName ?? "Primary") + ".shmcc.log");
            _log = new SerilogConfiguration().ConfigureFileSink(file, true, 10485760L, 6, null, true, true, null);
        }
      
        public static ILogger Instance
        {
            get
            {
                if (_log == null)
                {
                    Setup("Primary");
                }
                return _log;
            }
        }
    }
}
