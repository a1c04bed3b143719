using System;
using System.IO;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Modules;

namespace TorveNor.Utilities.Service
{
    /// <summary>
    /// Records plug-in services and resource files in the database under an existing module folder;
    /// nothing here creates the folder.
    /// </summary>
    public static class ServiceInstaller
    {
        private static Log log = new Log("Utilities");

        /// <summary>
        /// One shared ORM instance stores both service registrations and every resource kind, and
        /// NeedsInstallation fetches through it by resource type.
        /// </summary>
        private static ORM<ServiceRegistration> orm = new ORM<ServiceRegistration>();

        /// <summary>
        /// Installs a Service assembly module so that services and resources in the specified assembly can be published.
        /// </summary>
        /// <param name="assemblyPath">The path to the assembly to import.</param>
        /// <param name="moduleName">The name of the module in which to install the specified assembly.</param>
        /// <exception cref="ArgumentException">If either parameter is null or empty.</exception>
        /// <exception cref="LoggedException">An Exception indicating an error occured registering the assembly.</exception>
        /// <returns>An array representing registered services in the specified assembly.</returns>
        public static ServiceRegistration[] InstallServiceAssembly(string assemblyPath, string moduleName)
        {
            return InstallServiceAssembly(assemblyPath , moduleName, true);
        }

        /// <summary>
        /// Installs a Service assembly module so that services and resources in the specified assembly can be published.
        /// </summary>
        /// <param name="assemblyPath">The path to the assembly to import.</param>
        /// <param name="moduleName">The name of the module in which to install the specified assembly.</param>
        /// <param name="ensureModuleExists">Not used; the module folder must already exist.</param>
        /// <exception cref="ArgumentException">If either parameter is null or empty.</exception>
        /// <exception cref="LoggedException">An Exception indicating an error occured registering the service.</exception>
        /// <returns>An array representing registered services in the specified assembly.</returns>
        public static ServiceRegistration[] InstallServiceAssembly(string assemblyPath, string moduleName, bool ensureModuleExists)
        {
            AssemblyParser assemblyParser = null;
            return InstallServiceAssembly(assemblyPath, moduleName, ensureModuleExists, out assemblyParser);
        }

        /// <summary>
        /// On success the parser is handed back through the out parameter for later known-type
        /// registration; when the file could not be loaded as a .NET image it is null and an empty
        /// array is returned.
        /// </summary>
        public static ServiceRegistration[] InstallServiceAssembly(string assemblyPath, string moduleName, bool ensureModuleExists, out AssemblyParser assembly)
        {
            // Both arguments are checked before any lookup, so a bad call fails without touching
            // the database.
            if(string.IsNullOrEmpty(assemblyPath))
            {
                throw new ArgumentException("assemblyPath argument cannot be null nor empty", "assemblyPath");
            }

            if(string.IsNullOrEmpty(moduleName))
            {
                throw new ArgumentException("moduleName argument cannot be null nor empty", "moduleName");
            }

            // get the dashboard module
            Folder moduleFolder = ModuleInstallationService.GetModuleFolder(moduleName);
            // The module folder must already exist; ensureModuleExists does not change this.
            if (moduleFolder == null)
            {
                throw new LoggedException(string.Format("module '{0}' folder was not found", moduleName));
            }

            AssemblyParser assemblyParser = new AssemblyParser();
            log.Debug("loading service assembly");
            // Only the "Decisions.Local" module is shadow loaded, so the original file for that
            // module stays unlocked.
            assemblyParser.LoadFile(assemblyPath, moduleName == "Decisions.Local"); // shadow load 

            if (assemblyParser.Assembly != null)
            {
                assembly = assemblyParser;
                log.Debug("parsing assembly for valid AutoRegister services types");
                // Services are parsed and entities checked before anything is stored, so a failure
                // in either step leaves no registrations for this assembly in the database.
                var serviceRegistrations = assemblyParser.Parse();
                log.Debug("found '{0}' valid(s) service(s)", serviceRegistrations.Length);

                log.Debug("checking assembly orm entities");
                assemblyParser.CheckORMEntities();
                log.Debug("assembly orm entities successfully checked");
                
                log.Debug("registering services");
                // insert in the DB
                foreach (var serviceRegistration in serviceRegistrations)
                {
                    // Module name and folder are assigned here because Parse leaves them unset.
                    serviceRegistration.ModuleName = moduleName;
                    serviceRegistration.EntityFolderID = moduleFolder.FolderID;
                    // Each registration is stored on its own; a failure partway through keeps the
                    // ones already stored.
                    orm.Store(serviceRegistration);
                    log.Debug(string.Format("Service with contract '{0}' from module '{1}' was installed", serviceRegistration.ServiceInterfaceName, serviceRegistration.ModuleName));
                }

                //Register element install calls
                AutoRegisterElementHelper.Process(assemblyParser.Assembly);

                // Element registration runs only after every service is stored.
                return serviceRegistrations;
            }
            // Reached only when LoadFile recorded a bad image issue instead of throwing.
            assembly = null;
            return new ServiceRegistration[0];
        }

