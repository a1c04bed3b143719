/*
 * Tracks whether this instance has module installation work pending, using a marker file under the
 * base directory plus static in-memory state. Adding a changed module or setting
 * LocalModuleHasData creates the marker, holding the current time, but only on Unmanaged or
 * Control instances. InstallComplete deletes the marker and comments out pending lines in
 * ModulesToInstallOnStartup.txt. HasAnyChanges combines the flag, the changed-module list and the
 * marker's existence; the marker methods throw LoggedException on other instance types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorveNor.Design;
using TorveNor.ServiceLayer;
using static TorveNor.ServiceLayer.Settings;

namespace TorveNor.Utilities.Service
{
    public static class ServiceModuleInstallation
    {
        /// <summary>
        /// A path under the base directory, so the marker file does not depend on the process
        /// working directory.
        /// </summary>
        private static readonly string INSTALL_STARTED_FILE = Path.Combine(BaseDirectoryConstant.BaseDirectory, "InstallStarted");
        private const string MODULE_STARTUP_FILE = "ModulesToInstallOnStartup.txt";

        /// <summary>
        /// Static and never cleared here; duplicates are kept, and only whether it is empty matters
        /// to HasAnyChanges.
        /// </summary>
        private static List<string> ChangedModuleList = new List<string>();
        private static Log LOG = new Log("Module Installation");
        private static bool _localModuleHasData;

        public static void AddChangedModule(string moduleName)
        {
            // The name is recorded even on instance types that may not write the marker; only the
            // marker write depends on the instance type.
            ChangedModuleList.Add(moduleName);
            if (AllowToMarkAsNeedsInstall())
            {
                MarkAsNeedsInstall();
            }
        }

        public static bool LocalModuleHasData
        {
            get
            {
                return _localModuleHasData;
            }
            set
            {
                _localModuleHasData = value;
                if (AllowToMarkAsNeedsInstall())
                {
                    MarkAsNeedsInstall();
                }
            }
        }

        public static bool AllowToMarkAsNeedsInstall()
        {
            return InstanceSettings.TypeOfInstance == ServiceLayer.Utilities.InstanceType.Unmanaged ||
                   InstanceSettings.TypeOfInstance == ServiceLayer.Utilities.InstanceType.Control;
        }

        public static void MarkAsNeedsInstall()
        {
            if (!AllowToMarkAsNeedsInstall())
            {
                throw new LoggedException("The InstallStarted file is for Control instances only");
            }

            // An existing marker is left untouched, so its write time reflects the first pending
            // change, not the latest.
            if (!File.Exists(INSTALL_STARTED_FILE))
            {
                File.WriteAllText(INSTALL_STARTED_FILE, DateUtilities.Now().ToString());
            }
        }

        public static void InstallComplete()
        {
            if(!AllowToMarkAsNeedsInstall())
            {
                throw new LoggedException("The InstallStarted file is for Control instances only");
            }

            if (File.Exists(INSTALL_STARTED_FILE))
            {
                File.Delete(INSTALL_STARTED_FILE);
            }

            // Check to see if there is a module install file. If so, mark those as complete
            string modulesToInstallFile = Path.Combine(BaseDirectoryConstant.BaseDirectory, "ModulesToInstallOnStartup.txt");
            if (File.Exists(modulesToInstallFile))
            {
                MarkImportedModulesInStartupFile(modulesToInstallFile);
            }
        }

        /// <summary>
        /// Prefixes every line that does not already start with '#' (after leading spaces), e.g.
        /// "ModA" becomes "#ModA" while "  #old" stays. Blank lines become "#". A dated footer is
        /// added only if some line changed, and write errors are logged rather than thrown.
        /// </summary>
        private static void MarkImportedModulesInStartupFile(string moduleStartupFile)
        {
            List<string> fileContent = new List<string>();
            string[] lines = File.ReadAllLines(moduleStartupFile);
            bool processedModules = false;
            foreach (var line in lines)
            {
                if (!line.TrimStart().StartsWith("#"))
                {
                    processedModules = true;
                    fileContent.Add($"#{line}");
                }
                else
                {
                    fileContent.Add(line);
                }
            }
            if (processedModules)
            {
                fileContent.Add($"#Module installation processed on: {DateUtilities.Now()}");
            }

            try
            {
                File.Delete(moduleStartupFile);
                File.WriteAllLines(moduleStartupFile, fileContent.ToArray());
            }
            catch (Exception ex)
            {
                LOG.Error(ex, string.Format("An error occured updating the file {0} to not reprocess modules.", MODULE_STARTUP_FILE));
            }
        }

        public static DateTime GetInstallFileTime()
        {
            if (!AllowToMarkAsNeedsInstall())
            {
                throw new LoggedException("The InstallStarted file is for Control instances only");
            }

            if (File.Exists(INSTALL_STARTED_FILE))
            {
                FileInfo installFile = new FileInfo(INSTALL_STARTED_FILE);
                return installFile.LastWriteTime;
            }
            // With no marker, MinValue is returned, which sorts earlier than any real write time.
            return DateTime.MinValue;
        }

        public static bool HasAnyChanges
        {
            get
            {
                // Unlike the marker methods, this does no instance-type check, so any instance can
                // call it.
                return LocalModuleHasData
                    || ChangedModuleList.Count != 0
                    || File.Exists(INSTALL_STARTED_FILE);
            }
        }
    }
}
