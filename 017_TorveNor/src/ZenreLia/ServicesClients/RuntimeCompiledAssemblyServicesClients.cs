/*
 * Generates client code for one runtime-compiled assembly into a temporary GUID folder and
 * compiles it with ModuleServicesClients.CompileClients. The folder is always deleted afterwards.
 * The module clients DLLs are used twice: as input to the generator and as compile references. The
 * platform decides the output file suffix.
 */
using System;
using System.IO;
using System.Reflection;
using TorveNor.Utilities;
using ZenreLia.ServicesClients.Generators;

namespace ZenreLia.ServicesClients
{
    /// <summary>
    /// Builds the services clients library of an assembly compiled at run time, named
    /// {assembly}.ServicesClients.Net.dll or .SL.dll in the output directory.
    /// </summary>
    public class RuntimeCompiledAssemblyServicesClients
    {
        private readonly Assembly runtimeCompiledAssembly;
        private readonly string outputDirectory;

        public RuntimeCompiledAssemblyServicesClients(Assembly runtimeCompiledAssembly, string outputDirectory)
        {
            this.runtimeCompiledAssembly = runtimeCompiledAssembly;
            this.outputDirectory = outputDirectory;
        }

        public string CoreServicesClientsDll { get; set; }
        public string FrontendFrameworkDll { get; set; }
        public bool IncludeDebugInfo { get; set; }
        public string[] ModulesServicesClientsDlls { get; set; }
        public TargetFramework Platform { get; set; }
        public string SilverlightLibsDirectory { get; set; }

        public void BuildServicesClients()
        {
            string codeDir = Path.Combine(Path.GetTempPath(), "ServicesClients", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(codeDir);
            try
            {
                var generator = new RuntimeCompiledAssemblyServicesClientsCodeGenerator(runtimeCompiledAssembly, FrontendFrameworkDll, CoreServicesClientsDll, ModulesServicesClientsDlls);
                generator.Platform = Platform;
                generator.SilverlightLibsDirectory = SilverlightLibsDirectory;
                generator.GenerateCode(codeDir);

                // Every platform other than Silverlight gets the .Net suffix. The simple assembly
                // name is used, so no version or culture appears in the file name.
                string suffix = Platform == TargetFramework.SilverLightFramework ? ".ServicesClients.SL.dll" : ".ServicesClients.Net.dll";
                string outputAssemblyPath = Path.Combine(outputDirectory, runtimeCompiledAssembly.GetName().Name + suffix);
                // Throws NoCodeGeneratedException when the generator wrote no .cs file; the
                // finally block still removes the folder.
                ModuleServicesClients.CompileClients(codeDir, outputAssemblyPath, IncludeDebugInfo, Platform, FrontendFrameworkDll, CoreServicesClientsDll, ModulesServicesClientsDlls);
            }
            finally
            {
                Directory.Delete(codeDir, true);
            }
        }
    }
}
