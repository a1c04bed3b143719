using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace ZenreLia.ServicesClients.Generators
{
    /// <summary>
    /// Generates data type and service client code for the service contracts of one services
    /// assembly, plus any custom contract types, for the runtime chosen by Platform. The caller
    /// supplies the known types, whose code is not written again.
    /// </summary>
    internal class ServicesClientsCodeGenerator
    {
        private readonly Assembly servicesAssembly;

        readonly Log log = new Log(typeof(ServicesClientsCodeGenerator));

        public ServicesClientsCodeGenerator(Assembly servicesAssembly)
        {
            if (servicesAssembly == null)
            {
                throw new ArgumentNullException("servicesAssembly");
            }

            this.servicesAssembly = servicesAssembly;
        }

        public int? MaxDegreeOfParallelism { get; set; }

        public string SilverlightLibsDirectory { get; set; }

        public TargetFramework Platform { get; set; }

        /// <summary>
        /// Contracts generated besides those registered by the services of the assembly; an
        /// interface already found there is not added twice.
        /// </summary>
        public ContractType[] CustomContractTypesToGenerate { get; set; }

        /// <summary>
        /// Full names of the types the clients already have; no code is written for them.
        /// </summary>
        public string[] KnownTypes { get; set; }

        public void GenerateServicesClientsCode(string outputDir)
        {
            if (string.IsNullOrEmpty(outputDir))
            {
                throw new ArgumentException("outputDir cannot be null nor empty", "outputDir");
            }

            if (Platform == TargetFramework.SilverLightFramework && string.IsNullOrEmpty(SilverlightLibsDirectory))
            {
                throw new LoggedException("SilverlightLibsDirectory property must be set");
            }

            FileUtilities.CheckExistsAndCreateDir(outputDir);

            log.Debug("looking for services contracts types in '{0}'", servicesAssembly);
            ContractType[] contractTypes = GetServicesContractsTypes();

            string[] knownTypes = KnownTypes ?? new string[0];
            System.Type[] dataTypes = GetDataTypes();

            log.Debug("generating code for datatypes");
            string[] dataTypesKnownDataTypes;
            var dataTypesGenerator = new DataContractGenerator { KnownTypes = knownTypes };
            dataTypesGenerator.Platform = Platform;
            if (Platform == TargetFramework.SilverLightFramework)
            {
                dataTypesGenerator.SilverlightLibsDirectory = SilverlightLibsDirectory;
            }

            // Data types go first because their generator reports the types it wrote, which the
            // service client generator must then treat as known.
            dataTypesGenerator.GenerateCode(dataTypes, Path.Combine(outputDir, "DataTypes.cs"), out dataTypesKnownDataTypes);
            if (dataTypesKnownDataTypes != null)
            {
                knownTypes = new HashSet<string>(knownTypes.Concat(dataTypesKnownDataTypes)).ToArray();
            }

            log.Debug("getting contracts from types");
            Dictionary<ContractType, ContractDescription> contracts = GetContracts(contractTypes, MaxDegreeOfParallelism);

            AbstractServiceClientGenerator clientGenerator;
            if (Platform == TargetFramework.DotNetFramework)
            {
                log.Debug("generating .net services clients code...");
                clientGenerator = new DotNetServiceClientGenerator(outputDir, knownTypes, new string[0]);
            }
            else
            {
                log.Debug("generating silverlight services clients code...");
                clientGenerator = new SilverLightServiceClientGenerator(outputDir, knownTypes, new string[0], SilverlightLibsDirectory);
            }

            clientGenerator.AddAssemblyContracts(contracts, servicesAssembly);
        }

        /// <summary>
        /// Enums and data contracts declared in the services assembly; open generic definitions
        /// are skipped.
        /// </summary>
        private System.Type[] GetDataTypes()
        {
            var dataTypes = new List<System.Type>();
            foreach (System.Type type in TypeUtilities.GetAllTypes(servicesAssembly, true))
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
        /// The contract of every AutoRegisterService attribute of the assembly's services, except
        /// those marked PreventClientCompileForServices, then the custom contract types; each
        /// interface once, under the first name found for it.
        /// </summary>
        private ContractType[] GetServicesContractsTypes()
        {
            var contractTypes = new List<ContractType>();
            var processedInterfaces = new HashSet<System.Type>();
            foreach (System.Type serviceType in ServiceTypeUtility.FindAllServiceTypes(servicesAssembly))
            {
                foreach (AutoRegisterServiceAttribute serviceAttribute in serviceType.GetCustomAttributes(typeof(AutoRegisterServiceAttribute), false))
                {
                    if (serviceAttribute.PreventClientCompileForServices)
                    {
                        continue;
                    }

                    System.Type contractType = serviceAttribute.GetInterfaceFor(serviceType);
                    if (processedInterfaces.Add(contractType))
                    {
                        contractTypes.Add(new ContractType(contractType, serviceAttribute.Name));
                    }
                }
            }

            foreach (ContractType customContractType in CustomContractTypesToGenerate ?? new ContractType[0])
            {
                if (processedInterfaces.Add(customContractType.InterfaceType))
                {
                    contractTypes.Add(customContractType);
                }
            }

            return contractTypes.ToArray();
        }

        /// <summary>
        /// Maps each interface's ContractDescription back to its ContractType; interfaces that are
        /// not valid contracts are left out.
        /// </summary>
        private static Dictionary<ContractType, ContractDescription> GetContracts(IEnumerable<ContractType> contractsTypes, int? maxDegreeOfParallelism)
        {
            Dictionary<System.Type, ContractType> typesContracts = contractsTypes.ToDictionary(x => x.InterfaceType);

            var contracts = new Dictionary<ContractType, ContractDescription>();
            foreach (Tuple<System.Type, ContractDescription> typeContract in ServiceTypeUtility.GetContracts(typesContracts.Keys.ToArray(), true, true, maxDegreeOfParallelism))
            {
                contracts[typesContracts[typeContract.Item1]] = typeContract.Item2;
            }

            return contracts;
        }
    }
}
