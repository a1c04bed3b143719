/*
 * Exposes server-side service and assembly operations through one shared ServiceLoader. These
 * cover finding which assembly defines a type, loading an assembly file through AssemblyParser,
 * querying and unregistering WCF-hosted services, and regenerating service clients from
 * ServiceInfo descriptions. The actual work is delegated to TypeUtilities, WCFServiceManager and
 * ServiceClientHandling, and the loader keeps no per-instance state. Lookups and loads log the
 * current AppDomain's friendly name to the "Server" log.
 */
using TorveNor;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Service;
using ZenreLia;
using ZenreLia.ServicesClients;
using ZenreLia.Utilities;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace RenroNix.ServicesDomain
{
    [Serializable]
    public class ServiceLoader
    {
        /// <summary>
        /// Created on the first read of Instance, and no other code assigns it, so later reads
        /// return that same object.
        /// </summary>
        private static ServiceLoader instance;
        [NonSerialized]
        private static Log log = new Log("Server");
        public static ServiceLoader Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ServiceLoader();
                }
                return instance;
            }
        }



        /// <summary>
        /// Searches by full name through TypeUtilities and returns the assembly's display name and
        /// file location. An unknown name yields null, while a null name throws.
        /// </summary>
        public TypeInfo GetTypeInfo(string typeFullName)
        {
            if(typeFullName == null)
                throw new ArgumentNullException(nameof(typeFullName));

            log.Debug("Finding type {0} in AppDomain {1}", typeFullName, AppDomain.CurrentDomain.FriendlyName);

            var type = TypeUtilities.FindTypeByFullName(typeFullName, true);
            if (type != null)
            {
                log.Debug("Type {0} found in AppDomain {1}", typeFullName, AppDomain.CurrentDomain.FriendlyName);
                
                return new TypeInfo
                {
                    AssemblyFullName = type.Assembly.FullName,
                    AssemblyLocation = type.Assembly.Location
                };
            }

            log.Debug("Type {0} not found in AppDomain {1}", typeFullName, AppDomain.CurrentDomain.FriendlyName);
            return null;
        }

        public void LoadAssembly(string assemblyPath)
        {
            if(assemblyPath == null)
                throw new ArgumentNullException(nameof(assemblyPath));

            log.Debug("Loading assembly {0} in AppDomain {1}", assemblyPath, AppDomain.CurrentDomain.FriendlyName);

            try
            {
                // A missing file becomes a LoggedException before any parsing is attempted.
                if (!File.Exists(assemblyPath))
                    throw new LoggedException("Assembly does not exist");

                AssemblyParser parser = new AssemblyParser();
                // The second argument is true only when the path contains "Decisions.Local" as a
                // case-sensitive substring.
                parser.LoadFile(assemblyPath, assemblyPath.Contains("Decisions.Local"));

                // A null Assembly after LoadFile is treated as a failed load.
                if (parser.Assembly == null)
                    throw new LoggedException("Assembly wasn't loaded.");

                log.Debug("assembly " + assemblyPath + " was loaded successfully");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void CloseAllServices()
        {
            log.Debug("Closing All Services");
            // If unregistering throws, the error is wrapped and the three clearing calls below are
            // skipped, so folder activation services and action registries stay as they were.
            try
            {
                WCFServiceManager.GetInstance().UnRegisterAll(false, true);
            }
            catch (Exception e)
            {
                throw new LoggedException("Error closing all services", e);
            }

            FolderService.ClearActivationServices();
            EntityActionFactoriesHolder.GetInstance().Clear();
            GlobalActions.GetInstance().Clear();
        }

        public string GetServiceUrl(string serviceContractName, BindingType bindingType)
        {
            if(serviceContractName == null)
                throw new ArgumentNullException(nameof(serviceContractName));

            log.Debug("Getting Service {0} url for bindingtype {1}", serviceContractName, bindingType);

            // How an unhosted contract or unsupported binding is handled is left to
            // WCFServiceManager.
            return WCFServiceManager.GetInstance().GetServiceUrl(serviceContractName, bindingType);
        }

        public bool IsHosted(string serviceContractName)
        {
            // Unlike the neighbouring methods, a null contract name is passed on without a check.
            return WCFServiceManager.GetInstance().IsHosted(serviceContractName);
        }
        
        public void ReBuildClientsAssembly(ServiceInfo[] servicesInfo)
        {
            if(servicesInfo == null)
                throw new ArgumentNullException(nameof(servicesInfo));

            // Empty input is rejected here, so ServiceClientHandling is only called with at least
            // one ServiceInfo.
            if (servicesInfo.Length == 0)
                throw new ArgumentException("servicesInfo array cannot be empty", nameof(servicesInfo));

            ServiceClientHandling.UpdateServicesClients(servicesInfo);
        }
    }

    /// <summary>
    /// A serializable pair of strings returned by GetTypeInfo, where both properties simply read
    /// and write private fields.
    /// </summary>
    [Serializable]
    public class TypeInfo
    {
        private string assemblyFullName;
        private string assemblyLocation;

        public string AssemblyFullName { get => assemblyFullName; set => assemblyFullName = value; }
        public string AssemblyLocation { get => assemblyLocation; set => assemblyLocation = value; }
    }
}
