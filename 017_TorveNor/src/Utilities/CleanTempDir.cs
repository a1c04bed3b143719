/*
 * Keeps the compiler's temp directory emptied. Initialize schedules the first run 30 seconds
 * ahead, and each Run deletes the files there and then queues itself again one hour later.
 */
using TorveNor.ServiceLayer;
using System;
using System.IO;

namespace TorveNor.Utilities
{
    public class CleanTempDir : IInitializable, IThreadJob
    {
        public string Id
        {
            get
            {
                return "CleanTemp";
            }
        }

        public void Initialize()
        {
            ThreadJobService.AddToQueue(DateUtilities.Now().AddSeconds(30), this);
        }

        public void Run()
        {
            // Only top-level files are removed; a file that cannot be deleted is left for a later
            // run.
            foreach (string file in Directory.GetFiles(CodeCompiler.GetTempDirectory()))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception)
                {
                    // uh, it'll get deleted eventually.
                }
            }
            ThreadJobService.AddToQueue(DateUtilities.Now().AddHours(1), this);
        }
    }
}
