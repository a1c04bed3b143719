/*
 * Works out how many days to keep archived data for a type. It looks for a per-type entry in the
 * ArchiveSettings module settings and falls back to that settings object's DefaultArchiveDays when
 * no entry exists.
 */
using TorveNor.ServiceLayer.SystemModuleSettings;
using System;
using System.Linq;

namespace TorveNor.ServiceLayer
{
    public class ArchiveSettingsUtility
    {
        public static int GetArchiveDays(string typeName)
        {
            TypeArchiveSetting typeArchiveSetting = GetTypeArchiveSetting(typeName);
            if (typeArchiveSetting != null)
                return typeArchiveSetting.ArchiveDays;

            return ModuleSettingsAccessor<ArchiveSettings>.GetSettings().DefaultArchiveDays;
        }
        public static int GetArchiveDays(Type type)
        {
            // Uses FullName, so this matches entries that store full type names.
            return GetArchiveDays(type.FullName);
        }
        public static bool IsTypeConfiguredForArchiving(string typeName)
        {
            return GetTypeArchiveSetting(typeName) != null;
        }

        private static TypeArchiveSetting GetTypeArchiveSetting(string typeName)
        {
            ArchiveSettings archiveSettings = ModuleSettingsAccessor<ArchiveSettings>.GetSettings();
            // A null or empty type name, or a missing list, yields null, which callers treat as
            // "not configured".
            if (!String.IsNullOrEmpty(typeName) && archiveSettings.TypeArchiveSettings != null)
            {
                // The comparison is exact and case-sensitive. If several entries share a name, the
                // first one in list order wins.
                return archiveSettings.TypeArchiveSettings.FirstOrDefault(ss => ss.TypeName == typeName);
            }
            return null;
        }
    }
}
