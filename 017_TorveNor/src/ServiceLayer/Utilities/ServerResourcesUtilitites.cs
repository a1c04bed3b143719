/*
 * Copies shared files between this server's disk and the ServerResourceFile table, keyed by a
 * folder prefix plus the file name. The committing side (SyncLessStyles,
 * CommitCodeBucketsAssembly) hashes local files through StoreIfDifferent, stores only those that
 * changed and then queues one SyncResourcesServerEvent. The taking side (SyncServerResources)
 * writes stored copies back through WriteIfDifferent, which compares against the same hash. Both
 * sides depend on ContentHash being exactly the string GetHash produces, so any change to that
 * format makes every file compare as changed once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using RenroNix.Modules;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Utilities.CodeGeneration.CodeBucket;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Keeps the files that every server of the cluster needs alike: a server that changes one
    /// commits it to the database and tells its peers, and each server (at boot, or when told)
    /// takes the stored copies that differ from its own.
    /// </summary>
    public static class ServerResourcesUtilitites
    {
        private const string CODE_BUCKETS_RESOURCE = "CodeBuckets/";
        private const string LESS_RESOURCE = "Less/";
        private static Log log = new Log("Server Resources");

        /// <summary>
        /// At boot: takes the stored code buckets assembly and LESS sources; true when a new code
        /// buckets assembly was written, which only loads after a restart.
        /// </summary>
        public static bool SyncServerResources()
        {
            return SyncServerResources(true, true, false, false);
        }

        /// <summary>
        /// Each flag turns on one step, and the steps run in this order. Only the assembly step
        /// feeds the result, so a changed LESS source or module never asks for a restart.
        /// </summary>
        public static bool SyncServerResources(bool syncCodeBucketAssembly, bool syncLessStyles, bool syncLocalModule, bool syncOtherModules)
        {
            bool needsRestart = false;
            ORM<ServerResourceFile> orm = new ORM<ServerResourceFile>();
            if (syncCodeBucketAssembly)
            {
                string path = Path.Combine(Settings.InstanceSettings.CodeBucketsAssembliesDirectory, CodeBucketHelper.CODE_BUCKETS_ASSEMBLY_FILE_NAME);
                ServerResourceFile stored = orm.Fetch(CODE_BUCKETS_RESOURCE + CodeBucketHelper.CODE_BUCKETS_ASSEMBLY_FILE_NAME);
                // With no stored row, needsRestart stays false. Otherwise it is true only when the
                // local file was missing or its hash differed and the stored bytes were written
                // over it.
                needsRestart = stored != null && WriteIfDifferent(stored, path);
            }
            if (syncLessStyles)
            {
                bool changed = false;
                // Takes every row whose name starts with "Less/", and a null result counts as
                // none. The prefix is cut off to get the file name, so "Less/site.less" is written
                // as site.less in the LESS directory.
                foreach (ServerResourceFile stored in orm.Fetch(new FieldWhereCondition("resource_name", QueryMatchType.StartsWith, LESS_RESOURCE)) ?? new ServerResourceFile[0])
                {
                    // Uses |= rather than ||, so every file is still written after one has
                    // changed.
                    changed |= WriteIfDifferent(stored, Path.Combine(LessFileUtilities.LessFileDirectory, stored.ResourceName.Substring(LESS_RESOURCE.Length)));
                }
                if (changed)
                {
                    // Compiles once, after all sources are written, and only when at least one of
                    // them changed.
                    LessFileUtilities.CompileLessFiles();
                }
            }
            if (syncLocalModule)
            {
                ModuleImporter.SyncLocalModule();
            }
            if (syncOtherModules)
            {
                // Syncs every subfolder of the modules folder except the local module, which has
                // its own flag above.
                foreach (Folder moduleFolder in FolderService.Instance.GetSubFolders(new SystemUserContext(), "MODULES FOLDER") ?? new Folder[0])
                {
                    if (moduleFolder.EntityName != ModuleImporter.LOCAL_MODULE_NAME)
                    {
                        ModuleImporter.SyncModule(moduleFolder.EntityName);
                    }
                }
            }
            return needsRestart;
        }

        /// <summary>
        /// Stores the LESS sources of this server and tells the peers when any changed.
        /// </summary>
        public static void SyncLessStyles()
        {
            // Without the directory there is nothing to store, and no peer is told.
            if (!Directory.Exists(LessFileUtilities.LessFileDirectory))
            {
                return;
            }
            bool changed = false;
            foreach (string file in Directory.GetFiles(LessFileUtilities.LessFileDirectory, "*.less"))
            {
                // Every file is compared even after one has changed, and a single event then
                // covers them all.
                changed |= StoreIfDifferent(LESS_RESOURCE + Path.GetFileName(file), file);
            }
            if (changed)
            {
                NotifyClusterHelper.AddServerEventToList(new SyncResourcesServerEvent { SyncLessStyles = true });
            }
        }

        /// <summary>
        /// Stores the code buckets assembly just compiled on this server and tells the peers.
        /// </summary>
        public static void CommitCodeBucketsAssembly()
        {
            string path = Path.Combine(Settings.InstanceSettings.CodeBucketsAssembliesDirectory, CodeBucketHelper.CODE_BUCKETS_ASSEMBLY_FILE_NAME);
            // No event is queued when the file is missing or its hash matches the stored row, so
            // committing the same build again leaves the peers alone.
            if (File.Exists(path) && StoreIfDifferent(CODE_BUCKETS_RESOURCE + CodeBucketHelper.CODE_BUCKETS_ASSEMBLY_FILE_NAME, path))
            {
                NotifyClusterHelper.AddServerEventToList(new SyncResourcesServerEvent { SyncCodeBucketAssembly = true });
            }
        }

        /// <summary>
        /// Returns true only when it stored a row. A name that has no row yet starts from a new row
        /// that carries only that name.
        /// </summary>
        private static bool StoreIfDifferent(string resourceName, string path)
        {
            byte[] contents = File.ReadAllBytes(path);
            string hash = GetHash(contents);
            ORM<ServerResourceFile> orm = new ORM<ServerResourceFile>();
            ServerResourceFile stored = orm.Fetch(resourceName) ?? new ServerResourceFile { ResourceName = resourceName };
            if (stored.ContentHash == hash)
            {
                return false;
            }
            stored.Contents = contents;
            stored.ContentHash = hash;
            stored.ModifiedDate = DateTime.UtcNow;
            orm.Store(stored);
            log.Debug("Stored server resource '{0}'", resourceName);
            return true;
        }

        /// <summary>
        /// Returns true only when the file was written. A row without contents is skipped, and an
        /// existing file whose hash equals the stored ContentHash is left as it is.
        /// </summary>
        private static bool WriteIfDifferent(ServerResourceFile stored, string path)
        {
            if (stored.Contents == null || (File.Exists(path) && GetHash(File.ReadAllBytes(path)) == stored.ContentHash))
            {
                return false;
            }
            // WriteAllBytes throws when the folder is missing, and CreateDirectory does nothing
            // when the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, stored.Contents);
            log.Info("Took server resource '{0}' from the database", stored.ResourceName);
            return true;
        }

        private static string GetHash(byte[] contents)
        {
            // Gives the uppercase hex of the SHA-256 digest, 64 characters long. Stored and local
            // files are compared by this exact string.
            return Convert.ToHexString(SHA256.HashData(contents));
        }
    }
}
