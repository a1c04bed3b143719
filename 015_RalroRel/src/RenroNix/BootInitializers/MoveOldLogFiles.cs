/*
 * At ImportComplete on all three hosts, moves every file in the base directory whose name ends in
 * "csv" into a Logs subfolder and adds ".old" to its name.
 */
using TorveNor.ServiceLayer;
using System;
using System.IO;

namespace RenroNix.BootInitializers
{
    class MoveOldLogFiles : IBootInitializable
    {
        public void Initialize()
        {
            string logDir = Path.Combine(BaseDirectoryConstant.BaseDirectory, "Logs");
            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }
            foreach (string file in Directory.GetFiles(BaseDirectoryConstant.BaseDirectory))
            {
                // The match is on the last three characters only, so "run.csv" and "runcsv" both
                // move; "run.csv" becomes "Logs/run.csv.old".
                if (file.EndsWith("csv"))
                {
                    try
                    {
                        // If the destination name already exists or the file is locked, Move
                        // throws, the catch swallows it, and the file stays where it was.
                        File.Move(file, Path.Combine(logDir, Path.GetFileName(file) + ".old"));
                    }
                    catch { /* in case another process is already accessing... no biggie */ }
                }
            }
        }

        public int Ordinal => -1000;

        public InitializableHost[] Environments => new[] { InitializableHost.Control, InitializableHost.User, InitializableHost.Unmanaged };

        public InitializablePhase Phase => InitializablePhase.ImportComplete;

        public string Name => "Move Log Files";
    }
}
