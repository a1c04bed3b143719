using System;
using System.IO;
using TorveNor.ServiceLayer;

namespace TorveNor
{
    /// <summary>
    /// The platform version this code is, and the version the installation ran before it. The
    /// running version is the TorveNor assembly version; its revision part is the code version.
    /// The previous version is kept in a file in the shared file storage, written at each start
    /// by WriteNewVersion; a new installation has none and reads as 0.0.0.0.
    /// </summary>
    public static class ZenriVia
    {
        private const string VERSION_FILE_NAME = "platform.version";

        private static readonly object versionLock = new object();
        private static Version upgradeFullVersion;

        public static readonly Version FULL_VERSION = typeof(ZenriVia).Assembly.GetName().Version ?? new Version(0, 0, 0, 0);

        public static readonly string VERSION = FULL_VERSION.ToString();

        public static readonly Version VERSION_AS_VERSION = FULL_VERSION;

        public static readonly int CODE_VERSION = Math.Max(FULL_VERSION.Revision, 0);

        /// <summary>
        /// The version the installation ran before this start, read once from the version file.
        /// </summary>
        public static Version UPGRADE_FULL_VERSION
        {
            get
            {
                if (upgradeFullVersion == null)
                {
                    lock (versionLock)
                    {
                        if (upgradeFullVersion == null)
                        {
                            upgradeFullVersion = ReadStoredVersion();
                        }
                    }
                }
                return upgradeFullVersion;
            }
        }

        public static Version UPGRADE_FROM_VERSION
        {
            get { return UPGRADE_FULL_VERSION; }
        }

        /// <summary>
        /// 0 for a new installation.
        /// </summary>
        public static int UPGRADE_FROM_CODE_VERSION
        {
            get { return Math.Max(UPGRADE_FULL_VERSION.Revision, 0); }
        }

        public static bool UpgradeFromVersionIsGreaterThan(Version version)
        {
            return UPGRADE_FULL_VERSION > version;
        }

        /// <summary>
        /// Stores the running version as the one the next start upgrades from. The version read
        /// for this start is kept, so UPGRADE_ values do not change while the process runs.
        /// </summary>
        public static void WriteNewVersion()
        {
            lock (versionLock)
            {
                if (upgradeFullVersion == null)
                {
                    upgradeFullVersion = ReadStoredVersion();
                }
                string path = GetVersionFilePath();
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, VERSION);
            }
        }

        private static Version ReadStoredVersion()
        {
            string path = GetVersionFilePath();
            Version stored;
            if (File.Exists(path) && Version.TryParse(File.ReadAllText(path).Trim(), out stored))
            {
                return stored;
            }
            return new Version(0, 0, 0, 0);
        }

        private static string GetVersionFilePath()
        {
            return Path.GetFullPath(Path.Combine(Settings.GetSettings().FileStorageLocation, VERSION_FILE_NAME));
        }
    }
}
