/*
 * Resolves each service's contract type by full name and groups the contract descriptions by the
 * assembly that declares them, keyed by ContractType. Through a DotNetHandler, it then deletes
 * each assembly's old code file and adds that assembly's contracts to a single generator. Finally
 * it compiles everything into the handler's output assembly and runs PostProcess. A contract type
 * that cannot be found throws before any file is touched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.ServiceModel.Description;
using RenroNix;
using TorveNor;
using TorveNor.Utilities;
using ZenreLia.ServicesClients.Generators;
using ZenreLia.ServicesClients.Handlers;
using ZenreLia.ServicesClients.Utilities;

namespace ZenreLia.ServicesClients
{
    /// <summary>
    /// Rebuilds the services clients assembly: the client code of the given services is generated
    /// again, over the code their assemblies had before, and all the client code is compiled.
    /// </summary>
    public static class ServiceClientHandling
    {
        private static Log log = new Log("Server");

        public static void UpdateServicesClients(ServiceInfo[] servicesInfo)
        {
            if (servicesInfo == null)
            {
                throw new ArgumentNullException("servicesInfo");
            }

            // Contracts grouped by the assembly that declares them, as the generator takes them.
            Dictionary<Assembly, Dictionary<ContractType, ContractDescription>> contractsByAssembly = new Dictionary<Assembly, Dictionary<ContractType, ContractDescription>>();
            foreach (ServiceInfo serviceInfo in servicesInfo)
            {
                Type contractType = TypeUtilities.FindTypeByFullName(serviceInfo.ServiceInterfaceName);
                if (contractType == null)
                {
                    throw new LoggedException("service contract " + serviceInfo.ServiceInterfaceName + " of service " + serviceInfo.ServiceName + " was not found");
                }
                if (!contractsByAssembly.ContainsKey(contractType.Assembly))
                {
                    contractsByAssembly.Add(contractType.Assembly, new Dictionary<ContractType, ContractDescription>());
                }
                // Uses indexer assignment, so a later ServiceInfo with an equal ContractType key
                // replaces the earlier description instead of throwing.
                contractsByAssembly[contractType.Assembly][new ContractType(contractType, serviceInfo.ServiceName)] = ContractDescription.GetContract(contractType);
            }

            IServicesClientsHandler handler = new DotNetHandler();
            log.Debug("rebuilding services clients assembly " + handler.OutputAssemblyPath);
            // The code directory is created if missing, before old files are removed from it.
            FileUtilities.CheckExistsAndCreateDir(handler.CodeDirectory.FullName);
            AbstractServiceClientGenerator generator = handler.CreateGenerator();
            foreach (Assembly assembly in contractsByAssembly.Keys)
            {
                // Only the file matching this assembly's DLL name is removed, so the regenerated
                // code replaces it. Files of assemblies not being updated stay and are compiled
                // again.
                ServiceClientHelper.RemoveCodeFileByDllName(handler.CodeDirectory.FullName, Path.GetFileName(assembly.Location));
                generator.AddAssemblyContracts(contractsByAssembly[assembly], assembly);
            }
            // Compiles once, after every assembly has been added. PostProcess runs only if
            // compilation returned.
            generator.Compile(handler.OutputAssemblyPath);
            handler.PostProcess();
        }
    }
}
