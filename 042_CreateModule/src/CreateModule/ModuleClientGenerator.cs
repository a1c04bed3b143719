/*
 * Builds a services-client assembly for one module from its service DLLs, with one method for
 * Silverlight and one for .NET that follow the same steps. Each method checks the required
 * settings and walks the referenced module directories. For every module it registers the
 * ServicesDlls folder as a search path in AssemblyHandling and collects the module's client DLL if
 * one exists. It then adds the framework DLLs and the extra references, configures
 * ModuleServicesClients, builds, and returns the names of the resulting data types. The
 * directories registered in AssemblyHandling are static, so they stay in effect for later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using TorveNor;
using TorveNor.Utilities;
using ZenreLia.ServicesClients;
using CreateModule;

namespace CreateModule
{
    class ModuleClientGenerator
    {
        private static Log log = new Log(typeof(ModuleClientGenerator));

        /// <summary>
        /// Throws before doing any work if there are no service DLLs, or if the SL frontend, SL
        /// core or SDK path settings are empty.
        /// </summary>
        public static string[] GenerateModuleSilverlightClients(CreateModuleInfo createInfo, TextWriter output, TextReader input)
        {
            // we need service dlls
            if (createInfo.Resources.ServicesDlls.IsEmpty())
                throw new Exception(
                    "at least one service dll must be specified"
                    );

            if (String.IsNullOrEmpty(createInfo.Clients.SLFrontendFrameworkDll))
                throw new Exception(
                    "TorveNor.SL.dll location must be specified"
                );

            if (String.IsNullOrEmpty(createInfo.Clients.SilverLightsSDKAssembliesPath))
                throw new Exception(
                    "Silverlights assemblies directory must be specified"
                    );

            if (String.IsNullOrEmpty(createInfo.Clients.SLCoreDll))
                throw new Exception(
                    "CoreServicesClients.SL.dll location must be specified"
                   );

            // Sets drop duplicates, so a client DLL referenced both by a module and by an explicit
            // reference is passed only once.
            HashSet<string> uniqueModuleNames = new HashSet<string>();
            HashSet<string> uniqueClientAssemblyNames = new HashSet<string>();

            if (!createInfo.Dependencies.IsEmpty())
            {
                // This progress line always goes to the console, not to the supplied output
                // writer.
                Console.WriteLine("checking referenced modules...");

                foreach (string module in createInfo.Dependencies)
                {
                    // A missing module directory stops generation with a ToolException, while a
                    // missing ServicesDlls folder below only logs a warning.
                    if (!Directory.Exists(module))
                        throw new ToolException(
                            String.Format("referenced module '{0}' does not exists.", module));

                    // let's see if client assemblies for other modules are all there.
                    DirectoryInfo dirInfo = new DirectoryInfo(module);
                    // The module name is the last path segment, so "C:\mods\Sales" gives "Sales"
                    // and the client path
                    // "C:\mods\Sales\ServiceClientDlls\Sales.ServicesClients.SL.dll".
                    string moduleName = dirInfo.Name;

                    if (uniqueModuleNames.Contains(module))
                        continue;

                    DirectoryInfo servicesDlls = new DirectoryInfo(Path.Combine(module, "ServicesDlls"));

                    // add the services path to custom directories.
                    if (servicesDlls.Exists)
                    {
                        // Registering the folder lets AssemblyHandling.TryLoad find this module's
                        // service assemblies by name while the clients are built.
                        AssemblyHandling.AddCustomDirectory(servicesDlls.FullName);
                    }
                    else
                        log.Warn(String.Format("services directory '{0}' does not exist", Path.Combine(module, "ServicesDlls")));


                    // A module that has no built client DLL yet is skipped without an error.
                    string clientAssemblyPath = Path.Combine(module, "ServiceClientDlls", moduleName + ".ServicesClients.SL.dll");

                    // if nothing found, then don't add it.
                    if (File.Exists(clientAssemblyPath))
                        uniqueClientAssemblyNames.Add(new FileInfo(clientAssemblyPath).FullName);

                    uniqueModuleNames.Add(moduleName);
                }
            }

            // add framework dlls to the list
            uniqueClientAssemblyNames.Add(new FileInfo(createInfo.Clients.SLCoreDll).FullName);
            // The framework DLLs are always referenced, whatever the dependencies are.
            uniqueClientAssemblyNames.Add(new FileInfo(createInfo.Clients.SLFrontendFrameworkDll).FullName);

            // A list is used so the directories keep first-seen order, because AssemblyHandling
            // searches its custom directories from first to last.
            List<string> uniqueCustomDirectories = new List<string>();

            // add all of the references
            foreach (string reference in (createInfo.Clients.References ?? new string[] { })
                .Concat(createInfo.Clients.SLReferences ?? new string[] { }).Distinct())
            {
                // A relative reference path resolves against the current working directory to form
                // both FullName and DirectoryName.
                FileInfo referenceFile = new FileInfo(reference);

                if (!uniqueCustomDirectories.Contains(referenceFile.DirectoryName))
                {
                    uniqueCustomDirectories.Add(referenceFile.DirectoryName);
                }

                // Each reference is passed to the generator, and its folder is also made
                // searchable for the assemblies it depends on.
                uniqueClientAssemblyNames.Add(referenceFile.FullName);
            }

            foreach (var u in uniqueCustomDirectories)
            {
                AssemblyHandling.AddCustomDirectory(u);
            }

            // create the 'module' services client generator
            ModuleServicesClients client = new ModuleServicesClients(Path.Combine(createInfo.OutputDirectory, createInfo.ModuleName + ".ServicesClients.SL.dll"), createInfo.Resources.ServicesDlls.Select(path => new FileInfo(path).FullName).ToArray());

            client.FrontendFrameworkDll = createInfo.Clients.SLFrontendFrameworkDll;
            client.CoreServicesClientsDll = createInfo.Clients.SLCoreDll;
            // The set is converted to an array here; its order is not defined.
            client.ReferencedClientsAssemblies = uniqueClientAssemblyNames.Distinct().ToArray();
            // Null is passed on unchanged when no parallelism was given.
            client.MaxDegreeOfParallelism = createInfo.MaxDegreeOfParallelism;
            client.IncludeDebugInfo = true;
            client.Platform = TargetFramework.SilverLightFramework;

            // Only the Silverlight path supplies an SDK directory; the .NET path leaves it unset.
            client.SilverlightLibsDirectory = createInfo.Clients.SilverLightsSDKAssembliesPath;

            if (createInfo.MaxDegreeOfParallelism.HasValue)
                output.WriteLine("creating {0}.ServicesClients.SL.dll, MaxDegreeOfParallelism = {1}....", createInfo.ModuleName, createInfo.MaxDegreeOfParallelism);
            else
                output.WriteLine("creating {0}.ServicesClients.SL.dll....", createInfo.ModuleName);

            // Any failure in the build propagates, so "done." is printed only when the build
            // succeeds.
            client.BuildServicesClients();

            output.WriteLine("done.");

            // A null result becomes an empty array, so callers always get an array back.
            string[] createdClients = client.ResultingDataTypes ?? new string[] { };

            return createdClients;
        }

        /// <summary>
        /// Follows the same steps as the Silverlight method but uses the .NET framework DLLs, the
        /// NetReferences list, the ".Net" file suffix and TargetFramework.DotNetFramework, and it
        /// needs no SDK path.
        /// </summary>
        public static string[] GenerateModuleNetClients(CreateModuleInfo createInfo, TextWriter output, TextReader input)
        {
            // we need service dlls
            if (createInfo.Resources.ServicesDlls.IsEmpty())
                throw new Exception(
                    "at least one service dll must be specified"
                    );

            if (String.IsNullOrEmpty(createInfo.Clients.DotNetFrontendFrameworkDll))
                throw new Exception(
                    "TorveNor.Net.dll location must be specified"
                );

            if (String.IsNullOrEmpty(createInfo.Clients.DotNetCoreDll))
                throw new Exception(
                    "CoreServicesClients.Net.dll location must be specified"
                   );

            HashSet<string> uniqueModuleNames = new HashSet<string>();
            HashSet<string> uniqueClientAssemblyNames = new HashSet<string>();

            if (!createInfo.Dependencies.IsEmpty())
            {
                Console.WriteLine("checking referenced modules...");

                foreach (string module in createInfo.Dependencies)
                {
                    if (!Directory.Exists(module))
                        throw new ToolException(
                            String.Format("referenced module '{0}' does not exists.", module));

                    // let's see if client assemblies for other modules are all there.
                    DirectoryInfo dirInfo = new DirectoryInfo(module);
                    string moduleName = dirInfo.Name;

                    if (uniqueModuleNames.Contains(module))
                        continue;

                    DirectoryInfo servicesDlls = new DirectoryInfo(Path.Combine(module, "ServicesDlls"));

                    // add the services path to custom directories.
                    if (servicesDlls.Exists)
                    {
                        AssemblyHandling.AddCustomDirectory(servicesDlls.FullName);
                    }
                    else
                        log.Warn(String.Format("services directory '{0}' does not exist", Path.Combine(module, "ServicesDlls")));


                    // For example, "C:\mods\Sales" gives
                    // "Sales\ServiceClientDlls\Sales.ServicesClients.Net.dll".
                    string clientAssemblyPath = Path.Combine(module, "ServiceClientDlls", moduleName + ".ServicesClients.Net.dll");

                    // if nothing found, then don't add it.
                    if (File.Exists(clientAssemblyPath))
                        uniqueClientAssemblyNames.Add(new FileInfo(clientAssemblyPath).FullName);

                    uniqueModuleNames.Add(moduleName);
                }
            }

            // add framework dlls to the list
            uniqueClientAssemblyNames.Add(new FileInfo(createInfo.Clients.DotNetCoreDll).FullName);
            uniqueClientAssemblyNames.Add(new FileInfo(createInfo.Clients.DotNetFrontendFrameworkDll).FullName);

            List<string> uniqueCustomDirectories = new List<string>();

            // add all of the references
            foreach (string reference in (createInfo.Clients.References ?? new string[] { })
                .Concat(createInfo.Clients.NetReferences ?? new string[] { }).Distinct())
            {
                FileInfo referenceFile = new FileInfo(reference);

                if (!uniqueCustomDirectories.Contains(referenceFile.DirectoryName))
                {
                    uniqueCustomDirectories.Add(referenceFile.DirectoryName);
                }

                uniqueClientAssemblyNames.Add(referenceFile.FullName);
            }

            foreach (var u in uniqueCustomDirectories)
            {
                AssemblyHandling.AddCustomDirectory(u);
            }

            // create the 'module' services client generator
            ModuleServicesClients client = new ModuleServicesClients(Path.Combine(createInfo.OutputDirectory, createInfo.ModuleName + ".ServicesClients.Net.dll"), createInfo.Resources.ServicesDlls.Select(path => new FileInfo(path).FullName).ToArray());  
            client.FrontendFrameworkDll = createInfo.Clients.DotNetFrontendFrameworkDll;
            client.CoreServicesClientsDll = createInfo.Clients.DotNetCoreDll;
            // The collected framework, dependency and reference client assemblies go to the
            // generator as one array.
            client.ReferencedClientsAssemblies = uniqueClientAssemblyNames.Distinct().ToArray();
            client.MaxDegreeOfParallelism = createInfo.MaxDegreeOfParallelism;
            client.IncludeDebugInfo = true;
            client.Platform = TargetFramework.DotNetFramework;

            if (createInfo.MaxDegreeOfParallelism.HasValue)
                output.WriteLine("creating {0}.ServicesClients.Net.dll, MaxDegreeOfParallelism = {1}....", createInfo.ModuleName, createInfo.MaxDegreeOfParallelism);
            else
                output.WriteLine("creating {0}.ServicesClients.Net.dll...", createInfo.ModuleName);

            client.BuildServicesClients();

            output.WriteLine("done.");

            string[] createdClients = client.ResultingDataTypes ?? new string[] { };

            return createdClients;
        }
    }
}
