/*
 * Generates client-side source code for the service contracts found in a set of compiled service
 * assemblies, for either the .NET Framework or Silverlight. GenerateFromAssemblies drives the
 * work: it loads the assemblies, collects contract interfaces from service types carrying
 * AutoRegisterServiceAttribute (optionally narrowed to a list of interface names), gathers known
 * type names from client assemblies, writes DataTypes.cs for enums and data-contract types, then
 * hands each assembly's contract descriptions to a platform-specific client generator. Two static
 * dynamic-known-types flags are set to true for the length of generation and put back afterwards
 * from values kept in instance fields. ResultingDataTypes exposes the data type names found by the
 * last run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

using TorveNor;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.AssemblyParser;

namespace ZenreLia.ServicesClients.Generators
{
    /// <summary>
    /// Set the public properties before calling GenerateFromAssemblies or GenerateFromServicesDir.
    /// Any Platform value other than DotNetFramework takes the Silverlight path, and that path
    /// needs SilverlightLibsDirectory.
    /// </summary>
    internal class ModuleServicesClientsCodeGenerator
    {
        /// <summary>
        /// Client assembly paths that are always included in the known-types scan, even when
        /// ReferencedClientsAssemblies leaves them out.
        /// </summary>
        private readonly string frontendframeworkdll;
        private readonly string coreServicesClientsDll;
        /// <summary>
        /// Passed unchanged to ServiceTypeUtility.GetContracts for each assembly's contracts.
        /// </summary>
        public int? MaxDegreeOfParallelism { get; set; }
        /// <summary>
        /// Set only by GenerateFromAssemblies, so it stays null until the first run.
        /// </summary>
        private string[] resultingDataTypes;

        readonly Log log = new Log(typeof(ModuleServicesClientsCodeGenerator));

        /// <summary>
        /// Both paths are required; a null or an empty string throws ArgumentNullException.
        /// </summary>
        public ModuleServicesClientsCodeGenerator(string frontendframeworkdll, string coreServicesClientsDll)
        {
            if (string.IsNullOrEmpty(frontendframeworkdll))
            {
                throw new ArgumentNullException("frontendframeworkdll");
            }

            if (string.IsNullOrEmpty(coreServicesClientsDll))
            {
                throw new ArgumentNullException("coreServicesClientsDll");
            }

            this.coreServicesClientsDll = coreServicesClientsDll;
            this.frontendframeworkdll = frontendframeworkdll;
        }

        public string SilverlightLibsDirectory { get; set; }

        public TargetFramework Platform { get; set; }

        /// <summary>
        /// ContractsTypesNames is consulted only when this is true, and GenerateFromAssemblies then
        /// throws if the names are null.
        /// </summary>
        public bool FilterByContracts { get; set; } // whether the or not the interfaces by their names i.e. contractsTypesNames

        /// <summary>
        /// Each name is matched exactly against a contract interface's Type.FullName, e.g.
        /// "Namespace.IOrders", not against the short name.
        /// </summary>
        public string[] ContractsTypesNames { get; set; } // names of types for which generation of servicesClients will be done

        /// <summary>
        /// May be null, which counts as an empty list; the framework and core clients dlls are
        /// added to it during the known-types scan.
        /// </summary>
        public string[] ReferencedClientsAssemblies { get; set; } // services assemblies referenced by the servicesClients code

        /// <summary>
        /// Returns an empty array instead of null before any generation has run, so callers can
        /// enumerate it at once.
        /// </summary>
        public string[] ResultingDataTypes { get { return resultingDataTypes ?? new string[0]; } }

        /// <summary>
        /// Order matters: contract types are found before the static flags change, the flags stay
        /// set through known-type scanning and all code generation, and the finally block puts them
        /// back even when a generator throws.
        /// </summary>
        public void GenerateFromAssemblies(string outputDir, string[] assembliesFiles)
        {
            if (string.IsNullOrEmpty(outputDir))
            {
                throw new ArgumentException("outputDir cannot be null nor empty", "outputDir");
            }

            if (ArrayUtilities.IsEmpty(assembliesFiles))
            {
                throw new ArgumentException("at least one assembly file must be specified", "assembliesFiles");
            }

            log.Debug("looking for services contracts types");
            Dictionary<Assembly, ContractType[]> assembliesContractsTypes;

            if (FilterByContracts)
            {
                // Failing here, before any flag is changed, leaves nothing to restore.
                if (ContractsTypesNames == null)
                {
                    throw new LoggedException("ContractsTypesNames property must be set");
                }

                assembliesContractsTypes = GetServicesContractsTypes(assembliesFiles, ContractsTypesNames);
            }
            else
            {
                assembliesContractsTypes = GetServicesContractsTypes(assembliesFiles);
            }

            log.Debug("disabling dynamic known types mechanism");
            DisableDynamicKnownTypes();
            try
            {
                string[] knownTypes = GetKnownTypes();
                System.Type[] dataTypes = GetDataTypes(assembliesFiles);
                // Full names go through a HashSet so that a type name reached twice appears only
                // once in ResultingDataTypes.
                resultingDataTypes = new HashSet<string>(dataTypes.Select(dt => dt.FullName)).ToArray();

                log.Debug("generating code for datatypes");
                string[] dataTypesKnownDataTypes;
                var dataTypesGenerator = new DataContractGenerator {KnownTypes = knownTypes ?? Array.Empty<string>()};
                dataTypesGenerator.Platform = Platform;
                if (Platform == TargetFramework.SilverLightFramework)
                {
                    dataTypesGenerator.SilverlightLibsDirectory = SilverlightLibsDirectory;
                }

                string dataTypesFileName = Path.Combine(outputDir, "DataTypes.cs");
                log.Debug("generating assembly data types code");
                // DataContractGenerator can report extra known type names through its out
                // parameter; a null result leaves knownTypes as it was.
                dataTypesGenerator.GenerateCode(dataTypes, dataTypesFileName, out dataTypesKnownDataTypes);
                if (dataTypesKnownDataTypes != null)
                {
                    // Merges and deduplicates: known {A, B} plus reported {B, C} gives {A, B, C},
                    // so the client generators see the types written into DataTypes.cs.
                    knownTypes = new HashSet<string>(knownTypes.Concat(dataTypesKnownDataTypes)).ToArray();
                }

                // Each contract-bearing assembly gets its own client generator instance writing
                // into the same outputDir, and all of them share the merged knownTypes.
                foreach (var assembliesContractsType in assembliesContractsTypes.Keys)
                {
                    log.Debug("generating code for contract types in assembly '{0}'", assembliesContractsType);
                    
                    log.Debug("getting contracts from types");
                    Dictionary<ContractType, ContractDescription> contracts = GetContracts(assembliesContractsTypes[assembliesContractsType], MaxDegreeOfParallelism);

                    if (Platform == TargetFramework.DotNetFramework)
                    {
                        var dotNetServiceClientGenerator = new DotNetServiceClientGenerator(outputDir, knownTypes, new string[0]);
                        log.Debug("generating .net services clients code...");
                        dotNetServiceClientGenerator.AddAssemblyContracts(contracts, assembliesContractsType);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(SilverlightLibsDirectory))
                        {
                            throw new LoggedException("SilverlightLibsDirectory property must be set");
                        }

                        var silverLightServiceClientGenerator = new SilverLightServiceClientGenerator(outputDir, knownTypes, new string[0], SilverlightLibsDirectory);
                        log.Debug("generating silverlight services clients code...");
                        silverLightServiceClientGenerator.AddAssemblyContracts(contracts, assembliesContractsType);
                    }
                }
            }
            finally
            {
                log.Debug("restoring dynamic known types mechanism");
                RestoreDynamicKnownTypes();
            }
        }

        public void GenerateFromServicesDir(string outputDir, string moduleServicesDir)
        {
            if (string.IsNullOrEmpty(outputDir))
            {
                throw new ArgumentException("outputDir cannot be null nor empty", "outputDir");
            }

            if (string.IsNullOrEmpty(moduleServicesDir))
            {
                throw new ArgumentException("moduleServicesDir cannot be null nor empty", "moduleServicesDir");
            }

            // Only .dll files directly inside moduleServicesDir are used, since subdirectories are
            // not searched, and Directory.GetFiles throws if the directory does not exist.
            GenerateFromAssemblies(outputDir, Directory.GetFiles(moduleServicesDir, "*.dll"));
        }

        private System.Type[] GetDataTypes(string moduleServicesDir)
        {
            return GetDataTypes(Directory.GetFiles(moduleServicesDir, "*.dll"));
        }

        /// <summary>
        /// Keeps enums and types that carry DataContractAttribute directly (inherit is false) and
        /// skips open generic definitions. The result follows file order first, then the order in
        /// which TypeUtilities.GetAllTypes returns the types.
        /// </summary>
        private System.Type[] GetDataTypes(string[] assembliesFiles)
        {
            var dataTypes = new List<System.Type>();
            foreach (string assemblyFile in assembliesFiles)
            {
                log.Debug("loading assembly '{0}'", assemblyFile);
                Assembly assembly = Assembly.LoadFile(assemblyFile);
                log.Debug("looking datatypes in '{0}'", assembly);
                foreach (System.Type type in TypeUtilities.GetAllTypes(assembly, true))
                {
                    if (!type.IsGenericTypeDefinition)
                    {
                        if (type.IsEnum || type.GetCustomAttributes(typeof(DataContractAttribute), false).Length != 0)
                        {
                            dataTypes.Add(type);
                        }
                    }
                }
            }

            return dataTypes.ToArray();
        }

        /// <summary>
        /// Builds the names that generated code may refer to without generating them: the types
        /// parsed from the client assemblies plus two framework enums. The framework and core dll
        /// paths are added only if they are not already present by exact string comparison, so the
        /// same file written another way, with other casing or as a relative path, ends up listed
        /// twice.
        /// </summary>
        private string[] GetKnownTypes()
        {
            var knownTypes = new List<string>();
            var servicesClientAssemblies = new List<string>();
            servicesClientAssemblies.AddRange(ReferencedClientsAssemblies ?? new string[0]);
            if (!servicesClientAssemblies.Contains(frontendframeworkdll))
            {
                servicesClientAssemblies.Add(frontendframeworkdll);
            }

            if (!servicesClientAssemblies.Contains(coreServicesClientsDll))
            {
                servicesClientAssemblies.Add(coreServicesClientsDll);
            }

            if (Platform == TargetFramework.DotNetFramework)
            {
                knownTypes.AddRange(AssemblyTypesParser.ParseDotNetAssemblies(servicesClientAssemblies.ToArray()));
            }
            else
            {
                if (string.IsNullOrEmpty(SilverlightLibsDirectory))
                {
                    throw new LoggedException("SilverlightLibsDirectory property must be set");
                }

                knownTypes.AddRange(AssemblyTypesParser.ParseSLAssemblies(servicesClientAssemblies.ToArray(), SilverlightLibsDirectory));
            }

            // adding a few more builtin data structures
            knownTypes.Add("System.DayOfWeek");
            // These two names are appended without a duplicate check; GenerateFromAssemblies
            // dedupes the list only when DataContractGenerator reports extra types.
            knownTypes.Add("System.Data.ParameterDirection");

            return knownTypes.ToArray();
        }

        /// <summary>
        /// ServiceTypeUtility.GetContracts returns descriptions keyed by interface Type, and this
        /// map re-keys them by ContractType. ToDictionary throws ArgumentException if two entries
        /// share an interface type, which the once-per-interface rule in GetServicesContractsTypes
        /// prevents here. A description returned twice for the same type overwrites the first one.
        /// </summary>
        private static Dictionary<ContractType, ContractDescription> GetContracts(IEnumerable<ContractType> contractsTypes, int? maxDegreeOfParallelism)
        {
            Dictionary<System.Type, ContractType> typesContracts = contractsTypes.ToDictionary(x => x.InterfaceType);
           
            var contracts = new Dictionary<ContractType, ContractDescription>();
            foreach (Tuple<System.Type, ContractDescription> typeContract in ServiceTypeUtility.GetContracts(typesContracts.Keys.ToArray(), true, true, maxDegreeOfParallelism))
            {
                ContractType contractType = typesContracts[typeContract.Item1];
                contracts[contractType] = typeContract.Item2;
            }

            return contracts;
        }

        private Assembly[] GetModuleServicesAssemblies(string moduleServicesDir)
        {
            if (!Directory.Exists(moduleServicesDir))
            {
                throw new LoggedException($"module services directory '{moduleServicesDir}' does not exist");
            }

            return GetModuleServicesAssemblies(Directory.GetFiles(moduleServicesDir, "*.dll"));
        }

        /// <summary>
        /// Loads each file with Assembly.LoadFile in the order given. A file that is missing or is
        /// not an assembly makes the whole call throw.
        /// </summary>
        private Assembly[] GetModuleServicesAssemblies(string[] assembliesFiles)
        {
            var assembliesList = new List<Assembly>();
            foreach (string file in assembliesFiles)
            {
                log.Debug($"loading module service assembly '{file}'");

                Assembly assembly = Assembly.LoadFile(file);
                assembliesList.Add(assembly);
            }

            return assembliesList.ToArray();
        }

        /// <summary>
        /// Walks the assemblies in file order and records, per assembly, the contract interfaces
        /// that its service types declare through AutoRegisterServiceAttribute. processedInterfaces
        /// spans all the assemblies, so an interface claimed by an earlier assembly is skipped in
        /// later ones.
        /// </summary>
        private Dictionary<Assembly, ContractType[]> GetServicesContractsTypes(string[] assembliesFiles)
        {
            Assembly[] assemblies = GetModuleServicesAssemblies(assembliesFiles);
            var assemblyContractsType = new Dictionary<Assembly, ContractType[]>();
            var processedInterfaces = new HashSet<System.Type>();
            foreach (Assembly assembly in assemblies)
            {
                var contractTypes = new List<ContractType>();

                bool assemblyHasServiceTypes = false;
                foreach (System.Type serviceType in ServiceTypeUtility.FindAllServiceTypes(assembly))
                {
                    object[] attributes = serviceType.GetCustomAttributes(typeof(AutoRegisterServiceAttribute), false);
                    foreach (AutoRegisterServiceAttribute serviceAttribute in attributes)
                    {
                        // An attribute that opts out of client generation neither adds a contract
                        // nor marks the assembly as having services.
                        if (serviceAttribute.PreventClientCompileForServices)
                        {
                            continue;
                        }
                       
                        // The flag is set before the duplicate check, so an assembly whose
                        // interfaces were all claimed earlier still gets an entry, mapped to an
                        // empty array.
                        assemblyHasServiceTypes = true;
                        System.Type contractType = serviceAttribute.GetInterfaceFor(serviceType);
                        string name = serviceAttribute.Name;

                        if (processedInterfaces.Contains(contractType) == false)
                        {
                            contractTypes.Add(new ContractType(contractType, name));
                            processedInterfaces.Add(contractType);
                        }
                    }
                }

                if (assemblyHasServiceTypes)
                {
                    assemblyContractsType.Add(assembly, contractTypes.ToArray());
                }
            }

            return assemblyContractsType;
        }

        /// <summary>
        /// Applies the name filter to the unfiltered result. With names {"A.IFoo"}, an assembly X
        /// holding IFoo and IBar stays mapped to [IFoo], and an assembly Y holding only IBar is
        /// removed.
        /// </summary>
        private Dictionary<Assembly, ContractType[]> GetServicesContractsTypes(string[] assembliesFiles, string[] contractTypesNames)
        {
            Dictionary<Assembly, ContractType[]> srv = GetServicesContractsTypes(assembliesFiles);
            // Loops over a copy of the keys so that entries in srv can be removed or replaced
            // during the loop.
            var assemblies = new List<Assembly>(srv.Keys);
            while (assemblies.Count > 0)
            {
                ContractType[] contractTypes = srv[assemblies[0]];
                contractTypes = contractTypes.Where(x => contractTypesNames.Contains(x.InterfaceType.FullName)).ToArray();
                if (!contractTypes.Any())
                {
                    srv.Remove(assemblies[0]);
                }
                else
                {
                    srv[assemblies[0]] = contractTypes;
                }

                assemblies.RemoveAt(0);
            }

            return srv;
        }

        /// <summary>
        /// Previous values of the two static flags, saved by DisableDynamicKnownTypes and written
        /// back by RestoreDynamicKnownTypes; disabled records whether a save is pending.
        /// </summary>
        private bool oldDataPair;
        private bool oldBaseActionType;
        private bool disabled;
        /// <summary>
        /// The guard stops a second call from overwriting the saved values with true, which would
        /// otherwise stick after the restore.
        /// </summary>
        private void DisableDynamicKnownTypes()
        {
            if(disabled)
            {
                return;
            }

            oldDataPair = DataPairKnownTypes.DisableDynamicKnownTypes;
            oldBaseActionType = BaseActionTypeKnownTypes.DisableDynamicKnownTypes;
            DataPairKnownTypes.DisableDynamicKnownTypes = true;
            BaseActionTypeKnownTypes.DisableDynamicKnownTypes = true;
            disabled = true;
        }

        /// <summary>
        /// Does nothing unless a disable is outstanding. Because the flags are static, any change
        /// another caller made to them in between is overwritten by the saved values.
        /// </summary>
        private void RestoreDynamicKnownTypes()
        {
            if(!disabled)
            {
                return;
            }

            DataPairKnownTypes.DisableDynamicKnownTypes = oldDataPair;
            BaseActionTypeKnownTypes.DisableDynamicKnownTypes = oldBaseActionType;
            disabled = false;
        }
    }
}
