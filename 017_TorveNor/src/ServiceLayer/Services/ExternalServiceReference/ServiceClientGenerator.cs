/*
 * Generates, compiles and installs a WCF client assembly for a service contract description.
 * GenerateClientAssembly turns the contract into CodeDOM and can fold every named namespace into
 * the client namespace. It then drops data types that already exist in suitable loaded assemblies
 * and references those assemblies instead, and compiles C# source to dllPath.
 * InstallClientAssembly takes that output next: it moves the DLL into place, loads it and updates
 * ExternalServiceReferenceService's assembly cache, which is keyed by install path.
 */
using TorveNor;
using TorveNor.Design.Framework;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration;
using TorveNor.Utilities.Service;
using Microsoft.CSharp;
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Description;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    internal static class ServiceClientGenerator
    {
        #region DotNetReferences
        /// <summary>
        /// Framework assemblies that every compile references; GetCompilerParams resolves them to
        /// file locations.
        /// </summary>
        static string[] DotNetReferences = new[]
        {
            "mscorlib.dll",
            "System.dll",
            "System.Core.dll",
            "System.Runtime.Serialization.dll",
            "System.ServiceModel.dll"
        };
        #endregion

        private static Log log = new Log("Service Layer");

        public static void GenerateClientAssembly(string ClientNamespace, ContractDescription contract, string dllPath, out string ClassName, out string ContractTypeName, bool unifyNamespaces)
        {
            var targetCompileUnit = new CodeCompileUnit();
            // The mapping renames the contract's namespace to ClientNamespace, and ClientClass
            // makes the generator emit a client class as well as the contract interface.
            var contractCodeDomNamespace = new ServiceContractGenerator(targetCompileUnit)
            {
                Options = ServiceContractGenerationOptions.ClientClass,
                NamespaceMappings = { { contract.Namespace, ClientNamespace } }
            };
            var contractType = contractCodeDomNamespace.GenerateServiceContractType(contract);

            // Maps old full type names to their names in ClientNamespace. Renaming a CodeNamespace
            // does not rewrite the type references that point into it, so these pairs are later
            // applied as text replacements on the generated source.
            var namespaceReferencesToRemove = new Dictionary<string, string>();

            if (unifyNamespaces)
            {
                foreach (CodeNamespace cn in targetCompileUnit.Namespaces)
                {
                    // The unnamed global namespace is left alone. Example: type Order in Acme.Data
                    // yields the entry Acme.Data.Order → Client.Order when ClientNamespace is
                    // Client.
                    if (!String.IsNullOrEmpty(cn.Name))
                    {
                        if (cn.Name != ClientNamespace)
                        {
                            foreach (CodeTypeDeclaration t in cn.Types)
                            {
                                namespaceReferencesToRemove[cn.Name + "." + t.Name] = ClientNamespace + "." + t.Name;
                            }
                        }
                        cn.Name = ClientNamespace;
                    }
                }
            }

            CodeTypeDeclaration clientType;
            CodeNamespace clientCodeNamespace;

            // ClassName is the client type's full name, or only its type name when the type sits
            // in the global namespace. Without a client type there is nothing to compile.
            if (CodeDOMHelper.FindClientType(targetCompileUnit, contractType, out clientType, out clientCodeNamespace))
            {
                ClassName = (String.IsNullOrEmpty(clientCodeNamespace.Name) ? "" : clientCodeNamespace.Name + ".") + clientType.Name;
            }
            else
            {
                throw new LoggedException("no service client type was found on generated code");
            }

            // The contract type reference's BaseType holds its full name; RemoveExistingDataTypes
            // uses this name to keep the contract declaration in the code.
            ContractTypeName = contractType.BaseType;

            var customReferencedAssemblies = RemoveExistingDataTypes(targetCompileUnit, contractType.BaseType, ClassName);

            log.Debug("setting up compiler params");

            var compileParams = GetCompilerParams(targetCompileUnit, customReferencedAssemblies);

            compileParams.GenerateInMemory = false;
            compileParams.GenerateExecutable = false;
            compileParams.IncludeDebugInformation = false;
            compileParams.OutputAssembly = dllPath;
            compileParams.TempFiles = new TempFileCollection(CodeCompiler.GetTempDirectory(), false);

            targetCompileUnit.ReferencedAssemblies.Clear();
            var provider = new CSharpCodeProvider();
            using (TextWriter tw = new StringWriter())
            {
                var codeWriter = new IndentedTextWriter(tw, "    ");
                provider.GenerateCodeFromCompileUnit(targetCompileUnit, codeWriter, new CodeGeneratorOptions());
                var srcCode = tw.ToString();
                codeWriter.Close();

                foreach (var kvp in namespaceReferencesToRemove)
                {
                    srcCode = srcCode.Replace(kvp.Key, kvp.Value);
                }

                log.Debug(srcCode);

                // Compiling from source text rather than from the compile unit lets the namespace
                // replacements take effect. Because GenerateInMemory is false, the output is
                // written to dllPath.
                var compileResults = provider.CompileAssemblyFromSource(compileParams, srcCode);
                if (compileResults.Errors.HasErrors)
                {
                    log.Debug(String.Format("error compiling service client for contract '{0}'", contract.Name ?? Environment.NewLine + compileResults.Errors[0].ToString()));
                    throw new LoggedException(String.Format("error compiling service client for contract '{0}'", contract.Name ?? Environment.NewLine + compileResults.Errors[0].ToString()));
                }
            }
        }

        /// <summary>
        /// Checks every generated type except the contract and the client against the loaded types.
        /// When a match lives in an assembly that has a file location outside both the moved-DLL
        /// folder and the external-references tree, its declaration is deleted. That assembly's
        /// location is then recorded once so the compile references it instead.
        /// </summary>
        private static String[] RemoveExistingDataTypes(CodeCompileUnit codeCompileUnit, String contractFullName, String clientFullName)
        {

            var referencedAssemblyLocations = new List<string>();
            int i = 0;
            while (i < codeCompileUnit.Namespaces.Count)
            {
                CodeNamespace cn = codeCompileUnit.Namespaces[i];
                int j = 0;
                while (j < cn.Types.Count)
                {
                    CodeTypeDeclaration t = cn.Types[j];
                    var typeFullName = (String.IsNullOrEmpty(cn.Name) ? "" : cn.Name + ".") + t.Name;
                    Type existingType;
                    if (typeFullName == contractFullName || typeFullName == clientFullName)
                    {
                        existingType = null;
                    }
                    else
                    {
                        existingType = TypeUtilities.FindTypeByFullName(typeFullName, true);
                    }
                    // exclude framework DLLs and client DLLs, other dll: remove data member from code and add to referenced dlls
                    var decDir = new DirectoryInfo(Settings.GetSettings().MovedDLLLocation).FullName.ToLower();
                    // Both paths are lowercased, as is the assembly directory, so the comparisons
                    // ignore case. The moved-DLL folder must match exactly, while the references
                    // folder also matches its subfolders.
                    var clientDir = new DirectoryInfo(TorveNor.Settings.InstanceSettings.ExternalServicesReferences).FullName.ToLower();
                    if (existingType != null && existingType.Assembly != null && !String.IsNullOrEmpty(existingType.Assembly.Location)
                        && Path.GetDirectoryName(existingType.Assembly.Location).ToLower() != decDir
                        && !Path.GetDirectoryName(existingType.Assembly.Location).ToLower().StartsWith(clientDir))
                    {
                        
                        // j stays put after a removal because RemoveAt shifts the next type into
                        // slot j.
                        cn.Types.RemoveAt(j);
                        if (!referencedAssemblyLocations.Contains(existingType.Assembly.Location))
                        {
                            referencedAssemblyLocations.Add(existingType.Assembly.Location);
                        }
                    }
                    else
                    {
                        j++;
                    }
                }
                // Namespaces follow the same rule: i advances only when this one is kept, and an
                // emptied namespace is removed.
                if (cn.Types.Count == 0)
                {
                    codeCompileUnit.Namespaces.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            
            return referencedAssemblyLocations.ToArray();
        }

        /// <summary>
        /// Framework and compile-unit references are loaded to obtain their file locations, and any
        /// that fails to load raises an exception. Custom locations are added as given. Duplicates
        /// are skipped, so each location is passed to the compiler once.
        /// </summary>
        private static CompilerParameters GetCompilerParams(CodeCompileUnit codeCompileUnit, string[] customReferencedAssemblies)
        {
            var referencedAssemblyLocations = new List<string>();


            foreach (var reference in DotNetReferences.Concat((codeCompileUnit.ReferencedAssemblies ?? new System.Collections.Specialized.StringCollection()).OfType<string>()))
            {
                var assembly = AssemblyHandling.TryLoad(reference);
                if (assembly == null)
                    throw new LoggedException("could not load assembly " + reference);
                if (!referencedAssemblyLocations.Contains(assembly.Location))
                    referencedAssemblyLocations.Add(assembly.Location);
            }

            foreach (var customReference in customReferencedAssemblies ?? new string[0])
            {
                if (!referencedAssemblyLocations.Contains(customReference))
                {
                    referencedAssemblyLocations.Add(customReference);
                }
            }

            var ret = new CompilerParameters(referencedAssemblyLocations.ToArray());
            ret.TempFiles = new TempFileCollection(CodeCompiler.GetTempDirectory(), false);
            return ret;
        }

        /// <summary>
        /// An existing file at installTo is not deleted; it is moved to the moved-DLL folder under
        /// a fresh GUID name before the new DLL takes its place. The previously cached assembly for
        /// this path is unloaded only when more than one loaded assembly shares its full name.
        /// </summary>
        public static Assembly InstallClientAssembly(string dllPath, string installTo)
        {
            if (File.Exists(installTo))
            {
                log.Debug("moving old dll to moved dlls dir");
                var movedDllLocation = Path.Combine(new DirectoryInfo(Settings.GetSettings().MovedDLLLocation).FullName, Guid.NewGuid().ToString() + ".dll");
                File.Move(installTo, movedDllLocation);
            }
            // This is captured before the cache entry is overwritten at the end of the method.
            Assembly oldAssembly = null;
            if (ExternalServiceReferenceService.ExternalServiceReferencesCache.ContainsKey(installTo))
            {
                oldAssembly = ExternalServiceReferenceService.ExternalServiceReferencesCache[installTo];
            }

            log.Debug("moving generated assembly temp file to '{0}'", installTo);
            File.Move(dllPath, installTo);

            log.Debug("loading assembly into memory");
            AssemblyParser parser = new AssemblyParser();
            parser.LoadFile(installTo, true);
            if (oldAssembly != null && TypeUtilities.GetAssemblies().Where(a=>a.FullName == oldAssembly.FullName).ToArray().Count() > 1)
            {
                AssemblyHandling.UnLoadAssembly(oldAssembly);
            }
            var assembly = parser.Assembly;
            ExternalServiceReferenceService.ExternalServiceReferencesCache[installTo] = assembly;
            return assembly;
        }
    }
}
