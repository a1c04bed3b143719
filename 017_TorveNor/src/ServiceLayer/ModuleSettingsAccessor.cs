using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Reads and saves the single stored record of a module settings type. The record's id is the
    /// type's full name plus "__INSTANCE" (see AbstractModuleSettings.BeforeSave); when none is
    /// stored yet a new one with the type's defaults is saved in the settings folder.
    /// </summary>
    public static class ModuleSettingsAccessor<T> where T : AbstractModuleSettings, new()
    {
        private const string SETTINGS_FOLDER_ID = "SETTINGS_SYSTEM_FOLDER";

        private static readonly object lockObject = new object();

        public static T Instance
        {
            get { return GetSettings(); }
        }

        public static T GetSettings()
        {
            T settings = ModuleSettingsCache.GetInstance(typeof(T)) as T;
            if (settings != null)
            {
                return settings;
            }

            lock (lockObject)
            {
                settings = ModuleSettingsCache.GetInstance(typeof(T)) as T;
                if (settings != null)
                {
                    return settings;
                }

                DynamicORM orm = new DynamicORM();
                settings = orm.Fetch(typeof(T), typeof(T).FullName + "__INSTANCE") as T;
                if (settings == null)
                {
                    settings = new T();
                    settings.EntityFolderID = SETTINGS_FOLDER_ID;
                    // AfterSave puts the instance into the cache.
                    orm.Store(settings);
                }
                else
                {
                    ModuleSettingsCache.EnsureInstance(settings);
                }
                return settings;
            }
        }

        /// <summary>
        /// Stores the instance GetSettings hands out, with whatever the callers changed on it.
        /// </summary>
        public static void SaveSettings()
        {
            T settings = GetSettings();
            new DynamicORM().Store(settings);
        }
    }
}
