/*
 * Builds the file storage directory tree at boot and queues the reorganization job to start one
 * minute later. Initialize first creates the root storage directories. Under each of the temp,
 * archive, flow data, files-to-check, persistent and deleted roots it then builds a two-level
 * tree, where every level name is one lowercase letter a–z or one digit 0–9. Both loops share the
 * static letter and digit lists, and createDirectories applies one relative path to all six roots
 * at once. Existing directories are left as they are, so a later boot only fills in gaps.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities;
using System.Collections.Generic;
using System.IO;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.FileReference
{
    public class FileStorageDirectoryCreationJob : IBootInitializable
    {

        /// <summary>
        /// Used as both first-level and second-level names; with NumberDirs this gives 36 possible
        /// names at each level.
        /// </summary>
        private static readonly List<string> LetterDirs =
            new List<string>(new[]
            {
                "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u",
                "v", "w", "x", "y", "z"
            });

        private static readonly List<string> NumberDirs =
            new List<string>(new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" });

        public int Ordinal => 1500;

        public InitializableHost[] Environments => new[]
            {InitializableHost.Control, InitializableHost.User, InitializableHost.Unmanaged};

        public InitializablePhase Phase => InitializablePhase.SystemBoot;
        public string Name => "File Storage Directory Structure Creation";

        /// <summary>
        /// The directory tree is built synchronously before the job is queued, so the
        /// reorganization job finds it in place when it runs. Its run time is FastNow plus one
        /// minute, not truncated to a date.
        /// </summary>
        public void Initialize()
        {
            CreateNewDirectoryStructure();
            var nextRun = DateUtilities.FastNow();
            nextRun = nextRun.AddMinutes(1);
            ThreadJobService.AddToQueue(nextRun, new FileStorageReorganizationJob(),
                "Low Priority Queue");
        }

        private void CreateNewDirectoryStructure()
        {
            // The instance path gets only this root directory; the two-level tree below is built
            // under the other six roots only.
            if (!Directory.Exists(FileReferenceService.InstancePath))
                Directory.CreateDirectory(FileReferenceService.InstancePath);

            if (!Directory.Exists(FileReferenceService.TempPath))
                Directory.CreateDirectory(FileReferenceService.TempPath);

            if (!Directory.Exists(FileReferenceService.ArchivePath))
                Directory.CreateDirectory(FileReferenceService.ArchivePath);

            if (!Directory.Exists(FileReferenceService.FilesToCheckPath))
                Directory.CreateDirectory(FileReferenceService.FilesToCheckPath);

            if (!Directory.Exists(FileReferenceService.FlowDataPath))
                Directory.CreateDirectory(FileReferenceService.FlowDataPath);

            if (!Directory.Exists(FileReferenceService.PersistentPath))
                Directory.CreateDirectory(FileReferenceService.PersistentPath);

            if (!Directory.Exists(FileReferenceService.DeletedPath))
                Directory.CreateDirectory(FileReferenceService.DeletedPath);

            // Each letter gets 10 digit children and 26 letter children, 36 in all. The digit loop
            // below does the same, so each root ends up with 36 first-level and 36 × 36 = 1296
            // second-level directories, or 6 × 1332 = 7992 across the six roots. Example: letter
            // "a" with digit "7" yields ArchivePath\a\7.
            foreach (var dir in LetterDirs)
            {
                var tempDir = Path.Combine(FileReferenceService.TempPath, dir);
                var archiveDir = Path.Combine(FileReferenceService.ArchivePath, dir);
                var flowDir = Path.Combine(FileReferenceService.FlowDataPath, dir);
                var filesToCheckDir = Path.Combine(FileReferenceService.FilesToCheckPath, dir);
                var persistentDir = Path.Combine(FileReferenceService.PersistentPath, dir);
                var deletedDir = Path.Combine(FileReferenceService.DeletedPath, dir);
                createDirectories(tempDir, archiveDir, flowDir, filesToCheckDir, persistentDir, deletedDir);
                foreach (var numDir in NumberDirs)
                    createDirectories(Path.Combine(FileReferenceService.TempPath, dir, numDir),
                        Path.Combine(FileReferenceService.ArchivePath, dir, numDir),
                        Path.Combine(FileReferenceService.FlowDataPath, dir, numDir),
                        Path.Combine(FileReferenceService.FilesToCheckPath, dir, numDir),
                        Path.Combine(FileReferenceService.PersistentPath, dir, numDir),
                        Path.Combine(FileReferenceService.DeletedPath, dir, numDir));

                foreach (var letter in LetterDirs)
                    createDirectories(Path.Combine(tempDir, letter), Path.Combine(archiveDir, letter),
                        Path.Combine(flowDir, letter), Path.Combine(filesToCheckDir, letter),
                        Path.Combine(persistentDir, letter), Path.Combine(deletedDir, letter));
            }

            // Mirrors the letter loop for digit first-level names; the two inner loops run in the
            // opposite order, but the set of paths created is the same.
            foreach (var dir in NumberDirs)
            {
                var tempDir = Path.Combine(FileReferenceService.TempPath, dir);
                var archiveDir = Path.Combine(FileReferenceService.ArchivePath, dir);
                var flowDir = Path.Combine(FileReferenceService.FlowDataPath, dir);
                var filesToCheckDir = Path.Combine(FileReferenceService.FilesToCheckPath, dir);
                var persistentDir = Path.Combine(FileReferenceService.PersistentPath, dir);
                var deletedDir = Path.Combine(FileReferenceService.DeletedPath, dir);
                createDirectories(tempDir, archiveDir, flowDir, filesToCheckDir, persistentDir, deletedDir);
                foreach (var letter in LetterDirs)
                    createDirectories(Path.Combine(tempDir, letter), Path.Combine(archiveDir, letter),
                        Path.Combine(flowDir, letter), Path.Combine(filesToCheckDir, letter),
                        Path.Combine(persistentDir, letter), Path.Combine(deletedDir, letter));

                foreach (var numDir in NumberDirs)
                    createDirectories(Path.Combine(tempDir, numDir), Path.Combine(archiveDir, numDir),
                        Path.Combine(flowDir, numDir), Path.Combine(filesToCheckDir, numDir),
                        Path.Combine(persistentDir, numDir), Path.Combine(deletedDir, numDir));
            }
        }

        /// <summary>
        /// Callers always pass one relative path joined to the six roots in the same order: temp,
        /// archive, flow data, files to check, persistent, deleted. Directory.CreateDirectory also
        /// creates any missing parent directories, so a second-level path would succeed even before
        /// its first-level parent exists.
        /// </summary>
        private void createDirectories(string directoryOne, string directoryTwo, string directoryThree,
            string directoryFour, string directoryFive, string directorySix)
        {
            if (!Directory.Exists(directoryOne))
                Directory.CreateDirectory(directoryOne);

            if (!Directory.Exists(directoryTwo))
                Directory.CreateDirectory(directoryTwo);

            if (!Directory.Exists(directoryThree))
                Directory.CreateDirectory(directoryThree);

            if (!Directory.Exists(directoryFour))
                Directory.CreateDirectory(directoryFour);

            if (!Directory.Exists(directoryFive))
                Directory.CreateDirectory(directoryFive);

            if (!Directory.Exists(directorySix))
                Directory.CreateDirectory(directorySix);
        }
    }
}
