using Decisions.DesignerRepository;
using Decisions.DesignerRepository.Client.Service;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.DesignerRepository.Client.AppStore;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.RESTServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.DesignerRepository.Client
{
    /// <summary>
    /// AppStorage memory object that we use to cache all apps. 
    /// </summary>
    public class AppStorage : IInitializable
    {
       /// <summary>
       /// Have a singleton cache "in memory" this way its more high performer and we will be able to access the appstore with out reading all app store data.
       /// </summary>
        private static ModuleDetails[] cachedApps = null;
        /// <summary>
        /// Orm object to store installed apps. 
        /// </summary>
        static readonly ORM<InstalledApp> orm = new ORM<InstalledApp>();
        /// <summary>
        /// Update our in-memory cache. 
        /// </summary>
        /// <param name="realApps"></param>
        static void UpdateCache(ModuleDetails[] realApps)
        {
            // The cache is replaced only when it is still unset or the fetched set differs, so
            // listeners get a change event only on a real change.
            if(cachedApps == null || !DataUtilities.IsSame(realApps, cachedApps))
            {
                // A null fetch result is stored as an empty array, so later reads never see null
                // once a fetch has run.
                cachedApps = realApps ?? (new ModuleDetails[0]);
                AppStorageChangedMessage.SendMe();
            }
        }
        /// <summary>
        /// Get all apps from all stores !! 
        /// </summary>
        /// <returns></returns>
        internal static ModuleDetails[] GetAllApps()
        {
            // This only queues a background refresh and returns at once, so the caller gets the
            // previous cache, or an empty array before the first fetch finishes.
            RequestToUpdateCache();
            return cachedApps ?? new ModuleDetails[0];
        }
        internal static void RequestToUpdateCache()
        {
            // Queued under a fixed job name to run now; the fetch runs on a worker thread so
            // callers never wait on remote stores.
            ThreadJobService.AddToQueue(DateUtilities.Now(), new DefaultThreadJob(new SimpleDelegate(() =>
            {
                UpdateCache(FetchAllApps());
            })), "AppStore_FetchApps");
        }
        /// <summary>
        /// Get array of apps from specific app store. This is used in the UI for filtered apps.
        /// </summary>
        /// <param name="appStoreConfig"></param>
        /// <returns></returns>
        internal static ModuleDetails[] GetFromAppstore(AppStoreConfiguration appStoreConfig)
        {
            // Before the first fetch completes there is nothing to filter, so this starts one and
            // returns empty rather than blocking.
            if (cachedApps == null)
            {
                RequestToUpdateCache();
                return new ModuleDetails[0];
            }
            return cachedApps.Where(app => app.StoreId == appStoreConfig.Id).ToArray();
        }

        /// <summary>
        ///  This one actually fetching apps (e.g. reload the data from appstores. Use this for refresh of apps.) 
        ///  Gets all apps in all app stores
        /// </summary>
        /// <returns></returns>
        private static ModuleDetails[] FetchAllApps()
        {
            List<ModuleDetails> realApps = new List<ModuleDetails>();
            // Stores are fetched one after another; a store that fails adds nothing, so the others
            // still appear.
            AppStoreConfiguration[] configurations = AppStoreHelper.GetAppStoreConfigurations();
        
            foreach (AppStoreConfiguration configuration in configurations)
            {
                realApps.AddRange(FetchAppsFromAppStore(configuration));
            }
            return realApps.ToArray();
        }
        /// <summary>
        /// Fetch apps from specific app store.
        /// Get the apps from app stores, using the store's named session.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="throwError"></param>
        /// <returns></returns>
        private static ModuleDetails[] FetchAppsFromAppStore(AppStoreConfiguration config, bool throwError = false)
        {
            try
            {
                // Each store is called with its own named session key rather than the current
                // user's session.
                SessionUserContext sessionUserContext = new TorveNor.ServiceLayer.Utilities.SessionUserContext() { SessionValue = config.NamedSessionKey };
                IDesignerRepositoryService service = RepositoryProxyHelper.GetProxy(AppStorageSession.GetRemoteServiceUrl(config.URL));
           
                // Whether draft apps are listed is read from settings on every fetch, so a
                // settings change shows up on the next refresh.
                bool showDraftModeApps = Settings.GetSettings().ShowDraftModeApps;
                ModuleDetails[] modulesForAppStore = service.GetModulesForAppStore(sessionUserContext, showDraftModeApps);
                //read the installed apps
                var installedApps = AppStorage.orm.Fetch(false, false);
                // install flags 
                foreach (ModuleDetails module in modulesForAppStore)
                {
                    // The store id is stamped on each module here; the installed check and the
                    // store filter in GetFromAppstore both depend on it.
                    module.StoreId = config.Id;
                  
                    // make sure we are only using valid required projects
                    module.RequiredProjects = module.RequiredProjects.Where(rp => !string.IsNullOrEmpty(rp)).ToArray();

                    // An app counts as installed only when both module name and store id match, so
                    // the same name in two stores is tracked separately.
                    module.Installed = installedApps.Any(installedApp => installedApp.ModuleName == module.ModuleName && installedApp.StoreId == module.StoreId);
                }

                return modulesForAppStore;

            }
            catch (Exception ex)
            {
               // Failures are logged at info level and, unless throwError is set, turn into an
               // empty list for this store.
               log.Info(ex, $"Could not fetch from app store");
                if (throwError)
                {
                    throw;
                }
                return new ModuleDetails[0];
            }
        }

        public void Initialize()
        {
            // Starts a background fetch at startup so the cache is usually warm by the time the UI
            // asks.
            RequestToUpdateCache(); 
        }

        private static Log log = new Log(typeof(AppStoreHelper));
    }


    [DataContract]
    public class AppStorageChangedMessage : IPlatformEvent
    {
        public static void SendMe()
        {
            // Clients listening for "AppStorageChanged" are told to reload their app lists.
            ClientEventsService.SendEvent("AppStorageChanged", new AppStorageChangedMessage());
        }
    }
}
