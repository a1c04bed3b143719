/*
 * Keeps per-account data in memory, split by instance and display type. Account, folder, theme,
 * culture and page-configuration lookups are fetched from the service layer and then served from
 * this cache. Each partition key, built by GetInstanceKey from display type and instance name,
 * maps to a time-bound cache keyed by account id, whose values are synchronized key-to-object
 * dictionaries. The account id comes from a separate cache keyed by the session's
 * ClientEventSessionId, so GetValue, Store and the key-only Remove need a current user context.
 * The bulk removal methods walk every DisplayType name to reach all partitions of an instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.MVC.Host.Controllers;
using ZalvoVia.Security;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public static class UserSpecificCache
    {
        #region fields
        public const string CURRENT_ACCOUNT_KEY = "CURRENT_ACCOUNT";
        public const string STARTUP_ASSIGNMENTS_KEY = "STARTUP-ASSIGNMENTS";
        public const string THEME_KEY = "user-theme-name";
        public const string USER_CULTUREINFO = "USER_CULTUREINFO";
        public const string AccountIdsICanImpersonateKey = "AccountIdsICanImpersonate";
        public const string STUDIO_USER = "STUDIO_";
        public const string NORMAL_USER = "NORMAL_";
        static Log log = new Log("UserSpecificCache");
        /// <summary>
        /// Maps a session id to an account id; it is built with two one-day spans.
        /// </summary>
        static TimeBoundCache<string, string> accountIdLookUpCache = new TimeBoundCache<string, string>(TimeSpan.FromDays(1), TimeSpan.FromDays(1));
        /// <summary>
        /// Maps a partition key to a per-account cache. GetOrAdd creates the partition on first use
        /// with two two-hour spans.
        /// </summary>
        private static ConcurrentDictionary<string, TimeBoundCache<string, SyncDictionary<string, object>>> instanceUserCache = new ConcurrentDictionary<string, TimeBoundCache<string, SyncDictionary<string, object>>>();
        #endregion

        #region private & internal methods
        internal static TimeBoundCache<string, SyncDictionary<string, object>> GetUserCache(string instanceName = null)
        {
            // Without an explicit name, the key is the current instance name combined with the
            // context's display type; with no context, it stays the bare instance name. An
            // explicit name is used as given, so a caller that wants a display-type partition must
            // pass a key already built by GetInstanceKey.
            if (string.IsNullOrEmpty(instanceName))
            {
                instanceName = ServiceClientsAspNetHelper.GetCurrentInstanceName();
                AbstractUserContext context = ContextHolder.GetCurrentUserContext();
                if (context != null)
                {
                    instanceName = GetInstanceKey(instanceName, context.DisplayType.ToString());
                }
            }
            return instanceUserCache.GetOrAdd(instanceName, s => new TimeBoundCache<string, SyncDictionary<string, object>>(TimeSpan.FromHours(2), TimeSpan.FromHours(2)));
        }

        public static string GetCurrentAccountId()
        {
            var userContext = ContextHolder.GetCurrentUserContext();
            if (userContext != null)
            {
                // A blank cached value counts as a miss, so the account service is asked again and
                // its answer is cached for the session.
                var accountId = accountIdLookUpCache[userContext.ClientEventSessionId];
                if (string.IsNullOrWhiteSpace(accountId))
                {
                    accountId = ServiceHolder.AccountService.GetCurrentAccountID(userContext);
                    accountIdLookUpCache[userContext.ClientEventSessionId] = accountId;
                }
                return accountId;
            }
            // With no user context this throws, and so does every caller that resolves the account
            // id through it.
            throw new Exception("Invalid User");
        }

        public static void RemoveAccountIdForSession()
        {
            var userContext = ContextHolder.GetCurrentUserContext();
            // Dropping the session's entry makes the next GetCurrentAccountId ask the account
            // service again.
            if (userContext != null)
                accountIdLookUpCache.Remove(userContext.ClientEventSessionId);
        }

        public static object GetValue(string key, string instanceName = null)
        {
            var accountId = GetCurrentAccountId();

            return GetValueByAccountIDAndKey(accountId, key, instanceName);
        }


        public static T GetValue<T>(string key, string instanceName = null)
        {
            var accountId = GetCurrentAccountId();
            // This is a direct cast: a missing key gives null, which throws for a non-nullable
            // value type T, and a stored value of another type throws InvalidCastException.
            return (T)GetValueByAccountIDAndKey(accountId, key, instanceName);
        }

        public static object GetValueByAccountIDAndKey(string accountId, string key, string instanceName = null)
        {
            var cache = GetUserCache(instanceName);
            // A missing account entry is created empty, so even a read registers the account in
            // the partition, where the bulk removal loops will find it.
            if (cache[accountId] == null) cache[accountId] = new SyncDictionary<string, object>();
            SyncDictionary<string, object> userData = cache[accountId];
            if (userData.ContainsKey(key))
                return cache[accountId][key];
            return null;
        }
        public static void Store(string key, object value)
        {
            // Always writes to the partition of the current context, whatever partition an earlier
            // read named.
            var cache = GetUserCache();
            var accountId = GetCurrentAccountId();
            if (cache[accountId] == null) cache[accountId] = new SyncDictionary<string, object>();
            SyncDictionary<string, object> userData = cache[accountId];
            userData[key] = value;
        }

        public static void Remove(string key, string instanceName = null)
        {

            Remove(GetCurrentAccountId(), key, instanceName);

        }
        /// <summary>
        /// The first argument is used as the account key of the partition; an empty entry is
        /// created for it if missing before the key is removed.
        /// </summary>
        public static void Remove(string clientEventSessionId, string key, string instanceName = null)
        {
            var cache = GetUserCache(instanceName);
            if (cache[clientEventSessionId] == null) cache[clientEventSessionId] = new SyncDictionary<string, object>();
            SyncDictionary<string, object> userData = cache[clientEventSessionId];
            if (userData.ContainsKey(key))
                userData.Remove(key);
        }

        #endregion

        #region public methods

        public static Account GetCurrentAccount(string instanceName = null)
        {
            // The read may target instanceName, but Store writes into the current context's
            // partition.
            var account = GetValue(CURRENT_ACCOUNT_KEY, instanceName) as Account;
            if (account != null) return account;
            account = ServiceHolder.AccountService.GetCurrentAccount(ContextHolder.GetCurrentUserContext());
            Store(CURRENT_ACCOUNT_KEY, account);
            return account;
        }

        public static EntityIdentifier[] GetAccountIdsICanImpersonate()
        {
            var accountIds = GetValue(AccountIdsICanImpersonateKey) as EntityIdentifier[];
            if (accountIds != null) return accountIds;
            accountIds = ServiceHolder.AccountService.GetAccountIdsICanImpersonate(ContextHolder.GetCurrentUserContext());
            Store(AccountIdsICanImpersonateKey, accountIds);
            return accountIds;
        }

        public static FolderForTree GetUserHomeFolder(string folderID)
        {
            if (string.IsNullOrEmpty(folderID)) return null;
            // The folder is cached under its raw folder id, in the same key space as the named
            // keys of this class.
            var folder = GetValue(folderID) as FolderForTree;
            if (folder != null) return folder;
            folder = ServiceHolder.FolderService.GetFolderForTreeById(ContextHolder.GetCurrentUserContext(), folderID);
            Store(folderID, folder);
            return folder;
        }

        public static TorveNor.ServiceLayer.Services.Assignments.Assignment[] GetUserStartupAssignments()
        {
            // Not cached: the assignment service is called on every request.
            return ServiceHolder.AssignmentService.GetMyStartupAssignments(ContextHolder.GetCurrentUserContext());
        }

        public static FolderForTree[] GetUsersRootFolders()
        {
            FolderForTree[] rootFolders = ServiceHolder.FolderService.GetMyRootFoldersForTree(ContextHolder.GetCurrentUserContext());
            // Removes duplicate FolderIDs, keeping the first folder of each. For example, folders
            // A (id 1), B (id 2) and C (id 1) give A and B. The result is not cached.
            var rootFolderLookupTable = rootFolders.GroupBy(item => item.FolderID).ToDictionary(grp => grp.Key, grp => grp.ToList());

            var allRootsFolders = rootFolderLookupTable.Select(kvp => kvp.Value[0]).ToList();

            return allRootsFolders.ToArray();
        }

        public static string GetUserPortalThemeName()
        {
            // Studio and normal portals keep separate theme keys, so a user can have a different
            // cached theme in each.
            var key = NORMAL_USER + THEME_KEY;
            if (ContextHolder.GetCurrentUserContext().StudioPortal)
                key = STUDIO_USER + THEME_KEY;

            var theme = GetValue(key) as string;
            if (string.IsNullOrWhiteSpace(theme))
            {
                theme = ServiceHolder.PortalSettingsService.GetDefaultThemeFromUserOrGroup(ContextHolder.GetCurrentUserContext());
                if (string.IsNullOrWhiteSpace(theme))
                { //if theme is still coming back as empty we want to set it as default so this does not constantly look assigned settings every single time this cache is accessed.
                    theme = "Default";
                }
                Store(key, theme);
            }
            return theme;
        }

        public static void RemoveAllUserDataByKey(string key, string instanceName = null)
        {
            // Iterates every DisplayType name because one instance's data is spread over one
            // partition per display type.
            string[] displaytypes = Enum.GetNames(typeof(DisplayType));

            foreach (var displaytype in displaytypes)
            {
                string instanceKey = GetInstanceKey(instanceName, displaytype);
                var cache = GetUserCache(instanceKey);

                foreach (var accountId in cache.AllKeys)
                {
                    cache[accountId].Remove(key);
                }
            }
        }

        public static void RemoveAllUserPortalThemeName(string instanceName = null)
        {
            // Clears both the studio and the normal theme key, so every account reloads its theme
            // on the next request.
            RemoveAllUserDataByKey(STUDIO_USER + THEME_KEY, instanceName);
            RemoveAllUserDataByKey(NORMAL_USER + THEME_KEY, instanceName);
        }

        /// <summary>
        ///  This method attempts to get the object from cache and then deserializes and puts it into the model. 
        ///  If the model does not exist then it will go to the database to grab the latest version which will update itself in this cache.
        /// </summary>       
        /// <param name="configurationId"> can be either the object id or the document id </param>
        /// <returns> The model loaded with data </returns>
        public static SilverlightPageViewModel GetPageConfigurationData(string configurationId)
        {
            SilverlightPageViewModel configurationData;
            if (string.IsNullOrEmpty(configurationId)) return null;

            //is this a temporary page
            var userCustomPages = GetUserCustomPages();
            // Only ids of the user's custom pages are served from the per-user cache; any other id
            // is looked up in ServerCache.
            var userCustomePage = (userCustomPages ?? new UserCustomPageInfo[] { }).FirstOrDefault(c => c.OriginalElementConfigurationId == configurationId);
            if (userCustomePage != null)
            {
                var model = new SilverlightPageViewModel();
                // The cache holds the raw serialized bytes under the page's original configuration
                // id. If deserializing them throws, the exception is logged and the code falls
                // through to reload from configuration storage, which also refreshes the cached
                // bytes.
                var configData = GetValue(userCustomePage.OriginalElementConfigurationId) as byte[];
                if (configData != null)
                {
                    try
                    {
                        ObjectGraphSerializer.Deserialize(configData, model);
                        return model;
                    }
                    catch (Exception e)
                    {
                        log.Exception(e); //sometimes null references happen and someone should go look at the log to see what really happened.
                    }
                }
                configData = ServiceHolder.ConfigurationStorageService.GetAnyConfigurationData(ContextHolder.GetCurrentUserContext(), configurationId);
                ObjectGraphSerializer.Deserialize(configData, model);
                Store(userCustomePage.OriginalElementConfigurationId, configData);
                return model;
            }

            return ServerCache.GetPageConfigurationData(configurationId);
        }

        public static UserCustomPageInfo[] GetUserCustomPages()
        {
            string key = "UserCustomPages";
            var userCustomPages = GetValue(key) as UserCustomPageInfo[];
            if (userCustomPages != null) return userCustomPages;
            userCustomPages = ServiceHolder.ConfigurationStorageService.GetUserCustomPages(ContextHolder.GetCurrentUserContext());
            Store(key, userCustomPages);
            return userCustomPages;
        }

        public static void ClearPageConfigurationForAll(string configurationID, string instanceName)
        {
            // Removes the custom page list and the page's bytes for every account in every
            // display-type partition, so the next GetPageConfigurationData call reloads both.
            string key = "UserCustomPages";
            string[] displaytypes = Enum.GetNames(typeof(DisplayType));

            foreach (var displaytype in displaytypes)
            {
                string instanceKey = GetInstanceKey(instanceName, displaytype);
                var cache = GetUserCache(instanceKey);
                foreach (var accountId in cache.AllKeys)
                {
                   
                        // Passes instanceKey, so the removal works on the display-type cache
                        // being looped. The loop
                        // variable is an account id and is used here as the account key.
                        Remove(accountId, key, instanceKey);
                        Remove(accountId, configurationID, instanceKey);
                                
                }
            }
          
        }

        public static CultureInfo GetUserCulture()
        {
            // The cached CultureInfo is the same object returned on every later call for that
            // account.
            var userCulture = GetValue(USER_CULTUREINFO) as CultureInfo;
            if (userCulture != null) return userCulture;
		    var account = GetCurrentAccount(null);
		    var culture = "";
            // Example: an account with no culture, on an instance whose default is "de-DE", gets a
            // German culture. With the portal number source, 2 decimal digits and
            // UseNumberGroupSeparator off, it formats with two decimals and no group separator.
            if (String.IsNullOrEmpty(account.UserCulture))
            {
                //user use default culture defined for instance
                var portal = ServerCache.GetPortalSettings();
                culture = portal.InstanceDefaultCulture;
            }
            else
            {
                culture = account.UserCulture;
            }
		
		    // A culture created with new CultureInfo(name) is writable, so the number-format
		    // overrides below apply to this object only.
		    userCulture = new CultureInfo(culture);
            var portalSettings = ServerCache.GetPortalSettings();
            if (portalSettings.NumberFormatSource == NumberFormatSource.Portal)
            {
          
                userCulture.NumberFormat.NumberDecimalDigits = portalSettings.DefaultNumberDecimalDigits;
                if (portalSettings.UseNumberGroupSeparator)
                {
                    userCulture.NumberFormat.NumberGroupSeparator = portalSettings.NumberGroupSeparator ;
                }
                else
                {
                    userCulture.NumberFormat.NumberGroupSeparator = String.Empty;
                }
            }
            
            Store(USER_CULTUREINFO, userCulture);
            return userCulture;
        }

        public static void RemoveAllUserCultures(string instanceName)
        {
            RemoveAllUserDataByKey(USER_CULTUREINFO, instanceName);
        }

        /// <summary>
        /// Skips partitions where the account has no entry, and removes each given key from the
        /// others.
        /// </summary>
        public static void RemoveDataForAccount(string accountId, string instanceName = null, params string[] keys)
        {
            string[] displaytypes = Enum.GetNames(typeof(DisplayType));

            foreach (var displaytype in displaytypes)
            {
                string instanceKey = GetInstanceKey(instanceName, displaytype);
                var cache = GetUserCache(instanceKey);
                SyncDictionary<string, object> item = cache[accountId];
                if (item == null)
                {
                    continue;
                }
                foreach (var key in keys)
                {
                    item.Remove(key);
                }
            }
        }

        #endregion

        private static string GetInstanceKey(string instanceName, string displayType)
        {
            // Example: display type "Web" and instance "Main" give "web_main"; a null instance
            // gives "web_".
            return string.Format("{0}_{1}", displayType, instanceName).ToLower();
        }

        public static SyncDictionary<string, FolderNavigationItem> GetUsersFolderNavigationItems()
        {
            var key = "NavigationItems";
            // The returned dictionary is the cached object itself, so entries callers add to it
            // stay in the cache.
            var fnItems = GetValue<SyncDictionary<string, FolderNavigationItem>>(key);
            if (fnItems == null)
            {
                 fnItems = new SyncDictionary<string,FolderNavigationItem>();

                Store(key, fnItems);
            }
            return (SyncDictionary<string, FolderNavigationItem>)fnItems;
        }

        public static MvcUserPortalSetupInfo GetUserPortalSetupInfo()
        {
            var setupInfo = new MvcUserPortalSetupInfo();
            var context = ContextHolder.GetCurrentUserContext();
            // Studio settings apply only to a studio-portal context on a non-mobile request; no
            // context, a normal portal or a mobile request gets the instance portal settings.
            // Nothing here is cached.
            if (context != null && context.StudioPortal && !HttpContext.Current.IsMobileRequest())
            {
                var studioConfig = ServerCache.GetDesignerSettings();
                setupInfo.ThemeName = studioConfig.StudioTheme;
                setupInfo.Logo = studioConfig.StudioLogo;
                setupInfo.Slogan = studioConfig.StudioSlogan;
                setupInfo.DefaultWebPageTitle = studioConfig.StudioWebPageTitle;
            }
            else
            {
                var instanceConfig = ServerCache.GetPortalSettings();
                setupInfo.ThemeName = instanceConfig.Theme;
                setupInfo.Slogan = instanceConfig.SloganText;
                setupInfo.Logo = instanceConfig.Logo;
                setupInfo.DefaultWebPageTitle = instanceConfig.DefaultWebPageTitle;
            }
            return setupInfo;
        }
    }
}