        /// <summary>
        /// Registers all service and element known types
        /// </summary>
        /// <param name="assemblyPath"></param>
        public static void RegisterAssemblyKnownTypes(string assemblyPath)
        {
            AssemblyParser assemblyParser = new AssemblyParser();
            log.Debug("loading service assembly");
            // Never shadow loaded, so the loaded file stays in use, and a bad image makes
            // GetKnownTypeList throw.
            assemblyParser.LoadFile(assemblyPath, false);

            RegisterAssemblyKnownTypes(assemblyParser);
        }

        public static void RegisterAssemblyKnownTypes(AssemblyParser asmParser)
        {
            foreach (var type in asmParser.GetKnownTypeList())
            {
                // Every known type is registered with forceSave false.
                TypeUtilities.RegisterNativeType(type, typeIsAlreadyRegistered: false, forceSave: false);
            }
        }

        /// <summary>
        /// Installs a web dll file from a specified module in the Decisions system.
        /// </summary>
        /// <param name="fileInfo">A FileInfo instance representing a valid file existing on the server.</param>
        /// <param name="moduleName">The resource's module name.</param>
        /// <exception cref="ArgumentNullException">Either argument is null, or the module name is invalid.</exception>
        /// <exception cref="LoggedException">If an error occured registering the resource.</exception>
        public static void InstallWebDll(FileInfo fileInfo, string moduleName)
        {
            InstallResource<WebLibrary>(fileInfo, moduleName);
            log.Debug(string.Format("Web Dll '{0}' of module '{1}' has been installed successfully", fileInfo.Name, moduleName));
        }

        /// <summary>
        /// Installs a web page file from a specified module in the Decisions system.
        /// </summary>
        /// <param name="fileInfo">A FileInfo instance representing a valid file existing on the server.</param>
        /// <param name="moduleName">The resource's module name.</param>
        /// <exception cref="ArgumentNullException">Either argument is null, or the module name is invalid.</exception>
        /// <exception cref="LoggedException">If an error occured registering the resource.</exception>
        public static void InstallWebPage(FileInfo fileInfo, string moduleName)
        {
            InstallResource<WebPagesFile>(fileInfo, moduleName);
            log.Debug(string.Format("Web Pages File '{0}' of module '{1}' has been installed successfully", fileInfo.Name, moduleName));
        }

        /// <summary>
        /// Installs a JS Proxy file from a specified module in the Decisions system.
        /// </summary>
        /// <param name="fileInfo">A FileInfo instance representing a valid file existing on the server.</param>
        /// <param name="moduleName">The resource's module name.</param>
        /// <exception cref="ArgumentNullException">Either argument is null, or the module name is invalid.</exception>
        /// <exception cref="LoggedException">If an error occured registering the resource.</exception>
        internal static void InstallJSProxy(FileInfo fileInfo, string moduleName)
        {
            InstallResource<JSProxyFile>(fileInfo, moduleName);
            log.Debug(string.Format("JS Proxies File '{0}' of module '{1}' has been installed successfully", fileInfo.Name, moduleName));
        }

        /// <summary>
        /// Installs a silverlight library from a specified module in the Decisions system.
        /// </summary>
        /// <param name="fileInfo">A FileInfo instance representing a valid file existing on the server.</param>
        /// <param name="moduleName">The resource's module name.</param>
        /// <exception cref="ArgumentNullException">Either argument is null, or the module name is invalid.</exception>
        /// <exception cref="LoggedException">If an error occured registering the resource.</exception>
        public static void InstallSilverlightDll(FileInfo fileInfo, string moduleName)
        {
            InstallResource<SilverLightLibrary>(fileInfo, moduleName);
            log.Debug(string.Format("Silverlight Dll '{0}' of module '{1}' has been installed successfully", fileInfo.Name, moduleName));
        }
   
