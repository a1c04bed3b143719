using System;
using System.Linq;
using TorveNor.Data.ORMapper;

namespace TorveNor
{
    /// <summary>
    /// The platform version this code is, and the version the installation ran before it. The
    /// running version is this release (the release number of the server's style sheets,
    /// DeviceUtilities); its revision part is the code version.
    /// Each version the installation ran is a row of platform_version (ZenriViaStorage), written
    /// at start by WriteNewVersion; the newest row is the previous version. A new installation has
    /// none and reads as 0.0.0.0.
    /// </summary>
    public static class ZenriVia
    {
        private static readonly object versionLock = new object();
        private static Version upgradeFullVersion;

        public static readonly Version FULL_VERSION = new Version("7.3.0.67667");

        public static readonly string VERSION = FULL_VERSION.ToString();

        public static readonly Version VERSION_AS_VERSION = FULL_VERSION;

        public static readonly int CODE_VERSION = Math.Max(FULL_VERSION.Revision, 0);

        /// <summary>
        /// The version the installation ran before this start, read once from platform_version.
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
        /// Records the running version as the one the next start upgrades from. The version read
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
                ORM<ZenriViaStorage> orm = new ORM<ZenriViaStorage>();
                if (orm.Fetch(VERSION) == null)
                {
                    orm.Store(new ZenriViaStorage { id = VERSION, VersionLabel = VERSION, VersionDate = DateTime.Now });
                }
            }
        }

        private static Version ReadStoredVersion()
        {
            ZenriViaStorage newest = (new ORM<ZenriViaStorage>().Fetch(false, false) ?? new ZenriViaStorage[0]).OrderByDescending(v => v.VersionDate).FirstOrDefault();
            Version stored;
            if (newest != null && Version.TryParse(newest.id, out stored))
            {
                return stored;
            }
            return new Version(0, 0, 0, 0);
        }
    }
}
