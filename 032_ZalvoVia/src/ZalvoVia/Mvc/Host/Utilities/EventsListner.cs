/*
 * Keeps the web host's caches in step with server-side events by running a background thread that
 * registers a client-event session and then polls for events. RegisterEventListeners starts the
 * thread. ListenEvents loads the default instance name and calls RegisterSession, which takes a
 * session id cached per instance from GetLocalMachineContext, fills the handler table through
 * DelegateEvents and subscribes to its keys. It then loops forever, passing those keys to
 * WaitForEvents and calling the handler stored under each returned event name. Handlers update or
 * evict ServerCache, UserSpecificCache and SessionSpecificCache entries, either for the captured
 * instance or, for ".FOR_INSTANCE" keys, for the instance named in the event.
 */
using System;
using System.Linq;
using TorveNor.Utilities.Diagnostics;
using TorveNor.Utilities.Data;
using System.Threading;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Web;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.DefaultConfigurationCaching;
using TorveNor.Utilities.Messaging;
using Study = ZalvoVia.Mvc.Host.Helpers.ServiceHolder;
using System.ServiceModel;
using TorveNor.ServiceLayer;
using ZalvoVia.Security.ServerConfiguration;
using ZalvoVia.Mvc.Host.Helpers;

namespace ZalvoVia.Mvc.Host.Utilities
{
    public static class EventsListner
    {
        static TorveNor.Log log = new TorveNor.Log("CacheEventListener");
        /// <summary>
        /// Maps event names to handlers. Its keys are also the list sent when subscribing,
        /// unsubscribing and polling, so a key added here is both subscribed to and dispatched.
        /// </summary>
        static SyncDictionary<string, Action<object>> eventsDictionary = new SyncDictionary<string, Action<object>>();
        /// <summary>
        /// Counts registration retries. It is never reset, so the retry limit in RegisterSession
        /// holds across the class's whole lifetime.
        /// </summary>
        static int failedCount = 0;
        static object lockObj = new object();
        static DateTime lastHeartBeat = DateTime.Now;
        static DateTime lastWakeUp = DateTime.Now;
        static bool listenerStarted = false;
        static bool isPollingEnabled = true;
        static bool IsZALVOVEXAvailable = true;
        /// <summary>
        /// One context per instance name, so every call for the same instance reuses the same
        /// ClientEventSessionId.
        /// </summary>
        static SyncDictionary<string, LocalMachineUserContext> localMachineUserContextsCache = new SyncDictionary<string, LocalMachineUserContext>();

