using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.Utilities;
using TorveNor.Utilities.Service;

namespace RenroNix
{
    /// <summary>
    /// Loads the service libraries of the modules (the dlls in each module's ServicesDlls folder)
    /// and tells which of the registered services the platform hosts.
    /// </summary>
    public static class ServicesHelper
    {
        private static Log log = new Log("Server");

        /// <summary>
        /// Why services could not be hosted, as found by the last reading of AllServices on this
        /// thread; null when every service could be hosted.
        /// </summary>
        public static ThreadLocal<List<string>> HostingErrorMessages = new ThreadLocal<List<string>>();

        /// <summary>
        /// Loads every service library of the given modules, stores the services each one exposes
        /// and registers their known types. A library that fails is logged and the others still load.
        /// </summary>
        public static void LoadServicesLibraries(string[] modules)
        {
            foreach (string module in modules ?? new string[0])
            {
                DirectoryInfo servicesDlls = new DirectoryInfo(Path.Combine(ModulePath.GetDeployPath(module, false), "ServicesDlls"));
                if (!servicesDlls.Exists)
                {
                    log.Debug("services directory '{0}' does not exist", servicesDlls.FullName);
                    continue;
                }

                foreach (FileInfo dll in servicesDlls.GetFiles("*.dll"))
                {
                    try
                    {
                        log.Debug("loading services library '{0}' of module '{1}'", dll.FullName, module);
                        AssemblyParser parser;
                        ServiceInstaller.InstallServiceAssembly(dll.FullName, module, true, out parser);
                        if (parser != null)
                        {
                            ServiceInstaller.RegisterAssemblyKnownTypes(parser);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, string.Format("cannot load services library '{0}' of module '{1}'", dll.FullName, module));
                    }
                }
            }
        }

        /// <summary>
        /// The registered services whose contract and implementation types are loaded. The services
        /// that cannot be hosted are left out and their reasons put in HostingErrorMessages.
        /// </summary>
        public static ServiceInfo[] AllServices
        {
            get
            {
                List<ServiceInfo> services = new List<ServiceInfo>();
                List<string> errors = new List<string>();
                foreach (ServiceRegistration registration in new ORM<ServiceRegistration>().Fetch())
                {
                    if (TypeUtilities.FindTypeByFullName(registration.ServiceInterfaceName, false) == null)
                    {
                        errors.Add(string.Format("Service '{0}' cannot be hosted: contract '{1}' was not found", registration.ServiceName, registration.ServiceInterfaceName));
                        continue;
                    }
                    if (TypeUtilities.FindTypeByFullName(registration.ServiceImplementationName, false) == null)
                    {
                        errors.Add(string.Format("Service '{0}' cannot be hosted: type '{1}' was not found", registration.ServiceName, registration.ServiceImplementationName));
                        continue;
                    }
                    services.Add(new ServiceInfo
                    {
                        ServiceName = registration.ServiceName,
                        ServiceInterfaceName = registration.ServiceInterfaceName,
                        ServiceImplementationName = registration.ServiceImplementationName,
                        ModuleName = registration.ModuleName
                    });
                }
                HostingErrorMessages.Value = errors.Count > 0 ? errors : null;
                return services.ToArray();
            }
        }
    }
}
