/*
 * Turns service contract descriptions into C# client source files, one file per generated type,
 * and then has a subclass compile that directory into an assembly. AddAssemblyContracts asks the
 * subclass for a CodeDom unit per contract. It filters the unit's data types against the
 * known-type set and the referenced assemblies, writes the remaining types into a temporary
 * directory and copies them into the code directory. The known-type set is shared across calls and
 * grows as types are written, so a type already produced for one contract is skipped when a later
 * contract produces it again. References should be added before contracts, because the known-type
 * check searches them.
 */
#pragma warning disable 1591

namespace ZenreLia.ServicesClients.Generators
{
    using System;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.ServiceModel;
    using System.ServiceModel.Description;
    using TorveNor;
    using TorveNor.Utilities;
    using ZenreLia.ServicesClients.Utilities;
    using Microsoft.CSharp;

    /// <summary>
    /// Handler consulted for each data type that is not already known; returning false skips
    /// writing that type. With several subscribers, only the last handler's return value counts, as
    /// with any multicast delegate.
    /// </summary>
    public delegate bool BeforeDataTypeGeneration(string className);

    public abstract class AbstractServiceClientGenerator
    {
        private DirectoryInfo codeDir;
        private HashSet<string> referencedAssembliesNames;
        private HashSet<Assembly> referencedAssemblies;
        /// <summary>
        /// Full type names that must not be written again. The set is filled from the constructor,
        /// AddKnownType(s), hits found by IsKnownType and every type that ProcessTypes writes.
        /// </summary>
        private HashSet<string> knownTypes;
        private bool includeDebugInfo;

        private TorveNor.Log log = new TorveNor.Log("Server");

        protected abstract CodeCompileUnit GenerateContractCode(Type contractType, string serviceName, ContractDescription contract);
        protected abstract void CompileServicesClients(string codeDir, string[] referencedAssemblies, string outputAssemblyPath);
        public event BeforeDataTypeGeneration BeforeGenerateDataType;

        public bool IncludeDebugInfo
        {
            get
            {
                return includeDebugInfo;
            }
            set
            {
                includeDebugInfo = value;
            }
        }
        
        public string[] KnownTypes
        {
            get
            {
                // Returns a copy; changing the returned array does not affect the set.
                return knownTypes.ToArray();
            }
        }

