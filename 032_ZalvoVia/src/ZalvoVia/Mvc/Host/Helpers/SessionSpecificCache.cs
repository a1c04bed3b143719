/*
 * Keeps per-session values in memory, grouped first by instance and display type, then by
 * client-event session id. GetInstanceCache finds or creates a TimeBoundCache for a key built from
 * the instance name. GetValue and Store read and write one dictionary per session inside that
 * cache. The folder-view helpers keep a List<FolderViewData> under FOLDER_VIEW_DATA_KEY and edit
 * it in place, either for the current session or, in ClearFolderViewDataForAll, for every session
 * of every display type of an instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.Data;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public partial class SessionSpecificCache
    {
        // This is set to a big number if we don't ever want to clear out older folders. We can't use 0 beause the LastFolderView gets inserted into the list if the user goes straight to a form
        public const int MaxUsersFoldersInListCount = 5;

        /// <summary>
        /// Key of the per-session List&lt;FolderViewData&gt;; ClearFolderViewDataForAll reads this
        /// key directly from each session's dictionary.
        /// </summary>
        public const string FOLDER_VIEW_DATA_KEY = "Users-Folders";
        
        /// <summary>
        /// Outer map from cache key to a time-bound cache built with two 15-minute spans. Its keys
        /// are ClientEventSessionId values and its values are the per-session dictionaries.
        /// </summary>
        static SyncDictionary<string, TimeBoundCache<string, Dictionary<string, object>>> instanceSpecificSessionCache =  new SyncDictionary<string, TimeBoundCache<string, Dictionary<string,object>>>();

        internal static TimeBoundCache<string, Dictionary<string, object>> GetInstanceCache(string instanceName=null)
        {
            // With no name given, the key combines display type and instance: display type Foo and
            // instance Main give Foo_Main. Without a user context the key is the bare instance
            // name. A name that is passed in is used exactly as given, so callers must pass the
            // already combined form.
            if(string.IsNullOrEmpty(instanceName))
            {
                instanceName=ServiceClientsAspNetHelper.GetCurrentInstanceName();
                AbstractUserContext userContext = UserContextHolder.GetCurrent();
                if (userContext != null)
                {
                    instanceName=$"{userContext.DisplayType}_{instanceName}";
                }
            }

            if (instanceSpecificSessionCache.TryGetValue(instanceName, out TimeBoundCache<string, Dictionary<string, object>> instanceSpecificCache))
            {
                return instanceSpecificCache;
            }
            else
            {
                //Add it and try to get it from the cache again. This should never return null.
                instanceSpecificSessionCache[instanceName]=new TimeBoundCache<string, Dictionary<string, object>>(TimeSpan.FromMinutes(15), TimeSpan.FromMinutes(15));
                return instanceSpecificSessionCache[instanceName];
            }
        }
        public static T GetValue<T>(string key) where T : class
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            // this could come back null for users on sessions that were started without a DecisionsIdentity
            if (userContext == null)
                return null;
            // A null from the indexer is treated as "no dictionary for this session yet".
            Dictionary<string, object> container = GetInstanceCache()[userContext.ClientEventSessionId];
            if (container == null)
            {
                // Seeds an empty dictionary so the session has an entry, but still returns null
                // because nothing is stored under the key.
                GetInstanceCache()[userContext.ClientEventSessionId] = new Dictionary<string, object>();
                return null;
            }
            // A stored value of a different type also yields null through the as-cast.
            if (container.ContainsKey(key))
                return container[key] as T;
            return null;
        }

        public static void Store(string key, object value)
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            if (userContext != null)
            {
                Dictionary<string, object> container = GetInstanceCache()[userContext.ClientEventSessionId];
                if (container == null)
                {
                    container = new Dictionary<string, object>();
                    GetInstanceCache()[userContext.ClientEventSessionId] = container;
                }
                // The dictionary is the object held in the cache, so this write updates the cached
                // session without storing anything again.
                container[key] = value; //overwrite the old one
            }
        }

        #region Folder Data

        public static DataPair[] GetViewData(string folderId)
        {
            FolderViewData folderViewData = GetFolderViewData(folderId);
            if (folderViewData != null)
                return folderViewData.FolderData;
            // Always an array, never null, so callers can iterate without a check.
            return new DataPair[] { };
        }

        public static void StoreViewData(string folderId, DataPair[] folderData)
        {
            FolderViewData folderViewData = GetFolderViewData(folderId);
            // When GetFolderViewData yields null, the incoming data is dropped without error.
            if (folderViewData != null)
                folderViewData.FolderData = folderData;
        }

        // Clear the view data for the currently logged in user and update it with the server side data.
        public static void RefreshFolderViewData(string folderId)
        {
            // Clearing first removes the entry from the session's list, so the following
            // GetFolderViewData call cannot find the old one.
            ClearFolderViewDataForMeOnly(folderId);
            GetFolderViewData(folderId);
        }

        // Clear the view data for the currently logged in user
        public static void ClearFolderViewDataForMeOnly(string folderId)
        {
            List<FolderViewData> folders = GetValue<List<FolderViewData>>(FOLDER_VIEW_DATA_KEY);
            if (folders == null)
                return;
            // GetValue returned the cached list by reference, so removing from it changes the
            // session's data without a Store call. Only the first entry with this FolderID is
            // removed.
            FolderViewData target = folders.FirstOrDefault(f => f.FolderID == folderId);
            if (target != null)
            {
                folders.Remove(target);
            }
        }
        // Clear the view data for every user currently logged into this instance
        public static void ClearFolderViewDataForAll(string folderId, string instanceName = null)
        {
            if (string.IsNullOrEmpty(instanceName))
                instanceName = ServiceClientsAspNetHelper.GetCurrentInstanceName();
            // Keys are rebuilt from every DisplayType name to match what GetInstanceCache produces
            // for users with a context. A cache keyed by the bare instance name is not visited,
            // and GetInstanceCache creates an empty cache for each display type that had none.
            string[] instanceNames = Enum.GetNames(typeof(DisplayType));
            foreach (string displayType in instanceNames)
            {
                string realInstanceName = $"{displayType}_{instanceName}";
                TimeBoundCache<string, Dictionary<string, object>> userSessionCache = GetInstanceCache(realInstanceName);
                foreach (string key in userSessionCache.AllKeys)
                {
                    Dictionary<string, object> sessionData = userSessionCache[key];
                    // A session with no dictionary, or no folder list under the key, is skipped.
                    List<FolderViewData> sessionFolderList = sessionData != null && sessionData.TryGetValue(FOLDER_VIEW_DATA_KEY, out object folderList) ? folderList as List<FolderViewData> : null;
                    if (sessionFolderList != null)
                    {
                        FolderViewData target = sessionFolderList.FirstOrDefault(f => f.FolderID == folderId);
                        if (target != null)
                        {
                            sessionFolderList.Remove(target);
                        }
                    }
                }
            }
        }
        #endregion
        // This is called during logout - could be passed the session id of the user logging out
        public static void ClearSessionDataForMe()
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            // Removes the whole session dictionary, dropping every stored key, not only folder
            // data.
            GetInstanceCache().Remove(userContext.ClientEventSessionId);
        }
    }
}