        /// <summary>
        /// listenerStarted is set only by ListenEvents once a session registers, so until then each
        /// call starts another thread. ListenEvents checks the flag again after its ten-second
        /// delay.
        /// </summary>
        internal static void RegisterEventListeners()
        {
            if (!listenerStarted)
            {
                lock (lockObj)
                {
                    if (!listenerStarted)
                    {
                        // HttpContext.Current belongs to the request and is not visible on a new
                        // thread. The caller's context is captured here and assigned inside the
                        // thread before ListenEvents runs, so code on that thread can read it.
                        var context = HttpContext.Current;
                        Thread t = new Thread(() =>
                        {
                            HttpContext.Current = context;
                            ListenEvents();

                        });
                        t.Start();
                    }
                }
            }
        }
        static void ListenEvents()
        {
            Thread.Sleep(TimeSpan.FromSeconds(10));
            if (listenerStarted)
                return;
            log.LogDebug(null, "Starting to listen for events");
            string currentInstance = null;
            ServerConfiguration serverConfiguration = ServerConfigurationClient.GetServerConfiguration(false, false);

            // Without a server configuration, or when registration gives up, the thread ends
            // without listening and listenerStarted stays false.
            if (serverConfiguration != null)
            {
                currentInstance = serverConfiguration.DefaultInstanceName;
                if (RegisterSession(currentInstance))
                {
                    listenerStarted = true;
                    // Never exits. Each pass re-runs setup, fetches the cached context and
                    // re-checks the handler table, which DelegateEvents fills only once, before
                    // polling.
                    while (true)
                    {
                        try
                        {
                            ServiceClientsAspNetHelper.Setup(currentInstance);
                            var context = GetLocalMachineContext(currentInstance);
                            DelegateEvents(currentInstance);
                            var client = Study.WaitForEventService;
                            // Uses the same session id that RegisterSession registered and asks
                            // for every key in the handler table.
                            var returnObjects = client.WaitForEvents(context, context.ClientEventSessionId, new string[] { }, eventsDictionary.Keys.ToArray(), 45);
                            if (returnObjects != null)
                            {
                                foreach (var obj in returnObjects)
                                {
                                    // Returned names with no handler are skipped. Each handler
                                    // receives the event's OutputValue, and an exception thrown
                                    // inside a handler falls to the general catch below without
                                    // stopping the loop.
                                    if (eventsDictionary.ContainsKey(obj.Name))
                                    {
                                        eventsDictionary[obj.Name](obj.OutputValue);
                                    }
                                }
                            }
                        }
                        catch (CommunicationException)
                        {
                            // A communication failure clears IsZALVOVEXAvailable and waits ten
                            // seconds before the next poll. Other errors are logged with duplicate
                            // filtering, and polling resumes at once.
                            IsZALVOVEXAvailable = false;
                            Thread.Sleep(10000);
                        }
                        catch (Exception e)
                        {
                            log.LogErrorFilteredForDuplicates(null, "Error in getting events : " + e.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers the session, then subscribes to all handler keys. On any exception it waits 30
        /// seconds, unregisters whatever may be half-registered, and calls itself again. After 11
        /// failed attempts in total it returns false, so the worst case holds the thread for about
        /// 330 seconds of sleeping alone.
        /// </summary>
        private static bool RegisterSession(string currentInstance)
        {
            try
            {
                ServiceClientsAspNetHelper.Setup(currentInstance);
                var context = GetLocalMachineContext(currentInstance);
                var client = Study.ClientEventService;
                client.RegisterSession(context, context.ClientEventSessionId);
                RegisterEvents(context, currentInstance);
                return true;
            }
            catch (Exception ex)
            {
                if (failedCount < 11)
                {
                    failedCount++;
                    Thread.Sleep(TimeSpan.FromSeconds(30));
                    UnRegisterSession();
                    return RegisterSession(currentInstance);

                }
            }
            return false;
        }

        /// <summary>
        /// DelegateEvents must run first, because the subscription list is read from the handler
        /// table's keys.
        /// </summary>
        private static void RegisterEvents(AbstractUserContext context, string instanceName)
        {
            DelegateEvents(instanceName);
            var client = Study.ClientEventService;
            client.RegisterForEvents(context, context.ClientEventSessionId, eventsDictionary.Keys.ToArray());
        }

        /// <summary>
        /// Unsubscribes from the events before closing the session, both under the cached session
        /// id. It swallows any exception, including one from a null server configuration, so
        /// callers such as the RegisterSession retry path never fail here.
        /// </summary>
        public static void UnRegisterSession()
        {
            try
            {
                string currentInstance = ServerConfigurationClient.GetServerConfiguration(false, false).DefaultInstanceName;
                var context = GetLocalMachineContext(currentInstance);
                var client = Study.ClientEventService;
                client.UnRegisterForEvents(context, context.ClientEventSessionId, eventsDictionary.Keys.ToArray());
                client.UnRegisterSession(context, context.ClientEventSessionId);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns the cached context for the instance, or creates one with a new GUID session id
        /// when the entry is missing or null and stores it. The lock keeps two threads from each
        /// creating a context, and so a different session id, for the same instance.
        /// </summary>
        private static LocalMachineUserContext GetLocalMachineContext(string instanceName)
        {
            lock (lockObj)
            {
                if (localMachineUserContextsCache.ContainsKey(instanceName))
                    if (localMachineUserContextsCache[instanceName] != null)
                        return localMachineUserContextsCache[instanceName];

                LocalMachineUserContext context = new LocalMachineUserContext();
                context.ClientEventSessionId = Guid.NewGuid().ToString();
                if (localMachineUserContextsCache.ContainsKey(instanceName))
                    localMachineUserContextsCache[instanceName] = context;
                else
                    localMachineUserContextsCache.Add(instanceName, context);
                return context;
            }
        }

        /// <summary>
        /// Fills the table only when it is empty, so the instanceName captured by the handlers is
        /// the one from the first call. Keys ending in ".FOR_INSTANCE" expect an
        /// InstanceAwareEventData and act on its Value and InstanceName, silently ignoring any
        /// other payload. The plain keys act on the raw payload for the captured instance.
        /// </summary>
        private static void DelegateEvents(string instanceName)
        {
            if (eventsDictionary.Count > 0)
                return;
            eventsDictionary.Add("PortalSettings.Save.FOR_INSTANCE", obj => SavePortalSettings(obj, instanceName));
            eventsDictionary.Add("PortalSettings.Save", obj => SavePortalSettings(obj, instanceName));
            eventsDictionary.Add("HTML.PortalSettings.Save", obj => ServerCache.UpdateData("HTML_PortalSettings", obj, instanceName));
            eventsDictionary.Add("HTML.PortalSettings.Save.FOR_INSTANCE", obj =>
            {
                InstanceAwareEventData data = obj as InstanceAwareEventData;
                if (data != null)
                {
                    ServerCache.UpdateData("HTML_PortalSettings", data.Value, data.InstanceName);
                }
            });
            eventsDictionary.Add("DesignerSettings.Saved", obj => ServerCache.UpdateData("DESIGNER_SETTINGS", obj, instanceName));
            eventsDictionary.Add("DesignerSettings.Saved.FOR_INSTANCE", obj =>
            {
                InstanceAwareEventData data = obj as InstanceAwareEventData;
                if (data != null)
                {
                    ServerCache.UpdateData("DESIGNER_SETTINGS", data.Value, data.InstanceName);
                }
            });
            eventsDictionary.Add("ConfigurationStorageBus", obj => ServerCache.RemoveConfigurationStorage(obj, instanceName));
            eventsDictionary.Add("ConfigurationStorageBus.FOR_INSTANCE", obj =>
            {
                InstanceAwareEventData data = obj as InstanceAwareEventData;
                if (data != null)
                {
                    ServerCache.RemoveConfigurationStorage(data.Value, data.InstanceName);
                }
            });
            eventsDictionary.Add("CustomConfigurationStorageBus", id => UserSpecificCache.ClearPageConfigurationForAll(id as string, instanceName));

            eventsDictionary.Add("CustomConfigurationStorageBus.FOR_INSTANCE", obj =>
            {
                InstanceAwareEventData data = obj as InstanceAwareEventData;
                if (data != null)
                {
                    UserSpecificCache.ClearPageConfigurationForAll(data.Value as string, data.InstanceName);
                }
            });

            // Has no plain twin. For each DisplayType name it builds a key such as "Name_Instance"
            // from that name and the event's instance. It then sets HomeFolderID on the cached
            // account found under that key, changing the cached object in place instead of
            // evicting it. An empty UserId skips everything.
            eventsDictionary.Add("HomePageChangedEvent.FOR_INSTANCE", obj =>
            {
                InstanceAwareEventData data = obj as InstanceAwareEventData;
                if (data != null)
                {
                    if (string.IsNullOrEmpty(data.UserId))
                        return;


                    string[] displayTypeNames = Enum.GetNames(typeof(DisplayType));

                    foreach (string displayTypeName in displayTypeNames)
                    {
                        string key = string.Format("{0}_{1}", displayTypeName, data.InstanceName);
                        TorveNor.ServiceLayer.Services.Accounts.Account account = UserSpecificCache.GetValueByAccountIDAndKey(data.UserId, "CURRENT_ACCOUNT", key) as TorveNor.ServiceLayer.Services.Accounts.Account;

                        if (account != null)
                        {
                            account.HomeFolderID = data.Value as string;
                        }
                    }
                }
            }
            );

            eventsDictionary.Add("ActionsEventId", obj => ActionCompleted(obj, instanceName));

            eventsDictionary.Add("ActionsEventId.FOR_INSTANCE", obj =>
            {
                InstanceAwareEventData data = obj as InstanceAwareEventData;
                if (data != null)
                {
                    ActionCompleted(data.Value, data.InstanceName);
                }
            });
            // Ignores the payload and only clears the cached server configuration.
            eventsDictionary.Add("RefreshCurrentInstances", obj =>
            {
                ServerConfigurationClient.ClearServerConfigurationCache();
            });
            eventsDictionary.Add("FolderChangedEvent", o =>
            {
                FolderChangedMessage message = o as FolderChangedMessage;
                if (message != null)
                {
                    SessionSpecificCache.ClearFolderViewDataForAll(message.FolderId, instanceName);
                }
            });
            eventsDictionary.Add("UserCultureChanged", o =>
            {
                var message = o as UserCultureChangedEvent;
                if (message != null && !String.IsNullOrEmpty(message.AccountId))
                {
                    // The two removals differ only in the theme-name key, covering both the STUDIO
                    // and NORMAL theme entries along with the account and culture entries.
                    UserSpecificCache.RemoveDataForAccount(message.AccountId, instanceName, new String[] { "CURRENT_ACCOUNT", "STUDIO_user-theme-name", "USER_CULTUREINFO" });
                    UserSpecificCache.RemoveDataForAccount(message.AccountId, instanceName, new String[] { "CURRENT_ACCOUNT", "NORMAL_user-theme-name", "USER_CULTUREINFO" });
                }
            });
            eventsDictionary.Add("LanguageTranslation.Change", obj =>
            {
                var message = obj as DataPair;
                if (message != null)
                {
                    TranslationHelper.ClearlanguageList(message.OutputValue.ToString());
                }
            });
            eventsDictionary.Add("LanguageTranslation.Change.FOR_INSTANCE", obj =>
            {
                var message = obj as DataPair;
                if (message != null)
                {
                    TranslationHelper.ClearlanguageList(message.OutputValue.ToString());
                }
            });
            eventsDictionary.Add("TRANSLATION_SERVICE", obj =>
            {
                if (obj != null)
                {
                    string Language = string.Empty;
                    // Reads Language from either event type. Any other non-null payload leaves it
                    // as string.Empty, which is still passed on.
                    if (obj is TorveNor.ServiceLayer.Services.Translation.AccountLanguageChangedEvent)
                        Language = ((TorveNor.ServiceLayer.Services.Translation.AccountLanguageChangedEvent)obj).Language;
                    else if (obj is TorveNor.ServiceLayer.Services.Translation.LanguageTranslationChangedEvent)
                        Language = ((TorveNor.ServiceLayer.Services.Translation.LanguageTranslationChangedEvent)obj).Language;
                    TranslationHelper.ClearlanguageList(Language);
                }
            });
        }

        /// <summary>
        /// Evicts caches for each entity in an action message, and the checks are independent, so
        /// one entity can trigger several. A FolderID clears that folder's view data, and a Folder
        /// entity also clears its own ID. An Account drops its account, theme and culture entries
        /// plus every user's impersonation list. A Group drops all users' portal theme names.
        /// </summary>
        private static void ActionCompleted(object obj, string instanceName)
        {
            ActionMessage message = obj as ActionMessage;
            if (message == null || message.Entities == null)
                return;
            foreach (EntityActionInfo info in message.Entities)
            {
                if (!String.IsNullOrEmpty(info.FolderID))
                {
                    SessionSpecificCache.ClearFolderViewDataForAll(info.FolderID, instanceName);
                }
                if (info.EntityClassName == typeof(Folder).FullName && !String.IsNullOrEmpty(info.EntityID))
                {
                    SessionSpecificCache.ClearFolderViewDataForAll(info.EntityID, instanceName);
                }
                if (info.EntityClassName == typeof(Account).FullName)
                {
                    UserSpecificCache.RemoveDataForAccount(info.EntityID, instanceName, new String[] { "CURRENT_ACCOUNT", "STUDIO_user-theme-name", "USER_CULTUREINFO" });
                    UserSpecificCache.RemoveDataForAccount(info.EntityID, instanceName, new String[] { "CURRENT_ACCOUNT", "NORMAL_user-theme-name", "USER_CULTUREINFO" });
                    UserSpecificCache.RemoveAllUserDataByKey("AccountIdsICanImpersonate", instanceName);
                }
                if (info.EntityClassName == typeof(Group).FullName)
                {
                    UserSpecificCache.RemoveAllUserPortalThemeName(instanceName);
                }
            }
        }

        /// <summary>
        /// Handles both plain and wrapped payloads: a wrapped one supplies its Value and
        /// InstanceName, and a plain one uses the captured instance. Either way the value must be
        /// PortalSettings, because Theme is read through an as-cast and any other type throws
        /// there, to be logged by ListenEvents. The stored settings and default theme are replaced,
        /// then every user's theme name and culture is evicted.
        /// </summary>
        static void SavePortalSettings(object portalSetting, string instanceName)
        {
            if (portalSetting is InstanceAwareEventData)
            {
                InstanceAwareEventData data = portalSetting as InstanceAwareEventData;
                ServerCache.UpdateData("PortalSettings", data.Value as TorveNor.ServiceLayer.Services.Portal.PortalSettings, data.InstanceName);
                ServerCache.UpdateData("DEFAULT_PORTAL_SETTING_THEME", (data.Value as TorveNor.ServiceLayer.Services.Portal.PortalSettings).Theme, data.InstanceName);
                UserSpecificCache.RemoveAllUserPortalThemeName(data.InstanceName);

                UserSpecificCache.RemoveAllUserCultures(data.InstanceName);
            }
            else
            {
                ServerCache.UpdateData("PortalSettings", portalSetting, instanceName);
                ServerCache.UpdateData("DEFAULT_PORTAL_SETTING_THEME", (portalSetting as TorveNor.ServiceLayer.Services.Portal.PortalSettings).Theme, instanceName);
                UserSpecificCache.RemoveAllUserPortalThemeName(instanceName);
                UserSpecificCache.RemoveAllUserCultures(instanceName);
            }
        }
    }
}
