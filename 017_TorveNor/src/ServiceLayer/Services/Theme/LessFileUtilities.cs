/*
 * Moves .less theme sources staged under the lessinstall folder into the live less folder and into
 * a lessdefault reference copy. It then compiles every live .less file into the style directory
 * and refreshes the system validation issues. All these folders sit under
 * ThemeService.StyleFileDirectory. The lessdefault copy records what was last installed. A staged
 * file equal to it is skipped, and a live file that differs from it, meaning it was edited since,
 * is saved with a .conflict suffix before being overwritten.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Utilities.SystemValidation;
using TorveNor.Utilities.Less;
using System.IO;

namespace TorveNor.ServiceLayer.Services.Theme
{
    public class LessFileUtilities
    {
        public const string DEFAULT_LESS_FILE_SUFFIX = "-Default.less";
        public const string CONFLICT_LESS_FILE_SUFFIX = ".conflict";

        public static string LessResourceBackupDirectory
        {
            get
            {
                return Path.Combine(ThemeService.StyleFileDirectory, "customlessfiles");
            }
        }

        public static void CompileLessFiles()
        {
            CompileLessFilesPartial();
        }

        private static void CompileLessFilesPartial()
        {
            // Backups written with the .conflict suffix are filtered out so only source files are
            // compiled, with one compiler call per file.
            foreach (string file in Directory.GetFiles(LessFileDirectory, "*.less").Where((string name) => !name.EndsWith(CONFLICT_LESS_FILE_SUFFIX, StringComparison.OrdinalIgnoreCase)))
            {
                LessCompiler.Compile(new List<string>
                {
                    file,
                    ThemeService.StyleFileDirectory,
                    "-m"
                }.ToArray());
            }
            // Runs once after the loop, not once per compiled file.
            SystemValidationIssues.Update();
        }

        public static void InstallAndCompileLessFiles()
        {
            // Without a staging folder there is nothing to install, so the existing live files are
            // only recompiled.
            if (!Directory.Exists(LessInstallFileDirectory))
            {
                CompileLessFiles();
                return;
            }
            if (!Directory.Exists(LessFileDirectory))
            {
                Directory.CreateDirectory(LessFileDirectory);
            }
            foreach (string sourcePath in Directory.EnumerateFiles(LessInstallFileDirectory, "*.*", SearchOption.AllDirectories))
            {
                // Swapping the staging root for the live or default root keeps the relative path,
                // e.g. lessinstall/sub/a.less becomes less/sub/a.less and lessdefault/sub/a.less.
                string target = sourcePath.Replace(LessInstallFileDirectory, LessFileDirectory);
                string defaultTarget = sourcePath.Replace(LessInstallFileDirectory, DefaultLessFileDirectory);
                string dirname = Path.GetDirectoryName(target);
                string defaultDirname = Path.GetDirectoryName(defaultTarget);
                if (!Directory.Exists(dirname))
                {
                    Directory.CreateDirectory(dirname);
                }
                if (!Directory.Exists(defaultDirname))
                {
                    Directory.CreateDirectory(defaultDirname);
                }
                string cachedPath = defaultTarget;
                // The check runs only when both copies exist; otherwise the staged file is copied
                // straight in. If the staged file equals the default copy, nothing changed
                // upstream and it is skipped. If it differs and the live file also differs from
                // the default copy, the local edit is kept as a .conflict copy before both targets
                // are overwritten.
                if (File.Exists(target) && File.Exists(defaultTarget))
                {
                    bool cachedFileIsEqual = FileUtilities.AreFilesTheSame(sourcePath, cachedPath, false);
                    bool targetDestIsEqual = FileUtilities.AreFilesTheSame(target, cachedPath, false);
                    if (cachedFileIsEqual)
                    {
                        continue;
                    }
                    if (!cachedFileIsEqual && !targetDestIsEqual)
                    {
                        File.Copy(target, target + LessFileUtilities.CONFLICT_LESS_FILE_SUFFIX, true);
                    }
                }
                File.Copy(sourcePath, target, true);
                File.Copy(sourcePath, defaultTarget, true);
                File.Delete(sourcePath);
            }
            // Skipped files were never deleted above, so this recursive delete also removes them
            // and any emptied subfolders.
            Directory.Delete(LessInstallFileDirectory, true);
            CompileLessFiles();
        }

        internal static string LessFileDirectory
        {
            get
            {
                return Path.Combine(ThemeService.StyleFileDirectory, "less");
            }
        }

        internal static string LessInstallFileDirectory
        {
            get
            {
                return Path.Combine(ThemeService.StyleFileDirectory, "lessinstall");
            }
        }

        internal static string DefaultLessFileDirectory
        {
            get
            {
                return Path.Combine(ThemeService.StyleFileDirectory, "lessdefault");
            }
        }
    }
}
