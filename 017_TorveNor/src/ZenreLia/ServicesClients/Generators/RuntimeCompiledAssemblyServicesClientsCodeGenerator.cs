/*
 * Generates client-side source code for the services defined in one assembly that was compiled at
 * runtime and is already loaded, for either the .NET Framework or Silverlight. GenerateCode reads
 * contract interfaces from the assembly's service types carrying AutoRegisterServiceAttribute and
 * gathers known type names from the framework, core and module client assemblies. It then writes
 * DataTypes.cs for the assembly's enums and data-contract types and passes the contract
 * descriptions to a platform-specific client generator. Two static dynamic-known-types flags are
 * set to true while this runs and are restored afterwards from values saved in instance fields.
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
    internal class RuntimeCompiledAssemblyServicesClientsCodeGenerator
    {
        private readonly string frontendframeworkdll;
        private readonly string coreServicesClientsDll;
        /// <summary>
        /// Module client assembly paths scanned for known types; a null constructor argument
        /// becomes an empty array.
        /// </summary>
        private readonly string[] modulesServicesClientsDlls;
        private readonly Assembly runtimeCompiledAssembly;
        /// <summary>
        /// Passed unchanged to ServiceTypeUtility.GetContracts.
        /// </summary>
        public int? MaxDegreeOfParallelism { get; set; }

        readonly Log log = new Log(typeof(RuntimeCompiledAssemblyServicesClientsCodeGenerator));

        /// <summary>
        /// Both paths must be non-empty and the assembly non-null, and each failure throws
        /// ArgumentNullException; modulesServicesClientsDlls may be null.
        /// </summary>
        public RuntimeCompiledAssemblyServicesClientsCodeGenerator(Assembly runtimeCompiledAssembly, string frontendframeworkdll, string coreServicesClientsDll, string[] modulesServicesClientsDlls)
        {
            if (string.IsNullOrEmpty(frontendframeworkdll))
            {
                throw new ArgumentNullException("frontendframeworkdll");
            }

            if (string.IsNullOrEmpty(coreServicesClientsDll))
            {
                throw new ArgumentNullException("coreServicesClientsDll");
            }

            if (runtimeCompiledAssembly == null)
            {
                throw new ArgumentNullException("runtimeCompiledAssembly");
            }

            this.runtimeCompiledAssembly = runtimeCompiledAssembly;
            this.coreServicesClientsDll = coreServicesClientsDll;
            this.frontendframeworkdll = frontendframeworkdll;
            this.modulesServicesClientsDlls = modulesServicesClientsDlls ?? new string[0];
        }

        public string SilverlightLibsDirectory { get; set; }

        /// <summary>
        /// Any value other than DotNetFramework follows the Silverlight path and needs
        /// SilverlightLibsDirectory.
        /// </summary>
        public TargetFramework Platform { get; set; }

        /// <summary>
        /// Contracts are collected before the static flags change. The flags then stay set through
        /// known-type scanning, DataTypes.cs generation and client generation, and the finally
        /// block restores them even if a step throws.
        /// </summary>
        public void GenerateCode(string outputDir)
        {
            if (string.IsNullOrEmpty(outputDir))
            {
                throw new ArgumentException("outputDir cannot be null nor empty", "outputDir");
            }

            log.Debug("looking for services contracts types");
            ContractType[] serviceTypes = GetServicesContractsTypes();

            log.Debug("disabling dynamic known types mechanism");
            DisableDynamicKnownTypes();
            try
            {
                // Guards against a null result from the parser so that the Concat in the merge
                // below has an array to work on.
                string[] knownTypes = GetKnownTypes() ?? new string[0];
                System.Type[] dataTypes = GetDataTypes();

                log.Debug("generating code for datatypes");
                string[] dataTypesKnownDataTypes;
                var dataTypesGenerator = new DataContractGenerator { KnownTypes = knownTypes ?? Array.Empty<string>() };
                dataTypesGenerator.Platform = Platform;
                if (Platform == TargetFramework.SilverLightFramework)
                {
                    dataTypesGenerator.SilverlightLibsDirectory = SilverlightLibsDirectory;
                }

                string dataTypesFileName = Path.Combine(outputDir, "DataTypes.cs");
                log.Debug("generating assembly data types code");
                // DataContractGenerator may report extra known type names; a null result keeps
                // knownTypes unchanged.
                dataTypesGenerator.GenerateCode(dataTypes, dataTypesFileName, out dataTypesKnownDataTypes);
                if (dataTypesKnownDataTypes != null)
                {
                    // Merges and deduplicates: {A, B} plus {B, C} gives {A, B, C}, so the client
                    // generator can refer to the types written into DataTypes.cs.
                    knownTypes = new HashSet<string>(knownTypes.Concat(dataTypesKnownDataTypes)).ToArray();
                }

                log.Debug("getting contracts from types");
                // All the contracts go to a single client generator, keyed by the runtime-compiled
                // assembly.
                Dictionary<ContractType, ContractDescription> contracts = GetContracts(serviceTypes, MaxDegreeOfParallelism);

                if (Platform == TargetFramework.DotNetFramework)
                {
                    var dotNetServiceClientGenerator = new DotNetServiceClientGenerator(outputDir, knownTypes, new string[0]);
                    log.Debug("generating .net services clients code...");
                    dotNetServiceClientGenerator.AddAssemblyContracts(contracts, runtimeCompiledAssembly);
                }
                else
                {
                    if (string.IsNullOrEmpty(SilverlightLibsDirectory))
                    {
                        throw new LoggedException("SilverlightLibsDirectory property must be set");
                    }

                    var silverLightServiceClientGenerator = new SilverLightServiceClientGenerator(outputDir, knownTypes, new string[0], SilverlightLibsDirectory);
                    log.Debug("generating silverlight services clients code...");
                    silverLightServiceClientGenerator.AddAssemblyContracts(contracts, runtimeCompiledAssembly);
                }
            }
            finally
            {
                log.Debug("restoring dynamic known types mechanism");
                RestoreDynamicKnownTypes();
            }
        }

        /// <summary>
        /// Keeps enums and types that carry DataContractAttribute directly (inherit is false) and
        /// skips open generic definitions.
        /// </summary>
        private System.Type[] GetDataTypes()
        {
            var dataTypes = new List<System.Type>();
            if (runtimeCompiledAssembly == null)
            {
                throw new LoggedException("runtimeCompiledAssembly cannot be null");
            }

            log.Debug("looking datatypes in '{0}'", runtimeCompiledAssembly);
            foreach (System.Type type in TypeUtilities.GetAllTypes(runtimeCompiledAssembly, true))
            {
                if (!type.IsGenericTypeDefinition)
                {
                    if (type.IsEnum || type.GetCustomAttributes(typeof(DataContractAttribute), false).Length != 0)
                    {
                        dataTypes.Add(type);
                    }
                }
            }

            return dataTypes.ToArray();
        }

        /// <summary>
        /// The framework and core dll paths are appended only if they are not already listed by
        /// exact string match. The parser chosen by Platform returns the known type names, and no
        /// built-in names are added to them.
        /// </summary>
        private string[] GetKnownTypes()
        {
            var servicesClientAssemblies = new List<string>();
            servicesClientAssemblies.AddRange(modulesServicesClientsDlls ?? new string[0]);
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
                return AssemblyTypesParser.ParseDotNetAssemblies(servicesClientAssemblies.ToArray());
            }
            
            if (string.IsNullOrEmpty(SilverlightLibsDirectory))
            {
                throw new LoggedException("SilverlightLibsDirectory property must be set");
            }

            return AssemblyTypesParser.ParseSLAssemblies(servicesClientAssemblies.ToArray(), SilverlightLibsDirectory);
        }

        /// <summary>
        /// ServiceTypeUtility.GetContracts returns descriptions per interface Type, and this
        /// re-keys them by ContractType. ToDictionary throws ArgumentException when two entries
        /// share an interface type, which happens here if two attributes resolve to the same
        /// interface, because GetServicesContractsTypes keeps every entry.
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

        /// <summary>
        /// Each AutoRegisterServiceAttribute on each service type yields one entry, with no opt-out
        /// check and no removal of repeated interfaces.
        /// </summary>
        private ContractType[] GetServicesContractsTypes()
        {
            var contractTypes = new List<ContractType>();
            foreach (System.Type serviceType in ServiceTypeUtility.FindAllServiceTypes(runtimeCompiledAssembly))
            {
                object[] attributes = serviceType.GetCustomAttributes(typeof(AutoRegisterServiceAttribute), false);
                foreach (AutoRegisterServiceAttribute serviceAttribute in attributes)
                {
                    System.Type contractType = serviceAttribute.GetInterfaceFor(serviceType);
                    string name = serviceAttribute.Name;
                    contractTypes.Add(new ContractType(contractType, name));
                }
            }
            return contractTypes.ToArray();
        }

        /// <summary>
        /// Previous values of the two static flags; disabled records whether a save is pending, so
        /// a repeated disable cannot overwrite them.
        /// </summary>
        private bool oldDataPair;
        private bool oldBaseActionType;
        private bool disabled;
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
        /// Does nothing without a matching disable; otherwise it writes back the saved static
        /// values and replaces any change made to them in the meantime.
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
