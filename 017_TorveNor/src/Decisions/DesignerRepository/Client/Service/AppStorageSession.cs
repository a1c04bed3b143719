/*
 * Fetches the app store module list from each configured remote repository and answers queries
 * against that cache. The constructor downloads everything at once. For each storage it records
 * either modules or an error message, keyed by the storage's EntityName. Tree node names have the
 * form "storage/module/path": the dots in a module name become slashes. GetModuleName and
 * GetStorageName turn a node name back into a storage name and a dotted module name, which the
 * other lookups take as input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.ServiceLayer.Services.DesignerRepository;
using Decisions.DesignerRepository;
using TorveNor.ServiceLayer.Utilities;
using Decisions.DesignerRepository.Client;
using TorveNor.ServiceLayer;
using Decisions.DesignerRepository.Client.Service;

namespace Decisions.DesignerRepository.Client.Service
{
    public class AppStorageSession
    {        
        /// <summary>
        /// Dictionary that stores application data from each remote repository
        /// Key = repository name
        /// Value = array of ModuleDetails of that repository
        /// </summary>
        private Dictionary<string, ModuleDetails[]> StorageModules = new Dictionary<string, ModuleDetails[]>();
        /// <summary>
        /// Holds one entry per storage after DownloadData runs. An empty string means the modules
        /// were downloaded, and any other value is the error text shown to the user.
        /// </summary>
        private Dictionary<string, string> StorageDownloadErrors = new Dictionary<string, string>();
        private Log log = new Log("AppStorageSession");
        private AppStoreConfiguration[] storages;

        /// <summary>
        /// Network calls happen here, in the constructor. Building a session contacts every storage
        /// in turn.
        /// </summary>
        public AppStorageSession(AppStoreConfiguration[] repositories)
        {
            storages = repositories;
            DownloadData();
        }

        /// <summary>
        /// Each storage gets exactly one error entry. The checks run in order (server reachable,
        /// named session valid, then download), and a later check runs only if the earlier ones
        /// pass. If two storages share an EntityName, the later one overwrites the earlier entry.
        /// </summary>
        private void DownloadData()
        {
            foreach (AppStoreConfiguration storage in storages)
            {                
                if (!IsRepositoryServerAccessible(storage))
                {
                    StorageDownloadErrors[storage.EntityName] = string.Format("Cannot connect to {0}. Check Storage URL in Settings.", storage.EntityName);
                }
                else if (!IsNamedSessionValid(storage))
                {
                    StorageDownloadErrors[storage.EntityName] = string.Format("Cannot connect to {0}. Check Settings.", storage.EntityName);
                }
                else
                {
                    StorageDownloadErrors[storage.EntityName] = DownloadModulesWithDescription(storage);
                }
            }
        }

        /// <summary>
        /// A storage with an error becomes "name [Unavailable]". A storage with no modules becomes
        /// its bare name. Otherwise each module becomes one path; for example, storage "Store" with
        /// module "A.B" gives "Store/A/B". The StorageModules lookup relies on the error entry
        /// being empty only after a successful download.
        /// </summary>
        public string[] GetModuleNamesForTree()
        {
            List<string> results = new List<string>();
            foreach (AppStoreConfiguration storage in storages)
            {
                if (!String.IsNullOrEmpty(StorageDownloadErrors[storage.EntityName]))
                {
                    results.Add(string.Format("{0} [Unavailable]", storage.EntityName));
                }
                else
                {
                    if (StorageModules[storage.EntityName].Any())
                    {
                        results.AddRange(StorageModules[storage.EntityName].Select(m => string.Format("{0}/{1}", storage.EntityName, m.ModuleName.Replace(".", "/"))));
                    }
                    else
                    {
                        results.Add(storage.EntityName);
                    }
                }
            }

            return results.ToArray();
        }

        //Returns the description url of a module in the given storage
        public string GetModuleDescriptionUrl(string storageName, string moduleName)
        {
            if (!StorageModules.ContainsKey(storageName))
            {           
                return null;
            }
            
            ModuleDetails module = StorageModules[storageName].FirstOrDefault(m => m.ModuleName == moduleName);

            if (module != null)
                return module.DescriptionURL;

            return "";
        }

        /// <summary>
        /// A null or empty node returns "", and a node with no slash (a storage node) returns null.
        /// Otherwise the segments after the first are joined with dots, so "Store/A/B" looks up
        /// "A.B". The module's name is returned if the module is found, and "" otherwise.
        /// </summary>
        public string GetModuleName(string nodeName)
        {
            if (String.IsNullOrEmpty(nodeName)) //Empty node
                return "";

            string[] names = nodeName.Split('/');
            if (names.Length == 1) //Storage node
                return null;

            string storageName = names[0];
            string moduleName = string.Join(".", names.Skip(1));

            if (!StorageModules.ContainsKey(storageName))
                return ""; //Blanks message

            ModuleDetails module = StorageModules[storageName].FirstOrDefault(m => m.ModuleName == moduleName);

            if (module != null)
                return module.ModuleName;

            return "";
        }

        /// <summary>
        /// Returns the text before the first slash, or the whole node name when there is no slash.
        /// </summary>
        public string GetStorageName(string nodeName)
        {
            return nodeName.Split('/')[0];
        }

        //Gets the depedency list for a given storage and module combo. Module name is in the
        //form returned by GetModuleName.
        public string[] GetDependencies(string storageName, string moduleName)
        {
            if (!StorageModules.ContainsKey(storageName))
                return new string[0];

            ModuleDetails module = StorageModules[storageName].FirstOrDefault(m => m.ModuleName == moduleName);

            if (module != null)
                return module.RequiredProjects;

            return new string[0];
        }

        /// <summary>
        /// Returns null when the storage is unknown or no module has the exact name given.
        /// </summary>
        public ModuleDetails GetModule(string storageName, string moduleName)
        {
            if (!StorageModules.ContainsKey(storageName))
                return null;

            return StorageModules[storageName].FirstOrDefault(m => m.ModuleName == moduleName);
        }

        /// <summary>
        /// Every exception, including one raised while building the proxy, is logged as a warning
        /// and turned into false.
        /// </summary>
        public bool IsRepositoryServerAccessible(AppStoreConfiguration storage)
        {
            try
            {
                IDesignerRepositoryService repository = RepositoryProxyHelper.GetProxy(GetRemoteServiceUrl(storage.URL));
                
                return RepositoryProxyHelper.IsServerAccessible(repository, storage.URL);
            }
            catch (Exception e)
            {
                log.Warn(e.Message);
                return false;
            }                            
        }

        /// <summary>
        /// A successful Ping using the storage's NamedSessionKey counts as a valid session. Only
        /// the Ping is inside the try, so an exception raised while building the proxy reaches the
        /// caller.
        /// </summary>
        public bool IsNamedSessionValid(AppStoreConfiguration storage)
        {
            IDesignerRepositoryService repository = RepositoryProxyHelper.GetProxy(GetRemoteServiceUrl(storage.URL));
            SessionUserContext context = new SessionUserContext() { SessionValue = storage.NamedSessionKey };
            try
            {
                repository.Ping(context);
                return true;
            }
            catch (Exception e)
            {
                log.Warn(e, "Error calling remote repository");
                return false;
            }            
        }

        /// <summary>
        /// Returns the URL unchanged. All proxy creation in this class goes through this method.
        /// </summary>
        internal static string GetRemoteServiceUrl(string url)
        {
            return url;
        }

        /// <summary>
        /// Returns "" on success and the exception message on failure. The StorageModules entry is
        /// written only when the remote call succeeds. Whether draft apps are requested depends on
        /// the ShowDraftModeApps setting.
        /// </summary>
        private string DownloadModulesWithDescription(AppStoreConfiguration storage)
        {
            IDesignerRepositoryService proxy = null;
            try
            {
                SessionUserContext namedContext = new SessionUserContext() { SessionValue = storage.NamedSessionKey };
                proxy = RepositoryProxyHelper.GetProxy(GetRemoteServiceUrl(storage.URL));
                bool showDraft = TorveNor.ServiceLayer.Settings.GetSettings().ShowDraftModeApps;
                StorageModules[storage.EntityName] = proxy.GetModulesForAppStore(namedContext, showDraft);

                return "";
            }
            catch (Exception e)
            {
                log.Warn(e, "Error downloading modules");
                return e.Message;

            }
        }
    }
}
