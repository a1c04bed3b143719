using System;
using System.Collections.Concurrent;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// The one instance of each module settings type the process works with. Saving a settings
    /// record puts the saved instance here, so every later GetSettings sees it.
    /// </summary>
    public static class ModuleSettingsCache
    {
        private static readonly ConcurrentDictionary<Type, AbstractModuleSettings> instances = new ConcurrentDictionary<Type, AbstractModuleSettings>();

        public static void EnsureInstance(AbstractModuleSettings settings)
        {
            if (settings == null)
            {
                return;
            }
            instances[settings.GetType()] = settings;
        }

        public static AbstractModuleSettings GetInstance(Type settingsType)
        {
            AbstractModuleSettings settings;
            instances.TryGetValue(settingsType, out settings);
            return settings;
        }

        public static void Remove(Type settingsType)
        {
            AbstractModuleSettings removed;
            instances.TryRemove(settingsType, out removed);
        }
    }
}
