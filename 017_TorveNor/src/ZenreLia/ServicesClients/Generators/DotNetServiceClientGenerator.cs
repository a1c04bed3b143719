/*
 * Concrete generator for .NET clients. Its constructor marks every mscorlib type name as known, so
 * no generated data type duplicates a core type. Its compile step assembles a reference list and
 * builds all .cs files in the code directory. Contract code generation here yields an empty
 * CodeDom unit, so AddAssemblyContracts writes no type files through this class.
 */
#pragma warning disable 1591

using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using TorveNor;
using TorveNor.Utilities;

namespace ZenreLia.ServicesClients.Generators
{
    public class DotNetServiceClientGenerator : AbstractServiceClientGenerator
    {
        private static Log log = new Log("Server");

        /// <summary>
        /// Framework assemblies resolved by file name at compile time; each one must load, or
        /// compilation is aborted.
        /// </summary>
        private static string[] DotNetReferences = new string[] { "mscorlib.dll", "System.dll", "System.Runtime.Serialization.dll", 
            "System.ServiceModel.dll"};

        private readonly string[] customReferencedAssemblies;

        public DotNetServiceClientGenerator(string codeDir, string[] knownTypes, string[] customReferencedAssemblies)
            : base(codeDir, knownTypes)
        {
            // May be null, in which case CompileServicesClients adds no custom references.
            this.customReferencedAssemblies = customReferencedAssemblies;
            log.Debug("adding .NET mscorlib.dll types as knowntypes");
            try
            {
                //add mscorlib types as known types
                this.AddKnownTypes(DotNetTypes.GetDotNetTypes());
            }
            catch (Exception ex)
            {
                throw new LoggedException("error adding .NET mscorlib.dll types as knowntypes",ex);
            }
        }

        /// <summary>
        /// References are ordered as custom paths first, then the framework assembly locations,
        /// then the generator's referenced assembly paths. That last group skips any path already
        /// listed, compared by exact string.
        /// </summary>
        protected override void CompileServicesClients(string codeDir, string[] referencedAssemblies, string outputAssemblyPath)
        {
            List<string> references = new List<string>();

            //add custom referenced assemblies
            if (customReferencedAssemblies!=null)
            {
                references.AddRange(customReferencedAssemblies);
            }

            //add .NET references to references
            foreach (string reference in DotNetReferences)
            {
                // TryLoad signals failure with null rather than throwing, and that null is turned
                // into a LoggedException naming the file.
                System.Reflection.Assembly assembly = AssemblyHandling.TryLoad(reference);
                if (assembly == null)
                {
                    throw new LoggedException("could not load assembly " + reference);
                }
                references.Add(assembly.Location);
            }

            //add rest of the references
            foreach (string assemblyFileName in referencedAssemblies)
            {
                if (!references.Contains(assemblyFileName))
                {
                    references.Add(assemblyFileName);
                }
            }

            CodeCompiler.CompileFromDirectory(codeDir, outputAssemblyPath, this.IncludeDebugInfo,
                TargetFramework.DotNetFramework, "*.cs", true, references.ToArray());
        }

        protected override CodeCompileUnit GenerateContractCode(Type contractType, string serviceName,
            ContractDescription contract)
        {
            // An empty unit has no namespaces, so ProcessTypes finds nothing to write for any
            // contract.
            return new CodeCompileUnit();
        }
    }

    /// <summary>
    /// Add all .NET mscorlib.dll types as known types.
    /// </summary>
    internal class DotNetTypes
    {
        private static Log log = new Log(typeof(DotNetTypes));

        private static string[] mscorlibTypes = null;

        /// <summary>
        /// The mscorlib type names are computed on the first call and cached in a static field.
        /// Later calls return the same array instance, so changing its elements affects every later
        /// caller.
        /// </summary>
        public static string[] GetDotNetTypes()
        {
            if (mscorlibTypes == null)
            {
                List<string> resultList = new List<string>();
                log.Debug("getting all types in '{0}'",typeof(string).Assembly.FullName);
                Type[] types = TypeUtilities.GetAllTypes(typeof(string).Assembly, true);
                foreach (Type type in types)
                {
                    resultList.Add(type.FullName);
                }
                mscorlibTypes = resultList.ToArray();
            }
            return mscorlibTypes;
        }
    }
}
