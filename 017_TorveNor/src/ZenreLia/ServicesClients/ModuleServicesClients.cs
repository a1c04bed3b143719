/*
 * Generates client code from the services assemblies into a fresh temporary folder and records the
 * data types the generator reports. It then compiles that folder into the output assembly and
 * deletes the folder whether or not the build succeeded. The properties are read only inside
 * BuildServicesClients, so they must be set before calling it. ResultingDataTypes stays null until
 * a build has got past generation. CompileClients is also used by
 * RuntimeCompiledAssemblyServicesClients.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TorveNor.Utilities;
using ZenreLia.ServicesClients.Generators;

namespace ZenreLia.ServicesClients
{
    /// <summary>
    /// Builds a module's services clients library: writes the client code for the contracts and
    /// data types of the module's services assemblies, then compiles it to the output assembly.
    /// </summary>
    public class ModuleServicesClients
    {
        private readonly string outputAssemblyPath;
        private readonly string[] servicesAssemblies;
        private string[] resultingDataTypes;

        public ModuleServicesClients(string outputAssemblyPath, string[] servicesAssemblies)
        {
            this.outputAssemblyPath = outputAssemblyPath;
            this.servicesAssemblies = servicesAssemblies;
        }

        public string FrontendFrameworkDll { get; set; }
        public string CoreServicesClientsDll { get; set; }
        public string[] ReferencedClientsAssemblies { get; set; }
        public int? MaxDegreeOfParallelism { get; set; }
        public bool IncludeDebugInfo { get; set; }
        public TargetFramework Platform { get; set; }
        public string SilverlightLibsDirectory { get; set; }

        public string[] ResultingDataTypes { get { return resultingDataTypes; } }

        public void BuildServicesClients()
        {
            // Each build gets its own GUID-named folder under the temp path, so concurrent builds
            // do not share code files.
            string codeDir = Path.Combine(Path.GetTempPath(), "ServicesClients", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(codeDir);
            try
            {
                var generator = new ModuleServicesClientsCodeGenerator(FrontendFrameworkDll, CoreServicesClientsDll);
                generator.MaxDegreeOfParallelism = MaxDegreeOfParallelism;
                generator.Platform = Platform;
                generator.SilverlightLibsDirectory = SilverlightLibsDirectory;
                generator.ReferencedClientsAssemblies = ReferencedClientsAssemblies;
                generator.GenerateFromAssemblies(codeDir, servicesAssemblies);
                // Stored before compiling, so it is set even if the compile step then throws.
                resultingDataTypes = generator.ResultingDataTypes;

                CompileClients(codeDir, outputAssemblyPath, IncludeDebugInfo, Platform, FrontendFrameworkDll, CoreServicesClientsDll, ReferencedClientsAssemblies);
            }
            finally
            {
                // The recursive delete runs on success and on failure alike, so no generated
                // source remains in the temp folder.
                Directory.Delete(codeDir, true);
            }
        }

        /// <summary>
        /// Compiles the written client code against the frontend framework, the core clients and
        /// the referenced client libraries; throws NoCodeGeneratedException when no code was written.
        /// </summary>
        internal static void CompileClients(string codeDir, string outputAssemblyPath, bool includeDebugInfo, TargetFramework platform,
            string frontendFrameworkDll, string coreServicesClientsDll, string[] referencedAssemblies)
        {
            // Checked before compiling. An empty generation throws NoCodeGeneratedException naming
            // only the output file, such as "no code was generated for X.dll", instead of running
            // the compiler with no sources.
            if (Directory.GetFiles(codeDir, "*.cs", SearchOption.AllDirectories).Length == 0)
                throw new NoCodeGeneratedException("no code was generated for " + Path.GetFileName(outputAssemblyPath));

            // The frontend framework and core clients DLLs are always listed first. Extra
            // references are appended as given, without removing duplicates.
            var references = new List<string> { frontendFrameworkDll, coreServicesClientsDll };
            if (referencedAssemblies != null)
                references.AddRange(referencedAssemblies);
            CodeCompiler.CompileFromDirectory(codeDir, outputAssemblyPath, includeDebugInfo, platform, "*.cs", true, references.ToArray());
        }
    }
}