        public string[] ReferencedAssemblies
        {
            get
            {
                List<string> result = new List<string>();
                foreach (Assembly assembly in referencedAssemblies)
                {
                    result.Add(assembly.Location);
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// A null knownTypes list is allowed and leaves the set empty, but a null codeDir is
        /// rejected. The directory is only wrapped here; it is not created or checked.
        /// </summary>
        public AbstractServiceClientGenerator(string codeDir, string[] knownTypes)
        {
            if (codeDir == null)
            {
                throw new ArgumentNullException("codeDir");
            }
            this.codeDir = new DirectoryInfo(codeDir);
            referencedAssembliesNames = new HashSet<string>();
            referencedAssemblies = new HashSet<Assembly>();
            this.knownTypes = new HashSet<string>();
            if (knownTypes!=null)
            {
                AddKnownTypes(knownTypes);
            }
        }

        /// <summary>
        /// Deduplicates by Assembly instance, so a repeated call with the same assembly changes
        /// nothing.
        /// </summary>
        public void AddReference(Assembly assembly)
        {
            if (!referencedAssemblies.Contains(assembly))
            {
                referencedAssemblies.Add(assembly);

                string assemblyName = Path.GetFileName(assembly.Location);
                referencedAssembliesNames.Add(assemblyName);
            }
        }

        /// <summary>
        /// Unlike AddKnownTypes, a duplicate here is an error and throws LoggedException.
        /// </summary>
        public void AddKnownType(string knownType)
        {
            if (knownType == null)
            {
                throw new ArgumentNullException("knownType");
            }
            if (knownTypes.Contains(knownType))
            {
                throw new LoggedException("knwontypes " + knownType + " already exist");
            }
            knownTypes.Add(knownType);
        }

        /// <summary>
        /// Duplicates, including names already in the set, are skipped without error.
        /// </summary>
        public void AddKnownTypes(IEnumerable<string> types)
        {
            if (types == null)
            {
                throw new ArgumentNullException("types");
            }
            foreach (string type in types)
            {
                if (!knownTypes.Contains(type))
                {
                    knownTypes.Add(type);
                }
            }
        }

        /// <summary>
        /// Code for every contract is first generated into a fresh temporary directory, and files
        /// reach the code directory only after all contracts have been processed. A failure inside
        /// the loop therefore leaves the code directory untouched. The assembly argument only
        /// supplies the file-name prefix for each written type.
        /// </summary>
        public void AddAssemblyContracts(Dictionary<ContractType, ContractDescription> contracts, Assembly assembly)
        {
            if (contracts == null)
            {
                throw new ArgumentNullException("contracts");
            }
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }

            //create temp directory to generate code into
            DirectoryInfo tempDir = FileUtilities.CreateTempDirectory();
            try
            {
                foreach (ContractType ct in contracts.Keys)
                {
                    log.Debug("generating code for contract " + ct.InterfaceType.FullName + " in temp directory " + tempDir.FullName);
                    CodeCompileUnit unit = GenerateContractCode(ct.InterfaceType, ct.ServiceName, contracts[ct]);
                    ProcessTypes(assembly, unit, tempDir);

                }
                log.Debug("copying generated code to code directory " + codeDir.FullName);
                //copy generated code to code directory
                FileUtilities.DirectoryCopy(tempDir.FullName, codeDir.FullName, false);

            }
            finally
            {
                try
                {
                    // The temp directory is removed whether or not generation succeeded. If
                    // removal itself throws, that LoggedException replaces any exception already
                    // leaving the try block.
                    FileUtilities.DirectoryDelete(tempDir.FullName, true);
                }
                catch (Exception ex)
                {
                    throw new LoggedException("cannot delete temp directory " + tempDir.FullName, ex);
                }
            }
        }

        /// <summary>
        /// Hands the code directory and the locations of all assemblies registered with
        /// AddReference to the subclass; which files get compiled, and how, is decided by
        /// CompileServicesClients.
        /// </summary>
        public void Compile(string outputAssemblyPath)
        {
            if (outputAssemblyPath == null)
            {
                throw new ArgumentNullException("outputAssemblyPath");
            }

            List<string> references = new List<string>();
            foreach (Assembly assembly in referencedAssemblies)
            {
                references.Add(assembly.Location);
            }
            this.CompileServicesClients(codeDir.FullName, references.ToArray(), outputAssemblyPath);
        }

        private void ProcessTypes(Assembly assembly, CodeCompileUnit unit, DirectoryInfo outputDir)
        {
            foreach (CodeNamespace codeNamespace in unit.Namespaces)
            {
                //find full type name
                foreach (CodeTypeDeclaration codeTypeDecl in codeNamespace.Types)
                {
                    // Types in the global namespace (empty name) get no leading dot. For example,
                    // "Order" stays "Order", while namespace "Shop" with type "Order" becomes
                    // "Shop.Order".
                    string typeName = (codeNamespace.Name == string.Empty) ? codeTypeDecl.Name : codeNamespace.Name + "." + codeTypeDecl.Name;

                    //check if type is declared with new - on clients side typedef means "virtual" class is defined in assembly and this
                    //class will be provided by the client.
                    if (!codeTypeDecl.IsInterface)
                    {
                        // Only non-interface types whose first base type is not ClientBase<> go
                        // through the known-type filter; interfaces and proxy classes deriving
                        // from ClientBase<> are always written. The comparison uses the full name
                        // of the generic definition, so it matches ClientBase<T> for any T.
                        if (codeTypeDecl.BaseTypes.Count == 0 || (codeTypeDecl.BaseTypes[0].BaseType != typeof(ClientBase<>).FullName))
                        {
                            if (this.IsKnownType(typeName))
                            {
                                log.Debug("skipping known type " + typeName);
                                continue;
                            }

                            if (BeforeGenerateDataType != null && !BeforeGenerateDataType(typeName))
                            {
                                log.Debug("skipping type " + typeName);
                                continue;
                            }
                        }
                    }
                    log.Debug("writting code file for type " + typeName);
                    WriteType(assembly, codeNamespace, codeTypeDecl, outputDir);

                    log.Debug("adding known type " + typeName);
                    // Recorded after writing, so later contracts in this call or a later
                    // AddAssemblyContracts call skip the same name. HashSet.Add ignores names
                    // already present.
                    knownTypes.Add(typeName);

                }
            }
        }

        /// <summary>
        /// Checks the known set first, then asks each referenced assembly for a public type of
        /// exactly that name (case-sensitive, with no exception when the type is absent). A hit is
        /// cached in knownTypes so later lookups skip the reflection scan.
        /// </summary>
        private bool IsKnownType(string typeFullName)
        {
            if (knownTypes.Contains(typeFullName))
            {
                return true;
            }

            foreach (Assembly assembly in referencedAssemblies)
            {
                Type type = assembly.GetType(typeFullName, false, false);
                if (type != null && type.IsPublic)
                {
                    knownTypes.Add(typeFullName);
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Wraps the type in its own namespace carrying the original imports and comments, so the
        /// written file stands on its own. The file name comes from MakeCodeFile: for example,
        /// assembly "Contracts.dll" and type "Shop.Order" give "Contracts.dll_Shop.Order.cs", the
        /// format that ParseCodeFile later splits on the underscore.
        /// </summary>
        private void WriteType(Assembly assembly, CodeNamespace codeNamespace, CodeTypeDeclaration codeTypeDecl, DirectoryInfo outputDir)
        {
            CodeNamespace newNamespace = new CodeNamespace();
            newNamespace.Name = codeNamespace.Name;
            newNamespace.Imports.AddRange(codeNamespace.Imports.Cast<CodeNamespaceImport>().ToArray());
            newNamespace.Comments.AddRange(codeNamespace.Comments);
            newNamespace.Types.Add(codeTypeDecl);

            string fileName = Path.Combine(outputDir.FullName, 
                ServiceClientHelper.MakeCodeFile(assembly, codeNamespace.Name + "." + codeTypeDecl.Name));
            log.Debug("writing code file " + fileName);
            // An existing file with the same name is deleted first, so the new output fully
            // replaces it.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            CSharpCodeProvider provider = new CSharpCodeProvider();
            StreamWriter writer = new StreamWriter(fileName);
            CodeGeneratorOptions options = new CodeGeneratorOptions();
            provider.GenerateCodeFromNamespace(newNamespace, writer, options);
            writer.Close();
        }
    }

    /// <summary>
    /// Identifies a contract by its interface type. Equals ignores ServiceName, so two instances
    /// with the same interface but different service names compare equal.
    /// </summary>
    public class ContractType
    {
        public override bool Equals(object obj)
        {
            ContractType other = obj as ContractType;
            return (other!=null && other.InterfaceType==InterfaceType);
        }

        public Type InterfaceType { get; set; }
        
        public string ServiceName { get; set; }

        public ContractType(Type interfaceType, string serviceName)
        {
            this.InterfaceType = interfaceType;
            this.ServiceName = serviceName;
        }
    }
}
