using System;
using System.Reflection;
using System.Collections.Generic;
using System.ServiceModel.Web;
using TorveNor.Utilities;
using TorveNor.Utilities.AssemblyParser;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Actions;
using TorveNor;

namespace ZenreLia.ServicesClients.Generators
{
    /// <summary>
    /// Responsible for storing all the core Services Clients from Input to Output file.
    /// </summary>
    class CoreServicesClientsCodeGenerator
    {
        TorveNor.Log log = new TorveNor.Log(typeof(CoreServicesClientsCodeGenerator));
        readonly string frontendFrameworkDll;
        /// <summary>
        /// Contract types generated beyond those found in the service assembly, each paired with a
        /// name.
        /// </summary>
        readonly ContractType[] CUSTOM_CONTRACT_TYPES = new ContractType[]
        {
            new ContractType(
                typeof(TorveNor.ServiceLayer.Services.ServiceManagement.IServiceInstaller),
                "ServiceInstaller")
        };

        /// <summary>
        /// Creates a new generator for the given frontend framework dll.
        /// </summary>
        public CoreServicesClientsCodeGenerator(string frontendFrameworkDll)
        {
            this.frontendFrameworkDll = frontendFrameworkDll;
        }

        bool oldDataPair;
        bool oldBaseActionType;
        bool disabled;

        /// <summary>
        /// Set the maximum degree of paralellism. Used in the ServicesClientsCodeGenerator.GenerateServicesClientsCode method.
        /// </summary>
        public int? MaxDegreeOfParallelism { get; set; }

        /// <summary>
        /// Gets or Sets the location where silverlight libraries are installed
        /// </summary>
        public string SilverlightLibsDirectory
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets what Platform/Language will we generate code for
        /// </summary>
        public TargetFramework Platform
        {
            get;
            set;
        }

        /// <summary>
        /// Generates the Services Clients Code in the given Output Directory
        /// </summary>
        /// <param name="outputDir"></param>
        public void GenerateServicesClientsCode(string outputDir)
        {
            // Silverlight assembly parsing needs the SDK libraries location, so this fails early
            // instead of deep inside parsing.
            if (Platform == TargetFramework.SilverLightFramework && string.IsNullOrEmpty(SilverlightLibsDirectory))
                throw new LoggedException("SilverlightLibsDirectory property must be set");

            ServicesClientsCodeGenerator gen = new ServicesClientsCodeGenerator(typeof(TorveNor.ServiceLayer.Services.Folder.IFolderService).Assembly);
            gen.Platform = Platform;
            gen.SilverlightLibsDirectory = SilverlightLibsDirectory;
            gen.CustomContractTypesToGenerate = CUSTOM_CONTRACT_TYPES;
            gen.MaxDegreeOfParallelism = MaxDegreeOfParallelism;

            log.Debug("getting frontend framework types");
            gen.KnownTypes = GetFrontendFrameworkDllKnownTypes();

            log.Debug("disabling dynamic known types mechanism");
            // The dynamic known-types switches are process-wide statics; they are turned off only
            // for the generation call and restored in the finally block even if generation throws.
            DisableDynamicKnownTypes();
            try
            {
                log.Debug("generating core services clients code");
                gen.GenerateServicesClientsCode(outputDir);
            }
            finally
            {
                log.Debug("restoring dynamic known types mechanism");
                RestoreDynamicKnownTypes();
            }
        }

        /// <summary>
        /// Gets the known types that are within the Frontend Assembly
        /// </summary>
        /// <returns></returns>
        private string[] GetFrontendFrameworkDllKnownTypes()
        {
            List<string> knownTypes = new List<string>();

            log.Debug("parsing frontend framework dll");
            if (Platform == TargetFramework.DotNetFramework)
            {
                knownTypes.AddRange(AssemblyTypesParser.ParseDotNetAssemblyFile(frontendFrameworkDll));
                // These names are added by hand because the generated code must reference the
                // framework type rather than redeclare it.
                knownTypes.Add("System.Data.ParameterDirection");
            }
            else
            {
                knownTypes.AddRange(AssemblyTypesParser.ParseSLAssemblyFile(frontendFrameworkDll, SilverlightLibsDirectory));
            }

            knownTypes.Add("System.DayOfWeek");
            // Removing this name after parsing lets the generator emit that type itself instead of
            // skipping it as known; List.Remove drops only the first match and does nothing if it
            // is absent.
            knownTypes.Remove("System.ServiceModel.WSMessageEncoding");
            
            return knownTypes.ToArray();
        }

        /// <summary>
        /// Disable the Dynamic KnownTypes in the ContextData.
        /// </summary>
        private void DisableDynamicKnownTypes()
        {
            // The flag makes a second call a no-op, so the saved values are not overwritten with
            // the already-disabled state.
            if (this.disabled)
                return;

            this.oldDataPair = DataPairKnownTypes.DisableDynamicKnownTypes;
            this.oldBaseActionType = BaseActionTypeKnownTypes.DisableDynamicKnownTypes;

            DataPairKnownTypes.DisableDynamicKnownTypes = true;
            BaseActionTypeKnownTypes.DisableDynamicKnownTypes = true;
            this.disabled = true;
        }

        /// <summary>
        /// Reenable the Dynamic KnownTypes in the context data.
        /// </summary>
        private void RestoreDynamicKnownTypes()
        {
            // Without a prior disable there is nothing saved to restore, and the default false
            // values would overwrite the current settings.
            if (!this.disabled)
                return;

            DataPairKnownTypes.DisableDynamicKnownTypes = this.oldDataPair;
            BaseActionTypeKnownTypes.DisableDynamicKnownTypes = this.oldBaseActionType;
            this.disabled = false;
        }
    }
}