        /// <summary>
        /// Installs a CLI library from a specified module in the Decisions system.
        /// </summary>
        /// <param name="fileInfo">A FileInfo instance representing a valid file existing on the server.</param>
        /// <param name="moduleName">The resource's module name.</param>
        /// <exception cref="ArgumentNullException">Either argument is null, or the module name is invalid.</exception>
        /// <exception cref="LoggedException">If an error occured registering the resource.</exception>
        public static void InstallCLIDll(FileInfo fileInfo, string moduleName)
        {
            InstallResource<CliLibrary>(fileInfo, moduleName);
            log.Debug(string.Format("CLI Dll '{0}' of module '{1}' has been installed successfully", fileInfo.Name, moduleName));
        }

        /// <summary>
        /// Installs a Agent library from a specified module in the Decisions system.
        /// </summary>
        /// <param name="fileInfo">A FileInfo instance representing a valid file existing on the server.</param>
        /// <param name="moduleName">The resource's module name.</param>
        /// <exception cref="ArgumentNullException">Either argument is null, or the module name is invalid.</exception>
        /// <exception cref="LoggedException">If an error occured registering the resource.</exception>
        public static void InstallAgentDll(FileInfo fileInfo, string moduleName)
        {
            InstallResource<AgentLibrary>(fileInfo, moduleName);
            log.Debug(string.Format("Agent Dll '{0}' of module '{1}' has been installed successfully", fileInfo.Name, moduleName));
        }

        /// <summary>
        /// Installs a service library from a specified module in the Decisions system.
        /// </summary>
        /// <param name="fileInfo">A FileInfo instance representing a valid file existing on the server.</param>
        /// <param name="moduleName">The resource's module name.</param>
        /// <exception cref="ArgumentNullException">Either argument is null, or the module name is invalid.</exception>
        /// <exception cref="LoggedException">If an error occured registering the resource.</exception>
        public static void InstallServiceDllResource(FileInfo fileInfo, string moduleName)
        {
            InstallResource<ServiceLibrary>(fileInfo, moduleName);
            log.Debug(string.Format("Service Dll '{0}' of module '{1}' has been installed successfully", fileInfo.Name, moduleName));
        }

        /// <summary>
        /// Verifies if the specified resource of the specified module needs to be (re)installed
        /// </summary>
        /// <param name="resourceType">The resource type</param>
        /// <param name="fileInfo">The FileInfo instance representing the instance</param>
        /// <param name="moduleName">The module name</param>
        /// <returns>Whether resource needs to be installed</returns>
        public static bool NeedsInstallation(Type resourceType, FileInfo fileInfo, string moduleName)
        {
            // Only AbstractServiceResource subtypes can be looked up, because the fetched result
            // is cast to that array type.
            if (! typeof(AbstractServiceResource).IsAssignableFrom(resourceType))
            {
                throw new LoggedException(string.Format("resourceType '{0}' is not an AbstractServiceResource", resourceType));
            }

            // Matches rows on module name and file name; only the first match is compared.
            var resourcesMatching = (AbstractServiceResource[])orm.Fetch(resourceType, new WhereCondition[]
                                                      {
                                                          new FieldWhereCondition("module_name", QueryMatchType.Equals, moduleName),
                                                          new FieldWhereCondition("file_name", QueryMatchType.Equals,
                                                                                 fileInfo.Name)
                                                      }, false, false, false);
            
            // Reinstalls when there is no record, when the size differs, or when the file was
            // written after the stored date. Example: a stored 2048 bytes against 2050 on disk
            // returns true.
            return resourcesMatching == null
                   || resourcesMatching.Length == 0
                   || resourcesMatching[0].FileSize != fileInfo.Length
                   || resourcesMatching[0].ModifiedDate < fileInfo.LastWriteTime;
        }

        /// <summary>
        /// Stores a new resource record every time it is called and never updates an existing one,
        /// so NeedsInstallation is how callers avoid duplicates.
        /// </summary>
        private static void InstallResource<T>(FileInfo file, string moduleName) where T : AbstractServiceResource, new()
        {
            if(file == null)
            {
                throw new ArgumentNullException("file");
            }
            if(moduleName == null)
            {
                throw new ArgumentNullException("moduleName");
            }
            // get the dashboard module
            Folder moduleFolder = ModuleInstallationService.GetModuleFolder(moduleName);
            if (moduleFolder == null)
            {
                throw new LoggedException(string.Format("module '{0}' folder was not found", moduleName));
            }

            // ModifiedDate is not set here, which affects the date comparison in
            // NeedsInstallation.
            var serviceResource = new T
                            {
                                FileName = file.Name,
                                ModuleName = moduleName,
                                EntityName = file.Name,
                                EntityFolderID = moduleFolder.FolderID,
                                FileSize = file.Length
                            };
            orm.Store(serviceResource);
        }
    }
}
