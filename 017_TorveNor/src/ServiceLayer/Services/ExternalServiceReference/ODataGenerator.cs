/*
 * Compiles generated OData client C# source into a DLL on disk, then installs it as the contract
 * assembly for a target path. GenerateODataServiceAssembly references every file-backed assembly
 * loaded in the app domain, plus the OData Client, Core and Edm DLLs and Microsoft.Spatial.dll,
 * taken from the folder of the assembly that holds Account. It parses the code as C# 8 and emits a
 * library, throwing BusinessRuleException with the diagnostics if emit fails. InstallODataAssembly
 * takes such an emitted DLL, moves any existing file at the target aside, moves the new DLL in and
 * loads it. It may unload the previously cached assembly and then records the new one in
 * ODataUtility.ODataAssemblyCache.
 */
using TorveNor;
using TorveNor.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.Utilities.Service;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.OData.Client;
using Microsoft.OData.Edm;
using Microsoft.OData.Edm.Csdl;
using Microsoft.OData.Edm.Validation;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Design;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    internal static class ODataGenerator
    {
        private static string[] DotNetReferences = new string[]
        {
            "mscorlib.dll",
            "System.dll",
            "System.Core.dll",
            "System.Runtime.Serialization.dll",
            "System.ServiceModel.dll",
            "System.Xml.dll"
        };

        private static Log log = new Log("Service Layer (OData)");

        public static void GenerateODataServiceAssembly(string dllPath, string code)
        {
            // The four OData-related DLLs are expected in the same folder as the assembly that
            // holds Account.
            string path = Directory.GetParent(typeof(Account).GetTypeInfo().Assembly.Location).FullName;
            string[] requiredLibs = new string[]
            {
                string.Format("{0}{1}Microsoft.OData.Client.dll", path, Path.DirectorySeparatorChar),
                string.Format("{0}{1}Microsoft.OData.Core.dll", path,Path.DirectorySeparatorChar),
                string.Format("{0}{1}Microsoft.OData.Edm.dll", path,Path.DirectorySeparatorChar),
                string.Format("{0}{1}Microsoft.Spatial.dll", path,Path.DirectorySeparatorChar)
            };

            // Dynamic assemblies and those without an existing file are left out, because
            // MetadataReference.CreateFromFile needs a real file path.
            var references = AppDomain.CurrentDomain.GetAssemblies()
                .Where(ass => !ass.IsDynamic && !string.IsNullOrEmpty(ass.Location) && File.Exists(ass.Location))
                .Select(s => s.Location)
                .Concat(requiredLibs)
                .ToArray();

            var syntaxTree = Microsoft.CodeAnalysis.CSharp.SyntaxFactory.ParseSyntaxTree(code,
                                             Microsoft.CodeAnalysis.CSharp.CSharpParseOptions.Default.WithLanguageVersion(Microsoft.CodeAnalysis.CSharp.LanguageVersion.CSharp8));

            var compilationOptions = new Microsoft.CodeAnalysis.CSharp.CSharpCompilationOptions
                                        (outputKind: OutputKind.DynamicallyLinkedLibrary);

            // The compilation is named after the file name of dllPath, so "C:\tmp\Svc.dll" gives
            // the assembly name "Svc.dll".
            var emitResult = CSharpCompilation.Create(Path.GetFileName(dllPath))
                                  .WithOptions(compilationOptions)
                                  .AddReferences(references.Select(t => MetadataReference.CreateFromFile(t)))
                                  .AddSyntaxTrees(syntaxTree)
                                  .Emit(dllPath);
            if (!emitResult.Success)
                throw new BusinessRuleException("Error compiling generated code. See log for full details. " + Environment.NewLine + CodeCompiler.GetCodeCompilationErrors(emitResult.Diagnostics) + "...............");
        }

        public static Assembly InstallODataAssembly(string dllPath, string installTo)
        {
            // An existing DLL at the target is moved to MovedDLLLocation under a new GUID file
            // name rather than deleted, which frees the target name for the new file.
            if (File.Exists(installTo))
            {
                log.Debug("moving old dll to moved dlls dir");
                string to = Path.Combine(new DirectoryInfo(Settings.GetSettings().MovedDLLLocation).FullName, Guid.NewGuid().ToString() + ".dll");
                File.Move(installTo, to);
            }
            Assembly oldAssembly = null;
            // The previously cached assembly for this path is kept so it can be compared with the
            // loaded assemblies after the new file is loaded.
            if (ODataUtility.ODataAssemblyCache.ContainsKey(installTo))
                oldAssembly = ODataUtility.ODataAssemblyCache[installTo];
            log.Debug("moving generated assembly temp file to '{0}'", installTo);
            File.Move(dllPath, installTo);
            log.Debug("loading assembly into memory");
            AssemblyParser parser = new AssemblyParser();
            parser.LoadFile(installTo, true);
            // The old assembly is unloaded only when more than one loaded assembly has its full
            // name, that is, when the newly loaded one has the same identity.
            if (oldAssembly != null && TypeUtilities.GetAssemblies().Where(a => a.FullName == oldAssembly.FullName).ToArray().Length > 1)
                AssemblyHandling.UnLoadAssembly(oldAssembly);

            var contractAssembly = parser.Assembly;
            // The cache entry is replaced, so later lookups for this path get the new assembly.
            ODataUtility.ODataAssemblyCache[installTo] = contractAssembly;
            return contractAssembly;
        }
    }
}
