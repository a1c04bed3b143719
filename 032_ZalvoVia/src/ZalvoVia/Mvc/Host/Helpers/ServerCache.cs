/*
 * Keeps per-instance data in a static two-level dictionary: the outer key is an instance name, and
 * the inner dictionary maps string keys to values of any type. Most getters share one pattern:
 * they look the key up in the current instance's dictionary, and on a miss they fetch the value
 * from a service and store it, so later calls reuse it until Remove or UpdateData changes the
 * entry. Theme data sits in its own nested dictionary under THEME_KEY, and a name is checked
 * against the cached list of all themes before its data is fetched. Page configuration is stored
 * as serialized bytes and deserialized into a new view model on each call.
 */
using RalroRel.Helpers;
using RalroRel.Models;
using Microsoft.Extensions.DependencyInjection;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public class ServerCache
    {
        internal const string THEME_KEY = "DecisionsThemes";
        const string PORTAL_SETUP_KEY = "PortalSetup";
        public const string PORTAL_SETTING_KEY = "PortalSettings";
        public const string DEFAULT_PORTALSETTING_THEME = "DEFAULT_PORTAL_SETTING_THEME";
        const string TIMEZONE_LIST = "TIMEZONE_LIST";
        const string DECISIONS_SETTINGS = "DECISIONS_SETTINGS";
        public const string DESIGNER_SETTING_KEY = "DESIGNER_SETTINGS";
        public const string HTML_PORTAL_SETTING_KEY = "HTML_PortalSettings";
        public const string STARTUP_FORM_PROVIDER = "StartupFomrProvider";
        /// <summary>
        /// Created once per process and shared by every request, so a cached entry is only seen by
        /// calls that resolve to the same instance name.
        /// </summary>
        static SyncDictionary<string, SyncDictionary<string, dynamic>> instanceDataCache = new SyncDictionary<string, SyncDictionary<string, dynamic>>();

        static Log log = new Log("Server Cache");


        public static SyncDictionary<string, dynamic> GetInstanceCache(string instanceName = null)
        {
            // A null or empty argument falls back first to the current request's instance name,
            // then to the app domain name when there is no current context.
            if (String.IsNullOrEmpty(instanceName)) instanceName = DecisionsApplicationContext.Current?.Request.GetCurrentInstanceName() ?? Settings.InstanceSettings.AppDomainName;
            // The inner dictionary is created on first use, so callers always get a dictionary
            // back and never null.
            if (!instanceDataCache.ContainsKey(instanceName))
            {
                instanceDataCache.Add(instanceName, new SyncDictionary<string, dynamic>());
            }

            return instanceDataCache[instanceName];
        }

        public static void UpdateData(string key, object value, string instanceName = null)
        {
            // Adds or overwrites the entry. Getters read entries back with `as`, so a value of
            // another type makes them return null; GetAllThemeNames uses a direct cast, so there
            // it throws instead.
            GetInstanceCache(instanceName)[key] = value;
        }

        public static void Remove(string key, string instanceName = null)
        {
            // A missing key does nothing.
            if (GetInstanceCache(instanceName).ContainsKey(key))
                GetInstanceCache(instanceName).Remove(key);
        }


        public static void RemoveConfigurationStorage(object elementRegistrationChanged, string instanceName)
        {
            // Any other argument, including null, is ignored.
            if (elementRegistrationChanged is ElementRegistrationChanged)
            {
                // The registration id is the same key GetPageConfigurationData uses for a
                // configurationId, so dropping it makes the next call fetch that data again from
                // storage.
                Remove((elementRegistrationChanged as ElementRegistrationChanged).RegistrationId, instanceName);
                // The image is only dropped when there is a current context and an ImagesCache
                // service resolves.
                DecisionsApplicationContext.Current?.RequestServices.GetService<ImagesCache>()?.RemoveImage((elementRegistrationChanged as ElementRegistrationChanged).RegistrationId);
            }
        }

        /// <summary>
        /// Resolves the theme in a fixed order: the name passed in, the "theme" request parameter,
        /// the portal's default theme, the portal settings theme, then "Default". themeName is
        /// rewritten to whichever name matched, so callers see the name actually used.
        /// </summary>
        public static ThemeData GetUserThemeData(ref string themeName, bool loadThemeIfNotPresent = false, ZalvoVia.MVC.Host.Controllers.ThemeHelper themeHelper = null, bool throwErrorIfThemeNotFount = false)
        {
            SyncDictionary<string, dynamic> instanceCache = GetInstanceCache();
            SyncDictionary<string, ThemeData> themeCache;
            // The theme dictionary is reused if one is stored; otherwise a new empty one is stored
            // before any lookup runs.
            if (instanceCache.ContainsKey(THEME_KEY) && instanceCache[THEME_KEY] != null)
            {
                themeCache = instanceCache[THEME_KEY] as SyncDictionary<string, ThemeData>;
            }
            else
            {
                themeCache = new SyncDictionary<string, ThemeData>();
                instanceCache[THEME_KEY] = themeCache;
            }
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            ThemeData themeData = null;
            if (!string.IsNullOrEmpty(themeName))
            {
                themeData = GetThemeDataFromCache(userContext, themeName, instanceCache[THEME_KEY] as SyncDictionary<string, ThemeData>);
            }
            // Only the name passed in is checked here. With the flag set, an empty themeName also
            // throws, because no lookup ran.
            if (themeData == null && throwErrorIfThemeNotFount)
                throw new Exception($"Theme not found for theme : {themeName}");
            string requestTheme = DecisionsApplicationContext.Current?.Request.Query["theme"];
            // A missing query parameter gives null, and so does a missing context, so this step is
            // skipped in both cases.
            if (themeData == null && requestTheme != null)
            {
                themeName = requestTheme;
                themeData = GetThemeDataFromCache(userContext, themeName, instanceCache[THEME_KEY] as SyncDictionary<string, ThemeData>);
            }
            if (themeData == null)
            {
                // Accounts and groups hold no theme of their own here: the portal's default theme.
                themeName = ServiceHolder.PortalSettingsService.GetDefaultTheme();
                themeData = GetThemeDataFromCache(userContext, themeName, instanceCache[THEME_KEY] as SyncDictionary<string, ThemeData>);
            }
            if (themeData == null)
            {
                PortalSettings portalSettings = GetPortalSettings();
                // A portal theme that is set but not in the theme list throws here rather than
                // falling through to "Default".
                if (portalSettings != null && !string.IsNullOrEmpty(portalSettings.Theme))
                {
                    themeName = portalSettings.Theme;
                    themeData = GetThemeDataFromCache(userContext, themeName, instanceCache[THEME_KEY] as SyncDictionary<string, ThemeData>);
                    if (themeData == null)
                        throw new Exception($"ThemeData not found for themeName '{portalSettings.Theme}' from Portal Settings");
                }
            }
            if (themeData == null)
            {
                themeName = "Default";
                themeData = GetThemeDataFromCache(userContext, themeName, instanceCache[THEME_KEY] as SyncDictionary<string, ThemeData>);
                if (themeData == null)
                    throw new Exception($"ThemeData not found for themeName '{"Default"}'");
            }
            if (loadThemeIfNotPresent && themeHelper != null)
            {
                // The indexer reads themeCache before the write-back below.
                themeHelper.Initlize(themeCache[themeName], themeName);
            }
            // The resolved data is written back under the final name. For example, if "Dark" was
            // asked for but is unknown and the portal default "Blue" matched, then themeName
            // becomes "Blue" and the "Blue" entry is stored.
            if (!themeCache.ContainsKey(themeName))
                themeCache.Add(themeName, themeData);
            else
                themeCache[themeName] = themeData;
            return themeCache[themeName];
        }

        private static ThemeData GetThemeDataFromCache(AbstractUserContext userContext, string themeName, SyncDictionary<string, ThemeData> dict)
        {
            ThemeNameAndId[] themeDefinitions = GetAllThemeNames() ?? new ThemeNameAndId[0];
            // The list check ignores case, while the dictionary lookup below uses the name exactly
            // as passed.
            if (!themeDefinitions.Any(s => s.Name.Equals(themeName, StringComparison.OrdinalIgnoreCase)))
                return null;
            if (dict != null && dict.ContainsKey(themeName))
                return dict[themeName];

            // On a miss the service is asked, and a null result is logged and still stored.
            var value = ServiceHolder.ThemeService.GetThemeDataByName(userContext, themeName);
            if (value == null)
                log.LogError("Theme Data", $"ThemeData not found for themeName '{themeName}'");
            return dict[themeName] = value;
        }


        public static string GetThemeName()
        {
            // Does not check the theme list, so it can return a name that GetUserThemeData would
            // reject.
            string themeName = string.Empty;
            // Accounts hold no theme of their own here: the portal settings' theme.
            PortalSettings portalSettings = GetPortalSettings();
            if (portalSettings != null && !string.IsNullOrEmpty(portalSettings.Theme))
                themeName = portalSettings.Theme;

            themeName = string.IsNullOrEmpty(themeName) ? "Default" : themeName;
            return themeName;
        }

        public static ThemeNameAndId[] GetAllThemeNames()
        {
            var cache = GetInstanceCache();
            // Fetched once per instance, so themes added later are not listed until the
            // "AllThemes" entry is removed.
            if (cache.ContainsKey("AllThemes"))
                return (ThemeNameAndId[])cache["AllThemes"];
            else
                return (ThemeNameAndId[])(cache["AllThemes"] = ServiceHolder.ThemeService.GetThemeNameAndIds(UserContextHolder.GetCurrent()));
        }

        public static PortalSettings GetPortalSettings()
        {
            // Under unit tests the cache is bypassed and settings are fetched on every call.
            if (Helpers.IsUnitTesting())
            {
                return ((PortalSettingsService)PortalSettingsService.Instance).GetPortalSettings(new LocalMachineUserContext());
            }
            SyncDictionary<string, dynamic> cache = GetInstanceCache();
            if (cache.ContainsKey(PORTAL_SETTING_KEY))
                return cache[PORTAL_SETTING_KEY] as PortalSettings;
            else
                return cache[PORTAL_SETTING_KEY] = ((PortalSettingsService)PortalSettingsService.Instance).GetPortalSettings(new LocalMachineUserContext());
        }

        public static FlowExecutionStateInstruction GetStartupInstruction()
        {
            // Not cached; the service is called with the current user each time.
            return ServiceHolder.PortalSettingsService.GetStartupInstruction(UserContextHolder.GetCurrent());
        }


        public static DesignerSettings GetDesignerSettings()
        {
            SyncDictionary<string, dynamic> cache = GetInstanceCache();
            if (cache.ContainsKey(DESIGNER_SETTING_KEY))
                return cache[DESIGNER_SETTING_KEY] as DesignerSettings;
            else
                return cache[DESIGNER_SETTING_KEY] = ServiceHolder.PortalSettingsService.GetDesignerSettings(UserContextHolder.GetCurrent());
        }

        public static DecisionsSettingInfo GetDecisionsSettings()
        {
            SyncDictionary<string, dynamic> cache = GetInstanceCache();
            if (cache.ContainsKey(DECISIONS_SETTINGS))
                return cache[DECISIONS_SETTINGS] as DecisionsSettingInfo;
            else
                return cache[DECISIONS_SETTINGS] = ServiceHolder.PortalSettingsService.GetDecisionsSettingInfo(UserContextHolder.GetCurrent());
        }

        public static string GetDefaultTheme()
        {
            SyncDictionary<string, dynamic> cache = GetInstanceCache();
            if (cache.ContainsKey(DEFAULT_PORTALSETTING_THEME))
                return cache[DEFAULT_PORTALSETTING_THEME] as string;
            else
                return cache[DEFAULT_PORTALSETTING_THEME] = ServiceHolder.PortalSettingsService.GetDefaultTheme();
        }

        public static string[] GetUserTimeZoneList()
        {
            SyncDictionary<string, dynamic> cache = GetInstanceCache();
            if (cache.ContainsKey(TIMEZONE_LIST))
                return cache[TIMEZONE_LIST] as string[];
            else
                return cache[TIMEZONE_LIST] = ServiceHolder.PortalSettingsService.GetTimeZoneList();
        }

        public static SilverlightPageViewModel GetPageConfigurationData(string configurationId)
        {
            SyncDictionary<string, dynamic> cache = GetInstanceCache();
            SilverlightPageViewModel viewModel = new SilverlightPageViewModel();
            // Each call deserializes into a new view model, so callers never share the cached
            // object graph.
            if (cache.ContainsKey(configurationId))
                try
                {
                    byte[] serializedData = cache[configurationId] as byte[];
                    ObjectGraphSerializer.Deserialize<SilverlightPageViewModel>(serializedData, viewModel, DataGraph.ReferenceUpdatePolicy.NoUpdate);
                    return viewModel;
                }
                catch (Exception e)
                {
                    // A failed deserialize falls through to refetch, and the new bytes overwrite
                    // the cached entry.
                    log.Exception(e);
                }
            // Raw bytes are stored rather than the view model.
            cache[configurationId] =
                ServiceHolder.ConfigurationStorageService.GetAnyConfigurationData(UserContextHolder.GetCurrent(), configurationId);

            ObjectGraphSerializer.Deserialize(cache[configurationId] as byte[], viewModel, DataGraph.ReferenceUpdatePolicy.NoUpdate);
            return viewModel;
        }

        public static string[] GetImplementedInterfaces(Type type)
        {
            SyncDictionary<string, dynamic> cache = GetInstanceCache();
            // A null type returns an empty array before any key is built or stored.
            if (type == null)
                return new string[0];

            string cachKey = "SilverControl_" + type.FullName;
            if (cache.ContainsKey(cachKey))
                return cache[cachKey] as string[];

            // Only short names are kept, so interfaces with the same name in different namespaces
            // give the same string.
            return cache[cachKey] = type.GetInterfaces().Select(t => t.Name).ToArray();
        }
    }
}
